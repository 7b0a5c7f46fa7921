// Members of classes that other issues bring into the build (TelnoNex, KochavaUtil: first-commit files still out;
// UtilUserData: own class not yet written), as far as the
// networking files call them. The issue that brings the real class in deletes its part here.
using UnityEngine;

public partial class TelnoNex
{
    public static void BuglyLog(string str) { BuglyAgent.PrintLog(LogSeverity.LogWarning, str); }
    public static void TrackMATAction(int mat_event_type) { }  // the real one passes the event to the analytics SDKs
}

public class KochavaUtil
{
    public static string GetKochavaDid() { return string.Empty; }
}

public class UtilUserData
{
    public static int GetUserId() { return BinDatabase.UserId; }
    public static bool HasAd() { return false; }
    public static bool IsNewhandGuiding() { return false; }
}
