/*
 * Sends a change to the player's name and sex. On an Ok result it passes those values to the
 * handler so the shown player data can refresh.
 */
using DevCommon.Message.User;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Entry
{
    class ChangeUserDataLogic : NetLogic<User, ChangeUserDataRequestMessgae, ChangeUserDataResultMessgae>
    {
        public interface IHandler
        {
            void OnRefreshPlayerData(string name, uint sex);
        }

        IHandler m_handler;
        public ChangeUserDataLogic(User user, IHandler handler)
            : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(ChangeUserDataResultMessgae result)
        {

        }

        protected override void SetCacheData(ChangeUserDataResultMessgae result)
        {
            // The new values come from the request carried in the result, so nothing is read from
            // the reply body itself.
            if (result.R == ChangeUserDataResultMessgae.Result.Ok)
                m_handler.OnRefreshPlayerData(result.Request.Name, result.Request.Sex);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.ChangePlayerData;
        }
    }
}
