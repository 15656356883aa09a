/*
 * Sends mark-as-read requests under the ReadEmail operation code. On an Ok result it passes the
 * email id to its IHandler, which updates the read data held on the user's Entry.
 */
using DevCommon.Message.Email;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Module.Email
{
    public class ReadEmailLogic : NetLogic<User, ReadEmailRequestMessage, ReadEmailResultMessage>
    {
        public interface IHandler
        {
            void OnRefreshReadEmail(uint id);
        }

        /// <summary>
        /// Assigned once in the constructor; SetCacheData calls it.
        /// </summary>
        private IHandler m_handler;

        public ReadEmailLogic(User user, IHandler handler) : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(ReadEmailResultMessage result)
        {
        }

        protected override void SetCacheData(ReadEmailResultMessage result)
        {
            // The id is taken from the echoed request, so the read data records exactly the email
            // the client sent.
            if (result.R == ReadEmailResultMessage.Result.Ok)
                m_handler.OnRefreshReadEmail(result.Request.EmailId);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.ReadEmail;
        }
    }
}
