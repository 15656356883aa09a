/*
 * Defines the protobuf-net contracts for mail: a request for the mailbox, a reply carrying
 * EmailMessage entries and a read list, and request/reply pairs for taking a mail's reward,
 * marking a mail read and deleting a mail. Each request derives from MessageBase and each reply
 * from MessageBase<T> with its request as T, which ties a reply type to the request it answers.
 * Every message keeps its id in a MessageId property at field 1 and exposes it through the
 * SetMessageId/GetMessageId overrides. The action requests name their target mail by EmailId, and
 * the action replies report an R result code whose zero value is Ok.
 */
using ProtoBuf;

namespace DevCommon.Message.Email
{
    /// <summary>
    /// Plain data, not a MessageBase, used here as the element type of
    /// EmailSystemResultMessage.EmailMessages. The ProtoMember numbers are the wire field numbers,
    /// so renumbering them breaks decoding of data written with the old numbers.
    /// </summary>
    [ProtoContract]
    public class EmailMessage
    {
        [ProtoMember(1)] public uint Id { get; set; }
        [ProtoMember(2)] public uint RewardId { get; set; }
        [ProtoMember(3)] public uint RewardCount { get; set; }
        [ProtoMember(4)] public string Title { get; set; }
        [ProtoMember(5)] public string Content { get; set; }
        [ProtoMember(6)] public long NowMisllesecond { get; set; }
        [ProtoMember(7)] public uint UserId { get; set; }
        [ProtoMember(8)] public uint LimitDay { get; set; }

    }
    [ProtoContract]
    public class EmailSystemRequestMessage : MessageBase
    {
        [ProtoMember(1)] public uint MessageId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        /// <summary>
        /// Copies the one field this request has, so the clone is independent of the original.
        /// </summary>
        public EmailSystemRequestMessage DeepClone()
        {
            return new EmailSystemRequestMessage()
            {
                MessageId = MessageId
            };
        }
    }

    [ProtoContract]
    public class EmailSystemResultMessage : MessageBase<EmailSystemRequestMessage>
    {

        [ProtoMember(1)] public uint MessageId { get; set; }
        /// <summary>
        /// These arrays have no initializer, so a reply that carries no entries can deserialize
        /// with them as null rather than empty, and readers should check for that.
        /// </summary>
        [ProtoMember(2)] public EmailMessage[] EmailMessages { get; set; }
        [ProtoMember(3)] public uint[] ReadList { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }

    [ProtoContract]
    public class TakenRewardEmailSystemRequestMessage : MessageBase
    {
        [ProtoMember(1)] public uint MessageId { get; set; }
        [ProtoMember(2)] public uint EmailId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }

    [ProtoContract]
    public class TakenRewardEmailSystemResultMessage : MessageBase<TakenRewardEmailSystemRequestMessage>
    {
        /// <summary>
        /// Ok is the zero value, so a reply whose R was never set reads as Ok. New codes should be
        /// appended, because reordering shifts the numbers sent on the wire.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            HaveReceived,
            NoSuchAsEmail,
            NoRewardByEmail,

        }
        [ProtoMember(1)] public uint MessageId { get; set; }
        [ProtoMember(2)] public Result R { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }

    [ProtoContract]
    public class ReadEmailRequestMessage : MessageBase
    {
        [ProtoMember(1)] public uint MessageId { get; set; }

        [ProtoMember(2)] public uint EmailId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }

    [ProtoContract]
    public class ReadEmailResultMessage : MessageBase<ReadEmailRequestMessage>
    {
        [ProtoContract]
        public enum Result
        {
            Ok,
            HaveRead,
            NoSuchAsEmail,

        }
        [ProtoMember(1)] public uint MessageId { get; set; }
        [ProtoMember(2)] public Result R { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }

    [ProtoContract]
    public class DeleteEmailRequestMessage : MessageBase
    {
        [ProtoMember(1)] public uint MessageId { get; set; }
        [ProtoMember(2)] public uint EmailId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }

    [ProtoContract]
    public class DeleteEmailResultMessage : MessageBase<DeleteEmailRequestMessage>
    {
        [ProtoContract]
        public enum Result
        {
            Ok,
            HaveDelete,
            NoSuchAsEmail,
            NoAllowDelete,
        }
        [ProtoMember(1)] public uint MessageId { get; set; }
        [ProtoMember(2)] public Result R { get; set; }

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
