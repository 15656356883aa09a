/*
 * Missile item that adds a default distance, a straight-line speed and a turning speed. Valid runs
 * the base item checks, then requires Speed and AngularSpeed to be above zero.
 */
using System;

namespace DevCommon.Snake.Config.Snake
{
    /// <summary>
    /// 导弹
    /// </summary>
    public class MissileItemTemplate : ItemTemplate
    {
        /// <summary>
        /// Valid does not check DefaultDist, so any value passes, including 0 or a negative one.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("DefaultDist")]
        public float DefaultDist;//默认的距离

        [System.Xml.Serialization.XmlAttribute("Speed")]
        public float Speed;//直线速度

        [System.Xml.Serialization.XmlAttribute("AngularSpeed")]
        public float AngularSpeed;//转向角速度

        public override void Valid()
        {
            base.Valid();
            if (Speed <= 0)
                throw new NotSupportedException("Speed<=0");

            if (AngularSpeed <= 0)
                throw new System.NotSupportedException("AngularSpeed<=0");
        }

        /// <summary>
        /// Copies Id, Num, Time, DefaultDist, Speed and AngularSpeed. Icon and Resource keep their
        /// defaults.
        /// </summary>
        public MissileItemTemplate DeepClone()
        {
            return new MissileItemTemplate()
            {
                Id = this.Id,
                Num = this.Num,
                Time = this.Time,
                DefaultDist = this.DefaultDist,
                 Speed=Speed,
                  AngularSpeed=AngularSpeed,
                   
            };
        }
    }
}
