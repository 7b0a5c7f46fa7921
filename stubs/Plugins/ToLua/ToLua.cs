// Stand-in for ToLua's ToLua class: moves values between the Lua stack and C# (check errors are LuaExceptions).
using System;
using System.Collections;
using System.Reflection;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public static class ToLua
    {
        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = Lua.FromIntPtr(L).GetTop();
            if (n != count)
                throw new LuaException(string.Format("no overload for method takes '{0}' arguments", n));
        }

        public static object ToObject(IntPtr L, int index)
        {
            Lua l = Lua.FromIntPtr(L);
            switch (l.Type(index))
            {
                case LuaType.Boolean:
                    return l.ToBoolean(index);
                case LuaType.Number:
                    return l.ToNumber(index);
                case LuaType.String:
                    return l.ToString(index, false);
                case LuaType.Table:
                    return new LuaTable(LuaState.Get(L), Ref(l, index));
                case LuaType.Function:
                    return new LuaFunction(LuaState.Get(L), Ref(l, index));
                case LuaType.UserData:
                    return LuaState.Get(L).GetUserObject(l.ToUserData(index));
                case LuaType.LightUserData:
                    return l.ToUserData(index);
                default:
                    return null;
            }
        }

        // The value at index as type t: nil is null, numbers convert to enums and primitives, a table {x,y,z} to Vector3.
        public static object CheckObject(IntPtr L, int index, Type t)
        {
            Lua l = Lua.FromIntPtr(L);
            LuaType lt = l.Type(index);
            if (lt <= LuaType.Nil && !t.IsValueType)
                return null;
            if (t == typeof(Vector3) && lt == LuaType.Table)
                return ToVector3(L, index);
            object o = ToObject(L, index);
            if (t.IsInstanceOfType(o))
                return o;
            if (o is double && t.IsEnum)
                return Enum.ToObject(t, (long)(double)o);
            if (o is double && t.IsPrimitive)
                return Convert.ChangeType(o, t);
            throw LuaDLL.ArgError(l, index, t.Name);
        }

        public static object CheckUnityObject(IntPtr L, int index, Type t)
        {
            object o = CheckObject(L, index, t);
            return o is UnityEngine.Object && (UnityEngine.Object)o == null ? null : o;
        }

        public static string CheckString(IntPtr L, int index)
        {
            Lua l = Lua.FromIntPtr(L);
            LuaType lt = l.Type(index);
            if (lt <= LuaType.Nil)
                return null;
            if (lt == LuaType.String || lt == LuaType.Number)
                return l.ToString(index, false);
            throw LuaDLL.ArgError(l, index, "string");
        }

        public static byte[] CheckByteBuffer(IntPtr L, int index)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.Type(index) == LuaType.String)
                return l.ToBuffer(index, false);
            return (byte[])CheckObject(L, index, typeof(byte[]));
        }

        public static object[] CheckObjectArray(IntPtr L, int index)
        {
            return CheckObjectArray<object>(L, index);
        }

        public static string[] CheckStringArray(IntPtr L, int index)
        {
            return CheckObjectArray<string>(L, index);
        }

        // A Lua sequence (or a C# T[] pushed earlier) as T[].
        public static T[] CheckObjectArray<T>(IntPtr L, int index)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.Type(index) != LuaType.Table)
                return (T[])CheckObject(L, index, typeof(T[]));
            index = l.AbsIndex(index);
            T[] r = new T[l.RawLen(index)];
            for (int i = 0; i < r.Length; i++)
            {
                l.RawGetInteger(index, i + 1);
                r[i] = (T)CheckObject(L, -1, typeof(T));
                l.Pop(1);
            }
            return r;
        }

        public static LuaFunction ToLuaFunction(IntPtr L, int index)
        {
            Lua l = Lua.FromIntPtr(L);
            return l.Type(index) == LuaType.Function ? new LuaFunction(LuaState.Get(L), Ref(l, index)) : null;
        }

        public static LuaFunction CheckLuaFunction(IntPtr L, int index)
        {
            return (LuaFunction)CheckObject(L, index, typeof(LuaFunction));
        }

        public static LuaTable CheckLuaTable(IntPtr L, int index)
        {
            return (LuaTable)CheckObject(L, index, typeof(LuaTable));
        }

        public static Vector3 ToVector3(IntPtr L, int index)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.Type(index) == LuaType.UserData)
                return (Vector3)CheckObject(L, index, typeof(Vector3));
            if (l.Type(index) != LuaType.Table)
                return Vector3.zero;
            index = l.AbsIndex(index);
            float[] v = new float[3];
            string[] keys = { "x", "y", "z" };
            for (int i = 0; i < 3; i++)
            {
                l.PushString(keys[i]);
                l.RawGet(index);
                if (l.IsNil(-1))
                {
                    l.Pop(1);
                    l.RawGetInteger(index, i + 1);
                }
                v[i] = (float)l.ToNumber(-1);
                l.Pop(1);
            }
            return new Vector3(v[0], v[1], v[2]);
        }

        // Plain values become Lua values, a Hashtable a table of them, Lua-made delegates their Lua function, everything else a userdata.
        public static void Push(IntPtr L, object o)
        {
            Lua l = Lua.FromIntPtr(L);
            Delegate d = o as Delegate;
            LuaDelegate ld = d == null ? null : d.Target as LuaDelegate;
            if (o == null || (o is UnityEngine.Object && (UnityEngine.Object)o == null))
                l.PushNil();
            else if (o is LuaBaseRef)
                ((LuaBaseRef)o).Push(l);
            else if (ld != null && ld.func != null && d.GetInvocationList().Length == 1)
                ld.func.Push(l);
            else if (o is Hashtable)
            {
                l.NewTable();
                foreach (DictionaryEntry e in (Hashtable)o)
                {
                    Push(L, e.Key);
                    Push(L, e.Value);
                    l.SetTable(-3);
                }
            }
            else if (o is Enum || !(o is IConvertible))
                PushObject(L, o);
            else
            {
                switch (Type.GetTypeCode(o.GetType()))
                {
                    case TypeCode.Boolean: l.PushBoolean((bool)o); break;
                    case TypeCode.String: l.PushString((string)o); break;
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                    case TypeCode.UInt64: l.PushNumber(Convert.ToDouble(o)); break;
                    case TypeCode.DateTime:
                    case TypeCode.DBNull: PushObject(L, o); break;
                    default: l.PushInteger(Convert.ToInt64(o)); break;
                }
            }
        }

        public static void PushObject(IntPtr L, object o)
        {
            if (o == null)
                Lua.FromIntPtr(L).PushNil();
            else
                LuaState.Get(L).PushUserData(Lua.FromIntPtr(L), o);
        }

        public static int op_ToString(IntPtr L)
        {
            object o = ToObject(L, 1);
            Lua.FromIntPtr(L).PushString(o == null ? "null" : o.ToString());
            return 1;
        }

        // __call of a pushed C# delegate: arguments converted to its parameter types.
        internal static int CallObject(IntPtr L)
        {
            Delegate d = ToObject(L, 1) as Delegate;
            if (d == null)
                throw new LuaException("attempt to call a " + Lua.FromIntPtr(L).TypeName(1) + " value");
            MethodInfo invoke = d.GetType().GetMethod("Invoke");
            ParameterInfo[] ps = invoke.GetParameters();
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                args[i] = CheckObject(L, i + 2, ps[i].ParameterType);
            object r;
            try
            {
                r = d.DynamicInvoke(args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            if (invoke.ReturnType == typeof(void))
                return 0;
            Push(L, r);
            return 1;
        }

        static int Ref(Lua l, int index)
        {
            l.PushCopy(index);
            return l.Ref(LuaRegistry.Index);
        }
    }
}
