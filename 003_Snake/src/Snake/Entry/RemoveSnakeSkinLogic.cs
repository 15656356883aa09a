/*
 * Asks the server to remove the player's snake skin. When the result is Ok it tells the handler to
 * refresh its skin id; broadcasts and failures produce no callback.
 */
using DevCommon;
using DevCommon.Message.User;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Entry
{
    class RemoveSnakeSkinLogic : NetLogic<User, RemoveSnakeSkinRequestMessage, RemoveSnakeSkinResultMessage>
    {
        public interface IHandler
        {
            /// <summary>
            /// Takes no argument, so the handler has to work out the resulting skin state on its
            /// own.
            /// </summary>
            void OnRefreshSkinId();
        }

        IHandler m_handler;
        public RemoveSnakeSkinLogic(User user, IHandler handler)
            : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(RemoveSnakeSkinResultMessage result)
        {

        }

        protected override void SetCacheData(RemoveSnakeSkinResultMessage result)
        {
            if (result.R == RemoveSnakeSkinResultMessage.Result.Ok)
                m_handler.OnRefreshSkinId();
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.RemoveSnakeSkin;
        }
    }
}
