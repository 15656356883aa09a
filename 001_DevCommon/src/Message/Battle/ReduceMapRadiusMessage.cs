/*
 * Protobuf-net contract carrying a single float Radius as member 1.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class ReduceMapRadiusMessage
    {
        [ProtoMember(1)]
        public float Radius { get; set; }
    }
}
