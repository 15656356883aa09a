/*
 * Holds the game's global tuning values, read from one XML root, plus every secondary template
 * table, behind a process-wide singleton. Initailize parses the root XML into the instance, then
 * fills each table from its own XML string or, for the five world templates, from protocol-buffer
 * bytes. Last, it calls InitializeDataConfig, which validates the root values and derives
 * per-level experience spans and the achievement-by-category index. Instance throws until
 * Initailize has run, so every reader, including the static GetLevelExp, needs that call to come
 * first. The joint-length limits are computed lazily from the radius settings and cached on first
 * read.
 */
using Common;
using Common.Config;
using DevCommon.Snake.Config.GameEntry;
using DevCommon.Snake.Config.Snake;
using ProtocolBufferSerializer;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace DevCommon.Snake.Config
{
    public class DataConfig : IConfigCheck
    {
        /// <summary>
        /// Single shared instance, replaced wholesale on each Initailize call and read through
        /// Instance by every accessor and the static helper.
        /// </summary>
        private static DataConfig s_insance = null;

        /// <summary>
        /// Skins are keyed by their string Id and game modes by their Mode enum value.
        /// </summary>
        private ParseContainer<string, SnakeSkinTemplate> m_snakeSkinTemplate = null;
        private ParseContainer<GameModeTemplate.GameMode, GameModeTemplate> m_gameModeTemplate = null;

        /// <summary>
        /// One binary world template per mode family, each deserialized separately.
        /// </summary>
        private WorldTemplate m_infectWorldTemplate = null;
        private WorldTemplate m_itemWorldTemplate = null;
        private WorldTemplate m_survivalWorldTemplate = null;
        private WorldTemplate m_traditionWorldTemplate = null;
        private WorldTemplate m_vipWorldTemplate = null;
        private ParseContainer<PlayerNameTemplate> m_playerNameTemplate = null;

        private ParseContainer<uint, ItemTemplate> m_itemTemplate = null;
        private ParseContainer<uint, DropItemTemplate> m_dropItemTemplate = null;
        private ParseContainer<uint, ShopItemTemplate> m_shopItemTemplate = null;
        private ParseContainer<DateTime, SignTemplate> m_signTemplate = null;
        private ParseContainer<uint, AchievementTemplate> m_achievementTemplate = null;
        /// <summary>
        /// Not read from XML; InitializeDataConfig builds it by grouping the achievement table by
        /// Category.
        /// </summary>
        private ParseContainer<int, AchievementTemplate[]> m_achievementTemplateByCategory = null;
        private ParseContainer<uint, ActiveTemplate> m_activeTemplate = null;
        private ParseContainer<uint, PayTemplate> m_payTemplate = null;

        /// <summary>
        /// Values count up from zero in declaration order, so Gold is 0 and Match is 4. ModeTypes
        /// holds a list of them, and Valid requires at least one.
        /// </summary>
        public enum ModeType
        { 
            /// <summary>
            /// Gold
            /// </summary>
            Gold = 0,
            /// <summary>
            /// Diamond
            /// </summary>
            Diamond,
            /// <summary>
            /// Watch...
            /// </summary>
            Watch,

            /// <summary>
            /// Freedom
            /// </summary>
            Freedom,

            /// <summary>
            /// Match
            /// </summary>
            Match,
        }

        /// <summary>
        /// Expert is 0 and Max is 3, the last value. AiDifficultys holds a list of these and must
        /// be non-empty.
        /// </summary>
        public enum Difficulty
        {
            /// <summary>
            /// Very Strong
            /// </summary>
            Expert = 0,

            /// <summary>
            /// strong
            /// </summary>
            Hard,

            /// <summary>
            /// normal
            /// </summary>
            Simple,

            /// <summary>
            /// max
            /// </summary>
            Max,
        }

        /// <summary>
        /// Reading this while the singleton is still null throws instead of returning null, so use
        /// before setup fails at once.
        /// </summary>
        public static DataConfig Instance
        { 
            get {
                if (s_insance == null)
                    throw new ArgumentNullException("called DataConfig.Initailize");
                return s_insance;
            } 
        }
        /// <summary>
        /// Must run before anything reads Instance. The world arguments are protocol-buffer byte
        /// arrays and the rest are XML strings. Only playerNameTemplateXml is checked for null
        /// before use.
        /// </summary>
        public static void Initailize(string dataConfigXml,
            string snakeSkinTemplateXml, string gameModeTemplatesXml,
            byte[] infectWorldTemplateBytes, byte[] itemWorldTemplateBytes, byte[] survivalWorldTemplateBytes, byte[] traditionWorldTemplateBytes, byte[] vipWorldTemplateBytes, string playerNameTemplateXml, 
            string itemTemplateXml, string dropItemTemplateXml, string shopItemTemplateXml, string signTemplateXml, string achievementTemaplateXml, string payTemplateXml, string activeTemplateXml)
        {
            // The root XML becomes a fresh instance carrying all the attribute fields below. The
            // template tables are attached afterwards because each comes from its own source.
            s_insance = global::Xml.Parse.ParseXmlUtility.Intance.ParseXml<DataConfig>(dataConfigXml);

            // Each table is built from its XML with a key selector over its element type; for
            // example, skins are keyed by Id.
            s_insance.m_snakeSkinTemplate = new ParseContainer<string, SnakeSkinTemplate>(snakeSkinTemplateXml, s => s.Id);
            s_insance.m_gameModeTemplate = new ParseContainer<GameModeTemplate.GameMode, GameModeTemplate>(gameModeTemplatesXml, s => s.Mode);
            // The world templates are binary protocol-buffer messages, not XML, so they go through
            // the serializer instead of ParseContainer.
            s_insance.m_infectWorldTemplate = ProtocolBufferSerializer.ProtocolMessageSeriablizer.Deserialize<WorldTemplate>(infectWorldTemplateBytes);
            s_insance.m_itemWorldTemplate = ProtocolBufferSerializer.ProtocolMessageSeriablizer.Deserialize<WorldTemplate>(itemWorldTemplateBytes);
            s_insance.m_survivalWorldTemplate = ProtocolBufferSerializer.ProtocolMessageSeriablizer.Deserialize<WorldTemplate>(survivalWorldTemplateBytes);
            s_insance.m_traditionWorldTemplate = ProtocolBufferSerializer.ProtocolMessageSeriablizer.Deserialize<WorldTemplate>(traditionWorldTemplateBytes);
            s_insance.m_vipWorldTemplate = ProtocolBufferSerializer.ProtocolMessageSeriablizer.Deserialize<WorldTemplate>(vipWorldTemplateBytes);
            // Player names are optional; with null input this table stays null and
            // PlayerNameTemplate returns null.
            if (playerNameTemplateXml != null)
                s_insance.m_playerNameTemplate = new ParseContainer<PlayerNameTemplate>(playerNameTemplateXml);

            s_insance.m_itemTemplate = new ParseContainer<uint, ItemTemplate>(itemTemplateXml, s => s.Id);
            s_insance.m_dropItemTemplate = new ParseContainer<uint, DropItemTemplate>(dropItemTemplateXml, s => s.Id);
            s_insance.m_shopItemTemplate = new ParseContainer<uint, ShopItemTemplate>(shopItemTemplateXml, s => s.Id);
            // Sign entries are keyed by their DateTime string converted with Convert.ToDateTime,
            // which parses by the current culture's date rules.
            s_insance.m_signTemplate = new ParseContainer<DateTime, SignTemplate>(signTemplateXml, s => Convert.ToDateTime(s.DateTime));
            s_insance.m_achievementTemplate = new ParseContainer<uint, AchievementTemplate>(achievementTemaplateXml, s => s.Id);
            // Activities and payments use ActiveId and PayId rather than an Id field as their
            // keys.
            s_insance.m_activeTemplate = new ParseContainer<uint, ActiveTemplate>(activeTemplateXml, s => s.ActiveId);
            s_insance.m_payTemplate = new ParseContainer<uint, PayTemplate>(payTemplateXml, s => s.PayId);

            // Runs only after every table is assigned, because it groups the achievement table
            // built just above.
            s_insance.InitializeDataConfig();
        }

        /// <summary>
        /// Validates the root values, then derives data that other members rely on: levels sorted
        /// with per-level spans, and the achievement index by category.
        /// </summary>
        private void InitializeDataConfig()
        {
            // Validation comes first, so a config that fails any check throws before the derived
            // values are computed.
            s_insance.Valid();

            // Sorting by Level sets the array order that MaxExp, GetLevelExp and the span loop
            // below all depend on.
            this.ExpTemplates = this.ExpTemplates.OrderBy(s => s.Level).ToArray();
            uint tempExp = 0;
            foreach (var item in this.ExpTemplates)
            {
                // Exp is a cumulative threshold, and MaxExp becomes the gap from the previous
                // threshold. With Exp 100, 250, 450 and 450, the spans are 100, 150, 200 and 0.
                item.MaxExp = item.Exp - tempExp;
                tempExp = item.Exp;
            }

            // Groups achievements by Category so that callers can fetch all the achievements of
            // one category as an array. The keys are only the Category values actually present.
            var query = from p in m_achievementTemplate.TElements
                        group p by p.Category into g
                        select new { Key = g.Key, g = g };
            this.m_achievementTemplateByCategory = new ParseContainer<int, AchievementTemplate[]>(
                query.ToDictionary(s => s.Key, s => s.g.ToArray())
            );
        }

        /// <summary>
        /// These accessors hand out the containers built in Initailize; each read returns the same
        /// container object.
        /// </summary>
        public ParseContainer<string, SnakeSkinTemplate> SnakeSkinTemplates {
            get { return m_snakeSkinTemplate; } 
        }

        public ParseContainer<GameModeTemplate.GameMode, GameModeTemplate> GameModeTemplate {
            get { return m_gameModeTemplate; } 
        }

        public WorldTemplate InfectWorldTemplate {
            get { return m_infectWorldTemplate; } 
        }
        public WorldTemplate ItemWorldTemplate {
            get { return m_itemWorldTemplate; }
        }
        public WorldTemplate SurvivalWorldTemplate {
            get { return m_survivalWorldTemplate; }
        }
        public WorldTemplate TraditionWorldTemplate {
            get { return m_traditionWorldTemplate; }
        }
        public WorldTemplate VipWorldTemplate {
            get { return m_vipWorldTemplate; }
        }

        public ParseContainer<PlayerNameTemplate> PlayerNameTemplate
        {
            get { return m_playerNameTemplate; }
        }

        public ParseContainer<uint, ItemTemplate> ItemTemplate {
            get { return m_itemTemplate; } 
        }
        public ParseContainer<uint, DropItemTemplate> DropItemTemplate
        {
            get { return m_dropItemTemplate; }
        }
        public ParseContainer<uint, ShopItemTemplate> ShopItemTemplate
        {
            get { return m_shopItemTemplate; }
        }
        public ParseContainer<System.DateTime, SignTemplate> SignTemplate
        {
            get { return m_signTemplate; }
        }
        public ParseContainer<uint, AchievementTemplate> AchievementTemplate
        {
            get { return m_achievementTemplate; }
        }

        /// <summary>
        /// Built in InitializeDataConfig and keyed by achievement Category, with each value holding
        /// every achievement of that category.
        /// </summary>
        public ParseContainer<int, AchievementTemplate[]> AchievementTemplateByCategory
        {
            get { return m_achievementTemplateByCategory; }
        }

        public ParseContainer<uint, ActiveTemplate> ActiveTemplate
        {
            get { return m_activeTemplate; }
        }

        public ParseContainer<uint, PayTemplate> PayTemplate
        {
            get { return m_payTemplate; }
        }

        /// <summary>
        /// 蛇节数
        /// </summary>
        [XmlAttribute("JointNum")]
        public uint JointNum;

        /// <summary>
        /// 每节蛇的能量
        /// </summary>
        [XmlAttribute("PerJointEnergy")]
        public uint PerJointEnergy;

        /// <summary>
        /// 最小蛇的半径
        /// </summary>
        [XmlAttribute("MinRadius")]
        public float MinRadius;

        /// <summary>
        /// 最大蛇的半径
        /// </summary>
        [XmlAttribute("MaxRadius")]
        public float MaxRadius;

        /// <summary>
        /// 最小蛇的速度
        /// </summary>
        [XmlAttribute("MinSpeed")]
        public float MinSpeed;

        /// <summary>
        /// 最大蛇的速度
        /// </summary>
        [XmlAttribute("MaxSpeed")]
        public float MaxSpeed;

        /// <summary>
        /// 蛇的速度降速率 半径为1时
        /// </summary>
        [XmlAttribute("ReduceSpeed")]
        public float ReduceSpeed;

        /// <summary>
        /// 最小蛇的角速度
        /// </summary>
        [XmlAttribute("MinAngularSpeed")]
        public float MinAngularSpeed;

        /// <summary>
        /// 最大蛇的角速度
        /// </summary>
        [XmlAttribute("MaxAngularSpeed")]
        public float MaxAngularSpeed;

        /// <summary>
        /// 蛇的角速度降速率 半径为1时
        /// </summary>
        [XmlAttribute("ReduceAngularSpeed")]
        public float ReduceAngularSpeed;

        /// <summary>
        /// 蛇加速度倍率(大于1可加速: 服务器 | 客户端)
        /// </summary>
        [XmlAttribute("BaseSpeedup")]
        public float BaseSpeedup;

        /// <summary>
        /// 蛇转向加速度倍率(大于1可加速: 服务器)
        /// </summary>
        [XmlAttribute("CorrectSpeedup")]
        public float CorrectSpeedup;

        /// <summary>
        /// 蛇转向加速度倍率(大于1可加速: 客户端)
        /// </summary>
        [XmlAttribute("MakeUpSpeedup")]
        public float MakeUpSpeedup;

        /// <summary>
        /// 蛇角加速度倍率(大于1可加速: 服务器 | 客户端)
        /// </summary>
        [XmlAttribute("BaseAngularSpeedup")]
        public float BaseAngularSpeedup;

        /// <summary>
        /// 蛇转向角加速度倍率(大于1可加速: 服务器)
        /// </summary>
        [XmlAttribute("CorrectAngularSpeedup")]
        public float CorrectAngularSpeedup;

        /// <summary>
        /// 蛇转向角加速度倍率(大于1可加速: 客户端)
        /// </summary>
        [XmlAttribute("MakeUpAngularSpeedup")]
        public float MakeUpAngularSpeedup;

        /// <summary>
        ///  每隔N米,听召唤 1米 + Radio
        /// </summary>
        [XmlAttribute("ReduceEnergySpeedup")]
        public uint ReduceEnergySpeedup;

        /// <summary>
        /// 生长成半径的步长
        /// </summary>
        [XmlAttribute("GrowRadio")]
        public float GrowRadio;

        /// <summary>
        /// 默认皮肤编号
        /// </summary>
        [XmlAttribute("DefaultSkinName")]
        public string DefaultSkinName;

        /// <summary>
        /// 注入死后随机皮肤名称
        /// </summary>
        [XmlAttribute("DefaultSlipSkinName")]
        public string DefaultSlipSkinName;

        /// <summary>
        /// 死亡表现
        /// </summary>
        [XmlAttribute("DefaultDeadEffectName")]
        public string DefaultDeadEffectName;

        /// <summary>
        /// 头部注入物编号
        /// </summary>
        [XmlAttribute("DefaultInjectedRootSkinId")]
        public string DefaultInjectedRootSkinId;

        /// <summary>
        /// 复活无敌表现
        /// </summary>
        [XmlAttribute("DefaultReliveEffectName")]
        public string DefaultReliveEffectName;

        /// <summary>
        /// 注入物编号
        /// </summary>
        [XmlAttribute("DefaultInjectedSkinId")]
        public string DefaultInjectedSkinId;

        /// <summary>
        /// 蛇下次接受转弯指令的时间
        /// </summary>
        [XmlAttribute("RecvTime")]
        public uint RecvTime;
        /// <summary>
        /// 无敌态时间
        /// </summary>
        [XmlAttribute("InvincibleTime")]
        public uint InvincibleTime;
        /// <summary>
        /// 死亡时，能量转换时比例
        /// </summary>
        [XmlAttribute("DeadEnergyScale")]
        public float[] DeadEnergyScale;
        /// <summary>
        /// 死亡时自己每个单位的尸体占用的小圆点数
        /// </summary>
        [XmlAttribute("DeadPerPointEnergy")]
        public uint DeadPerPointEnergy;
        /// <summary>
        /// 死亡时自己每个单位的尸体保留
        /// </summary>
        [XmlAttribute("KeepDeadPointEnergy")]
        public float KeepDeadPointEnergy;
        /// <summary>
        /// 地图每个小圆点的资源
        /// </summary>
        [XmlAttribute("MapPointEnergyResource")]
        public string MapPointEnergyResource;
        /// <summary>
        /// 地图每个小圆点占用多少能源
        /// </summary>
        [XmlAttribute("PerMapPointEnergy")]
        public uint PerMapPointEnergy;
        /// <summary>
        /// Valid requires a non-zero value.
        /// </summary>
        [XmlAttribute("BattleTimeStart")]
        public uint BattleTimeStart;
        /// <summary>
        /// 蛇的更新频率
        /// </summary>
        [XmlAttribute("UpdateRate")]
        public uint UpdateRate;

        /// <summary>
        /// Level table, sorted by Level during initialization. Valid requires at least one entry
        /// and equal Exp on the last two entries, which gives the top level a span of zero.
        /// </summary>
        [XmlArray("ExpTemplates")]
        public ExpTemplate[] ExpTemplates;

        /// <summary>
        /// Highest cumulative threshold, taken from the last entry after sorting.
        /// </summary>
        public uint MaxExp
        {
            get { return this.ExpTemplates[this.ExpTemplates.Length - 1].Exp; }
        }

        /// <summary>
        /// Read as a list of ModeType values, and Valid rejects a null or empty list.
        /// </summary>
        [XmlAttribute("ModeTypes")]
        public ModeType[] ModeTypes;

        /// <summary>
        /// 沉迷时间
        /// </summary>
        [XmlAttribute("IndulgeTime")]
        public long IndulgeTime;
        /// <summary>
        /// 清空登录可玩时间
        /// </summary>
        [XmlAttribute("NoPlayTime")]
        public long NoPlayTime;
        /// <summary>
        /// 匹配失败
        /// </summary>
        [XmlAttribute("MatchEndTime")]
        public uint MatchEndTime;

        /// <summary>
        /// 蛇最大长度
        /// </summary>
        public uint MaxSnakeJointLength
        {
            // Adds the base JointNum to the growth joints and caches the sum: 4 growth joints and
            // a JointNum of 5 give 9. A zero cache value means it has not been computed yet.
            get
            {
                if (this.m_maxSnakeJointLength == 0)
                    this.m_maxSnakeJointLength = this.MaxSnakeGrowJointLength + this.JointNum;
                return this.m_maxSnakeJointLength;
            }
        }
        /// <summary>
        /// Cache for MaxSnakeJointLength, where 0 means not yet computed.
        /// </summary>
        uint m_maxSnakeJointLength = 0;
        /// <summary>
        /// 蛇成长最大节数
        /// </summary>
        public uint MaxSnakeGrowJointLength
        {
            // Counts the GrowRadio steps between MinRadius and MaxRadius, truncated to an integer:
            // MinRadius 1, MaxRadius 3 and GrowRadio 0.5 give 4. If the result is 0, as with equal
            // radii, it is computed again on every read.
            get
            { 
                if (this.m_maxSnakeGrowJointLength == 0)
                    m_maxSnakeGrowJointLength = (uint)((this.MaxRadius - this.MinRadius) / GrowRadio);
                return this.m_maxSnakeGrowJointLength;
            }
        }

        /// <summary>
        /// Cache for MaxSnakeGrowJointLength, where 0 means not yet computed.
        /// </summary>
        uint m_maxSnakeGrowJointLength = 0;

        /// <summary>
        /// 匹配半径
        /// </summary>
        [XmlAttribute("PointRange")]
        public float PointRange;

        /// <summary>
        /// 皮肤切换
        /// </summary>
        [XmlAttribute("DefaultRandomSkinNames")]
        public uint[] DefaultRandomSkinNames;

        /// <summary>
        /// ai难度配置
        /// </summary>
        [XmlAttribute("AiDifficultys")]
        public Difficulty[] AiDifficultys;

        /// <summary>
        /// 由经验获取等级
        /// </summary>
        internal static void GetLevelExp(uint exp, out uint level, out uint extraExp)
        {
            // Walks the sorted levels and stops at the first one whose cumulative Exp is above
            // exp. Level becomes that entry's Level, and extraExp becomes exp minus the previous
            // threshold. With thresholds 100, 250, 450 and 450 on levels 1 to 4, an exp of 300
            // gives level 3 and an extraExp of 50.
            level = 0;
            uint tempExp = 0;
            extraExp = 0;
            for (int i = 0; i < Instance.ExpTemplates.Length; i++)
            {
                var item = Instance.ExpTemplates[i];

                // The comparison is strict, so exp exactly at a threshold counts toward the next
                // entry: exp 250 gives level 3 with an extraExp of 0. An exp below the first
                // threshold gives the first Level, with extraExp equal to exp.
                if (exp < item.Exp)
                {
                    level = item.Level;
                    extraExp = exp - tempExp;
                    break;
                }
                tempExp = item.Exp;
            }

            // No threshold was above exp, so exp is at or past the top. It is capped at the last
            // entry's Level, and extraExp stays 0.
            if (level == 0)
                level = Instance.ExpTemplates[Instance.ExpTemplates.Length - 1].Level;
        }

        /// <summary>
        /// 正确性检测
        /// </summary>
        public void Valid()
        {
            // Checks run in order, and the first value out of range throws NotSupportedException,
            // so each call reports only one problem. JointNum must be at least 3.
            if (!(this.JointNum > 2))
                throw new NotSupportedException("DataConfig.JointNum must be more than 2!");
            if (this.PerJointEnergy == 0)
                throw new NotSupportedException("DataConfig.PerJointEnergy must be more than 0!");

            if (this.MinRadius <= 0)
                throw new NotSupportedException("DataConfig.MinRadius must be more than 0!");
            if (this.MaxRadius <= 0)
                throw new NotSupportedException("DataConfig.MaxRadius must be more than 0!");
            // Equal radii pass; only a MinRadius above MaxRadius fails.
            if (this.MinRadius > this.MaxRadius)
                throw new NotSupportedException("DataConfig.MaxRadius must be more than DataConfig.MinRadius!");

            if (this.MinSpeed <= 0)
                throw new NotSupportedException("DataConfig.MinSpeed must be more than 0!");
            if (this.MaxSpeed <= 0)
                throw new NotSupportedException("DataConfig.MaxSpeed must be more than 0!");
            if (this.ReduceSpeed <= 0)
                throw new NotSupportedException("DataConfig.ReduceSpeed must be more than 0!");
            if (this.MinSpeed > this.MaxSpeed)
                throw new NotSupportedException("DataConfig.MinSpeed must be more than DataConfig.MaxSpeed!");

            if (this.MinAngularSpeed <= 0)
                throw new NotSupportedException("DataConfig.MinAngularSpeed must be more than 0!");
            if (this.MaxAngularSpeed <= 0)
                throw new NotSupportedException("DataConfig.MaxAngularSpeed must be more than 0!");
            if (this.ReduceAngularSpeed <= 0)
                throw new NotSupportedException("DataConfig.ReduceAngularSpeed must be more than 0!");

            if (this.BaseSpeedup <= 0)
                throw new NotSupportedException("DataConfig.BaseSpeedup must be more than 0!");
            if (this.CorrectSpeedup <= 0)
                throw new NotSupportedException("DataConfig.CorrectSpeedup must be more than 0!");
            if (this.MakeUpSpeedup <= 0)
                throw new NotSupportedException("DataConfig.MakeUpSpeedup must be more than 0!");

            if (this.BaseAngularSpeedup <= 0)
                throw new NotSupportedException("DataConfig.BaseSpeedup must be more than 0!");
            if (this.CorrectAngularSpeedup <= 0)
                throw new NotSupportedException("DataConfig.CorrectSpeedup must be more than 0!");
            if (this.MakeUpAngularSpeedup <= 0)
                throw new NotSupportedException("DataConfig.MakeUpSpeedup must be more than 0!");

            if(this.ReduceEnergySpeedup == 0)
                throw new NotSupportedException("DataConfig.ReduceEnergySpeedup must be more than 0!");

            if (this.MinAngularSpeed > this.MaxAngularSpeed)
                throw new NotSupportedException("DataConfig.MinAngularSpeed must be more than DataConfig.MaxSpeed!");
            if (this.GrowRadio <= 0)
                throw new NotSupportedException("DataConfig.GrowRadio must be more than 0!");

            if (string.IsNullOrEmpty(this.DefaultSkinName))
                throw new NotSupportedException("DataConfig.DefaultSkinName must not be Null Or Empty!");
            if (string.IsNullOrEmpty(this.DefaultSlipSkinName))
                throw new NotSupportedException("DataConfig.DefaultSlipSkinName must not be Null Or Empty!");
            if (string.IsNullOrEmpty(this.DefaultDeadEffectName))
                throw new NotSupportedException("DataConfig.DefaultDeadEffectName must not be Null Or Empty!");
            if (string.IsNullOrEmpty(this.DefaultReliveEffectName))
                throw new NotSupportedException("DataConfig.DefaultReliveEffectName must not be Null Or Empty!");
            if (string.IsNullOrEmpty(this.DefaultInjectedSkinId))
                throw new NotSupportedException("DataConfig.DefaultInjectedSkinId must not be Null Or Empty!");
            if (string.IsNullOrEmpty(this.DefaultInjectedRootSkinId))
                throw new NotSupportedException("DataConfig.DefaultInjectedRootSkinId must not be Null Or Empty!");
            if (this.RecvTime == 0)
                throw new NotSupportedException("DataConfig.RecvTime must be more than 0!");
            if (this.InvincibleTime == 0)
                throw new NotSupportedException("DataConfig.InvincibleTime must be more than 0!");
            // DeadEnergyScale must hold exactly two values.
            if (this.DeadEnergyScale == null || this.DeadEnergyScale.Length != 2)
                throw new NotSupportedException("DataConfig.DeadEnergyScale must be not null and its length == 2!");
            if (this.DeadPerPointEnergy == 0)
                throw new NotSupportedException("DataConfig.DeadPerPointEnergy must be more than 0!");
            if (this.KeepDeadPointEnergy <= 0)
                throw new NotSupportedException("DataConfig.KeepDeadPointEnergy must be more than 0!");
            if (string.IsNullOrEmpty(this.MapPointEnergyResource))
                throw new NotSupportedException("DataConfig.MapPointEnergyResource must not be Null Or Empty!");
            if (this.PerMapPointEnergy == 0)
                throw new NotSupportedException("DataConfig.PerMapPointEnergymust be more than 0!");
            if (this.BattleTimeStart == 0)
                throw new NotSupportedException("DataConfig.BattleTimeStart be more than 0!");
            // The smallest accepted UpdateRate is 20.
            if (this.UpdateRate < 20)
                throw new NotSupportedException("DataConfig.UpdateRate >=20!");

            // The emptiness check runs before the next check, which reads the last two entries.
            if (this.ExpTemplates == null || this.ExpTemplates.Length == 0)
                throw new NotSupportedException("ExpTemplates==null || ExpTemplates.Length==0 !");
            if (this.ExpTemplates[this.ExpTemplates.Length - 1].Exp != this.ExpTemplates[this.ExpTemplates.Length - 2].Exp)
                throw new NotSupportedException("ExpTemplates[ExpTemplates.Length - 1].Exp != ExpTemplates[ExpTemplates.Length - 2].Exp !");

            // The remaining lists must be non-null and non-empty, and the time and range values
            // must be positive.
            if (this.ModeTypes == null || this.ModeTypes.Length == 0)
                throw new NotSupportedException("ModeTypes==null || ModeTypes.Length==0 !");

            if (this.IndulgeTime <= 0)
                throw new NotSupportedException("DataConfig.IndulgeTime <= 0!");
            if (this.NoPlayTime <= 0)
                throw new NotSupportedException("DataConfig.NoPlayTime <= 0!");
            if (this.MatchEndTime == 0)
                throw new NotSupportedException("DataConfig.MatchEndTime == 0!");

            if (this.PointRange <= 0)
                throw new NotSupportedException("DataConfig.PointRange <= 0!");

            if (this.DefaultRandomSkinNames == null || this.DefaultRandomSkinNames.Length == 0)
                throw new NotSupportedException("DefaultRandomSkinNames == null || DefaultRandomSkinNames.Length == 0");

            if (this.AiDifficultys == null || this.AiDifficultys.Length == 0)
                throw new NotSupportedException("AiDifficultys == null || AiDifficultys.Length == 0");
        }

    }

    /// <summary>
    /// One level row. Exp and Level come from XML attributes, while InitializeDataConfig overwrites
    /// MaxExp with the gap from the previous row's Exp.
    /// </summary>
    public class ExpTemplate
    { 
        /// <summary>
        /// Cumulative experience threshold that GetLevelExp compares against.
        /// </summary>
        [XmlAttribute("Exp")]
        public uint Exp;

        [XmlAttribute("Level")]
        public uint Level;

        public uint MaxExp;
    }
}
