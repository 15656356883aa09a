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

/// <summary>The battle simulation that the offline and online battles rest on: a world of each mode with AI snakes.</summary>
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

    class Snake : SnakeComponent.IHandler
    {
        public FVector2? Start;
        public float Moved;
        public bool Grew;
        public int Deaths;

        public void OnStart(uint id, string name, string skinId) { }
        public void OnCreat(uint cacheEnergy, FVector2 pos, FVector2 dir) { Start = pos; }
        public void OnEnd() { }
        public void OnUpdatePoint(List<FVector2> pos) { if (Start.HasValue && pos.Count > 0) Moved = Math.Max(Moved, FVector2.Distance(Start.Value, pos[0])); }
        public void OnRecv(FVector2 pos, FVector2 dir) { Start = pos; }
        public void OnUpdateHeadPos(FVector2 pos) { }
        public void OnWhoSkillWho(uint murdererKillNum, uint continuousKillNum, uint killedId) { }
        public void OnSetItemId(uint itemId) { }
        public void OnYouQuit(SurvivalYourSnakeQuitMessage survivalSnakeQuitMessage) { }
        public void OnSyncHeadDirPos(FVector2 pos) { }
        public void OnAttributesChange(SnakeAttributes.Attributes attributes, object oldValue, object newValue)
        {
            if (attributes == SnakeAttributes.Attributes.CacheEnergy && Convert.ToSingle(newValue) > Convert.ToSingle(oldValue)) Grew = true;
            if (attributes == SnakeAttributes.Attributes.IsDead && (bool)newValue) Deaths++;
        }
        public void OnBuffStart(uint buffId, uint itemId) { }
        public void OnBuffEnd(uint buffId) { }
        public void OnFlyStart(uint flyId, uint itemId, uint a, uint b) { }
        public void OnFlyEnd(uint flyId, bool hit) { }
        public void OnFlyUpdate(uint flyId, FVector2 pos, float angle) { }
    }

    class Recorder : BattleManager.IHandler
    {
        public readonly List<Snake> Snakes = new List<Snake>();
        public int Eaten;
        public object End;

        public SnakeComponent.IHandler OnCreatSnake(uint id) { var s = new Snake(); Snakes.Add(s); return s; }
        public void OnRemovePoint(int gridId, int index, uint whoEat) { if (whoEat != 0) Eaten++; }
        public void OnTraditionBattleEnd(TraditionBattleEndMessage m) { End = m; }
        public void OnSurvivalBattleEnd(SurvivalBattleEndMessage m) { End = m; }
        public void OnInfectBattleEnd(InfectBattleEndMessage m) { End = m; }
        public void OnVipBattleEnd(VipBattleEndMessage m) { End = m; }
        public void OnCreatMap(GameModeTemplate template) { }
        public void OnBattleStart() { }
        public void OnWaitBattleStart() { }
        public void OnUpdateWorldPoint(int index, FVector2 newPos) { }
        public void OnCreatAllWorldPoint(uint seed) { }
        public void OnCreatDeadPoint(uint id, List<Bean> deadObjs) { }
        public void OnReduceMapRadius(float nextRadius) { }
        public void OnReduceMapRadiusOk(float currentRadius) { }
        public void OnShowAntidoteReresh(uint id, float pX, float pY, float angle) { }
        public void OnRemoveAntidote(uint who, uint id) { }
        public void OnShowVipItem(FVector2 vipItemPos) { }
        public void OnActiveVipItem() { }
        public void OnTrapShow(FVector2 pos, byte status) { }
    }
}
