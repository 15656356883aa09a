/*
 * Protobuf-net contract pairing an Id with position and direction vectors, tagged 1 to 3.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract] //发送全部意图以及蛇头坐标(同步)
    public class SnakeHeadHeadDirPosMessage
    {
        [ProtoMember(1)]
        public uint Id { get; set; }

        [ProtoMember(2)]
        public FVector2Message Pos { get; set; }

        [ProtoMember(3)]
        public FVector2Message Dir { get; set; }
    }
}
