/*
 * Protobuf-net enum of chat channels, implicitly numbered 0 through 3.
 */
using ProtoBuf;

namespace DevCommon.Message.Chat
{
    [ProtoContract]
    public enum ChatType : int
    {
        Team,

        Private,

        Guild,

        Public
    }
}
