/*
 * Defines the contracts for re-entering a battle. BattleReEnterMessage is a plain payload with an
 * activity id and an IP string and no base class. The request/result pair derives from MessageBase
 * and MessageBase<T>, keeps its id in MessageId at tag 1, and offers DeepClone and ToString. The
 * result's only code is Ok.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{

    [ProtoContract]
    public class BattleReEnterMessage
    {
        [ProtoMember(1)]
        public uint ActiveId { get; set; }

        [ProtoMember(2)]
        public string Ip { get; set; }
    }

    [ProtoContract]
    public class BattleReEnterRequestMessage : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            this.MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public override string ToString()
        {
            // Uses the fully qualified System.String because this file imports only the ProtoBuf
            // namespace.
            return System.String.Format("MessageId: {0}",
                MessageId);
        }

        public BattleReEnterRequestMessage DeepClone()
        {
            return new BattleReEnterRequestMessage
            {
                MessageId = this.MessageId,
            };
        }
    }

    [ProtoContract]
    public class BattleReEnterResultMessage : MessageBase<BattleReEnterRequestMessage>
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        [ProtoContract]
        public enum Result : int
        {
            /// <summary>
            /// Sole and zero member: R reads as Ok even when it was never set.
            /// </summary>
            Ok,
        }

        public override void SetMessageId(uint messageId)
        {
            this.MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public BattleReEnterResultMessage DeepClone()
        {
            return new BattleReEnterResultMessage
            {
                MessageId = this.MessageId,
                R = this.R,
            };
        }

        public override string ToString()
        {
            return System.String.Format("MessageId: {0}, R: {1}",
                MessageId, R);
        }
    }
}
