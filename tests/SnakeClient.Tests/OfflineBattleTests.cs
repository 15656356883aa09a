using System;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The offline battle against the computer snakes, started from the main status screen through
/// Client.Main: BattleOfflineProcess runs the shared BattleManager in the client, the panels follow
/// it, and the end screen leads back to the main status screen.
/// </summary>
public class OfflineBattleTests
{
    /// <summary>The battle process behind the battle panel.</summary>
    static BattlingProcess Battle(BattlePanel panel)
    {
        return (BattlingProcess)typeof(BattlePanel).GetField("m_handler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
    }

    [Fact]
    public void OfflineBattleFromTheMainStatusScreenToTheEndScreenAndBack()
    {
        try
        {
            using (var run = new ClientRun())
            {
                var main = run.LogIn("offline1");
                // The battle's clock is the wall clock: the Tradition mode lasts 3 s after a 300 ms wait.
                DataConfig.Instance.GameModeTemplate.Find(GameModeTemplate.GameMode.Tradition).Time = 3000;
                DataConfig.Instance.BattleTimeStart = 300;
                main.OfflineBattleEvent();
                var panel = run.StepUntil(() => ClientRun.Shown<BattlePanel>());
                Assert.Null(ClientRun.Shown<MainStatusPanel>());

                // The player's snake and the computer snakes of the active (8 in all), then the start.
                var battle = Battle(panel);
                Assert.IsType<BattleOfflineProcess>(battle);
                var snake = run.StepUntil(() => battle.BattleStarted && battle.AllSnake.Count == 8 ? battle.ClientSnake : null);

                // The speed-up button, pressed and released.
                panel.OnSpeeupPointerDown();
                run.StepUntil(() => snake.SpeedUping ? snake : null);
                panel.OnSpeeupPointerUp();
                run.StepUntil(() => snake.SpeedUping ? null : snake);

                // The mode's end: the end screen with the ranking, then back to the main status screen.
                var end = run.StepUntil(() => ClientRun.Shown<BattleEndPanel>());
                end.BattleRankItem.OnClickBackBtn();
                run.StepUntil(() => ClientRun.Shown<MainStatusPanel>());
                Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception"));
            }
        }
        finally { TestData.LoadDataConfig(); }
    }
}
