/*
 * Holds one snake's battle statistics, including energy, radius, speeds, kills, infection-mode
 * counters and VIP-mode counters. Setters for values named in Attributes go through
 * OnAttributeChange, which writes the field and notifies the IHandler only when the value actually
 * changes. The remaining counters are plain fields with no events. Several setters also keep
 * running maximums or side counters alongside the value they set. Bean is a separate record
 * holding a bean's type, optional position and scale.
 */
using System;
using DevCommon.Common.Lib;
using DevCommon.Common.Behavior;
using DevCommon.Snake.Config;

namespace DevCommon.Snake.Battle {
    public class SnakeAttributes {

        /// <summary>
        /// Tells the handler which value changed. Note that IsInfect reports as IsInject,
        /// IsInvincible as Invincible and IsSpeedup as SpeedUp.
        /// </summary>
        public enum Attributes {
            CacheEnergy,
            CacheRadius,
            MoveSpeed,
            SpeedUp,
            AngularSpeed,
            Scale,
            IsDead,
            TotalKillNum,
            ContinuousKillNum,
            Invincible,
            Hp,
            IsInject,
            IsEatAntidote,
            IsVip,
            IsRootInfect,
        }
        public interface IHandler {

            /// <summary>
            /// Receives boxed old and new values; by the time this is called, the field already
            /// holds the new value.
            /// </summary>
            void OnAttributesChange(Attributes attr, object oldValue, object newValue);
        }

        byte m_rank;
        public uint InitalizeEnergy { get; private set; }
        /// <summary>
        /// Initial energy is JointNum times PerJointEnergy in unsigned arithmetic, so 10 joints of
        /// 20 give 200. Fields are written directly, so the starting values raise no events. The
        /// handler, stored last, is called unguarded by every notifying setter.
        /// </summary>
        public SnakeAttributes(IHandler handler) {

            InitalizeEnergy = DataConfig.Instance.JointNum * DataConfig.Instance.PerJointEnergy;
            m_cacheEnergy = InitalizeEnergy;
            m_cacheRadius = DataConfig.Instance.MinRadius;
            m_moveSpeed = DataConfig.Instance.MaxSpeed;
            m_angularSpeed = DataConfig.Instance.MaxAngularSpeed;
            m_scale = 1f;
            m_isSpeedup = false;
            m_handler = handler;
        }

        #region common
        uint m_currentCount;
        uint m_maxCount;
        uint m_finallyCount;
        #endregion

        IHandler m_handler = null;

        uint m_cacheEnergy = 0;
        float m_cacheRadius = 0;
        float m_moveSpeed = 0;
        float m_angularSpeed = 0;
        float m_scale = 1;
        bool m_isDead = false;
        bool m_isSpeedup = false;
        bool m_isInvincible = false;
        bool m_isInfect = false;
        bool m_isRootInfect = false;
        bool m_isEatAntidote = false;
        bool m_isVip = false;

        uint m_totalKillNum = 0;
        public uint TotalKillNum {
            get { return m_totalKillNum; }
            internal set{
                OnAttributeChange(Attributes.TotalKillNum, ref m_totalKillNum, value);
            }
        }
        uint m_continuousKillNum = 0;
        /// <summary>
        /// Notifies first, then raises the maximum. For example, going from 3 to 4 kills with a
        /// maximum of 3 makes the maximum 4, and a later reset to 0 keeps it at 4.
        /// </summary>
        public uint ContinuousKillNum {
            get { return m_continuousKillNum; }
            internal set {
                OnAttributeChange(Attributes.ContinuousKillNum, ref m_continuousKillNum, value);
                if (m_continuousKillNum > m_maxContinuousKillNum)
                    m_maxContinuousKillNum = m_continuousKillNum;

            }
        }
        uint m_maxContinuousKillNum = 0;
        public uint MaxContinuousKillNum {
            get { return m_maxContinuousKillNum; }
            // This public setter writes directly, so it can set the maximum below the current
            // ContinuousKillNum.
            set { m_maxContinuousKillNum = value; }
        }
        uint m_deadCount = 0;
        public uint CacheEnergy {
            get { return m_cacheEnergy; }
            internal set {
                OnAttributeChange(Attributes.CacheEnergy, ref m_cacheEnergy, value);
            }
        }
        /// <summary>
        /// Unlike CacheEnergy, TotalEnergy raises no change event.
        /// </summary>
        public uint TotalEnergy {
            get;
            internal set;
        }
        public float CacheRadius {
            get { return m_cacheRadius; }
            internal set {
                OnAttributeChange(Attributes.CacheRadius, ref m_cacheRadius, value);
            }
        }
        public float MoveSpeed {
            get { return m_moveSpeed; }
            internal set {
                OnAttributeChange(Attributes.MoveSpeed, ref m_moveSpeed, value);
            }
        }
        public float AngularSpeed {
            get { return m_angularSpeed; }
            internal set {
                OnAttributeChange(Attributes.AngularSpeed, ref m_angularSpeed, value); }
        }
        public float Scale {
            get { return m_scale; }
            internal set {
                OnAttributeChange(Attributes.Scale, ref m_scale, value);
            }
        }
        public bool IsDead {
            get { return m_isDead; }
            internal set {
                OnAttributeChange(Attributes.IsDead, ref m_isDead, value);
            }
        }
        public bool IsInvincible {
            get { return m_isInvincible; }
            internal set {
                OnAttributeChange(Attributes.Invincible, ref m_isInvincible, value);
            }
        }
        public bool IsSpeedup {
            get { return m_isSpeedup; }
            internal set {
                OnAttributeChange(Attributes.SpeedUp, ref m_isSpeedup, value);
            }
        }
        /// <summary>
        /// Each set also records FinallyCount and raises MaxCount as a high-water mark. Both of
        /// those have public setters that bypass this logic.
        /// </summary>
        public uint CurrentCount {
            get { return m_currentCount; }
            internal set {
                m_currentCount = value;
                m_finallyCount = value;
                if (m_currentCount > m_maxCount) m_maxCount = m_currentCount;
            }
        }
        public uint MaxCount {
            get { return m_maxCount; }
            set { m_maxCount = value; }
        }
        public uint FinallyCount {
            get { return m_finallyCount; }
            set { m_finallyCount = value; }
        }
        /// <summary>
        /// DeadCount and Rank are stored silently, with no change event.
        /// </summary>
        public uint DeadCount {
            get { return m_deadCount; }
            internal set {
                m_deadCount = value;
            }
        }

        public byte Rank {
            get { return m_rank; }
            internal set { m_rank = value; }
        }
        public uint Hp {
            get { return m_hp; }
            internal set {
                OnAttributeChange(Attributes.Hp, ref m_hp, value);
            }
        }


        #region 僵尸模式
        /// <summary>
        /// Written either through Hp, which notifies, or through SetHp, which does not.
        /// </summary>
        uint m_hp;
        uint m_survivalLeftTime;
        public uint SurvivalLeftTime {
            get { return m_survivalLeftTime; }
            internal set {

                m_survivalLeftTime = value;
            }
        }
        /// <summary>
        /// Only a change from false to true clears the current survival stint, and it does so
        /// before notifying with the IsInject id.
        /// </summary>
        public bool IsInfect {
            get { return m_isInfect; }
            internal set {
                if (m_isInfect != value)
                {
                    if (value) m_perSurviorsTime = 0;
                }
                OnAttributeChange(Attributes.IsInject, ref m_isInfect, value);
            }
        }
        uint m_cureInjectCount;
        public uint CureInjectCount {
            get { return m_cureInjectCount; }
            internal set {
                m_cureInjectCount = value;
            }
        }
        /// <summary>
        /// Setting this true forces m_isInfect on directly, with no IsInject event and without
        /// clearing m_perSurviorsTime. Setting it false leaves the infection flag as it is.
        /// </summary>
        public bool IsRootInfect {
            get { return m_isRootInfect; }
            internal set {
                if (value) m_isInfect = true;
                OnAttributeChange(Attributes.IsRootInfect, ref m_isRootInfect, value);
            }
        }

        uint m_totalSurviorsTime = 0;
        public uint TotalSurviorsTime {
            get { return m_totalSurviorsTime; }
            internal set {
                m_totalSurviorsTime = value;
            }
        }

        uint m_maxSurviorsTime = 0;
        public uint MaxSurviorsTime {
            get { return m_maxSurviorsTime; }
        }

        uint m_perSurviorsTime = 0;
        /// <summary>
        /// Raises MaxSurviorsTime when exceeded, so stints of 40 and then 25 leave the maximum at
        /// 40. MaxSurviorsTime has no setter, so this is the only path that changes it.
        /// </summary>
        public uint PerSurviorsTime {
            get { return m_perSurviorsTime; }
            internal set {
                m_perSurviorsTime = value;
                if (m_perSurviorsTime > m_maxSurviorsTime)
                    m_maxSurviorsTime = m_perSurviorsTime;
            }
        }
        internal void SetHp(uint hp) {
            m_hp = hp;
        }
        /// <summary>
        /// The counter increments on every assignment of true, even when the flag was already true
        /// and no event fires. This setter is public, unlike most others.
        /// </summary>
        public bool IsEatAntidote {
            get { return m_isEatAntidote;}
            set {
                OnAttributeChange(Attributes.IsEatAntidote, ref m_isEatAntidote, value);
                if (value) m_eatAntidoteCount++;
            }
        }
        uint m_eatAntidoteCount = 0;
        public uint EatAntidoteCount {
            get { return m_eatAntidoteCount;}
        }

        uint m_killSurvivorsCount;
        public uint KillSurvivorsCount {
            get { return m_killSurvivorsCount; }
            internal set {
                m_killSurvivorsCount = value;
            }
        }

        uint m_killInfectCount;
        public uint KillInfectCount {
            get { return m_killInfectCount; }
            internal set {
                m_killInfectCount = value;
            }
        }
        #endregion

        #region VIP模式

        uint m_eatVipNum = 0;
        public uint EatVipNum {
            get { return m_eatVipNum; }
        }

        uint m_keepMaxVipTime = 0;
        public uint KeepMaxVipTime {
            get { return m_keepMaxVipTime; }
        }

        uint m_totalKeepVipTime = 0;
        public uint TotalKeepVipTime {
            get { return m_totalKeepVipTime; }
            internal set {
                m_totalKeepVipTime = value;
            }
        }
        uint m_perKeepVipTime = 0;
        /// <summary>
        /// Uses the same high-water logic as PerSurviorsTime; the &lt;= only rewrites an equal
        /// maximum with the same value.
        /// </summary>
        public uint PerKeepVipTime {
            get { return m_perKeepVipTime; }
            internal set {
                m_perKeepVipTime = value;
                if (m_keepMaxVipTime <= m_perKeepVipTime)
                    m_keepMaxVipTime = m_perKeepVipTime;

            }
        }

        uint m_killVipSnakeCount;
        public uint KillVipSnakeCount {
            get {return m_killVipSnakeCount;}
            internal set {
                m_killVipSnakeCount = value;
            }
        }

        /// <summary>
        /// As with IsEatAntidote, EatVipNum increments on every assignment of true, including
        /// repeats that raise no event.
        /// </summary>
        public bool IsVip {
            get { return m_isVip; }
            internal set {
                OnAttributeChange(Attributes.IsVip, ref m_isVip, value);
                if (value) m_eatVipNum++;
            }
        }
        #endregion

        /// <summary>
        /// Compares with Equals, boxing both values, so setting Scale to 1 while it is already 1
        /// raises no event. When the values differ, the new value is stored before the handler is
        /// called, so getters already return it during the callback.
        /// </summary>
        void OnAttributeChange<T>(Attributes attr, ref T value, T newValue) where T:struct {
            if (!value.Equals(newValue)) {
                T oldValue = value;
                value = newValue;
                m_handler.OnAttributesChange(attr, oldValue, newValue);
            }
        }
    }

    /// <summary>
    /// Plain data: Postion may be null, and Scale defaults to 1.
    /// </summary>
    public class Bean
    {
        public enum BeanType
        {
            WorldBean,
            DeadBean,
        }

        public Bean(BeanType type, FVector2? postion, float scale= 1) {
            Type = type;
            Postion = postion;
            Scale = scale;
        }

        public BeanType Type;
        public FVector2? Postion;
        public float Scale;
        
    }
}
