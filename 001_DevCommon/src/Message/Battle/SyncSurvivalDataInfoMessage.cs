/*
 * Protobuf-net contract in which CurrentRadius is always written, while the nullable next radius
 * and trap position are sent only when set.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class SyncSurvivalDataInfoMessage
    {
        [ProtoMember(1)]
        public float CurrentRadius { get; set; }

        [ProtoMember(2)]
        public float? NextRadius { get; set; }

        [ProtoMember(3)]
        public float? TrapX { get; set; }

        [ProtoMember(4)]
        public float? TrapY { get; set; }
    }
}
