/*
 * Protobuf-net contract carrying an X, Y float position as members 1 and 2.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class ShowVipItemMessage
    {
        [ProtoMember(1)]
        public float X { get; set; }

        [ProtoMember(2)]
        public float Y { get; set; }
    }
}
