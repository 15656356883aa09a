/*
 * Protobuf-net result of an infect battle: which side won, plus one SnakeData entry per player
 * carrying name, kill counts, final energy, user id and rank.
 */
using ProtoBuf;
using System.Reflection.Emit;
using ProtoBuf.Meta;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class InfectBattleEndMessage
    {
        [ProtoMember(1)]
        public WhoWin Win
        {
            get;
            set;
        }

        [ProtoMember(2)]
        public SnakeData[] SnakeDatas
        {
            get;
            set;
        }

        [ProtoContract]
        public enum WhoWin : int
        {
            Survival,
            Infected
        }

        [ProtoContract]
        public class SnakeData
        {
            [ProtoMember(1)]
            public string PlayerName { get; set; }

            /// <summary>
            /// Nullable members are left off the wire when null, so a receiver can tell an absent
            /// count from zero.
            /// </summary>
            [ProtoMember(2)]
            public uint? KillSurvivorsCount { get; set; }

            [ProtoMember(3)]
            public uint? KillInjectNum { get; set; }

            [ProtoMember(4)]
            public uint FinallyEnergy { get; set; }

            /// <summary>
            /// Tags 5 and 6 are unused here; member numbers must stay fixed for both ends to agree.
            /// </summary>
            [ProtoMember(7)]
            public uint? UserId { get; set; }

            [ProtoMember(8)]
            public byte Rank { get; set; }
        }
    }
}
