/*
 * Base drop item record read from XML, with the skin, pack and currency subclasses named in the
 * XmlContainType attribute on the class. Valid is virtual, and each subclass calls it first before
 * checking its own fields and that Type matches its kind. As a result the shared name, resource,
 * amount and type rules apply to every drop item.
 */
using Common.Config;
using System;
using System.Xml.Serialization;
using Xml.Parse;

namespace DevCommon.Snake.Config.GameEntry
{
    [XmlContainType(typeof(SkinDropItemTemplate), typeof(PackDropItemTemplate), typeof(CurrencyDropItemTemplate))]
    public class DropItemTemplate:IConfigCheck
    {
        /// <summary>
        /// Null is 0 and Valid rejects it. SkinFragment passes only on the base class, because each
        /// of the three subclasses demands its own value.
        /// </summary>
        public enum FallItemType
        {
            Null,
            SkinFragment,
            Skin,
            Currency,
            Pack
        }
        /// <summary>
        /// 掉落物的Id
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("Id")]
        public uint Id;

        /// <summary>
        /// 掉落物的名字
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("Name")]
        public string Name;

        /// <summary>
        /// 物品类型
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("Type")]
        public FallItemType Type;

        /// <summary>
        /// 数量
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("Amount")]
        public uint Amount;

        /// <summary>
        /// 资源
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("Resource")]
        public string Resource;

        public virtual void Valid()
        {
            if(string.IsNullOrEmpty( Name))
                throw new NotSupportedException("FallItemTemplate.Name is not null");
            if (string.IsNullOrEmpty(Resource))
                throw new NotSupportedException("FallItemTemplate.Resource is not null");
            // Amount is unsigned, so <= 0 only catches 0.
            if(Amount<=0)
                throw new NotSupportedException("FallItemTemplate.Amount > 0");
            if(Type==FallItemType.Null)
                throw new NotSupportedException("FallItemType.Null");
        }
    }
}
