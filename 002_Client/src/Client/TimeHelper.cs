using System;
using UnityEngine;

namespace Client
{
    /// <summary>
    /// Client-side time helpers: calendar values for the sign-in month, time formatting and frame
    /// driven countdowns for UI objects.
    /// </summary>
    public static class TimeHelper
    {
        private static readonly DateTime s_unixEpoch =
            new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Counts down to TargetTime. The owner calls OnUpdate every frame; each call hands the
        /// target and the time left (never below zero) to onUpdate, and once the time is up onEnd
        /// runs and OnUpdate returns false. With autoActive the target is shown while counting and
        /// hidden at the end.
        /// </summary>
        public class CountdownTimeText<T> where T : Component
        {
            private readonly Action<T, TimeSpan> m_onUpdate;
            private readonly bool m_autoActive;
            private readonly Action<T> m_onEnd;
            private bool m_ended;

            public CountdownTimeText(uint milliseconds, T target, Action<T, TimeSpan> onUpdate = null,
                bool autoActive = true, Action<T> onEnd = null)
            {
                TargetTime = DateTime.Now.AddMilliseconds(milliseconds);
                Target = target;
                m_onUpdate = onUpdate;
                m_autoActive = autoActive;
                m_onEnd = onEnd;
                if (m_autoActive && Target != null)
                {
                    Target.gameObject.SetActive(true);
                }
            }

            public DateTime TargetTime { get; set; }

            /// <summary>
            /// Set to null by an owner that destroyed the target; the countdown then ends silently.
            /// </summary>
            public T Target { get; set; }

            /// <summary>
            /// False once the countdown is over (or has no target left).
            /// </summary>
            public bool OnUpdate(float deltaTime)
            {
                if (m_ended)
                {
                    return false;
                }
                if (Target == null)
                {
                    m_ended = true;
                    return false;
                }
                TimeSpan left = TargetTime - DateTime.Now;
                if (left < TimeSpan.Zero)
                {
                    left = TimeSpan.Zero;
                }
                if (m_onUpdate != null)
                {
                    m_onUpdate(Target, left);
                }
                if (left > TimeSpan.Zero)
                {
                    return true;
                }
                m_ended = true;
                if (m_autoActive && Target != null)
                {
                    Target.gameObject.SetActive(false);
                }
                if (m_onEnd != null)
                {
                    m_onEnd(Target);
                }
                return false;
            }
        }

        public static int GetDaysInMonth()
        {
            DateTime now = DateTime.Now;
            return DateTime.DaysInMonth(now.Year, now.Month);
        }

        public static DateTime GetMonthFirstDay()
        {
            DateTime now = DateTime.Now;
            return new DateTime(now.Year, now.Month, 1);
        }

        public static bool IsToday(DateTime dateTime)
        {
            return dateTime.Date == DateTime.Today;
        }

        /// <summary>
        /// Local time of a server time stamp; the mails carry it in milliseconds since 1970 (UTC).
        /// </summary>
        public static DateTime GetDateTimeBySeconds(long milliseconds)
        {
            return s_unixEpoch.AddMilliseconds(milliseconds).ToLocalTime();
        }

        /// <summary>
        /// Formats a span (under a day) with a DateTime format such as "mm:ss" or "mmss".
        /// </summary>
        public static string ToString(TimeSpan timeSpan, string format)
        {
            if (timeSpan < TimeSpan.Zero)
            {
                timeSpan = TimeSpan.Zero;
            }
            return new DateTime(timeSpan.Ticks).ToString(format);
        }
    }
}
