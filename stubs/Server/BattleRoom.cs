// A plain stand-in for the game's battle server, the part of StubServer.GameServer that runs the
// battles. Each battle is the project's own shared battle code: a DevCommon.Snake.Battle
// BattleManager with the world of the active's game mode, the players' snakes and computer snakes
// filling the room up to ActiveTemplate.Count, stepped by a timer thread every
// DataConfig.UpdateRate ms. What the simulation reports through BattleManager.IHandler and each
// snake's SnakeComponent.IHandler goes out as the in-battle messages that the client's
// BattlingLogic reads; the players' steering, speed-up and item requests go into it. A mode's end
// message closes the battle, and each player's reward, exp and history are written to its
// UserEntry from the rank in it.
namespace StubServer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using DevCommon.Common.Lib;
    using DevCommon.Message.Battle;
    using DevCommon.Net;
    using DevCommon.Snake.Battle;
    using DevCommon.Snake.Battle.BuffEnery;
    using DevCommon.Snake.Battle.FlyEnery;
    using DevCommon.Snake.Config;
    using DevCommon.Snake.Config.GameEntry;
    using DevCommon.Snake.Config.Snake;
    using DevCommon.Snake.User;
    using ExitGames.Client.Photon;
    using ProtocolBufferSerializer;

    public partial class GameServer
    {
        /// <summary>The active that is watched: the client always watches with active id 1.</summary>
        private const uint WatchActiveId = 1;

        /// <summary>The battles not ended yet.</summary>
        private readonly List<BattleRoom> m_battles = new List<BattleRoom>();
        private bool m_battlesStopped;

        private partial class Player
        {
            /// <summary>The battle the player is matched to, until it ends or the player quits.</summary>
            public BattleRoom Battle;
            public SnakeComponent Snake;
        }

        #region Requests

        private void HandleBattle(Session s, Player p, OperationCode code, byte[] body)
        {
            var room = p.Battle;
            switch (code)
            {
                case OperationCode.BattlePreMatch:
                    Match(s, p, Read<BattlePreMatchRequestMessage>(body).ActiveId);
                    break;

                case OperationCode.BattlePreOk:
                    {
                        var q = Read<BattlePreOkRequestMessage>(body);
                        if (room == null || p.Snake != null)
                        {
                            Unanswered(s, code, "not matched");
                            break;
                        }
                        // The client makes its battle view on this answer; the battle's messages follow.
                        Reply(s, code, new BattlePreOkResultMessage { MessageId = q.MessageId });
                        room.Join(s, p);
                        break;
                    }

                case OperationCode.BattleWatch:
                    {
                        var q = Read<BattleWatchRequestMessage>(body);
                        var watched = m_battles.FirstOrDefault(b => b.Active.ActiveId == WatchActiveId && b.Manager.AllSnakes.Any());
                        var r = new BattleWatchResultMessage { MessageId = q.MessageId, Progress = q.Progress };
                        if (watched == null) r.Progress = WatchProgress.First;
                        else if (q.Progress == WatchProgress.First) r.Progress = WatchProgress.EnterSc;
                        Reply(s, code, r);
                        if (watched != null && q.Progress == WatchProgress.EnterScOk) watched.Show(s, null);
                        break;
                    }

                case OperationCode.BattleReEnter:
                    // The client reads no answer; the battle as it stands follows.
                    if (room == null) Unanswered(s, code, "in no battle");
                    else room.Show(s, p);
                    break;

                case OperationCode.BattlingSnakeQuitRequest:
                    {
                        var q = Read<BattleSnakeQuitMessgaeRequest>(body);
                        // A watcher leaves the battle it watches.
                        (room ?? m_battles.FirstOrDefault(b => b.Viewers.Contains(s)))?.Quit(s, p);
                        Reply(s, code, new BattleSnakeQuitMessgaeResult { MessageId = q.MessageId });
                        break;
                    }

                case OperationCode.BattlingSnakeMoveRequest:
                    if (p.Snake != null)
                    {
                        var q = Read<SnakeMoveRequestMessage>(body);
                        room.Manager.SetDir(p.Snake.Id, new FVector2(q.X, q.Y));
                    }
                    break;

                case OperationCode.BattlingSnakeMoveSpeedupRequest:
                    if (p.Snake != null) room.Manager.SetSpeedup(p.Snake.Id, Read<SnakeMoveSpeedupRequestMessage>(body).IsSpeedup);
                    break;

                case OperationCode.BattlingSnakeUseItemRequest:
                    if (p.Snake != null) room.Manager.UseItem(p.Snake.Id);
                    break;

                case OperationCode.BattlingCTSPos:
                    // The server keeps the positions; the client's view of them is not read.
                    break;
            }
        }

        /// <summary>
        /// Puts the player in the open battle of the active (one whose computer snakes are not
        /// coming in yet), or in a new one, and takes the active's cost.
        /// </summary>
        private void Match(Session s, Player p, uint activeId)
        {
            var active = DataConfig.Instance.ActiveTemplate.Find(activeId);
            if (active == null || p.Battle != null || !CanPay(p.Entry, active))
            {
                Unanswered(s, OperationCode.BattlePreMatch, "no such active, in a battle already or not enough currency");
                return;
            }
            Pay(p.Entry, active);
            var room = m_battles.FirstOrDefault(b => b.Active == active && !b.Filling);
            if (room == null)
            {
                room = new BattleRoom(this, active);
                m_battles.Add(room);
                new Thread(() => Run(room)) { IsBackground = true, Name = "battle " + activeId }.Start();
                Log("[battle] active " + activeId + " (" + room.Manager.GameModeTemplate.Mode + ") opened");
            }
            room.Players.Add(p);
            p.Battle = room;
            // A notice (message id 0): the client's BattlePreLogic starts loading the battle on it.
            Push(s, OperationCode.BattlePre, new BattlePreResultMessage());
        }

        /// <summary>Steps the battle at the data's update rate, with the time really passed, until it ends.</summary>
        private void Run(BattleRoom room)
        {
            int rate = (int)DataConfig.Instance.UpdateRate;
            var clock = Stopwatch.StartNew();
            long last = 0;
            while (true)
            {
                Thread.Sleep(rate);
                lock (m_lock)
                {
                    if (room.Ended || m_battlesStopped) return;
                    long now = clock.ElapsedMilliseconds;
                    try
                    {
                        room.Step((uint)(now - last));
                    }
                    catch (Exception e)
                    {
                        Log("[battle] active " + room.Active.ActiveId + " stopped: " + e);
                        room.Close();
                        return;
                    }
                    last = now;
                }
            }
        }

        private void EndBattles()
        {
            m_battlesStopped = true;
        }

        /// <summary>
        /// A player still in a battle logs in as Battling; logging in with ForceQuitBattle quits it,
        /// and so does any login of a player matched whose client never loaded the battle.
        /// </summary>
        private bool StillInBattle(Player p, bool forceQuit)
        {
            if (p.Battle != null && (forceQuit || p.Snake == null)) p.Battle.Quit(null, p);
            return p.Battle != null;
        }

        /// <summary>Tells a Battling login where its battle runs; the client re-enters it from there.</summary>
        private void PushReEnter(Session s)
        {
            Push(s, OperationCode.BattleReEnter, new BattleReEnterMessage { ActiveId = s.Player.Battle.Active.ActiveId, Ip = Host });
        }

        #endregion

        #region Currency and settlement

        /// <summary>Takes the cost CanPay allowed: missing tickets are bought at PerCostCurrency each.</summary>
        private static void Pay(UserEntry e, ActiveTemplate active)
        {
            var cost = active.CostCurrency;
            switch (cost.CurrencyType)
            {
                case CurrencyType.GoldCurrency:
                    e.RefreshGoldAmount(cost.Amount, false);
                    break;
                case CurrencyType.DiamondCurrency:
                    e.RefreshDiamondAmount(cost.Amount, false);
                    break;
                case CurrencyType.TicketCurrency:
                    {
                        uint tickets = Math.Min(e.Tickets, cost.Amount);
                        e.RefreshTicketAmount(tickets, false);
                        var per = active.PerCostCurrency;
                        uint bought = (cost.Amount - tickets) * (per == null ? 0 : per.Amount);
                        if (bought == 0) break;
                        if (per.CurrencyType == CurrencyType.GoldCurrency) e.RefreshGoldAmount(bought, false);
                        else e.RefreshDiamondAmount(bought, false);
                        break;
                    }
            }
        }

        /// <summary>
        /// The active's reward and exp for the rank, as the client's BattleSettlementItem shows
        /// them, and the battle in the player's history.
        /// </summary>
        private void Settle(BattleRoom room, Player p, byte rank)
        {
            var active = room.Active;
            int i = Math.Min(rank, active.RewardCount.Length) - 1;
            if (i < 0) return;
            var e = p.Entry;
            int reward = active.RewardCount[i];
            switch (active.RewardType)
            {
                case ActiveTemplate.ActiveRewardType.Gold: e.RefreshGoldAmount((uint)reward, true); break;
                case ActiveTemplate.ActiveRewardType.Diamond: e.RefreshDiamondAmount((uint)reward, true); break;
                case ActiveTemplate.ActiveRewardType.Points: e.RefreshPoints(reward); break;
            }
            e.RefreshLevelExp(active.Exps[i]);
            var h = e.OwnedHistoryData;
            h.TotalBattleNum++;
            if (rank == 1) h.TotalBattleFirstNum++;
            if (p.Snake != null)
            {
                var a = p.Snake.SnakeAttributes;
                h.TotalKillNum += a.TotalKillNum;
                h.MaxKillNum = Math.Max(h.MaxKillNum, a.TotalKillNum);
                h.MaxContinuousKillNum = Math.Max(h.MaxContinuousKillNum, a.MaxContinuousKillNum);
                h.TotalDeadNum += a.DeadCount;
                h.MaxLength = Math.Max(h.MaxLength, a.MaxCount);
                h.TotalLength += a.FinallyCount;
                h.TotalEnergy += a.TotalEnergy;
            }
            Log("[battle] " + e.Account + "#" + e.UserId + " settled: rank " + rank + ", " + active.RewardType + " " + reward + ", exp " + active.Exps[i]);
        }

        #endregion

        #region Sending

        /// <summary>An in-battle event to one session, not logged (many go out each step).</summary>
        private void Tell(Session s, OperationCode code, object message)
        {
            Write(s, code, ProtocolMessageSeriablizer.Serialize(message));
        }

        private void Write(Session s, OperationCode code, byte[] body)
        {
            if (!m_sessions.Contains(s)) return;
            try
            {
                PhotonWire.WriteFrame(s.Stream, PhotonWire.KindEvent, (byte)code, 0, null, new Dictionary<byte, object> { { (byte)code, body } });
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // The session is closing; its reader thread takes it out.
            }
        }

        private static FVector2Message V(FVector2 v)
        {
            return new FVector2Message { X = v.X, Y = v.Y };
        }

        #endregion

        /// <summary>One battle: the shared BattleManager and the sessions that receive its messages.</summary>
        private class BattleRoom : BattleManager.IHandler
        {
            private readonly GameServer m_server;
            /// <summary>The dead points of the snakes that died this step, sent with their death.</summary>
            private readonly Dictionary<uint, List<CreatSnakeDeadPointMessage.DeadPoint>> m_dead = new Dictionary<uint, List<CreatSnakeDeadPointMessage.DeadPoint>>();

            public readonly ActiveTemplate Active;
            public readonly BattleManager Manager;
            public readonly List<Player> Players = new List<Player>();
            /// <summary>The players' battle sessions and the watchers' sessions.</summary>
            public readonly List<Session> Viewers = new List<Session>();
            /// <summary>Computer snakes are coming in: no more players are matched to this battle.</summary>
            public bool Filling;
            public bool Ended;

            public BattleRoom(GameServer server, ActiveTemplate active)
            {
                m_server = server;
                Active = active;
                Manager = new BattleManager(this, active, false);
            }

            public void Step(uint delta)
            {
                Viewers.RemoveAll(v => !m_server.m_sessions.Contains(v));
                Manager.Update(delta);
                FlushDead();
            }

            public void Broadcast(OperationCode code, object message)
            {
                var body = ProtocolMessageSeriablizer.Serialize(message);
                foreach (var v in Viewers.ToArray()) m_server.Write(v, code, body);
            }

            /// <summary>
            /// A player whose client has loaded the battle: it gets the map and the snakes so far,
            /// then its own snake. The first one lets the computer snakes come in.
            /// </summary>
            public void Join(Session s, Player p)
            {
                Viewers.Add(s);
                m_server.Tell(s, OperationCode.BattlingCreatMapPoint, new CreatMapPointMessage { Seed = Manager.World.Seed });
                foreach (var k in Manager.AllSnakes)
                {
                    m_server.Tell(s, OperationCode.BattlingCreatSnake, new CreatSnakeMessage
                    {
                        Id = k.Id, CacheEnergy = k.SnakeAttributes.CacheEnergy, Pos = V(k.Position), Dir = V(k.SnakeCtrl.Dir), PlayerName = k.PlayerName, SkinId = k.SkinId,
                    });
                    if (k.UserId != null) m_server.Tell(s, OperationCode.BattlingUserId, new YourSnakeUserIdMessage { UserId = k.UserId, SnakeId = k.Id });
                }
                SnakeComponent snake;
                Manager.CreatSnake(p.Entry.SkinId, p.Entry.PlayerName, false, out snake);
                snake.UserId = p.Entry.UserId;
                p.Snake = snake;
                m_server.Push(s, OperationCode.BattlingYourSnake, new YourSnakeMessage { Id = snake.Id });
                Broadcast(OperationCode.BattlingUserId, new YourSnakeUserIdMessage { UserId = snake.UserId, SnakeId = snake.Id });
                if (Filling) return;
                Filling = true;
                // With the room full of players already no computer snake comes, and the wait starts now.
                if (!Manager.CreatAiOk(Players.Count)) Manager.WaitNewBattle();
            }

            /// <summary>
            /// A watcher, or a player re-entering: the battle as it stands (snakes, points, time
            /// left, the mode's data), then the player's own snake.
            /// </summary>
            public void Show(Session s, Player p)
            {
                m_server.Log("[battle] " + Who(s) + (p == null ? " watches" : " re-enters") + " active " + Active.ActiveId);
                Viewers.Add(s);
                var snakes = Manager.AllSnakes.ToArray();
                if (snakes.Length == 0) m_server.Tell(s, OperationCode.BattlingCreatMapPoint, new CreatMapPointMessage { Seed = Manager.World.Seed });
                else m_server.Tell(s, OperationCode.BattlingWatch, new StartWatchBattleMessage
                {
                    AllSnakes = snakes.Select(k => new StartWatchSnakeMessage
                    {
                        Id = k.Id,
                        PlayerName = k.PlayerName,
                        SkinId = k.SkinId,
                        // The joints are head first; the client rebuilds the body from the tail to the head.
                        FVector2Messages = k.HeadPositionList.Count == 0 ? null : Enumerable.Reverse(k.HeadPositionList).Select(V).ToArray(),
                        Dir = V(k.SnakeCtrl.Dir),
                        ItemId = k.ItemId,
                        BuffUseCount = k.SnakeUseItem == null ? (uint?)null : k.SnakeUseItem.UseCount,
                        MissleFlySyncData = k.FlyCtrl.GetAllMissleSyncData(),
                        BuffSyncData = k.BuffCtrl.GetAllBuffSyncData(),
                        KillNum = k.SnakeAttributes.TotalKillNum,
                        UserId = k.UserId,
                        Hp = k.SnakeAttributes.Hp,
                    }).ToArray(),
                    Seed = Manager.World.Seed,
                    WorldPointSyncs = Manager.World.WorldPointSyncs,
                    DeadPointSyncs = Manager.World.DeadPointSyncs,
                    // 0 while the battle has not started.
                    Time = Manager.IsAssaultMode ? 0 : (uint)Math.Max(1, Manager.LeftTimeCount),
                });
                foreach (var k in snakes)
                {
                    m_server.Tell(s, OperationCode.BattlingSnakeEnergyChange, new SnakeEnergyChangeMessage { Id = k.Id, Energy = k.SnakeAttributes.CacheEnergy });
                    if (k.SnakeAttributes.IsVip) m_server.Tell(s, OperationCode.BattlingSnakeIsVipChange, new SnakeVipChangeMessage { Id = k.Id, IsVip = true });
                }
                var world = Manager.World;
                if (world is InfectWorldComponent)
                    m_server.Tell(s, OperationCode.BattlingSyncInject, new SyncInjectDataInfoMessage
                    {
                        // The client takes the last one as the root of the infection.
                        InjectList = snakes.Where(k => k.SnakeAttributes.IsInfect).OrderBy(k => k.SnakeAttributes.IsRootInfect).Select(k => k.Id).ToList(),
                        AntidoteList = ((InfectWorldComponent)world).AllAbtudote.Select(a => new SyncInjectDataInfoMessage.Antidote { Id = a.Id, X = a.Position.X, Y = a.Position.Y, Angle = a.Angle }).ToList(),
                    });
                else if (world is SurvivalWorldComponent)
                {
                    var w = (SurvivalWorldComponent)world;
                    m_server.Tell(s, OperationCode.BattlingSyncSurvival, new SyncSurvivalDataInfoMessage { CurrentRadius = w.CurrentSmallRadio, NextRadius = w.WarningNextSmallRadio, TrapX = w.RandomTrapX, TrapY = w.RandomTrapY });
                }
                else if (world is VipWorldComponent)
                {
                    var w = (VipWorldComponent)world;
                    var vip = snakes.FirstOrDefault(k => k.SnakeAttributes.IsVip);
                    m_server.Tell(s, OperationCode.BattlingSyncVip, new SyncVipDataInfoMessage
                    {
                        VipId = vip == null ? (uint?)null : vip.Id, VipItemX = w.Pos == null ? (float?)null : w.Pos.Value.X, VipItemY = w.Pos == null ? (float?)null : w.Pos.Value.Y, IsActive = w.IsActive,
                    });
                }
                if (p != null && p.Snake != null && snakes.Contains(p.Snake)) m_server.Push(s, OperationCode.BattlingYourSnake, new YourSnakeMessage { Id = p.Snake.Id });
            }

            /// <summary>
            /// The player's snake leaves the battle (in a running survival battle it keeps its rank
            /// among the eliminated, and is settled with it); a watcher stops watching.
            /// </summary>
            public void Quit(Session s, Player p)
            {
                if (p.Battle == this)
                {
                    var snake = p.Snake;
                    if (snake != null)
                    {
                        bool survival = Manager.GameModeTemplate.Mode == GameModeTemplate.GameMode.Survival && !Manager.IsAssaultMode;
                        // In survival this tells every client, the quitting one too, the rank.
                        Manager.RemoveComponetDoSurresult(snake.Id);
                        Viewers.Remove(s);
                        Broadcast(OperationCode.BattlingWhoseSnakeQuit, new WhoseSnakeQuitMessage { Id = snake.Id });
                        if (survival) m_server.Settle(this, p, snake.SnakeAttributes.Rank);
                    }
                    Players.Remove(p);
                    p.Battle = null;
                    p.Snake = null;
                    m_server.Log("[battle] " + p.Entry.Account + "#" + p.Entry.UserId + " quit active " + Active.ActiveId);
                    // Nobody left to start it.
                    if (Players.Count == 0 && !Filling) Close();
                }
                Viewers.Remove(s);
            }

            public void Close()
            {
                Ended = true;
                Viewers.Clear();
                foreach (var p in Players)
                {
                    p.Battle = null;
                    p.Snake = null;
                }
                m_server.m_battles.Remove(this);
            }

            /// <summary>The mode's end message to everyone, then each player still in the battle settled by its rank.</summary>
            private void End(OperationCode code, object message, IEnumerable<Tuple<uint?, byte>> ranks)
            {
                FlushDead();
                Broadcast(code, message);
                m_server.Log("[battle] active " + Active.ActiveId + " ended: " + code);
                foreach (var r in ranks)
                {
                    var p = Players.FirstOrDefault(o => o.Entry.UserId == r.Item1);
                    if (p != null) m_server.Settle(this, p, r.Item2);
                }
                Close();
            }

            private void FlushDead()
            {
                foreach (var d in m_dead) Broadcast(OperationCode.BattlingCreatSnakeDeadPoint, new CreatSnakeDeadPointMessage { Id = d.Key, DeadPoints = d.Value });
                m_dead.Clear();
            }

            /// <summary>A snake's death goes out once a step, with the points it left.</summary>
            public void Dead(uint id, IEnumerable<Bean> beans)
            {
                List<CreatSnakeDeadPointMessage.DeadPoint> points;
                if (!m_dead.TryGetValue(id, out points)) m_dead.Add(id, points = new List<CreatSnakeDeadPointMessage.DeadPoint>());
                points.AddRange(beans.Select(b => new CreatSnakeDeadPointMessage.DeadPoint { Pos = V(b.Postion.Value), Scale = b.Scale }));
            }

            #region BattleManager.IHandler

            void BattleManager.IHandler.OnCreatMap(GameModeTemplate template)
            {
                // The client builds the map from the same template.
            }

            SnakeComponent.IHandler BattleManager.IHandler.OnCreatSnake(uint id)
            {
                return new SnakeProxy(this, id);
            }

            void BattleManager.IHandler.OnBattleStart()
            {
                m_server.Log("[battle] active " + Active.ActiveId + " started with " + Manager.AllSnakes.Count() + " snakes");
                Broadcast(OperationCode.BattlingStart, new BattlingStartMessage());
            }

            void BattleManager.IHandler.OnWaitBattleStart()
            {
                Broadcast(OperationCode.BattlingWaitOk, new WaitBattleOkMessage());
            }

            void BattleManager.IHandler.OnTraditionBattleEnd(TraditionBattleEndMessage m)
            {
                End(OperationCode.TraditionBattleEnd, m, m.SnakeDatas.Select(d => Tuple.Create(d.UserId, d.Rank)));
            }

            void BattleManager.IHandler.OnSurvivalBattleEnd(SurvivalBattleEndMessage m)
            {
                End(OperationCode.SurvivalBattleEnd, m, m.SnakeDatas.Select(d => Tuple.Create(d.UserId, d.Rank)));
            }

            void BattleManager.IHandler.OnInfectBattleEnd(InfectBattleEndMessage m)
            {
                End(OperationCode.InfectBattleEnd, m, m.SnakeDatas.Select(d => Tuple.Create(d.UserId, d.Rank)));
            }

            void BattleManager.IHandler.OnVipBattleEnd(VipBattleEndMessage m)
            {
                End(OperationCode.VipBattlEnd, m, m.SnakeDatas.Select(d => Tuple.Create(d.UserId, d.Rank)));
            }

            #endregion

            #region WorldComponent.IHandler

            void WorldComponent.IHandler.OnUpdateWorldPoint(int index, FVector2 newPos)
            {
                Broadcast(OperationCode.BattlingRefreshMapPoint, new RefreshMapPointMessage { Index = index, Pos = V(newPos) });
            }

            void WorldComponent.IHandler.OnCreatAllWorldPoint(uint seed)
            {
                Broadcast(OperationCode.BattlingCreatMapPoint, new CreatMapPointMessage { Seed = seed });
            }

            void WorldComponent.IHandler.OnRemovePoint(int gridId, int index, uint whoEat)
            {
                Broadcast(OperationCode.BattlingRemoveMapPoint, new RemoveMapPointMessage { GridId = gridId, Index = index, WhoEat = whoEat });
            }

            void WorldComponent.IHandler.OnCreatDeadPoint(uint id, List<Bean> deadObjs)
            {
                Dead(id, deadObjs);
            }

            void WorldComponent.IHandler.OnReduceMapRadius(float nextRadius)
            {
                Broadcast(OperationCode.BattlingReduceMapRadius, new ReduceMapRadiusMessage { Radius = nextRadius });
            }

            void WorldComponent.IHandler.OnReduceMapRadiusOk(float currentRadius)
            {
                Broadcast(OperationCode.BattlingReduceMapRadiusOk, new ReduceMapRadiusMessage { Radius = currentRadius });
            }

            void WorldComponent.IHandler.OnShowAntidoteReresh(uint id, float pX, float pY, float angle)
            {
                Broadcast(OperationCode.BattlingAntidoteUpdatePoint, new AntidoteUpdatePointMessgae { Id = id, PX = pX, PY = pY, Angle = angle });
            }

            void WorldComponent.IHandler.OnRemoveAntidote(uint who, uint id)
            {
                Broadcast(OperationCode.BattlingAntidoteRemove, new AntidoteRemoveMessage { Who = who, Id = id });
            }

            void WorldComponent.IHandler.OnShowVipItem(FVector2 vipItemPos)
            {
                Broadcast(OperationCode.BattlingShowVipItem, new ShowVipItemMessage { X = vipItemPos.X, Y = vipItemPos.Y });
            }

            void WorldComponent.IHandler.OnActiveVipItem()
            {
                Broadcast(OperationCode.BattlingActiveVipItem, new ActiveVipItemMessage());
            }

            void WorldComponent.IHandler.OnTrapShow(FVector2 pos, byte status)
            {
                Broadcast(OperationCode.BattlingTrap, new BattlingTrapMessage { X = pos.X, Y = pos.Y, Status = status });
            }

            #endregion
        }

        /// <summary>One snake of a battle: what the shared SnakeComponent reports goes out as its messages.</summary>
        private class SnakeProxy : SnakeComponent.IHandler
        {
            private readonly BattleRoom m_room;
            private readonly uint m_id;
            private string m_name;
            private string m_skinId;

            public SnakeProxy(BattleRoom room, uint id)
            {
                m_room = room;
                m_id = id;
            }

            void SnakeComponent.IHandler.OnStart(uint id, string name, string skinId)
            {
                m_name = name;
                m_skinId = skinId;
            }

            void SnakeComponent.IHandler.OnCreat(uint cacheEnergy, FVector2 pos, FVector2 dir)
            {
                m_room.Broadcast(OperationCode.BattlingCreatSnake, new CreatSnakeMessage { Id = m_id, CacheEnergy = cacheEnergy, Pos = V(pos), Dir = V(dir), PlayerName = m_name, SkinId = m_skinId });
            }

            void SnakeComponent.IHandler.OnEnd()
            {
                m_room.Dead(m_id, Enumerable.Empty<Bean>());
            }

            void SnakeComponent.IHandler.OnUpdatePoint(List<FVector2> pos)
            {
                // The client lays the body out behind the head it is sent.
            }

            void SnakeComponent.IHandler.OnRecv(FVector2 pos, FVector2 dir)
            {
                m_room.Broadcast(OperationCode.BattlingRecvSnake, new RecvSnakeMessage { Id = m_id, Pos = V(pos), Dir = V(dir) });
            }

            void SnakeComponent.IHandler.OnUpdateHeadPos(FVector2 pos)
            {
            }

            void SnakeComponent.IHandler.OnWhoSkillWho(uint murdererKillNum, uint continuousKillNum, uint killedId)
            {
                m_room.Broadcast(OperationCode.BattlingSnakeWhoKillWho, new SnakeWhoKillWhoMessage { MurdererId = m_id, MurdererKillNum = murdererKillNum, ContinuousKillNum = continuousKillNum, KilledId = killedId });
            }

            void SnakeComponent.IHandler.OnSetItemId(uint itemId)
            {
                m_room.Broadcast(OperationCode.BattlingSnakeSetItem, new SnakeSetItemMessage { Id = m_id, ItemId = itemId });
            }

            void SnakeComponent.IHandler.OnYouQuit(SurvivalYourSnakeQuitMessage survivalSnakeQuitMessage)
            {
                m_room.Broadcast(OperationCode.BattlingYourSnakeQuit, survivalSnakeQuitMessage);
            }

            void SnakeComponent.IHandler.OnSyncHeadDirPos(FVector2 pos)
            {
                m_room.Broadcast(OperationCode.BattlingSnakeHeadData, new SnakeHeadDataMessage { Id = (byte)m_id, X = pos.X, Y = pos.Y });
            }

            void SnakeAttributes.IHandler.OnAttributesChange(SnakeAttributes.Attributes attr, object oldValue, object newValue)
            {
                switch (attr)
                {
                    case SnakeAttributes.Attributes.CacheEnergy:
                        m_room.Broadcast(OperationCode.BattlingSnakeEnergyChange, new SnakeEnergyChangeMessage { Id = m_id, Energy = (uint)newValue });
                        break;
                    case SnakeAttributes.Attributes.Scale:
                        m_room.Broadcast(OperationCode.BattlingSnakeScaleChange, new SnakeScaleChangeMessage { Id = m_id, Scale = (float)newValue });
                        break;
                    case SnakeAttributes.Attributes.SpeedUp:
                        m_room.Broadcast(OperationCode.SpeedUp, new SnakeSpeedUpChangeMessage { Id = m_id, IsSpeedUp = (bool)newValue });
                        break;
                    case SnakeAttributes.Attributes.Invincible:
                        m_room.Broadcast(OperationCode.BattlingInvincible, new SnakeInvincibleMessage { Id = m_id, IsInvincible = (bool)newValue });
                        break;
                    case SnakeAttributes.Attributes.Hp:
                        m_room.Broadcast(OperationCode.BattlingSnakeHpChange, new SnakeHpChangeMessage { Id = m_id, Hp = (uint)newValue });
                        break;
                    case SnakeAttributes.Attributes.IsInject:
                        m_room.Broadcast(OperationCode.BattlingSnakeInfectChange, new SnakeInfectChangeMessage { Id = m_id, IsInfect = (bool)newValue });
                        break;
                    case SnakeAttributes.Attributes.IsRootInfect:
                        if ((bool)newValue) m_room.Broadcast(OperationCode.BattlingSnakeRootInfectChange, new SnakeInfectRootChangeMessage { Id = m_id });
                        break;
                    case SnakeAttributes.Attributes.IsEatAntidote:
                        m_room.Broadcast(OperationCode.BattlingSnakeIsEatAntidoteChange, new SnakeIsEatAntidoteChangeMessage { Id = m_id, IsEatAntidote = (bool)newValue });
                        break;
                    case SnakeAttributes.Attributes.IsVip:
                        m_room.Broadcast(OperationCode.BattlingSnakeIsVipChange, new SnakeVipChangeMessage { Id = m_id, IsVip = (bool)newValue });
                        break;
                    // Radius, speeds and turn rate follow on the client from energy and speed-up;
                    // deaths and kills go out with their own messages.
                }
            }

            void BuffController.IHandler.OnBuffStart(uint id, uint leftCount)
            {
                m_room.Broadcast(OperationCode.BattlingSnakeBuffItemStart, new SnakeBuffItemStartMessage { Id = m_id, ItemId = id, LeftCount = leftCount });
            }

            void BuffController.IHandler.OnBuffEnd(uint id)
            {
                m_room.Broadcast(OperationCode.BattlingSnakeBuffItemEnd, new SnakeBuffItemEndMessage { Id = m_id, ItemId = id });
            }

            void FlyController.IHandler.OnFlyStart(uint id, uint target, uint flyId, uint leftCount)
            {
                m_room.Broadcast(OperationCode.BattlingSnakeFlyItemStart, new SnakeFlyItemStartMessage { Id = m_id, ItemId = id, TargetId = target, FlyId = flyId, LeftCount = leftCount });
            }

            void FlyController.IHandler.OnFlyEnd(uint flyId, bool isAck)
            {
                m_room.Broadcast(OperationCode.BattlingSnakeFlyItemEnd, new SnakeFlyItemEndMessage { Id = m_id, FlyId = flyId, IsAck = isAck });
            }

            void FlyController.IHandler.OnFlyUpdate(uint flyId, FVector2 pos, float angle)
            {
                // The client flies the missile itself between start and end.
            }
        }
    }
}
