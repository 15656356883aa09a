/*
 * Defines the request/result pair for taking email rewards over a batch of email ids. The request
 * carries an array of ids. The result, typed by the request through MessageBase<T>, returns an
 * overall code plus an array of the Result enum nested in TakenRewardEmailSystemResultMessage.
 * Both keep their id in MessageId at tag 1.
 */
using ProtoBuf;

namespace DevCommon.Message.Email
{
    [ProtoContract]
    public class AllTakenEmailRewardRequestMessage : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public uint[] EmailIds { get; set; }

        public override void SetMessageId(uint messageId)
        {
            this.MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }

    [ProtoContract]
    public class AllTakenEmailRewardResultMessage : MessageBase<AllTakenEmailRewardRequestMessage>
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        [ProtoContract]
        public enum Result : int
        {
            /// <summary>
            /// Ok is the zero value, so an unset R reads as Ok; NoId is 1.
            /// </summary>
            Ok,
            NoId,
        }

        [ProtoMember(3)]
        public TakenRewardEmailSystemResultMessage.Result[] Results { get; set; }

        public override void SetMessageId(uint messageId)
        {
            this.MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }
}
