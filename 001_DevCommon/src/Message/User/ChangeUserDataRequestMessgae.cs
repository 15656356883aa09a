/*
 * Asks to change the user's Name and Sex, sent as protobuf tags 2 and 3 after MessageId at tag 1.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class ChangeUserDataRequestMessgae : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }
        /// <summary>
        /// protobuf-net writes nothing for a null Name, so the receiver also sees null.
        /// </summary>
        [ProtoMember(2)]
        public string Name { get; set; }
        /// <summary>
        /// Sex is a plain uint with no range check in this type.
        /// </summary>
        [ProtoMember(3)]
        public uint Sex { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        /// <summary>
        /// Sex is copied too, so the clone asks for the same change.
        /// </summary>
        public ChangeUserDataRequestMessgae DeepClone()
        {
            return new ChangeUserDataRequestMessgae()
            {
                MessageId = MessageId,
                Name = Name,
                Sex = Sex
            };
        }
    }
}
