/*
 * Plays online battles from the running client, Client.Main, through ClientRun: after each login,
 * LoadBattles shortens the battles with OnlineBattleTests.LoadShortBattles and can lengthen the
 * Tradition mode on its own. The tests press the main status screen's battle and watch methods and
 * follow the panels through the battle to its end screen or back. The class implements
 * Entry.User.IHandler, with empty members, so that it can serve as the handler of a second
 * Entry.User playing the watched battle.
 */
using System;
using System.Linq;
using DevCommon.Message.Login;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

/// <summary>
/// The online battle from the running program, Client.Main, against the server stand-in: the
/// short battles of OnlineBattleTests, loaded after the login (client and server share DataConfig).
/// </summary>
public class OnlineBattleClientTests : Entry.User.IHandler
{
    /// <summary>
    /// Empty on purpose: the second user's connection events need no handling here.
    /// </summary>
    void Net.PhotonClient.IHandler.ConnectStatus(StatusCode statusCode) { }
    void Entry.User.IHandler.OnIndulge(IndulgeMessage indulge) { }

    /// <summary>Short battles; a Tradition battle long enough to come back to or watch.</summary>
    static void LoadBattles(uint traditionTime)
    {
        OnlineBattleTests.LoadShortBattles();
        // Zero keeps the 1500 ms from LoadShortBattles; any other value, in milliseconds, sets the
        // Tradition battle's length on its own.
        if (traditionTime != 0) DataConfig.Instance.GameModeTemplate[GameModeTemplate.GameMode.Tradition].Time = traditionTime;
    }

    [Fact]
    public void MatchAndPlayOneBattleToItsEnd()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("alice");
            LoadBattles(0);
            // Only log lines written from the battle onward are checked for exceptions below.
            int logged = run.Log.Count;
            main.BattleEvent();
            run.StepUntil(() => ClientRun.Shown<BattlePanel>(), 20);
            var end = run.StepUntil(() => ClientRun.Shown<BattleEndPanel>(), 20);
            // Settlement (rank, reward), then the ranking, then back to the game server.
            Assert.True(end.BattleSettlementItem.Show);
            end.BattleSettlementItem.OnClickNextBtn();
            Assert.True(end.BattleRankItem.Show);
            Assert.DoesNotContain(run.Log.Skip(logged), l => l.StartsWith("Exception"));
            end.BattleRankItem.OnClickBackBtn();
            run.StepUntil(() => ClientRun.Shown<MainStatusPanel>(), 20);
            // Active 1 pays 100 gold to rank 1 and 80 to rank 2, so either value proves that the
            // reward arrived.
            Assert.Contains(Client.Main.Instance.User.Entry.GoldAmount, new uint[] { 100, 80 });
        }
    }

    [Fact]
    public void QuitFromTheBattlePanel()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("carol");
            // 5000 ms keeps the battle running through the ranking wait below.
            LoadBattles(5000);
            main.BattleEvent();
            var panel = run.StepUntil(() => ClientRun.Shown<BattlePanel>(), 20);
            // The ranking, made again each second, shows one row a snake.
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var rows = (Transform)typeof(BattlePanel).GetField("m_rankContent", flags).GetValue(panel);
            var handler = (BattlePanel.IHandler)typeof(BattlePanel).GetField("m_handler", flags).GetValue(panel);
            var frames = 0;
            // The && stops ++frames from counting until rows exist, so the wait lasts 90 further
            // steps after the first row appears.
            run.StepUntil(() => rows.childCount > 0 && ++frames > 90 ? panel : null, 20);
            int mine;
            // Only active rows are counted; the number has to equal the ranking the handler gives.
            Assert.Equal(handler.OnGetRankingDatas(out mine).Length, rows.Cast<Transform>().Count(t => t.gameObject.activeSelf));
            panel.OnQuitButtonClick();
            run.StepUntil(() => ClientRun.Shown<MainStatusPanel>(), 20);
            Assert.Null(ClientRun.Shown<BattlePanel>());
            Assert.Null(ClientRun.Shown<BattleEndPanel>());
            // Quitting gives no reward, so gold stays at 0.
            Assert.Equal(0u, Client.Main.Instance.User.Entry.GoldAmount);
        }
    }

    [Fact]
    public void ReEnterAfterALostConnection()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("dave");
            LoadBattles(6000);
            main.BattleEvent();
            run.StepUntil(() => ClientRun.Shown<BattlePanel>(), 20);
            // The connection drops; back to the login screen, as the disconnect box's Cancel does.
            Client.Main.Instance.User.Disconnect();
            Client.Main.Instance.ProcessMgr.Reset(Client.RootProcess.Stage.Login);
            var login = run.StepUntil(() => ClientRun.Shown<LoginPanel>(), 10);
            // The LoginProcess is taken from the panel's private m_handler field by reflection.
            var process = (Client.LoginProcess)typeof(LoginPanel).GetField("m_handler", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(login);
            // The server's sign-in answer goes straight to OnLogin, so nothing is typed into the
            // login screen.
            process.OnLogin("dave", run.Server.SignIn("dave", "secret"), null);
            // Login answers Battling: back into the same battle, played to its end.
            run.StepUntil(() => ClientRun.Shown<BattlePanel>(), 20);
            var end = run.StepUntil(() => ClientRun.Shown<BattleEndPanel>(), 20);
            Assert.True(end.BattleSettlementItem.Show);
        }
    }

    [Fact]
    public void WatchARunningBattle()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("frank");
            LoadBattles(5000);
            // A second user on port 5055, the port ClientRun's server runs on, plays the battle
            // that the client then watches.
            var player = new Entry.User(this, "127.0.0.1", "5055", "LoginServer", "PC");
            try
            {
                LoginResultMessage login = null;
                player.ConnectGameServer(r => login = r, false);
                player.Entry.Account = "erin";
                // This user is not run by the client's loop, so its Process is pumped inside each
                // step.
                run.StepUntil(() => { player.Process(); return login; }, 10);
                // erin is matched into active 1, whose battle the client's watch then finds.
                OnlineBattleTests.Match(player, 1, new OnlineBattleTests.Recorder());
                main.WatchEvent();
                // The player is still pumped so that its connection stays served while the battle
                // runs to its end.
                run.StepUntil(() => { player.Process(); return ClientRun.Shown<BattlePanel>(); }, 20);
                var end = run.StepUntil(() => { player.Process(); return ClientRun.Shown<BattleEndPanel>(); }, 20);
                Assert.NotNull(end);
            }
            finally { player.Disconnect(); }
        }
    }
}
