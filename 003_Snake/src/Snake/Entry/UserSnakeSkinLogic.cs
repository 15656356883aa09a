/*
 * Fetches the user's snake skin and, on an Ok result, passes the skin id to the handler.
 */
using DevCommon.Message.User;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Entry
{
    class UserSnakeSkinLogic : NetLogic<User, UserSnakeSkinRequestMessage, UserSnakeSkinResultMessage>
    {
        public interface IHandler
        {
            void OnRefreshSkinId(string skinId);
        }

        IHandler m_handler;
        public UserSnakeSkinLogic(User user, IHandler handler)
            : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(UserSnakeSkinResultMessage result)
        {

        }

        protected override void SetCacheData(UserSnakeSkinResultMessage result)
        {
            // The id comes from the reply body rather than from the echoed request, and failed
            // results are dropped.
            if (result.R == UserSnakeSkinResultMessage.Result.Ok)
                m_handler.OnRefreshSkinId(result.SkinId);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.UserSnakeSkin;
        }
    }
}
