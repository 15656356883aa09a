/*
 * Requests the user's base info and hands every result to the handler.
 */
using DevCommon.Message.User;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Entry
{
    class UserBaseInfoLogic : NetLogic<User, UserBaseInfoRequestMessage, UserBaseInfoResultMessage>
    {
        public interface IHandler
        {
            void OnRefreshBaseInfo(UserBaseInfoResultMessage result);
        }

        IHandler m_handler;
        public UserBaseInfoLogic(User user, IHandler handler)
            : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(UserBaseInfoResultMessage result)
        {

        }

        protected override void SetCacheData(UserBaseInfoResultMessage result)
        {
            // No result code is checked here, unlike the other handler-based logics, so the
            // handler also receives failed results.
            m_handler.OnRefreshBaseInfo(result);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.UserBaseInfo;
        }
    }
}
