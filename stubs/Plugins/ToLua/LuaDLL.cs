// Stand-in for ToLua's LuaDLL, LuaTypes, LuaCSFunction, its attributes and Debugger (engine not available; Lua 5.4 through KeraLua).
using System;
using KeraLua;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr luaState);

    public enum LuaTypes
    {
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
    }

    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }

    public sealed class NoToLuaAttribute : Attribute { }

    public sealed class LuaByteBufferAttribute : Attribute { }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
    }

    public static class Debugger
    {
        public static void LogError(string msg)
        {
            UnityEngine.Debug.LogError(msg);
        }
    }

    // Never calls lua_error: luaL_throw and toluaL_exception leave the message for the dispatcher,
    // which hands it to the Lua-side trampoline that raises it; the check functions throw LuaException.
    public static class LuaDLL
    {
        static Lua S(IntPtr L)
        {
            return Lua.FromIntPtr(L);
        }

        public static LuaTypes lua_type(IntPtr L, int index) { return (LuaTypes)S(L).Type(index); }
        public static int lua_gettop(IntPtr L) { return S(L).GetTop(); }
        public static void lua_pushboolean(IntPtr L, bool value) { S(L).PushBoolean(value); }
        public static void lua_pushinteger(IntPtr L, long value) { S(L).PushInteger(value); }
        public static void lua_pushnumber(IntPtr L, double value) { S(L).PushNumber(value); }
        public static double lua_tonumber(IntPtr L, int index) { return S(L).ToNumber(index); }
        /// <summary>
        /// Pushes a plain Lua integer, where ToLua pushes its own int64 value.
        /// </summary>
        public static void tolua_pushint64(IntPtr L, long value) { S(L).PushInteger(value); }

        public static void lua_pushstring(IntPtr L, string value)
        {
            if (value == null)
                S(L).PushNil();
            else
                S(L).PushString(value);
        }

        public static void tolua_pushlstring(IntPtr L, byte[] str, int size)
        {
            byte[] b = str;
            if (size != str.Length)
            {
                b = new byte[size];
                Array.Copy(str, b, size);
            }
            S(L).PushBuffer(b);
        }

        public static double luaL_checknumber(IntPtr L, int index)
        {
            Lua l = S(L);
            double? n = l.ToNumberX(index);
            if (n == null)
                throw ArgError(l, index, "number");
            return n.Value;
        }

        public static bool luaL_checkboolean(IntPtr L, int index)
        {
            Lua l = S(L);
            if (l.Type(index) != LuaType.Boolean)
                throw ArgError(l, index, "boolean");
            return l.ToBoolean(index);
        }

        public static long tolua_checkint64(IntPtr L, int index)
        {
            Lua l = S(L);
            long v;
            if (l.IsInteger(index))
                return l.ToInteger(index);
            if (l.Type(index) == LuaType.String && long.TryParse(l.ToString(index, false), out v))
                return v;
            return (long)luaL_checknumber(L, index);
        }

        public static int luaL_throw(IntPtr L, string message)
        {
            LuaState.s_error = message;
            return 0;
        }

        public static int toluaL_exception(IntPtr L, Exception e, string msg = null)
        {
            LuaState.s_error = msg ?? e.Message;
            return 0;
        }

        internal static LuaException ArgError(Lua l, int index, string expected)
        {
            return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", index, expected, l.TypeName(index)));
        }
    }
}
