/*
 * Relays a battle re-enter message to subscribers. There is no operation code or request here.
 * When OnExecuteReEnterBattle is called, the same BattleReEnterMessage object goes to every
 * registered callback, in the order they were added.
 */
using DevCommon.Message.Battle;
using Module.Logic;

namespace Snake.Module.Battle
{
    public class BattleReEnterLogic : NetLogic<global::Entry.User>
    {
        public delegate void OnReEnterBattleCallback(BattleReEnterMessage battleReEnterMessage);
        private OnReEnterBattleCallback m_onReEnterBattleCallback;

        public BattleReEnterLogic(global::Entry.User user)
            : base(user)
        {
        }

        public void RegisterOnReEnterBattleCallback(OnReEnterBattleCallback onReEnterBattleCallback)
        {
            m_onReEnterBattleCallback += onReEnterBattleCallback;
        }

        public void UnRegisterOnReEnterBattleCallback(OnReEnterBattleCallback onReEnterBattleCallback)
        {
            m_onReEnterBattleCallback -= onReEnterBattleCallback;
        }

        public void OnExecuteReEnterBattle(BattleReEnterMessage battleReEnterMessage)
        {
            // With no subscribers the delegate is null and the message is dropped without error.
            if (m_onReEnterBattleCallback != null)
                m_onReEnterBattleCallback(battleReEnterMessage);
        }
    }
}
