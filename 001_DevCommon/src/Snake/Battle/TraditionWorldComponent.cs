/*
 * Battle world for the traditional mode; it keeps all base world behaviour and only reports
 * CountDown as the stage after a battle ends.
 */
using DevCommon.Common.Behavior;
using DevCommon.Common.Lib;
using DevCommon.Snake.Config.Snake;

namespace DevCommon.Snake.Battle
{
    public class TraditionWorldComponent : WorldComponent<GameModeTemplate>
    {
        public TraditionWorldComponent(IHandler handler, GameModeTemplate gameModeTemplate) : base(handler, gameModeTemplate)
        {
        }

        public override Stage OnBattleEnd()
        {
            return Stage.CountDown;
        }

    }
}
