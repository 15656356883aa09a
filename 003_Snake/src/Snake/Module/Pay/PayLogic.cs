/*
 * Sends pay requests under the Pay operation code. Its handler interface declares no members, and
 * both result hooks are empty, so pay results change no state through this class.
 */
using DevCommon.Message.Pay;
using DevCommon.Net;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.GameEntry;
using Entry;
using Module.Logic;

namespace Snake.Module.Pay
{
    public class PayLogic : NetLogic<User, PayRequestMessage, PayResultMessage>
    {
        public interface IHandler
        {
        }

        /// <summary>
        /// Stored by the constructor; no member of this class calls it.
        /// </summary>
        private IHandler m_handler;

        public PayLogic(User user, IHandler handler) : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(PayResultMessage result)
        {
        }

        protected override void SetCacheData(PayResultMessage result)
        {
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.Pay;
        }
    }
}
