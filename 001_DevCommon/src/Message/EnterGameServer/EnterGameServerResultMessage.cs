/*
 * Defines the reply for entering the game server, which carries only its MessageId at field 1,
 * with a ToString for logging and a DeepClone that copies that single field into a new instance.
 */
using System;
using ProtoBuf;

namespace DevCommon.Message.EnterGameServer
{
    [ProtoContract]
    public class EnterGameServerResultMessage : MessageBase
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
            return String.Format("MessageId: {0}",  MessageId);
        }

        public EnterGameServerResultMessage DeepClone()
        {
            return new EnterGameServerResultMessage
            {
                MessageId = MessageId,
            };
        }

        [ProtoMember(1)] public uint MessageId { get; set; }
    }
}
