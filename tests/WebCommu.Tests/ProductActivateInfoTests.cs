/*
 * Checks that ConvertToDate reads a type 1 value as a yyyyMMdd date and returns that day's last
 * second. For type 0 or a date that doesn't exist, it returns DateTime.MinValue.
 */
using System;
using WebCommu;
using Xunit;

namespace WebCommu.Tests
{
    public class ProductActivateInfoTests
    {
        [Theory]
        [InlineData(1, 20271231, "2027-12-31 23:59:59")]
        [InlineData(1, 20240229, "2024-02-29 23:59:59")]
        [InlineData(0, 20271231, null)]
        [InlineData(1, 20271301, null)]
        [InlineData(1, 20250230, null)]
        [InlineData(1, 20250229, null)]
        public void ConvertToDateReadsExpiryOrGivesMinValue(int actType, int actValue, string expected)
        {
            ProductActivateInfo info = new ProductActivateInfo();
            info.m_ActType = actType;
            info.m_ActValue = actValue;
            // A null expected value means DateTime.MinValue; for example 20250229 fails because
            // 2025 is not a leap year.
            DateTime want = expected == null ? DateTime.MinValue : DateTime.Parse(expected);
            Assert.Equal(want, info.ConvertToDate());
        }
    }
}
