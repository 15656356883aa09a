/*
 * Defines chat contracts. ChatMessage is a MessageBase holding content, a chat type, a target, a
 * player name, sex, a user id and an outcome code. A request/result pair fetches unread private
 * chat: the result, typed by the request through MessageBase<T>, returns an outcome code and a
 * list of strings. Both keep their id in MessageId at tag 1.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace DevCommon.Message.Chat
{
    [ProtoContract]
    public class ChatMessage : MessageBase
    {
        [ProtoContract]
        public enum Result : int
        {
            Ok,
            TargetOffline,
        }

        [ProtoMember(1)]
        public Result R { get; set; }

        [ProtoMember(2)]
        public string Content { get; set; }

        [ProtoMember(4)]
        public ChatType ChatType { get; set; }

        [ProtoMember(5)]
        public uint Target { get; set; }

        /// <summary>
        /// Tag 3 is declared after tags 4 and 5; the number, not the declaration order, identifies
        /// it on the wire.
        /// </summary>
        [ProtoMember(3)]
        public string PlayerName { get; set; }

        [ProtoMember(6)]
        public uint Sex { get; set; }

        [ProtoMember(7)]
        public uint UserId { get; set; }

        /// <summary>
        /// IsRead has no ProtoMember, so protobuf-net skips it; it is never sent and is false on a
        /// freshly deserialized object.
        /// </summary>
        public bool IsRead { get; set; }
    }

    //获取未读聊天记录
    public class UnreadPrivateChatRequestMessgae : MessageBase
    {
        [ProtoMember(1)]
        public UInt32 MessageId { get; set; }

        [ProtoMember(2)]
        public uint UserId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            this.MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

    }

    //获取未读聊天记录
    public class UnreadPrivateChatResultMessgae : MessageBase<UnreadPrivateChatRequestMessgae>
    {
        public override void SetMessageId(uint messageId)
        {
            this.MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        [ProtoMember(1)]
        public UInt32 MessageId { get; set; }

        [ProtoMember(2)]

        public Result R { get; set; }

        [ProtoContract]
        public enum Result : int
        {
            Ok,
            NoMessage,
        }

        [ProtoMember(3)]
        public List<string> MessageList { get; set; }

    }

}
