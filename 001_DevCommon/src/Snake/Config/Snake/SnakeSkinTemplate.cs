/*
 * Describes one snake skin read from XML: an id and a name, the head, body and tail resources, the
 * food resources left on death, three effect resources and optional decorations. Valid throws
 * NotSupportedException at the first missing required value, then validates each decoration.
 */
using Common.Config;
using System.Xml.Serialization;

namespace DevCommon.Snake.Config.Snake
{
    public class SnakeSkinTemplate:IConfigCheck
    {
        /// <summary>
        /// Id is a string, and Valid requires it to be non-empty.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Id")]
        public string Id;  

        [System.Xml.Serialization.XmlAttribute("Name")]
        public string Name;//皮肤的名字

        /// <summary>
        /// 头部的资源
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("HeadResource")]
        public string HeadResource;

        /// <summary>
        /// 身体的资源
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("BodyResources")]
        public string BodyResources;

        /// <summary>
        /// 尾巴的资源
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("TailResource")]
        public string TailResource;

        /// <summary>
        /// 食物的资源，做死的时候
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("DeadEnergyResources")]
        public string[] DeadEnergyResources;

        /// <summary>
        /// 移动特效资源
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("SlipEffectResource")]
        public string SlipEffectResource;

        /// <summary>
        /// 死亡的特效资源
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("DeadEffectResource")]
        public string DeadEffectResource;

        /// <summary>
        /// 复活的特效资源
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("ReliveEffectResource")]
        public string ReliveEffectResource;

        /// <summary>
        ///附属装饰资源 
        /// </summary>
         [System.Xml.Serialization.XmlArray("FixedDecorateTemplates")]
        public DecorateTemplate[] FixedDecorateTemplates;

        /// <summary>
        /// Only Id, Name, the head, body and tail resources and DeadEnergyResources are required.
        /// The slip, dead and relive effect resources are never checked and may be empty.
        /// </summary>
        public void Valid()
        {
            if (string.IsNullOrEmpty(Id))
                throw new System.NotSupportedException("SnakeSkinTemplate.Name must not be Null Or Empty!");

            if (string.IsNullOrEmpty(Name))
                throw new System.NotSupportedException("SnakeSkinTemplate.Name must not be Null Or Empty!");

            if (string.IsNullOrEmpty(HeadResource))
                throw new System.NotSupportedException("SnakeSkinTemplate.HeadResource must not be Null Or Empty!");

            // BodyResources is a single string, so this test behaves like string.IsNullOrEmpty.
            if (BodyResources == null || BodyResources.Length == 0)
                throw new System.NotSupportedException("SnakeSkinTemplate.BodyResources must not be Null, and its length more than 1!");

            if (string.IsNullOrEmpty(TailResource))
                throw new System.NotSupportedException("SnakeSkinTemplate.TailResource must not be Null Or Empty!");

            if (BodyResources == null || BodyResources.Length == 0)
                throw new System.NotSupportedException("SnakeSkinTemplate.BodyResources must not be Null, and its length more than 1!");

            // At least one death-food resource is required; a single entry is enough.
            if (DeadEnergyResources == null || DeadEnergyResources.Length == 0)
                throw new System.NotSupportedException("SnakeSkinTemplate.DeadEnergyResources must not be Null, and its length more than 1!");

            // Decorations are optional: a null array skips this loop, but every element that is
            // present must pass DecorateTemplate.Valid.
            if (FixedDecorateTemplates != null)
            {
                foreach (DecorateTemplate decorate in FixedDecorateTemplates)
                    decorate.Valid();
            }
        }
    }
}
