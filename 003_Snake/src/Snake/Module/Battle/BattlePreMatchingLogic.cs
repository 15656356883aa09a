/*
 * Ties battle pre-match requests to the BattlePreMatch operation code. It declares no result
 * message type, so the operation code hook is the only override it needs.
 */
using DevCommon.Message.Battle;
using DevCommon.Net;
using Entry;
using Module.Logic;
namespace Snake.Module.Battle
{
    public class BattlePreMatchingLogic : NetLogic<User, BattlePreMatchRequestMessage>
    {
        public BattlePreMatchingLogic(User user) : base(user)
        {

        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.BattlePreMatch;
        }
    }
}
