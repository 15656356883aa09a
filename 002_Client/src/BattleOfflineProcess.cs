/*
 * Runs a battle entirely on the client. A local BattleManager built from the active template
 * simulates the game. This process answers the manager's and world's callbacks by forwarding them
 * to the drawing and UI methods of the base battling process. Update feeds frame time into a fixed
 * stepper that advances the manager in discrete steps. Player actions (speed-up, direction, items,
 * energy) go straight to the manager for the client's snake.
 */
using System;
using DevCommon.Snake.Battle;
using DevCommon.Message.Battle;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using DevCommon.Common.Lib;
using System.Collections.Generic;

using UnityEngine;
using Client;
using Snake;
using DevCommon;

internal class BattleOfflineProcess : BattlingProcess, BattleManager.IHandler, WorldComponent.IHandler
{
    private BattleManager m_battleMgr;
    private FixedUpdateTime m_battleFixedUpdateTime;

    public BattleOfflineProcess(uint activeId, Action<GameProcess> onPop)
        : base(activeId, onPop)
    {
        m_battleMgr = new BattleManager(this, DataConfig.Instance.ActiveTemplate.Find(activeId), true);
        m_battleFixedUpdateTime = new FixedUpdateTime(1);
    }

    public override GameProcess Update()
    {
        if (m_battleMgr != null)
        {
            // Z and C add or remove 10 energy from the client's snake on each key press.
            if (Input.GetKeyDown(KeyCode.Z))
            {
                m_battleMgr.AddEnergy(ClientSnake.Id, 10);
            }
            if (Input.GetKeyDown(KeyCode.C))
            {
                m_battleMgr.AddEnergy(ClientSnake.Id, -10);
            }

            // The fixed stepper carries the fraction of a millisecond over to the next frame.
            m_battleFixedUpdateTime.Update(Time.deltaTime, OnFixedBattleUpdate);
        }    
        // The base update runs on every frame, after any battle steps for that frame.
        return base.Update();
    }

    private void OnFixedBattleUpdate(uint delta)
    {
        if (m_battleMgr != null)
        {
            m_battleMgr.Update(delta);
        }
    }

    protected override void UseItem()
    {
        base.UseItem();
        m_battleMgr.UseItem(ClientSnake.Id);
    }

    #region BattleManager.IHandler
    void BattleManager.IHandler.OnCreatMap(GameModeTemplate template)
    {
        WorldPawn.CreatMap(template);
    }

    SnakeComponent.IHandler BattleManager.IHandler.OnCreatSnake(uint id)
    {
        SnakePawn snakePawn = (SnakePawn)CreatSnake(id);

        // The first snake the manager creates becomes the client's own snake; later ones leave
        // ClientSnake unchanged.
        if (ClientSnake == null)
        {
            ClientSnake = snakePawn;
        }
        return snakePawn;
    }

    void WorldComponent.IHandler.OnRemovePoint(int gridId, int index, uint whoEat)
    {
        RemovePoint(gridId, index, whoEat);
    }

    void WorldComponent.IHandler.OnUpdateWorldPoint(int index, FVector2 newPos)
    {
        UpdateBean(index, newPos);
    }

    void WorldComponent.IHandler.OnCreatAllWorldPoint(uint seed)
    {
        CreatWorldSeed(seed);
    }

    void WorldComponent.IHandler.OnCreatDeadPoint(uint id, List<Bean> deadObjs)
    {
        // The snake id goes unused; only the dropped beans are turned into world points.
        CreatWorldPoint(deadObjs);
    }
    protected override void SetSpeedup(bool speedup)
    {
        // Input that arrives before the client snake exists is ignored.
        if (ClientSnake != null)
        {
            m_battleMgr.SetSpeedup(ClientSnake.Id, speedup);
        }
    }

    protected override void SetDir(FVector2 dir)
    {
        if (ClientSnake != null)
        {
            m_battleMgr.SetDir(ClientSnake.Id, dir);
        }
    }

    protected override void AddEnergy(int num)
    {
        m_battleMgr.AddEnergy(ClientSnake.Id, num);
    }

    public BattleManager BattleMgr
    {
        get
        {
            return m_battleMgr;
        }
    }

    void BattleManager.IHandler.OnWaitBattleStart()
    {
        OnWaitBattleStart();
    }
    void BattleManager.IHandler.OnBattleStart()
    {
        BattleStart(GameModeTemplate.Time, false);
    }

    void WorldComponent.IHandler.OnReduceMapRadius(float nextRadius)
    {
        ReduceMapRadius(nextRadius);
    }

    void WorldComponent.IHandler.OnShowAntidoteReresh(uint id, float pX, float pY, float angle)
    {
        WorldPawn.UpdateAntidote(id, new Vector2(pX, pY), angle);
    }

    void BattleManager.IHandler.OnTraditionBattleEnd(TraditionBattleEndMessage battleEndMessage)
    {
        TraditionBattleEnd(battleEndMessage);
    }

    void BattleManager.IHandler.OnSurvivalBattleEnd(SurvivalBattleEndMessage survivalBattleEndMessage)
    {
        SurvivalBattleEnd(survivalBattleEndMessage);
    }

    void BattleManager.IHandler.OnInfectBattleEnd(InfectBattleEndMessage battleEndMessage)
    {
        InfectBattleEnd(battleEndMessage);
    }

    void WorldComponent.IHandler.OnRemoveAntidote(uint who, uint id)
    {
        // Only a non-null object from the pawn is animated toward the collecting snake, with a
        // callback that calls OnOverAntidote for that antidote.
        GameObject target = WorldPawn.OnAbsorbAntidote(id);
        if (target != null)
        {
            MovePoint(who, target, () =>
            {
                WorldPawn.OnOverAntidote(id);
            });
        }
    }

    void BattleManager.IHandler.OnVipBattleEnd(VipBattleEndMessage battleEndMessage)
    {
        VipBattleEnd(battleEndMessage);
    }

    void WorldComponent.IHandler.OnShowVipItem(FVector2 vipItemPos)
    {
        // Converted to a Unity vector for the pawn, as in the trap callback below.
        CreatVipItem(vipItemPos.ToVector2());
    }

    void WorldComponent.IHandler.OnActiveVipItem()
    {
        WorldPawn.ActiveVipItem();
    }

    void WorldComponent.IHandler.OnReduceMapRadiusOk(float radius)
    {
        WorldPawn.ReduceMapRadiusOk(radius);
    }

    void WorldComponent.IHandler.OnTrapShow(FVector2 pos, byte status)
    {
        WorldPawn.OnTrapShow(pos.ToVector2(), status);
    }
    #endregion
}
