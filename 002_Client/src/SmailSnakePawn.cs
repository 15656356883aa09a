/*
 * Animates a snake on a small map, made of head, tail and trail-body prefabs loaded from asset
 * bundles for a skin, and steers it through points supplied by an ISmailSnakeHandler.
 * CreatSnakePawn runs Start at once, which builds a Skin container, loads the skin, reapplies
 * scale, places head and tail, and sets the normal speed. Each Move update steers the head toward
 * the current target and hands the new head point to the TrailMeshRenderer body. The body's tail
 * position then drives the tail. When a target is within one step, it is dropped and the next one
 * is fetched in the same call.
 */
using DevCommon;
using DevCommon.Snake.Config;
using UnityEngine;
using SnakeSkinTemplate = DevCommon.Snake.Config.Snake.SnakeSkinTemplate;

/// <summary>
/// 小地图蛇类
/// </summary>
internal class SmailSnakePawn : ItemPawn
{
    public class SnakeContent : Content
    {
        private Status m_status;

        private TrailMeshRenderer.CacheMeshData m_cacheMeshData;

        private float m_scale;

        private bool m_speedUp;

        private float m_speed;

        /// <summary>
        /// The starting direction is turned into an angle for the base Content.
        /// </summary>
        public SnakeContent(uint id, SnakeSkinTemplate template, uint jointNum, Vector2 position, Vector2 dir, float scale)
            : base(id, position, BattleHelper.GetAngleByDir(dir))
        {
            this.JointNum = jointNum;
            // Head and Tail do not exist yet, so this only stores the value; Start reapplies it.
            Scale = scale;
            this.Template = template;
        }

        public SnakeSkinTemplate Template { get; private set; }
        public TrailMeshRenderer.CacheMeshData CacheMeshData { get; private set; }

        public Status Status
        {
            get { return m_status; }
            set { m_status = value; }
        }

        public Transform Head { get; set; }
        public Transform Tail { get; set; }

        public TrailMeshRenderer Body { get; set; }
        public Vector3? TargetPosition { get; set; }

        public uint JointNum { get; set; }

        /// <summary>
        /// The setter uses Body and Head, so it only works after LoadSnakeSkin has run.
        /// </summary>
        public bool SpeedUp
        {
            get { return m_speedUp; }
            set
            {
                m_speedUp = value;
                Body.SetSpeedup(value);

                ChangeHeadImage(value);
                if (m_speedUp)
                {
                    // Boost speed is (BaseSpeedup + (ref + C)/(JointNum + C)·MakeUpSpeedup)·Scale,
                    // so longer snakes get a smaller bonus. Example: ref 10, C 0, JointNum 20,
                    // BaseSpeedup 5 and MakeUpSpeedup 4 give 5 + 0.5·4 = 7 before Scale.
                    Speed = (DataConfig.Instance.BaseSpeedup + ((float)DataConfig.Instance.JointNum + DataConfig.Instance.CorrectSpeedup)
                        / ((float)JointNum + DataConfig.Instance.CorrectSpeedup)
                        * DataConfig.Instance.MakeUpSpeedup) * Scale;
                    // Same shape as the boost speed, with its own constants and no Scale.
                    AngularSpeed = DataConfig.Instance.BaseAngularSpeedup + ((float)DataConfig.Instance.JointNum + DataConfig.Instance.CorrectAngularSpeedup)
                        / ((float)JointNum + DataConfig.Instance.CorrectAngularSpeedup)
                        * DataConfig.Instance.MakeUpAngularSpeedup;
                }
                else
                {
                    // Subtracted as float, so a snake shorter than DataConfig.JointNum gives a
                    // negative value.
                    var reduceJointNum = (float)JointNum - DataConfig.Instance.JointNum;
                    // Each joint above DataConfig.JointNum lowers the speed by ReduceSpeed, then
                    // the result is clamped. Example: 15 joints, ref 10, MaxSpeed 8 and
                    // ReduceSpeed 0.2 give 7. Short snakes exceed MaxSpeed and are clamped to it.
                    var unLimitSpeed = DataConfig.Instance.MaxSpeed - reduceJointNum * DataConfig.Instance.ReduceSpeed;
                    Speed = Mathf.Clamp(unLimitSpeed, DataConfig.Instance.MinSpeed, DataConfig.Instance.MaxSpeed) * Scale;

                    var unLimitAngularSpeed = DataConfig.Instance.MaxAngularSpeed - reduceJointNum * DataConfig.Instance.ReduceAngularSpeed;
                    AngularSpeed = Mathf.Clamp(unLimitAngularSpeed, DataConfig.Instance.MinAngularSpeed, DataConfig.Instance.MaxAngularSpeed);
                }
                // Both branches are then damped; for example, a speed of 7 becomes 5.6 and the
                // angular speed is halved.
                Speed *= .8f;
                AngularSpeed *= .5f;
            }
        }

        private void ChangeHeadImage(bool speedUping)
        {
            // The head prefab may have an "S" child, shown while boosting, and an "N" child, shown
            // otherwise. Nothing changes unless both exist.
            Transform s = Head.Find("S");
            Transform n = Head.Find("N");
            if (s != null && n != null)
            {
                s.gameObject.SetActive(speedUping);
                n.gameObject.SetActive(!speedUping);
            }
        }

        /// <summary>
        /// 0.1 per gap between joints, times Scale. Example: 11 joints at scale 2 give length 2.
        /// </summary>
        public float Length { get { return 0.1f * (JointNum - 1) * Scale; } }
        /// <summary>
        /// 速度
        /// </summary>
        public float Speed { get; set; }

        /// <summary>
        /// 角速度
        /// </summary>
        public float AngularSpeed { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        public float Width { get { return Scale * 0.1f; } }

        /// <summary>
        /// 比例
        /// </summary>
        public float Scale
        {
            get { return m_scale; }
            set
            {
                m_scale = value;
                if (Head != null)
                    Head.transform.localScale = Vector3.one * m_scale;
                if (Tail != null)
                    Tail.transform.localScale = Vector3.one * m_scale;
            }
        }

        public Vector2 Dir
        {
            // Valid only while TargetPosition has a value, since .Value throws otherwise. The z
            // part is dropped when the result converts to Vector2.
            get { return TargetPosition.Value - Head.position; }
        }
    }

    public enum Status
    {
        Start = 0,
        Move = 1,
        End = 2,
    }

    public interface ISmailSnakeHandler
    {
        Vector3 GetNextPosition();
    }

    private const float ScaleRadio = 0.1f;

    private AssetParameter m_assetParameter;
    private SnakeContent m_content;
    private ISmailSnakeHandler m_smailSnakeHandler;

    public static SmailSnakePawn CreatSnakePawn(ISmailSnakeHandler handler, SnakeContent content, Transform parent, AssetParameter assetParameter)
    {
        var pawn = new GameObject("#SnakePawn").AddComponent<SmailSnakePawn>();
        pawn.transform.SetParent(parent);
        pawn.transform.Reset();
        pawn.m_content = content;
        pawn.m_smailSnakeHandler = handler;
        pawn.m_assetParameter = assetParameter;


        // Runs Start now, so the skin is loaded and the snake sits in Move before the first real
        // update.
        pawn.OnUpdate(0);
        return pawn;
    }

    public override bool OnUpdate(float deltaTime)
    {
        Vector2 deltaMove = Vector2.zero;

        switch (m_content.Status)
        {
            case Status.Start:
                if (m_content.ItemObject == null)
                {
                    // Parenting the container to the pawn means destroying the pawn also removes
                    // the skin.
                    m_content.ItemObject = new GameObject("Skin");
                    m_content.ItemObject.transform.SetParent(this.transform);
                }
                LoadSnakeSkin(m_content.Template);
                // Self-assignment pushes the stored scale onto the newly loaded Head and Tail.
                m_content.Scale = m_content.Scale;
                m_content.Status = Status.Move;

                m_content.Head.position = m_content.Position;
                m_content.Tail.position = m_content.Position;
                m_content.Head.eulerAngles = m_content.Angle * Vector3.forward;
                m_content.Tail.eulerAngles = m_content.Head.eulerAngles;
                // Computes the starting Speed and AngularSpeed; this must follow LoadSnakeSkin
                // because the setter touches Body and Head.
                m_content.SpeedUp = false;

                break;

            case Status.Move:
                if (m_content.TargetPosition == null)
                    m_content.TargetPosition = m_smailSnakeHandler.GetNextPosition();

                if (m_content.TargetPosition == null)
                    return false;

                var moveDist = deltaTime * m_content.Speed;
                // A zero delta, such as the call from CreatSnakePawn, or a zero speed returns
                // without moving.
                if (Mathf.Approximately(moveDist, 0))
                    return false;

                var dir = m_content.Dir;
                var magnitude = dir.magnitude;
                // The target is closer than one step, so it is dropped, and the recursion fetches
                // the next target and moves toward it with the same deltaTime.
                if (magnitude < moveDist)
                {
                    m_content.TargetPosition = null;
                    return OnUpdate(deltaTime);
                }

                dir /= magnitude;
                var endAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                var headAngle = m_content.Head.eulerAngles.z;

                // Turns the heading by at most AngularSpeed·deltaTime, for example 9° at 90°/s
                // over 0.1 s, and moves along the new heading, so the path curves.
                headAngle = Mathf.MoveTowardsAngle(headAngle, endAngle, m_content.AngularSpeed * deltaTime);
                var newDir = new Vector2(Mathf.Cos(headAngle * Mathf.Deg2Rad), Mathf.Sin(headAngle * Mathf.Deg2Rad));
                m_content.Head.eulerAngles = Vector3.forward * headAngle;
                deltaMove = newDir * moveDist;
                // deltaMove now holds the absolute new head position, not an offset.
                deltaMove += (Vector2)m_content.Head.position;
                OnMove(deltaMove, moveDist);
                return true;

            case Status.End:
                Destroy(this.gameObject);
                // Unity carries out Destroy later in the frame, so the object still exists when
                // this returns.
                return true;
        }

        return false;
    }

    public override void OnOver()
    {
        m_content.Status = Status.End;
        // Updating right away requests destruction at once, instead of waiting for the next tick.
        OnUpdate(0);
    }

    public virtual bool OnMove(Vector3 newPoint, float deltaDist, bool checkMaxLength = true)
    {
        // newPoint is head + unitDir·deltaDist, so dividing by deltaDist gives back the unit
        // direction. Example: a step of (0,2) with deltaDist 2 gives (0,1).
        var dir = newPoint - m_content.Head.position;
        dir /= deltaDist;
        float? maxLength = null;
        // With checkMaxLength false, AddPoint gets null instead of the snake's Length.
        if (checkMaxLength)
            maxLength = m_content.Length;
        m_content.Head.position = newPoint;
        m_content.Body.AddPoint(newPoint, BattleHelper.GetUpByDir(dir), deltaDist, maxLength, m_content.Width);
        var newtailPos = m_content.Body.TailPos;

        // The tail is only re-aimed when it actually moved, and it faces the direction from its
        // old position to its new one.
        if (newtailPos != m_content.Tail.position)
        {
            var newTailAngle = BattleHelper.GetAngleByDir(newtailPos - m_content.Tail.position);
            m_content.Tail.position = newtailPos;
            m_content.Tail.eulerAngles = newTailAngle * Vector3.forward;
        }

        return true;
    }

    public void LoadSnakeSkin(SnakeSkinTemplate snakeSkinTemplate)
    {
        m_content.Head = TransformHelper.AddChild(m_content.ItemObject.transform, LoadResource(FormatResource(snakeSkinTemplate.Name, snakeSkinTemplate.HeadResource)).transform);
        m_content.Tail = TransformHelper.AddChild(m_content.ItemObject.transform, LoadResource(FormatResource(snakeSkinTemplate.Name, snakeSkinTemplate.TailResource)).transform);
        // A skin without its own slip effect falls back to DataConfig.DefaultSlipSkinName.
        var slipEffectResource = "Effects/Prefabs/" + (string.IsNullOrEmpty(snakeSkinTemplate.SlipEffectResource) ? DataConfig.Instance.DefaultSlipSkinName : snakeSkinTemplate.SlipEffectResource);
        var trailRender = TransformHelper.AddChild(m_content.ItemObject.transform, LoadResource(slipEffectResource).transform).GetComponent<EffectMeshRenderer>();
        trailRender.Initialize();
        var bodyGameObj = TransformHelper.AddChild(m_content.ItemObject.transform, LoadResource(FormatResource(snakeSkinTemplate.Name, snakeSkinTemplate.BodyResources)).transform).gameObject;
        m_content.Body = bodyGameObj.GetComponent<TrailMeshRenderer>();

        // The body prefab may lack the renderer component, in which case one is added.
        if (m_content.Body == null) m_content.Body = bodyGameObj.AddComponent<TrailMeshRenderer>();
        // The slip-effect renderer is initialized first, because it is handed to the body here.
        m_content.Body.Initialize(trailRender, m_content.CacheMeshData);
    }

    public void SetSortingOrder(int sortingOrder)
    {
        transform.SetSortingOrder(sortingOrder);
    }

    private string FormatResource(string snakeSkinTemplateName, string sp)
    {
        return string.Format("Role/Prefabs/{0}/{1}", snakeSkinTemplateName, sp);
    }

    private GameObject LoadResource(string assetName)
    {
        return AssetBundleManager.LoadAsset<GameObject>(assetName, m_assetParameter);
    }

    public SnakeContent Data
    {
        get { return this.m_content; }
    }
}
