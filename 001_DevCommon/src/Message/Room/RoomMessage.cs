/*
 * Defines the room contracts: the reply to joining a room, which lists the room's actors, and a
 * leave request with its reply naming the room and user. Each derives from the MessageBase types,
 * keeps its id in MessageId at field 1, and offers DeepClone and ToString. The join reply clones
 * its actor list element by element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;


namespace DevCommon.Message.Room
{
    [ProtoContract]
    public class JoinRoomResultMessage : MessageBase<JoinRoomRequestMessage>
    {
        [ProtoContract]
        public enum Result
        {
            Ok,
        }

        /// <summary>
        /// Nested contract for one room member. Its DeepClone copies the three fields, and the
        /// strings can be shared because .NET strings are immutable.
        /// </summary>
        [ProtoContract]
        public class Actor
        {
            [ProtoMember(1)]
            public uint UserId { get; set; }

            [ProtoMember(2)]
            public string PlayerName { get; set; }

            [ProtoMember(3)]
            public string Icon { get; set; }

            public Actor DeepClone()
            {
                return new Actor()
                {
                    UserId = UserId,
                    Icon = Icon,
                    PlayerName = PlayerName
                };
            }

            public override string ToString()
            {
                return String.Format("UserId: {0}, PlayerName: {1}, Icon: {2}", UserId, PlayerName, Icon);
            }
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        [ProtoMember(3)]
        public uint RoomId { get; set; }

        /// <summary>
        /// No initializer, so a reply decoded with no actors can leave this null. DeepClone and
        /// ToString below call Select on it, so they require a non-null list, even if it is empty.
        /// </summary>
        [ProtoMember(4)]
        public List<Actor> Actors { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        /// <summary>
        /// Builds a new list from Actor.DeepClone results, so editing an actor in the clone leaves
        /// the original's actors untouched.
        /// </summary>
        public JoinRoomResultMessage DeepClone()
        {
            return new JoinRoomResultMessage
            {
                MessageId = MessageId,
                RoomId = RoomId,
                R = R,
                Actors = new List<Actor>(Actors.Select(s => s.DeepClone()))
            };
        }

        public override string ToString()
        {
            // Joins the actor texts with '-'; for example, two actors give 'UserId: 1, PlayerName:
            // a, Icon: x-UserId: 2, PlayerName: b, Icon: y'.
            string temp = string.Join("-", Actors.Select(s => s.ToString()).ToArray());
            return String.Format("JoinRoomResultMessage MessageId: {0}, RoomId: {1}, R: {2} Actors: {3}",
                MessageId, RoomId, R, temp);
        }
    }

    [ProtoContract]
    public class LeaveRoomRequestMessage : MessageBase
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

        public override string ToString()
        {
            return String.Format("LeaveRoomRequestMessage MessageId: {0}", MessageId);
        }

        public LeaveRoomRequestMessage DeepClone()
        {
            return new LeaveRoomRequestMessage
            {
                MessageId = MessageId
            };
        }
    }

    [ProtoContract]
    public class LeaveRoomResultMessage : MessageBase<LeaveRoomRequestMessage>
    {
        /// <summary>
        /// Ok is the only code, so R carries no failure; the reply identifies who left through
        /// RoomId and UserId.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        [ProtoMember(3)]
        public uint RoomId { get; set; }

        [ProtoMember(4)]
        public uint UserId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        /// <summary>
        /// Copies all four serialized fields, which are value types, so the clone shares nothing
        /// with the original.
        /// </summary>
        public LeaveRoomResultMessage DeepClone()
        {
            return new LeaveRoomResultMessage
            {
                MessageId = MessageId,
                RoomId = RoomId,
                R = R,
                UserId = UserId,
            };
        }

        public override string ToString()
        {
            return String.Format("LeaveRoomResultMessage MessageId: {0}, RoomId: {1}, R: {2}, UserId: {3}",
            MessageId, RoomId, R, UserId);
        }
    }
}
