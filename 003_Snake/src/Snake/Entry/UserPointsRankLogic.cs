/*
 * Binds the points rank request and result to the UserPointsRank code. With no handler and empty
 * hooks, replies change no state here.
 */
using DevCommon.Message.User;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Entry
{
    class UserPointsRankLogic : NetLogic<User, UserPointsRankRequestMessage, UserPointsRankResultMessage>
    {
        public UserPointsRankLogic(User user)
            : base(user)
        {

        }

        protected override void OnReceiveBroadcastMsg(UserPointsRankResultMessage result)
        {

        }

        protected override void SetCacheData(UserPointsRankResultMessage result)
        {

        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.UserPointsRank;
        }
    }
}
