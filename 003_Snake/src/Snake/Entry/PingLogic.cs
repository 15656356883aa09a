/*
 * Measures network delay by timing a ping round trip and halving it.
 */
using DevCommon.Net;
using Entry;
using Module.Logic;
using System;

namespace Snake.Entry
{
    public class PingLogic : NetLogic<User>
    {
        long sendCurrentMillisecond;
        /// <summary>
        /// Null means no ping has been sent since creation or Reset, false means a ping awaits its
        /// reply, and true means the last reply arrived.
        /// </summary>
        bool? m_isDone;
        public uint NetDelayTime { get; set; }

        public PingLogic(User user) : base(user) { }

        internal void OnExecutePingMessage()
        {
            // Takes half the round trip: a ping sent at 1000 ms and answered at 1080 ms gives 40.
            NetDelayTime = (uint)((CurrentMillisecond() - sendCurrentMillisecond) * 0.5f);
            m_isDone = true;
        }

        public bool StartPingRequest()
        {
            // A new ping is sent only when none is outstanding; while one is waiting this returns
            // false.
            if (m_isDone == null || (m_isDone != null && (bool)m_isDone))
            {
                m_isDone = false;
                sendCurrentMillisecond = CurrentMillisecond();
                SendMessage(OperationCode.Ping);
                return true;
            }
            return false;
        }

        public void Reset()
        {
            m_isDone = null;
        }

        long CurrentMillisecond()
        {
            return (long)(DateTime.Now - DateTime.MinValue).TotalMilliseconds;
        }
    }
}
