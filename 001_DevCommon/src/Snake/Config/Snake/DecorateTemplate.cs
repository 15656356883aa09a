/*
 * One decoration entry of a snake skin, made of a resource name and a BelongIndex. Valid rejects a
 * null or empty Resource.
 */
using DevCommon.Snake.Config.GameEntry;
using ProtocolBufferSerializer;
using System;
using System.Xml.Serialization;
using DevCommon.Snake.Config.Snake;
using Common.Config;

namespace DevCommon.Snake.Config.Snake
{
    public class DecorateTemplate : IConfigCheck
    {
        /// <summary>
        /// 资源
        /// </summary>
        [XmlAttribute("Resource")]
        public string Resource;

        /// <summary>
        /// 0整体死叉叉,1分开
        /// </summary>
        [XmlAttribute("BelongIndex")]
        public uint BelongIndex;

        public void Valid()
        {
            // BelongIndex is not checked, so any value passes.
            if (string.IsNullOrEmpty(Resource))
                throw new NotSupportedException("SnakeSkinTemplate.DecorateTemplate.Resource must not be Null Or Empty!");
        }
    }
}
