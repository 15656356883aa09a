/*
 * Returns a user's base profile and battle totals for a UserBaseInfoRequestMessage as protobuf
 * tags 1 to 14; the inherited Request is not among them.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    /// <summary>
    /// OwnedSkinIds at tag 13 is a repeated string field, so a null and an empty array both produce
    /// no bytes and the receiver cannot tell them apart.
    /// </summary>
    [ProtoContract]
    public class UserBaseInfoResultMessage : MessageBase<UserBaseInfoRequestMessage>
    {
        /// <summary>
        /// This enum has no ProtoContract attribute, but protobuf-net still writes it by its
        /// integer value: Ok is 0 and NoThisUser is 1.
        /// </summary>
        public enum Result
        {
            Ok,
            NoThisUser,

        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        /// <summary>
        /// R is a public field rather than a property; protobuf-net serializes tagged fields and
        /// properties alike.
        /// </summary>
        [ProtoMember(2)]
        public Result R;

        /// <summary>
        /// 关注数
        /// </summary>
        [ProtoMember(3)]
        public uint FollowCount { get; set; }

        /// <summary>
        /// 粉丝数
        /// </summary>
        [ProtoMember(4)]
        public uint FanCount { get; set; }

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
        /// 单场最大击杀数
        /// </summary>
        [ProtoMember(7)]
        public uint MaxKillNum { get; set; }

        /// <summary>
        /// 最大长度
        /// </summary>
        [ProtoMember(8)]
        public uint MaxLength { get; set; }

        /// <summary>
        /// 总长度
        /// </summary>
        [ProtoMember(9)]
        public uint TotalLength { get; set; }

        /// <summary>
        /// 总死亡次数
        /// </summary>
        [ProtoMember(10)]
        public uint TotalDeadNum { get; set; }

        /// <summary>
        /// 总游戏场次
        /// </summary>
        [ProtoMember(11)]
        public uint TotalBattleNum { get; set; }

        /// <summary>
        /// 胜场
        /// </summary>
        [ProtoMember(12)]
        public uint TotalBattleFirstNum { get; set; }


        /// <summary>
        /// 自身所拥有的皮肤
        /// </summary>
        [ProtoMember(13)]
        public string[] OwnedSkinIds { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        [ProtoMember(14)]
        public string Name { get; set; }
    }
}
