/*
 * A drop item that bundles other entries in DropItemList. Valid runs the base checks, then
 * requires a non-empty list of even length and a Type of Pack.
 */
using System;
using System.Xml.Serialization;

namespace DevCommon.Snake.Config.GameEntry
{
    public class PackDropItemTemplate:DropItemTemplate
    {
        [System.Xml.Serialization.XmlAttribute("DropItemList")]
        public uint[] DropItemList;

        public override void Valid()
        {
            base.Valid();
            if (DropItemList == null || DropItemList.Length == 0)
                throw new NotSupportedException("PackDropItemTemplate.DropItemList== Null");

            // Only even lengths pass: a list of 4 passes and a list of 3 fails.
            if(DropItemList.Length%2!=0)
                throw new NotSupportedException("PackDropItemTemplate.DropItemList.Length % 2 != 0");

            if(this.Type!=FallItemType.Pack)
                throw new NotSupportedException("PackDropItemTemplate.Type != FallItemType.Pack");
        }
    }
}
