/*
 * Exposes the LYDrag component to Lua through tolua. Register adds the class, two methods, two
 * metamethods and three read-write fields to a Lua state. Each private static function below is a
 * Lua-callable entry point: it reads its arguments from the Lua stack, calls into LYDrag, pushes
 * any results and returns how many values it pushed. A callback can arrive as a Lua function,
 * which is wrapped into an EventDelegate.Callback, or as a delegate object already held by Lua.
 * Every entry point catches exceptions and hands them to toluaL_exception instead of letting them
 * escape into native Lua code.
 */
using System;
using LuaInterface;

public class LYDragWrap
{
	public static void Register(LuaState L)
	{
		// MonoBehaviour is named as the base type. Every RegFunction and RegVar call must sit
		// between BeginClass and EndClass to land on this class.
		L.BeginClass(typeof(LYDrag), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("SetCallback", new LuaCSFunction(LYDragWrap.SetCallback));
		L.RegFunction("OnPress", new LuaCSFunction(LYDragWrap.OnPress));
		// Lua invokes __eq when two values are compared with ==, so that comparison is routed to
		// op_Equality below.
		L.RegFunction("__eq", new LuaCSFunction(LYDragWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.RegVar("DragLeftCallback", new LuaCSFunction(LYDragWrap.get_DragLeftCallback), new LuaCSFunction(LYDragWrap.set_DragLeftCallback));
		L.RegVar("DragRightCallback", new LuaCSFunction(LYDragWrap.get_DragRightCallback), new LuaCSFunction(LYDragWrap.set_DragRightCallback));
		L.RegVar("CanCallBackDistance", new LuaCSFunction(LYDragWrap.get_CanCallBackDistance), new LuaCSFunction(LYDragWrap.set_CanCallBackDistance));
		L.EndClass();
	}

	/// <summary>
	/// MonoPInvokeCallback lets native code call this method on ahead-of-time compiled platforms.
	/// This function expects exactly four arguments: the LYDrag, a left callback, a right callback
	/// and a distance. It returns 0 because it pushes nothing back.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetCallback(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 4);
			LYDrag lYDrag = (LYDrag)ToLua.CheckObject(L, 1, typeof(LYDrag));
			EventDelegate.Callback dragLeftCallback;
			// A Lua function is wrapped via DelegateFactory. Any other value goes through
			// CheckObject, which requires it to already be an EventDelegate.Callback.
			LuaTypes luaTypes = LuaDLL.lua_type(L, 2);
			if (luaTypes != LuaTypes.LUA_TFUNCTION)
			{
				dragLeftCallback = (EventDelegate.Callback)ToLua.CheckObject(L, 2, typeof(EventDelegate.Callback));
			}
			else
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 2);
				dragLeftCallback = DelegateFactory.CreateDelegate(typeof(EventDelegate.Callback), func) as EventDelegate.Callback;
			}
			EventDelegate.Callback dragRightCallback;
			LuaTypes luaTypes2 = LuaDLL.lua_type(L, 3);
			if (luaTypes2 != LuaTypes.LUA_TFUNCTION)
			{
				dragRightCallback = (EventDelegate.Callback)ToLua.CheckObject(L, 3, typeof(EventDelegate.Callback));
			}
			else
			{
				LuaFunction func2 = ToLua.ToLuaFunction(L, 3);
				dragRightCallback = DelegateFactory.CreateDelegate(typeof(EventDelegate.Callback), func2) as EventDelegate.Callback;
			}
			// luaL_checknumber yields a double that is narrowed to float, so a Lua value of 0.1
			// arrives as roughly 0.100000001.
			float callbackDistance = (float)LuaDLL.luaL_checknumber(L, 4);
			lYDrag.SetCallback(dragLeftCallback, dragRightCallback, callbackDistance);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnPress(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			LYDrag lYDrag = (LYDrag)ToLua.CheckObject(L, 1, typeof(LYDrag));
			bool onPress = LuaDLL.luaL_checkboolean(L, 2);
			lYDrag.OnPress(onPress);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Casting both operands to UnityEngine.Object makes == use Unity's overloaded equality rather
	/// than plain reference comparison. An operand that is not a UnityEngine.Object fails the cast
	/// and is reported as a Lua error. One boolean is pushed.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object obj = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object obj2 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool b = obj == obj2;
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
	/// The getters take the object at stack index 1. When it converts to null, the property access
	/// throws, and the catch replaces the exception text with a nil-index message naming the field.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_DragLeftCallback(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYDrag lYDrag = (LYDrag)obj;
			EventDelegate.Callback dragLeftCallback = lYDrag.DragLeftCallback;
			ToLua.Push(L, dragLeftCallback);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index DragLeftCallback on a nil value" : e.Message);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_DragRightCallback(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYDrag lYDrag = (LYDrag)obj;
			EventDelegate.Callback dragRightCallback = lYDrag.DragRightCallback;
			ToLua.Push(L, dragRightCallback);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index DragRightCallback on a nil value" : e.Message);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_CanCallBackDistance(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYDrag lYDrag = (LYDrag)obj;
			float canCallBackDistance = lYDrag.CanCallBackDistance;
			// The float widens to double exactly, so a stored 0.1f reads back in Lua as
			// 0.10000000149011612.
			LuaDLL.lua_pushnumber(L, (double)canCallBackDistance);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index CanCallBackDistance on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// The setters read the target at index 1 and the new value at index 2. They convert callbacks
	/// the same way SetCallback does and push nothing.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_DragLeftCallback(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYDrag lYDrag = (LYDrag)obj;
			EventDelegate.Callback dragLeftCallback;
			LuaTypes luaTypes = LuaDLL.lua_type(L, 2);
			if (luaTypes != LuaTypes.LUA_TFUNCTION)
			{
				dragLeftCallback = (EventDelegate.Callback)ToLua.CheckObject(L, 2, typeof(EventDelegate.Callback));
			}
			else
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 2);
				dragLeftCallback = (DelegateFactory.CreateDelegate(typeof(EventDelegate.Callback), func) as EventDelegate.Callback);
			}
			lYDrag.DragLeftCallback = dragLeftCallback;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index DragLeftCallback on a nil value" : e.Message);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_DragRightCallback(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYDrag lYDrag = (LYDrag)obj;
			EventDelegate.Callback dragRightCallback;
			LuaTypes luaTypes = LuaDLL.lua_type(L, 2);
			if (luaTypes != LuaTypes.LUA_TFUNCTION)
			{
				dragRightCallback = (EventDelegate.Callback)ToLua.CheckObject(L, 2, typeof(EventDelegate.Callback));
			}
			else
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 2);
				dragRightCallback = (DelegateFactory.CreateDelegate(typeof(EventDelegate.Callback), func) as EventDelegate.Callback);
			}
			lYDrag.DragRightCallback = dragRightCallback;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index DragRightCallback on a nil value" : e.Message);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_CanCallBackDistance(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYDrag lYDrag = (LYDrag)obj;
			// This is the same double-to-float narrowing as in SetCallback.
			float canCallBackDistance = (float)LuaDLL.luaL_checknumber(L, 2);
			lYDrag.CanCallBackDistance = canCallBackDistance;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index CanCallBackDistance on a nil value" : e.Message);
		}
		return result;
	}
}
