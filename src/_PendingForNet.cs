// Members of classes that other issues bring into the build (TelnoNex, KochavaUtil,
// UrlReplaceModel: first-commit files still out; AccountUtil, UtilUserData: own classes not yet written), as far as the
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

public class AccountUtil
{
    public static int AccountRid { get { return 0; } }
}

public class UtilUserData
{
    public static int GetUserId() { return BinDatabase.UserId; }
    public static bool HasAd() { return false; }
    public static bool IsNewhandGuiding() { return false; }
}

public class UrlReplaceModel
{
    public static BACKSTAGE_SELECT_TYPE BACKSTAGE_SELECT = BACKSTAGE_SELECT_TYPE.invalid;
}
