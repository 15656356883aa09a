/*
 * Reuses the online battle process but empties SetDir and SetSpeedup, so no movement or speedup
 * requests are sent while server messages are still handled.
 */
using Client;
using System;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

internal class BattleOnlineWatchProcess : BattleOnlineProcess
{
    public BattleOnlineWatchProcess(uint activeId, Action<Client.GameProcess> onPop) : base(activeId, onPop)
    {

    }

    protected override void SetDir(DevCommon.Common.Lib.FVector2 dir)
    {
    }

    protected override void SetSpeedup(bool speedup)
    {
    }

  
}
