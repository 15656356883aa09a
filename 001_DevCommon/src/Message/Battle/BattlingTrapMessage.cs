/*
 * Protobuf-net contract using public fields: an X, Y position and a one-byte Status.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class BattlingTrapMessage
    {
        [ProtoMember(1)]
        public float X;

        [ProtoMember(2)]
        public float Y;

        [ProtoMember(3)]
        public byte Status; //状态
    }
}
