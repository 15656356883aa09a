/*
 * Reports the outcome of a skin removal as a Result code and can keep the originating
 * RemoveSnakeSkinRequestMessage in Request, which is not serialized.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class RemoveSnakeSkinResultMessage:MessageBase<RemoveSnakeSkinRequestMessage>
    {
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
            return string.Format("UserSwitchSkinResultMessage MessageId: {0}, R:{1}",MessageId, R);
        }

        public RemoveSnakeSkinResultMessage DeepClone()
        {
            return new RemoveSnakeSkinResultMessage()
            {
                MessageId = MessageId,
                R = R,
            };
        }

        /// <summary>
        /// Ok is 0, YouNoEquipRemoveFail 1 and YouNoThisSkin 2 on the wire; the clone and ToString
        /// carry only MessageId and R.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            YouNoEquipRemoveFail,
            YouNoThisSkin
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }
        [ProtoMember(2)]
        public Result R { get; set; }
    }
}
