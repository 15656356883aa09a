/*
 * Owns the pay, Apple in-app pay and App Store receipt logics for one user. Diamonds are credited
 * on two paths: a pay-ok message passed in from outside, and each pay id that the receipt logic
 * reports. Both paths lead to RefreshDiamondAmount.
 */
using DevCommon.Message.Pay;
using DevCommon.Message.RegisterGameServer;
using DevCommon.Net;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.GameEntry;
using Entry;
using Module.Logic;
using ProtocolBufferSerializer;

namespace Snake.Module.Pay
{
    public class PayModule : ModuleLogic<User>, PayLogic.IHandler, ReceiptWithAppStoreLogic.IHandler
    {
        private PayLogic m_payLogic;
        private PayInAppleLogic m_payInAppleLogic;
        private ReceiptWithAppStoreLogic m_receiptWithAppStoreLogic;

        public PayModule(User user) : base(user)
        {
            m_payLogic = new PayLogic(user, this);
            m_payInAppleLogic = new PayInAppleLogic(user);
            m_receiptWithAppStoreLogic = new ReceiptWithAppStoreLogic(user, this);
        }

        internal void OnExecutePayOkResultMessage(PayOkResultMessage result)
        {
            RefreshDiamondAmount(result.PayId);
        }

        /// <summary>
        /// Looks up the pay template for the pay id in DataConfig and credits its PayDiamond amount
        /// to the user's Entry.
        /// </summary>
        private void RefreshDiamondAmount(uint payId)
        {
            //增加钻石数量
            PayTemplate payTemplate = DataConfig.Instance.PayTemplate.Find(payId);
            m_user.Entry.RefreshDiamondAmount(payTemplate.PayDiamond, true);
        }

        void ReceiptWithAppStoreLogic.IHandler.OnRefreshGetCurrency(uint payId)
        {
            RefreshDiamondAmount(payId);
        }

        public PayLogic PayLogic { get { return m_payLogic; } }

        public PayInAppleLogic PayInAppleLogic { get { return m_payInAppleLogic; } }

        public ReceiptWithAppStoreLogic ReceiptWithAppStoreLogic { get { return m_receiptWithAppStoreLogic; } }
    }
}
