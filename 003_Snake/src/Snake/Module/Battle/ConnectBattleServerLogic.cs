/*
 * Binds the connect-to-battle-server request and result to OperationCode.ConnectBattleServer. The
 * class is internal, ignores broadcast results and caches nothing.
 */
using DevCommon.Message.Battle;
using Module.Logic;
using DevCommon.Net;

namespace Snake.Module.Battle
{
    internal class ConnectBattleServerLogic : NetLogic<global::Entry.User, ConnectBattleServerRequestMessage, ConnectBattleServerResultMessage>
    {
        public ConnectBattleServerLogic(global::Entry.User user)
            : base(user) { }

        protected override void OnReceiveBroadcastMsg(ConnectBattleServerResultMessage result) { }

        protected override void SetCacheData(ConnectBattleServerResultMessage result) { }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.ConnectBattleServer;
        }
    }
}
