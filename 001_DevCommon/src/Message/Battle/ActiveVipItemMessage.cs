/*
 * Fieldless protobuf-net contract, so an instance serializes to an empty payload.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class ActiveVipItemMessage
    {
    }
}
