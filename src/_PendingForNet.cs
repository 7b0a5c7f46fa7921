// Members of classes that other issues bring into the build (Util, TelnoNex, KochavaUtil, SvrMetaManager:
// first-commit files still out; AccountUtil, UtilUserData: own classes not yet written), as far as the
// networking files call them. The issue that brings the real class in deletes its part here.
using UnityEngine;

public class Util
{
    public static string GetOS() { return WWW.EscapeURL(SystemInfo.operatingSystem.Replace(" ", "_").Replace("\n", "_")); }
    public static string GetDevice() { return WWW.EscapeURL(SystemInfo.deviceModel.Split(',')[0].Replace(" ", "_").Replace("\n", "_")); }
    public static string GetDeviceId() { return SystemInfo.deviceUniqueIdentifier; }
    public static string GetAdvertiseId() { return GetDeviceId(); }
    public static string GetPlatform() { return "android"; }
}

public partial class TelnoNex
{
    public static void BuglyLog(string str) { BuglyAgent.PrintLog(LogSeverity.LogWarning, str); }
}

public class KochavaUtil
{
    public static string GetKochavaDid() { return string.Empty; }
}

public class SvrMetaManager
{
    public static string MetaVersion { get; set; }
}

public class AccountUtil
{
    public static int AccountRid { get { return 0; } }
}

public class UtilUserData
{
    public static bool HasAd() { return false; }
    public static bool IsNewhandGuiding() { return false; }
}
