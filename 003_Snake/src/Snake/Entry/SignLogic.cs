/*
 * Sends a sign-in request and, only when the result is Ok, asks the handler to refresh sign data.
 * The callback carries no values, so the handler must reload what it shows.
 */
using DevCommon.Message.User;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Entry
{
    class SignLogic : NetLogic<User, SignRequestMessgae, SignResultMessgae>
    {
        public interface IHandler
        {
            void OnRefreshSignData();
        }

        IHandler m_handler;
        public SignLogic(User user, IHandler handler)
            : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(SignResultMessgae result)
        {

        }

        protected override void SetCacheData(SignResultMessgae result)
        {
            if (result.R == SignResultMessgae.Result.Ok)
                m_handler.OnRefreshSignData();
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.Sign;
        }
    }
}
