// TEMPORARY (net branch): minimal engine/shared pieces until main has the real ones. Delete before the final commit.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object { }
    public class Component : Object { public GameObject gameObject; }
    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator e) { return null; }
        public void StopAllCoroutines() { }
    }
    public class Coroutine { }
    public class WaitForSeconds { public WaitForSeconds(float s) { } }
    public class GameObject : Object { public T AddComponent<T>() where T : Component, new() { T t = new T(); t.gameObject = this; return t; } }
    public static class Time { public static float realtimeSinceStartup; }
    public static class Debug { public static void Log(object o) { } public static void LogError(object o) { } }
    public class WWW
    {
        public WWW(string url) { }
        public bool isDone; public string error; public byte[] bytes;
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }
    public struct Resolution { public int width, height; }
    public static class Screen { public static Resolution currentResolution; }
    public static class SystemInfo { public static int graphicsMemorySize, processorCount, systemMemorySize, processorFrequency; public static string operatingSystem = "", deviceModel = "", deviceUniqueIdentifier = ""; }
    public enum SystemLanguage { English }
    public enum RuntimePlatform { LinuxPlayer, OSXEditor }
    public static class Application { public static SystemLanguage systemLanguage; public static RuntimePlatform platform; }
}
namespace LitJson { class _Temp { } }
namespace LuaInterface { public class LuaByteBufferAttribute : Attribute { } }

public delegate void Callback();
public delegate void Callback<T>(T a);
public delegate void Callback<T, U>(T a, U b);
public static class Debuger { public static void Log(object o) { } public static void LogError(object o) { } public static void LogWarning(object o) { } }
public static class Const
{
    public static int GET_PARAM_LENGTH = 1024, MAIL_NUM_PER_PAGE = 20, CLIENT_AD_VERSION = 1;
    public static string s_server_url = "http://127.0.0.1/server", s_iap_url = "http://127.0.0.1/iap", s_static_url = "http://127.0.0.1/static",
        s_chat_url = "http://127.0.0.1/chat", m_rank_url = "http://127.0.0.1/rank", APP_ID = "1";
    public static bool WITH_ENCRYPT = false, IS_RELEASE = false;
    public static float CLIENT_VERSION = 1.0f;
}
public static class CB_LOG_TYPE { public const string OTHER = "other"; }
public class LogManager { public static void CBLog(string t, string l, string p = null, bool i = false, bool d = false) { } public static void LocalLog(string s) { } public static void DebugLog(string s) { } }
public static class GameUtil { public static bool IsPlaying = true; }
public class Manager { public static UnityEngine.GameObject GetManagerObj() { return new UnityEngine.GameObject(); } }
public class MsgManager { public static bool Broadcast(string m, Hashtable p) { return false; } }
public class TimerManager { public static long GameTime() { return 0; } public static void SetGameTime(long a, long b) { } }
public enum ConfigType { LanguageId, USE_QUICK_LOGIN, QUICK_LOGIN_KEY }
public class ConfigUtil { public static int GetIntField(ConfigType t) { return 0; } public static bool GetBoolField(ConfigType t) { return false; } }
public class BetterList<T> { List<T> l = new List<T>(); public int size { get { return l.Count; } } public T this[int i] { get { return l[i]; } } public void Add(T t) { l.Add(t); } public void RemoveAt(int i) { l.RemoveAt(i); } public void Clear() { l.Clear(); } }
public class JSONObject
{
    public JSONObject(byte[] b, bool x) { }
    public static bool IsValid(JSONObject o) { return true; }
    public bool HasField(string k) { return false; }
    public JSONObject this[string k] { get { return null; } }
    public float n;
}
public enum LogSeverity { LogError, LogWarning }
public static class BuglyAgent { public static void PrintLog(LogSeverity s, string m) { } }
