/*
 * Returns a Result code for a LoginScServerRequestMessage, held in the inherited Request property,
 * with MessageId and R as protobuf tags 1 and 2.
 */
using DevCommon.Message;
using ProtoBuf;
using System.Runtime.InteropServices.ComTypes;

namespace DevCommon.Sc.Message
{
    [ProtoContract]
    public class LoginScServerResultMessage : MessageBase<LoginScServerRequestMessage>
    {
        /// <summary>
        /// Ok is 0 and InvalidPassword is 3, in declaration order.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            InvalidAccount,
            InvalidChannel,
            InvalidPassword
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)] public Result R { get; set; }
        
        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }
}
