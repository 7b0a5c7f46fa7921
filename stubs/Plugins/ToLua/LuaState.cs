// Stand-in for ToLua's LuaState (engine not available): real Lua 5.4 through KeraLua, classes as tables with metatables.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    public class LuaState : IDisposable
    {
        // Every C# function reaches Lua as a dispatcher closure wrapped by wrap(): on failure the dispatcher
        // returns (E, message) and the wrapper raises it, so lua_error never unwinds C# frames.
        const string Boot = @"
local E, gc, tostr, call, load = ...
local error, rawget, tostring, setmetatable = error, rawget, tostring, setmetatable
local function chk(a, ...)
    if a == E then error((...), 2) end
    return a, ...
end
local function wrap(f)
    return function(...) return chk(f(...)) end
end
tostr, call = wrap(tostr), wrap(call)
table.insert(package.searchers, 2, wrap(load))
local function class(cls, get, set, base, name)
    cls['.get'], cls['.set'], cls['.base'] = get, set, base
    local function index(o, k)
        local c = cls
        repeat
            local v = rawget(c, k)
            if v ~= nil then return v end
            v = rawget(c, '.get')[k]
            if v then return v(o) end
            c = rawget(c, '.base')
        until c == nil
    end
    local function newindex(o, k, v)
        local c = cls
        repeat
            local s = rawget(c, '.set')[k]
            if s then return s(o, v) end
            c = rawget(c, '.base')
        until c == nil
        error('field or property ' .. tostring(k) .. ' does not exist or is read-only', 2)
    end
    cls.__index, cls.__newindex, cls.__gc = index, newindex, gc
    cls.__tostring = cls.__tostring or tostr
    setmetatable(cls, { __index = index, __newindex = newindex })
    _G[name] = cls
end
return wrap, class, setmetatable({}, { __mode = 'v' }), { __gc = gc, __tostring = tostr, __call = call }
";

        static readonly Dictionary<IntPtr, LuaState> s_states = new Dictionary<IntPtr, LuaState>();
        static readonly List<LuaCSFunction> s_funcs = new List<LuaCSFunction>();
        static readonly Dictionary<LuaCSFunction, int> s_func_ids = new Dictionary<LuaCSFunction, int>();
        static readonly KeraLua.LuaFunction s_dispatch = Dispatch;
        static readonly KeraLua.LuaFunction s_collect = Collect;
        static readonly IntPtr s_sentinel = new IntPtr(1);
        [ThreadStatic] internal static string s_error;

        internal Lua L;
        readonly int m_wrap, m_class, m_ubox, m_generic;
        readonly Dictionary<Type, int> m_classes = new Dictionary<Type, int>();
        readonly Dictionary<Type, int> m_metatables = new Dictionary<Type, int>();
        readonly Dictionary<object, IntPtr> m_obj_to_ud = new Dictionary<object, IntPtr>(new Identity());
        readonly Dictionary<IntPtr, object> m_ud_to_obj = new Dictionary<IntPtr, object>();
        int m_top;
        Type m_type, m_base;
        string m_name;

        public LuaState()
        {
            // The true argument opens Lua's standard libraries. ToLua itself runs on LuaJIT, a Lua
            // 5.1 dialect, so scripts here follow Lua 5.4 rules instead. For example, module
            // loaders live in package.searchers rather than package.loaders, and integers are kept
            // apart from floats.
            L = new Lua(true);
            L.Encoding = Encoding.UTF8;
            lock (s_states)
                s_states[L.Handle] = this;
            L.LoadString(Boot, "=tolua");
            L.PushLightUserData(s_sentinel);
            L.PushCFunction(s_collect);
            PushRaw(ToLua.op_ToString);
            PushRaw(ToLua.CallObject);
            PushRaw(LoadModule);
            if (L.PCall(5, 4, 0) != LuaStatus.OK)
                throw new LuaException(L.ToString(-1, false));
            m_generic = L.Ref(LuaRegistry.Index);
            m_ubox = L.Ref(LuaRegistry.Index);
            m_class = L.Ref(LuaRegistry.Index);
            m_wrap = L.Ref(LuaRegistry.Index);
        }

        internal static LuaState Get(IntPtr l)
        {
            LuaState s;
            lock (s_states)
                if (s_states.TryGetValue(l, out s))
                    return s;
            IntPtr main = Lua.FromIntPtr(l).MainThread.Handle;
            lock (s_states)
                s_states.TryGetValue(main, out s);
            return s;
        }

        public void Dispose()
        {
            if (L == null)
                return;
            IntPtr h = L.Handle;
            L.Dispose();
            lock (s_states)
                s_states.Remove(h);
            L = null;
        }

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            m_top = L.GetTop();
            m_type = t;
            m_base = baseType;
            m_name = name ?? t.Name;
            L.NewTable();
            L.NewTable();
            L.NewTable();
        }

        public void BeginEnum(Type t)
        {
            BeginClass(t, null);
        }

        public void RegFunction(string name, LuaCSFunction func)
        {
            L.PushString(name);
            PushFunction(func);
            L.RawSet(m_top + 1);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            if (get != null)
            {
                L.PushString(name);
                PushFunction(get);
                L.RawSet(m_top + 2);
            }
            if (set != null)
            {
                L.PushString(name);
                PushFunction(set);
                L.RawSet(m_top + 3);
            }
        }

        public void RegConstant(string name, double value)
        {
            L.PushString(name);
            L.PushNumber(value);
            L.RawSet(m_top + 1);
        }

        public void EndClass()
        {
            int base_ref;
            L.RawGetInteger(LuaRegistry.Index, m_class);
            for (int i = 1; i <= 3; i++)
                L.PushCopy(m_top + i);
            if (m_base != null && m_classes.TryGetValue(m_base, out base_ref))
                L.RawGetInteger(LuaRegistry.Index, base_ref);
            else
                L.PushNil();
            // The Boot class function stores the class table as the global of this name, by
            // default the bare type name. ToLua instead puts each class into the module table
            // opened with BeginModule, so a class under UnityEngine is reached there as
            // UnityEngine.Name rather than as a global.
            L.PushString(m_name);
            if (L.PCall(5, 0, 0) != LuaStatus.OK)
                throw new LuaException(L.ToString(-1, false));
            L.PushCopy(m_top + 1);
            m_classes[m_type] = L.Ref(LuaRegistry.Index);
            m_metatables.Clear();
            L.SetTop(m_top);
        }

        public void EndEnum()
        {
            EndClass();
        }

        public object[] DoString(string chunk, string chunkName = "LuaState.DoString")
        {
            return DoBuffer(Encoding.UTF8.GetBytes(chunk), chunkName);
        }

        public object[] DoFile(string fileName)
        {
            byte[] b = LuaFileUtils.Instance.ReadFile(fileName);
            if (b == null)
                throw new LuaException("cannot open " + fileName);
            return DoBuffer(b, "@" + fileName);
        }

        public LuaFunction GetFunction(string name, bool beLogMiss = true)
        {
            int r = GetRef(name, LuaType.Function, beLogMiss);
            return r > 0 ? new LuaFunction(this, r) : null;
        }

        public LuaTable GetTable(string name, bool beLogMiss = true)
        {
            int r = GetRef(name, LuaType.Table, beLogMiss);
            return r > 0 ? new LuaTable(this, r) : null;
        }

        int GetRef(string name, LuaType type, bool beLogMiss)
        {
            L.PushGlobalTable();
            foreach (string key in name.Split('.'))
            {
                if (L.Type(-1) != LuaType.Table)
                    break;
                L.PushString(key);
                L.RawGet(-2);
                L.Remove(-2);
            }
            if (L.Type(-1) == type)
                return L.Ref(LuaRegistry.Index);
            L.Pop(1);
            if (beLogMiss)
                Debugger.LogError("Lua " + type.ToString().ToLower() + " " + name + " not exists");
            return 0;
        }

        object[] DoBuffer(byte[] b, string chunkName)
        {
            int top = L.GetTop();
            if (Load(L, b, chunkName) != LuaStatus.OK)
            {
                string e = L.ToString(-1, false);
                L.SetTop(top);
                throw new LuaException(e);
            }
            return PCall(top, 0);
        }

        internal static LuaStatus Load(Lua l, byte[] b, string chunkName)
        {
            if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF)
                b = b.AsSpan(3).ToArray();
            return l.LoadBuffer(b, chunkName);
        }

        // Calls the function under its nargs arguments above top, in protected mode; a Lua error becomes a LuaException.
        internal object[] PCall(int top, int nargs)
        {
            if (L.PCall(nargs, -1, 0) != LuaStatus.OK)
            {
                string e = L.ToString(-1, false) ?? "(error object is a " + L.TypeName(-1) + " value)";
                L.SetTop(top);
                throw new LuaException(e);
            }
            object[] r = new object[L.GetTop() - top];
            for (int i = 0; i < r.Length; i++)
                r[i] = ToLua.ToObject(L.Handle, top + 1 + i);
            L.SetTop(top);
            return r;
        }

        internal void Unref(int reference)
        {
            if (L != null)
                L.Unref(LuaRegistry.Index, reference);
        }

        void PushRaw(LuaCSFunction func)
        {
            int id;
            lock (s_funcs)
            {
                if (!s_func_ids.TryGetValue(func, out id))
                {
                    id = s_funcs.Count;
                    s_funcs.Add(func);
                    s_func_ids[func] = id;
                }
            }
            L.PushInteger(id);
            L.PushCClosure(s_dispatch, 1);
        }

        internal void PushFunction(LuaCSFunction func)
        {
            L.RawGetInteger(LuaRegistry.Index, m_wrap);
            PushRaw(func);
            L.PCall(1, 1, 0);
        }

        static int Dispatch(IntPtr l)
        {
            Lua lua = Lua.FromIntPtr(l);
            LuaCSFunction f;
            lock (s_funcs)
                f = s_funcs[(int)lua.ToInteger(Lua.UpValueIndex(1))];
            string err;
            try
            {
                s_error = null;
                int n = f(l);
                err = s_error;
                if (err == null)
                    return n;
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            s_error = null;
            lua.SetTop(0);
            lua.PushLightUserData(s_sentinel);
            lua.PushString(err);
            return 2;
        }

        static int Collect(IntPtr l)
        {
            LuaState s = Get(l);
            object o;
            IntPtr ud = Lua.FromIntPtr(l).ToUserData(1), cur;
            if (s != null && s.m_ud_to_obj.Remove(ud, out o) && s.m_obj_to_ud.TryGetValue(o, out cur) && cur == ud)
                s.m_obj_to_ud.Remove(o);
            return 0;
        }

        // package.searchers entry: require('a.b') loads a/b.lua through LuaFileUtils.
        static int LoadModule(IntPtr l)
        {
            Lua lua = Lua.FromIntPtr(l);
            string name = lua.ToString(1, false);
            byte[] b = LuaFileUtils.Instance.ReadFile(name.Replace('.', '/'));
            if (b == null)
            {
                lua.PushString("\n\tno file '" + name + "' in LuaFileUtils");
                return 1;
            }
            if (Load(lua, b, "@" + name) != LuaStatus.OK)
                return LuaDLL.luaL_throw(l, lua.ToString(-1, false));
            lua.PushString(name);
            return 2;
        }

        // Pushes the one userdata that stands for o in this state (a new one once the old was collected).
        internal void PushUserData(Lua l, object o)
        {
            IntPtr ud;
            if (m_obj_to_ud.TryGetValue(o, out ud))
            {
                l.RawGetInteger(LuaRegistry.Index, m_ubox);
                l.PushLightUserData(ud);
                l.RawGet(-2);
                l.Remove(-2);
                if (l.Type(-1) == LuaType.UserData)
                    return;
                l.Pop(1);
            }
            ud = l.NewUserData(1);
            l.RawGetInteger(LuaRegistry.Index, Metatable(o.GetType()));
            l.SetMetaTable(-2);
            m_obj_to_ud[o] = ud;
            m_ud_to_obj[ud] = o;
            l.RawGetInteger(LuaRegistry.Index, m_ubox);
            l.PushLightUserData(ud);
            l.PushCopy(-3);
            l.RawSet(-3);
            l.Pop(1);
        }

        internal object GetUserObject(IntPtr ud)
        {
            object o;
            return m_ud_to_obj.TryGetValue(ud, out o) ? o : null;
        }

        int Metatable(Type t)
        {
            int r;
            if (m_metatables.TryGetValue(t, out r))
                return r;
            r = m_generic;
            for (Type b = t; b != null; b = b.BaseType)
                if (m_classes.TryGetValue(b, out int c))
                {
                    r = c;
                    break;
                }
            return m_metatables[t] = r;
        }

        // Boxed values (enums, structs) share one userdata per value; reference types per instance.
        sealed class Identity : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b)
            {
                return a.GetType().IsValueType ? a.Equals(b) : ReferenceEquals(a, b);
            }

            public int GetHashCode(object o)
            {
                return o.GetType().IsValueType ? o.GetHashCode() : RuntimeHelpers.GetHashCode(o);
            }
        }
    }
}
