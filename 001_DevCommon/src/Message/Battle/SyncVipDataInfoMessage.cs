/*
 * Protobuf-net contract whose members are all nullable, so a message carries only whichever VIP
 * fields were set.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class SyncVipDataInfoMessage
    {
        [ProtoMember(1)]
        public uint? VipId { get; set; }

        [ProtoMember(2)]
        public float? VipItemX { get; set; }

        [ProtoMember(3)]
        public float? VipItemY { get; set; }

        [ProtoMember(4)]
        public bool? IsActive { get; set; }
    }
}
