/*
 * Asks to join the room given by RoomId, tag 2 next to MessageId at tag 1, with MessageBase's id
 * accessors routed to MessageId.
 */
using ProtoBuf;

namespace DevCommon.Message.Room
{
    [ProtoContract]
    public class JoinRoomRequestMessage:MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }
        /// <summary>
        /// A RoomId of 0 is the protobuf default, so it is not written on the wire and reads back
        /// as 0.
        /// </summary>
        [ProtoMember(2)]
        public uint RoomId { get; set; }
        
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
            return string.Format("JoinRoomRequestMessage MessageId: {0}, RoomId: {1}", MessageId, RoomId);
        }

        public JoinRoomRequestMessage DeepClone()
        {
            return new JoinRoomRequestMessage()
            {
                MessageId = MessageId,
                RoomId = RoomId,
            };
        }
    }
}
