/*
 * The routing of TelnoNex.TrackMATAction to the analytics SDKs, and MATStat's once-a-day open
 * record, are checked through the call lists each SDK class keeps. Those lists are static and keep
 * earlier calls, so each test compares counts against values read at its start. The constructor
 * enables Kochava and sets user id 42; Dispose restores both and deletes the track file.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// The analytics: TelnoNex.TrackMATAction routes an event by its value; MATStat counts the first open of each day
public class AnalyticsTests : IDisposable
{
    /// <summary>
    /// File in persistent data where MATStat keeps the date of the last daily open.
    /// </summary>
    readonly string m_track_file = Util.GetPersistentDataPath() + "/track_info.txt";

    public AnalyticsTests()
    {
        Const.WITH_KOCHAVA = true;
        BinDatabase.UserId = 42;
    }

    public void Dispose()
    {
        Const.WITH_KOCHAVA = false;
        BinDatabase.UserId = 0;
        File.Delete(m_track_file);
    }

    // below 50: every SDK; 50-99: Facebook only; 100 and up: Kochava only
    [Fact]
    public void TrackMATActionReachesTheSdksOfItsRange()
    {
        // Baselines, because the static lists still hold earlier tests' calls.
        int apps = AppsFlyer.s_calls.Count, kochava = Kochava.Tracker.s_sent.Count, flurry = FlurryStat.s_calls.Count;
        // 13 is below 50, so it reaches every SDK as the BUY_50_GEMS purchase.
        TelnoNex.TrackMATAction(13);
        Assert.Equal("TrackAction(BUY_50_GEMS)", AppsFlyer.s_calls.Last());
        Assert.Equal("TrackFacebookEvent(BUY_50_GEMS)", FlurryStat.s_calls.Last());
        Kochava.Event purchase = Kochava.Tracker.s_sent.Last();
        Assert.Equal("IAP PURCHASE", purchase.name);
        Assert.Equal(4.99f, purchase.price);
        Assert.Equal("USD", purchase.currency);
        // The user id is sent as the string form of BinDatabase.UserId.
        Assert.Equal("42", purchase.userId);

        TelnoNex.TrackMATAction(57);
        TelnoNex.TrackMATAction(120);
        // AppsFlyer grew only by the call for 13; Flurry by the calls for 13 and 57; Kochava by
        // the calls for 13 and 120, with the value itself as the event name.
        Assert.Equal(apps + 1, AppsFlyer.s_calls.Count);
        Assert.Equal(flurry + 2, FlurryStat.s_calls.Count);
        Assert.Equal("TrackFacebookEvent(57)", FlurryStat.s_calls.Last());
        Assert.Equal(kochava + 2, Kochava.Tracker.s_sent.Count);
        Assert.Equal("120", Kochava.Tracker.s_sent.Last().name);

        Const.WITH_KOCHAVA = false;
        // With Kochava switched off, 120 reaches no SDK.
        TelnoNex.TrackMATAction(120);
        Assert.Equal(kochava + 2, Kochava.Tracker.s_sent.Count);
    }

    [Fact]
    public void DailyFirstOpenIsWrittenOncePerDay()
    {
        // The file holds the UTC date in long-date form.
        string today = DateTime.UtcNow.ToLongDateString();
        File.Delete(m_track_file);
        MATStat.TrackDailyFirstOpen();
        Assert.True(MATStat.DailyFirstLogin());
        Assert.Equal(today, File.ReadAllText(m_track_file).Trim());

        int apps = AppsFlyer.s_calls.Count;
        // A second open on the same day reports no first login.
        MATStat.TrackDailyFirstOpen();
        Assert.False(MATStat.DailyFirstLogin());

        // A different date in the file makes the next open the day's first; it rewrites today's
        // date and sends exactly one AppsFlyer call.
        File.WriteAllText(m_track_file, "an earlier day\n");
        MATStat.TrackDailyFirstOpen();
        Assert.True(MATStat.DailyFirstLogin());
        Assert.Equal(today, File.ReadAllText(m_track_file).Trim());
        Assert.Equal(apps + 1, AppsFlyer.s_calls.Count);
        Assert.Equal("TrackAction(DAILY_FIRST_OPEN)", AppsFlyer.s_calls.Last());
        Assert.Equal("DAILY_FIRST_OPEN", Kochava.Tracker.s_sent.Last().name);
    }
}
