/*
 * Ties the "ready before battle" exchange to OperationCode.BattlePreOk. The request goes out
 * through the base StartRequest, called from BattleModule.StartBattlePreOkRequest. When the base
 * NetLogic calls OnReceiveBroadcastMsg, every callback added through
 * RegisterOnEnterGameServerCallback runs without arguments; the result content is not read and
 * nothing is cached.
 */
using DevCommon.Message.Battle;
using Module.Logic;
using DevCommon.Net;

namespace Snake.Module.Battle
{
    public class BattlePreOkLogic : NetLogic<global::Entry.User, BattlePreOkRequestMessage, BattlePreOkResultMessage>
    {
        public delegate void OnBattlePreOkCallback();
        private OnBattlePreOkCallback m_onBattlePreOkCallback;

        public BattlePreOkLogic(global::Entry.User user)
            : base(user)
        {
        }

        protected override void OnReceiveBroadcastMsg(BattlePreOkResultMessage result)
        {
            // Null when no callback is registered, so the check avoids invoking an empty delegate.
            if (m_onBattlePreOkCallback != null)
                m_onBattlePreOkCallback();
        }

        protected override void SetCacheData(BattlePreOkResultMessage result)
        {
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.BattlePreOk;
        }

        public void RegisterOnEnterGameServerCallback(OnBattlePreOkCallback onBattlePreOkCallback)
        {
            // Delegates combine, so adding the same method twice makes it run twice; each
            // UnRegister call removes one occurrence.
            m_onBattlePreOkCallback += onBattlePreOkCallback;
        }

        public void UnRegisterOnEnterGameServerCallback(OnBattlePreOkCallback onBattlePreOkCallback)
        {
            m_onBattlePreOkCallback -= onBattlePreOkCallback;
        }
    }
}
