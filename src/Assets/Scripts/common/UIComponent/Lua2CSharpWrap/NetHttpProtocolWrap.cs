/*
 * Exposes the static request-queue API of NetHttpProtocol to Lua scripts through tolua. Register
 * is meant to run while the Lua state is being set up. It declares NetHttpProtocol as a class with
 * MonoBehaviour as its base and binds each Lua name to one of the static callbacks below. Each
 * callback checks its argument count, reads arguments off the Lua stack, forwards them to the
 * matching NetHttpProtocol member, and returns how many values it pushed back. An exception is
 * turned into a Lua error by toluaL_exception instead of crossing into native code, and
 * m_netHelper is the shared field Lua can both read and replace.
 */
using System;

public class NetHttpProtocolWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// BeginClass and EndClass bracket every registration, so names registered between them
		// belong to the NetHttpProtocol table.
		L.BeginClass(typeof(NetHttpProtocol), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("Init", new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.Init));
		L.RegFunction("AddRequest", new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.AddRequest));
		L.RegFunction("RemoveRequest", new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.RemoveRequest));
		L.RegFunction("ClearRequest", new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.ClearRequest));
		L.RegFunction("HasRequestFinish", new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.HasRequestFinish));
		L.RegFunction("HandleRequestStatus", new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.HandleRequestStatus));
		L.RegFunction("ProcessReqTimeOut", new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.ProcessReqTimeOut));
		L.RegFunction("SendPkg", new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.SendPkg));
		L.RegFunction("SetCanRequest", new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.SetCanRequest));
		L.RegFunction("HandleCanProcessReq", new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.HandleCanProcessReq));
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		// RegVar pairs a getter with a setter, so Lua reads and assigns m_netHelper as if it were
		// a plain field.
		L.RegVar("m_netHelper", new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.get_m_netHelper), new LuaInterface.LuaCSFunction(NetHttpProtocolWrap.set_m_netHelper));
		// Lua sees NET_ERR as the fixed number 10000; it is not read from NetHttpProtocol.
		L.RegConstant("NET_ERR", 10000.0);
		L.EndClass();
	}

	/// <summary>
	/// The attribute lets this static method be handed to native code as a callback under AOT
	/// builds. Init takes no Lua arguments and returns none, so result is 0.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int Init(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			NetHttpProtocol.Init();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int AddRequest(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// CheckObject raises a Lua error if argument 1 is not a NetReq, so AddRequest is only
			// reached with a value that passed that check.
			NetReq request = (NetReq)LuaInterface.ToLua.CheckObject(L, 1, typeof(NetReq));
			NetHttpProtocol.AddRequest(request);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int RemoveRequest(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// luaL_checknumber yields a double and the cast truncates toward zero, so a Lua id of
			// 3.7 reaches RemoveRequest as 3; a non-number argument raises a Lua error instead.
			int id = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
			NetHttpProtocol.RemoveRequest(id);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ClearRequest(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			NetHttpProtocol.ClearRequest();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int HasRequestFinish(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			int id = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
			bool b = NetHttpProtocol.HasRequestFinish(id);
			// One boolean is pushed and result is 1, so Lua receives the finish flag as the call's
			// single return value.
			LuaInterface.LuaDLL.lua_pushboolean(L, b);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int HandleRequestStatus(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			NetHttpProtocol.HandleRequestStatus();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ProcessReqTimeOut(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// ProcessReqTimeOut takes the request object itself, while RemoveRequest and
			// HasRequestFinish take an integer id.
			NetReq request = (NetReq)LuaInterface.ToLua.CheckObject(L, 1, typeof(NetReq));
			NetHttpProtocol.ProcessReqTimeOut(request);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int SendPkg(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			NetHttpProtocol.SendPkg();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int SetCanRequest(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			NetReq req = (NetReq)LuaInterface.ToLua.CheckObject(L, 1, typeof(NetReq));
			NetHttpProtocol.SetCanRequest(req);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int HandleCanProcessReq(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			NetHttpProtocol.HandleCanProcessReq();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// ToObject does no type check, so an argument that is not a UnityEngine.Object makes
			// this cast throw, and the catch reports it as a Lua error.
			UnityEngine.Object b = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object a = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// Unity's overloaded == is used here, so a destroyed object compares equal to nil
			// rather than only to the same reference.
			bool b2 = b == a;
			LuaInterface.LuaDLL.lua_pushboolean(L, b2);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_m_netHelper(IntPtr L)
	{
		int result;
		try
		{
			// Getters receive no value argument; the current field value is pushed and returned as
			// the single result.
			LuaInterface.ToLua.Push(L, NetHttpProtocol.m_netHelper);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_m_netHelper(IntPtr L)
	{
		int result;
		try
		{
			// A setter callback gets the target at stack index 1 and the new value at index 2,
			// hence index 2. CheckUnityObject raises a Lua error unless the value is a
			// NetHttpProtocolHelper.
			NetHttpProtocolHelper m_netHelper = (NetHttpProtocolHelper)LuaInterface.ToLua.CheckUnityObject(L, 2, typeof(NetHttpProtocolHelper));
			NetHttpProtocol.m_netHelper = m_netHelper;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
}
