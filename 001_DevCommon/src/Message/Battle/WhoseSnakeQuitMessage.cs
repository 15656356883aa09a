/*
 * Protobuf-net contract naming, by Id, the snake that quit.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class WhoseSnakeQuitMessage
    {
        [ProtoMember(1)]
        public uint Id { get; set; }
    }
}
