/*
 * Serializable request carrying only an activity id, under protobuf-net field tag 1.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class BattlePreMatchRequestMessage : MessageBase
    {
        [ProtoMember(1)]
        public uint ActiveId { get; set; }//所在活动
    }
}
