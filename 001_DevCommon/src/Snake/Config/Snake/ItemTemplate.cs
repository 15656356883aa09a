/*
 * Shared fields for every in-match item, with the five item kinds as subclasses named in
 * XmlContainType. Valid is virtual and each subclass calls it before its own checks. As a result
 * every item needs a nonzero Id, Num and Time, plus a non-empty Icon and Resource.
 */
using Common.Config;
using Xml.Parse;

namespace DevCommon.Snake.Config.Snake
{
    /// <summary>
    /// 物品的基本属性
    /// </summary>
    [XmlContainType(typeof(MagnetItemTemplate), typeof(GhostItemTemplate), typeof(ReverseDirectorItemTemplate), typeof(EnergyDrainItemTemplate), typeof(MissileItemTemplate))]
    public class ItemTemplate : IConfigCheck
    {
        [System.Xml.Serialization.XmlAttribute("Id")]
        public uint Id;//物品的物品Id

        [System.Xml.Serialization.XmlAttribute("Num")]
        public uint Num;//物品的数量

        [System.Xml.Serialization.XmlAttribute("Time")]
        public uint Time;//物品的作用时间

        [System.Xml.Serialization.XmlAttribute("Icon")]
        public string Icon;//物品的图标

        [System.Xml.Serialization.XmlAttribute("Resource")]
        public string Resource;//物品的资源

        public virtual void Valid()
        {
            if (Id == 0)
                throw new System.NotSupportedException("id==0");
            if (Num == 0)
                throw new System.NotSupportedException("num==0");
            if (Time == 0)
                throw new System.NotSupportedException("Time==0");
  
            // None of the subclasses' DeepClone methods copies Icon or Resource, so a clone fails
            // these two checks.
            if (string.IsNullOrEmpty(Icon))
                throw new System.NotSupportedException("No Icon");
            if (string.IsNullOrEmpty(Resource))
                throw new System.NotSupportedException("No Resource");
        }
    }
}
