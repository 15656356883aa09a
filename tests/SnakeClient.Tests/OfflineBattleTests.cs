using System;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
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

    /// <summary>The unit direction the player's snake moves in over a third of a second of frames.</summary>
    static Vector2 Heading(BattlingProcess battle, SnakePawn snake)
    {
        var sim = ((BattleOfflineProcess)battle).BattleMgr.FindSnakeComponentById(snake.Id);
        var from = sim.Position;
        for (int i = 0; i < 10; i++) EngineLoop.Step(1f / 30);
        var moved = sim.Position - from;
        return new Vector2(moved.X, moved.Y).normalized;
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

                // The player's item of the start is shown on the item button.
                var itemNum = panel.transform.Find("skillNum").GetComponent<Text>();
                Assert.True(panel.transform.Find("skillIcon").parent.gameObject.activeSelf);
                Assert.Equal("1", itemNum.text);

                // Steering: the mouse pressed on the joystick and dragged across the snake's heading;
                // the snake turns that way (after a respawn too: the panel hands the direction on).
                var joystick = panel.GetComponentInChildren<UGUIJoystick>();
                var marker = panel.SmailMapRoot.GetComponentsInChildren<SmailMapFlag>().Single(f => f.m_handler == snake).transform;
                var markedAt = marker.localPosition;
                var heading = Vector2.zero;
                run.StepUntil(() => (heading = Heading(battle, snake)) != Vector2.zero ? snake : null);
                var across = new Vector2(-heading.y, heading.x);
                var at = Client.Main.Instance.UIRoot.UICamera.WorldToScreenPoint(joystick.m_frame.position);
                Input.mousePosition = at;
                Input.mouseButtonsDown.Add(0);
                EngineLoop.Step(1f / 30);
                Input.mousePosition = at + (Vector3)(across * 100);
                EngineLoop.Step(1f / 30);
                Assert.True(Vector2.Dot(joystick.Dir, across) > 0.99f, "dir " + joystick.Dir);
                run.StepUntil(() => Vector2.Dot(Heading(battle, snake), across) > 0.9f ? snake : null);
                // The minimap's marker of the player follows it.
                Assert.NotEqual(markedAt, marker.localPosition);

                // The item button uses the item (pressed again while the snake is down).
                run.StepUntil(() => { panel.OnUseItemClick(); return itemNum.text == "0" ? itemNum : null; });

                // The player's death: dragged outward with the speed-up button held, the snake dies
                // (at the map's edge, or on another snake), its marker hides; in this mode it comes
                // back after DataConfig's RecvTime, the battle going on.
                var sim = ((BattleOfflineProcess)battle).BattleMgr.FindSnakeComponentById(snake.Id);
                Input.mousePosition = at + (Vector3)(new Vector2(sim.Position.X, sim.Position.Y).normalized * 100);
                panel.OnSpeeupPointerDown();
                run.StepUntil(() => snake.SpeedUping ? snake : null);
                run.StepUntil(() => snake.IsDead ? snake : null);
                run.StepUntil(() => marker.gameObject.activeSelf ? null : marker);
                run.StepUntil(() => snake.IsDead ? null : snake);
                run.StepUntil(() => marker.gameObject.activeSelf ? marker : null);
                Assert.NotNull(ClientRun.Shown<BattlePanel>());
                panel.OnSpeeupPointerUp();
                run.StepUntil(() => snake.SpeedUping ? null : snake);
                Input.mouseButtonsUp.Add(0);
                EngineLoop.Step(1f / 30);
                Assert.Equal(Vector2.zero, joystick.Dir);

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
