// Stand-in for the Bugly crash-report SDK (BuglyAgent, LogSeverity): it only records the calls.
using System;
using System.Collections.Generic;

public enum LogSeverity
{
    LogWarning,
    LogError,
    LogException
}

public static class BuglyAgent
{
    // One entry per call, "Method(arg1,arg2,...)", so tests can see what was reported.
    public static readonly List<string> s_calls = new List<string>();

    static void Record(string method, params object[] args)
    {
        lock (s_calls)
        {
            s_calls.Add(method + "(" + string.Join(",", args) + ")");
        }
    }

    public static void ConfigDebugMode(bool enable) { Record("ConfigDebugMode", enable); }
    public static void ConfigAutoQuitApplication(bool auto_quit) { Record("ConfigAutoQuitApplication", auto_quit); }
    public static void ConfigDefault(string channel, string version, string user, long delay) { Record("ConfigDefault", channel, version, user, delay); }
    public static void ConfigAutoReportLogLevel(LogSeverity level) { Record("ConfigAutoReportLogLevel", level); }
    public static void InitWithAppId(string app_id) { Record("InitWithAppId", app_id); }
    /// <summary>
    /// Registers no log handler, unlike the real agent, so Unity exceptions are never reported
    /// automatically.
    /// </summary>
    public static void EnableExceptionHandler() { Record("EnableExceptionHandler"); }
    public static void _UnregisterExceptionHandler() { Record("_UnregisterExceptionHandler"); }

    public static void PrintLog(LogSeverity level, string format, params object[] args)
    {
        Record("PrintLog", level, args == null || args.Length == 0 ? format : string.Format(format, args));
    }

    public static void ReportException(Exception e, string message) { Record("ReportException", e == null ? "null" : e.GetType().Name, message); }
    public static void ReportException(string name, string message, string stack_trace) { Record("ReportException", name, message, stack_trace); }
}
