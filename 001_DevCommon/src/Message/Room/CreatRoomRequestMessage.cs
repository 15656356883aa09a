/*
 * Carries only a message id for a room-creation request, serialized with protobuf-net; the
 * overrides route MessageBase's id accessors to the tagged MessageId property.
 */
using ProtoBuf;

namespace DevCommon.Message.Room
{
    [ProtoContract]
    public class CreatRoomRequestMessage : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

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
            return string.Format("CreatRoomRequestMessage MessageId: {0}", MessageId);
        }

        /// <summary>
        /// Copies field by field; with a single uint field, the copy shares nothing with the
        /// source.
        /// </summary>
        public CreatRoomRequestMessage DeepClone()
        {
            return new CreatRoomRequestMessage()
            {
                MessageId = MessageId
            };
        }
    }
}
