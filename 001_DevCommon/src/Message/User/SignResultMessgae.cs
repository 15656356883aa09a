/*
 * Answers a SignRequestMessgae with a Result code; MessageId and R are the only serialized
 * members, and the clone copies just those two.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class SignResultMessgae : MessageBase<SignRequestMessgae>
    {
        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public SignResultMessgae DeepClone()
        {
            return new SignResultMessgae()
            {
                MessageId = MessageId,
                R = R
            };
        }

        /// <summary>
        /// Ok is 0 and HaveReceived is 1; 0 is also what a missing tag 2 reads back as.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            HaveReceived,
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }
        [ProtoMember(2)]
        public Result R { get; set; }
    }
}
