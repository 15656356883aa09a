/*
 * Holds one sign-in reward read from XML: a date string, a dropped item and its amount, and an
 * optional reward for accumulated days. Valid turns the status number from CheckDateStatus into an
 * exception and requires non-zero item ids and amounts at both levels.
 */
using System;
using System.Xml.Serialization;
using Common.Config;

namespace DevCommon.Snake.Config.GameEntry
{
    public class SignTemplate : IConfigCheck
    {
        /// <summary>
        /// Upper limit for AccumulateTemplate.Days.
        /// </summary>
        private const uint MaxLengthDays = 31;
        [XmlAttribute("DateTime")] public string DateTime;
        [XmlAttribute("DropItemId")] public uint DropItemId;
        [XmlAttribute("Amount")] public uint Amount;
        [XmlElement("AccumulateTemplate")] public AccumulateTemplate Accumulate;

        /// <summary>
        /// Status 0 passes, each of 1 to 5 maps to its own message, and any other code throws
        /// ArgumentNullException.
        /// </summary>
        public void Valid()
        {
            var ret = CheckDateStatus(DateTime);
            switch (ret)
            {
                case 0:
                    break;
                case 1:
                    throw new NotSupportedException("SignTemplate.DateTime = null");
                case 2:
                    throw new NotSupportedException("SignTemplate.DateTime Format is not {0}-{1}-{2},e.g 2017-5-22");
                case 3:
                    throw new NotSupportedException("SignTemplate.DateTime Format year < 2017");
                case 4:
                    throw new NotSupportedException("SignTemplate.DateTime Format out range of month");
                case 5:
                    throw new NotSupportedException("SignTemplate.DateTime Format out range of dar");
                default:
                    throw new ArgumentNullException("unknow status: " + ret);
            }
            if (DropItemId == 0) throw new NotSupportedException("SignTemplate.DropItemId = 0");
            if (Amount == 0) throw new NotSupportedException("SignTemplate.Account = 0");
            if (Accumulate != null)
                Accumulate.Valid();
        }

        /// <summary>
        /// Expects year, month and day separated by '-'. Returns 1 for null or empty, 2 when there
        /// are not exactly three parts or a part is not an integer, 3 for a year below 2017, 4 for
        /// a month outside 1..12, 5 for a day outside 1..31, and 0 otherwise. Days are not checked
        /// against the month, so day 31 passes in any month. For example, "2017-13-1" splits into
        /// three integers and returns 4.
        /// </summary>
        internal static int CheckDateStatus(string dateTime)
        {
            if (string.IsNullOrEmpty(dateTime)) return 1;
            var p = dateTime.Split('-');
            if (p.Length != 3) return 2;
            // The starting 2017 is overwritten by TryParse either way.
            var y = 2017;
            if (int.TryParse(p[0], out y))
            {
                if (y < 2017) return 3;
            }
            else
            {
                return 2;
            }
            var m = 0;
            if (int.TryParse(p[1], out m))
            {
                if (m < 1 || m > 12) return 4;
            }
            else
            {
                return 2;
            }

            var d = 0;
            if (int.TryParse(p[2], out d))
            {
                if (d < 1 || d > 31) return 5;
            }
            else
            {
                return 2;
            }

            return 0;
        }
        /// <summary>
        /// Extra reward for accumulated sign-ins; Days must be from 1 to MaxLengthDays, and the
        /// item id and amount must be non-zero.
        /// </summary>
        public class AccumulateTemplate : IConfigCheck
        {
            [XmlAttribute("Days")] public uint Days;
            [XmlAttribute("DropItemId")] public uint DropItemId;

            [XmlAttribute("Amount")] public uint Amount;

            public void Valid()
            {
                if (Days == 0 || Days > MaxLengthDays)
                    throw new NotSupportedException("AccumulateTemplate.Days ==0 || AccumulateTemplate.Days > 31");
                if (DropItemId == 0) throw new NotSupportedException("AccumulateTemplate.DropItemId = 0");
                if (Amount == 0) throw new NotSupportedException("AccumulateTemplate.Account = 0");
            }
        }
    }
}
