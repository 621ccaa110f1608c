/*
 * Builds a PeriodCalc over in-memory tables of monthly or four-week periods. It checks that named
 * range functions, lookups by id, date and quarter text, expression templates and quarter
 * boundaries give the expected quoted period ids and dates. The last test checks clock-based
 * calendar ranges against DateTime.Today.
 */
using System;
using WelraTro.Reporting.Period;
using WelraTro.Toolkit;
using Xunit;

namespace WelraTro.Tests.Reporting
{
    public class PeriodTests
    {
        // Monthly periods from April 2019 to March 2022; the fiscal year starts in April.
        private static PeriodCalc CreateCalc()
        {
            var entries = new PeriodEntries(new[] { "Period.Id", "Period.Index" });
            for (int i = 0; i < 36; i++)
            {
                // Each entry ends 2 ms before the next one starts and has a yyyyMM id. Its fiscal
                // year rolls over in April and its fiscal period is (month + 8) % 12 + 1, so April
                // 2019 is fiscal year 2020, period 1, and March 2020 is fiscal year 2020, period
                // 12.
                var start = new DateTime(2019, 4, 1).AddMonths(i);
                entries.Insert(i, new PeriodEntry(i, start, start.AddMonths(1).AddMilliseconds(-2), start.ToString("yyyyMM"),
                    start.Month >= 4 ? start.Year + 1 : start.Year, (start.Month + 8) % 12 + 1));
            }
            // The single YTD expression has an empty [] slot, and the GetFunction assertion below
            // expects the period id to fill it.
            return new PeriodCalc(entries, new[] { new NameValueItem<string>("YTD", "[Period].[Id] <= []") });
        }

        [Theory]
        [InlineData("YearToDate", "'202101':'202103'")]
        [InlineData("FiscYearToDate", "'202004':'202103'")]
        [InlineData("LastYearToDate", "'201904':'202003'")]
        [InlineData("FiscWholeYear", "'202004':'202103'")]
        public void PeriodFunctionsGiveRanges(string function, string periods)
        {
            // Finds the public method whose name matches the data row exactly and calls it with
            // 202103, the last month of fiscal year 2021. FiscYearToDate and FiscWholeYear
            // therefore both span April 2020 to March 2021, while YearToDate stays inside the
            // calendar year.
            var interval = (IInterval)typeof(PeriodCalc).GetMethod(function).Invoke(CreateCalc(), new object[] { "202103" });
            Assert.Equal(periods, interval.Periods);
        }

        [Fact]
        public void GetPeriodByIdDateAndExpression()
        {
            var calc = CreateCalc();
            // One year back from 202103 is expected to be the 202003 entry, and ToString wraps the
            // id in single quotes.
            Assert.Equal("'202003'", calc.GetPeriod("202103").AddYears(-1).ToString());
            // Any date between a period's start and end should resolve to that period, so 14
            // February 2021 gives 202102.
            Assert.Equal("'202102'", calc.GetPeriod(new DateTime(2021, 2, 14)).ToString());
            // Quarter text such as 2020q3 gives a range whose Dates are quoted yyyy-MM-dd bounds
            // and whose Periods are the first and last ids.
            Assert.Equal("'2020-07-01':'2020-09-30'", calc.GetRange("2020q3").Dates);
            Assert.Equal("'202007':'202009'", calc.GetRange("2020q3").Periods);
            Assert.Equal("[Period].[Id] <= 202005", calc.GetFunction("ytd", "202005"));
        }

        [Fact]
        public void TemplateTokensCallThePeriodCalc()
        {
            var calc = CreateCalc();
            // Tokens in braces call PeriodCalc members by name, and any text around the token is
            // kept, as the x and y in the second assertion show.
            Assert.Equal("'202003'", calc.GetValue("{PeriodCalc.GetPeriod(202103).AddYears(-1)}").ToString());
            Assert.Equal("x '202004':'202103' y", calc.GetValue("x {PeriodCalc.FiscYearToDate(202103).Periods} y"));
        }

        [Fact]
        public void ThirteenthPeriodStartsTheFourthQuarter()
        {
            // Two fiscal years of 13 four-week periods each.
            var entries = new PeriodEntries(new[] { "Period.Id", "Period.Index" });
            for (int i = 0; i < 26; i++)
            {
                var start = new DateTime(2021, 1, 4).AddDays(28 * i);
                // The id joins the year to the two-digit period, so i = 12 gives 202113 and i = 13
                // starts the next year at 202201.
                entries.Insert(i, new PeriodEntry(i, start, start.AddDays(28).AddMilliseconds(-2), (2021 + i / 13) + (i % 13 + 1).ToString("00"), 2021 + i / 13, i % 13 + 1));
            }
            var calc = new PeriodCalc(entries, new NameValueItem<string>[0]);
            // With 13 periods in a year, the fourth quarter is expected to hold four of them, 10
            // through 13.
            Assert.Equal("'202110'", calc.GetPeriod("202113").QuarterStart.ToString());
            Assert.Equal("'202110':'202113'", calc.GetPeriod("202113").WholeQuarter.Periods);
        }

        [Fact]
        public void CalendarRangesFollowTheClock()
        {
            var today = DateTime.Today;
            var thisMonth = new DateTime(today.Year, today.Month, 1);
            var lastMonth = new PeriodInterval(PeriodRange.LastMonth);
            Assert.Equal(thisMonth.AddMonths(-1), lastMonth.StartDate);
            // EndDate is expected to fall within the last second of the previous month, so adding
            // one second lands on the first day of this month.
            Assert.Equal(thisMonth, lastMonth.EndDate.AddSeconds(1).Date);
            // DayOfWeek counts Sunday as 0, so this expects weeks to start on Sunday.
            Assert.Equal(today.AddDays(-(int)today.DayOfWeek), new PeriodCalculator().GetPeriod(PeriodRange.ThisWeek).StartDate);
        }
    }
}
