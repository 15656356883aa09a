/*
 * Models an antidote item that loads its prefab, then flies in a straight line at the template's
 * fly speed and shows its position on the minimap. Creat wires in the battle process, handler and
 * content, attaches a minimap flag, and runs one zero-time update so the prefab loads and the
 * state moves from Start to Fly at once. OnReturnObject parks the item in Absorb, which stops all
 * movement. OnOver destroys the flag and sets End, so the next OnUpdate destroys the pawn and
 * returns false.
 */
using DevCommon.Snake.Config.Snake;
using UnityEngine;

internal class AntidotePawn : ItemPawn, SmailMapFlag.IHander
{
   
    public class AntidoteContent : Content
    {
        private Status m_status;

        public AntidoteContent(uint id, InfectGameModeTemplate template, Vector2 postion, float angle)
            : base(id, postion, angle)
        {
            this.Template = template;
            // Unit direction from an angle in degrees: 0 gives (1,0) and 90 gives (0,1). Fly moves
            // along this vector, and it is only recomputed by UpdatePositionAndAngle.
            this.Dir = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
        }

        public InfectGameModeTemplate Template { get; private set; }

        public float MovedDist { get; set; }

        public Vector2 Dir { get; set; }

        public Status FlyStatus
        {
            get { return m_status; }
            set { m_status = value; }
        }
    }

    public enum Status
    {
        Start = 0,
        Fly = 1,
        Absorb,
        End,
    }

    public static AntidotePawn Creat(ItemPawn.IHandler handler, AntidoteContent content, BattlingProcess process)
    {
        var pawn = new GameObject("#AntidoteFlyPawn").AddComponent<AntidotePawn>();
        pawn.transform.SetParent(process.GameObjectPool.RootGameObject.transform);
        pawn.m_battlingProcess = process;
        pawn.m_handler = handler;
        pawn.m_content = content;
        // A freshly added component has no flag yet. The flag created here reads its point and
        // flag type back from this pawn through SmailMapFlag.IHander.
        if (pawn.m_smailMapFlag == null)
            pawn.m_smailMapFlag = SmailMapFlag.Creat(pawn, process, process.BattlePanel.SmailMapRoot);
        else
            pawn.m_smailMapFlag.gameObject.SetActive(true);
        // With zero delta, Start loads the prefab and falls straight into Fly without moving.
        pawn.OnUpdate(0);
        return pawn;
    }

    private AntidoteContent m_content;
    private SmailMapFlag m_smailMapFlag;

    public override void UpdatePositionAndAngle(Vector2 position, float angle)
    {
        m_content.Position = position;
        // Only Dir is refreshed here. The base Angle, and so the ItemObject's rotation, keeps its
        // old value.
        m_content.Dir = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
    }

    public override void OnOver()
    {
        Destroy(m_smailMapFlag.gameObject);
        m_content.FlyStatus = Status.End;
    }

    public override GameObject OnReturnObject()
    {
        // Hands the loaded object to the caller. In Absorb, OnUpdate keeps returning true but no
        // longer moves the item.
        m_content.FlyStatus = Status.Absorb;
        return m_content.ItemObject;
    }

    public override bool OnUpdate(float deltaTime)
    {
        Vector2 deltaMove = Vector2.zero;

        switch (m_content.FlyStatus)
        {
            case Status.Start:
                // An already loaded ItemObject is kept, so re-entering Start does not load a
                // second copy.
                if (m_content.ItemObject == null)
                {
                    m_content.ItemObject = m_battlingProcess
                        .LoadGameObject("Effects/Prefabs/" + m_content.Template.AntidoteResources, transform);
                }

                m_content.FlyStatus = Status.Fly;
                // Recursing runs the Fly step in the same call, so no frame is spent standing
                // still.
                return OnUpdate(deltaTime);

            case Status.Fly:
            {
                // Example: FlySpeed 10 and deltaTime 0.1 give a step of 1 unit along Dir. The
                // Position setter also moves ItemObject.
                var moveDist = deltaTime * m_content.Template.FlySpeed;
                deltaMove = moveDist * m_content.Dir;
                m_content.Position += deltaMove;

                return true;
            }
            case Status.Absorb:
                return true;

            case Status.End:
                Destroy(this.gameObject);
                return false;
        }

        return false;
    }

    Vector2? SmailMapFlag.IHander.OnGetPoint()
    {
        // Assumes the first map shape is a Circle; the cast throws otherwise. For example, radius
        // 50 and position (25,0) give (0.5,0).
        var r = ((GameModeTemplate.Circle)m_battlingProcess.GameModeTemplate.MapShapes[0]).Radius;
        return m_content.Position / r;
    }

    SmailMapFlag.Flag SmailMapFlag.IHander.OnGetFlagType()
    {
        return SmailMapFlag.Flag.AntidoteItem;
    }
}
