/*
 * Holds a product activation record; ConvertToDate reads a type-1 activation value as a date
 * ending at 23:59:59, and otherwise returns DateTime.MinValue.
 */
using System;

namespace WebCommu
{
    [Serializable]
    public class ProductActivateInfo
    {
        public int m_PID;
        public string m_Code;
        public string m_PhoneNum;
        public int m_ActType;
        public int m_ActValue;

        public ProductActivateInfo()
        {
            m_PID = -1;
            m_PhoneNum = "";
            m_Code = "";
            m_ActType = 0;
            m_ActValue = 0;
        }

        public DateTime ConvertToDate()
        {
            if (m_ActType != 1)
            {
                return DateTime.MinValue;
            }

            // Digits split as yyyymmdd: 30000229 gives y 3000, m2 2, d 29, and 3000 has 28
            // February days, so MinValue. The year and month checks run before DaysInMonth, which
            // would throw on them.
            int d = m_ActValue % 100;
            int m = ((m_ActValue - d) / 100);
            int m2 = m % 100;
            int y = (m - m2) / 100;
            if (y < 1900 || y > 4000 || m2 < 1 || m2 > 12 || d < 1 || d > DateTime.DaysInMonth(y, m2))
            {
                return DateTime.MinValue;
            }

            return new DateTime(y, m2, d, 23, 59, 59);
        }
    }
}
