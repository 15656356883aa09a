/*
 * Sends the claim-all-email-rewards request under the AllTakenEmailReward operation code. When the
 * overall result is Ok, it hands the whole result to an IHandler, which is EmailModule in this
 * code.
 */
using DevCommon.Message.Email;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Module.Email
{
    public class AllTakenEmailRewardLogic : NetLogic<User, AllTakenEmailRewardRequestMessage, AllTakenEmailRewardResultMessage>
    {
        public interface IHandler
        {
            void OnRefreshAllTakenEmailReward(AllTakenEmailRewardResultMessage result);
        }

        /// <summary>
        /// Set once by the constructor and used only by SetCacheData.
        /// </summary>
        private IHandler m_handler;

        public AllTakenEmailRewardLogic(User user, IHandler handler) : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(AllTakenEmailRewardResultMessage result)
        {
        }

        protected override void SetCacheData(AllTakenEmailRewardResultMessage result)
        {
            // Only the overall Ok gets past this check. The handler then reads each email's own
            // result, so partial success is sorted out there.
            if (result.R == AllTakenEmailRewardResultMessage.Result.Ok)
                m_handler.OnRefreshAllTakenEmailReward(result);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.AllTakenEmailReward;
        }
    }
}
