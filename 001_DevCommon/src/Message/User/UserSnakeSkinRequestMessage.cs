/*
 * Names a skin by the string SkinId, with MessageId and SkinId as protobuf tags 1 and 2 and
 * MessageBase's id accessors routed to MessageId.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class UserSnakeSkinRequestMessage:MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public string SkinId { get; set; }
        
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
            return string.Format("UserSwitchSkinRequestMessage MessageId: {0}, SkinId:{1}", MessageId, SkinId);
        }

        /// <summary>
        /// Strings are immutable, so copying the SkinId reference gives a clone that changes
        /// independently.
        /// </summary>
        public UserSnakeSkinRequestMessage DeepClone()
        {
            return new UserSnakeSkinRequestMessage()
            {
                MessageId = MessageId,
                SkinId = SkinId
            };
        }
    }
}
