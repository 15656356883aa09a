/*
 * Protobuf-net tradition battle result: one SnakeData per player with name, final energy, kills,
 * optional user id and rank, plus a ';'-joined text form.
 */
using ProtoBuf;
using System.Reflection.Emit;
using ProtoBuf.Meta;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class TraditionBattleEndMessage
    {
        [ProtoMember(1)]
        public SnakeData[] SnakeDatas
        {
            get;
            set;
        }

        public override string ToString()
        {
            string str = "";
            // Throws if SnakeDatas is null, which is how protobuf-net leaves it when no entries
            // were received.
            foreach(var d in SnakeDatas)
            {
                // The separator depends on str being non-empty, so entries that render as empty
                // strings add no ';'.
                if (!string.IsNullOrEmpty(str))
                    str += ";";
                str += d.ToString();
            }

            return str;
        }

        [ProtoContract]
        public class SnakeData
        {
            [ProtoMember(1)]
            public string PlayerName { get; set; }

            [ProtoMember(4)]
            public uint FinallyEnergy { get; set; }

            [ProtoMember(5)]
            public uint TotalKillNum { get; set; }

            [ProtoMember(7)]
            public uint? UserId { get; set; }

            [ProtoMember(8)]
            public byte Rank { get; set; }
        }
    }
}
