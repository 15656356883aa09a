/*
 * Reverse-direction item that adds a Range and a debuff resource. Once the base item checks pass,
 * Valid requires Range to be above zero and DebuffResource to be non-empty.
 */
namespace DevCommon.Snake.Config.Snake
{
    public class ReverseDirectorItemTemplate : ItemTemplate
    {
        [System.Xml.Serialization.XmlAttribute("Range")]
        public float Range;

        [System.Xml.Serialization.XmlAttribute("DebuffResource")]
        public string DebuffResource;

        public override void Valid()
        {
            base.Valid();
            if (Range <= 0)
                throw new System.NotSupportedException("Range<=0");
            if (string.IsNullOrEmpty(DebuffResource))
                throw new System.NotSupportedException("DebuffResource can not be empty");
        }

        /// <summary>
        /// The copy does not get DebuffResource, Icon or Resource, so calling Valid on it throws.
        /// </summary>
        public ReverseDirectorItemTemplate DeepClone()
        {
            return new ReverseDirectorItemTemplate()
            {
                Id = this.Id,
                Num = this.Num,
                Time = this.Time,
                 Range=this.Range
            };
        }
    }
}
