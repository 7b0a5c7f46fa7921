/*
 * Exposes the LYSelect component to Lua through ToLua. Register builds the Lua class table, and
 * Lua later calls each private static callback with the state pointer. The callback reads and
 * checks its arguments on the Lua stack, calls the matching LYSelect member and returns how many
 * results it pushed. Argument 1 of every instance callback is the LYSelect itself, so Lua calls
 * them with colon syntax. Any exception is caught and passed to toluaL_exception, which raises it
 * as a Lua error rather than letting it escape into the native caller.
 */
using System;
using System.Collections.Generic;
using LuaInterface;

public class LYSelectWrap
{
	/// <summary>
	/// Registration must run between BeginClass and EndClass. Passing MonoBehaviour as the base
	/// lets Lua lookups fall back to members bound for that base type. Methods go in with
	/// RegFunction, while each offset list gets a getter and setter pair through RegVar, so Lua
	/// reads and assigns it like a field.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(LYSelect), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("AddItems", new LuaCSFunction(LYSelectWrap.AddItems));
		L.RegFunction("UpdateView", new LuaCSFunction(LYSelectWrap.UpdateView));
		L.RegFunction("SetOffsetListData", new LuaCSFunction(LYSelectWrap.SetOffsetListData));
		// Maps Lua's == on two LYSelect userdata to op_Equality, and uses ToLua's shared formatter
		// for tostring.
		L.RegFunction("__eq", new LuaCSFunction(LYSelectWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.RegVar("offset_list_1", new LuaCSFunction(LYSelectWrap.get_offset_list_1), new LuaCSFunction(LYSelectWrap.set_offset_list_1));
		L.RegVar("offset_list_2", new LuaCSFunction(LYSelectWrap.get_offset_list_2), new LuaCSFunction(LYSelectWrap.set_offset_list_2));
		L.RegVar("offset_list_3", new LuaCSFunction(LYSelectWrap.get_offset_list_3), new LuaCSFunction(LYSelectWrap.set_offset_list_3));
		L.RegVar("offset_list_4", new LuaCSFunction(LYSelectWrap.get_offset_list_4), new LuaCSFunction(LYSelectWrap.set_offset_list_4));
		L.RegVar("offset_list_5", new LuaCSFunction(LYSelectWrap.get_offset_list_5), new LuaCSFunction(LYSelectWrap.set_offset_list_5));
		L.EndClass();
	}

	/// <summary>
	/// Expects exactly four arguments: the component, a string, an object array and a callback
	/// taking a Transform, an object and an int. The attribute lets the Lua runtime call this
	/// static method as a native callback on AOT builds. It returns 0 because nothing is pushed
	/// back to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddItems(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 4);
			LYSelect lYSelect = (LYSelect)ToLua.CheckObject(L, 1, typeof(LYSelect));
			string text = ToLua.CheckString(L, 2);
			object[] value = ToLua.CheckObjectArray(L, 3);
			Action<UnityEngine.Transform, object, int> value2;
			// A plain Lua function is wrapped into a typed C# delegate by DelegateFactory. Any
			// other value must already be a userdata of that exact delegate type, or CheckObject
			// rejects it.
			if (LuaDLL.lua_type(L, 4) == LuaTypes.LUA_TFUNCTION)
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 4);
				value2 = (DelegateFactory.CreateDelegate(typeof(Action<UnityEngine.Transform, object, int>), func) as Action<UnityEngine.Transform, object, int>);
			}
			else
			{
				value2 = (Action<UnityEngine.Transform, object, int>)ToLua.CheckObject(L, 4, typeof(Action<UnityEngine.Transform, object, int>));
			}
			lYSelect.AddItems(text, value, value2);
			return 0;
		}
		catch (Exception e)
		{
			// The caught exception becomes a Lua error, and the count returned here is what the
			// native side hands back to Lua.
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Takes only the component and forwards the call to its UpdateView, pushing nothing.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int UpdateView(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			LYSelect lYSelect = (LYSelect)ToLua.CheckObject(L, 1, typeof(LYSelect));
			lYSelect.UpdateView();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Expects the component, a number and a string, in that order.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetOffsetListData(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 3);
			LYSelect lYSelect = (LYSelect)ToLua.CheckObject(L, 1, typeof(LYSelect));
			// luaL_checknumber yields a double and the cast truncates toward zero, so 3.7 from Lua
			// becomes cacheId 3 and -2.5 becomes -2.
			int cacheId = (int)LuaDLL.luaL_checknumber(L, 2);
			string cacheKey = ToLua.CheckString(L, 3);
			lYSelect.SetOffsetListData(cacheId, cacheKey);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Uses UnityEngine.Object's overloaded ==, so a destroyed component compares equal to nil.
	/// ToObject is used rather than a checked read, so an argument that is not a Unity object fails
	/// at the cast and is reported as a Lua error. One boolean is pushed.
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
	/// Reads argument 1 as the component and pushes its offset_list_1 as one result. If argument 1
	/// is nil, the field read throws. Because obj is still null, the error then says a nil value
	/// was indexed instead of giving the raw exception text.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_offset_list_1(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYSelect lYSelect = (LYSelect)obj;
			List<UnityEngine.Vector3> offset_list_ = lYSelect.offset_list_1;
			ToLua.PushObject(L, offset_list_);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index offset_list_1 on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// Same path as the first getter, but for offset_list_2, with the nil message naming that
	/// field.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_offset_list_2(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYSelect lYSelect = (LYSelect)obj;
			List<UnityEngine.Vector3> offset_list_ = lYSelect.offset_list_2;
			ToLua.PushObject(L, offset_list_);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index offset_list_2 on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// Same path for offset_list_3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_offset_list_3(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYSelect lYSelect = (LYSelect)obj;
			List<UnityEngine.Vector3> offset_list_ = lYSelect.offset_list_3;
			ToLua.PushObject(L, offset_list_);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index offset_list_3 on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// Same path for offset_list_4.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_offset_list_4(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYSelect lYSelect = (LYSelect)obj;
			List<UnityEngine.Vector3> offset_list_ = lYSelect.offset_list_4;
			ToLua.PushObject(L, offset_list_);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index offset_list_4 on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// Same path for offset_list_5.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_offset_list_5(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYSelect lYSelect = (LYSelect)obj;
			List<UnityEngine.Vector3> offset_list_ = lYSelect.offset_list_5;
			ToLua.PushObject(L, offset_list_);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index offset_list_5 on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// Argument 2 must be a List of Vector3 userdata, checked by CheckObject, and it replaces the
	/// component's offset_list_1. Nothing is pushed back. A nil receiver yields the nil-index
	/// message.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_offset_list_1(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYSelect lYSelect = (LYSelect)obj;
			List<UnityEngine.Vector3> value = (List<UnityEngine.Vector3>)ToLua.CheckObject(L, 2, typeof(List<UnityEngine.Vector3>));
			lYSelect.offset_list_1 = value;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index offset_list_1 on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// Same setter path, replacing offset_list_2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_offset_list_2(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYSelect lYSelect = (LYSelect)obj;
			List<UnityEngine.Vector3> value = (List<UnityEngine.Vector3>)ToLua.CheckObject(L, 2, typeof(List<UnityEngine.Vector3>));
			lYSelect.offset_list_2 = value;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index offset_list_2 on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// Same setter path, replacing offset_list_3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_offset_list_3(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYSelect lYSelect = (LYSelect)obj;
			List<UnityEngine.Vector3> value = (List<UnityEngine.Vector3>)ToLua.CheckObject(L, 2, typeof(List<UnityEngine.Vector3>));
			lYSelect.offset_list_3 = value;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index offset_list_3 on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// Same setter path, replacing offset_list_4.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_offset_list_4(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYSelect lYSelect = (LYSelect)obj;
			List<UnityEngine.Vector3> value = (List<UnityEngine.Vector3>)ToLua.CheckObject(L, 2, typeof(List<UnityEngine.Vector3>));
			lYSelect.offset_list_4 = value;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index offset_list_4 on a nil value" : e.Message);
		}
		return result;
	}

	/// <summary>
	/// Same setter path, replacing offset_list_5.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_offset_list_5(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LYSelect lYSelect = (LYSelect)obj;
			List<UnityEngine.Vector3> value = (List<UnityEngine.Vector3>)ToLua.CheckObject(L, 2, typeof(List<UnityEngine.Vector3>));
			lYSelect.offset_list_5 = value;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index offset_list_5 on a nil value" : e.Message);
		}
		return result;
	}
}
