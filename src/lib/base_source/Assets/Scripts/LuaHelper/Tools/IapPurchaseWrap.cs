/// <summary>
/// Exposes the static members of IapPurchase to Lua scripts through ToLua. Register binds each
/// Lua-visible name to a static C# callback. Each callback checks its arguments on the Lua stack by
/// position, forwards them to the matching IapPurchase member and pushes any result back. The
/// return value tells Lua how many results were pushed, 0 or 1. Every callback catches managed
/// exceptions and reports them to Lua as Lua errors through toluaL_exception. The four registered
/// variables are static flags on IapPurchase that Lua can both read and assign, so Lua and C# share
/// the same state.
/// </summary>
public class IapPurchaseWrap
{
	public IapPurchaseWrap(){}

	public static void Register(LuaInterface.LuaState L)
	{
		// BeginClass and EndClass must bracket all the registrations; every name registered
		// between them becomes part of the IapPurchase class in Lua, with System.Object as its
		// base type.
		L.BeginClass(typeof(IapPurchase), typeof(System.Object));
		L.RegFunction("AsyncDelayPurchase", new LuaInterface.LuaCSFunction(AsyncDelayPurchase));
		L.RegFunction("GetLastErrorCode", new LuaInterface.LuaCSFunction(GetLastErrorCode));
		L.RegFunction("CanPurchase", new LuaInterface.LuaCSFunction(CanPurchase));
		L.RegFunction("AsyncInitIapUtil", new LuaInterface.LuaCSFunction(AsyncInitIapUtil));
		L.RegFunction("GetInitOver", new LuaInterface.LuaCSFunction(GetInitOver));
		L.RegFunction("InitIapUtil", new LuaInterface.LuaCSFunction(InitIapUtil));
		L.RegFunction("AsyncPurchase", new LuaInterface.LuaCSFunction(AsyncPurchase));
		L.RegFunction("GetLastPurchaseStatus", new LuaInterface.LuaCSFunction(GetLastPurchaseStatus));
		L.RegFunction("Purchase", new LuaInterface.LuaCSFunction(Purchase));
		L.RegFunction("DelayServerPuchase", new LuaInterface.LuaCSFunction(DelayServerPuchase));
		L.RegFunction("GetRecentLocalIap", new LuaInterface.LuaCSFunction(GetRecentLocalIap));
		L.RegFunction("trackPurchase", new LuaInterface.LuaCSFunction(trackPurchase));
		// New maps to _CreateIapPurchase, which only accepts a call with no arguments.
		L.RegFunction("New", _CreateIapPurchase);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// RegVar pairs a getter with a setter, so each Lua read or assignment of these names runs
		// the get_ or set_ callback below at that moment.
		L.RegVar("m_is_delay_purchasing", get_m_is_delay_purchasing, set_m_is_delay_purchasing);
		L.RegVar("m_init_over", get_m_init_over, set_m_init_over);
		L.RegVar("m_last_purchase_over", get_m_last_purchase_over, set_m_last_purchase_over);
		L.RegVar("IsRegularSending", get_IsRegularSending, set_IsRegularSending);
		L.EndClass();
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateIapPurchase(System.IntPtr L)
	{
		try
		{
			// lua_gettop gives the number of arguments Lua passed, so a call such as
			// IapPurchase.New(1) sees a count of 1 and takes the error branch.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				IapPurchase obj = new IapPurchase();
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				// luaL_throw raises a Lua error naming the constructor, so a bad call never yields
				// an object.
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: IapPurchase.New");
			}
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int AsyncDelayPurchase(System.IntPtr L)
	{
		try
		{
			// CheckArgsCount raises a Lua error unless exactly one argument was passed, and
			// CheckObject raises one unless that argument is an IapGem, so IapPurchase is never
			// called with the wrong input.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			IapGem arg0 = (IapGem)LuaInterface.ToLua.CheckObject(L, 1, typeof(IapGem));
			IapPurchase.AsyncDelayPurchase(arg0);
			// Nothing is pushed, so Lua receives no return value from this call.
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetLastErrorCode(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			int o = IapPurchase.GetLastErrorCode();
			// Returning 1 tells Lua that the one integer just pushed is the call's single result.
			LuaInterface.LuaDLL.lua_pushinteger(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int CanPurchase(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			bool o = IapPurchase.CanPurchase();
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int AsyncInitIapUtil(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			IapPurchase.AsyncInitIapUtil();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetInitOver(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			bool o = IapPurchase.GetInitOver();
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int InitIapUtil(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			// The IEnumerator is pushed to Lua as an object; this callback does not iterate it, so
			// whatever runs on each step waits until a caller drives the enumerator.
			System.Collections.IEnumerator o = IapPurchase.InitIapUtil();
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int AsyncPurchase(System.IntPtr L)
	{
		try
		{
			// Exactly seven arguments are required, in a fixed order: a string, two 64-bit
			// integers, a boolean, a number, another 64-bit integer and a number.
			LuaInterface.ToLua.CheckArgsCount(L, 7);
			System.String arg0 = LuaInterface.ToLua.CheckString(L, 1);
			long arg1 = LuaInterface.LuaDLL.tolua_checkint64(L, 2);
			long arg2 = LuaInterface.LuaDLL.tolua_checkint64(L, 3);
			bool arg3 = LuaInterface.LuaDLL.luaL_checkboolean(L, 4);
			// luaL_checknumber returns a double, and the cast truncates toward zero, so a Lua
			// value of 2.9 arrives as 2.
			int arg4 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 5);
			long arg5 = LuaInterface.LuaDLL.tolua_checkint64(L, 6);
			int arg6 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 7);
			// The arguments are the same as for Purchase, but AsyncPurchase returns nothing, so
			// Lua gets no result back from this call.
			IapPurchase.AsyncPurchase(arg0, arg1, arg2, arg3, arg4, arg5, arg6);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetLastPurchaseStatus(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			bool o = IapPurchase.GetLastPurchaseStatus();
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Purchase(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 7);
			System.String arg0 = LuaInterface.ToLua.CheckString(L, 1);
			long arg1 = LuaInterface.LuaDLL.tolua_checkint64(L, 2);
			long arg2 = LuaInterface.LuaDLL.tolua_checkint64(L, 3);
			bool arg3 = LuaInterface.LuaDLL.luaL_checkboolean(L, 4);
			int arg4 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 5);
			long arg5 = LuaInterface.LuaDLL.tolua_checkint64(L, 6);
			int arg6 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 7);
			// Purchase takes the same seven arguments as AsyncPurchase but returns an enumerator,
			// which Lua receives as its one result and must drive itself.
			System.Collections.IEnumerator o = IapPurchase.Purchase(arg0, arg1, arg2, arg3, arg4, arg5, arg6);
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int DelayServerPuchase(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// The argument checks match AsyncDelayPurchase, but this call also returns an
			// enumerator for Lua to hold and drive.
			IapGem arg0 = (IapGem)LuaInterface.ToLua.CheckObject(L, 1, typeof(IapGem));
			System.Collections.IEnumerator o = IapPurchase.DelayServerPuchase(arg0);
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetRecentLocalIap(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			System.String o = IapPurchase.GetRecentLocalIap();
			// The returned string is pushed as a Lua string, giving one result.
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int trackPurchase(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// The argument is truncated the same way as in AsyncPurchase, so 3.7 passes as 3.
			int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
			IapPurchase.trackPurchase(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_is_delay_purchasing(System.IntPtr L)
	{
		try
		{
			// Getters do not check the argument count; they read the current static flag each time
			// they are called and push it as a boolean.
			LuaInterface.LuaDLL.lua_pushboolean(L, IapPurchase.m_is_delay_purchasing);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_init_over(System.IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushboolean(L, IapPurchase.m_init_over);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_last_purchase_over(System.IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushboolean(L, IapPurchase.m_last_purchase_over);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_IsRegularSending(System.IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushboolean(L, IapPurchase.IsRegularSending);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_is_delay_purchasing(System.IntPtr L)
	{
		try
		{
			// The assigned value is read from stack slot 2; if it is not a boolean,
			// luaL_checkboolean raises a Lua error before the assignment, so the flag keeps its
			// old value.
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			IapPurchase.m_is_delay_purchasing = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_init_over(System.IntPtr L)
	{
		try
		{
			// The same slot-2 rule applies, so assigning a number or nil from Lua raises an error
			// and m_init_over stays as it was.
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			IapPurchase.m_init_over = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_last_purchase_over(System.IntPtr L)
	{
		try
		{
			// The write goes straight to the shared static field, so C# code reading
			// m_last_purchase_over sees the value Lua assigned.
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			IapPurchase.m_last_purchase_over = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_IsRegularSending(System.IntPtr L)
	{
		try
		{
			// As with the other setters, a non-boolean value is rejected before IsRegularSending
			// changes.
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			IapPurchase.IsRegularSending = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
