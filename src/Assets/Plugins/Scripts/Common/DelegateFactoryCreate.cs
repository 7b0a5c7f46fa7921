/*
 * Turns a Lua function, with an optional self table, into a delegate of a registered C# type.
 * Register fills dict with one factory per delegate type, and CreateDelegate looks the type up
 * there. Create then builds a DynamicMethod whose first argument is the LuaDelegate; this happens
 * once per type and is cached. That method packs the delegate's arguments into an object array and
 * passes them to CallVoid or Call, which prepend self and call the Lua function.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using LuaInterface;

/// <summary>
/// DelegateFactory 的另一半: Lua functions as C# delegates of the types the first half lists.
/// One emitted method per type; the delegate's Target is the LuaDelegate {func, self} that it calls.
/// </summary>
public static partial class DelegateFactory
{
    public delegate Delegate DelegateValue(LuaFunction func, LuaTable self);

    private const BindingFlags STATIC_FLAGS = BindingFlags.Static | BindingFlags.NonPublic;
    /// <summary>
    /// Guarded by its own lock, so each type's method is emitted once even when several threads
    /// create delegates.
    /// </summary>
    private static Dictionary<Type, DynamicMethod> s_methods = new Dictionary<Type, DynamicMethod>();

    // Each DelegateValue field X makes delegates of the type of its field X_DELEGATE.
    public static void Register()
    {
        // Only static non-public fields are scanned. A DelegateValue field with no field named
        // after it plus "_DELEGATE" is skipped.
        dict.Clear();
        foreach (FieldInfo field in typeof(DelegateFactory).GetFields(STATIC_FLAGS))
        {
            FieldInfo typed = field.FieldType == typeof(DelegateValue) ? typeof(DelegateFactory).GetField(field.Name + "_DELEGATE", STATIC_FLAGS) : null;
            if (typed != null)
            {
                Type t = typed.FieldType;
                // t is declared inside the loop, so each lambda keeps its own type.
                DelegateValue create = (func, self) => Create(t, func, self);
                field.SetValue(null, create);
                dict[t] = create;
            }
        }
    }

    public static Delegate CreateDelegate(Type t, LuaFunction func)
    {
        return CreateDelegate(t, func, null);
    }

    public static Delegate CreateDelegate(Type t, LuaFunction func, LuaTable self)
    {
        DelegateValue create;
        if (!dict.TryGetValue(t, out create))
        {
            throw new LuaException(string.Format("Delegate {0} not register", t.FullName));
        }
        // An unregistered type throws even when func is null; a registered type with a null func
        // gives null.
        return func == null ? null : create(func, self);
    }

    private static Delegate Create(Type t, LuaFunction func, LuaTable self)
    {
        DynamicMethod method;
        lock (s_methods)
        {
            if (!s_methods.TryGetValue(t, out method))
            {
                method = Emit(t);
                s_methods[t] = method;
            }
        }
        // The LuaDelegate becomes the bound first argument, so callers see only the delegate
        // type's own parameters.
        return method.CreateDelegate(t, new LuaDelegate(func, self));
    }

    // (LuaDelegate d, a1..an) => CallVoid(d, new object[] { a1..an }) or Call<R>(d, ...)
    private static DynamicMethod Emit(Type t)
    {
        MethodInfo invoke = t.GetMethod("Invoke");
        ParameterInfo[] ps = invoke.GetParameters();
        Type[] args = new Type[ps.Length + 1];
        args[0] = typeof(LuaDelegate);
        for (int i = 0; i < ps.Length; i++)
        {
            args[i + 1] = ps[i].ParameterType;
        }
        // Owned by DelegateFactory with visibility checks skipped, which lets the body call the
        // private CallVoid and Call.
        DynamicMethod method = new DynamicMethod("Lua_" + t.Name, invoke.ReturnType, args, typeof(DelegateFactory), true);
        ILGenerator il = method.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldc_I4, ps.Length);
        il.Emit(OpCodes.Newarr, typeof(object));
        for (int i = 0; i < ps.Length; i++)
        {
            Type p = ps[i].ParameterType;
            il.Emit(OpCodes.Dup);
            il.Emit(OpCodes.Ldc_I4, i);
            il.Emit(OpCodes.Ldarg, (short)(i + 1));
            // A ref or out parameter is read through its reference, so Lua gets the value it
            // points to.
            if (p.IsByRef)
            {
                p = p.GetElementType();
                il.Emit(OpCodes.Ldobj, p);
            }
            // Value types must be boxed before they go into the object array; reference types are
            // stored as they are.
            if (p.IsValueType)
            {
                il.Emit(OpCodes.Box, p);
            }
            il.Emit(OpCodes.Stelem_Ref);
        }
        MethodInfo call = invoke.ReturnType == typeof(void)
            ? typeof(DelegateFactory).GetMethod("CallVoid", STATIC_FLAGS)
            : typeof(DelegateFactory).GetMethod("Call", STATIC_FLAGS).MakeGenericMethod(invoke.ReturnType);
        il.Emit(OpCodes.Call, call);
        il.Emit(OpCodes.Ret);
        return method;
    }

    private static object[] CallLua(LuaDelegate d, object[] args)
    {
        if (d.self != null)
        {
            // Self goes first, as in a Lua method call: args {a, b} with self s become {s, a, b}.
            object[] with_self = new object[args.Length + 1];
            with_self[0] = d.self;
            args.CopyTo(with_self, 1);
            args = with_self;
        }
        return d.func.Call(args);
    }

    private static void CallVoid(LuaDelegate d, object[] args)
    {
        CallLua(d, args);
    }

    // The first Lua result as R (Lua numbers come back as double).
    private static R Call<R>(LuaDelegate d, object[] args)
    {
        object[] ret = CallLua(d, args);
        object o = ret.Length > 0 ? ret[0] : null;
        if (o is R)
        {
            return (R)o;
        }
        // Example: Lua returns 3 as a double and R is int, so the is-test fails and ChangeType
        // gives 3. No results give default(R).
        return o == null ? default(R) : (R)Convert.ChangeType(o, typeof(R));
    }
}
