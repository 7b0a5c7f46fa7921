// Stand-in for ToLua's LuaClient, LuaLooper, LuaFileUtils and LuaResLoader (engine not available).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LuaInterface
{
    public class LuaFileUtils
    {
        static LuaFileUtils s_instance;

        public static LuaFileUtils Instance
        {
            get { return s_instance ?? new LuaFileUtils(); }
            set { s_instance = value; }
        }

        protected List<string> searchPaths = new List<string>();

        public LuaFileUtils()
        {
            s_instance = this;
        }

        public void AddSearchPath(string path)
        {
            if (!searchPaths.Contains(path))
                searchPaths.Add(path);
        }

        // fileName relative to a search path (or rooted), ".lua" added when missing; null when not found.
        public virtual byte[] ReadFile(string fileName)
        {
            if (!fileName.EndsWith(".lua"))
                fileName += ".lua";
            if (Path.IsPathRooted(fileName))
                return File.Exists(fileName) ? File.ReadAllBytes(fileName) : null;
            foreach (string dir in searchPaths)
            {
                string path = Path.Combine(dir, fileName);
                if (File.Exists(path))
                    return File.ReadAllBytes(path);
            }
            return null;
        }
    }

    // Falls back to Resources: "Main.lua" is the TextAsset Resources/Lua/Main.lua(.bytes).
    public class LuaResLoader : LuaFileUtils
    {
        public override byte[] ReadFile(string fileName)
        {
            byte[] b = base.ReadFile(fileName);
            if (b != null)
                return b;
            if (!fileName.EndsWith(".lua"))
                fileName += ".lua";
            TextAsset text = Resources.Load<TextAsset>("Lua/" + fileName);
            return text == null ? null : text.bytes;
        }
    }

    // tolua.lua's frame events are absent here; the looper only marks the object that owns the Lua loop.
    public class LuaLooper : MonoBehaviour
    {
        public LuaState luaState = null;
    }

    public class LuaClient : MonoBehaviour
    {
        public static LuaClient Instance { get; protected set; }

        protected LuaState luaState = null;
        protected LuaLooper loop = null;

        protected virtual LuaFileUtils InitLoader()
        {
            return LuaFileUtils.Instance;
        }

        // LuaBinder is generated into the game's own assembly, so it is reached by name.
        protected virtual void Bind()
        {
            Type binder = Type.GetType("LuaBinder, Assembly-CSharp");
            if (binder != null)
                binder.GetMethod("Bind").Invoke(null, new object[] { luaState });
        }

        protected virtual void StartMain()
        {
            luaState.DoFile("Main.lua");
            CallMain();
        }

        protected virtual void CallMain()
        {
            LuaFunction main = luaState.GetFunction("Main");
            main.Call();
            main.Dispose();
        }

        /// <summary>
        /// Unlike ToLua's Awake, this one opens no standard libraries, loads no Lua files and never
        /// calls luaState.Start; Main.lua is run and Main is called at once, inside Awake.
        /// </summary>
        protected void Awake()
        {
            Instance = this;
            InitLoader();
            luaState = new LuaState();
            Bind();
            loop = gameObject.AddComponent<LuaLooper>();
            loop.luaState = luaState;
            StartMain();
        }

        protected void OnApplicationQuit()
        {
            CloseLua();
        }

        protected void OnDestroy()
        {
            CloseLua();
        }

        void CloseLua()
        {
            if (luaState != null)
                luaState.Dispose();
            luaState = null;
            if (Instance == this)
                Instance = null;
        }
    }
}
