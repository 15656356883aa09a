/*
 * Returns a Result code for a SignAccumulateRequestMessgae, which the inherited Request property
 * can hold without it being serialized.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class SignAccumulateResultMessgae : MessageBase<SignAccumulateRequestMessgae>
    {
        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public SignAccumulateResultMessgae DeepClone()
        {
            return new SignAccumulateResultMessgae()
            {
                MessageId = MessageId,
                R = R,

            };
        }

        /// <summary>
        /// Ok is 0, InvalidDateTimeFormatOutDay 1, HaveReceived 2 and ReceivedNoCondition 3;
        /// protobuf-net sends these integers, so the order must match on both ends.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            InvalidDateTimeFormatOutDay,
            HaveReceived,
            ReceivedNoCondition
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }
        [ProtoMember(2)]
        public Result R { get; set; }
    }
}
