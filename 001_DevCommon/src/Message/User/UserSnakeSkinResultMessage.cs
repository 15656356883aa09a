/*
 * Reports a Result code and the SkinId it concerns for a UserSnakeSkinRequestMessage, which the
 * inherited Request property can hold without being serialized.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class UserSnakeSkinResultMessage:MessageBase<UserSnakeSkinRequestMessage>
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
            return string.Format("UserSwitchSkinResultMessage MessageId: {0}, R:{1}, SkinId: {2}", MessageId, R, SkinId);
        }

        /// <summary>
        /// SkinId is copied too, so the clone names the same skin.
        /// </summary>
        public UserSnakeSkinResultMessage DeepClone()
        {
            return new UserSnakeSkinResultMessage()
            {
                MessageId = MessageId,
                R = R,
                SkinId = SkinId,
            };
        }

        /// <summary>
        /// Ok is 0, YourEquiped 1 and YouNoThisSkin 2; these integers are sent, so reordering
        /// members changes what peers decode.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            YourEquiped,
            YouNoThisSkin
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }
        [ProtoMember(2)]
        public Result R { get; set; }
        /// <summary>
        /// A null SkinId writes no tag 3 and reads back as null.
        /// </summary>
        [ProtoMember(3)]
        public string SkinId { get; set; }
    }
}
