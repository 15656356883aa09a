/*
 * Returns a points ranking as a list of PointsRankUser entries plus a MyRank entry for a
 * UserPointsRankRequestMessage, each nested type being an embedded protobuf message.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class UserPointsRankResultMessage : MessageBase<UserPointsRankRequestMessage>
    {
        [ProtoContract]
        public class PointsRankUser
        {
            [ProtoMember(1)] public uint UserId { get; set; }
            [ProtoMember(2)] public string PlayerName { get; set; }
            [ProtoMember(3)] public uint Level { get; set; }
            [ProtoMember(4)] public uint Sex { get; set; }
            /// <summary>
            /// Points is a signed int, so it can be negative, which protobuf-net encodes as a
            /// ten-byte varint.
            /// </summary>
            [ProtoMember(5)] public int Points { get; set; }
        }

        [ProtoContract]
        public class MyRank
        {
            [ProtoMember(1)] public uint Rank { get; set; }
            [ProtoMember(2)] public int Points { get; set; }
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public List<PointsRankUser> PointsRankUsers { get; set; }

        /// <summary>
        /// Rank stays null on the receiver when tag 3 is absent.
        /// </summary>
        [ProtoMember(3)]
        public MyRank Rank { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }
}
