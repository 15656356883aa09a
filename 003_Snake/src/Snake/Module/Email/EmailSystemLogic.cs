/*
 * Sends the fetch-all-emails request under the GetAllEmailSystem operation code. Every result is
 * passed on to its IHandler, which rebuilds the cached email and read lists.
 */
using DevCommon.Message.Email;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Module.Email
{
    public class EmailSystemLogic : NetLogic<User, EmailSystemRequestMessage, EmailSystemResultMessage>
    {
        public interface IHandler
        {
            void OnRefreshAllEmail(EmailSystemResultMessage result);
        }

        /// <summary>
        /// Set by the constructor; in this code it is the EmailModule.
        /// </summary>
        private IHandler m_handler;

        public EmailSystemLogic(User user, IHandler handler) : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(EmailSystemResultMessage result)
        {
        }

        /// <summary>
        /// Unlike the other email logics, this checks no result code, so any result replaces the
        /// module's lists.
        /// </summary>
        protected override void SetCacheData(EmailSystemResultMessage result)
        {
            m_handler.OnRefreshAllEmail(result);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.GetAllEmailSystem;
        }
    }
}
