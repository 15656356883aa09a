/*
 * Protobuf-net survival battle result: one SnakeData per player with name, remaining time, total
 * kills, optional user id and rank.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class SurvivalBattleEndMessage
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
            public uint LeftTime { get; set; }

            [ProtoMember(3)]
            public uint TotalKillNum { get; set; }


            /// <summary>
            /// Tags jump from 3 to 7, and a null UserId is simply omitted from the wire.
            /// </summary>
            [ProtoMember(7)]
            public uint? UserId { get; set; }

            [ProtoMember(8)]
            public byte Rank { get; set; }
        }
    }
}
