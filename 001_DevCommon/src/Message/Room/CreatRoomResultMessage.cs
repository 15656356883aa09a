/*
 * Answers a room-creation request with a Result code and a room id, and can hold the originating
 * CreatRoomRequestMessage in the inherited Request property, which has no tag and is not
 * serialized.
 */
using ProtoBuf;

namespace DevCommon.Message.Room
{
    [ProtoContract]
    public class CreatRoomResultMessage : MessageBase<CreatRoomRequestMessage>
    {
        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        /// <summary>
        /// Request from the base class is not set on the clone, so the copy carries only the three
        /// tagged fields.
        /// </summary>
        public CreatRoomResultMessage DeepClone()
        {
            return new CreatRoomResultMessage()
            {
                MessageId = MessageId,
                RoomId = RoomId,
                R = R
            };
        }

        public override string ToString()
        {
            return string.Format("CreatRoomResultMessage MessageId: {0}, RoomId: {1}, R: {2}", MessageId, RoomId, R);
        }

        [ProtoContract]
        public enum Result
        {
            Ok,
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }
        [ProtoMember(2)]
        public Result R { get; set; }
        [ProtoMember(3)]
        public uint RoomId { get; set; }
    }
}
