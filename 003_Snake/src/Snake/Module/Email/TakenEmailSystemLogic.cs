/*
 * Sends claim-reward requests for a single email under the TakenRewardEmailSystem operation code.
 * On an Ok result it reports the email id to its IHandler. EmailModule then removes the email and
 * credits its reward.
 */
using DevCommon.Message.Email;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Module.Email
{
    public class TakenEmailSystemLogic : NetLogic<User, TakenRewardEmailSystemRequestMessage, TakenRewardEmailSystemResultMessage>
    {
        public interface IHandler
        {
            void OnRefreshEmail(uint emailId);
        }

        /// <summary>
        /// Assigned in the constructor; EmailModule implements it in this code.
        /// </summary>
        private IHandler m_handler;

        public TakenEmailSystemLogic(User user, IHandler handler) : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(TakenRewardEmailSystemResultMessage result)
        {
        }

        protected override void SetCacheData(TakenRewardEmailSystemResultMessage result)
        {
            // A failed claim makes no callback, so the email stays cached and no reward is added.
            if (result.R == TakenRewardEmailSystemResultMessage.Result.Ok)
                m_handler.OnRefreshEmail(result.Request.EmailId);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.TakenRewardEmailSystem;
        }
    }
}
