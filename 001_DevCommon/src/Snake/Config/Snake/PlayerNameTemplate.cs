/*
 * The list of player names read from XML. Valid requires at least one entry and runs each
 * PlayName's check, which rejects a null or empty name. GetRandom returns the name at a random
 * index without removing it, so the same name can come back again.
 */
using Common.Config;
using DevCommon.Common.Lib;
using System.Xml.Serialization;

namespace DevCommon.Snake.Config.Snake
{
    /// <summary>
    /// 玩家的命名库
    /// </summary>
    public class PlayerNameTemplate:IConfigCheck
    {
        [System.Xml.Serialization.XmlArray("PlayNames")]
        public PlayName[] PlayNames;

        /// <summary>
        /// 校验是否合法
        /// </summary>
        public void Valid()
        {
            // Because an empty list is rejected here, GetRandom can index the array without
            // checking the count.
            if (this.PlayNames == null || this.PlayNames.Length == 0)
                throw new System.NotSupportedException("PlayerNameTemplat.PlayNames must not be Null, and its length more than 1!");
            foreach (PlayName pn in this.PlayNames)
                pn.Valid();
        }

        /// <summary>
        /// 获得一个随机名字
        /// </summary>
        /// <returns></returns>
        public string GetRandom()
        {
            int rd = FMathf.Range(0, this.PlayNames.Length);
            return this.PlayNames[rd].Name;
        }

        /// <summary>
        /// 每个玩家的名字
        /// </summary>
        public class PlayName : IConfigCheck
        {
            [System.Xml.Serialization.XmlAttribute("Name")]
            public string Name;

            public void Valid()
            {
                if (string.IsNullOrEmpty(this.Name))
                    throw new System.NotSupportedException("PlayerNameTemplate.PlayName.Name must not be Null Or Empty!");
            }
        }
    }
}
