/*
 * Handles the reply to buying a shop item. It resolves the shop item's template from config. On
 * success it tells the handler how much currency was spent, and which item and how many were
 * gained. The handler's three callbacks are its only output, and broadcast results do nothing.
 */
using DevCommon;
using DevCommon.Message.User;
using DevCommon.Net;
using DevCommon.Snake.Config;
using GameEntry = DevCommon.Snake.Config.GameEntry;
using Entry;
using Module.Logic;

namespace Snake.Entry
{
    class BuyShopItemLogic : NetLogic<User, BuyShopItemRequestMessgae, BuyShopItemResultMessgae>
    {
        public interface IHandler
        {
            //刷新獲得道具列表
            void OnBuyShopRefreshOwnerItemList(uint itemId, uint num);

            //刷新幣種
            void OnBuyShopRefreshCostGoldCurrency(uint gold, bool isAdd);
            void OnBuyShopRefreshDiamondGoldCurrency(uint diamond, bool isAdd);
        }

        private IHandler m_handler;

        internal BuyShopItemLogic(User user, IHandler handler)
            : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(BuyShopItemResultMessgae result)
        {

        }

        protected override void SetCacheData(BuyShopItemResultMessgae result)
        {
            // The template is attached to the result before the result code is checked, so the
            // lookup runs even for a failed purchase.
            result.ShopItemTemplate = DataConfig.Instance.ShopItemTemplate.Find(result.ShopItemId);

            // On Ok, the gained count is BuyNum times the template's item Amount; for example,
            // buying 3 of an entry that drops 5 gives 15 of DropItemId.
            if (result.R == BuyShopItemResultMessgae.Result.Ok)
            {
                // The template's price Amount is passed as it stands, with isAdd false, and is not
                // multiplied by BuyNum.
                switch (result.ShopItemTemplate.CurrencyTypeTemplate.CurrencyType)
                {
                    // Ticket-priced items trigger no currency callback, but the item list is still
                    // refreshed below.
                    case GameEntry.CurrencyType.TicketCurrency:
                        break;

                    //刷新金幣
                    case GameEntry.CurrencyType.GoldCurrency:
                        m_handler.OnBuyShopRefreshCostGoldCurrency(result.ShopItemTemplate.CurrencyTypeTemplate.Amount, false);
                        break;

                    //刷新鑽石
                    case GameEntry.CurrencyType.DiamondCurrency:
                        m_handler.OnBuyShopRefreshDiamondGoldCurrency(result.ShopItemTemplate.CurrencyTypeTemplate.Amount, false);
                        break;
                }

                //刷新道具列表
                m_handler.OnBuyShopRefreshOwnerItemList(result.ShopItemTemplate.ActiveItemTemplate.DropItemId, result.Request.BuyNum * result.ShopItemTemplate.ActiveItemTemplate.Amount);
            }
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.BuyShopItem;
        }
    }
}
