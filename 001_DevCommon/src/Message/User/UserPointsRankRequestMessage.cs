/*
 * Asks for a points ranking of the kind chosen by RankType, sent as tag 2 next to MessageId at tag
 * 1.
 */
using ProtoBuf;
using System;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class UserPointsRankRequestMessage : MessageBase
    {
        /// <summary>
        /// Members are numbered from 0 in order, so All is 0, LossDay1 is 2 and NowMonth is 10.
        /// </summary>
        [ProtoContract]
        public enum Type
        {
            All,
            NowDay,
            LossDay1,
            LossDay2,
            LossDay3,
            LossDay4,
            LossDay5,
            LossDay6,
            LastWeek,
            NowWeek,
            NowMonth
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
