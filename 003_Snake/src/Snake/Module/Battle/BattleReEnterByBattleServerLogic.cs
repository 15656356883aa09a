/*
 * Ties battle re-enter requests to the BattleReEnter operation code. Its broadcast and cache hooks
 * are empty, so a re-enter result changes no client state here.
 */
using DevCommon.Message.Battle;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Module.Battle
{
    public class BattleReEnterByBattleServerLogic : NetLogic<User, BattleReEnterRequestMessage, BattleReEnterResultMessage>
    {
        public BattleReEnterByBattleServerLogic(User user) : base(user)
        {

        }

        protected override void OnReceiveBroadcastMsg(BattleReEnterResultMessage result)
        {
            
        }

        /// <summary>
        /// Left empty, so the re-enter result updates no cached data.
        /// </summary>
        protected override void SetCacheData(BattleReEnterResultMessage result)
        {
            
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.BattleReEnter;
        }
    }
}
