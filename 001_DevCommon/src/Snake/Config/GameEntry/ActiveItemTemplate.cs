/*
 * Holds one activity reward, a drop item id and a count, and Valid throws NotSupportedException
 * when either of them is 0.
 */
using System;
using Common.Config;
using System.Xml.Serialization;

namespace DevCommon.Snake.Config.GameEntry
{
    /// <summary>
    /// 活动的物品
    /// </summary>
    public class ActiveItemTemplate:IConfigCheck
    {
        /// <summary>
        /// 活动掉落的物品Id，对应dropitem.xml
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("DropItemId")]
        public uint DropItemId;

        /// <summary>
        /// 数量
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("Amount")]
        public uint Amount;

        /// <summary>
        /// 校验
        /// </summary>
        public void Valid()
        {
            // DropItemId is checked before Amount, so a row with both set to 0 reports the id.
            if (DropItemId == 0)
                throw new NotSupportedException("ActiveItemTemplate.DropItemId == 0");
              if(Amount==0)
                throw new NotSupportedException("ActiveItemTemplate.Amount == 0");
        }
    }
}
