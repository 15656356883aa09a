/*
 * Carries a Day value alongside the message id as protobuf tags 2 and 1, and routes MessageBase's
 * id accessors to MessageId.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class SignAccumulateRequestMessgae : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }
        /// <summary>
        /// A byte limits Day to 0 through 255; protobuf-net writes it as a varint.
        /// </summary>
        [ProtoMember(2)]
        public byte Day { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public SignAccumulateRequestMessgae DeepClone()
        {
            return new SignAccumulateRequestMessgae()
            {
                MessageId = MessageId,
                Day = Day,
            };
        }
    }
}
