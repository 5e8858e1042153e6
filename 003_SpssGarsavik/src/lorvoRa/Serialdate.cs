/*
 * Converts calendar dates to Julian day numbers and back. The string constructor picks a date out
 * of a plain 'dd.mm.yyyy' text or out of a bracketed '[dd.mm.yyyy,dd.mm.yyyy]' range according to
 * a format code, and getJulianDay checks the date before converting; invalid or unmatched input
 * leaves the number at 0. toGregorian reverses the conversion for the GetDay, GetMonth and GetYear
 * accessors.
 */
using System;

namespace lorvoRa
{
    public class Serialdate
    {
        /// <summary>
        /// Days per month in a common year; February gets its extra day in isDayWithinMonth.
        /// </summary>
        private static int[] DaysInMonth = new int[12]
        {
            31,
            28,
            31,
            30,
            31,
            30,
            31,
            31,
            30,
            31,
            30,
            31
        };

        /// <summary>
        /// Julian day number; 0 marks no valid date.
        /// </summary>
        private uint m_Julian;

        private static uint jul1901 = 2415386u;

        /// <summary>
        /// Format codes: 0 and 11 to 14 accept 'dd.mm.yyyy'; 0 to 4 take the first date of
        /// '[dd.mm.yyyy,dd.mm.yyyy]' and 5 to 8 the second. Code 0 tries both shapes, and since the
        /// lengths 10 and 23 differ, at most one matches. Other codes, wrong shapes and invalid
        /// dates give 0; non-digits where the numbers go make Convert.ToInt32 throw.
        /// </summary>
        public Serialdate(string d, int h)
        {
            m_Julian = 0u;
            switch (h)
            {
                case 0:
                case 11:
                case 12:
                case 13:
                case 14:
                    if (d.Length != 10 || d[2] != '.' || d[5] != '.')
                    {
                        break;
                    }
                    m_Julian = getJulianDay((uint)Convert.ToInt32(d.Substring(0, 2)), (uint)Convert.ToInt32(d.Substring(3, 2)), (uint)Convert.ToInt32(d.Substring(6, 4)));
                    break;
            }
            switch (h)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    if (d.Length != 23 || d[0] != '[' || d[3] != '.' || d[6] != '.' || d[11] != ',' || d[14] != '.' || d[17] != '.' || d[22] != ']')
                    {
                        break;
                    }
                    m_Julian = getJulianDay((uint)Convert.ToInt32(d.Substring(1, 2)), (uint)Convert.ToInt32(d.Substring(4, 2)), (uint)Convert.ToInt32(d.Substring(7, 4)));
                    break;
            }
            switch (h)
            {
                case 5:
                case 6:
                case 7:
                case 8:
                    if (d.Length != 23 || d[0] != '[' || d[3] != '.' || d[6] != '.' || d[11] != ',' || d[14] != '.' || d[17] != '.' || d[22] != ']')
                    {
                        break;
                    }
                    // Example '[01.02.2003,04.05.2006]': day at 12, month at 15 and year at 18
                    // give (4, 5, 2006).
                    m_Julian = getJulianDay((uint)Convert.ToInt32(d.Substring(12, 2)), (uint)Convert.ToInt32(d.Substring(15, 2)), (uint)Convert.ToInt32(d.Substring(18, 4)));
                    break;
            }
        }

        public Serialdate(uint d, uint h, uint j)
        {
            m_Julian = getJulianDay(d, h, j);
        }

        public Serialdate(uint j)
        {
            m_Julian = j;
        }

        public Serialdate()
        {
            m_Julian = 0u;
        }

        public uint GetDay()
        {
            toGregorian(out var d, out var h, out var j);
            return h;
        }

        public uint GetMonth()
        {
            toGregorian(out var d, out var h, out var j);
            return d;
        }

        public uint GetYear()
        {
            toGregorian(out var d, out var h, out var j);
            return j;
        }

        public uint GetSerialDate()
        {
            return m_Julian;
        }

        /// <summary>
        /// Example: 1 h, 2 min, 3 s, 4 ms gives 62 * 60000 + 3000 + 4 = 3723004.
        /// </summary>
        public static uint MillisecondsOfDay(uint h, uint m, uint s, uint ms)
        {
            return (h * 60 + m) * 60 * 1000 + s * 1000 + ms;
        }

        /// <summary>
        /// Counts months from March so the leap day falls at the end of a year, then adds day,
        /// whole years, whole centuries and a fixed offset. Example (d, m, y) = (1, 1, 2000)
        /// becomes month 10 of 1999, and 1 + 36159 + 306 + 693960 + 1721119 = 2451545. Years 0 to
        /// 99 are taken as 1900 to 1999; an invalid date returns 0.
        /// </summary>
        private static uint getJulianDay(uint d, uint m, uint y)
        {
            if (y <= 99)
            {
                y += 1900;
            }
            if (!isDayWithinMonth(m, d, y))
            {
                return 0u;
            }
            if (m > 2)
            {
                m -= 3u;
            }
            else
            {
                m += 9u;
                y--;
            }
            uint num = y / 100;
            return ((uint)(d + ((y - num * 100) * 1461 >> 2) + (m * 153 + 2) / 5) + ((num * 146097) >> 2)) + 1721119;
        }

        /// <summary>
        /// Month 0 wraps to a large uint in month - 1, so it fails the range test just as 13 does.
        /// Leap years are divisible by 4 but not by 100, or by 400, so day 29 of month 2 is
        /// rejected for 1900 and accepted for 2000.
        /// </summary>
        private static bool isDayWithinMonth(uint month, uint day, uint year)
        {
            if (day == 0)
            {
                return false;
            }
            if (month - 1 > 11)
            {
                return false;
            }
            uint num = (uint)DaysInMonth[(int)month - 1];
            if ((((year & 3) == 0) && ((year % 100) != 0)) || ((year % 400) == 0))
            {
                if (month == 2)
                {
                    num++;
                }
            }
            return day <= num;
        }

        private static bool isLeapYear(uint year)
        {
            if (((((uint)((int)year & 3) == 0) && (year % 100 != 0)) || (year % 400 == 0)))
            {
                return true;
            }
            return false;
        }

        private static bool isIndexOfMonth(uint m)
        {
            if (m - 1u > 11)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Out parameters come back as month, day, year, which is why GetDay returns h and GetMonth
        /// returns d. The March-based month index is mapped back, with January and February moving
        /// to the next year; a stored number of 0 yields 0 for all three.
        /// </summary>
        private void toGregorian(out uint d, out uint h, out uint j)
        {
            j = (d = (h = 0));
            uint num = m_Julian;
            if (num != 0)
            {
                uint num2 = (num - 1721119) * 4;
                uint num3 = (num2 - 1) / 146097u;
                j = num3;
                uint num4 = ((num2 - num3 * 146097 - 1) >> 2) * 4;
                uint num5 = (num4 + 3) / 1461u;
                uint num6 = ((num4 - num5 * 1461 + 7) >> 2) * 5;
                uint num7 = (num6 - 3) / 153u;
                d = num7;
                h = (num6 - num7 * 153 + 2) / 5u;
                j = j * 100 + num5;
                uint num8 = d;
                if (num8 < 10)
                {
                    d = num8 + 3;
                }
                else
                {
                    d = num8 - 9;
                    j++;
                }
            }
        }
    }
}
