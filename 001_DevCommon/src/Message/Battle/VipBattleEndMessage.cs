/*
 * Protobuf-net VIP battle result: one SnakeData per player with name, final energy, VipTime,
 * optional user id and rank.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class VipBattleEndMessage
    {
        [ProtoMember(1)]
        public SnakeData[] SnakeDatas
        {
            get;
            set;
        }

        [ProtoContract]
        public class SnakeData
        {
            [ProtoMember(1)]
            public string PlayerName { get; set; }

            [ProtoMember(2)]
            public uint FinallyEnergy { get; set; }

            [ProtoMember(3)]
            public uint VipTime { get; set; }

            /// <summary>
            /// Tags 4 to 6 are unused, and a null UserId is left off the wire.
            /// </summary>
            [ProtoMember(7)]
            public uint? UserId { get; set; }

            [ProtoMember(8)]
            public byte Rank { get; set; }
        }
    }
}
