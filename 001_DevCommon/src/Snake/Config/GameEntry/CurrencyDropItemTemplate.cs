/*
 * Adds a currency kind to a drop item; Valid first runs the shared drop item checks, then requires
 * a real CurrencyType and a Type of Currency, so a currency row tagged Skin or Pack fails.
 */
using System;
using System.Xml.Serialization;

namespace DevCommon.Snake.Config.GameEntry
{
    public class CurrencyDropItemTemplate:DropItemTemplate
    {
        [System.Xml.Serialization.XmlAttribute("CurrencyType")]
        public CurrencyType CurrencyType;

        public override void Valid()
        {
            base.Valid();
            if(this.CurrencyType== CurrencyType.Null)
                throw new NotSupportedException("CurrencyDropItemTemplate.CurrencyType== CurrencyType.Null");

            if(this.Type!=FallItemType.Currency)
                throw new NotSupportedException("CurrencyDropItemTemplate.Type != FallItemType.Currency");
        }
    }
}
