/*
 * Ties game-server registration requests to the RegisterGameServer operation code. Its broadcast
 * and cache hooks are empty, so any result handling is left to the caller's callback.
 */
using DevCommon.Message.RegisterGameServer;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Module.RegisterGameServer
{
    public class RegisterGameServerLogic : NetLogic<User, RegisterGameServerRequestMessage, RegisterGameServerResultMessage>
    {
        public RegisterGameServerLogic(User user) : base(user)
        {
        }

        protected override void OnReceiveBroadcastMsg(RegisterGameServerResultMessage result)
        {
        }

        /// <summary>
        /// Empty, so the registration result updates no cached data.
        /// </summary>
        protected override void SetCacheData(RegisterGameServerResultMessage result)
        {
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.RegisterGameServer;
        }
    }
}
