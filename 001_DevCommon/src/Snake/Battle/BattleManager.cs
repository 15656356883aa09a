/*
 * Runs one snake battle. The constructor picks a world component from the game mode template,
 * registers it and the map, and can add one default snake plus AI snakes that then join one at a
 * time. After the last AI joins, WaitNewBattle starts a preparation period (assault mode). When
 * that period ends, every snake is reset, the world is started and the countdown deadline is
 * fixed. On each tick Update asks the world which end rule applies, and when the battle ends it
 * ranks the snakes and passes a result message for the current mode to the handler. Live snakes
 * are kept by id in a dictionary, and survival snakes that quit move to a separate list so they
 * still get a rank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevCommon.Common.App;
using DevCommon.Common.Behavior;
using DevCommon.Common.Lib;
using DevCommon.Message.Battle;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;

namespace DevCommon.Snake.Battle
{
    /// <summary>
    /// Snakes and the world are components of this manager, and the add and remove overrides below
    /// keep the id dictionary and the world's colliders in step with the base component list.
    /// </summary>
    public class BattleManager : Manager
    {
        #region filed

        /// <summary>
        /// Callbacks the manager raises to its owner. The same handler is also given to the world
        /// component, which is why it extends WorldComponent.IHandler. OnCreatSnake must return the
        /// handler that is attached to the new snake.
        /// </summary>
        public interface IHandler : WorldComponent.IHandler
        {
            void OnCreatMap(GameModeTemplate template);
            SnakeComponent.IHandler OnCreatSnake(uint id);
            void OnBattleStart();
            void OnWaitBattleStart();
            void OnTraditionBattleEnd(TraditionBattleEndMessage battleEndMessage);
            void OnSurvivalBattleEnd(SurvivalBattleEndMessage survivalBattleEndMessage);
            void OnInfectBattleEnd(InfectBattleEndMessage battleEndMessage);
            void OnVipBattleEnd(VipBattleEndMessage battleEndMessage);
        }

        private readonly ActiveTemplate m_activeTemplate;
        private readonly GameModeTemplate m_gameModeTemplate;
        private readonly IHandler m_handler;
        /// <summary>
        /// Chosen in the constructor from the game mode; it reports which end rule applies and
        /// holds the snakes as colliders.
        /// </summary>
        private readonly WorldComponent m_world;
        /// <summary>
        /// Live snakes keyed by component id; filled and emptied only through the AddComponent and
        /// RemoveComponent overrides.
        /// </summary>
        private readonly Dictionary<uint, SnakeComponent> m_snakeComponent = new Dictionary<uint, SnakeComponent>();

        //存活的死亡玩家（生存活动时使用）
        private readonly List<SnakeComponent> m_survivalDeadSnakeComponent = new List<SnakeComponent>();

        /// <summary>
        /// Wall-clock deadline set when preparation ends: now plus the template's Time in
        /// milliseconds; read by LeftTimeCount.
        /// </summary>
        private DateTime m_targetTime;

        //开场准备
        private bool m_isAssaultMode = true;
        /// <summary>
        /// Round-robin cursor into the AI difficulty array; it goes up once per AI snake and is
        /// never reset.
        /// </summary>
        private int m_aiDiffQueue = 0;

        /// <summary>
        /// Set by either end routine, after which Update does nothing, so end messages go out once.
        /// </summary>
        private bool m_battleEnd;
        /// <summary>
        /// Pool of random player names; the name of each created snake is taken out of it.
        /// </summary>
        private PlayerNameManager m_playerMgr;

        #endregion

        #region constructor

        public BattleManager(IHandler handler, ActiveTemplate template, bool isCreatDefaultSnake)
        {
            m_activeTemplate = template;
            m_gameModeTemplate = DataConfig.Instance.GameModeTemplate.Find(template.GameMode);
            m_handler = handler;
            // Tradition and Item share one world type. Survival's world gets a callback that reads
            // the live snake count each time it is called. Any other mode throws.
            switch (m_gameModeTemplate.Mode)
            {
                case GameModeTemplate.GameMode.Tradition:
                case GameModeTemplate.GameMode.Item:
                    m_world = new TraditionWorldComponent(m_handler, m_gameModeTemplate);
                    break;
                case GameModeTemplate.GameMode.Survival:
                    m_world = new SurvivalWorldComponent(() => m_snakeComponent.Count, m_handler, m_gameModeTemplate);
                    break;
                case GameModeTemplate.GameMode.Infect:
                    m_world = new InfectWorldComponent(m_handler, m_gameModeTemplate);
                    break;

                case GameModeTemplate.GameMode.Vip:
                    m_world = new VipWorldComponent(m_handler, m_gameModeTemplate);
                    break;
                default:
                    throw new ArgumentNullException("unknow game mode type: " + m_gameModeTemplate.Mode);
            }

            // Registered with no awake callback, ahead of any snake.
            AddComponent(m_world, null);
            CreatMap(m_gameModeTemplate);
            m_playerMgr = new PlayerNameManager();
            // The default snake uses the default skin (null skinId), and AI fill counts it as the
            // one existing snake, so Count 10 schedules 9 AI snakes. Without it, the caller must
            // start AI creation itself.
            if (isCreatDefaultSnake)
            {
                CreatSnake(null, m_playerMgr.GetRandomName(), false);
                CreatAiOk(1);
            }
        }

        #endregion

        #region game loop

        /// <summary>
        /// Fills the battle up to the active template's Count. Returns false and schedules nothing
        /// when currentCount already reaches Count, so WaitNewBattle is not started from here in
        /// that case.
        /// </summary>
        public bool CreatAiOk(int currentCount)
        {
            var count = m_activeTemplate.Count - currentCount;
            var r = count > 0;
            if (r)
                CreatAi(count, 0);

            return r;
        }

        /// <summary>
        /// Creates AI snakes one step at a time. Each step runs after a delay, adds one AI with a
        /// random skin and name, then calls itself again with one fewer. After the last step it
        /// calls WaitNewBattle. For example, count 3 gives three delayed steps, each scheduled only
        /// after the previous one has run.
        /// </summary>
        public void CreatAi(int count, int index)
        {
            var needCreatCount = 1;
            // Drawn once per call, so each AI step gets its own delay from FMathf.Range(500, 2000)
            // milliseconds.
            var waitTime = (uint) FMathf.Range(500, 2000);
            Invoke(() =>
            {
                for (var i = 0; i < needCreatCount; i++)
                {
                    CreatSnake(DataConfig.Instance.SnakeSkinTemplates.GetRandom().Id, m_playerMgr.GetRandomName(), true);
                }
                // count is captured by the lambda, so the decrement here is what the recursive
                // call receives.
                count -= needCreatCount;
                if (count > 0)
                {
                    var ix = 0;
                    if (index == 0)
                        ix = 1;
                    if (index == 1)
                        ix = 2;
                    CreatAi(count, ix);
                }
                else
                    WaitNewBattle();
            }, waitTime);
        }
        /// <summary>
        /// Nothing runs after the battle ends. Components still update during preparation, but end
        /// checks only start once OnAssaultModeEnd clears assault mode. A Null stage from the world
        /// returns at once, CountDown defers to the timer, and Condition ends the battle
        /// immediately.
        /// </summary>
        public override void Update(uint deltaTime)
        {
            if (m_battleEnd) return;
            base.Update(deltaTime);
            if (m_isAssaultMode) return;
            var r = m_world.OnBattleEnd();
            if (r == WorldComponent.Stage.Null) return;
            switch (r)
            {
                case WorldComponent.Stage.Null:
                    break;
                case WorldComponent.Stage.CountDown:
                    CheckBattleEnd(deltaTime);
                    break;
                case WorldComponent.Stage.Condition:
                    SetBattleConditionEnd();
                    break;
                default:
                    throw new ArgumentNullException("unknown type: " + r);
            }
        }

        //检查战斗结束
        private void CheckBattleEnd(uint deltaTime)
        {
            if (LeftTimeCount <= 0)
            {
                SetBattleCountDownEnd();
                Game.Log("m_battleEnd");
            }
        }

        #endregion

        #region set battle end

        //设置战斗条件结束（生存or传染）
        private void SetBattleConditionEnd()
        {
            m_battleEnd = true;
            switch (m_gameModeTemplate.Mode)
            {
                case GameModeTemplate.GameMode.Survival:
                {
                    // Union drops a snake that appears in both the live and dead collections. rank
                    // is a byte, so with more than 255 snakes it wraps to 0.
                    var sort = AllSnakes.Union(m_survivalDeadSnakeComponent).OrderByDescending(v => v.SnakeAttributes.SurvivalLeftTime);
                    byte rank = 1;
                    foreach (var snake in sort)
                    {
                        snake.SnakeAttributes.Rank = rank;
                        rank++;
                    }

                    var msg = new SurvivalBattleEndMessage()
                    {
                        SnakeDatas = sort.Select(s => new SurvivalBattleEndMessage.SnakeData()
                        {
                            LeftTime = s.SnakeAttributes.SurvivalLeftTime,
                            PlayerName = s.PlayerName,
                            TotalKillNum = s.SnakeAttributes.TotalKillNum,
                            UserId = s.UserId,
                            Rank = s.SnakeAttributes.Rank
                        }).ToArray()
                    };

                    m_handler.OnSurvivalBattleEnd(msg);
                    break;
                }
                case GameModeTemplate.GameMode.Infect:
                {
                    var survivors = AllSnakes.Where(s => !s.SnakeAttributes.IsInfect);
                    var infected = AllSnakes.Where(s => s.SnakeAttributes.IsInfect);
                    // A typed null so the conditional expressions below yield uint?; each row
                    // fills only the kill count for its own side.
                    uint? nullUint = null;
                    var rankAll = infected.OrderByDescending(s => s.SnakeAttributes.KillSurvivorsCount).ThenByDescending(s => s.SnakeAttributes.CacheEnergy).Union(survivors.OrderByDescending(s => s.SnakeAttributes.CacheEnergy));
                    byte rank = 1;
                    foreach (var snake in rankAll)
                    {
                        snake.SnakeAttributes.Rank = rank;
                        rank++;
                    }
                    m_handler.OnInfectBattleEnd(new InfectBattleEndMessage
                    {
                        Win = InfectBattleEndMessage.WhoWin.Infected,
                        SnakeDatas = rankAll.Select(s => new InfectBattleEndMessage.SnakeData
                        {
                            KillSurvivorsCount = s.SnakeAttributes.IsInfect ? s.SnakeAttributes.KillSurvivorsCount : nullUint,
                            KillInjectNum = s.SnakeAttributes.IsInfect ? nullUint : s.SnakeAttributes.KillInfectCount,
                            FinallyEnergy = s.SnakeAttributes.CacheEnergy,
                            PlayerName = s.PlayerName,
                            UserId = s.UserId,
                            Rank = s.SnakeAttributes.Rank
                        }).ToArray()
                    });
                    break;
                }
               
                default:
                    throw new ArgumentNullException("not need condition" + m_gameModeTemplate.Mode);
            }
        }

        #endregion

        #region 玩家中途退出（一整束投降）治疗自动结束

        //玩家中途退出（一整束投降）治疗自动结束
        internal void RemoveComponetDoSurresult(uint id)
        {
            if (IsAssaultMode || m_gameModeTemplate.Mode != GameModeTemplate.GameMode.Survival)
            {
                RemoveComponent(id);
            }
            else
            {
                var snake = FindSnakeComponentById(id);
                if (snake != null)
                {
                    SetSnakeEnd(snake);
                    snake.Handler.OnYouQuit(new SurvivalYourSnakeQuitMessage()
                    {
                        Id = snake.Id,
                        IsLastOne = false,
                        Rank = GetSurvivalRankAfterRemove(id),
                        IsQuit = true,
                    });
                }
            }
        }

        /// <summary>
        /// Live count as a byte: the snake about to leave takes the last live place, so 5 live
        /// snakes give rank 5.
        /// </summary>
        public byte GetSurvivalRankBeforeRemove()
        {
            return (byte) m_snakeComponent.Count;
        }

        /// <summary>
        /// Ranks live and dead snakes together by SurvivalLeftTime, highest first, writing Rank on
        /// each snake up to the target and stopping there. With left times 30, 20 and 10, a target
        /// holding 20 gets 2, and ranks are written only for the first two. Returns 0 if the id is
        /// in neither collection.
        /// </summary>
        public byte GetSurvivalRankAfterRemove(uint id)
        {
            var sort = AllSnakes.Union(m_survivalDeadSnakeComponent).OrderByDescending(v => v.SnakeAttributes.SurvivalLeftTime);
            byte rank = 1;
            foreach (var snake in sort)
            {
                snake.SnakeAttributes.Rank = rank;
                if (snake.Id == id)
                {
                    return rank;
                }
                rank++;
            }
            return 0;
        }


        #endregion

        #region
        //设置战斗倒数结束（计时结束）
        private void SetBattleCountDownEnd()
        {
            m_battleEnd = true;
            switch (m_gameModeTemplate.Mode)
            {
                case GameModeTemplate.GameMode.Tradition:
                case GameModeTemplate.GameMode.Item:
                {
                    var rank = (byte) 1;
                    var sort = AllSnakes.OrderByDescending(v => v.SnakeAttributes.CacheEnergy);
                    foreach (var snake in sort)
                    {
                        snake.SnakeAttributes.Rank = rank;
                        rank++;
                    }

                    var msg = new TraditionBattleEndMessage()
                    {
                        SnakeDatas = sort.Select(s => new TraditionBattleEndMessage.SnakeData()
                        {
                            PlayerName = s.PlayerName,
                            FinallyEnergy = s.SnakeAttributes.CacheEnergy,
                            TotalKillNum = s.SnakeAttributes.TotalKillNum,
                            UserId = s.UserId,
                            Rank = s.SnakeAttributes.Rank
                        }).ToArray()
                    };

                    m_handler.OnTraditionBattleEnd(msg);
                    break;
                }
                case GameModeTemplate.GameMode.Survival:
                    //不需要倒计时方法
                    break;
                case GameModeTemplate.GameMode.Infect:
                {
                    var survivors = AllSnakes.Where(s => !s.SnakeAttributes.IsInfect);
                    var infected = AllSnakes.Where(s => s.SnakeAttributes.IsInfect);

                    uint? nullUint = null;
                    var rankAll = survivors.OrderByDescending(s => s.SnakeAttributes.CacheEnergy).Union(infected.OrderByDescending(s => s.SnakeAttributes.KillSurvivorsCount).ThenByDescending(s => s.SnakeAttributes.CacheEnergy));
                    byte rank = 1;
                    foreach (var snake in rankAll)
                    {
                        snake.SnakeAttributes.Rank = rank;
                        rank++;
                    }

                    m_handler.OnInfectBattleEnd(new InfectBattleEndMessage
                    {
                        Win = InfectBattleEndMessage.WhoWin.Survival,
                        SnakeDatas = rankAll.Select(s => new InfectBattleEndMessage.SnakeData()
                        {
                            KillSurvivorsCount = s.SnakeAttributes.IsInfect ? s.SnakeAttributes.KillSurvivorsCount : nullUint,
                            KillInjectNum = s.SnakeAttributes.IsInfect ? nullUint: s.SnakeAttributes.KillInfectCount,
                            FinallyEnergy = s.SnakeAttributes.CacheEnergy,
                            PlayerName = s.PlayerName,
                            UserId = s.UserId,
                            Rank = s.SnakeAttributes.Rank
                        }).ToArray()
                    });
                    break;
                }
                case GameModeTemplate.GameMode.Vip:
                {
                    var rank = (byte)1;
                    var sort = AllSnakes.OrderByDescending(v => v.SnakeAttributes.CacheEnergy);
                    foreach (var snake in sort)
                    {
                        snake.SnakeAttributes.Rank = rank;
                        rank++;
                    }
                    var msg = new VipBattleEndMessage()
                    {
                        SnakeDatas = sort.Select(s => new VipBattleEndMessage.SnakeData()
                        {
                            FinallyEnergy = s.SnakeAttributes.CacheEnergy,
                            PlayerName = s.PlayerName,
                            VipTime = s.SnakeAttributes.TotalKeepVipTime,
                            UserId = s.UserId,
                            Rank = s.SnakeAttributes.Rank
                        }).ToArray()
                    };
                    m_handler.OnVipBattleEnd(msg);
                    break;
                }
                default:
                    throw new ArgumentNullException("unknow game mode type: " + m_gameModeTemplate.Mode);
            }
        }

        #endregion

        internal void ReclayVipItem()
        {
            m_world.OnReclayVipItem();
        }

        #region new battle

        /// <summary>
        /// Tells the handler the preparation wait has begun and schedules OnAssaultModeEnd after
        /// DataConfig's BattleTimeStart. CreatAi calls this after the last AI snake.
        /// </summary>
        public void WaitNewBattle()
        {
            m_handler.OnWaitBattleStart();
            Invoke(() => OnAssaultModeEnd(), DataConfig.Instance.BattleTimeStart);
        }

        /// <summary>
        /// Starts the battle itself. It clears assault mode so Update begins end checks, creates
        /// world points, resets every live snake with DataConfig's JointNum, sets the deadline from
        /// the template's Time, and finally runs the world's start hook.
        /// </summary>
        private void OnAssaultModeEnd()
        {
            m_isAssaultMode = false;
            m_handler.OnBattleStart();
            m_world.CreatWorldPoint();
            foreach (var snake in AllSnakes) snake.Reset(DataConfig.Instance.JointNum, true);
            m_targetTime = DateTime.Now.AddMilliseconds(m_gameModeTemplate.Time);
            m_world.OnBattleStart();
        }

        #endregion

        #region manager

        /// <summary>
        /// Lookup wrapper by id; unknown ids are ignored.
        /// </summary>
        public void RemoveComponent(uint id)
        {
            var component = FindSnakeComponentById(id);
            if (component != null) RemoveComponent(component);
        }

        /// <summary>
        /// Base removal runs first. A snake then leaves the id dictionary and the world's
        /// colliders, while other component types only go through the base.
        /// </summary>
        public override void RemoveComponent(Component component)
        {
            base.RemoveComponent(component);
            if (component is SnakeComponent)
            {
                m_snakeComponent.Remove(component.Id);
                m_world.RemoveCollider((SnakeComponent) component);
            }
        }

        /// <summary>
        /// After the base registers the component, snakes are indexed by Id; Dictionary.Add throws
        /// if that id is already present.
        /// </summary>
        public override void AddComponent(Component component, Action<uint> awake)
        {
            base.AddComponent(component, awake);
            if (component is SnakeComponent) m_snakeComponent.Add(component.Id, (SnakeComponent) component);
        }

        #endregion

        #region snake

        /// <summary>
        /// Returns null for unknown ids, and each per-id command below relies on that to ignore
        /// stale ids.
        /// </summary>
        public SnakeComponent FindSnakeComponentById(uint id)
        {
            SnakeComponent la;
            m_snakeComponent.TryGetValue(id, out la);
            return la;
        }

        #endregion

        #region map

        private void CreatMap(GameModeTemplate template)
        {
            if (m_handler != null) m_handler.OnCreatMap(template);
        }

        #endregion

        #region snake game

        public SnakeComponent.IHandler CreatSnake(string skinId, string name, bool isAi)
        {
            SnakeComponent sa;
            return CreatSnake(skinId, name, isAi, out sa);
        }

        /// <summary>
        /// Takes the name out of the pool and applies the default skin when none is given. For AI
        /// it picks the next difficulty round-robin, so with three difficulties AIs get 0, 1, 2, 0
        /// and so on. The handler comes from the owner's OnCreatSnake inside the awake callback, so
        /// the returned value is set only if that callback has run by the time AddComponent
        /// returns. The snake is then added to the world's colliders.
        /// </summary>
        public SnakeComponent.IHandler CreatSnake(string skinId, string name, bool isAi, out SnakeComponent snakeComponent)
        {
            m_playerMgr.RemoveName(name);
            SnakeComponent.IHandler r = null;
            if (skinId == null) skinId = DataConfig.Instance.DefaultSkinName;
            Config.DataConfig.Difficulty? difficulty = null;
            if (isAi)
            {
                difficulty = DataConfig.Instance.AiDifficultys[m_aiDiffQueue%DataConfig.Instance.AiDifficultys.Length];
                m_aiDiffQueue++;
                Game.Log(difficulty);
            }

            var snake = new SnakeComponent(this, name, skinId, difficulty);
            AddComponent(snake, id =>
            {
                r = m_handler.OnCreatSnake(id);
                snake.SetHandler(r);
            });
            m_world.AddColliderHandler(snake);
            snakeComponent = snake;

            return r;
        }

        public void SetDir(uint id, FVector2 dir)
        {
            var snake = FindSnakeComponentById(id);
            if (snake != null) snake.SetDir(dir);
        }

        public void SetSpeedup(uint id, bool speedup)
        {
            var snake = FindSnakeComponentById(id);
            if (snake != null) snake.SetSpeedup(speedup);
        }

        /// <summary>
        /// Signed energy is split into size and direction: -5 becomes AddEnergy(5, false), 5
        /// becomes AddEnergy(5, true), and 0 gives (0, false).
        /// </summary>
        public void AddEnergy(uint id, int energy)
        {
            var snake = FindSnakeComponentById(id);
            if (snake != null) snake.AddEnergy((uint) FMathf.Abs(energy), energy > 0);
        }

        public void UseItem(uint id)
        {
            var snake = FindSnakeComponentById(id);
            if (snake != null) snake.UseItem();
        }

        /// <summary>
        /// Removes the snake from play, lets the world recompute its radius offset, and keeps the
        /// snake in the dead list for survival ranking.
        /// </summary>
        public void SetSnakeEnd(SnakeComponent snakeComponent)
        {
            RemoveComponent(snakeComponent);
            m_world.OnRadiusOffsetChange();
            m_survivalDeadSnakeComponent.Add(snakeComponent);
        }

        #endregion

        #region prop

        public GameModeTemplate GameModeTemplate
        {
            get { return m_gameModeTemplate; }
        }

        public ActiveTemplate ActiveTemplate
        {
            get { return m_activeTemplate; }
        }

        /// <summary>
        /// A live view of the dictionary values; adding or removing snakes while it is being
        /// enumerated throws.
        /// </summary>
        public IEnumerable<SnakeComponent> AllSnakes
        {
            get { return m_snakeComponent.Values; }
        }

        public WorldComponent World
        {
            get { return m_world; }
        }

        public bool IsAssaultMode
        {
            get { return m_isAssaultMode; }
        }

        /// <summary>
        /// Milliseconds until the deadline, negative once it has passed. Returns 0 during
        /// preparation and a constant 1 for Survival, so the timer end never fires in that mode.
        /// </summary>
        public double LeftTimeCount
        {
            get
            {
                if (m_isAssaultMode) return 0;
                if (m_gameModeTemplate.Mode == GameModeTemplate.GameMode.Survival) return 1;
                return (m_targetTime - DateTime.Now).TotalMilliseconds;
            }
        }

        #endregion
    }
}
