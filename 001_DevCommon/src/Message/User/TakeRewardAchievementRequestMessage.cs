/*
 * Asks to take the reward for the achievement AchievementId, sent with MessageId as protobuf tags
 * 2 and 1.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class TakeRewardAchievementRequestMessage : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }
        /// <summary>
        /// An id of 0 is the protobuf default and is not written, so it arrives as 0.
        /// </summary>
        [ProtoMember(2)]
        public uint AchievementId { get; set; }
        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public TakeRewardAchievementRequestMessage DeepClone()
        {
            return new TakeRewardAchievementRequestMessage()
            {
                MessageId = MessageId,
                AchievementId = AchievementId
            };
        }
    }
}
