/*
 * Energy drain item settings. On top of the shared item fields it adds Interval, Count and Range,
 * and Valid requires each of them to be above zero once the base item checks pass.
 */
namespace DevCommon.Snake.Config.Snake
{
    /// <summary>
    /// 能量吸取
    /// </summary>
    public class EnergyDrainItemTemplate : ItemTemplate
    {
        [System.Xml.Serialization.XmlAttribute("Interval")]
        public uint Interval;

        [System.Xml.Serialization.XmlAttribute("Count")]
        public uint Count;

        /// <summary>
        /// Range is a float, so Valid's &lt;= 0 test rejects negative values as well as 0, while
        /// for the unsigned fields only 0 fails.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Range")]
        public float Range;

        public override void Valid()
        {
            base.Valid();
            if (Interval == 0)
                throw new System.NotSupportedException("Interval == 0");

            if (Count == 0)
                throw new System.NotSupportedException("Count == 0");

            if (Range <= 0)
                throw new System.NotSupportedException("Range<=0");
        }

        /// <summary>
        /// Copies Id, Num, Time, Range, Interval and Count only; Icon and Resource stay at their
        /// defaults.
        /// </summary>
        public EnergyDrainItemTemplate DeepClone()
        {
            // The copy leaves Icon and Resource null, so calling Valid on it throws.
            return new EnergyDrainItemTemplate()
            {
                Id = this.Id,
                Num = this.Num,
                Time = this.Time,
                Range = this.Range,
                Interval = this.Interval,
                Count = this.Count
            };
        }
    }
}
