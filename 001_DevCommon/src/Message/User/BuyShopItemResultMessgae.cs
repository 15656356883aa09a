/*
 * Reports a shop purchase outcome as a Result code with ShopItemId, and can hold the originating
 * request in the inherited Request property.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class BuyShopItemResultMessgae : MessageBase<BuyShopItemRequestMessgae>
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
            return string.Format("UserSwitchSkinResultMessage MessageId: {0}, R:{1}, SkinId: {2}", MessageId, R, ShopItemId);
        }

        public BuyShopItemResultMessgae DeepClone()
        {
            return new BuyShopItemResultMessgae()
            {
                MessageId = MessageId,
                R = R,
                ShopItemId =ShopItemId
            };
        }

        /// <summary>
        /// Numbered from 0 in order, so Ok is 0 and BuyNumIsZero is 6; inserting a member changes
        /// the values peers decode.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            GoldNotEnough,
            DiamondNotEnough,
            NoFragment,
            FragmentNotEnough,
            MaxNum,
            BuyNumIsZero
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }
        [ProtoMember(2)]
        public Result R { get; set ;}
        [ProtoMember(3)]
        public uint ShopItemId { get; set; }

        /// <summary>
        /// Has no ProtoMember tag, so it is never serialized, and the internal setter limits
        /// filling it to this assembly.
        /// </summary>
        public DevCommon.Snake.Config.GameEntry.ShopItemTemplate ShopItemTemplate { get; internal set; }
    }
}
