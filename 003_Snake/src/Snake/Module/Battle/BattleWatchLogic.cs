/*
 * Ties battle watch requests to the BattleWatch operation code. Its broadcast and cache hooks are
 * empty, so watch results change no local state.
 */
using DevCommon.Message.Battle;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Module.Battle
{
    public class BattleWatchLogic : NetLogic<User, BattleWatchRequestMessage, BattleWatchResultMessage>
    {
        public BattleWatchLogic(User user) : base(user)
        {

        }

        protected override void OnReceiveBroadcastMsg(BattleWatchResultMessage result)
        {
        }

        /// <summary>
        /// Empty, so no cached data follows from a watch result.
        /// </summary>
        protected override void SetCacheData(BattleWatchResultMessage result)
        {
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.BattleWatch;
        }
    }
}
