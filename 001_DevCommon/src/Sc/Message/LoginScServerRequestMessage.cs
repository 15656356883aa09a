/*
 * Protobuf request message for logging in, carrying account, channel and handler id fields. Its
 * message id is stored in MessageId and exposed through the MessageBase get and set overrides.
 */
using ProtoBuf;

namespace DevCommon.Sc.Message
{
    [ProtoContract]
    public class LoginScServerRequestMessage : DevCommon.Message.MessageBase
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
        /// The ProtoMember numbers 1 to 4 are each field's identity on the wire, so renumbering
        /// them breaks data that is already serialized.
        /// </summary>
        [ProtoMember(1)]
        public uint MessageId
        {
            get;
            set;
        }

        [ProtoMember(2)]
        public string Account
        {
            get;
            set;
        }
        [ProtoMember(3)]
        public string Channel
        {
            get;
            set;
        }
        [ProtoMember(4)]
        public string HandlerId
        {
            get;
            set;
        }
    }
}
