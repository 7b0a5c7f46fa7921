/*
 * Checks that LogManager keeps entries in call order and that LOG_REGEX splits the joined log into
 * type, Unix time and text groups. A message with a line break still forms a single match, with
 * the break kept inside group 3.
 */
using System.Text.RegularExpressions;
using Xunit;

public class LogManagerTests
{
    [Fact]
    public void LogsComeBackInOrderAndMatchTheRegex()
    {
        LogManager.CBLog(CB_LOG_TYPE.LOADING, "sdk_init", null, true, true);
        LogManager.DebugLog("line one\nline two");
        MatchCollection ms = LogManager.LOG_REGEX.Matches(LogManager.Instance.GetAllLog());
        Assert.Equal(2, ms.Count);
        Assert.Equal(((int)LOG_TYPE.CB_LOG).ToString(), ms[0].Groups[1].Value);
        Assert.Contains("sdk_init", ms[0].Groups[3].Value);
        Assert.Equal(((int)LOG_TYPE.DEBUG_LOG).ToString(), ms[1].Groups[1].Value);
        Assert.Equal("line one\nline two", ms[1].Groups[3].Value);
        // The time group must fall within the last 60 seconds of TimerManager's clock.
        Assert.InRange(long.Parse(ms[1].Groups[2].Value), TimerManager.UnixTime() - 60, TimerManager.UnixTime());
    }
}
