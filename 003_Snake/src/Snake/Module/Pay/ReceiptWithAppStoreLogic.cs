/*
 * Sends App Store receipt requests under the ReceiptWithAppStore operation code. For each pay id
 * in the result, it asks its IHandler to credit the matching currency.
 */
using DevCommon.Message.Pay;
using DevCommon.Net;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.GameEntry;
using Entry;
using Module.Logic;

namespace Snake.Module.Pay
{
    public class ReceiptWithAppStoreLogic : NetLogic<User, ReceiptWithAppStoreRequestMessage, ReceiptWithAppStoreResultMessage>
    {
        public interface IHandler
        {
            void OnRefreshGetCurrency(uint payId);
        }

        private IHandler m_handler;

        public ReceiptWithAppStoreLogic(User user, IHandler handler) : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(ReceiptWithAppStoreResultMessage result)
        {
        }

        protected override void SetCacheData(ReceiptWithAppStoreResultMessage result)
        {
            // Each listed id credits once, with no check for duplicates, so a list [3, 3] credits
            // pay 3 twice. An empty list credits nothing.
            if(result.PayIdList.Count > 0)
            {
                foreach (var payId in result.PayIdList)
                {
                    m_handler.OnRefreshGetCurrency(payId);
                }
            }
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.ReceiptWithAppStore;
        }
    }
}
