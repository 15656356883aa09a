/*
 * Survival mode settings layered on GameModeTemplate: hit points, shrinking of the playable
 * radius, trap timings and a list of Triggers, each a Time and Count pair. Valid runs the base
 * mode checks, then requires each of its own numbers to be nonzero and at least one Trigger to
 * exist. Last, it validates every Trigger, and the first failure throws NotSupportedException.
 */
using Common.Config;
using System;

namespace DevCommon.Snake.Config.Snake
{
    /// <summary>
    /// 生存模式的配置文件
    /// </summary>
    public class SurvivalGameModeTemplate : GameModeTemplate
    {
        [System.Xml.Serialization.XmlAttribute("PerHp")]
        public uint PerHp;

        [System.Xml.Serialization.XmlAttribute("ReduceRadiusInterval")]
        public uint ReduceRadiusInterval;

        /// <summary>
        /// ReduceRadiusRadio is a float, so the &lt;= 0 test also rejects negatives; no upper bound
        /// is checked.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("ReduceRadiusRadio")]
        public float ReduceRadiusRadio;

        [System.Xml.Serialization.XmlAttribute("ReduceRadiusWarnningTime")]
        public uint ReduceRadiusWarnningTime;

        /// <summary>
        /// This is the only field of the class that Valid leaves unchecked, so 0 passes.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("MoreThanTwoMinRadius")]
        public uint MoreThanTwoMinRadius;

        [System.Xml.Serialization.XmlAttribute("TriggerTime")]
        public uint TriggerTime;

        /// <summary>
        /// MinRadius is only checked for nonzero; Valid enforces no relation to the map Circle's
        /// Radius.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("MinRadius")]
        public uint MinRadius;

        [System.Xml.Serialization.XmlAttribute("TempEnterEdgeReduce")]
        public uint TempEnterEdgeReduce;

        [System.Xml.Serialization.XmlAttribute("TrapRadius")]
        public uint TrapRadius;

        [System.Xml.Serialization.XmlAttribute("TrapWarnning")]
        public uint TrapWarnning;

        [System.Xml.Serialization.XmlAttribute("TrapInterval")]
        public uint TrapInterval;

        [System.Xml.Serialization.XmlArray("Triggers")]
        public Trigger[] Triggers;

        public override void Valid()
        {
            base.Valid();

            if (this.PerHp == 0)
                throw new System.NotSupportedException("GaneModeTemplate.PerHp must not be More than zero!");

            if (this.ReduceRadiusInterval == 0)
                throw new System.NotSupportedException("GaneModeTemplate.ReduceRadiusInterval must not be More than zero!");

            if (this.ReduceRadiusRadio <= 0)
                throw new System.NotSupportedException("GaneModeTemplate.ReduceRadius must not be More than zero!");

            if (this.ReduceRadiusWarnningTime == 0)
                throw new System.NotSupportedException("GaneModeTemplate.ReduceRadiusWarnningTime must not be More than zero!");

            if (this.TriggerTime == 0)
                throw new System.NotSupportedException("GaneModeTemplate.TriggerTime must not be More than zero!");

            if (this.MinRadius == 0)
                throw new System.NotSupportedException("GaneModeTemplate.MinRadius must not be More than zero!");

            if (this.TempEnterEdgeReduce == 0)
                throw new System.NotSupportedException("GaneModeTemplate.TempEnterEdgeReduce must not be More than zero!");

            if (this.TrapRadius == 0)
                throw new System.NotSupportedException("GaneModeTemplate.TrapRadius must not be More than zero!");

            if (this.TrapWarnning == 0)
                throw new System.NotSupportedException("GaneModeTemplate.TrapWarnning must not be More than zero!");

            if (this.TrapInterval == 0)
                throw new System.NotSupportedException("GaneModeTemplate.TrapInterval must not be More than zero!");

            // A missing Triggers array fails, and so does an empty one, so at least one entry is
            // needed.
            if (this.Triggers == null || this.Triggers.Length == 0)
                throw new System.NotSupportedException("GaneModeTemplate.Triggers == null || GaneModeTemplate.Triggers.Length == 0!");

            // Triggers are checked one by one in array order; they do not need to be ordered by
            // Time.
            foreach(Trigger trigger in Triggers)
                trigger.Valid();
        }

        /// <summary>
        /// One Time and Count pair of the survival mode, checked by its own Valid.
        /// </summary>
        public class Trigger : IConfigCheck
        {
            [System.Xml.Serialization.XmlAttribute("Time")]
            public uint Time;

            [System.Xml.Serialization.XmlAttribute("Count")]
            public uint Count;

            /// <summary>
            /// Both values are unsigned, so each check fails only on 0.
            /// </summary>
            public void Valid()
            {
                if (this.Time == 0)
                    throw new System.NotSupportedException("GaneModeTemplate.Time must not be More than zero!");

                if (this.Count == 0)
                    throw new System.NotSupportedException("GaneModeTemplate.Count must not be More than zero!");
            }
        }
    }
}
