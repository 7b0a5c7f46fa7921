// TEMPORARY until the engine stand-in and shared core are on main.
using System;
namespace UnityEngine
{
    public static class Mathf
    {
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int Min(int a, int b) { return a < b ? a : b; }
    }
    public static class Application
    {
        public static string persistentDataPath { get { return Environment.GetEnvironmentVariable("UNITY_APP_DIR") + "/persistent"; } }
    }
}
namespace UnityEngine.UI { }
public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }
    public JSONObject(Type t) { }
    public void AddField(JSONObject o) { }
    public void AddField(int i) { }
    public void AddField(string name, JSONObject o) { }
    public JSONObject this[int i] { get { return null; } }
    public JSONObject this[string s] { get { return null; } }
}
