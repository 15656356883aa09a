/*
 * Returns a Result code for a user-data change and can hold the originating
 * ChangeUserDataRequestMessgae in the inherited Request property; only MessageId and R go on the
 * wire.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class ChangeUserDataResultMessgae : MessageBase<ChangeUserDataRequestMessgae>
    {
        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public ChangeUserDataResultMessgae DeepClone()
        {
            return new ChangeUserDataResultMessgae()
            {
                MessageId = MessageId,
                R = R
            };
        }

        /// <summary>
        /// Ok is 0 and InvalidSex is 4, following declaration order; that integer is what
        /// protobuf-net sends.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            Occupy,
            InvalidFormat,
            InvalidStringLength,
            InvalidSex,
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }
        [ProtoMember(2)]
        public Result R { get; set; }
    }
}
