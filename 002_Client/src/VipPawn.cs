/*
 * Manages a VIP item that waits, can be activated, and shows on the minimap. Its prefab holds a
 * waiting effect as child 0 and an active effect as child 1. Create attaches a minimap flag and
 * runs Start at once, which loads the prefab, shows only the waiting effect, places it, and sets
 * WaitActive. ActiveVipItem swaps the two effects. OnOver only hides the object and sets Hide, so
 * ReStart can bring the same pawn back at a new point.
 */
using UnityEngine;

internal class VipPawn : ItemPawn, SmailMapFlag.IHander
{
    public class VipContent : Content
    {
        private Status m_status;

        public VipContent(uint id, DevCommon.Snake.Config.Snake.VipGameModeTemplate template, Vector2 postion, float angle)
            : base(id, postion, angle)
        {
            Template = template;
        }

        public DevCommon.Snake.Config.Snake.VipGameModeTemplate Template { get; private set; }

        public Status Status
        {
            get { return m_status; }
            set { m_status = value; }
        }
    }

    public enum Status
    {
        Start,

        WaitActive,

        Actived,

        Hide,
    }

    public static VipPawn Create(ItemPawn.IHandler handler, VipContent content, BattlingProcess process)
    {
        var pawn = new GameObject("#VipPawn").AddComponent<VipPawn>();
        pawn.transform.SetParent(process.GameObjectPool.RootGameObject.transform);
        pawn.m_battlingProcess = process;
        pawn.m_handler = handler;
        pawn.m_content = content;
        // The flag created here reads its point and flag type back from this pawn through
        // SmailMapFlag.IHander.
        if (pawn.m_smailMapFlag == null)
            pawn.m_smailMapFlag = SmailMapFlag.Creat(pawn, process, process.BattlePanel.SmailMapRoot);
        else
            pawn.m_smailMapFlag.gameObject.SetActive(true);
        // Runs Start now so the item is loaded and waiting before the first real update.
        pawn.OnUpdate(0);
        return pawn;
    }

    public override void OnOver()
    {
        // Hides instead of destroying; the pawn stays and can come back through ReStart.
        this.gameObject.SetActive(false);
        m_content.Status = Status.Hide;
    }

    public override bool OnUpdate(float deltaTime)
    {
        Vector2 deltaMove = Vector2.zero;
        switch (m_content.Status)
        {
            case Status.Start:
                if (m_content.ItemObject == null)
                {
                    m_content.ItemObject = m_battlingProcess
                        .LoadGameObject("Effects/Prefabs/" + m_content.Template.VipItemResource, transform);
                    this.m_waitActiveEffect = m_content.ItemObject.transform.GetChild(0).gameObject;
                    this.m_activeEffect = m_content.ItemObject.transform.GetChild(1).gameObject;
                }
                m_waitActiveEffect.SetActive(true);
                m_activeEffect.SetActive(false);
                // Self-assignment pushes the stored position onto the loaded object.
                m_content.Position = m_content.Position;

                // Makes the item visible again after a Hide.
                this.gameObject.SetActive(true);

                m_content.Status = Status.WaitActive;
                // The recursion lands in WaitActive and returns true.
                return OnUpdate(deltaTime);

            case Status.WaitActive:
            case Status.Actived:
            case Status.Hide:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Start runs on the next OnUpdate, which resets the effects and shows the object.
    /// </summary>
    public void ReStart(Vector2 newPoint)
    {
        m_content.Position = newPoint;
        m_content.Status = Status.Start;
    }

    /// <summary>
    /// Needs Start to have run already, because the effect fields are set there.
    /// </summary>
    public void ActiveVipItem()
    {
        m_content.Status = Status.Actived;
        m_waitActiveEffect.SetActive(false);
        m_activeEffect.SetActive(true);
    }

    private VipContent m_content;

    private SmailMapFlag m_smailMapFlag;

    private GameObject m_waitActiveEffect;
    private GameObject m_activeEffect;

    Vector2? SmailMapFlag.IHander.OnGetPoint()
    {
        // The point is null in Start and Hide, so the minimap only gets a point while the item is
        // waiting or active.
        if (m_content.Status != Status.WaitActive && m_content.Status != Status.Actived)
            return null;

        // Assumes the first map shape is a Circle. For example, radius 40 and position (0,20) give
        // (0,0.5).
        var r = ((DevCommon.Snake.Config.Snake.GameModeTemplate.Circle)m_battlingProcess.GameModeTemplate.MapShapes[0]).Radius;
        return m_content.Position / r;
    }

    SmailMapFlag.Flag SmailMapFlag.IHander.OnGetFlagType()
    {
        return SmailMapFlag.Flag.VipItem;
    }
}
