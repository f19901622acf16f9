/*
 * Checks the free-text date parser and the JSON helper. Every parse call shares one isFindTime
 * flag, which the parser sets to say whether the text held a time. Expected times are built from
 * DateTime.Today, so the asserts hold on any date.
 */
using System;
using Xunit;

namespace sellario.Tests
{
    public class FunctionTests
    {
        [Fact]
        public void taskContentTimeFormatReadsEachPatternKind()
        {
            bool isFindTime = false;
            DateTime today = DateTime.Today;
            // Monday of the current week. DayOfWeek counts Sunday as 0, so (d + 6) % 7 is the
            // number of days since Monday: Sunday gives 6 and Monday gives 0.
            DateTime monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));

            Assert.Equal(today.AddDays(1).AddHours(15).AddMinutes(30), Function.taskContentTimeFormat("明天下午3点半 开会", ref isFindTime));
            Assert.True(isFindTime);
            // "Next Tuesday" is this Monday plus 7 days plus 1 day, at 09:00.
            Assert.Equal(monday.AddDays(8).AddHours(9), Function.taskContentTimeFormat("下周二早上9点 周会", ref isFindTime));
            Assert.Equal(new DateTime(today.Year, 5, 20, 10, 5, 0), Function.taskContentTimeFormat("5月20号10点5分 交报告", ref isFindTime));
            Assert.Equal(today.AddDays(2).AddHours(10), Function.taskContentTimeFormat("后天上午十点 面试", ref isFindTime));

            TimeSpan ahead = Function.taskContentTimeFormat("两小时后 回电话", ref isFindTime) - DateTime.Now;
            Assert.True(isFindTime);
            Assert.InRange(ahead.TotalMinutes, 119, 121);

            // Text with no time phrase clears the flag and returns about the current time.
            DateTime noTime = Function.taskContentTimeFormat("写周报", ref isFindTime);
            Assert.False(isFindTime);
            Assert.InRange((DateTime.Now - noTime).TotalSeconds, 0, 5);
        }

        [Fact]
        public void jsonToObjectGivesNullForTextThatIsNotJson()
        {
            Assert.Null(Function.JsonToObject<BaseContent>("not json"));
            Assert.Equal("TRUE", Function.JsonToObject<BaseContent>("{\"result\":\"TRUE\"}").Result);
        }
    }
}
