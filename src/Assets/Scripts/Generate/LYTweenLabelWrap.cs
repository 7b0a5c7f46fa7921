/*
 * Binds the LYTweenLabel component for Lua in the ToLua pattern. Register publishes three
 * functions, equality and string conversion, and two fields, each with a getter and setter pair.
 * SetOnFinished and TweenNum take the component as argument 1, while Begin is static and takes a
 * GameObject instead. Each callback checks its stack arguments, calls into LYTweenLabel, returns
 * the number of pushed results and reports any exception as a Lua error.
 */
using System;
using System.Collections.Generic;
using LuaInterface;

public class LYTweenLabelWrap
{
	public static void Register(LuaState L)
	{
		// Declaring MonoBehaviour as the Lua base lets members bound for that type be reached
		// through an LYTweenLabel userdata.
		L.BeginClass(typeof(LYTweenLabel), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("SetOnFinished", new LuaCSFunction(LYTweenLabelWrap.SetOnFinished));
		L.RegFunction("Begin", new LuaCSFunction(LYTweenLabelWrap.Begin));
		L.RegFunction("TweenNum", new LuaCSFunction(LYTweenLabelWrap.TweenNum));
		L.RegFunction("__eq", new LuaCSFunction(LYTweenLabelWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.RegVar("tweenParams", new LuaCSFunction(LYTweenLabelWrap.get_tweenParams), new LuaCSFunction(LYTweenLabelWrap.set_tweenParams));
		L.RegVar("onFinished", new LuaCSFunction(LYTweenLabelWrap.get_onFinished), new LuaCSFunction(LYTweenLabelWrap.set_onFinished));
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetOnFinished(IntPtr L)
	{
		int result;
		try
		{
			// Two arguments: the component and a finish callback.
			ToLua.CheckArgsCount(L, 2);
			LYTweenLabel lYTweenLabel = (LYTweenLabel)ToLua.CheckObject(L, 1, typeof(LYTweenLabel));
			EventDelegate.Callback callback;
			// A Lua function is turned into an EventDelegate.Callback by DelegateFactory.
			// Otherwise, argument 2 must already be a userdata of that delegate type.
			if (LuaDLL.lua_type(L, 2) == LuaTypes.LUA_TFUNCTION)
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 2);
				callback = (DelegateFactory.CreateDelegate(typeof(EventDelegate.Callback), func) as EventDelegate.Callback);
			}
			else
			{
				callback = (EventDelegate.Callback)ToLua.CheckObject(L, 2, typeof(EventDelegate.Callback));
			}
			lYTweenLabel.SetOnFinished(callback);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Begin(IntPtr L)
	{
		int result;
		try
		{
			// Exactly four arguments: a GameObject, a string and two numbers narrowed from double
			// to float. Because the call is static, no component is read from the stack.
			ToLua.CheckArgsCount(L, 4);
			UnityEngine.GameObject go = (UnityEngine.GameObject)ToLua.CheckUnityObject(L, 1, typeof(UnityEngine.GameObject));
			string text = ToLua.CheckString(L, 2);
			float num = (float)LuaDLL.luaL_checknumber(L, 3);
			float num2 = (float)LuaDLL.luaL_checknumber(L, 4);
			LYTweenLabel.Begin(go, text, num, num2);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int TweenNum(IntPtr L)
	{
		int result;
		try
		{
			// Six arguments. from and num go through an int cast that truncates, so 10.9 arrives
			// as 10, while delay and duration stay fractional as floats.
			ToLua.CheckArgsCount(L, 6);
			LYTweenLabel lYTweenLabel = (LYTweenLabel)ToLua.CheckObject(L, 1, typeof(LYTweenLabel));
			UnityEngine.GameObject target = (UnityEngine.GameObject)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.GameObject));
			int from = (int)LuaDLL.luaL_checknumber(L, 3);
			int num = (int)LuaDLL.luaL_checknumber(L, 4);
			float delay = (float)LuaDLL.luaL_checknumber(L, 5);
			float duration = (float)LuaDLL.luaL_checknumber(L, 6);
			lYTweenLabel.TweenNum(target, from, num, delay, duration);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Uses Unity's == semantics, so a destroyed component compares equal to nil. A non-Unity
	/// argument fails at the cast and surfaces as a Lua error. One boolean is pushed.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object lhs = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object rhs = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool b = lhs == rhs;
			LuaDLL.lua_pushboolean(L, b);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Pushes the component's tweenParams list as one result. With a nil receiver the field read
	/// throws, and the error reports an index on a nil value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_tweenParams(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYTweenLabel lYTweenLabel = (LYTweenLabel)obj;
			List<LYTweenLabel.TweenParam> tweenParams = lYTweenLabel.tweenParams;
			ToLua.PushObject(L, tweenParams);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index tweenParams on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// Pushes the onFinished list of EventDelegate entries, with the same nil-receiver message.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_onFinished(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYTweenLabel lYTweenLabel = (LYTweenLabel)obj;
			List<EventDelegate> onFinished = lYTweenLabel.onFinished;
			ToLua.PushObject(L, onFinished);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index onFinished on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// Replaces the tweenParams field with argument 2, which CheckObject requires to be a List of
	/// LYTweenLabel.TweenParam. Nothing is pushed back.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_tweenParams(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYTweenLabel lYTweenLabel = (LYTweenLabel)obj;
			List<LYTweenLabel.TweenParam> tweenParams = (List<LYTweenLabel.TweenParam>)ToLua.CheckObject(L, 2, typeof(List<LYTweenLabel.TweenParam>));
			lYTweenLabel.tweenParams = tweenParams;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index tweenParams on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// Replaces the whole onFinished list with argument 2, a List of EventDelegate. SetOnFinished,
	/// by contrast, goes through the component's own method instead of assigning this field.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_onFinished(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYTweenLabel lYTweenLabel = (LYTweenLabel)obj;
			List<EventDelegate> onFinished = (List<EventDelegate>)ToLua.CheckObject(L, 2, typeof(List<EventDelegate>));
			lYTweenLabel.onFinished = onFinished;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index onFinished on a nil value" : e.Message);
		}
		return result;
	}
}
