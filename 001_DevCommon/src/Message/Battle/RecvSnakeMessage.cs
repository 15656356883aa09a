/*
 * Protobuf-net contract pairing a snake Id with position and direction vectors, tagged 1, 4 and 5.
 */
using System.Reflection.Emit;
using ProtoBuf;
using ProtoBuf.Meta;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class RecvSnakeMessage
    {
        [ProtoMember(1)]
        public uint Id { get; set; }

        [ProtoMember(4)]
        public FVector2Message Pos { get; set; }

        [ProtoMember(5)]
        public FVector2Message Dir { get; set; }
    }
}
