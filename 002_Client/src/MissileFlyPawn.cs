/*
 * Models a homing missile that loads its prefab, flies straight along its starting direction for
 * the template's DefaultDist, then steers toward the target snake's head. Each read of Dir tracks
 * the live head, or the last cached point once the target is dead. CheckDist ends the flight when
 * the remaining distance is smaller than one step. The End state returns ItemObject to the pool
 * and destroys the pawn on the next OnUpdate. For synced missiles, SyncStartPostion must be set
 * before SyncStatus, because SyncStatus reads it.
 */
using DevCommon;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using UnityEngine;


internal class MissileFlyPawn : ItemPawn
{
    public class MissileContent : Content
    {
        private Status m_status;
        private Vector2 m_lastPosition;
        private Vector2 m_startPostion;

        public MissileContent(uint id, MissileItemTemplate template, SnakePawn target, Vector2 postion)
            : base(id, postion, 0f)
        {
            this.Template = template;
            this.Target = target;
            // Dir is read here, so with no live target it points from Position toward the cached
            // point, which still holds its default zero. A zero vector normalizes to zero. The
            // Angle setter only stores the value, because no object is loaded yet.
            this.StartDir = this.Dir.normalized;
            this.Angle = Mathf.Atan2(this.StartDir.y, this.StartDir.x) * Mathf.Rad2Deg;
        }

        public MissileItemTemplate Template { get; private set; }

        public SnakePawn Target { get; private set; }

        public float MovedDist { get; set; }

        public Vector2 Dir
        {
            get
            {
                // Reading Dir has side effects: it caches the head position and clears Target once
                // the snake dies, so later reads aim at the last known point.
                if (Target != null && !this.Target.IsDead)
                    m_lastPosition = Target.SnakeHead.position;
                else
                    Target = null;
                return m_lastPosition - Position;
            }
        }

        public Vector2 StartDir { get; private set; }

        public Status FlyStatus
        {
            get { return m_status; }
            set { m_status = value; }
        }

        public Vector2 SyncStartPostion
        {
            set { this.m_startPostion = value; }
        }

        public uint SyncStatus
        {
            set
            {
                if (value == (uint)Status.Start)
                {
                    // Counts the distance already flown and rebuilds StartDir from Angle. Example:
                    // start (0,0) and position (3,4) give MovedDist 5.
                    this.MovedDist = (m_startPostion - Position).magnitude;

                    StartDir = new Vector2(Mathf.Cos(Angle * Mathf.Deg2Rad), Mathf.Sin(Angle * Mathf.Deg2Rad));
                }
                else
                {
                    // FlyOut then adds one more straight step before it switches to Follow.
                    // FlyStatus itself is not changed here.
                    MovedDist = Template.DefaultDist;
                }
            }
        }
    }

    public enum Status
    {
        Start = 0,
        FlyOut = 1,
        Follow = 2,
        End = 3
    }

    public static MissileFlyPawn Creat(ItemPawn.IHandler handler, MissileContent content, BattlingProcess process)
    {
        var pawn = new GameObject("# " + content.Id + " MissileFlyPawn").AddComponent<MissileFlyPawn>();
        pawn.transform.SetParent(process.GameObjectPool.RootGameObject.transform);
        pawn.m_battlingProcess = process;
        pawn.m_handler = handler;
        pawn.m_content = content;
        // No update runs here; the prefab is loaded on the first OnUpdate.
        return pawn;
    }

    private MissileContent m_content;

    public override bool OnUpdate(float deltaTime)
    {
        Vector2 deltaMove = Vector2.zero;

        switch (m_content.FlyStatus)
        {
            case Status.Start:
                if (m_content.ItemObject == null)
                {
                    m_content.ItemObject = m_battlingProcess
                        .LoadGameObject("Effects/Prefabs/" + ((ItemTemplate)m_content.Template).Resource, transform);
                }

                m_content.FlyStatus = Status.FlyOut;
                // Recurses so the FlyOut step runs in the same call.
                return OnUpdate(deltaTime);

            case Status.FlyOut:
            {
                var moveDist = deltaTime * m_content.Template.Speed;
                // The remaining distance is read from Dir, even though this stage steers by
                // StartDir. A target closer than one step sets End, and the recursion returns the
                // object and destroys the pawn in the same call.
                if (!CheckDist(m_content.Dir.magnitude, moveDist))
                    return OnUpdate(deltaTime);
                deltaMove = moveDist * m_content.StartDir;
                m_content.Position += deltaMove;
                m_content.MovedDist += moveDist;
                // Example: speed 20 and deltaTime 0.05 give 1 unit per step, so a DefaultDist of 5
                // switches to Follow after 5 steps from zero.
                if (m_content.MovedDist >= m_content.Template.DefaultDist)
                {
                    m_content.FlyStatus = Status.Follow;
                }

                return true;
            }
            case Status.Follow:
            {
                var moveDist = deltaTime * m_content.Template.Speed;
                var dir = m_content.Dir;
                var magnitude = dir.magnitude;
                if (!CheckDist(magnitude, moveDist))
                    return OnUpdate(deltaTime);

                // Turns the heading at most AngularSpeed·deltaTime toward the target, for example
                // 18° for 180°/s over 0.1 s. The missile then moves along the new heading, not
                // straight at the target, so it curves.
                dir /= magnitude;
                var endAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                m_content.Angle = Mathf.MoveTowardsAngle(m_content.Angle, endAngle, m_content.Template.AngularSpeed * deltaTime);
                var newDir = new Vector2(Mathf.Cos(m_content.Angle * Mathf.Deg2Rad), Mathf.Sin(m_content.Angle * Mathf.Deg2Rad));
                deltaMove = newDir * moveDist;
                m_content.Position += deltaMove;
                return true;
            }
            case Status.End:
                // The loaded object goes back to the pool before the pawn is destroyed.
                m_battlingProcess.ReturnGameObject(m_content.ItemObject);
                Destroy(this.gameObject);
                return false;
        }

        return false;
    }

    public override void OnOver()
    {
        // Only sets the state. Cleanup happens on the next OnUpdate.
        m_content.FlyStatus = Status.End;
    }

    private bool CheckDist(float magnitude, float moveDist)
    {
        if (magnitude < moveDist)
        {
            m_content.FlyStatus = Status.End;
            return false;
        }

        return true;
    }
}
