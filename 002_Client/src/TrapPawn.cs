/*
 * Manages a poison trap item whose prefab holds a start effect as child 0 and an active effect as
 * child 1. Create runs Start at once: it loads the prefab, shows the start effect, places it, and
 * leaves it in WaitActive. ActiveItem sets the state and shows the active effect only for Actived.
 * OnOver schedules DoOver three seconds later; DoOver returns the object to the pool and sets
 * Over, and the next OnUpdate destroys the pawn.
 */
using UnityEngine;

internal class TrapPawn : ItemPawn
{
    public class TrapContent : Content
    {
        private Status m_status;

        public TrapContent(uint id, Vector2 postion, float angle = 0f)
            : base(id, postion, angle)
        {
        }

        public Status Status
        {
            get { return m_status; }
            set { m_status = value; }
        }
    }

    public enum Status
    {
        /// <summary>
        /// 初始状态
        /// </summary>
        Start,

        /// <summary>
        /// 等待
        /// </summary>
        WaitActive,

        /// <summary>
        /// 激活
        /// </summary>
        Actived,

        /// <summary>
        /// 被吃掉后又马上回收
        /// </summary>
        Over,
    }

    public static TrapPawn Create(ItemPawn.IHandler handler, TrapContent trapContent, BattlingProcess process)
    {
        var pawn = new GameObject("#TrapPawn").AddComponent<TrapPawn>();
        pawn.transform.SetParent(process.GameObjectPool.RootGameObject.transform);

        pawn.m_battlingProcess = process;
        pawn.m_handler = handler;
        pawn.m_content = trapContent;
        pawn.OnUpdate(0);

        return pawn;
    }

    private TrapContent m_content;

    private GameObject m_startEffect;
    private GameObject m_activeEffect;

    private bool m_isOver;

    public override void OnOver()
    {
        // The flag makes repeated OnOver calls schedule only one DoOver.
        if (!m_isOver)
        {
        	m_isOver = true;
            // Unity's Invoke calls DoOver by name after 3 seconds of game time.
            Invoke("DoOver", 3f);
        }
    }

    private void DoOver()
    {
        // The object returns to the pool now, but the pawn is only destroyed on the next OnUpdate.
        m_battlingProcess.ReturnGameObject(m_content.ItemObject);
        m_content.Status = Status.Over;
    }

    public override bool OnUpdate(float deltaTime)
    {
        Vector2 deltaMove = Vector2.zero;
        switch (m_content.Status)
        {
            case Status.Start:
                // The prefab loads once, and its first two children are taken as the start and
                // active effects.
                if (m_content.ItemObject == null)
                {
                    m_content.ItemObject = m_battlingProcess
                        .LoadGameObject("Area/Prefabs/poison_mini", transform);
                    this.m_startEffect = m_content.ItemObject.transform.GetChild(0).gameObject;
                    this.m_activeEffect = m_content.ItemObject.transform.GetChild(1).gameObject;
                }
                // Passing WaitActive hides the active effect and sets the state.
                ActiveItem(Status.WaitActive);
                m_startEffect.SetActive(true);
                // Self-assignment pushes the stored position onto the loaded object.
                m_content.Position = m_content.Position;

                this.gameObject.SetActive(true);
                // The recursion lands in WaitActive and returns true.
                return OnUpdate(deltaTime);

            case Status.WaitActive:
            case Status.Actived:
                return true;
            
            case Status.Over:
                Destroy(this.gameObject);
                return false;
        }
        return false;
    }

    /// <summary>
    /// The position moves now, and the effects reset on the next OnUpdate, which runs Start again.
    /// </summary>
    public void ReStart(Vector2 newPoint)
    {
        m_content.Position = newPoint;
        m_content.Status = Status.Start;
    }

    public void ActiveItem(Status states)
    {
        m_activeEffect.SetActive(states == Status.Actived);
        m_content.Status = states;
    }
}
