/*
 * Returns a player's achievement list and lifetime battle statistics for a
 * GetAllAchievementRequestMessage; each value is a protobuf-net tagged member numbered 1 to 27,
 * while the inherited Request property, having no tag, stays off the wire.
 */
using ProtoBuf;
using ProtoBuf.Meta;

namespace DevCommon.Message.User
{
    /// <summary>
    /// AchievementDatas at tag 3 is a repeated field, so a null and an empty array both write
    /// nothing and the receiver cannot tell them apart; the uint counters at tags 4 to 27 likewise
    /// omit zero values, which read back as 0.
    /// </summary>
    [ProtoContract]
    public class GetAllAchievementResultMessage : MessageBase<GetAllAchievementRequestMessage>
    {
        /// <summary>
        /// Stores the id given through MessageBase into the tag-1 property, so a caller holding
        /// only the base type can stamp the reply.
        /// </summary>
        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        /// <summary>
        /// Returns that same property; without this override the base would return 0.
        /// </summary>
        public override uint GetMessageId()
        {
            return MessageId;
        }

        /// <summary>
        /// Ok, the only member, is 0 and is also what R reads back as when tag 2 is absent.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
        }

        /// <summary>
        /// Pairs an achievement id with the IsTaken flag; each array element is written as its own
        /// embedded protobuf message.
        /// </summary>
        [ProtoContract]
        public class AchievementData
        {
            /// <summary>
            /// An AchieveId of 0 is the default and is omitted on the wire.
            /// </summary>
            [ProtoMember(1)]
            public uint AchieveId { get; set; }

            /// <summary>
            /// false is the default and is not written, so an element with IsTaken false still
            /// reads back as false.
            /// </summary>
            [ProtoMember(2)]
            public bool IsTaken { get; set; }
        }

        /// <summary>
        /// Filled through SetMessageId when the caller works with the base type.
        /// </summary>
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        /// <summary>
        /// Sent as an integer, so a value outside the declared members still round-trips as that
        /// number.
        /// </summary>
        [ProtoMember(2)]
        public Result R { get; set; }

        /// <summary>
        /// 成就信息
        /// </summary>
        [ProtoMember(3)]
        public AchievementData[] AchievementDatas { get; set; }

        /// <summary>
        /// 最大长度
        /// </summary>
        [ProtoMember(4)]
        public uint MaxLength { get; set; }

        /// <summary>
        /// 击杀总数
        /// </summary>
        [ProtoMember(5)]
        public uint TotalKillNum { get; set; }

        /// <summary>
        /// 最大连续击杀次数
        /// </summary>
        [ProtoMember(6)]
        public uint MaxContinuousKillNum { get; set; }

        /// <summary>
        /// 单场最大击杀次数
        /// </summary>
        [ProtoMember(7)]
        public uint MaxKillNum { get; set; }

        /// <summary>
        /// 游戏总场次
        /// </summary>
        [ProtoMember(8)]
        public uint TotalBattleNum { get; set; }

        /// <summary>
        /// 总死亡次数
        /// </summary>
        [ProtoMember(9)]
        public uint TotalDeadNum { get; set; }

        /// <summary>
        /// 长度总吞噬
        /// </summary>
        [ProtoMember(10)]
        public uint TotalLength { get; set; }

        /// <summary>
        /// 能量总吞噬
        /// </summary>
        [ProtoMember(11)]
        public uint TotalEnergy { get; set; }

        /// <summary>
        /// vip出现
        /// </summary>
        [ProtoMember(12)]
        public uint TotalVipNum { get; set; }

        /// <summary>
        /// vip最大存活时间
        /// </summary>
        [ProtoMember(13)]
        public uint MaxVipTime { get; set; }

        /// <summary>
        /// vip总存活时间
        /// </summary>
        [ProtoMember(14)]
        public uint TotalVipTime { get; set; }

        /// <summary>
        /// 总击杀vip数量
        /// </summary>
        [ProtoMember(15)]
        public uint TotalKillVipNum { get; set; }

        /// <summary>
        /// 总使用磁铁次数
        /// </summary>
        [ProtoMember(16)]
        public uint TotalUseMagnetNum { get; set; }

        /// <summary>
        /// 总使用隐身次数
        /// </summary>
        [ProtoMember(17)]
        public uint TotalUseGhostNum { get; set; }

        /// <summary>
        /// 总使用逆转方向道具
        /// </summary>
        [ProtoMember(18)]
        public uint TotalUseReverseDirectorNum { get; set; }

        /// <summary>
        /// 总使用能量暴走
        /// </summary>
        [ProtoMember(19)]
        public uint TotalUseEnergyDrainNum { get; set; }

        /// <summary>
        /// 总使用导弹次数
        /// </summary>
        [ProtoMember(20)]
        public uint TotalUseMissileNum { get; set; }

        /// <summary>
        /// 总吃解药数量
        /// </summary>
        [ProtoMember(21)]
        public uint TotalEatAntidoteNum { get; set; }

        /// <summary>
        /// 总击杀生存玩家
        /// </summary>
        [ProtoMember(22)]
        public uint TotalKillSurvivalNum { get; set; }

        /// <summary>
        /// 总使用注射器
        /// </summary>
        [ProtoMember(23)]
        public uint TotalCureInjectNum { get; set; }

        /// <summary>
        /// 最大生存时长
        /// </summary>
        [ProtoMember(24)]
        public uint MaxSurvivalTime { get; set; }

        /// <summary>
        /// 总生存时长
        /// </summary>
        [ProtoMember(25)]
        public uint TotalSurvivalTime { get; set; }

        /// <summary>
        /// 总剩余时长
        /// </summary>
        [ProtoMember(26)]
        public uint TotalLeftTime { get; set; }


        /// <summary>
        /// 胜场数
        /// </summary>
        [ProtoMember(27)]
        public uint TotalBattleFirstNum { get; set; }
    }

}
