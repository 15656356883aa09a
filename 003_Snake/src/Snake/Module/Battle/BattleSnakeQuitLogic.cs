/*
 * Binds the in-battle quit request and its result to OperationCode.BattlingSnakeQuitRequest.
 * Broadcast results are ignored here and nothing from the result is cached.
 */
using DevCommon.Message.Battle;
using Module.Logic;
using DevCommon.Net;

namespace Snake.Module.Battle
{
    public class BattleSnakeQuitLogic : NetLogic<global::Entry.User, BattleSnakeQuitMessgaeRequest, BattleSnakeQuitMessgaeResult>
    {
         public BattleSnakeQuitLogic(global::Entry.User user)
            : base(user)
        {
        }

        protected override void OnReceiveBroadcastMsg(BattleSnakeQuitMessgaeResult result)
        {
        }

        protected override void SetCacheData(BattleSnakeQuitMessgaeResult result)
        {
        }
        
        protected override OperationCode SetOperationCode()
        {
            return OperationCode.BattlingSnakeQuitRequest;
        }
    }
}
