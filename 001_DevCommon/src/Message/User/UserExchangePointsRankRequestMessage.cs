/*
 * Asks for a points ranking of the kind chosen by RankType, sent as protobuf tag 2 next to
 * MessageId at tag 1.
 */
using ProtoBuf;
using System;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class UserExchangePointsRankRequestMessage : MessageBase
    {
        /// <summary>
        /// All to CurrentMonth are 0 to 3, then ExchangePointsRank jumps to 8 and Examination to 9.
        /// </summary>
        [ProtoContract]
        public enum Type
        {
            All,
            CurrentDay,
            CurrentWeek,
            CurrentMonth,
            ExchangePointsRank = 8,
            Examination = 9,
        }
        
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Type RankType;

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
