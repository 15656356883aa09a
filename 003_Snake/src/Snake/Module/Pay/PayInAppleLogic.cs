/*
 * Sends Apple in-app pay requests under the InApplePay operation code. It has no handler, and its
 * result hooks are empty, so diamonds are credited elsewhere.
 */
using DevCommon.Message.Pay;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Module.Pay
{
    public class PayInAppleLogic : NetLogic<User, PayInAppleRequestMessage, PayInAppleResultMessage>
    {
        public PayInAppleLogic(User user) : base(user)
        {
        }

        protected override void OnReceiveBroadcastMsg(PayInAppleResultMessage result)
        {
        }

        /// <summary>
        /// Empty, so this result credits no diamonds.
        /// </summary>
        protected override void SetCacheData(PayInAppleResultMessage result)
        {
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.InApplePay;
        }
    }
}
