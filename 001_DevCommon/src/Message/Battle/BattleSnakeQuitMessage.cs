/*
 * Defines the request/result pair for quitting a battle as protobuf-net contracts. The request
 * carries only its MessageId; the result, typed by the request through MessageBase<T>, adds an
 * outcome code. Both keep the id at tag 1 via the SetMessageId/GetMessageId overrides and offer
 * DeepClone and ToString.
 */
using ProtoBuf;
using System;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class BattleSnakeQuitMessgaeRequest : MessageBase
    {
        [ProtoMember(1)]
        public UInt32 MessageId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            this.MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }


        public override string ToString()
        {
            return String.Format("MessageId: {0}",
                MessageId);
        }

        public BattleSnakeQuitMessgaeRequest DeepClone()
        {
            return new BattleSnakeQuitMessgaeRequest
            {
                MessageId = this.MessageId,
            };
        }
    }

    [ProtoContract]
    public class BattleSnakeQuitMessgaeResult : MessageBase<BattleSnakeQuitMessgaeRequest>
    {
        [ProtoMember(1)]
        public UInt32 MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        [ProtoContract]
        public enum Result : int
        {
            /// <summary>
            /// Ok is the sole and zero member, so an unset R still reads as Ok.
            /// </summary>
            Ok
        }


        public override void SetMessageId(uint messageId)
        {
            this.MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }


        /// <summary>
        /// The clone copies MessageId and R, the only serialized members.
        /// </summary>
        public BattleSnakeQuitMessgaeResult DeepClone()
        {
            return new BattleSnakeQuitMessgaeResult
            {
                MessageId = this.MessageId,
                R = this.R,
            };
        }

        public override string ToString()
        {
            return String.Format("MessageId: {0}, R: {1}",
                MessageId, R);
        }
    }
}
