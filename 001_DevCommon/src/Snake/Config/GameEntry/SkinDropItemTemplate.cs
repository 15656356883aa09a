/*
 * A drop item that grants a skin by SkinId. Valid runs the base checks, then requires a non-empty
 * SkinId and a Type of Skin.
 */
using System;
using System.Xml.Serialization;

namespace DevCommon.Snake.Config.GameEntry
{
    public class SkinDropItemTemplate:DropItemTemplate
    {
        [System.Xml.Serialization.XmlAttribute("SkinId")]
        public string SkinId;

        public override void Valid()
        {
            base.Valid();
            if(string.IsNullOrEmpty(SkinId))
                throw new NotSupportedException("ShopItemTemplate.SkinId is not null");

            if (Type != FallItemType.Skin)
                throw new NotSupportedException("SkinDropItemTemplate.Type != FallItemType.Skin");
        }
    }
}
