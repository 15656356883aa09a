/*
 * Defines the register request, which carries a UserId, and the reply with an R code; both keep
 * their id in MessageId at field 1 and provide ToString for logs.
 */
using System;
using ProtoBuf;

namespace DevCommon.Message.RegisterGameServer 
{
	[ProtoContract]
	public class RegisterGameServerRequestMessage : MessageBase
	{

        [ProtoMember(1)]
		public uint MessageId { get; set; }

        [ProtoMember(2)]
        public uint UserId { get; set; }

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
            return String.Format("MessageId: {0}, UserId: {1}", MessageId, UserId);
        }
	}

    [ProtoContract]
    public class RegisterGameServerResultMessage : MessageBase<RegisterGameServerRequestMessage>
    {
        /// <summary>
        /// Ok is 0, so an unset R reads as success; BattleReEnter and NoThisUser are 1 and 2.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            BattleReEnter,
            NoThisUser,
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        /// <summary>
        /// Copies both serialized fields into a new instance, so the clone and the original can be
        /// changed independently.
        /// </summary>
        public RegisterGameServerResultMessage DeepClone()
        {
            return new RegisterGameServerResultMessage
            {
                MessageId = MessageId,
                R = R,
            };
        }

        public override string ToString()
        {
            return String.Format("MessageId: {0}, R: {1}", MessageId, R);
        }
    }
}
