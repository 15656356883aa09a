/*
 * Defines the login request and its reply, plus a standalone IndulgeMessage contract. The reply
 * carries the player's account snapshot: currencies, owned items, sign-in data, experience, level,
 * follows, points, unread flags and counts, each at a fixed ProtoMember number from 1 to 19.
 * Nested contracts hold the items, the sign-in state and the unread private messages. Both
 * messages derive from the MessageBase types like the rest and keep their id in MessageId at field
 * 1.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace DevCommon.Message.Login
{
    /// <summary>
    /// Not a MessageBase; it carries one Type value, and since Indulge is 0, an unset Tag reads as
    /// Indulge.
    /// </summary>
    [ProtoContract]
    public class IndulgeMessage
    {
        [ProtoContract]
        public enum Type
        {
            Indulge,
            NoPlay,
        }

        [ProtoMember(1)]
        public Type Tag { get; set; }
    }

    [ProtoContract]
    public class LoginRequestMessage : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public string Account { get; set; }

        [ProtoMember(3)]
        public string Channel { get; set; }

        [ProtoMember(4)]
        public bool ForceQuitBattle { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }


        /// <summary>
        /// Logs the id and account only; Channel and ForceQuitBattle are left out of the text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("MessageId: {0}, UserAccount: {1}", MessageId, Account);
        }
    }

    [ProtoContract]
    public class LoginResultMessage : MessageBase<LoginRequestMessage>
    {
        [ProtoContract]
        public enum Result
        {
            Ok,
            Battling,
            InvalidAccount,
            InvalidChannel,
            InvalidPassword,
        }

        [ProtoContract]
        public class OwnedDropItemMessage
        {
            [ProtoMember(1)]
            public uint ItemId { get; set; }

            [ProtoMember(2)]
            public uint Amount { get; set; }

            [ProtoMember(3)]
            public Boolean IsEqual { get; set; }
        }

        [ProtoContract]
        public class SignMessage
        {
            /// <summary>
            /// A byte keeps the count in 0 to 255. Assigning a larger int needs an explicit cast,
            /// which wraps in an unchecked context; for example, 256 becomes 0.
            /// </summary>
            [ProtoMember(1)]
            public byte OnlineDays { get; set; }

            /// <summary>
            /// Kept as text, not as a DateTime, so any parsing and any agreement on format is left
            /// to the code on each side.
            /// </summary>
            [ProtoMember(2)]
            public string LastTakenDateTime { get; set; }

            [ProtoMember(3)]
            public List<byte> AccumulateDays { get; set; }
        }

        [ProtoContract]
        public class PrivateMessgae
        {
            [ProtoMember(1)]
            public uint UserId { get; set; }
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        [ProtoMember(3)]
        public uint UserId { get; set; }

        [ProtoMember(4)]
        public string PlayerName { get; set; }

        [ProtoMember(5)]
        public uint GoldAmount { get; set; }

        [ProtoMember(6)]
        public uint DiamondAmount { get; set; }

        /// <summary>
        /// 拥有的道具列表
        /// </summary>
        [ProtoMember(7)]
        public List<OwnedDropItemMessage> OwnedDropItemListMessage { get; set; }

        [ProtoMember(8)]
        public string SkinId { get; set; }

        [ProtoMember(9)]
        public SignMessage OwnedSignMessage { get; set; }

        [ProtoMember(10)]
        public uint RealExp { get; set; }

        [ProtoMember(11)]
        public uint Level { get; set; }

        [ProtoMember(12)]
        public uint Sex { get; set; }

        [ProtoMember(13)]
        public uint[] Follower { get; set; }

        /// <summary>
        /// Signed, unlike the uint counters around it, so it can hold a negative value.
        /// </summary>
        [ProtoMember(14)]
        public int Points { get; set; }

        [ProtoMember(15)]
        public List<PrivateMessgae> UnreadPrivateMessgaes { get; set; }

        [ProtoMember(16)]
        public int ChangePlayerDataCount { get; set; }

        [ProtoMember(17)]
        public Boolean UnreadEmail { get; set; }

        [ProtoMember(18)]
        public Boolean IsAchieveReward { get; set; }

        [ProtoMember(19)]
        public uint TicketAmount { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        /// <summary>
        /// Copies only MessageId, UserId, R and PlayerName; every other field, including the item
        /// and sign-in data, starts at its default in the clone.
        /// </summary>
        public LoginResultMessage DeepClone()
        {
            return new LoginResultMessage
            {
                MessageId = MessageId,
                UserId = UserId,
                R = R,
                PlayerName = PlayerName
            };
        }

        /// <summary>
        /// Summarises id, user, result, name, gold, diamonds, experience and points; list fields
        /// are not printed.
        /// </summary>
        public override string ToString()
        {
            return string.Format("MessageId: {0}, UserId: {1}, R: {2}, PlayerName: {3} GoldAmount: {4} DiamondAmount: {5} Exp: {6}, Points{7}", 
				MessageId, UserId, R, PlayerName, GoldAmount, DiamondAmount, RealExp, Points);
        }
    }
}
