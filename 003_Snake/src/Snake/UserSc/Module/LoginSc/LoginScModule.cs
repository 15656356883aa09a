/*
 * Holds the single LoginScLogic for a UserSc and exposes it so that responses can be routed back
 * to it.
 */
using Module.Logic;
using DevCommon.Net;
using DevCommon.Sc.Message;

namespace Snake.UserSc.Module.LoginSc
{
    public class LoginScModule : ModuleLogic<UserSc>
    {
        private LoginScLogic m_loginScLogc;

        public LoginScModule(UserSc user): base(user)
        {
            m_loginScLogc = new LoginScLogic(user);
        }

        public LoginScLogic LoginScLogc { get { return m_loginScLogc; } }
    }
}
