/*
 * Steers a snake head. SetDir stores a unit direction, optionally reversed, and derives the target
 * heading in degrees. ApplyMove then runs each tick: it turns the stored head angle toward that
 * target and moves the head along the resulting heading, so movement follows the turned angle
 * rather than the raw direction.
 */
using DevCommon.Common.Lib;

namespace DevCommon.Snake.Battle
{
   public class SnakeController
    {
        // 当前方向.
        FVector2 m_dir;
        // 目标角度.
        float m_targetAngle = 0f;
        // 当前头的角度
        float m_headCurrentAngle = 0f;
        // 当前头的坐标
        FVector2 m_headCurrentPosition;

        /// <summary>
        /// 当前方向
        /// </summary>
        public FVector2 Dir
        {
            get
            {
                return m_dir;
            }
        }

        /// <summary>
        /// 目标角度.
        /// </summary>
        public float TargetAngle
        {
            get
            {
                return m_targetAngle;
            }
        }

        /// <summary>
        /// 蛇头的当前位置
        /// </summary>
        public FVector2 HeadCurrentPosition
        {
            get
            {
                return m_headCurrentPosition;
            }

            set
            {
                m_headCurrentPosition = value;
            }
        }

        /// <summary>
        /// 蛇头的当前角度
        /// </summary>
        public float HeadCurrentAngle
        {
            get
            {
                return m_headCurrentAngle;
            }

            set
            {
                m_headCurrentAngle = value;
            }
        }

        /// <summary>
        /// 设置方向.
        /// </summary>
        /// <param name="dir">方向值. 必须是正常化的.</param>
        public void SetDir(FVector2 dir, bool isResverDir ) 
        {
            // A true isResverDir flips the vector; for example, (0,1) becomes (0,-1), and the
            // target angle below becomes -90 degrees.
            m_dir = dir * (isResverDir ? -1f : 1f);
            m_targetAngle = FMathf.Atan2(m_dir.Y, m_dir.X) * 57.29578f;
        }

        public void ApplyMove( float moveSpeed, float angularSpeed, float deltaTime, out FVector2 nextMoveDir)
        {
            float moveStep = moveSpeed * deltaTime;
            // The head turns toward the target by a step of angularSpeed*deltaTime degrees, for
            // example 180 * 0.1 = 18 per call, so a sharp turn takes several ticks.
            m_headCurrentAngle = FMathf.MoveTowardsAngle(m_headCurrentAngle, m_targetAngle, angularSpeed * deltaTime);
            // Degrees are converted back to radians (pi/180) to build a unit heading, and the head
            // moves moveSpeed*deltaTime along it, for example 5 * 0.1 = 0.5 units.
            nextMoveDir = new FVector2(FMathf.Cos( m_headCurrentAngle * 0.01745329f), FMathf.Sin(m_headCurrentAngle * 0.01745329f));
            m_headCurrentPosition += nextMoveDir * moveStep;
        }
    }
}
