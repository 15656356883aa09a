/*
 * Sends single-email delete requests under the DeleteEmail operation code. On an Ok result it
 * reports the deleted id to its IHandler so that the cached email list can drop it.
 */
using DevCommon.Message.Email;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Module.Email
{
    public class DeleteEmailLogic : NetLogic<User, DeleteEmailRequestMessage, DeleteEmailResultMessage>
    {
        public interface IHandler
        {
            void OnRefreshDeleteEmail(uint id);
        }

        private IHandler m_handler;

        public DeleteEmailLogic(User user, IHandler handler) : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(DeleteEmailResultMessage result)
        {
        }

        protected override void SetCacheData(DeleteEmailResultMessage result)
        {
            // The id comes from the echoed Request and not from the result body, so the email
            // removed is the one the client asked to delete.
            if (result.R == DeleteEmailResultMessage.Result.Ok)
                m_handler.OnRefreshDeleteEmail(result.Request.EmailId);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.DeleteEmail;
        }
    }
}
