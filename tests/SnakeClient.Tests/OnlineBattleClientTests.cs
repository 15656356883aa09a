using System.Linq;
using Xunit;

/// <summary>
/// The online battle from the running program, Client.Main, against the server stand-in: the
/// short battles of OnlineBattleTests, loaded after the login (client and server share DataConfig).
/// </summary>
public class OnlineBattleClientTests
{
    [Fact]
    public void MatchAndPlayOneBattleToItsEnd()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("alice");
            OnlineBattleTests.LoadShortBattles();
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
            Assert.Contains(Client.Main.Instance.User.Entry.GoldAmount, new uint[] { 100, 80 });
        }
    }
}
