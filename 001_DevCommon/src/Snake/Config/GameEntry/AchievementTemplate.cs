/*
 * Describes one achievement entry read from XML: an id, a display order, an AchieveType, a
 * Condition value, a reward, a category, display text and two resources. Valid checks the fields
 * in the order they are declared and throws ArgumentNullException at the first one that fails, so
 * a bad row reports only its first problem.
 */
using Common.Config;
using System;
using System.Xml.Serialization;

namespace DevCommon.Snake.Config.GameEntry
{
    /// <summary>
    /// 成就配置表
    /// </summary>
    public class AchievementTemplate : IConfigCheck
    {
        /// <summary>
        /// Members take the numbers 0 upward in declaration order, so inserting a member in the
        /// middle shifts the value of every later one.
        /// </summary>
        public enum AchieveType
        {
            /// <summary>
            /// Null is 0, the default of an unset field, and Valid rejects it, so every row must
            /// name a real type.
            /// </summary>
            Null,
            MaxLength,                  //长度 
            TotalKillNum,             //总共击杀数量
           MaxContinuousKillNum,   //最大连续击杀数量
            MaxKillNum,               //一局击杀数量
            TotalBattleNum,          //游戏次数
            TotalDeadNum,              //死亡次数
            TotalLength,                   //总共长度
            TotalEnergy,                   //总共吃的点
            TotalVipNum,                  //总共吃到VIP的次数
            MaxVipTime,                 //最长VIP持续时间
            TotalVipTime,                //总共VIP持续时间
            TotalKillVipNum,            //击杀VIP的次数
            TotalUseMagnetNum,      //总共使用磁铁
            TotalUseGhostNum,        //总共使用幽灵
            TotalUseReverseDirectorNum,  //总共使用逆向
            TotalUseEnergyDrainNum,       //总共使用吸能
            TotalUseMissileNum,          //总共使用导弹
            TotalEatAntidoteNum,      //总吃的解毒剂次数
            TotalKillSurvivalNum,      //总安全圈杀人次数
            TotalCureInjectNum,         //总治疗病毒次数
            MaxSurvivalTime,              //最大存活次数  
            TotalSurvivalTime,             //总共存活次数
            TotalLeftTime,                    //一局存活时间
            TotalBattleFirstNum,             //排行榜历史排名第一

        }
        /// <summary>
        /// 成就的Id
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Id")]
        public uint Id;

        /// <summary>
        /// 成就的显示顺序
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Index")]
        public int Index;

        /// <summary>
        /// 成就的类型
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Type")]
        public AchieveType Type;

        /// <summary>
        /// 成就的名称
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Name")]
        public string Name;

        /// <summary>
        /// 成就的解释
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Desc")]
        public string Desc;

        /// <summary>
        /// 成就的条件
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Condition")]
        public uint Condition;

        /// <summary>
        /// 成就的奖励
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Reward")]
        public uint Reward;

        /// <summary>
        /// 成就种类
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Category")]
        public int Category;   

        [System.Xml.Serialization.XmlAttribute("Resource")]
        public string[] Resource;

        /// <summary>
        /// 校验配置表是否OK
        /// </summary>
        public void Valid()
        {
            // Id 0 is rejected, so ids start at 1.
            if (this.Id == 0)
                throw new System.ArgumentNullException("AchievementTemplate.Id == 0");

            // Index 0 is allowed; only negative display positions fail.
            if (this.Index < 0)
                throw new System.ArgumentNullException("AchievementTemplate.Index < 0");

            if (this.Type == AchieveType.Null)
                 throw new System.ArgumentNullException("AchievementTemplate.Type == AchieveType.Null");

          if(string.IsNullOrEmpty(this.Name))
                throw new System.ArgumentNullException("AchievementTemplate.Name IsNullOrEmpty");

            if (string.IsNullOrEmpty(this.Desc))
                throw new System.ArgumentNullException("AchievementTemplate.Desc IsNullOrEmpty");

            // Condition and Reward are unsigned, so 0 is the only value these checks can reject.
            if (this.Condition==0)
                throw new System.ArgumentNullException("AchievementTemplate.Condition == 0");

            if (this.Reward == 0)
                throw new System.ArgumentNullException("AchievementTemplate.Reward == 0");

            // Category must be 1 or higher; 0, the unset default, fails.
            if (this.Category <= 0)
                throw new System.ArgumentNullException("AchievementTemplate.Category <= 0");

            // Exactly two entries are required, so null, one entry or three entries all fail.
            if (this.Resource == null || this.Resource.Length != 2)
                throw new System.ArgumentNullException("Resource == null || Resource.Length == 2");
        }
    }
}
