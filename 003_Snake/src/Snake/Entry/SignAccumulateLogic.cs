/*
 * Claims an accumulated sign-in reward. On an Ok result it reports the day from the echoed request
 * to the handler so sign-in data can refresh. Other result codes are ignored.
 */
using DevCommon.Message.User;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Entry
{
    class SignAccumulateLogic : NetLogic<User, SignAccumulateRequestMessgae, SignAccumulateResultMessgae>
    {
        public interface IHandler
        {
            /// <summary>
            /// The day is a byte taken from the request carried in the result, not from the reply.
            /// </summary>
            void OnRefreshSignAccumulateData(byte day);
        }

        IHandler m_handler;
        public SignAccumulateLogic(User user, IHandler handler)
            : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(SignAccumulateResultMessgae result)
        {

        }

        protected override void SetCacheData(SignAccumulateResultMessgae result)
        {
            if (result.R == SignAccumulateResultMessgae.Result.Ok)
                m_handler.OnRefreshSignAccumulateData(result.Request.Day);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.SignAccumulate;
        }
    }
}
