/*
 * Tests for Util's number and time formatters and its transform lookups, each checked against
 * fixed inputs; the comma format is checked in both directions.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Util's formats and transform search
public class UtilTests
{
    [Theory]
    [InlineData(1234567, "1,234,567")]
    [InlineData(0, "0")]
    [InlineData(999, "999")]
    [InlineData(-1000, "-1,000")]
    public void LongValuesGetThousandsCommas(long value, string text)
    {
        // The same row feeds both directions, so parsing the comma text must give back the
        // original value, negatives included.
        Assert.Equal(text, Util.LongValueToCommaString(value));
        Assert.Equal(value, Util.CommaStringToLongValue(text));
    }

    [Fact]
    public void NumbersShortenWithTheirUnit()
    {
        // Below 1000 the value stays plain. Above it a unit suffix is used without trailing zeros:
        // 1500 gives "1.5k" and 2000000 gives "2m". The second argument sets the decimals, as in
        // "3.25b", and long.MaxValue yields "999.99t".
        Assert.Equal("999", Util.LongValueToString(999));
        Assert.Equal("1.5k", Util.LongValueToString(1500));
        Assert.Equal("2m", Util.LongValueToString(2000000));
        Assert.Equal("3.25b", Util.LongValueToString(3250000000, 2));
        Assert.Equal("999.99t", Util.LongValueToString(long.MaxValue));
    }

    [Fact]
    public void SecondsAndUnixTimesFormat()
    {
        // Hours are not folded into days (93600 seconds is "26:00:00"), and a negative input shows
        // as all zeros.
        Assert.Equal("01:01:01", Util.SecToHMS(3661));
        Assert.Equal("26:00:00", Util.SecToHMS(93600));
        Assert.Equal("00:00:00", Util.SecToHMS(-5));
        Assert.Equal("01:01", Util.SecToHM(3661));
        // A day count is added only when there is one: 90005 is 1 day, 1 hour and 5 seconds, while
        // 125 shows only minutes and seconds.
        Assert.Equal("1d 01:00:05", Util.SecToDHMS(90005));
        Assert.Equal("02:05", Util.SecToDHMS(125));
        Assert.Equal("1d1h1m1s", Util.SecToString(90061));
        Assert.Equal("0s", Util.SecToString(0));
        // The same second count goes through three date formats, each with its own field order and
        // separators.
        Assert.Equal("11/14/2023 22:13:20", Util.SecToYMDHMS(1700000000));
        Assert.Equal("2023.11.14 22:13:20", Util.GetYearMonthDayTime(1700000000));
        Assert.Equal("22:13", Util.GetHourTime(1700000000));
    }

    [Fact]
    public void TransformsAreFoundBreadthFirst()
    {
        Transform root = new GameObject("root").transform;
        Transform a = new GameObject("a").transform;
        a.SetParent(root);
        Transform deep = new GameObject("btn_x").transform;
        deep.SetParent(a);
        Transform near = new GameObject("btn_y").transform;
        near.SetParent(root);
        // Disabling "a" hides btn_x from the active-only search, but GetTrans still finds it.
        a.gameObject.SetActive(false);

        Assert.Same(deep, Util.GetTrans(root, "btn_x"));
        Assert.Null(Util.GetActiveTrans(root, "btn_x"));
        Assert.Same(near, Util.GetActiveTrans(root, "btn_y"));
        // The shallower btn_y comes before the deeper btn_x, which is breadth-first order; the
        // inactive branch is still searched.
        Assert.Equal(new List<Transform> { near, deep }, Util.GetAllTransContains(root, "btn_"));
        // The path lists one name per level, separated by commas.
        Assert.Same(deep, Util.GetTransByPath(root, "a,btn_x"));
        Assert.Null(Util.GetTrans(root, "none"));
        Object.Destroy(root.gameObject);
    }
}
