/*
 * Protobuf-net contract pairing a snake Id with an IsInvincible flag.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class SnakeInvincibleMessage
    {
        [ProtoMember(1)]
        public uint Id { get; set; }

        [ProtoMember(2)]
        public bool IsInvincible { get; set; }
    }
}
