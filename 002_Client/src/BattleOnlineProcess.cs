/*
 * Runs an online battle, where the server decides what happens and this client sends input and
 * shows the results. The constructor resets ping state, registers this instance with BattlingLogic
 * and builds the map; ManagedObjectRelease unregisters it. Player input (direction, speedup, item
 * use, quit) is sent to the server as requests. Server messages arrive through the explicit
 * IHandler members, which usually look up a snake pawn by id and pass the data to it, to WorldPawn
 * or to the base process. A fixed-update counter sends ping requests once enough delta has built
 * up.
 */
using Client;
using DevCommon.Common.Lib;
using DevCommon.Message.Battle;
using DevCommon.Snake.Battle;
using DevCommon.Snake.Config.Snake;
using DG.Tweening;
using static Snake.Module.Battle.BattlingLogic;
using System;
using System.Linq;
using UnityEngine;
using Encode = DevCommon.Message.Battle.CreatSnakeDeadPointMessage.DeadPoint;
using FVector2Message = DevCommon.Message.Battle.FVector2Message;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

internal class BattleOnlineProcess : BattlingProcess,IHandler
{
    /// <summary>
    /// Running total of fixed-update delta since the last accepted ping request; despite the name
    /// it is a counter, not a timestamp.
    /// </summary>
    private uint m_startTime;
    /// <summary>
    /// Threshold for m_startTime, in the same units as OnFixedUpdate's delta, at which a ping
    /// request is attempted.
    /// </summary>
    private uint m_sendPingDelta = 500;

    public BattleOnlineProcess(uint activeId, Action<Client.GameProcess> onPop) : base(activeId, onPop)
    {
        Main.Instance.User.PingLogic.Reset();
        // From here until ManagedObjectRelease unregisters it, BattlingLogic passes server battle
        // events to this instance's IHandler members.
        Main.Instance.User.BattleModule.BattlingLogic.RegisterHandler(this);

        WorldPawn.CreatMap(GameModeTemplate);
    }

    protected override void OnFixedUpdate(uint delta)
    {
        // The counter resets only when StartPingRequest returns true, so a refused request is
        // retried on every later update. For example, with a delta of 100 the fifth update reaches
        // 500 and tries; if that is refused, the sixth tries again at 600.
        m_startTime +=delta;
        if (m_startTime >= m_sendPingDelta)
        {
            if(Main.Instance.User.PingLogic.StartPingRequest())
            {
                m_startTime = 0;
            }
        }
        base.OnFixedUpdate(delta);
    }

    /// <summary>
    /// The direction is not applied locally; it is sent as a move request for the client's snake.
    /// It is dropped while no snake has been assigned.
    /// </summary>
    protected override void SetDir(FVector2 dir)
    {
        if (ClientSnake != null)
            Main.Instance.User.BattleModule.BattlingLogic.StartSnakeMoveRequest(ClientSnake.Id, dir);
    }

    /// <summary>
    /// Speedup goes to the server the same way and is dropped while ClientSnake is null.
    /// </summary>
    protected override void SetSpeedup(bool speedup)
    {
        if (ClientSnake != null)
            Main.Instance.User.BattleModule.BattlingLogic.StartSnakeMoveSpeedupRequest(ClientSnake.Id, speedup);
    }

    protected override void ManagedObjectRelease()
    {
        base.ManagedObjectRelease();
        // Unregistering comes after the base release, so battle messages can still reach this
        // instance until base cleanup finishes.
        Main.Instance.User.BattleModule.BattlingLogic.UnRegisterHandler();
    }

    #region IHandler
    void IHandler.OnCreatWorldPointMessage(CreatMapPointMessage creatMapPointMessage)
    {
        CreatWorldSeed(creatMapPointMessage.Seed);
    }

    /// <summary>
    /// The pawn created by the base process is returned to the caller as its per-snake handler.
    /// </summary>
    SnakeComponent.IHandler IHandler.OnCreat(uint id)
    {
        var snake = CreatSnake(id);
        return snake;
    }

    void IHandler.OnSnakeMove(uint id, int[] index, FVector2[] postion, float[] angle, float speed)
    {

    }

    /// <summary>
    /// The base handling runs first, then the use-item request is sent for the client's snake.
    /// </summary>
    protected override void UseItem()
    {
        base.UseItem();
        Main.Instance.User.BattleModule.BattlingLogic.StartSnakeUseItemRequest(ClientSnake.Id);
    }

    protected override void SnakeQuit()
    {
        // An empty quit request is sent; OnSnakeQuitResult decides what happens next.
        Main.Instance.User.BattleModule.StartSnakeQuitRequest(new BattleSnakeQuitMessgaeRequest(), OnSnakeQuitResult);
    }

    /// <summary>
    /// In Survival mode, once the battle has started, quitting ends the match locally with the
    /// stored survival result. Otherwise the client reconnects to the game server to leave the
    /// battle.
    /// </summary>
    private void OnSnakeQuitResult(BattleSnakeQuitMessgaeResult result)
    {
        // In this branch the received result is ignored; the survival end message already held by
        // the base process is used instead.
        if (GameModeTemplate.Mode == GameModeTemplate.GameMode.Survival && m_battleStarted)
        {
            SurvivalBattleEnd(SurvivalBattleEndMessage);
        }
        else
        {
            Debug.Log("BattleSnakeQuitMessgaeResult: " + result);
            Main.Instance.User.ConnectGameServerByForceQuitBattle(ConnectSuccessCallback);
        }
    }

    /// <summary>
    /// On success the stage is cleared. On failure the player picks Retry to reset to QuickLogin or
    /// Cancel to reset to Login.
    /// </summary>
    private void ConnectSuccessCallback(DevCommon.Message.Login.LoginResultMessage result)
    {
        if (result.R == DevCommon.Message.Login.LoginResultMessage.Result.Ok)
        {
            ChangeStage(Stage.Null);
        }
        else
        {
            // The dialog shows the name of the failed result code.
            UIMessageBox.CreateModel(result.R.ToString(), string.Empty, UIMessageBox.Style.RetryCancel, s =>
            {
                Main.Instance.ProcessMgr.Reset(s == UIMessageBox.Button.Retry ? RootProcess.Stage.QuickLogin : RootProcess.Stage.Login);
            });
        }
    }

    void IHandler.OnRemoveMapPoint(int gridId, int index, uint whoEat)
    {
        RemovePoint(gridId,index, whoEat);
    }

    void IHandler.OnRefreshMapPoint(int index, FVector2 pos)
    {
        UpdateBean(index, pos);
    }

    void IHandler.OnSnakeScaleChange(uint id, float scale)
    {
        // The scale change is ignored when no pawn matches the id. The same lookup-then-forward
        // pattern is used by the other per-snake handlers below.
        var snake = FindSnakePawnBy(id);
        if (snake != null)
        {
            // The second argument is 0 here and in most attribute updates; OnSnakeInvincible
            // passes the inverse of the new value instead.
            snake.OnAttributesChange(SnakeAttributes.Attributes.Scale, 0, scale);
        }
    }

    void IHandler.OnSnakeSpeedUpChange(uint id, bool isSpeedup)
    {
        var snake = FindSnakePawnBy(id);
        if (snake != null)
        {
            snake.OnAttributesChange(SnakeAttributes.Attributes.SpeedUp, 0, isSpeedup);
        }
    }

    void IHandler.OnSnakeEnergyChange(uint id, uint energy)
    {
        var snake = FindSnakePawnBy(id);
        if (snake != null)
        {
            snake.OnAttributesChange(SnakeAttributes.Attributes.CacheEnergy, 0, energy);
        }
    }

    void IHandler.OnCreatSnakeDeadPoint(CreatSnakeDeadPointMessage creatSnakeDeadPointMessage)
    {
        // Nothing happens for an unknown snake, not even the dead beans.
        var snake = FindSnakePawnBy(creatSnakeDeadPointMessage.Id);
        if (snake != null)
        {
            if (creatSnakeDeadPointMessage.DeadPoints != null && creatSnakeDeadPointMessage.DeadPoints.Count > 0)
            {
                // Each DeadPoint becomes one DeadBean at its position and scale, and the whole
                // list is created in a single call.
                CreatWorldPoint(Array.ConvertAll(creatSnakeDeadPointMessage.DeadPoints.ToArray(), (Encode item)=> { return new Bean(Bean.BeanType.DeadBean, new FVector2(item.Pos.X, item.Pos.Y), item.Scale); }).ToList());
            }
            // The snake ends even when the message carries no dead points.
            snake.OnEnd();
        }
    }

    void IHandler.OnRemoveSnakeDeadPoint(uint id, uint whoEat)
    {
        
    }

    void IHandler.OnRecvSnake(uint id, FVector2 pos, FVector2 dir)
    {
        var snake = FindSnakePawnBy(id);
        if (snake != null)
        {
            snake.OnRecv(pos, dir);
        }
    }

    /// <summary>
    /// Marks which snake belongs to this client; SetDir, SetSpeedup and UseItem act on that snake.
    /// </summary>
    void IHandler.OnYourSnake(uint id)
    {
        YouSnake(id);
    }

    void IHandler.OnWhoKillWho(SnakeWhoKillWhoMessage snakeWhoKillWhoMessage)
    {
        // The event is routed to the killer's pawn; it is ignored if the killer is unknown.
        var snake = FindSnakePawnBy(snakeWhoKillWhoMessage.MurdererId);
        if (snake != null)
        {
            snake.OnWhoSkillWho(snakeWhoKillWhoMessage.MurdererKillNum, snakeWhoKillWhoMessage.ContinuousKillNum, snakeWhoKillWhoMessage.KilledId);
        }
    }

    void IHandler.OnTraditionBattleEnd(TraditionBattleEndMessage battleEndMessage)
    {
        TraditionBattleEnd(battleEndMessage);
    }

    void IHandler.BattleSurvivalEnd(SurvivalBattleEndMessage survivalBattleEndMessage)
    {
        SurvivalBattleEnd(survivalBattleEndMessage);
    }

    void IHandler.OnSnakeHeadMove(SnakeHeadDataMessage snakeHeadDataMessage)
    {
        var snake = FindSnakePawnBy(snakeHeadDataMessage.Id);
        if (snake != null)
        {
            snake.OnSyncHeadDirPos(new FVector2(snakeHeadDataMessage.X, snakeHeadDataMessage.Y));
        }
    }

    void IHandler.OnSnakeInvincible(uint id, bool value)
    {
        var snake = FindSnakePawnBy(id);
        if (snake != null)
        {
            // Unlike the other attribute updates, the old value passed is the inverse of the new
            // one.
            snake.OnAttributesChange(SnakeAttributes.Attributes.Invincible, !value, value);
        }
    }

    /// <summary>
    /// Rebuilds the current battle state in one pass: snakes, world beans, dead beans, missile
    /// flights, then the clock.
    /// </summary>
    void IHandler.OnStartWatchBattle(StartWatchBattleMessage startWatchBattleMessage)
    {
        foreach (StartWatchSnakeMessage snakeData in startWatchBattleMessage.AllSnakes)
        {
            var snake = CreatSnake(snakeData.Id);
            snake.OnStart(snakeData.Id, snakeData.PlayerName, snakeData.SkinId);
            // The cast throws InvalidCastException if CreatSnake returns anything other than a
            // SnakePawn.
            SnakePawn snakePawn = (SnakePawn)snake;
            if(snakeData.FVector2Messages != null)
            {
                // The body point count is taken from the array length, and each point is converted
                // to a Unity vector.
                snakePawn.CreatSnake((uint)snakeData.FVector2Messages.Length, snakeData.FVector2Messages.Select(s=>new Vector2(s.X, s.Y)).ToArray()
                    , new Vector2(snakeData.Dir.X, snakeData.Dir.Y));
            }
            snakePawn.UserId = snakeData.UserId;
            snakePawn.HP = snakeData.Hp;
            // Called once per snake with that snake's kill count.
            CelTotalkillCount(snakeData.KillNum);

            // Use counts and buffs are restored only for snakes that hold an item.
            if(snakeData.ItemId.HasValue)
            {
                snakePawn.SetItemId(snakeData.ItemId.Value, snakeData.BuffUseCount);
                if (snakeData.BuffSyncData != null)
                {
                    foreach (var buffId in snakeData.BuffSyncData)
                    {
                        snakePawn.OnSyncBuff(buffId);
                    }
                }
            }
        }
        
        if(startWatchBattleMessage.WorldPointSyncs != null)
        {
            foreach (var pointData in startWatchBattleMessage.WorldPointSyncs)
            {
                // The position is null when X has no value; Y is read only when X is present.
                WorldPawn.CreatBean(pointData.Id, Bean.BeanType.WorldBean, 
                    pointData.X.HasValue ? (FVector2?)new FVector2(pointData.X.Value, pointData.Y.Value) : null, Vector3.one);
            }
        }

        if(startWatchBattleMessage.DeadPointSyncs != null)
        {
            foreach (var pointData in startWatchBattleMessage.DeadPointSyncs)
            {
                CreatWorldPoint(new Bean(Bean.BeanType.DeadBean, new FVector2(pointData.X, pointData.Y), pointData.Scale));
            }
        }

        // Flight data is applied in a second loop, after every listed snake has been created in
        // the first loop.
        foreach (var snakeData in startWatchBattleMessage.AllSnakes)
        {
            if (snakeData.ItemId.HasValue)
            {
                var snake = FindSnakePawnById(snakeData.Id);
                if (snakeData.MissleFlySyncData != null)
                {
                    foreach (var missleData in snakeData.MissleFlySyncData)
                    {
                        snake.OnSyncFlyData(missleData);
                    }
                }
            }
        }

        // A Time of 0 leaves the battle unstarted. Otherwise it starts with the server's time and
        // the flag set to true, whereas OnBattleStart uses the template's time and false.
        if (startWatchBattleMessage.Time != 0)
        {
            BattleStart(startWatchBattleMessage.Time, true);
        }
    }

    void IHandler.OnWaitBattleStart()
    {
        OnWaitBattleStart();
    }

    void IHandler.OnBattleStart()
    {
        BattleStart(GameModeTemplate.Time, false);
    }

    void IHandler.OnSnakeSetItem(SnakeSetItemMessage snakeSetItem)
    {
        var snake = FindSnakePawnBy(snakeSetItem.Id);
        if (snake != null)
        {
            snake.OnSetItemId(snakeSetItem.ItemId);
        }
    }

    void IHandler.OnSnakeBuffItemStart(SnakeBuffItemStartMessage snakeBuffItemStart)
    {
        var snake = FindSnakePawnBy(snakeBuffItemStart.Id);
        if (snake != null)
        {
            snake.OnBuffStart(snakeBuffItemStart.ItemId, snakeBuffItemStart.LeftCount);
        }
    }

    void IHandler.OnSnakeBuffItemEnd(SnakeBuffItemEndMessage snakeBuffItemEnd)
    {
        var snake = FindSnakePawnBy(snakeBuffItemEnd.Id);
        if (snake != null)
        {
            snake.OnBuffEnd(snakeBuffItemEnd.ItemId);
        }
    }

    void IHandler.OnSnakeFlyItemStart(SnakeFlyItemStartMessage snakeFlyItemStart)
    {
        var snake = FindSnakePawnBy(snakeFlyItemStart.Id);
        if (snake != null)
        {
            snake.OnFlyStart(snakeFlyItemStart.ItemId, snakeFlyItemStart.TargetId, snakeFlyItemStart.FlyId, snakeFlyItemStart.LeftCount);
        }
    }

    void IHandler.OnSnakeFlyItemEnd(SnakeFlyItemEndMessage snakeFlyItemEnd)
    {
        var snake = FindSnakePawnBy(snakeFlyItemEnd.Id);
        if (snake != null)
        {
            snake.OnFlyEnd(snakeFlyItemEnd.FlyId, snakeFlyItemEnd.IsAck);
        }
    }

    void IHandler.OnMatchingWhoseSnakeQuit(WhoseSnakeQuitMessage whoseSnakeQuitMessag)
    {
        Debug.Log("  OnMatchingWhoseSnakeQuit: " + whoseSnakeQuitMessag.Id);
        // Called with false when a matching-stage snake quits.
        SetPlayerCount(false);
    }

    void IHandler.OnSurvivalYourSnakeQuit(SurvivalYourSnakeQuitMessage survivalYourSnakeQuitMessage)
    {
        var snake = FindSnakePawnBy(survivalYourSnakeQuitMessage.Id);
        if (snake != null)
        {
            snake.OnYouQuit(survivalYourSnakeQuitMessage);
        }
    }

    void IHandler.OnReduceMapRadius(ReduceMapRadiusMessage reduceMapRadiusMessage)
    {
        // The new radius goes through the base process; OnReduceMapRadiusOk below passes its
        // radius straight to WorldPawn.
        ReduceMapRadius(reduceMapRadiusMessage.Radius);
    }

    void IHandler.OnReduceMapRadiusOk(ReduceMapRadiusMessage reduceMapRadiusMessage)
    {
        WorldPawn.ReduceMapRadiusOk(reduceMapRadiusMessage.Radius);
    }

    void IHandler.OnSnakeInfectChange(uint id, bool value)
    {
        var snake = FindSnakePawnBy(id);
        if (snake != null)
        {
            snake.OnAttributesChange(SnakeAttributes.Attributes.IsInject, 0, value);
        }
    }

    void IHandler.OnSnakeHpChange(uint id, uint value)
    {
        var snake = FindSnakePawnBy(id);
        if (snake != null)
        {
            snake.OnAttributesChange(SnakeAttributes.Attributes.Hp, 0, value);
        }
    }

    void IHandler.OnInfectBattleEnd(InfectBattleEndMessage infectBattleEndMessage)
    {
        InfectBattleEnd(infectBattleEndMessage);
    }

    void IHandler.OnAntidoteUpdatePoint(AntidoteUpdatePointMessgae antidoteUpdatePointMessgae)
    {
        WorldPawn.UpdateAntidote(antidoteUpdatePointMessgae.Id, new Vector2(antidoteUpdatePointMessgae.PX, antidoteUpdatePointMessgae.PY), antidoteUpdatePointMessgae.Angle);
    }

    void IHandler.OnAntidoteRemove(AntidoteRemoveMessage antidoteRemoveMessage)
    {
        // If an antidote object is returned, it is animated toward the collecting snake and
        // removed with OnOverAntidote when the move finishes. If null is returned, nothing
        // happens.
        var go = WorldPawn.OnAbsorbAntidote(antidoteRemoveMessage.Id);
        if (go != null)
        {
            MovePoint(antidoteRemoveMessage.Who, go, () => { 
                WorldPawn.OnOverAntidote(antidoteRemoveMessage.Id);
            });
        }
    }

    void IHandler.OnVipBattleEnd(VipBattleEndMessage vipBattleEndMessage)
    {
        VipBattleEnd(vipBattleEndMessage);
    }

    void IHandler.OnActiveVipItem(ActiveVipItemMessage activeVipItemMessage)
    {
        WorldPawn.ActiveVipItem();
    }

    void IHandler.OnShowVipItem(ShowVipItemMessage showVipItemMessage)
    {
        CreatVipItem(new Vector2(showVipItemMessage.X, showVipItemMessage.Y));
    }

    void IHandler.OnSnakeVipChange(uint id, bool isVip)
    {
        var snake = FindSnakePawnBy(id);
        if (snake != null)
        {
            snake.OnAttributesChange(SnakeAttributes.Attributes.IsVip, 0, isVip);
        }
    }

    void IHandler.OnSnakeIsEatAntidoteChange(uint id, bool isEatAntidote)
    {
        var snake = FindSnakePawnBy(id);
        if (snake != null)
        {
            snake.OnAttributesChange(SnakeAttributes.Attributes.IsEatAntidote, 0, isEatAntidote);
        }
    }

    void IHandler.OnSnakeRootInfectChange(uint id)
    {
        var snake = FindSnakePawnBy(id);
        if (snake != null)
        {
            snake.OnAttributesChange(SnakeAttributes.Attributes.IsRootInfect, 0, true);
        }
    }

    void IHandler.OnSyncInjectDataInfo(SyncInjectDataInfoMessage syncInjectDataInfoMessage)
    {
        if(syncInjectDataInfoMessage.AntidoteList != null)
        {
            syncInjectDataInfoMessage.AntidoteList.ForEach(antidoteData =>
            {
                WorldPawn.UpdateAntidote(antidoteData.Id, new Vector2(antidoteData.X, antidoteData.Y), antidoteData.Angle);
            });
        }
        
        if(syncInjectDataInfoMessage.InjectList != null)
        {
            // The last id in the list is marked as the root infection and every earlier id as
            // infected. For example, [3, 7, 9] makes 3 and 7 IsInject and 9 IsRootInfect.
            int len = syncInjectDataInfoMessage.InjectList.Count;
            for (int i = 0; i < len; i++)
            {
                var snake = FindSnakePawnBy(syncInjectDataInfoMessage.InjectList[i]);
                if (snake != null)
                {
                    snake.OnAttributesChange(i == len - 1 ? SnakeAttributes.Attributes.IsRootInfect : SnakeAttributes.Attributes.IsInject, 0, true);
                }
            }
        }
    }

    void IHandler.OnSyncSurvivalDataInfo(SyncSurvivalDataInfoMessage syncSurvivalDataInfoMessage)
    {
        // The current radius is applied before the next shrink target, if any, is announced.
        WorldPawn.ReduceMapRadiusOk(syncSurvivalDataInfoMessage.CurrentRadius);
        
        if(syncSurvivalDataInfoMessage.NextRadius.HasValue)
        {
            WorldPawn.ReduceMapRadius(syncSurvivalDataInfoMessage.NextRadius.Value);
        }

        if(syncSurvivalDataInfoMessage.TrapX.HasValue)
        {
            // The trap is shown with status 1; TrapY is read only when TrapX has a value.
            WorldPawn.OnTrapShow(new Vector2(syncSurvivalDataInfoMessage.TrapX.Value, syncSurvivalDataInfoMessage.TrapY.Value), 1);
        }
    }

    void IHandler.OnSyncVipDataInfo(SyncVipDataInfoMessage syncVipDataInfoMessage)
    {
        if(syncVipDataInfoMessage.VipItemX.HasValue)
        {
            WorldPawn.CreatVipItem(new Vector2(syncVipDataInfoMessage.VipItemX.Value, syncVipDataInfoMessage.VipItemY.Value));
            // IsActive.Value is read only when a VIP item position is present.
            if (syncVipDataInfoMessage.IsActive.Value)
            {
                WorldPawn.ActiveVipItem();
            }
        }
    }

    void IHandler.OnYourSnakeUserId(YourSnakeUserIdMessage yourSnakeUserIdMessage)
    {
        // This uses FindSnakePawnById rather than FindSnakePawnBy, like the missile pass in
        // OnStartWatchBattle.
        var snake = FindSnakePawnById(yourSnakeUserIdMessage.SnakeId);
        if (snake != null)
        {
            snake.UserId = yourSnakeUserIdMessage.UserId;
        }
    }

    void IHandler.OnTrapShow(BattlingTrapMessage battlingTrapMessage)
    {
        WorldPawn.OnTrapShow(new Vector2(battlingTrapMessage.X, battlingTrapMessage.Y), battlingTrapMessage.Status);
    }
    #endregion

}
