using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DevCommon.Common.Lib;
using DevCommon.Message.Battle;
using DevCommon.Message.Login;
using DevCommon.Message.RegisterGameServer;
using DevCommon.Snake.Battle;
using DevCommon.Snake.Config;
using ExitGames.Client.Photon;
using Snake.Module.Battle;
using StubServer;
using Xunit;

/// <summary>
/// The online battle through Entry.User and its BattleModule, joined as MainStatusProcess,
/// BattleProcess and BattleOnlineProcess join them, against the server stand-in running the shared
/// battle code. The data is the shipped data with short battles.
/// </summary>
public class OnlineBattleTests : IDisposable, Entry.User.IHandler
{
    /// <summary>
    /// Active 1: a player and a computer snake; actives 2 to 5 (Survival, Infect, Vip, Tradition
    /// for points): a player alone.
    /// </summary>
    const string Actives = @"<ActiveTemplates>
  <ActiveTemplate ActiveId=""1"" GameMode=""Tradition"" Count=""2"" RewardType=""Gold"" RewardCount=""100 80"" Exps=""50 40""><CostCurrency Amount=""0"" CurrencyType=""Null""/></ActiveTemplate>
  <ActiveTemplate ActiveId=""2"" GameMode=""Survival"" Count=""1"" RewardType=""Gold"" RewardCount=""120"" Exps=""50""><CostCurrency Amount=""0"" CurrencyType=""Null""/></ActiveTemplate>
  <ActiveTemplate ActiveId=""3"" GameMode=""Infect"" Count=""1"" RewardType=""Gold"" RewardCount=""100"" Exps=""50""><CostCurrency Amount=""0"" CurrencyType=""Null""/></ActiveTemplate>
  <ActiveTemplate ActiveId=""4"" GameMode=""Vip"" Count=""1"" RewardType=""Gold"" RewardCount=""100"" Exps=""50""><CostCurrency Amount=""0"" CurrencyType=""Null""/></ActiveTemplate>
  <ActiveTemplate ActiveId=""5"" GameMode=""Tradition"" Count=""1"" RewardType=""Points"" RewardCount=""30"" Exps=""60""><CostCurrency Amount=""0"" CurrencyType=""Null""/></ActiveTemplate>
</ActiveTemplates>";

    /// <summary>
    /// Server log lines are thrown away.
    /// </summary>
    readonly GameServer m_server = new GameServer { Log = _ => { } };

    public OnlineBattleTests()
    {
        LoadShortBattles();
        // Started on port 0; the port it ends on is read back through m_server.Port rather than
        // assumed.
        m_server.Start(0);
    }

    public void Dispose()
    {
        m_server.Stop();
        // Puts the shipped config back, since LoadShortBattles changed the shared
        // DataConfig.Instance.
        TestData.LoadDataConfig();
    }

    /// <summary>
    /// Empty on purpose: connection status and indulge messages play no part in these tests.
    /// </summary>
    void Net.PhotonClient.IHandler.ConnectStatus(StatusCode statusCode) { }
    void Entry.User.IHandler.OnIndulge(IndulgeMessage indulge) { }

    /// <summary>A 300 ms wait, modes of 1.5 s, the first infection and the vip item after 200 ms.</summary>
    internal static void LoadShortBattles()
    {
        // Each Replace needs the attribute text exactly as in the shipped files; where it is not
        // found, that value keeps its shipped length without any error. The replacements apply to
        // every file read through text, so each Time="180000" in any of them becomes 1500.
        Func<string, string> text = name => TestData.Text(name)
            .Replace("BattleTimeStart=\"3000\"", "BattleTimeStart=\"300\"")
            .Replace("Time=\"180000\"", "Time=\"1500\"")
            .Replace("FirstInfectedRefreshTime=\"10000\" FirstAntidoteRefreshTime=\"20000\"", "FirstInfectedRefreshTime=\"200\" FirstAntidoteRefreshTime=\"300\"")
            .Replace("VipItemRefreshTime=\"10000\" VipItemActiveTime=\"3000\"", "VipItemRefreshTime=\"200\" VipItemActiveTime=\"200\"");
        // The world templates are binary .bytes files, read unchanged.
        Func<string, byte[]> bytes = name => File.ReadAllBytes(Path.Combine(TestData.Root, "Data", "Snake", name + ".bytes"));
        // The protocol module is initialised before the config is loaded.
        Snake.Protocol.ProtocolModule.Initailize();
        // The arguments follow Initailize's parameter order; Actives takes the place of the
        // shipped active templates as the last argument.
        DataConfig.Initailize(text("DataConfig"), text("SnakeSkinTemplate"), text("GameModeTemplate"),
            bytes("InfectWorldTemplate"), bytes("ItemWorldTemplate"), bytes("SurvivalWorldTemplate"),
            bytes("TraditionWorldTemplate"), bytes("VipWorldTemplate"), text("PlayerNameTemplate"),
            text("ItemTemplate"), text("DropItemTemplate"), text("ShopItemTemplate"), text("SignTemplate"),
            text("AchievementTemplate"), text("PayTemplate"), Actives);
    }

    static void PumpUntil(Func<bool> done, params Entry.User[] users)
    {
        var watch = Stopwatch.StartNew();
        // done is checked before each round, so a condition that already holds returns at once,
        // without a pump.
        while (!done())
        {
            // Fails the test after 10 s of wall time instead of hanging.
            Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
            // Every given user is pumped each round; a watcher test passes both users so the
            // player's battle keeps going too.
            foreach (var u in users) u.Process();
            // A 5 ms sleep between rounds keeps the loop from spinning.
            System.Threading.Thread.Sleep(5);
        }
    }

    static void PumpFor(int milliseconds, params Entry.User[] users)
    {
        var watch = Stopwatch.StartNew();
        PumpUntil(() => watch.ElapsedMilliseconds >= milliseconds, users);
    }

    Entry.User NewUser()
    {
        // The test itself is the session's handler, and the port comes from this test's server.
        return new Entry.User(this, "127.0.0.1", m_server.Port.ToString(), "LoginServer", "PC");
    }

    /// <summary>Connects to the game server and logs in, as LoginProcess does.</summary>
    static LoginResultMessage LogIn(Entry.User user, string account)
    {
        LoginResultMessage login = null;
        // The result is set by a callback that is awaited by pumping the user until it arrives.
        user.ConnectGameServer(r => login = r, false);
        // The account is set after ConnectGameServer and before the first pump.
        user.Entry.Account = account;
        PumpUntil(() => login != null, user);
        return login;
    }

    /// <summary>
    /// MainStatusProcess's way into a battle: the game server names the battle server, the client
    /// moves there, registers and asks for a match; on BattlePre it loads (BattleProcess), says
    /// BattlePreOk and starts its battle view on the answer (BattleOnlineProcess).
    /// </summary>
    internal static void Match(Entry.User user, uint activeId, Recorder view)
    {
        var battle = user.BattleModule;
        bool pre = false, ready = false;
        RegisterGameServerResultMessage.Result? registered = null;
        // Declared as null first so the lambda can name itself and unregister.
        Entry.User.OnEnterGameServerCallback enter = null;
        enter = () =>
        {
            // Unregisters itself first, so a later arrival on the game server, such as
            // BackToGameServer's, does not register and ask for a match again.
            user.UnRegisterOnEnterGameServerCallback(enter);
            user.RegisterGameServerModule.StartRegisterGameServerRequest(new RegisterGameServerRequestMessage { UserId = user.Entry.UserId }, r =>
            {
                registered = r.R;
                // The BattlePre callback is registered before the match is requested, so the
                // answer cannot arrive with no one listening.
                battle.BattlePreLogic.RegisterOnStartBattleCallback(() => pre = true);
                battle.StartBattleMatchingRequest(new BattlePreMatchRequestMessage { ActiveId = activeId });
            });
        };
        user.RegisterOnEnterGameServerCallback(enter);
        // The game server answers with the battle server's address; ConnectBattleServer moves the
        // session there, and arriving there runs enter.
        battle.StartConnectBattleServerRequest(new ConnectBattleServerRequestMessage { ActiveId = activeId }, r =>
        {
            Assert.Equal(ConnectBattleServerResultMessage.Result.Ok, r.R);
            user.ConnectBattleServer(r);
        });
        PumpUntil(() => pre, user);
        // Checked only after BattlePre has arrived, when the registration's callback has surely
        // run.
        Assert.Equal(RegisterGameServerResultMessage.Result.Ok, registered);
        battle.BattlePreOkLogic.RegisterOnEnterGameServerCallback(() =>
        {
            // The recorder is registered as the battle handler before ready is set, so it takes
            // the messages that follow BattlePreOk.
            battle.BattlingLogic.RegisterHandler(view);
            ready = true;
        });
        battle.StartBattlePreOkRequest(new BattlePreOkRequestMessage());
        // Returns once the recorder knows its own snake, which OnYourSnake sets only after that
        // snake has been made.
        PumpUntil(() => ready && view.MySnake != null, user);
    }

    /// <summary>BattleEndProcess.Back: back to the game server, quitting the battle.</summary>
    static LoginResultMessage BackToGameServer(Entry.User user)
    {
        LoginResultMessage login = null;
        // Quits the battle and logs in to the game server again; the login answer carries the
        // account as it stands after settlement.
        user.ConnectGameServerByForceQuitBattle(r => login = r);
        PumpUntil(() => login != null, user);
        return login;
    }

    [Fact]
    public void MatchAndPlayATraditionBattleToItsEnd()
    {
        var user = NewUser();
        Assert.Equal(LoginResultMessage.Result.Ok, LogIn(user, "alice").R);
        var view = new Recorder();
        Match(user, 1, view);
        PumpUntil(() => view.Has("BattleStart"), user);
        // The player and the computer snake that filled the room.
        Assert.Equal(2, view.Snakes.Count);
        Assert.True(view.Has("WaitBattleStart"));

        // Steering north, as BattleOnlineProcess sends the joystick: the server's head turns there.
        uint id = view.MySnake.Value;
        // (0, 1) is north; speeding up makes the turn show within the times below.
        user.BattleModule.BattlingLogic.StartSnakeMoveRequest(id, new FVector2(0, 1));
        user.BattleModule.BattlingLogic.StartSnakeMoveSpeedupRequest(id, true);
        // 800 ms leaves time for the turn; the two head positions 100 ms apart then measure the
        // heading.
        PumpFor(800, user);
        var from = view.Heads[id].Last();
        PumpFor(100, user);
        var to = view.Heads[id].Last();
        // The northward movement has to exceed the sideways one, for example from (0, 0) to (1,
        // 5): 5 > 1.
        Assert.True(to.Y - from.Y > Math.Abs(to.X - from.X), from + " -> " + to);

        PumpUntil(() => view.End != null, user);
        var end = Assert.IsType<TraditionBattleEndMessage>(view.End);
        // Both the player and the computer snake are in the end data.
        Assert.Equal(2, end.SnakeDatas.Length);
        var mine = end.SnakeDatas.Single(d => d.UserId == user.Entry.UserId);

        // Settlement: the gold and exp of the rank reach the player with the next login.
        var login = BackToGameServer(user);
        Assert.Equal(LoginResultMessage.Result.Ok, login.R);
        // Rank is 1-based: rank 1 gets 100 gold and 50 exp, rank 2 gets 80 and 40; any other rank
        // goes outside the arrays and throws.
        Assert.Equal(new uint[] { 100, 80 }[mine.Rank - 1], login.GoldAmount);
        Assert.Equal(new uint[] { 50, 40 }[mine.Rank - 1], login.RealExp);
        user.Disconnect();
    }

    [Theory]
    [InlineData(2u)]
    [InlineData(3u)]
    [InlineData(4u)]
    public void EachModeEndsByItsRule(uint activeId)
    {
        var user = NewUser();
        LogIn(user, "mode" + activeId);
        var view = new Recorder();
        Match(user, activeId, view);
        PumpUntil(() => view.End != null, user);
        switch (activeId)
        {
            case 2:
                // Survival: the last one left wins.
                Assert.True(view.Quits.Single().IsLastOne);
                Assert.Equal(1, Assert.IsType<SurvivalBattleEndMessage>(view.End).SnakeDatas.Single().Rank);
                break;
            case 3:
                // Infect: the infected win once every snake is infected.
                Assert.True(view.Has("SnakeRootInfectChange"));
                Assert.Equal(InfectBattleEndMessage.WhoWin.Infected, Assert.IsType<InfectBattleEndMessage>(view.End).Win);
                break;
            case 4:
                // Vip: the time runs out, the vip item having come up meanwhile.
                Assert.True(view.Has("ShowVipItem") && view.Has("ActiveVipItem"));
                Assert.Equal(1, Assert.IsType<VipBattleEndMessage>(view.End).SnakeDatas.Single().Rank);
                break;
        }
        // Every mode pays 100 gold except Survival, active 2, which pays 120.
        Assert.Equal(100u + (activeId == 2 ? 20u : 0u), BackToGameServer(user).GoldAmount);
        user.Disconnect();
    }

    [Fact]
    public void QuitLeavesTheBattle()
    {
        var user = NewUser();
        LogIn(user, "carol");
        var view = new Recorder();
        // Active 5 rewards points, so the Points value below shows whether a reward was paid.
        Match(user, 5, view);
        PumpUntil(() => view.Has("BattleStart"), user);
        BattleSnakeQuitMessgaeResult quit = null;
        user.BattleModule.StartSnakeQuitRequest(new BattleSnakeQuitMessgaeRequest(), r => quit = r);
        PumpUntil(() => quit != null, user);
        // BattleOnlineProcess goes back to the game server; no battle is left to re-enter.
        var login = BackToGameServer(user);
        Assert.Equal(LoginResultMessage.Result.Ok, login.R);
        // Quitting earns none of the 30 points.
        Assert.Equal(0, login.Points);
        // A fresh login answers Ok, not Battling, so no battle is left to re-enter.
        Assert.Equal(LoginResultMessage.Result.Ok, LogIn(user, "carol").R);
        // The recorder saw no end, since the player left before the battle was over.
        Assert.Null(view.End);
        user.Disconnect();
    }

    [Fact]
    public void ReEnterAfterALostConnection()
    {
        var user = NewUser();
        LogIn(user, "dave");
        Match(user, 5, new Recorder());
        // The session is dropped while its battle is running.
        user.Disconnect();

        // A new session logs in as Battling and is told where its battle runs (MainStatusProcess).
        var again = NewUser();
        BattleReEnterMessage reEnter = null;
        // Registered before the login, so the re-enter message that follows a Battling answer is
        // caught.
        again.BattleModule.BattleReEnterLogic.RegisterOnReEnterBattleCallback(m => reEnter = m);
        var login = LogIn(again, "dave");
        Assert.Equal(LoginResultMessage.Result.Battling, login.R);
        PumpUntil(() => reEnter != null, again);
        Assert.Equal(5u, reEnter.ActiveId);
        // The login has set the user id, and the registration below sends it.
        Assert.NotEqual(0u, again.Entry.UserId);

        // The battle server answers the registration with BattleReEnter; the battle view starts
        // and gets the battle as it stands (BattleProcess, BattleTag.ReEnter).
        RegisterGameServerResultMessage.Result? registered = null;
        again.RegisterOnEnterGameServerCallback(() => again.RegisterGameServerModule.StartRegisterGameServerRequest(
            new RegisterGameServerRequestMessage { UserId = again.Entry.UserId }, r => registered = r.R));
        // The battle server's address is built from the re-enter message's IP and this test's
        // server port and battle app, instead of asking the game server.
        again.ConnectBattleServer(new ConnectBattleServerResultMessage { GameAppName = m_server.BattleApp, GameServerIP = reEnter.Ip, GameServerPort = m_server.Port.ToString() });
        PumpUntil(() => registered != null, again);
        Assert.Equal(RegisterGameServerResultMessage.Result.BattleReEnter, registered);
        var view = new Recorder();
        // The re-enter request and the handler's registration both come before the next pump, so
        // the recorder is in place when the answer is handled.
        again.BattleModule.BattleReEnterByBattleServerLogic.StartRequest(new BattleReEnterRequestMessage());
        again.BattleModule.BattlingLogic.RegisterHandler(view);
        PumpUntil(() => view.MySnake != null, again);
        // Active 5 has one player, so the battle as it stands holds exactly this user's snake.
        Assert.Equal(again.Entry.UserId, view.Watch.AllSnakes.Single().UserId);

        PumpUntil(() => view.End != null, again);
        Assert.Equal(1, Assert.IsType<TraditionBattleEndMessage>(view.End).SnakeDatas.Single().Rank);
        // The battle played to its end pays active 5's 30 points.
        Assert.Equal(30, BackToGameServer(again).Points);
        again.Disconnect();
    }

    [Fact]
    public void WatchARunningBattle()
    {
        var player = NewUser();
        LogIn(player, "erin");
        Match(player, 1, new Recorder());

        // MainStatusProcess.OnWatchBattle, then BattleProcess with BattleTag.Watch.
        var watcher = NewUser();
        LogIn(watcher, "frank");
        BattleWatchResultMessage first = null;
        // The watch runs in two steps: First is answered with EnterSc, then EnterScOk starts the
        // watch, and its callback registers the recorder.
        watcher.BattleModule.StartBattleWatchRequest(new BattleWatchRequestMessage { Progress = WatchProgress.First }, r => first = r);
        // Both users are pumped so the watched battle keeps running.
        PumpUntil(() => first != null, player, watcher);
        Assert.Equal(WatchProgress.EnterSc, first.Progress);
        var view = new Recorder();
        watcher.BattleModule.StartBattleWatchRequest(new BattleWatchRequestMessage { Progress = WatchProgress.EnterScOk }, r => watcher.BattleModule.BattlingLogic.RegisterHandler(view));
        PumpUntil(() => view.Watch != null, player, watcher);
        // The watched battle includes the player's snake, found by its name.
        Assert.Contains(view.Watch.AllSnakes, k => k.PlayerName == player.Entry.PlayerName);

        PumpUntil(() => view.End != null, player, watcher);
        // The watcher received head moves and the start of the battle.
        Assert.True(view.Heads.Count >= 1 && view.Has("BattleStart"));
        Assert.Equal(2, Assert.IsType<TraditionBattleEndMessage>(view.End).SnakeDatas.Length);
        // Watching earns no gold.
        Assert.Equal(0u, BackToGameServer(watcher).GoldAmount);
        player.Disconnect();
        watcher.Disconnect();
    }

    /// <summary>
    /// The battle view's part (BattleOnlineProcess): records what the server sends, and fails
    /// where the view would (a snake made twice, our snake named before it is made).
    /// </summary>
    internal class Recorder : BattlingLogic.IHandler, SnakeComponent.IHandler
    {
        /// <summary>
        /// Names of the events received, in order of arrival; Has checks them by name.
        /// </summary>
        readonly List<string> m_events = new List<string>();
        public readonly HashSet<uint> Snakes = new HashSet<uint>();
        public readonly Dictionary<uint, List<FVector2>> Heads = new Dictionary<uint, List<FVector2>>();
        public readonly List<SurvivalYourSnakeQuitMessage> Quits = new List<SurvivalYourSnakeQuitMessage>();
        /// <summary>
        /// Null until OnYourSnake names the player's snake; Match waits on it.
        /// </summary>
        public uint? MySnake;
        public StartWatchBattleMessage Watch;
        /// <summary>
        /// Whichever of the four end messages arrives is held here as an object, and tests check
        /// its type.
        /// </summary>
        public object End;

        public bool Has(string name) { return m_events.Contains(name); }

        /// <summary>
        /// Any event after the end fails the test, so End stays the last thing recorded.
        /// </summary>
        void On(string name) { Assert.Null(End); m_events.Add(name); }

        /// <summary>
        /// Goes through On first, so a second end message fails as well.
        /// </summary>
        void Ended(object message) { On("End"); End = message; }

        /// <summary>
        /// Add returns false for an id already seen, so a snake made twice fails here; the recorder
        /// also serves as the new snake's own handler.
        /// </summary>
        SnakeComponent.IHandler BattlingLogic.IHandler.OnCreat(uint id) { On("CreatSnake"); Assert.True(Snakes.Add(id)); return this; }
        /// <summary>
        /// The snake named as ours has to have been made first.
        /// </summary>
        void BattlingLogic.IHandler.OnYourSnake(uint id) { On("YourSnake"); Assert.Contains(id, Snakes); MySnake = id; }
        /// <summary>
        /// A watch's snakes are added to the same set, so one already made before fails here too.
        /// </summary>
        void BattlingLogic.IHandler.OnStartWatchBattle(StartWatchBattleMessage m) { On("StartWatch"); foreach (var k in m.AllSnakes) Assert.True(Snakes.Add(k.Id)); Watch = m; }
        void BattlingLogic.IHandler.OnSnakeHeadMove(SnakeHeadDataMessage m)
        {
            List<FVector2> heads;
            // Head moves are kept per snake id, with a list started on the first move; they are
            // not events and are not checked against End.
            if (!Heads.TryGetValue(m.Id, out heads)) Heads.Add(m.Id, heads = new List<FVector2>());
            heads.Add(new FVector2(m.X, m.Y));
        }
        void BattlingLogic.IHandler.OnSurvivalYourSnakeQuit(SurvivalYourSnakeQuitMessage m) { On("YourSnakeQuit"); Quits.Add(m); }
        void BattlingLogic.IHandler.OnTraditionBattleEnd(TraditionBattleEndMessage m) { Ended(m); }
        void BattlingLogic.IHandler.BattleSurvivalEnd(SurvivalBattleEndMessage m) { Ended(m); }
        void BattlingLogic.IHandler.OnInfectBattleEnd(InfectBattleEndMessage m) { Ended(m); }
        void BattlingLogic.IHandler.OnVipBattleEnd(VipBattleEndMessage m) { Ended(m); }
        void BattlingLogic.IHandler.OnWaitBattleStart() { On("WaitBattleStart"); }
        void BattlingLogic.IHandler.OnBattleStart() { On("BattleStart"); }
        void BattlingLogic.IHandler.OnShowVipItem(ShowVipItemMessage m) { On("ShowVipItem"); }
        void BattlingLogic.IHandler.OnActiveVipItem(ActiveVipItemMessage m) { On("ActiveVipItem"); }
        void BattlingLogic.IHandler.OnSnakeRootInfectChange(uint id) { On("SnakeRootInfectChange"); }
        void BattlingLogic.IHandler.OnCreatWorldPointMessage(CreatMapPointMessage m) { On("CreatMapPoint"); }
        void BattlingLogic.IHandler.OnRemoveMapPoint(int gridId, int index, uint whoEat) { On("RemoveMapPoint"); }
        void BattlingLogic.IHandler.OnRefreshMapPoint(int index, FVector2 pos) { On("RefreshMapPoint"); }
        void BattlingLogic.IHandler.OnSnakeMove(uint id, int[] index, FVector2[] postion, float[] angle, float speed) { On("SnakeMove"); }
        void BattlingLogic.IHandler.OnSnakeScaleChange(uint id, float scale) { On("SnakeScaleChange"); }
        void BattlingLogic.IHandler.OnSnakeEnergyChange(uint id, uint energy) { On("SnakeEnergyChange"); }
        void BattlingLogic.IHandler.OnSnakeSpeedUpChange(uint id, bool isSpeedup) { On("SnakeSpeedUpChange"); }
        void BattlingLogic.IHandler.OnSnakeInfectChange(uint id, bool value) { On("SnakeInfectChange"); }
        void BattlingLogic.IHandler.OnSnakeHpChange(uint id, uint value) { On("SnakeHpChange"); }
        void BattlingLogic.IHandler.OnCreatSnakeDeadPoint(CreatSnakeDeadPointMessage m) { On("CreatSnakeDeadPoint"); }
        void BattlingLogic.IHandler.OnRemoveSnakeDeadPoint(uint id, uint whoEat) { On("RemoveSnakeDeadPoint"); }
        void BattlingLogic.IHandler.OnRecvSnake(uint id, FVector2 pos, FVector2 dir) { On("RecvSnake"); }
        void BattlingLogic.IHandler.OnWhoKillWho(SnakeWhoKillWhoMessage m) { On("WhoKillWho"); }
        void BattlingLogic.IHandler.OnSnakeInvincible(uint id, bool value) { On("SnakeInvincible"); }
        void BattlingLogic.IHandler.OnSnakeSetItem(SnakeSetItemMessage m) { On("SnakeSetItem"); }
        void BattlingLogic.IHandler.OnSnakeBuffItemStart(SnakeBuffItemStartMessage m) { On("SnakeBuffItemStart"); }
        void BattlingLogic.IHandler.OnSnakeBuffItemEnd(SnakeBuffItemEndMessage m) { On("SnakeBuffItemEnd"); }
        void BattlingLogic.IHandler.OnSnakeFlyItemStart(SnakeFlyItemStartMessage m) { On("SnakeFlyItemStart"); }
        void BattlingLogic.IHandler.OnSnakeFlyItemEnd(SnakeFlyItemEndMessage m) { On("SnakeFlyItemEnd"); }
        void BattlingLogic.IHandler.OnMatchingWhoseSnakeQuit(WhoseSnakeQuitMessage m) { On("WhoseSnakeQuit"); }
        void BattlingLogic.IHandler.OnReduceMapRadius(ReduceMapRadiusMessage m) { On("ReduceMapRadius"); }
        void BattlingLogic.IHandler.OnReduceMapRadiusOk(ReduceMapRadiusMessage m) { On("ReduceMapRadiusOk"); }
        void BattlingLogic.IHandler.OnAntidoteUpdatePoint(AntidoteUpdatePointMessgae m) { On("AntidoteUpdatePoint"); }
        void BattlingLogic.IHandler.OnAntidoteRemove(AntidoteRemoveMessage m) { On("AntidoteRemove"); }
        void BattlingLogic.IHandler.OnSnakeVipChange(uint id, bool isVip) { On("SnakeVipChange"); }
        void BattlingLogic.IHandler.OnSnakeIsEatAntidoteChange(uint id, bool isEatAntidote) { On("SnakeIsEatAntidoteChange"); }
        void BattlingLogic.IHandler.OnSyncInjectDataInfo(SyncInjectDataInfoMessage m) { On("SyncInject"); }
        void BattlingLogic.IHandler.OnSyncSurvivalDataInfo(SyncSurvivalDataInfoMessage m) { On("SyncSurvival"); }
        void BattlingLogic.IHandler.OnSyncVipDataInfo(SyncVipDataInfoMessage m) { On("SyncVip"); }
        void BattlingLogic.IHandler.OnYourSnakeUserId(YourSnakeUserIdMessage m) { On("YourSnakeUserId"); }
        void BattlingLogic.IHandler.OnTrapShow(BattlingTrapMessage m) { On("TrapShow"); }

        // Each snake's own part: the view's snake pawns take these.
        void SnakeComponent.IHandler.OnStart(uint id, string name, string skinId) { }
        /// <summary>
        /// The snake's own callbacks are accepted and ignored.
        /// </summary>
        void SnakeComponent.IHandler.OnCreat(uint cacheEnergy, FVector2 pos, FVector2 dir) { }
        void SnakeComponent.IHandler.OnEnd() { }
        void SnakeComponent.IHandler.OnUpdatePoint(List<FVector2> pos) { }
        void SnakeComponent.IHandler.OnRecv(FVector2 pos, FVector2 dir) { }
        void SnakeComponent.IHandler.OnUpdateHeadPos(FVector2 pos) { }
        void SnakeComponent.IHandler.OnWhoSkillWho(uint murdererKillNum, uint continuousKillNum, uint killedId) { }
        void SnakeComponent.IHandler.OnSetItemId(uint itemId) { }
        void SnakeComponent.IHandler.OnYouQuit(SurvivalYourSnakeQuitMessage survivalSnakeQuitMessage) { }
        void SnakeComponent.IHandler.OnSyncHeadDirPos(FVector2 pos) { }
        /// <summary>
        /// These interfaces come through the two listed in the class declaration, so they are
        /// implemented here as well, all empty.
        /// </summary>
        void SnakeAttributes.IHandler.OnAttributesChange(SnakeAttributes.Attributes attr, object oldValue, object newValue) { }
        void DevCommon.Snake.Battle.BuffEnery.BuffController.IHandler.OnBuffStart(uint id, uint leftCount) { }
        void DevCommon.Snake.Battle.BuffEnery.BuffController.IHandler.OnBuffEnd(uint id) { }
        void DevCommon.Snake.Battle.FlyEnery.FlyController.IHandler.OnFlyStart(uint id, uint target, uint flyId, uint leftCount) { }
        void DevCommon.Snake.Battle.FlyEnery.FlyController.IHandler.OnFlyEnd(uint flyId, bool isAck) { }
        void DevCommon.Snake.Battle.FlyEnery.FlyController.IHandler.OnFlyUpdate(uint flyId, FVector2 pos, float angle) { }
    }
}
