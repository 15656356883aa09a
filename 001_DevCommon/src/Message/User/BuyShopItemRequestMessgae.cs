/*
 * Requests BuyNum units of the shop item ShopItemId; the three uint properties are tags 1 to 3 for
 * protobuf-net, and the overrides let MessageBase callers set and read MessageId.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class BuyShopItemRequestMessgae:MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }
        [ProtoMember(2)]
        public uint ShopItemId { get; set; }
        /// <summary>
        /// uint keeps the count non-negative, but 0 is still accepted by this type; the result enum
        /// has a separate BuyNumIsZero code.
        /// </summary>
        [ProtoMember(3)]
        public uint BuyNum { get; set; }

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
            return string.Format("BuyShopItemRequestMessgae MessageId: {0}, ShopItemId:{1}, BuyNum: {2}", MessageId, ShopItemId, BuyNum);
        }

        /// <summary>
        /// All fields, BuyNum included, are copied to the clone.
        /// </summary>
        public BuyShopItemRequestMessgae DeepClone()
        {
            return new BuyShopItemRequestMessgae()
            {
                MessageId = MessageId,
                ShopItemId = ShopItemId,
                BuyNum = BuyNum
            };
        }
    }
}
