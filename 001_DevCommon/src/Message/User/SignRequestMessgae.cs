/*
 * A sign request that carries nothing but its message id, tag 1 on the wire, which MessageBase
 * callers set and read through the overrides.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class SignRequestMessgae : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public SignRequestMessgae DeepClone()
        {
            return new SignRequestMessgae()
            {
                MessageId = MessageId,
            };
        }
    }
}
