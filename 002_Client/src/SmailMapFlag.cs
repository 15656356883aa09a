/*
 * Minimap marker whose prefab and refresh rate depend on the kind of object it tracks. Creat
 * builds a GameObject, parents it to the map and loads the marker. After that, a repeating
 * SetPoint call asks the handler for the position and hides the marker while none is given.
 */
using Client;
using UnityEngine;

internal class SmailMapFlag : UIItem
{
    public SmailMapFlag.IHander m_handler;

    public Vector2 m_smailMapSize;

    [SerializeField]
    private GameObject m_flagObj;

    [SerializeField]
    private SmailMapFlag.Flag m_nowFlag;

    public BattlingProcess m_battlingProcess;

    public SmailMapFlag()
    {
    }

    public static SmailMapFlag Creat(SmailMapFlag.IHander hander, BattlingProcess battlingProcess, RectTransform parent)
    {
        SmailMapFlag component = (new GameObject("FlagParent")).AddComponent<SmailMapFlag>();
        component.Initialize(hander, battlingProcess, parent);
        component.ResetFlag();
        return component;
    }

    public void Initialize(SmailMapFlag.IHander hander, BattlingProcess battlingProcess, RectTransform parent)
    {
        base.transform.SetParent(parent);
        TransformHelper.Reset(base.transform);
        // Half of the parent size, so a handler point of (1, 0.5) on a 200 by 100 map is placed at
        // local position (100, 25).
        this.m_smailMapSize = parent.rect.size / 2f;
        this.m_handler = hander;
        this.m_battlingProcess = battlingProcess;
    }

    public void ResetFlag()
    {
        if (this.m_handler == null)
        {
            return;
        }
        SmailMapFlag.Flag flag = this.m_handler.OnGetFlagType();
        // Nothing is reloaded when the type is unchanged or None, so a None result keeps the
        // current marker.
        if (flag != this.m_nowFlag && flag != SmailMapFlag.Flag.None)
        {
            this.m_nowFlag = flag;
            if (this.m_flagObj != null)
            {
                // The previous prefab goes back to the battling process before the new one is
                // loaded under this transform.
                this.m_battlingProcess.ReturnGameObject(this.m_flagObj);
            }
            this.m_flagObj = this.m_battlingProcess.LoadGameObject(string.Concat("UI/Prefabs/BattlePanel/SmailMapFlag/", this.m_nowFlag), base.transform);
            this.SetPoint();
            base.CancelInvoke("SetPoint");
            // The flag value doubles as the refresh interval in milliseconds: Self repeats every
            // 0.3 seconds and the other flags about once a second.
            base.InvokeRepeating("SetPoint", 0.01f, (float)((uint)this.m_nowFlag) / 1000f);
        }
    }

    public void ResetOtherFlag()
    {
        // Flags hidden by SetPoint are skipped, because GetComponentsInChildren leaves out
        // inactive objects by default.
        foreach (SmailMapFlag smailMapFlag in base.transform.parent.GetComponentsInChildren<SmailMapFlag>())
        {
            smailMapFlag.ResetFlag();
        }
    }

    private void SetPoint()
    {
        Vector2? mapPoint = this.m_handler.OnGetPoint();
        if (base.gameObject.activeSelf != mapPoint.HasValue)
        {
            base.gameObject.SetActive(mapPoint.HasValue);
        }
        if (!mapPoint.HasValue)
        {
            return;
        }
        base.transform.localPosition =  Vector2.Scale(mapPoint.Value, this.m_smailMapSize);
    }

    public enum Flag : uint
    {
        None = 0,
        Self = 300,
        TeamMate = 1000,
        Enemy = 1001,
        AntidoteItem = 1002,
        VipItem = 1003
    }

    public interface IHander
    {
        Vector2? OnGetPoint();

        SmailMapFlag.Flag OnGetFlagType();
    }
}
