/*
 * Describes one shop entry read from XML and checks it at load time: Valid throws
 * NotSupportedException on the first missing or invalid field, then validates the nested currency
 * and active-item templates.
 */
using System;
using System.Xml.Serialization;
using Common.Config;

namespace DevCommon.Snake.Config.GameEntry
{
    public class ShopItemTemplate : IConfigCheck
    {
        public enum ShopType : int
        {
            /// <summary>
            /// Null is the default value and Valid rejects it, so the Type attribute must be set.
            /// </summary>
            Null,
            Skin,
            Currency
        }
        [XmlAttribute("Id")] public uint Id;
        [XmlAttribute("Name")] public string Name;
        [XmlAttribute("Type")] public ShopType Type;
        [XmlElement("CurrencyTypeTemplate")] public CurrencyTypeTemplate CurrencyTypeTemplate;
        /// <summary>
        /// Optional, but when present it must be non-zero.
        /// </summary>
        [XmlAttribute("FragmentId")] public uint? FragmentId;
        [XmlAttribute("Resource")] public string Resource;
        [XmlElement("ActiveItemTemplate")] public ActiveItemTemplate ActiveItemTemplate;


        /// <summary>
        /// Checks run in a fixed order, so the first failing field decides the message.
        /// CurrencyTypeTemplate and ActiveItemTemplate must be present before their own Valid is
        /// called. The method is virtual, so subclasses can extend the checks.
        /// </summary>
        public virtual void Valid()
        {
            if (string.IsNullOrEmpty(Name)) throw new NotSupportedException("ShopItemTemplate.Name is not null");
            if (CurrencyTypeTemplate == null)
                throw new NotSupportedException("ShopItemTemplate.CurrencyTypeTemplate must has value");
            CurrencyTypeTemplate.Valid();
            if (FragmentId.HasValue && FragmentId.Value == 0)
                throw new NotSupportedException("ShopItemTemplate.FragmentId.Value ==0");
            if (Type == ShopType.Null) throw new NotSupportedException("ShopItemTemplate.Type == ShopType.Null");
            if (string.IsNullOrEmpty(Resource)) throw new NotSupportedException("ShopItemTemplate.Resource is not null");
            if (ActiveItemTemplate == null) throw new NotSupportedException("ShopItemTemplate.ActiveItemTemplate == null");
            ActiveItemTemplate.Valid();
        }
    }
}
