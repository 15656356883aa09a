/*
 * Fires a callback every interval until the accumulated time exceeds a duration, both in the same
 * units as the deltas passed to Update. SetData resets the counters and, when running, rejects a
 * zero interval or duration.
 */
namespace DevCommon.Common.App
{
    public class TimeFixedIntervalRefresh
    {
        private uint m_totalPassTime;

        private uint m_passTime;

        private uint m_duration;

        private uint m_interval;

        private bool m_isRunning;

        public void SetData(uint interval, uint duration, bool running)
        {
            m_interval = interval;
            m_duration = duration;
            m_totalPassTime = 0;
            m_passTime = 0;
            m_isRunning = running;

            if (m_isRunning)
                CheckData();
        }

        public void Update(uint deltaTime, System.Action act)
        {
            if (!m_isRunning)
                return;

            if (m_totalPassTime > m_duration)
                return;

            CheckData();

            // Time is added after this check, so firing lags one call: interval 100 with delta 40
            // fires on the fourth call with 120 banked, leaving 20 before that call's delta is
            // added.
            while (m_passTime >= m_interval)
            {
                act();

                if (m_passTime <= m_interval)
                    m_passTime = 0;
                else
                    m_passTime -= m_interval;
            }

            m_passTime += deltaTime;
            m_totalPassTime += deltaTime;
        }

        private void CheckData()
        {
            if (m_interval == 0)
                throw new System.ArgumentNullException("m_interval > 0");

            if (m_duration == 0)
                throw new System.ArgumentNullException("m_duration > 0");
        }
    }
}
