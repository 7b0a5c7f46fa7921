using UnityEngine;

namespace SimpleFramework
{
    /// <summary>
    /// 日志开关封装, logs through UnityEngine.Debug unless the matching flag closes it.
    /// </summary>
    public static class Debuger
    {
        public static bool s_log_close = false;
        public static bool s_logwarning_close = false;
        public static bool s_logerror_close = false;

        public static void Log(string log)
        {
            if (!s_log_close)
            {
                Debug.Log(log);
            }
        }

        public static void LogWarning(string log)
        {
            if (!s_logwarning_close)
            {
                Debug.LogWarning(log);
            }
        }

        public static void LogError(string log)
        {
            if (!s_logerror_close)
            {
                Debug.LogError(log);
            }
        }
    }
}

namespace Debugger
{
    // LogUtil.cs has `using Debugger;` and uses nothing from it: a namespace only exists in C# if it holds a type.
    internal static class DebuggerNamespace { }
}
