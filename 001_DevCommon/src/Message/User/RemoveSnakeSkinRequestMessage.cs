/*
 * Asks to remove the skin named by the string SkinId; MessageId and SkinId are tags 1 and 2, and
 * the overrides expose MessageId to MessageBase callers.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class RemoveSnakeSkinRequestMessage:MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public string  SkinId { get; set; }
        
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
            return string.Format("UserSwitchSkinRequestMessage MessageId: {0}, SkinId:{1}", MessageId,SkinId);
        }

        /// <summary>
        /// Strings are immutable, so sharing the SkinId reference still gives an independent copy.
        /// </summary>
        public RemoveSnakeSkinRequestMessage DeepClone()
        {
            return new RemoveSnakeSkinRequestMessage()
            {
                MessageId = MessageId,
                SkinId = SkinId
            };
        }
    }
}
