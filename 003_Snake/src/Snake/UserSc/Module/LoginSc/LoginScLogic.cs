/*
 * Sends the Sc server login request under the Login operation code. Both of its result hooks are
 * empty, so a login result changes no local state.
 */
using DevCommon.Sc.Message;
using DevCommon.Net;
using Module.Logic;

namespace Snake.UserSc.Module.LoginSc
{
    public class LoginScLogic : NetLogic<UserSc, LoginScServerRequestMessage, LoginScServerResultMessage>
    {
        public LoginScLogic(UserSc user): base(user)
        {

        }

        protected override void OnReceiveBroadcastMsg(LoginScServerResultMessage result)
        {
            
        }

        /// <summary>
        /// Empty, so the login result is not cached.
        /// </summary>
        protected override void SetCacheData(LoginScServerResultMessage result)
        {
            
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.Login;
        }
    }
}
