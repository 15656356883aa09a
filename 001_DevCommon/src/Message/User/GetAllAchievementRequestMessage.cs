/*
 * Requests all achievement data with only a message id, which MessageBase callers set and read
 * through the overrides.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class GetAllAchievementRequestMessage : MessageBase
    {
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

        /// <summary>
        /// The clone shares no state with the source, since MessageId is a value type.
        /// </summary>
        public GetAllAchievementRequestMessage DeepClone()
        {
            return new GetAllAchievementRequestMessage()
            {
                MessageId = MessageId
            };
        }
    }
}
