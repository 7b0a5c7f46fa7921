/*
 * Registers LYAnimatorEvent with Lua as a MonoBehaviour-derived class. SetAnimCallback converts
 * one Lua value into an Action taking three strings and passes it to the static
 * LYAnimatorEvent.SetAnimCallback. TriggerEvent calls the instance method on one component with a
 * string. __eq compares two values using Unity's object equality.
 */
using System;
using LuaInterface;

public class LYAnimatorEventWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(LYAnimatorEvent), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("SetAnimCallback", SetAnimCallback);
		L.RegFunction("TriggerEvent", TriggerEvent);
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SetAnimCallback(System.IntPtr L)
	{
		try
		{
			// The method is static, so the callback sits at slot 1; exactly one argument is
			// accepted.
			ToLua.CheckArgsCount(L, 1);
			System.Action<string, string, string> arg0 = null;
			LuaTypes funcType = LuaDLL.lua_type(L, 1);

			// A Lua function is wrapped into the three-string Action, while any other value must
			// pass CheckObject as that delegate type.
			if (funcType != LuaTypes.LUA_TFUNCTION)
			{
				arg0 = (System.Action<System.String,System.String,System.String>)ToLua.CheckObject(L, 1, typeof(System.Action<System.String,System.String,System.String>));
			}
			else
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 1);
				arg0 = DelegateFactory.CreateDelegate(typeof(System.Action<System.String,System.String,System.String>), func) as System.Action<System.String,System.String,System.String>;
			}

			LYAnimatorEvent.SetAnimCallback(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int TriggerEvent(System.IntPtr L)
	{
		try
		{
			// Slot 1 is the component, so Lua must call obj:TriggerEvent(s); obj.TriggerEvent(s)
			// passes one argument and fails this count check.
			ToLua.CheckArgsCount(L, 2);
			LYAnimatorEvent obj = (LYAnimatorEvent)ToLua.CheckObject(L, 1, typeof(LYAnimatorEvent));
			System.String arg0 = ToLua.CheckString(L, 2);
			obj.TriggerEvent(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// As in the other wrappers, Unity's overloaded == treats a destroyed object as equal
			// to null.
			bool o = arg0 == arg1;
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
