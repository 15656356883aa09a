/*
 * Ties the pre-battle notice to OperationCode.BattlePre and turns it into a parameterless event.
 * When the base NetLogic calls OnReceiveBroadcastMsg, every registered OnStartBattleCallback runs,
 * the message content is not read, and nothing is cached.
 */
using DevCommon.Message.Battle;
using Module.Logic;
using DevCommon.Net;

namespace Snake.Module.Battle
{
    public class BattlePreLogic : NetLogic<global::Entry.User, BattlePreRequestMessage, BattlePreResultMessage>
    {
        public delegate void OnStartBattleCallback();
        private OnStartBattleCallback m_onStartBattleCallback;

        public BattlePreLogic(global::Entry.User user)
            : base(user)
        {
        }

        protected override void OnReceiveBroadcastMsg(BattlePreResultMessage result)
        {
            // The combined delegate is null once nothing is registered, so this check keeps an
            // empty subscription from throwing.
            if (m_onStartBattleCallback != null)
                m_onStartBattleCallback();
        }

        protected override void SetCacheData(BattlePreResultMessage result)
        {
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.BattlePre;
        }

        public void RegisterOnStartBattleCallback(OnStartBattleCallback onStartBattleCallback)
        {
            // Registering the same method twice makes it run twice per notice; each UnRegister
            // call removes one occurrence.
            m_onStartBattleCallback += onStartBattleCallback;
        }

        public void UnRegisterOnStartBattleCallback(OnStartBattleCallback onStartBattleCallback)
        {
            m_onStartBattleCallback -= onStartBattleCallback;
        }
    }
}
