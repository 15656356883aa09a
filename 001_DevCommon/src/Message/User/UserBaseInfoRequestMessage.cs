/*
 * Requests a user's base info; UserId is nullable, so when it is null protobuf-net writes no tag 2
 * and the receiver sees null.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class UserBaseInfoRequestMessage : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public uint? UserId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }
}
