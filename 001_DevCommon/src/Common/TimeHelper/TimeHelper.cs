/*
 * Converts dates to and from unpadded, dash-separated strings, and numbers seven-day weeks counted
 * from a fixed reference day.
 */
using System;

namespace DevCommon.Common.TimeHelper
{
    internal static class TimeHelper
    {
        public static String ToYMD(DateTime time)
        {
            return String.Format("{0}-{1}-{2}", time.Year, time.Month, time.Day);
        }

        public static String ToYM(DateTime time)
        {
            return String.Format("{0}-{1}", time.Year, time.Month);
        }

        public static DateTime ToDT(string dateStr)
        {
            // Expects the year-month-day order that ToYMD writes. Fewer than three parts, or
            // non-numeric parts, throw; extra parts are ignored.
            string[] timeA = dateStr.Split('-');
            return new DateTime(int.Parse(timeA[0]), int.Parse(timeA[1]), int.Parse(timeA[2]));
        }

        internal static DateTime NowYMD()
        {
            return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        }

        internal static int ToWeekId()
        {
            var time = new DateTime(1949, 10, 3);
            int totalDay = (int)(DateTime.Now - time).TotalDays + 1;

            // Days 1 to 7 are week 1 and day 8 starts week 2; for example, totalDay 14 gives 2 and
            // 15 gives 3.
            if (totalDay == 0)
                return 1;
            else if (totalDay % 7 == 0)
                return (totalDay / 7);
            else
                return (totalDay / 7) + 1;
        }
    }
}
