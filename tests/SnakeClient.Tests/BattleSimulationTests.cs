using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DevCommon.Common.Lib;
using DevCommon.Message.Battle;
using DevCommon.Snake.Battle;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using Xunit;

/// <summary>
/// The battle simulation that the offline and online battles rest on: a world of each mode with AI
/// snakes, and the items, buffs and mode rules taking effect on snakes steered as players steer theirs.
/// </summary>
public class BattleSimulationTests
{
    [Theory]
    [InlineData(1u, typeof(TraditionBattleEndMessage))]
    [InlineData(2u, typeof(SurvivalBattleEndMessage))]
    [InlineData(3u, typeof(InfectBattleEndMessage))]
    [InlineData(4u, typeof(VipBattleEndMessage))]
    [InlineData(5u, typeof(TraditionBattleEndMessage))] // Item mode ends as Tradition does
    public void AiSnakesMoveEatGrowDieUntilTheModeEnds(uint activeId, Type end)
    {
        TestData.LoadDataConfig();
        try
        {
            var active = DataConfig.Instance.ActiveTemplate[activeId];
            // The modes that end on the clock end two seconds after the warm-up.
            DataConfig.Instance.GameModeTemplate.Find(active.GameMode).Time = 2000;
            var world = new Recorder();
            var battle = new BattleManager(world, active, false);
            battle.CreatAiOk(0);
            var watch = Stopwatch.StartNew();
            while (world.End == null && watch.Elapsed.TotalSeconds < 30)
                battle.Update(15);

            Assert.IsType(end, world.End);
            Assert.True(world.Snakes.Count >= active.Count);
            Assert.Contains(world.Snakes, s => s.Moved > 1f);
            Assert.Contains(world.Snakes, s => s.Grew);
            Assert.True(world.Eaten > 0);
            Assert.True(world.Snakes.Sum(s => s.Deaths) > 0);
        }
        finally { TestData.LoadDataConfig(); }
    }

    [Fact]
    public void JointsFollowTheHeadOneRadiusApart()
    {
        using (var arena = new Arena(1, 1, 0, 60000))
        {
            var a = arena.Snakes[0];
            // It runs straight on for two seconds.
            var heading = a.SnakeCtrl.HeadCurrentAngle * 0.01745329f;
            var goal = a.Position + new FVector2(FMathf.Cos(heading), FMathf.Sin(heading)) * 1000;
            arena.Steer(a, () => goal);
            arena.StepFor(2000);
            var joints = arena[a].Joints;
            var radius = a.SnakeAttributes.CacheRadius;
            Assert.True(joints.Count >= 3);
            for (var i = 1; i < joints.Count; i++)
                Assert.InRange(FVector2.Distance(joints[i - 1], joints[i]), radius * 0.98f, radius * 1.02f);
        }
    }

    [Fact]
    public void MissileFliesToTheNearestSnakeAndKillsIt()
    {
        // Snakes pass through each other here: only the missile kills.
        using (var arena = new Arena(1, 2, 1, 60000))
        {
            SnakeComponent a = arena.Snakes[0], b = arena.Snakes[1];
            // The target runs off, then comes straight at the shooter; it fires at 12 units, head-on.
            arena.RunOff(b, a, 14, 5000);
            arena.Steer(b, () => a.Position);
            arena.StepUntil(() => FVector2.Distance(a.Position, b.Position) <= 12, 10000);
            arena.Battle.UseItem(a.Id);
            arena.StepUntil(() => arena[a].FlyEnds.Count > 0, 2000);

            Assert.Equal(new[] { 1u, b.Id }, arena[a].Flys.Single());
            Assert.True(arena[a].FlyEnds.Single());
            Assert.True(b.SnakeAttributes.IsDead);
            Assert.Equal(new[] { b.Id }, arena[a].Killed);
            Assert.Contains(b.Id, arena.World.DeadPoints);
            // The one missile is spent.
            arena.Battle.UseItem(a.Id);
            arena.Step();
            Assert.Single(arena[a].Flys);
        }
    }

    [Fact]
    public void MagnetWidensTheReachOfItsSnakeForItsTime()
    {
        using (var arena = new Arena(1, 1, 2, 60000))
        {
            var a = arena.Snakes[0];
            // It runs after a point that goes round the middle of the map, eating as it goes.
            arena.Steer(a, () => new FVector2(FMathf.Cos(arena.Now / 3000f), FMathf.Sin(arena.Now / 3000f)) * 15);
            // How far beyond its plain reach (a bean's radius 0.2, its own radius and PointRange) each
            // world bean it ate lay from its head before the step: the world eats before snakes move.
            Func<int, Func<bool>, List<float>> eat = (milliseconds, done) =>
            {
                var far = new List<float>();
                var end = arena.Now + milliseconds;
                while (arena.Now < end && !done())
                {
                    var beans = arena.Battle.World.WorldPointSyncs.GroupBy(p => p.Id).ToDictionary(g => g.Key, g => g.ToArray());
                    var head = a.Position;
                    var reach = 0.2f + a.SnakeAttributes.CacheRadius + DataConfig.Instance.PointRange;
                    arena.World.EatenNow.Clear();
                    arena.Step();
                    foreach (var e in arena.World.EatenNow.Where(e => e[2] == a.Id && e[1] < beans[e[0]].Length))
                    {
                        var p = beans[e[0]][e[1]];
                        far.Add(FVector2.Distance(head, new FVector2(p.X.Value, p.Y.Value)) - reach);
                    }
                }
                return far;
            };
            Assert.All(eat(1000, () => false), d => Assert.True(d <= 1e-4f));
            arena.Battle.UseItem(a.Id);
            var magnet = eat(15000, () => arena[a].BuffsEnded.Contains(2u));
            Assert.Equal(new[] { 2u }, arena[a].BuffsEnded);
            Assert.Contains(magnet, d => d > 1f);
            Assert.All(magnet, d => Assert.True(d <= 3f + 1e-4f));
            // The magnet's range still counts in the step after the one it ends in.
            arena.Step();
            arena.Step();
            var after = eat(3000, () => false);
            Assert.NotEmpty(after);
            Assert.All(after, d => Assert.True(d <= 1e-4f));
        }
    }

    [Fact]
    public void GhostPassesThroughBodiesUntilItsTimeIsUp()
    {
        // A new life is shielded for 15 ms only: the snakes meet as they would.
        using (var arena = new Arena(1, 2, 3, 15))
        {
            SnakeComponent a = arena.Snakes[0], b = arena.Snakes[1];
            // a makes for the middle of b, which circles where it is, and turns ghost 4 units short.
            arena.Steer(a, () => b.HeadPositionList.Count == 0 ? b.Position : b.HeadPositionList[b.HeadPositionList.Count / 2]);
            arena.StepUntil(() => Arena.Reach(a, b) < 4, 10000);
            arena.Battle.UseItem(a.Id);
            var touch = a.SnakeAttributes.CacheRadius + b.SnakeAttributes.CacheRadius;
            arena.StepUntil(() => Arena.Reach(a, b) < touch / 2, 3000);
            arena.StepFor(500);
            Assert.Equal(0, arena[a].Deaths + arena[b].Deaths);
            // Once it is over, the next meeting kills one of them.

            arena.StepUntil(() => arena[a].BuffsEnded.Contains(3u), 5000);
            arena.StepUntil(() => arena[a].Deaths + arena[b].Deaths > 0, 5000);
            Assert.Single(arena[a].Killed.Concat(arena[b].Killed));
        }
    }

    [Fact]
    public void ReverseDirectorTurnsTheSteeringOfSnakesInRange()
    {
        // Snakes pass through each other here.
        using (var arena = new Arena(1, 2, 4, 60000))
        {
            SnakeComponent a = arena.Snakes[0], b = arena.Snakes[1];
            arena.Steer(a, () => b.Position);
            arena.StepUntil(() => FVector2.Distance(a.Position, b.Position) < 4, 10000);
            arena.Battle.UseItem(a.Id);
            // The world sees the buff from the step after the snake's own.
            arena.StepFor(30);
            // How much nearer b comes in 1.5 s to a point 12 units off that it steers to, a at its heels.
            Func<float> steer = () =>
            {
                var inward = b.Position.SqrMagnitude < 1 ? new FVector2(1, 0) : -b.Position / b.Position.Magnitude;
                var goal = b.Position + inward * 12;
                arena.Steer(b, () => goal);
                arena.StepFor(1500);
                arena.Steer(b, null);
                return 12 - FVector2.Distance(b.Position, goal);
            };
            Assert.True(steer() < -2, "b goes the other way");

            arena.StepUntil(() => arena[a].BuffsEnded.Contains(4u), 5000);
            arena.StepFor(30);
            Assert.True(steer() > 2, "b goes where it steers");
        }
    }

    [Fact]
    public void EnergyDrainTakesTheEnergyOfSnakesInRangeForItsTime()
    {
        // Snakes pass through each other here.
        using (var arena = new Arena(1, 2, 5, 60000))
        {
            SnakeComponent a = arena.Snakes[0], b = arena.Snakes[1];
            // b, 100 above its base, keeps at the side of a, which circles where it is.
            arena.Battle.AddEnergy(b.Id, 100);
            arena.Steer(b, () => a.Position);
            arena.StepUntil(() => FVector2.Distance(a.Position, b.Position) < 4, 10000);
            arena[a].Energy.Clear();
            arena[b].Energy.Clear();
            arena.Battle.UseItem(a.Id);
            arena.StepUntil(() => arena[a].BuffsEnded.Contains(5u), 7000);

            // Every second b, at a's side, gives a 5.
            var drained = arena[b].Energy.Where(e => e < 0).ToArray();
            Assert.InRange(drained.Length, 5, 6);
            Assert.All(drained, e => Assert.Equal(-5, e));
            Assert.Equal(drained.Length, arena[a].Energy.Count(e => e == 5));
            // And no more once it is over.
            arena.StepFor(1500);
            Assert.Equal(drained.Length, arena[b].Energy.Count(e => e < 0));
        }
    }

    [Fact]
    public void TrapKillsTheSnakesOnItWhenItGoesLive()
    {
        // The trap is shown 6 s into the round, past the shield of a snake that comes back from the
        // warm-up, and goes live half a second later.
        using (var arena = new Arena(2, 2, 0, 3000, t => { ((SurvivalGameModeTemplate)t).TrapInterval = 6000; ((SurvivalGameModeTemplate)t).TrapWarnning = 500; }))
        {
            var survival = (SurvivalGameModeTemplate)arena.Battle.GameModeTemplate;
            SnakeComponent a = arena.Snakes[0], b = arena.Snakes[1];
            // Shielded still, b moves off from a; then both circle where they are.
            arena.RunOff(b, a, 10, 3000);
            arena.Steer(b, null);
            arena.StepUntil(() => arena.World.LiveTrap != null, 7000);
            var trap = arena.World.LiveTrap.Value;
            // It lies where one of the snakes, circling where they are, was half a second ago.
            var on = arena.Snakes.Where(s => !s.SnakeAttributes.IsDead && FVector2.Distance(s.Position, trap) <= survival.TrapRadius).ToArray();
            Assert.NotEmpty(on);
            var hp = arena.Snakes.Select(s => s.SnakeAttributes.Hp).ToArray();
            var deaths = arena.Snakes.Select(s => arena[s].Deaths).ToArray();
            arena.World.DeadPoints.Clear();
            arena.Step();
            for (var i = 0; i < arena.Snakes.Length; i++)
            {
                var hit = on.Contains(arena.Snakes[i]) ? 1 : 0;
                Assert.Equal(deaths[i] + hit, arena[arena.Snakes[i]].Deaths);
                Assert.Equal(hp[i] - hit, arena.Snakes[i].SnakeAttributes.Hp);
            }
            Assert.Equal(on.Select(s => s.Id).OrderBy(i => i), arena.World.DeadPoints.OrderBy(i => i));
        }
    }

    [Fact]
    public void AntidoteLetsASurvivorCureTheInfectedItKills()
    {
        // The first infection comes at once and one antidote soon after; all are shielded while the
        // survivors run for it.
        Action<GameModeTemplate> tune = t =>
        {
            var infect = (InfectGameModeTemplate)t;
            infect.FirstInfectedRefreshTime = 100;
            infect.FirstAntidoteRefreshTime = 200;
            infect.EachAntidoteRefreshTime = 60000;
            DataConfig.Instance.RecvTime = 500;
        };
        using (var arena = new Arena(3, 3, 0, 20000, tune))
        {
            var world = (InfectWorldComponent)arena.Battle.World;
            arena.StepUntil(() => world.AllAbtudote.Count > 0 && arena.Snakes.Any(s => s.SnakeAttributes.IsRootInfect), 1000);
            var root = arena.Snakes.Single(s => s.SnakeAttributes.IsRootInfect);
            Assert.True(root.SnakeAttributes.IsInfect);
            arena.Battle.AddEnergy(root.Id, 200);
            // The last survivor to come in runs for it: in a step the world meets the snakes in the
            // order they came in, so the other one's head is seen first when it runs into this one.
            arena.Steer(arena.Snakes.Last(s => s != root), () => world.AllAbtudote.Count == 0 ? FVector2.Zero : world.AllAbtudote[0].Position);
            arena.StepUntil(() => arena.World.AntidoteEaters.Count > 0, 15000, "antidote");
            var cure = arena.Snakes.Single(s => s.Id == arena.World.AntidoteEaters.Single());
            var other = arena.Snakes.Single(s => s != root && s != cure);
            Assert.True(cure.SnakeAttributes.IsEatAntidote);
            Assert.Empty(world.AllAbtudote);
            arena.Battle.AddEnergy(cure.Id, 200);
            // The one with the antidote moves off from the root; from here on a new life is shielded for half a second.
            var off = cure.Position - root.Position;
            off.Normalize();
            var spot = cure.Position + off * 10;
            arena.Steer(cure, () => spot);
            arena.Steer(other, null);
            DataConfig.Instance.InvincibleTime = 500;
            arena.StepUntil(() => FVector2.Distance(cure.Position, root.Position) >= 10, 5000);
            arena.Steer(cure, null);
            arena.StepUntil(() => arena.Snakes.All(s => !s.SnakeAttributes.IsInvincible), 20000);

            // The other survivor runs into the root's tail and is infected.
            arena.Steer(other, () => Arena.Tail(root));
            arena.StepUntil(() => other.SnakeAttributes.IsInfect, 15000, "infection");
            Assert.Equal(1u, root.SnakeAttributes.KillSurvivorsCount);
            // Back in the round, it runs into the tail of the one with the antidote: it dies and is cured.
            arena.Steer(other, () => Arena.Tail(cure));
            arena.StepUntil(() => !other.SnakeAttributes.IsInfect, 15000, "cure");
            Assert.Equal(1u, cure.SnakeAttributes.CureInjectCount);
            Assert.True(other.SnakeAttributes.IsDead);
            Assert.False(cure.SnakeAttributes.IsInfect);
            Assert.True(root.SnakeAttributes.IsInfect);
        }
    }

    /// <summary>
    /// A world of the mode as the server and the offline battle make it, with player snakes that the
    /// test steers as a joystick does (BattleManager.SetDir each frame), stepped 15 ms at a time. The
    /// mode hands each snake the one item named when the battle starts.
    /// </summary>
    class Arena : IDisposable
    {
        public readonly Recorder World = new Recorder();
        public readonly BattleManager Battle;
        public readonly SnakeComponent[] Snakes;
        /// <summary>Where each snake steers to; none: it turns as hard as it can, circling where it is.</summary>
        public readonly Func<FVector2?>[] Goals;
        public uint Now;

        public Arena(uint activeId, int snakes, uint itemId, uint invincibleTime, Action<GameModeTemplate> tune = null)
        {
            TestData.LoadDataConfig();
            var active = DataConfig.Instance.ActiveTemplate[activeId];
            if (tune != null) tune(DataConfig.Instance.GameModeTemplate.Find(active.GameMode));
            if (itemId != 0) DataConfig.Instance.GameModeTemplate.Find(active.GameMode).Items = new[] { itemId };
            DataConfig.Instance.InvincibleTime = invincibleTime;
            Battle = new BattleManager(World, active, false);
            Snakes = Enumerable.Range(0, snakes).Select(i => { SnakeComponent s; Battle.CreatSnake(null, "p" + i, false, out s); return s; }).ToArray();
            Goals = new Func<FVector2?>[snakes];
            // The room is full: the warm-up starts, as the server starts it.
            Battle.WaitNewBattle();
            StepUntil(() => !Battle.IsAssaultMode, 5000);
            // A snake that met another in the warm-up comes back first.
            StepUntil(() => Snakes.All(s => !s.SnakeAttributes.IsDead), 5000);
            if (itemId != 0) Assert.All(World.Snakes, s => Assert.Equal(itemId, s.ItemId));
            // The records count from the round's start.
            World.Snakes.ForEach(s => { s.Deaths = 0; s.Killed.Clear(); s.Energy.Clear(); });
            World.DeadPoints.Clear();
        }

        public void Dispose() { TestData.LoadDataConfig(); }

        public Snake this[SnakeComponent s] { get { return World.ById[s.Id]; } }

        public void Steer(SnakeComponent snake, Func<FVector2?> goal) { Goals[Array.IndexOf(Snakes, snake)] = goal; }

        /// <summary>Steers a snake straight away from another until they are the distance apart.</summary>
        public void RunOff(SnakeComponent snake, SnakeComponent from, float distance, int milliseconds)
        {
            var away = snake.Position - from.Position;
            away.Normalize();
            away = snake.Position + away * 30;
            Steer(snake, () => away);
            StepUntil(() => FVector2.Distance(from.Position, snake.Position) >= distance, milliseconds);
        }

        /// <summary>The last joint of a snake's body, or its head while it has none.</summary>
        public static FVector2 Tail(SnakeComponent s) { return s.HeadPositionList.Count == 0 ? s.Position : s.HeadPositionList[s.HeadPositionList.Count - 1]; }

        public void Step()
        {
            for (var i = 0; i < Snakes.Length; i++)
            {
                var s = Snakes[i];
                if (s.SnakeAttributes.IsDead) continue;
                var a = (s.SnakeCtrl.HeadCurrentAngle + 90) * 0.01745329f;
                var goal = Goals[i] == null ? null : Goals[i]();
                var dir = goal == null ? new FVector2(FMathf.Cos(a), FMathf.Sin(a)) : goal.Value - s.Position;
                if (dir.SqrMagnitude < 1e-6f) continue;
                dir.Normalize();
                Battle.SetDir(s.Id, dir);
            }
            Battle.Update(15);
            Now += 15;
        }

        public void StepUntil(Func<bool> done, int milliseconds, string what = "")
        {
            var end = Now + milliseconds;
            while (!done())
            {
                Assert.True(Now < end, what + " timed out at " + Now + ": " + string.Join(" ", Snakes.Select(s => s.Position + (s.SnakeAttributes.IsDead ? " dead" : ""))));
                Step();
            }
        }

        public void StepFor(int milliseconds)
        {
            var end = Now + milliseconds;
            while (Now < end) Step();
        }

        /// <summary>How near the head of one snake comes to the body of another.</summary>
        public static float Reach(SnakeComponent from, SnakeComponent to)
        {
            return to.HeadPositionList.Select(p => FVector2.Distance(from.Position, p)).DefaultIfEmpty(float.MaxValue).Min();
        }
    }

    class Snake : SnakeComponent.IHandler
    {
        public uint Id;
        public FVector2? Start;
        public float Moved;
        public bool Grew;
        public int Deaths;
        public uint ItemId;
        public readonly List<uint> BuffsStarted = new List<uint>(), BuffsEnded = new List<uint>(), Killed = new List<uint>();
        /// <summary>Each missile: the item and its target; then whether it hit.</summary>
        public readonly List<uint[]> Flys = new List<uint[]>();
        public readonly List<bool> FlyEnds = new List<bool>();
        /// <summary>Each change of the energy, new less old.</summary>
        public readonly List<long> Energy = new List<long>();
        /// <summary>The joints last handed on, the head first.</summary>
        public List<FVector2> Joints = new List<FVector2>();

        public void OnStart(uint id, string name, string skinId) { Id = id; }
        public void OnCreat(uint cacheEnergy, FVector2 pos, FVector2 dir) { Start = pos; }
        public void OnEnd() { }
        public void OnUpdatePoint(List<FVector2> pos)
        {
            Joints = new List<FVector2>(pos);
            if (Start.HasValue && pos.Count > 0) Moved = Math.Max(Moved, FVector2.Distance(Start.Value, pos[0]));
        }
        public void OnRecv(FVector2 pos, FVector2 dir) { Start = pos; }
        public void OnUpdateHeadPos(FVector2 pos) { }
        public void OnWhoSkillWho(uint murdererKillNum, uint continuousKillNum, uint killedId) { Killed.Add(killedId); }
        public void OnSetItemId(uint itemId) { ItemId = itemId; }
        public void OnYouQuit(SurvivalYourSnakeQuitMessage survivalSnakeQuitMessage) { }
        public void OnSyncHeadDirPos(FVector2 pos) { }
        public void OnAttributesChange(SnakeAttributes.Attributes attributes, object oldValue, object newValue)
        {
            if (attributes == SnakeAttributes.Attributes.CacheEnergy)
            {
                Energy.Add(Convert.ToInt64(newValue) - Convert.ToInt64(oldValue));
                if (Convert.ToSingle(newValue) > Convert.ToSingle(oldValue)) Grew = true;
            }
            if (attributes == SnakeAttributes.Attributes.IsDead && (bool)newValue) Deaths++;
        }
        public void OnBuffStart(uint buffId, uint leftCount) { BuffsStarted.Add(buffId); }
        public void OnBuffEnd(uint buffId) { BuffsEnded.Add(buffId); }
        public void OnFlyStart(uint itemId, uint target, uint flyId, uint leftCount) { Flys.Add(new[] { itemId, target }); }
        public void OnFlyEnd(uint flyId, bool hit) { FlyEnds.Add(hit); }
        public void OnFlyUpdate(uint flyId, FVector2 pos, float angle) { }
    }

    class Recorder : BattleManager.IHandler
    {
        public readonly List<Snake> Snakes = new List<Snake>();
        public readonly Dictionary<uint, Snake> ById = new Dictionary<uint, Snake>();
        public int Eaten;
        /// <summary>The beans eaten in the last step: cell, index, who.</summary>
        public readonly List<int[]> EatenNow = new List<int[]>();
        public readonly List<uint> DeadPoints = new List<uint>();
        public readonly List<uint> AntidoteEaters = new List<uint>();
        public FVector2? LiveTrap;
        public object End;

        public SnakeComponent.IHandler OnCreatSnake(uint id) { var s = new Snake(); Snakes.Add(s); ById.Add(id, s); return s; }
        public void OnRemovePoint(int gridId, int index, uint whoEat) { if (whoEat != 0) Eaten++; EatenNow.Add(new[] { gridId, index, (int)whoEat }); }
        public void OnTraditionBattleEnd(TraditionBattleEndMessage m) { End = m; }
        public void OnSurvivalBattleEnd(SurvivalBattleEndMessage m) { End = m; }
        public void OnInfectBattleEnd(InfectBattleEndMessage m) { End = m; }
        public void OnVipBattleEnd(VipBattleEndMessage m) { End = m; }
        public void OnCreatMap(GameModeTemplate template) { }
        public void OnBattleStart() { }
        public void OnWaitBattleStart() { }
        public void OnUpdateWorldPoint(int index, FVector2 newPos) { }
        public void OnCreatAllWorldPoint(uint seed) { }
        public void OnCreatDeadPoint(uint id, List<Bean> deadObjs) { DeadPoints.Add(id); }
        public void OnReduceMapRadius(float nextRadius) { }
        public void OnReduceMapRadiusOk(float currentRadius) { }
        public void OnShowAntidoteReresh(uint id, float pX, float pY, float angle) { }
        public void OnRemoveAntidote(uint who, uint id) { AntidoteEaters.Add(who); }
        public void OnShowVipItem(FVector2 vipItemPos) { }
        public void OnActiveVipItem() { }
        public void OnTrapShow(FVector2 pos, byte status) { LiveTrap = status == 1 ? pos : (FVector2?)null; }
    }
}
