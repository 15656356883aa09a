/*
 * Runs one battle on the client as a game process. The constructor builds the object pool, world,
 * camera, templates and panel, and Update then acts as a small state machine over Stage. While the
 * stage is Normal, a fixed-step timer drives OnFixedUpdate, which advances every snake and then
 * the world. A battle-end call switches the stage and stores the end message, so the next Update
 * hands off to a BattleEndProcess. Snakes live in a dictionary by id and a parallel list, and Add
 * keeps the two in step. The class also answers the BattlePanel.IHandler callbacks, and its empty
 * virtual hooks leave input and item handling to overrides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using DevCommon;
using DevCommon.Message.Battle;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using DevCommon.Snake.Battle;
using DevCommon.Common.Lib;
using DevCommon.Snake;
using DG.Tweening;
using Snake;
using UnityEngine;

using Random = UnityEngine.Random;

internal class BattlingProcess : GameProcess, BattlePanel.IHandler
{
    /// <summary>
    /// Null ends this process, because Update returns null. Normal runs the simulation. Each End
    /// value tells Update which stored end message and GameMode to pass to BattleEndProcess.
    /// </summary>
    protected enum Stage
    {
        Null,
        Normal,
        TraditionEnd,
        InfectEnd,
        VipEnd,
        SurvivalEnd,
    }

    private WorldPawn m_worldPawn;
    private SnakePawn m_clientSnake;

    private BattlePanel m_battlePanel;

    private BattleGameObjectPool m_battleGameObjectPool;

    private ActiveTemplate m_activeTemplate;
    private GameModeTemplate m_gameModeTemplate;

    private FixedUpdateTime m_fixedUpdateTime;
    private TraditionBattleEndMessage m_traditionBattleEndMessage;
    private InfectBattleEndMessage m_infectBattleEndMessage;
    private VipBattleEndMessage m_vipBattleEndMessage;
    private SurvivalBattleEndMessage m_survivalBattleEndMessage;
    private CameraController m_battleCamera;

    private Stage m_stage;
    private int m_playerNum;
    /// <summary>
    /// Index into m_allSnakePawn used by the watch buttons. It can grow past the list size, so it
    /// is reduced modulo Count when read.
    /// </summary>
    private int m_nowWatchIndex;
    /// <summary>
    /// Infected snake count in Infect mode. The panel shows AllSnake.Count minus this value as the
    /// healthy count.
    /// </summary>
    private int m_injectNum;
    /// <summary>
    /// Survivors left in Survival mode. BattleStart seeds it from AllSnake.Count and
    /// SetSubSurvivorCount decrements it.
    /// </summary>
    private int m_survivorNum;
    private uint m_totalkillCount;
    private uint m_watchingSnakeId;

    protected bool m_battleStarted;

    /// <summary>
    /// Both collections hold the same pawns and only Add writes them, so index-based and id-based
    /// lookups agree.
    /// </summary>
    private Dictionary<uint, SnakeComponent.IHandler> m_allSnakeHandler = new Dictionary<uint, SnakeComponent.IHandler>();
    private List<SnakePawn> m_allSnakePawn = new List<SnakePawn>();

    public WorldPawn WorldPawn { get { return m_worldPawn; } }
    public SnakePawn ClientSnake { get { return m_clientSnake; } protected set { m_clientSnake = value; } }
    public BattleGameObjectPool GameObjectPool { get { return m_battleGameObjectPool; } }
    public GameModeTemplate GameModeTemplate { get { return m_gameModeTemplate; } }
    public BattlePanel BattlePanel { get { return m_battlePanel; } }
    public CameraController BattleCamera { get { return m_battleCamera; } }
    public uint TotalkillCount { get { return m_totalkillCount; } }
    public List<SnakePawn> AllSnake { get { return m_allSnakePawn; } }
    public uint WatchingSnakeId { get { return m_watchingSnakeId; } }
    public bool BattleStarted { get { return m_battleStarted; } }
    public SurvivalBattleEndMessage SurvivalBattleEndMessage { get { return m_survivalBattleEndMessage; } set { m_survivalBattleEndMessage = value; } }

    /// <summary>
    /// The order of these steps matters. The pool must exist before CameraController receives the
    /// LoadGameObject delegate, and the world pawn must exist before the camera that takes it. The
    /// active template must be loaded before the game mode template, which is looked up from its
    /// GameMode.
    /// </summary>
    public BattlingProcess(uint activeId, Action<GameProcess> onPop)
        : base(onPop)
    {
        m_battleGameObjectPool = BattleGameObjectPool.Create();
        m_worldPawn = new WorldPawn(this);
        m_battleCamera = CameraController.Create(LoadGameObject, m_worldPawn);
        m_activeTemplate = DataConfig.Instance.ActiveTemplate.Find(activeId);
        m_gameModeTemplate = DataConfig.Instance.GameModeTemplate.Find(m_activeTemplate.GameMode);
        m_battlePanel = BattlePanel.Creat(this, this.AssetParameter);
        ChangeStage(Stage.Normal);
        Client.Main.Instance.AudioManager.StopAllAudio();
        Client.Main.Instance.AudioManager.PlayAudio(Client.Main.Instance.AudioConfig.BattleAudioName, AudioManager.AudioGroupType.Scene, true);
        // The stepper is created last. Update only uses it in the Normal stage, which runs after
        // construction has finished.
        m_fixedUpdateTime = new FixedUpdateTime(1);

    }

    /// <summary>
    /// Returning this keeps the process running. The end stages return a BattleEndProcess, told by
    /// a runtime type check whether this is an offline battle. Its callback sets Stage.Null, after
    /// which Update returns null.
    /// </summary>
    public override GameProcess Update()
    {
        switch (m_stage)
        {
            case Stage.Null:
                return null;
            case Stage.Normal:
                // The fixed stepper carries the fraction of a millisecond over to the next frame.
                m_fixedUpdateTime.Update(Time.deltaTime, OnFixedUpdate);
                return this;
            case Stage.TraditionEnd:
                return new BattleEndProcess(this is BattleOfflineProcess,
                    new BattleEndProcess.BattleEndParam() { ActiveTemplate = m_activeTemplate, BattleEndMessgae = m_traditionBattleEndMessage, GameMode = GameMode.Tradition },
                    s => { ChangeStage(Stage.Null); });
            case Stage.InfectEnd:
                return new BattleEndProcess(this is BattleOfflineProcess,
                    new BattleEndProcess.BattleEndParam() { ActiveTemplate = m_activeTemplate, BattleEndMessgae = m_infectBattleEndMessage, GameMode = GameMode.Infect },
                    s => { ChangeStage(Stage.Null); });
            case Stage.VipEnd:
                return new BattleEndProcess(this is BattleOfflineProcess,
                    new BattleEndProcess.BattleEndParam() { ActiveTemplate = m_activeTemplate, BattleEndMessgae = m_vipBattleEndMessage, GameMode = GameMode.Vip },
                    s => { ChangeStage(Stage.Null); });
            case Stage.SurvivalEnd:
                return new BattleEndProcess(this is BattleOfflineProcess,
                    new BattleEndProcess.BattleEndParam() { ActiveTemplate = m_activeTemplate, BattleEndMessgae = m_survivalBattleEndMessage, GameMode = GameMode.Survival },
                    s => { ChangeStage(Stage.Null); });
            default:
                throw new ArgumentNullException("unknown Stage: " + m_stage);
        }
    }

    /// <summary>
    /// Debug-only drawing of map shape 0. It traces a circle of radius GridLength/2 in 0.02-radian
    /// steps, starting at the top because Sin gives x and Cos gives y. It then draws a square grid
    /// of lines every GridSize across the same extent. For example, GridLength 100 and GridSize 10
    /// give lines at -50, -40 and so on up to 50 on each axis, though float accumulation can drop
    /// the last line.
    /// </summary>
    public void DrawMap()
    {
        Vector2 dirt = Vector3.zero;
        for (float pi = 0; pi < Mathf.PI * 2; pi += 0.02f)
        {
            // The first angle only records the starting point. Each later angle draws a segment
            // from the previous point.
            if (pi == 0)
            {
                dirt = new Vector2(Mathf.Sin(pi), Mathf.Cos(pi)) * m_gameModeTemplate.MapShapes[0].GridLength * 0.5f;
            }
            else
            {
                Vector2 dir = new Vector2(Mathf.Sin(pi), Mathf.Cos(pi)) * m_gameModeTemplate.MapShapes[0].GridLength * 0.5f;
                Debug.DrawLine(dirt, dir);
                dirt = dir;
            }
        }

        float loop1 = -m_gameModeTemplate.MapShapes[0].GridLength * 0.5f;
        float loop1End = m_gameModeTemplate.MapShapes[0].GridLength * 0.5f;
        float loop2 = -m_gameModeTemplate.MapShapes[0].GridLength * 0.5f;
        float loop2End = m_gameModeTemplate.MapShapes[0].GridLength * 0.5f;

        for (float loop = loop1; loop <= loop1End; loop += m_gameModeTemplate.MapShapes[0].GridSize)
        {
            Debug.DrawLine(new Vector2(loop, -m_gameModeTemplate.MapShapes[0].GridLength * 0.5f),
                          new Vector2(loop, m_gameModeTemplate.MapShapes[0].GridLength * 0.5f));
        }

        for (float loop = loop2; loop <= loop2End; loop += m_gameModeTemplate.MapShapes[0].GridSize)
        {
            Debug.DrawLine(new Vector2(-m_gameModeTemplate.MapShapes[0].GridLength * 0.5f, loop),
                          new Vector2(m_gameModeTemplate.MapShapes[0].GridLength * 0.5f, loop));
        }
    }

    /// <summary>
    /// delta arrives in milliseconds from the fixed stepper and is converted to seconds, so 16
    /// becomes 0.016. Snakes are advanced before the world on each step.
    /// </summary>
    protected virtual void OnFixedUpdate(uint delta)
    {
        float dt = delta * 0.001f;
        for (int i = 0; i < m_allSnakePawn.Count; i++)
        {
            m_allSnakePawn[i].OnUpdate(dt);
        }

        m_worldPawn.OnUpdate(dt);
    }

    /// <summary>
    /// The player is counted before registering. Add uses Dictionary.Add, so it throws on an id
    /// already in use.
    /// </summary>
    protected SnakeComponent.IHandler CreatSnake(uint id)
    {
        var snake = SnakePawn.CreatSnakePawn(this);
        SetPlayerCount(true);
        Add(id, snake);
        return snake;
    }

    /// <summary>
    /// Returns null when the id is not registered.
    /// </summary>
    protected SnakeComponent.IHandler FindSnakePawnBy(uint id)
    {
        SnakeComponent.IHandler snake = null;
        m_allSnakeHandler.TryGetValue(id, out snake);
        return snake;
    }

    /// <summary>
    /// The cast succeeds for every registered id because Add only accepts SnakePawn. An unknown id
    /// yields null.
    /// </summary>
    public SnakePawn FindSnakePawnById(uint id)
    {
        SnakeComponent.IHandler snake = null;
        m_allSnakeHandler.TryGetValue(id, out snake);
        return (SnakePawn)snake;
    }

    /// <summary>
    /// Rebuilds all world beans. It clears the existing beans, uses seed to pick a point collection
    /// from the world template for the current mode, and turns each entry's paired X and Y lists
    /// into beans. The seed is used directly as the collection index, so it must lie within that
    /// list.
    /// </summary>
    protected void CreatWorldSeed(uint seed)
    {
        m_worldPawn.ClearBean();
        List<WorldPointTemplate> worldPoints = null;
        switch (m_gameModeTemplate.Mode)
        {
            case GameModeTemplate.GameMode.Tradition:
                worldPoints = DataConfig.Instance.TraditionWorldTemplate.WorldPointCollectionTemplateList[(int)seed].WorldPointTemplateList;
                break;
            case GameModeTemplate.GameMode.Survival:
                worldPoints = DataConfig.Instance.SurvivalWorldTemplate.WorldPointCollectionTemplateList[(int)seed].WorldPointTemplateList;
                break;
            case GameModeTemplate.GameMode.Infect:
                worldPoints = DataConfig.Instance.InfectWorldTemplate.WorldPointCollectionTemplateList[(int)seed].WorldPointTemplateList;
                break;
            case GameModeTemplate.GameMode.Vip:
                worldPoints = DataConfig.Instance.VipWorldTemplate.WorldPointCollectionTemplateList[(int)seed].WorldPointTemplateList;
                break;
            case GameModeTemplate.GameMode.Item:
                worldPoints = DataConfig.Instance.ItemWorldTemplate.WorldPointCollectionTemplateList[(int)seed].WorldPointTemplateList;
                break;
            default:
                throw new ArgumentNullException("unknow game mode type: " + m_gameModeTemplate.Mode);
        }

        foreach (var seedPoint in worldPoints)
        {
            CreatWorldPoint(seedPoint.XList, seedPoint.YList);
        }
    }

    /// <summary>
    /// whoEat is null when a bean vanishes without an eater. Only an eaten bean that RemoveBean
    /// returns is animated toward the eater's head.
    /// </summary>
    protected void RemovePoint(int gridId, int index, uint? whoEat)
    {
        GameObject bean = m_worldPawn.RemoveBean(gridId, index, whoEat.HasValue);
        if (bean != null && whoEat.HasValue)
        {
            MovePoint(whoEat.Value, bean);
        }
    }

    /// <summary>
    /// Shrinks the bean to scale 0.3 over one second while pulling it toward the snake head, then
    /// returns it to the pool. Each tween frame lerps by the current scale over the start scale.
    /// With a start scale of 1, a frame at scale 0.65 keeps 65 percent of the remaining distance,
    /// so the pull compounds as the bean shrinks. An unknown id animates nothing. A call with two
    /// arguments resolves to this overload, not to the one with an optional callback.
    /// </summary>
    public void MovePoint(uint id, GameObject bean)
    {
        SnakeComponent.IHandler snakeHandler = FindSnakePawnBy(id);
        if (snakeHandler != null)
        {
            Transform head = ((SnakePawn)snakeHandler).SnakeHead;

            float origin = bean.transform.localScale.x;
            int dur = 1;
            bean.transform.DOScale(0.3f, dur).OnUpdate(() =>
            {
                bean.transform.position = Vector2.Lerp(head.position, bean.transform.position, (bean.transform.localScale.x / origin).Clamp01());
            }).OnComplete(() =>
            {
                ReturnGameObject(bean.gameObject);
            });
        }
    }

    /// <summary>
    /// Applies the same pull as the other overload, but shrinks to zero over two seconds. After
    /// returning the object to the pool it runs OnComplete.
    /// </summary>
    public void MovePoint(uint id, GameObject go, System.Action OnComplete = null)
    {
        SnakeComponent.IHandler snakeHandler = FindSnakePawnBy(id);
        if (snakeHandler != null)
        {
            Transform head = ((SnakePawn)snakeHandler).SnakeHead;

            float origin = go.transform.localScale.x;
            int dur = 2;
            go.transform.DOScale(0, dur).OnUpdate(() =>
            {
                go.transform.position = Vector2.Lerp(head.position, go.transform.position, (go.transform.localScale.x / origin).Clamp01());
            }).OnComplete(() =>
            {
                ReturnGameObject(go);
                if (OnComplete != null)
                    OnComplete();
            });
        }
    }

    protected void UpdateBean(int index, FVector2 pos)
    {
        m_worldPawn.UpdateBean(index, pos);
    }

    protected void CreatWorldPoint(List<Bean> newBeans)
    {
        for (int i = 0; i < newBeans.Count; i++)
        {
            m_worldPawn.CreatBean(newBeans[i]);
        }
    }

    protected void CreatWorldPoint(Bean newBean)
    {
        m_worldPawn.CreatBean(newBean);
    }

    protected void CreatWorldPoint(float[] x, float[] y)
    {
        m_worldPawn.CreatBean(Bean.BeanType.WorldBean, x, y, Vector3.one);
    }

    /// <summary>
    /// The id must already be registered; otherwise ClientSnake becomes null and the camera call
    /// fails. OnSpeedup and OnJoyStickCallback read the snake set here.
    /// </summary>
    protected void YouSnake(uint id)
    {
        ClientSnake = (SnakePawn)FindSnakePawnBy(id);
        BattleCamera.SetTarget(ClientSnake.SnakeHead, ClientSnake.Scale);
        Camera.main.orthographicSize = Client.Main.Instance.GameConfig.CameraSize;
    }

    public GameObject LoadGameObject(string assetName)
    {
        return LoadGameObject(assetName, null);
    }

    /// <summary>
    /// Every load resets the pooled object's transform and re-activates it, whatever state the
    /// object was returned in.
    /// </summary>
    public GameObject LoadGameObject(string assetName, Transform parent)
    {
        GameObject go = (GameObject)m_battleGameObjectPool.Get(assetName, parent);
        go.transform.Reset();
        go.SetActive(true);
        return go;
    }

    public void ReturnGameObject(GameObject go)
    {
        m_battleGameObjectPool.Return(go);
    }

    /// <summary>
    /// A dead client snake may still stop speeding up but cannot start.
    /// </summary>
    public void OnSpeedup(bool speedup)
    {
        if (m_clientSnake.IsDead && speedup)
        {
            return;
        }

        SetSpeedup(speedup);
    }

    /// <summary>
    /// Changes the infected count by one and shows it beside the remainder. With 8 snakes and 3
    /// infected, the panel gets 3 and 5.
    /// </summary>
    public void SetInjectCount(bool add)
    {
        if (add)
            m_injectNum++;
        else
            m_injectNum--;
        BattlePanel.SetInjectData(m_injectNum, AllSnake.Count - m_injectNum);
    }

    /// <summary>
    /// The current player count is shown against the total configured in the active template.
    /// </summary>
    public void SetPlayerCount(bool add)
    {
        if (add)
            m_playerNum++;
        else
            m_playerNum--;

        BattlePanel.SetPlayerData(m_playerNum, m_activeTemplate.Count);
    }

    /// <summary>
    /// Relies on BattleStart having seeded m_survivorNum in Survival mode.
    /// </summary>
    public void SetSubSurvivorCount()
    {
        m_survivorNum--;
        this.BattlePanel.SetSurvivorNum(m_survivorNum);
    }

    public void SetSurvivorHpCount(uint num)
    {
        this.BattlePanel.SetSurvivorHp(num);
    }

    public void SetVipData(string vipName)
    {
        BattlePanel.SetVipData(vipName);
    }

    public void YouQuit(bool active)
    {
        this.m_battlePanel.SetQuitButtonActive(active);
        this.m_battlePanel.SetWatchActive(active);
    }

    void BattlePanel.IHandler.OnSpeedup(bool speedup)
    {
        OnSpeedup(speedup);
    }

    /// <summary>
    /// The panel's energy buttons add a fixed 1000 or subtract 10. AddEnergy is empty in this
    /// class.
    /// </summary>
    void BattlePanel.IHandler.OnAddEnergy()
    {
        AddEnergy(1000);
    }

    void BattlePanel.IHandler.OnSubEnergy()
    {
        AddEnergy(-10);
    }

    /// <summary>
    /// A dead snake may only send the zero vector. This lets the stick release after death while
    /// new directions are ignored.
    /// </summary>
    public void OnJoyStickCallback(Vector2 dir)
    {
        if (m_clientSnake.IsDead && dir != Vector2.zero)
        {
            return;
        }

        SetDir(BattleHelper.ToFVector2(dir));
    }

    void BattlePanel.IHandler.OnJoyStickCallback(Vector2 dir)
    {
        OnJoyStickCallback(dir);
    }

    /// <summary>
    /// This hook and the three that follow do nothing here. Any effect on the battle comes from an
    /// override.
    /// </summary>
    protected virtual void SetDir(FVector2 dir)
    {
    }

    protected virtual void SetSpeedup(bool speedup)
    {
    }

    protected virtual void AddEnergy(int num)
    {
    }

    internal virtual void StartSnakeSyncPosRequest(uint id, float x, float y, float speed, uint time)
    {
    }

    /// <summary>
    /// Dictionary.Add runs first, so a duplicate id throws before the list changes and the two
    /// collections stay in step.
    /// </summary>
    protected void Add(uint id, SnakePawn snake)
    {
        m_allSnakeHandler.Add(id, snake);
        m_allSnakePawn.Add(snake);
    }

    /// <summary>
    /// Tweens are killed before the pool is reset. DOTween.KillAll does not complete tweens by
    /// default, so no pending MovePoint callback hands an object to the reset pool. KillAll stops
    /// every DOTween tween, not only the ones started here.
    /// </summary>
    protected override void ManagedObjectRelease()
    {
        Client.Main.Instance.AudioManager.StopAllAudio();
        m_worldPawn.Destroy();
        base.ManagedObjectRelease();

        DOTween.KillAll();

        UnityEngine.Object.Destroy(m_battlePanel.gameObject);
        Client.Main.Instance.UIRoot.DoAcitveBackgroundImage(true);
        m_battleGameObjectPool.ResetPool();
        UnityEngine.Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Stores the message together with the stage change. Update reads it on its next call to build
    /// the end process.
    /// </summary>
    protected virtual void TraditionBattleEnd(TraditionBattleEndMessage battleEndMessage)
    {
        ChangeStage(Stage.TraditionEnd);
        m_traditionBattleEndMessage = battleEndMessage;
    }

    protected virtual void InfectBattleEnd(InfectBattleEndMessage battleEndMessgae)
    {
        ChangeStage(Stage.InfectEnd);
        m_infectBattleEndMessage = battleEndMessgae;
    }

    protected void VipBattleEnd(VipBattleEndMessage battleEndMessage)
    {
        ChangeStage(Stage.VipEnd);
        m_vipBattleEndMessage = battleEndMessage;
    }

    protected void SurvivalBattleEnd(SurvivalBattleEndMessage survivalBattleEndMessage)
    {
        ChangeStage(Stage.SurvivalEnd);
        m_survivalBattleEndMessage = survivalBattleEndMessage;
    }

    /// <summary>
    /// Marks the battle as started and resets the kill total unless the caller asks to keep it.
    /// Survival mode shows survivors and per-snake HP instead of an end time, counting only the
    /// snakes registered at this moment. Infect mode also starts the panel at zero infected, with
    /// every snake healthy.
    /// </summary>
    protected void BattleStart(uint endTime, bool notClearTotalKillCount = false)
    {
        m_battleStarted = true;
        if (!notClearTotalKillCount)
            m_totalkillCount = 0;
        BattlePanel.InitPanel();
        if (GameModeTemplate.Mode != GameModeTemplate.GameMode.Survival)
        {
            BattlePanel.SetEndTime(endTime);
        }
        else
        {
            m_survivorNum = AllSnake.Count;
            // The cast requires m_gameModeTemplate to be a SurvivalGameModeTemplate instance.
            BattlePanel.SetSurvivorHp(((SurvivalGameModeTemplate)m_gameModeTemplate).PerHp);
            BattlePanel.SetSurvivorNum(m_survivorNum);
        }

        if (GameModeTemplate.Mode == GameModeTemplate.GameMode.Infect)
        {
            BattlePanel.SetInjectData(0, AllSnake.Count);
        }
    }

    protected void ReduceMapRadius(float nextRadius)
    {
        this.WorldPawn.ReduceMapRadius(nextRadius);
    }

    protected void OnWaitBattleStart()
    {
        this.BattlePanel.SetStartTime(DataConfig.Instance.BattleTimeStart);
    }

    /// <summary>
    /// The cast requires m_gameModeTemplate to be a VipGameModeTemplate instance.
    /// </summary>
    protected void CreatVipItem(Vector2 point)
    {
        WorldPawn.CreatVipItem(point);
        this.BattlePanel.SetVipActiveTime(((VipGameModeTemplate)m_gameModeTemplate).VipItemActiveTime);
    }

    /// <summary>
    /// Sorts all snakes by energy, highest first, and returns at most the top 10. OrderByDescending
    /// is stable, so ties keep registration order. myRank is the client snake's zero-based place in
    /// the full order, or -1 if it is absent. With 15 snakes and the client eleventh, the array has
    /// 10 entries and myRank is 10.
    /// </summary>
    BattlePanelRankingItem.Content[] BattlePanel.IHandler.OnGetRankingDatas(out int myRank)
    {
        int rankingCount = Mathf.Min(10, m_allSnakePawn.Count);
        var snakePawns = m_allSnakePawn.OrderByDescending(snakePawn => snakePawn.Energy).ToArray();
        myRank = Array.IndexOf(snakePawns, ClientSnake);
        var datas = new BattlePanelRankingItem.Content[rankingCount];
        Array.Copy(Array.ConvertAll(snakePawns, snakePawn => new BattlePanelRankingItem.Content()
        {
            SnakeName = snakePawn.SnakeName,
            Energy = snakePawn.Energy,
            IsClientSnake = snakePawn.IsClientSnake()
        }), datas, rankingCount);
        return datas;
    }

    void BattlePanel.IHandler.OnUseItem()
    {
        UseItem();
    }

    protected virtual void UseItem()
    {

    }

    /// <summary>
    /// Steps the watch index forward or back and follows the first snake whose head still exists,
    /// trying at most one candidate per registered snake. Going back from 0 wraps to Count - 1, so
    /// with 4 snakes index 0 becomes 3. Going forward is wrapped by the modulo on read. With no
    /// snakes the loop never runs, so the modulo never sees zero.
    /// </summary>
    void BattlePanel.IHandler.OnWatchButton(bool next)
    {
        SnakePawn sp = null;
        for (int i = 0; i < m_allSnakeHandler.Count; i++)
        {
            if (next)
            {
                m_nowWatchIndex++;
            }
            else
            {
                m_nowWatchIndex--;
                if (m_nowWatchIndex < 0)
                {
                    m_nowWatchIndex = m_allSnakePawn.Count - 1;
                }
            }
            sp = m_allSnakePawn[m_nowWatchIndex % m_allSnakePawn.Count];
            if (sp != null && sp.SnakeHead != null)
            {
                BattleCamera.SetTarget(sp.SnakeHead, sp.Scale);
                m_watchingSnakeId = sp.Id;
                break;
            }
        }
    }

    /// <summary>
    /// Adds to the running total. BattleStart resets it unless notClearTotalKillCount is set.
    /// </summary>
    public void CelTotalkillCount(uint killNum)
    {
        m_totalkillCount += killNum;
    }

    void BattlePanel.IHandler.OnSnakeQuit()
    {
        SnakeQuit();
    }

    /// <summary>
    /// Stage.Null makes the next Update return null.
    /// </summary>
    protected virtual void SnakeQuit()
    {
        ChangeStage(Stage.Null);
    }

    protected void ChangeStage(Stage stage)
    {
        m_stage = stage;
    }

    GameModeTemplate BattlePanel.IHandler.OnGetGameMode()
    {
        return m_gameModeTemplate;
    }

    bool BattlePanel.IHandler.OnBatting()
    {
        return m_battleStarted;
    }


    /// <summary>
    /// Speeding up needs energy strictly above JointNum times PerJointEnergy; with 10 and 5, that
    /// means more than 50. It is false while no client snake is set.
    /// </summary>
    bool BattlePanel.IHandler.CanSpeedup()
    {
        return m_clientSnake != null && m_clientSnake.Energy > DataConfig.Instance.JointNum * DataConfig.Instance.PerJointEnergy;
    }
}
