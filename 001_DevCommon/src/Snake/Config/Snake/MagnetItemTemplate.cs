/*
 * Magnet item that adds a Range, which Valid requires to be above zero once the base item checks
 * pass. DeepClone copies Id, Num, Time and Range into a new instance.
 */
namespace DevCommon.Snake.Config.Snake
{
    /// <summary>
    /// 磁铁
    /// </summary>
    public class MagnetItemTemplate : ItemTemplate
    {
        [System.Xml.Serialization.XmlAttribute("Range")]
        public float  Range;

        public override void Valid()
        {
            base.Valid();
            if (Range <= 0)
                throw new System.NotSupportedException("Range<=0");
        }

        public MagnetItemTemplate DeepClone()
        {
            return new MagnetItemTemplate()
            {
                Id = this.Id,
                Num = this.Num,
                Time = this.Time,
                 Range= this.Range
            };
        }
    }
}
