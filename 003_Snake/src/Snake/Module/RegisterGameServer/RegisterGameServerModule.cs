/*
 * Wraps RegisterGameServerLogic for one user. It forwards outgoing registration requests along
 * with a result callback. It also hands incoming result messages back to the same logic instance,
 * so the result reaches the logic that sent the request.
 */
using DevCommon.Message.RegisterGameServer;
using Entry;
using Module.Logic;
using System;
using DevCommon.Message;
using DevCommon.Net;
using DevCommon.Snake.Config.GameEntry;
using ProtocolBufferSerializer;

namespace Snake.Module.RegisterGameServer
{
    public class RegisterGameServerModule : ModuleLogic<User>
    {
        private RegisterGameServerLogic m_registerGameServerLogic;

        public RegisterGameServerModule(User user) : base(user)
        {
            m_registerGameServerLogic = new RegisterGameServerLogic(user);
        }

        public void StartRegisterGameServerRequest(RegisterGameServerRequestMessage registerGameServerRequestMessage, Action<RegisterGameServerResultMessage> getRegisterGameServerResultMessage)
        {
            // A null request returns at once, so the callback is never invoked.
            if (registerGameServerRequestMessage == null) return;

            m_registerGameServerLogic.StartRequest(registerGameServerRequestMessage, getRegisterGameServerResultMessage);
        }

        /// <summary>
        /// Passes a received registration result to the logic that sent the request.
        /// </summary>
        internal void OnExecuteRegisterGameServerResultMessage(RegisterGameServerResultMessage registerGameServerResultMessage)
        {
            m_registerGameServerLogic.OnExecuteResultMessage(registerGameServerResultMessage);
        }
    }
}
