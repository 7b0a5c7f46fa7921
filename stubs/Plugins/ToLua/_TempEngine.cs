// TEMPORARY stand-in for the engine pieces ToLua needs, until the real engine stand-in is merged.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class Object { }
    public class Component : Object { public GameObject gameObject; }
    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public class GameObject : Object
    {
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            MethodInfo m = typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
                m.Invoke(c, null);
            return c;
        }
    }
    public static class Debug
    {
        public static void Log(object m) { Console.WriteLine(m); }
        public static void LogError(object m) { Console.WriteLine("ERROR " + m); }
    }
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }
    public class TextAsset : Object { public byte[] bytes; }
    public static class Resources
    {
        public static string root;
        public static T Load<T>(string path) where T : Object
        {
            string f = root == null ? null : System.IO.Path.Combine(root, path + ".bytes");
            if (f == null || !System.IO.File.Exists(f)) return null;
            return new TextAsset { bytes = System.IO.File.ReadAllBytes(f) } as T;
        }
    }
}
