/*
 * Projectiles in flight. FlyController assigns each Fly an id, steps every projectile once per
 * Update and reports start, per-tick position and angle, and end through IHandler. A Fly's
 * OnUpdate returns three states: false to keep flying, true when its lifetime runs out, and null
 * when it reaches its target. The controller passes the null case to OnFlyEnd as isAck. MissileFly
 * flies straight along its launch direction for a set distance, then homes on the target, turning
 * at most AngularSpeed degrees per second. It kills the target when it arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevCommon.Common.App;
using DevCommon.Common.Lib;
using DevCommon.Message.Battle;
using DevCommon.Snake.Config.Snake;

namespace DevCommon.Snake.Battle.FlyEnery
{
    public class FlyController
    {
        public abstract class Fly
        {
            /// <summary>
            /// Elapsed flight time in milliseconds, compared with the subclass's Time.
            /// </summary>
            uint m_passTime;
            public Fly()
            {
                m_passTime = 0;
            }

            uint m_flyId = 0;
            public void SetFlyId(uint id)
            {
                m_flyId = id;
            }

            public abstract bool? OnUpdate(uint deltaTime);

            /// <summary>
            /// The check runs before the time is added, so the end is detected one tick after the
            /// limit is reached. With Time 1000 and 500 ms ticks, passTime is 500 and then 1000,
            /// and the third tick returns true.
            /// </summary>
            protected bool CheckTimeEnd(uint deltaTime)
            {
                if (m_passTime >= Time)
                {
                    return true;
                }
                m_passTime += deltaTime;
                return false;
            }

            protected abstract uint Time { get; }
            public abstract uint Status { get; }
            public abstract uint? Target { get; }
            public abstract uint TemplateId { get;}
            public FVector2 Pos { get; set; }
            public float Angle { get; set; }

            public uint FlyId { get { return m_flyId; } }
            public FVector2 OrignalPos { get; protected set; }
        }

        public class MissileFly : Fly
        {
            private MissileItemTemplate m_missileItemTemplate;
            private SnakeComponent m_target;
            private SnakeComponent m_who;
            private FVector2 m_startDir;
            private FVector2 m_realTimeDir;
            private uint m_status = 0;
            private FVector2 m_targetPos;
            private float m_movedDist = 0;

            /// <summary>
            /// The target must be non-null here, because its position sets the launch direction.
            /// The launch point is also stored as OrignalPos for syncing.
            /// </summary>
            public MissileFly(SnakeComponent who, SnakeComponent target, MissileItemTemplate template)
            {
                m_missileItemTemplate = template;
                OrignalPos= who.Position;
                Pos=OrignalPos;
                m_target = target;
                m_who = who;
                m_startDir = m_target.Position - Pos;
                m_startDir.Normalize();
                // Angle is kept in degrees: 57.29578 is 180/π, and 0.01745329 below converts back
                // to radians.
                Angle = FMathf.Atan2(m_startDir.Y, m_startDir.X) * 57.29578f;
            }

            public override bool? OnUpdate(uint deltaTime)
            {
                if (CheckTimeEnd(deltaTime))
                    return true;

                // Speed is in units per second and deltaTime is in milliseconds. For example, 50
                // ms at Speed 20 gives 1.0 unit this tick.
                float movedDist = deltaTime * 0.001f * m_missileItemTemplate.Speed;
                if (m_target != null)
                {
                    m_targetPos = m_target.Position;

                    // When the target dies, the missile drops it but keeps its last recorded
                    // position. It still flies there, but it no longer kills anything on arrival.
                    if (m_target.SnakeAttributes.IsDead)
                        m_target = null;
                }
                m_realTimeDir = m_targetPos - Pos ;
                float magnitu = m_realTimeDir.Magnitude;
                // Arrival is reached when this tick's step would cover the remaining distance. The
                // missile snaps to the target point and returns null, which means a hit.
                if (movedDist >= magnitu)
                {
                    Pos = m_targetPos;
                    if (m_target!=null)
                        m_target.SetDead(m_who,true);                    
                    return null;
                }
                // Status 0 is the straight launch phase, and it switches to 1 once the distance
                // travelled exceeds DefaultDist.
                if (m_status == 0)
                {
                    Pos += movedDist * m_startDir;
                    m_movedDist += movedDist;
                    if (m_movedDist > m_missileItemTemplate.DefaultDist)
                        m_status = 1;
                }
                else
                {
                    // magnitu is larger than movedDist, which is at least 0, so the division is by
                    // a positive number.
                    m_realTimeDir /= magnitu;
                    float towardsAngle = FMathf.Atan2(m_realTimeDir.Y, m_realTimeDir.X) * 57.29578f;
                    // The turn is capped at AngularSpeed degrees per second, so the missile curves
                    // toward the target instead of snapping to face it.
                    Angle = FMathf.MoveTowardsAngle(Angle, towardsAngle, m_missileItemTemplate.AngularSpeed * deltaTime * 0.001f);
                    FVector2 dir = new FVector2(FMathf.Cos(Angle * 0.01745329f), FMathf.Sin(Angle * 0.01745329f));
                    Pos += dir * movedDist;
                }
                return false;
            }

            protected override uint Time
            {
                get { return m_missileItemTemplate.Time; }
            }

            public override uint Status
            {
                get { return m_status; }
            }

            public override uint? Target
            {
                get { return m_target == null ? (uint?)null : m_target.Id; }
            }

            public override uint TemplateId
            {
                get { return m_missileItemTemplate.Id; }
            }
        }

        public interface IHandler
        {
            void OnFlyStart(uint id, uint target, uint flyId, uint leftCount);
            void OnFlyEnd(uint flyId, bool isAck);
            void OnFlyUpdate(uint flyId, FVector2 pos, float angle);
        }

        public FlyController(IHandler handler)
        {
            m_handler = handler;
        }


        /// <summary>
        /// The id is pre-incremented, so the first fly gets id 2.
        /// </summary>
        uint m_nextId = 1;
        List<Fly> m_flys = new List<Fly>();
        public void AddFly(Fly fly, uint leftCount)
        {
            fly.SetFlyId(++m_nextId);
            m_flys.Add(fly);
            
            // fly.Target.Value throws if the fly has no target, so every fly added here needs one.
            m_handler.OnFlyStart(fly.TemplateId,fly.Target.Value,fly.FlyId,leftCount);
        }

        IHandler m_handler;
        public void Update(uint deltaTime)
        {
            Fly tempFly = null;

            for (int i = 0; i < m_flys.Count; i++)
            {
                tempFly = m_flys[i];
                bool? status = tempFly.OnUpdate(deltaTime);
                // A fly ends on either a hit (null) or a timeout (true), and isAck tells the
                // handler which one happened.
                if (status == null || status.Value)
                {                    
                    m_handler.OnFlyEnd(tempFly.FlyId, status == null);
                    m_flys.RemoveAt(i);
                    // Decrementing i keeps the loop on the element that moved into the removed
                    // slot.
                    i--;
                    continue;
                }
                m_handler.OnFlyUpdate(tempFly.FlyId, tempFly.Pos, tempFly.Angle);
            }
        }

        /// <summary>
        /// Only missiles that still have a live target are synced. Returns null instead of an empty
        /// array.
        /// </summary>
        internal virtual StartWatchBattleMessage.MissleFlySyncData[] GetAllMissleSyncData()
        {
            StartWatchBattleMessage.MissleFlySyncData[] result = (from v in m_flys
                                                                  where (v is MissileFly) && v.Target != null
                                                                  select new StartWatchBattleMessage.MissleFlySyncData
                                                                  {
                                                                      Id = v.TemplateId,
                                                                      Target = v.Target,
                                                                      FlyId = v.FlyId,
                                                                      X = v.Pos.X,
                                                                      Y = v.Pos.Y,
                                                                      Angle = v.Angle,
                                                                      Status = v.Status,
                                                                      OrignalX = v.OrignalPos.X,
                                                                      OrignalY = v.OrignalPos.Y,
                                                                  }).ToArray();
            if (result.Length == 0)
                return null;
            return result;
        }
    }
}
