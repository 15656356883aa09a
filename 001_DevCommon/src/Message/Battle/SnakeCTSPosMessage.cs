/*
 * Protobuf-net contract mixing an Id property with public X and Y fields; protobuf-net serializes
 * both kinds.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class SnakeCTSPosMessage
    {
        [ProtoMember(1)]
        public uint Id
        {
            get;
            set;
        }
        [ProtoMember(2)]
        public float X;

        [ProtoMember(3)]
        public float Y;
    }
}
