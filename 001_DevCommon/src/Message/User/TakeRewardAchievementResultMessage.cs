/*
 * Returns a Result code for a TakeRewardAchievementRequestMessage, which the inherited Request
 * property can hold without going on the wire.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class TakeRewardAchievementResultMessage : MessageBase<TakeRewardAchievementRequestMessage>
    {
        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public TakeRewardAchievementResultMessage DeepClone()
        {
            return new TakeRewardAchievementResultMessage()
            {
                MessageId = MessageId,
                R = R
            };
        }

        /// <summary>
        /// Ok is 0, HaveReceived 1 and AchieveNoGet 2, in declaration order; the numeric value is
        /// what is serialized.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            HaveReceived,
            AchieveNoGet
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }
        [ProtoMember(2)]
        public Result R { get; set; }
    }
}
