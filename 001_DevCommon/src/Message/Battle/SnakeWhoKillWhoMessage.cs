/*
 * Protobuf-net contract for a kill: the killer's id, its total and consecutive kill counts, and
 * the killed id.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class SnakeWhoKillWhoMessage
    {
        [ProtoMember(1)]
        public uint MurdererId { get; set; }

        [ProtoMember(2)]
        public uint MurdererKillNum { get; set; }

        [ProtoMember(3)]
        public uint ContinuousKillNum { get; set; }

        [ProtoMember(4)]
        public uint KilledId { get; set; }
    }
}
