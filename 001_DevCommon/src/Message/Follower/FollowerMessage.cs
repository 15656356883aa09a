/*
 * Defines protobuf-net request/reply pairs for following a user, listing friends, follows and
 * fans, and cancelling a follow. Each request derives from MessageBase and each reply from
 * MessageBase<T> naming its request. Every one stores its id in MessageId at field 1 behind the
 * SetMessageId/GetMessageId overrides. Replies report an R enum whose zero value, Ok, is also what
 * an unset field reads as.
 */
using System;
using ProtoBuf;

namespace DevCommon.Message.Follower
{
    [ProtoContract]
    public class YouFollowerRequestMessage : MessageBase
    {
        public YouFollowerRequestMessage()
        { }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }
        
        public override uint GetMessageId()
        {
            return MessageId;
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public uint UserId { get; set; }

        [ProtoMember(3)]
        public uint FollowerId { get; set; }
        
        [ProtoMember(4)]
        public string FollowerName { get; set; }
    }

    [ProtoContract]
    public class YouFollowerResultMessage : MessageBase<YouFollowerRequestMessage>
    {
        /// <summary>
        /// Ok is 0 and the other codes take 1 to 4 in declaration order; appending new codes keeps
        /// the existing numbers stable on the wire.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            Friend,
            HaveFollower,
            NoThisUser,
            NoAllowFollowerSelf,
        }

        public YouFollowerResultMessage()
        { }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        /// <summary>
        /// Logs only MessageId, R and UserId; Sex, Level and the target fields are left out of the
        /// text.
        /// </summary>
        public override string ToString()
        {
            return String.Format( "MessageId: {0}, R: {1}, UserId: {2}", MessageId, R, UserId);
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        [ProtoMember(3)]
        public uint UserId { get; set; }

        /// <summary>
        /// This property has no ProtoMember attribute, so Tag is not serialized: whatever the
        /// sender sets, the receiver reads 0.
        /// </summary>
        public int Tag { get; set; }

        [ProtoMember(4)]
        public uint Sex { get; set; }

        [ProtoMember(5)]
        public uint Level { get; set; }

        [ProtoMember(6)]
        public uint TargetUserId { get; set; }

        [ProtoMember(7)]
        public string TargetName { get; set; }

    }

    [ProtoContract]
    public class FollowInfoRequestMessage : MessageBase
    {

        public FollowInfoRequestMessage()
        { }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }
    }

    [ProtoContract]
    public class FollowInfoResultMessage : MessageBase<FollowInfoRequestMessage>
    {
        /// <summary>
        /// Nested contract used as the element type of all three lists below, each entry carrying
        /// id, sex, level and name under fields 1 to 4.
        /// </summary>
        [ProtoContract]
        public class UserMessgae
        {
            [ProtoMember(1)]
            public uint UserId { get; set; }

            [ProtoMember(2)]
            public uint Sex { get; set; }

            [ProtoMember(3)]
            public uint Level { get; set; }

            [ProtoMember(4)]
            public string UserName { get; set; }
        }

        /// <summary>
        /// Only Ok is defined, so this reply has no failure code to report.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
        }

        public FollowInfoResultMessage()
        { }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        /// <summary>
        /// Three separate arrays sit at fields 3, 4 and 5. They have no initializers, so a list
        /// that arrives with no entries can read as null instead of empty.
        /// </summary>
        [ProtoMember(3)]
        public UserMessgae[] Friend { get; set; }

        [ProtoMember(4)]
        public UserMessgae[] Follow { get; set; }

        [ProtoMember(5)]
        public UserMessgae[] Fan { get; set; }
    }

    [ProtoContract]
    public class CancelFollowRequestMessage : MessageBase
    {
        public CancelFollowRequestMessage()
        { }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public uint FollowerId { get; set; }
    }

    [ProtoContract]
    public class CancelFollowResultMessage : MessageBase<CancelFollowRequestMessage>
    {
        /// <summary>
        /// Ok is 0 and the other three values are 1 to 3 in declaration order, and these numbers
        /// are what travel on the wire.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            HaveNotFollower,
            NoThisUser,
            NoAllowCancelFollowerSelf,
        }

        public CancelFollowResultMessage()
        { }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public override string ToString()
        {
            return String.Format("MessageId: {0}, R: {1}", MessageId, R);
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }
    }
}
