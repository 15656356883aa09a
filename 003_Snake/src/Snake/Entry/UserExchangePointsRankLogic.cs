/*
 * Binds the exchange-points rank request and result types to their operation code. It has no
 * handler, and its result and broadcast hooks are empty, so a reply updates nothing here.
 */
using DevCommon.Message.User;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Entry
{
    class UserExchangePointsRankLogic : NetLogic<User, UserExchangePointsRankRequestMessage, UserExchangePointsRankResultMessage>
    {
        public UserExchangePointsRankLogic(User user)
            : base(user)
        {

        }

        protected override void OnReceiveBroadcastMsg(UserExchangePointsRankResultMessage result)
        {

        }

        protected override void SetCacheData(UserExchangePointsRankResultMessage result)
        {

        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.UserExchangePointsRank;
        }
    }
}
