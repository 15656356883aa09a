using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The offline battle against the computer snakes, started from the main status screen through
/// Client.Main: BattleOfflineProcess runs the shared BattleManager in the client, the panels follow
/// it, and the end screen leads back to the main status screen.
/// </summary>
public class OfflineBattleTests
{
    /// <summary>
    /// A copy of Data/ for the resource server whose Tradition mode lasts 3 s (the battle's clock
    /// is the wall clock) after a 300 ms wait.
    /// </summary>
    static string ShortBattleData()
    {
        var source = Path.Combine(TestData.Root, "Data");
        var data = Path.Combine(Path.GetTempPath(), "snake-offline-" + Guid.NewGuid().ToString("N"));
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(data, file.Substring(source.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        var modes = Path.Combine(data, "Snake", "GameModeTemplate.xml");
        File.WriteAllText(modes, File.ReadAllText(modes).Replace("Resources=\"TraditionMap\" UIResources=\"TraditionUI\" Time=\"180000\"", "Resources=\"TraditionMap\" UIResources=\"TraditionUI\" Time=\"3000\""));
        var config = Path.Combine(data, "Snake", "DataConfig.xml");
        File.WriteAllText(config, File.ReadAllText(config).Replace("BattleTimeStart=\"3000\"", "BattleTimeStart=\"300\""));
        return data;
    }

    /// <summary>The snakes of the battle, the player's first; null until all count snakes are in.</summary>
    static SnakePawn[] Snakes(int count)
    {
        var any = UnityEngine.Object.FindObjectOfType<SnakePawn>();
        if (any == null || any.AllSnake.Count < count) return null;
        return any.AllSnake.OrderBy(s => s.IsClientSnake() ? 0 : 1).ToArray();
    }

    [Fact]
    public void OfflineBattleFromTheMainStatusScreenToTheEndScreenAndBack()
    {
        var data = ShortBattleData();
        try
        {
            using (var run = new ClientRun(data))
            {
                Application.logMessageReceived += (c, st, t) => { if (t != LogType.Log) System.IO.File.AppendAllText("/tmp/wt7/exc.txt", t + " " + c + "\n" + st + "\n"); };
                var main = run.LogIn("offline1");
                main.OfflineBattleEvent();
                var panel = run.StepUntil(() => ClientRun.Shown<BattlePanel>());
                Assert.Null(ClientRun.Shown<MainStatusPanel>());

                // The player's snake and the computer snakes of the active (8 in all), then the start.
                var snake = run.StepUntil(() => Snakes(8))[0];
                Assert.True(snake.IsClientSnake());
                run.StepUntil(() => UnityEngine.Object.FindObjectOfType<SmailSnakePawn>());

                // Steering: the joystick is pressed and dragged to the right, then up.
                Input.mousePosition = Vector3.zero;
                Input.mouseButtonsDown.Add(0);
                EngineLoop.Step(1f / 30);
                Input.mousePosition = new Vector3(100, 0);
                EngineLoop.Step(1f / 30);
                Assert.Equal(new Vector2(1, 0), panel.Dir);
                for (int i = 0; i < 30; i++) EngineLoop.Step(1f / 30);
                var from = snake.SnakeHead.position;
                for (int i = 0; i < 15; i++) EngineLoop.Step(1f / 30);
                var moved = snake.SnakeHead.position - from;
                Assert.True(moved.x > 0 && Math.Abs(moved.y) < moved.x, "moved " + moved);

                // The speed-up button, pressed and released.
                panel.OnSpeeupPointerDown();
                run.StepUntil(() => snake.SpeedUping ? snake : null);
                panel.OnSpeeupPointerUp();
                run.StepUntil(() => snake.SpeedUping ? null : snake);
                Input.mouseButtonsUp.Add(0);

                // The mode's end: the end screen with the ranking, then back to the main status screen.
                var end = run.StepUntil(() => ClientRun.Shown<BattleEndPanel>());
                Assert.Null(ClientRun.Shown<BattlePanel>());
                end.BattleRankItem.OnClickBackBtn();
                run.StepUntil(() => ClientRun.Shown<MainStatusPanel>());
                Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception"));
            }
        }
        finally { Directory.Delete(data, true); }
    }
}
