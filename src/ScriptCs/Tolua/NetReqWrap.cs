/*
 * Exposes the NetReq request class to Lua scripts through the tolua# runtime. Register attaches a
 * constructor, a set of methods and a list of instance fields to a Lua class. Each attached entry
 * is a static callback that reads its arguments from the Lua stack, converts them to C# types,
 * works on a NetReq instance or its static members, and pushes any result back. Instance callbacks
 * find the NetReq in stack slot 1; setters find the new value in slot 2. Each callback catches C#
 * exceptions and turns them into Lua errors with LuaDLL.toluaL_exception, and Register must run on
 * a LuaState before any script refers to NetReq.
 */
using System;
using LuaInterface;

/// <summary>
/// The class keeps no fields of its own; all members are static, and Register is the only public
/// entry point.
/// </summary>
public class NetReqWrap
{
	/// <summary>
	/// Builds the Lua-side NetReq class. BeginClass opens it with object as the base type, the
	/// RegFunction and RegVar calls that follow attach to that open class, and EndClass closes it,
	/// so every registration has to stay between that pair.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(NetReq), typeof(object), null);
		// The instance methods here expect colon syntax, as in req:AddParam(k, v), because their
		// argument-count checks include the NetReq itself in slot 1.
		L.RegFunction("AddParam", AddParam);
		L.RegFunction("GetParam", GetParam);
		L.RegFunction("SetCustomParam", SetCustomParam);
		L.RegFunction("ToUrl", ToUrl);
		// GetLastNetCost and SetLastNetCost wrap static NetReq members, so scripts call them with
		// a dot, as in NetReq.GetLastNetCost(); a colon call would add the table as an extra
		// argument and fail the count check.
		L.RegFunction("GetLastNetCost", GetLastNetCost);
		L.RegFunction("SetLastNetCost", SetLastNetCost);
		// "New" is the name Lua uses for the constructor, so scripts write NetReq.New(tag, str,
		// id).
		L.RegFunction("New", _CreateNetReq);
		// __tostring is the metamethod behind tostring(req) in Lua; here it is routed to
		// ToLua.op_ToString.
		L.RegFunction("__tostring", ToLua.op_ToString);
		// Each RegVar pairs a Lua field name with a getter and a setter defined below. Reading
		// req.m_host runs get_m_host, and assigning req.m_host = v runs set_m_host.
		L.RegVar("m_host", get_m_host, set_m_host);
		L.RegVar("m_command", get_m_command, set_m_command);
		L.RegVar("m_request_type", get_m_request_type, set_m_request_type);
		L.RegVar("m_can_abandon", get_m_can_abandon, set_m_can_abandon);
		L.RegVar("m_abandon_other", get_m_abandon_other, set_m_abandon_other);
		L.RegVar("m_abandon_by_commond", get_m_abandon_by_commond, set_m_abandon_by_commond);
		L.RegVar("m_url", get_m_url, set_m_url);
		L.RegVar("m_sync", get_m_sync, set_m_sync);
		L.RegVar("m_is_time_out", get_m_is_time_out, set_m_is_time_out);
		L.RegVar("m_err_code", get_m_err_code, set_m_err_code);
		L.RegVar("m_time_cost", get_m_time_cost, set_m_time_cost);
		L.RegVar("m_seq_num", get_m_seq_num, set_m_seq_num);
		L.RegVar("m_begin_time", get_m_begin_time, set_m_begin_time);
		L.RegVar("m_time_out", get_m_time_out, set_m_time_out);
		L.RegVar("m_refresh_type", get_m_refresh_type, set_m_refresh_type);
		L.RegVar("m_need_response", get_m_need_response, set_m_need_response);
		L.RegVar("m_pguide", get_m_pguide, set_m_pguide);
		L.RegVar("m_is_login", get_m_is_login, set_m_is_login);
		L.RegVar("m_wait_time", get_m_wait_time, set_m_wait_time);
		L.RegVar("m_status", get_m_status, set_m_status);
		// isDone is registered under the same name as the C# member, without the m_ prefix the
		// other fields carry.
		L.RegVar("isDone", get_isDone, set_isDone);
		L.RegVar("m_can_process_pkg", get_m_can_process_pkg, set_m_can_process_pkg);
		// The two list fields are bridged as C# objects: their getters and setters pass the List
		// instance through ToLua instead of building or reading a Lua table.
		L.RegVar("m_table_data_list", get_m_table_data_list, set_m_table_data_list);
		L.RegVar("m_socket_response_list", get_m_socket_response_list, set_m_socket_response_list);
		L.RegVar("m_service_type", get_m_service_type, set_m_service_type);
		L.RegVar("m_is_socket", get_m_is_socket, set_m_is_socket);
		L.RegVar("m_uid", get_m_uid, set_m_uid);
		L.RegVar("m_sid", get_m_sid, set_m_sid);
		L.RegVar("m_msid", get_m_msid, set_m_msid);
		L.RegVar("m_ksid", get_m_ksid, set_m_ksid);
		L.RegVar("m_aid", get_m_aid, set_m_aid);
		L.RegVar("m_scene", get_m_scene, set_m_scene);
		L.RegVar("m_pos", get_m_pos, set_m_pos);
		L.RegVar("m_cid", get_m_cid, set_m_cid);
		L.RegVar("m_clv", get_m_clv, set_m_clv);
		// m_login_time is the only field here bridged with the 64-bit tolua_pushint64 and
		// tolua_checkint64 calls. The other numeric setters read through luaL_checknumber.
		L.RegVar("m_login_time", get_m_login_time, set_m_login_time);
		L.RegVar("m_cur_page", get_m_cur_page, set_m_cur_page);
		// EndClass closes the class that BeginClass opened.
		L.EndClass();
	}

	/// <summary>
	/// MonoPInvokeCallback with the LuaCSFunction delegate type marks this static method as
	/// callable from native Lua code under ahead-of-time compilation; every callback in this class
	/// carries the same attribute.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateNetReq(IntPtr L)
	{
		try
		{
			// lua_gettop gives the number of values on the stack, which at the start of a call is
			// the argument count. Only exactly three is accepted, so NetReq.New("a", "b") and a
			// call with a fourth argument both fall through to the throw below.
			int num = LuaDLL.lua_gettop(L);
			if (num == 3)
			{
				// Slots 1 and 2 must pass CheckString and slot 3 must pass luaL_checknumber; a
				// value that fails either check raises an error before the constructor runs.
				string newTag = ToLua.CheckString(L, 1);
				string str = ToLua.CheckString(L, 2);
				// The cast to int truncates toward zero, so an id of 7.9 becomes 7 and -7.9
				// becomes -7.
				int newID = (int)LuaDLL.luaL_checknumber(L, 3);
				NetReq o = new NetReq(newTag, str, newID);
				// PushObject leaves the new NetReq on the stack, and returning 1 tells Lua that
				// one result was pushed.
				ToLua.PushObject(L, o);
				return 1;
			}
			// Raises a Lua error with this message whenever the argument count is not three.
			return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: NetReq.New");
		}
		catch (Exception e)
		{
			// Any exception thrown while reading the arguments or inside the NetReq constructor is
			// reported to Lua as an error here.
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddParam(IntPtr L)
	{
		try
		{
			// The count of 3 includes the NetReq, so req:AddParam("k", "v") passes, while
			// req:AddParam("k") or a dot call without the object fails.
			ToLua.CheckArgsCount(L, 3);
			// CheckObject requires slot 1 to hold a NetReq; nil or an object of another type
			// raises an error before AddParam runs.
			NetReq netReq = (NetReq)ToLua.CheckObject(L, 1, typeof(NetReq));
			string strKey = ToLua.CheckString(L, 2);
			// The key and the value both arrive as strings and are handed to NetReq.AddParam
			// unchanged.
			string strVal = ToLua.CheckString(L, 3);
			netReq.AddParam(strKey, strVal);
			// Returning 0 means the Lua call produces no results, so local x = req:AddParam(k, v)
			// leaves x nil.
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetParam(IntPtr L)
	{
		try
		{
			// Two arguments: the NetReq and the key string.
			ToLua.CheckArgsCount(L, 2);
			NetReq netReq = (NetReq)ToLua.CheckObject(L, 1, typeof(NetReq));
			string strKey = ToLua.CheckString(L, 2);
			// GetParam is typed as object, so the result goes through the general ToLua.Push
			// overload rather than a push for a fixed type.
			object param = netReq.GetParam(strKey);
			ToLua.Push(L, param);
			// One result is returned: whatever GetParam produced for the key.
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetCustomParam(IntPtr L)
	{
		try
		{
			// Takes the NetReq and a single string, which is forwarded as-is to
			// NetReq.SetCustomParam.
			ToLua.CheckArgsCount(L, 2);
			NetReq netReq = (NetReq)ToLua.CheckObject(L, 1, typeof(NetReq));
			string strUrl = ToLua.CheckString(L, 2);
			netReq.SetCustomParam(strUrl);
			// Nothing is pushed, so the call evaluates to no values in Lua.
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ToUrl(IntPtr L)
	{
		try
		{
			// Only the NetReq itself is expected, so the Lua call is req:ToUrl() with no further
			// arguments.
			ToLua.CheckArgsCount(L, 1);
			NetReq netReq = (NetReq)ToLua.CheckObject(L, 1, typeof(NetReq));
			string s = netReq.ToUrl();
			// The string built by NetReq.ToUrl goes back to Lua as a plain string through
			// lua_pushstring.
			LuaDLL.lua_pushstring(L, s);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetLastNetCost(IntPtr L)
	{
		try
		{
			// The check demands zero arguments, which only a dot call such as
			// NetReq.GetLastNetCost() satisfies; req:GetLastNetCost() passes one argument and
			// fails here.
			ToLua.CheckArgsCount(L, 0);
			long lastNetCost = NetReq.GetLastNetCost();
			// The long result is pushed with tolua_pushint64 rather than lua_pushnumber, so the
			// full 64-bit value reaches Lua.
			LuaDLL.tolua_pushint64(L, lastNetCost);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetLastNetCost(IntPtr L)
	{
		try
		{
			// One argument is expected, the new value in slot 1, since no instance is involved.
			ToLua.CheckArgsCount(L, 1);
			// The Lua number is narrowed to float before NetReq sees it, so 16777217 arrives as
			// 16777216 because float keeps only 24 significant bits.
			float num = (float)LuaDLL.luaL_checknumber(L, 1);
			// At this layer the pair is asymmetric: GetLastNetCost pushes a 64-bit integer, while
			// this setter accepts a float.
			NetReq.SetLastNetCost(num);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	/// <summary>
	/// Every getter follows one shape: it reads slot 1 with ToLua.ToObject, casts it to NetReq,
	/// reads the field, pushes the value and returns 1 as the result count.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_host(IntPtr L)
	{
		// obj is declared outside the try so the catch can tell whether slot 1 produced an object.
		object obj = null;
		try
		{
			// If slot 1 yields null, the cast below also gives null, and reading the field then
			// throws a NullReferenceException that the catch handles.
			obj = ToLua.ToObject(L, 1);
			// A non-NetReq object in slot 1 makes this cast throw InvalidCastException; obj is
			// then non-null, so the catch reports that exception's own message.
			NetReq netReq = (NetReq)obj;
			string m_host = netReq.m_host;
			// The host string is pushed as a Lua string.
			LuaDLL.lua_pushstring(L, m_host);
			return 1;
		}
		catch (Exception e)
		{
			// The fixed "attempt to index m_host on a nil value" text is used only when obj stayed
			// null; in every other failure the exception's message is passed on.
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_host on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_command(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			string m_command = netReq.m_command;
			// Same shape as the m_host getter; the command string is pushed unchanged.
			LuaDLL.lua_pushstring(L, m_command);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_command on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_request_type(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// An int field pushed with lua_pushinteger; its setter truncates incoming Lua numbers
			// back to int.
			int m_request_type = netReq.m_request_type;
			LuaDLL.lua_pushinteger(L, m_request_type);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_request_type on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_can_abandon(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			bool m_can_abandon = netReq.m_can_abandon;
			// Pushed with lua_pushboolean, so Lua sees true or false rather than 1 or 0.
			LuaDLL.lua_pushboolean(L, m_can_abandon);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_can_abandon on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_abandon_other(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			bool m_abandon_other = netReq.m_abandon_other;
			// A boolean, exposed the same way as m_can_abandon.
			LuaDLL.lua_pushboolean(L, m_abandon_other);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_abandon_other on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_abandon_by_commond(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			bool m_abandon_by_commond = netReq.m_abandon_by_commond;
			// The Lua key keeps this member's spelling, m_abandon_by_commond, and scripts must use
			// it exactly.
			LuaDLL.lua_pushboolean(L, m_abandon_by_commond);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_abandon_by_commond on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_url(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			string m_url = netReq.m_url;
			// m_url is read back as a string; set_m_url requires a string in slot 2 when it is
			// written.
			LuaDLL.lua_pushstring(L, m_url);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_url on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_sync(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			bool m_sync = netReq.m_sync;
			// m_sync is a boolean, pushed as a Lua boolean.
			LuaDLL.lua_pushboolean(L, m_sync);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_sync on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_is_time_out(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			bool m_is_time_out = netReq.m_is_time_out;
			// m_is_time_out is read back as a Lua boolean, with no conversion beyond
			// lua_pushboolean.
			LuaDLL.lua_pushboolean(L, m_is_time_out);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_is_time_out on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_err_code(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_err_code = netReq.m_err_code;
			// m_err_code is an int; negative values pass through lua_pushinteger with their sign.
			LuaDLL.lua_pushinteger(L, m_err_code);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_err_code on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_time_cost(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			float m_time_cost = netReq.m_time_cost;
			// The float is widened to double by lua_pushnumber, so a value stored from 0.1 reads
			// back as 0.100000001490116 and not exactly 0.1.
			LuaDLL.lua_pushnumber(L, m_time_cost);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_time_cost on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_seq_num(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_seq_num = netReq.m_seq_num;
			// m_seq_num is an int, read back exactly as the int the setter stored.
			LuaDLL.lua_pushinteger(L, m_seq_num);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_seq_num on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_begin_time(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			float m_begin_time = netReq.m_begin_time;
			// Float widened on push, so a begin time stored from 0.2 reads back as
			// 0.200000002980232.
			LuaDLL.lua_pushnumber(L, m_begin_time);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_begin_time on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_time_out(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			float m_time_out = netReq.m_time_out;
			// Float widened on push, so a timeout stored from 0.3 reads back as 0.300000011920929.
			LuaDLL.lua_pushnumber(L, m_time_out);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_time_out on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_refresh_type(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_refresh_type = netReq.m_refresh_type;
			// m_refresh_type is an int pushed as a Lua integer value.
			LuaDLL.lua_pushinteger(L, m_refresh_type);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_refresh_type on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_need_response(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			bool m_need_response = netReq.m_need_response;
			// m_need_response is a boolean, pushed as a Lua boolean.
			LuaDLL.lua_pushboolean(L, m_need_response);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_need_response on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_pguide(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_pguide = netReq.m_pguide;
			// m_pguide is an int, exposed like the other int fields.
			LuaDLL.lua_pushinteger(L, m_pguide);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_pguide on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_is_login(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_is_login = netReq.m_is_login;
			// Although the name reads like a flag, m_is_login is an int and is pushed as a number,
			// not a boolean.
			LuaDLL.lua_pushinteger(L, m_is_login);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_is_login on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_wait_time(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			float m_wait_time = netReq.m_wait_time;
			// Float widened on push, so a wait time stored from 1.1 reads back as
			// 1.10000002384186.
			LuaDLL.lua_pushnumber(L, m_wait_time);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_wait_time on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_status(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_status = netReq.m_status;
			// m_status is an int pushed as a Lua integer value.
			LuaDLL.lua_pushinteger(L, m_status);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_status on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_isDone(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			bool isDone = netReq.isDone;
			// isDone is a boolean, pushed as a Lua boolean.
			LuaDLL.lua_pushboolean(L, isDone);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index isDone on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_can_process_pkg(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			bool m_can_process_pkg = netReq.m_can_process_pkg;
			// m_can_process_pkg is a boolean, pushed as a Lua boolean.
			LuaDLL.lua_pushboolean(L, m_can_process_pkg);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_can_process_pkg on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_table_data_list(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			var m_table_data_list = netReq.m_table_data_list;
			// The List object itself goes to PushObject; no Lua table is built from its elements
			// here.
			ToLua.PushObject(L, m_table_data_list);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_table_data_list on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_socket_response_list(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			var m_socket_response_list = netReq.m_socket_response_list;
			// As with m_table_data_list, the List of client_netio_protocol.ClientResponse goes to
			// Lua as an object.
			ToLua.PushObject(L, m_socket_response_list);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_socket_response_list on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_service_type(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_service_type = netReq.m_service_type;
			// m_service_type is an int pushed as a Lua integer value.
			LuaDLL.lua_pushinteger(L, m_service_type);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_service_type on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_is_socket(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			bool m_is_socket = netReq.m_is_socket;
			// m_is_socket is a boolean, pushed as a Lua boolean.
			LuaDLL.lua_pushboolean(L, m_is_socket);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_is_socket on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_uid(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_uid = netReq.m_uid;
			// m_uid is an int; any value within int range comes back unchanged.
			LuaDLL.lua_pushinteger(L, m_uid);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_uid on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_sid(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_sid = netReq.m_sid;
			// m_sid is an int, exposed the same way as m_uid.
			LuaDLL.lua_pushinteger(L, m_sid);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_sid on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_msid(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_msid = netReq.m_msid;
			// m_msid is an int, exposed the same way as m_sid.
			LuaDLL.lua_pushinteger(L, m_msid);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_msid on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_ksid(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_ksid = netReq.m_ksid;
			// m_ksid is an int, exposed the same way as m_msid.
			LuaDLL.lua_pushinteger(L, m_ksid);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_ksid on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_aid(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_aid = netReq.m_aid;
			// m_aid is an int pushed with lua_pushinteger.
			LuaDLL.lua_pushinteger(L, m_aid);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_aid on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_scene(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_scene = netReq.m_scene;
			// m_scene is an int pushed with lua_pushinteger.
			LuaDLL.lua_pushinteger(L, m_scene);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_scene on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_pos(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_pos = netReq.m_pos;
			// m_pos is a single int here, not a coordinate pair; it is pushed as one number.
			LuaDLL.lua_pushinteger(L, m_pos);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_pos on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_cid(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_cid = netReq.m_cid;
			// m_cid is an int pushed with lua_pushinteger.
			LuaDLL.lua_pushinteger(L, m_cid);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_cid on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_clv(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_clv = netReq.m_clv;
			// m_clv is an int pushed with lua_pushinteger.
			LuaDLL.lua_pushinteger(L, m_clv);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_clv on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_login_time(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			long m_login_time = netReq.m_login_time;
			// m_login_time is a long and is pushed with tolua_pushint64 instead of
			// lua_pushinteger, so values above int range keep every digit.
			LuaDLL.tolua_pushint64(L, m_login_time);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_login_time on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_cur_page(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			int m_cur_page = netReq.m_cur_page;
			// m_cur_page is an int; it is the last getter and follows the same shape as the rest.
			LuaDLL.lua_pushinteger(L, m_cur_page);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_cur_page on a nil value");
		}
	}

	/// <summary>
	/// Setters mirror the getters: slot 1 is the NetReq, slot 2 holds the new value, 0 is returned
	/// because nothing is pushed, and the same null-versus-other check picks the error text.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_host(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// The value is read before the assignment. With a null object, the
			// NullReferenceException comes from the assignment line after the string check has
			// already passed.
			string m_host = ToLua.CheckString(L, 2);
			netReq.m_host = m_host;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_host on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_command(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// The command must pass CheckString; the new string replaces the old one outright.
			string m_command = ToLua.CheckString(L, 2);
			netReq.m_command = m_command;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_command on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_request_type(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// The cast truncates toward zero, so 2.9 is stored as 2.
			int m_request_type = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_request_type = m_request_type;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_request_type on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_can_abandon(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// The value in slot 2 is read with luaL_checkboolean and stored as is.
			bool m_can_abandon = LuaDLL.luaL_checkboolean(L, 2);
			netReq.m_can_abandon = m_can_abandon;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_can_abandon on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_abandon_other(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// Read and stored the same way as m_can_abandon.
			bool m_abandon_other = LuaDLL.luaL_checkboolean(L, 2);
			netReq.m_abandon_other = m_abandon_other;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_abandon_other on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_abandon_by_commond(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// The Lua-side name must be spelled m_abandon_by_commond for this setter to be
			// reached.
			bool m_abandon_by_commond = LuaDLL.luaL_checkboolean(L, 2);
			netReq.m_abandon_by_commond = m_abandon_by_commond;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_abandon_by_commond on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_url(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// The new URL must pass CheckString before it is assigned.
			string m_url = ToLua.CheckString(L, 2);
			netReq.m_url = m_url;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_url on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_sync(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_sync takes its new value from slot 2 through luaL_checkboolean.
			bool m_sync = LuaDLL.luaL_checkboolean(L, 2);
			netReq.m_sync = m_sync;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_sync on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_is_time_out(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// The timeout flag takes its new value from slot 2 through luaL_checkboolean.
			bool m_is_time_out = LuaDLL.luaL_checkboolean(L, 2);
			netReq.m_is_time_out = m_is_time_out;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_is_time_out on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_err_code(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// Truncation goes toward zero, not down, so -3.7 is stored as -3 rather than -4.
			int m_err_code = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_err_code = m_err_code;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_err_code on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_time_cost(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// The double from Lua is narrowed to float here, which is where the 0.1 to
			// 0.100000001490116 change seen by the getter happens.
			float m_time_cost = (float)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_time_cost = m_time_cost;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_time_cost on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_seq_num(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// A whole number such as 10.0 is stored as exactly 10; a fractional part is dropped.
			int m_seq_num = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_seq_num = m_seq_num;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_seq_num on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_begin_time(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// Float keeps about seven significant digits, so 123456.789 is stored as
			// 123456.7890625.
			float m_begin_time = (float)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_begin_time = m_begin_time;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_begin_time on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_time_out(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// A number beyond float range, such as 1e40, becomes positive infinity when narrowed
			// here.
			float m_time_out = (float)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_time_out = m_time_out;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_time_out on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_refresh_type(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// A fractional refresh type such as 1.5 is stored as 1.
			int m_refresh_type = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_refresh_type = m_refresh_type;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_refresh_type on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_need_response(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_need_response takes its new value from slot 2 through luaL_checknumber's boolean
			// counterpart, luaL_checkboolean.
			bool m_need_response = LuaDLL.luaL_checkboolean(L, 2);
			netReq.m_need_response = m_need_response;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_need_response on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_pguide(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_pguide goes through the same double-to-int truncation as the other int setters.
			int m_pguide = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_pguide = m_pguide;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_pguide on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_is_login(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// This field is an int, so passing true fails luaL_checknumber; scripts must pass a
			// number.
			int m_is_login = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_is_login = m_is_login;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_is_login on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_wait_time(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// Binary fractions such as 2.5 survive the narrowing to float unchanged.
			float m_wait_time = (float)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_wait_time = m_wait_time;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_wait_time on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_status(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// luaL_checknumber also accepts a numeric string, so "42" stores 42.
			int m_status = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_status = m_status;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_status on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_isDone(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// isDone takes its new value from slot 2 through luaL_checkboolean.
			bool isDone = LuaDLL.luaL_checkboolean(L, 2);
			netReq.isDone = isDone;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index isDone on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_can_process_pkg(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_can_process_pkg takes its new value from slot 2 through luaL_checkboolean.
			bool m_can_process_pkg = LuaDLL.luaL_checkboolean(L, 2);
			netReq.m_can_process_pkg = m_can_process_pkg;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_can_process_pkg on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_table_data_list(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// Slot 2 must pass CheckObject as List<NetReq.TableDataNode>. The assignment replaces
			// the list reference and does not merge elements into the old list.
			var m_table_data_list = (System.Collections.Generic.List<NetReq.TableDataNode>)ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<NetReq.TableDataNode>));
			netReq.m_table_data_list = m_table_data_list;
			return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_table_data_list on a nil value");
        }
    }

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_socket_response_list(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// Slot 2 must pass CheckObject as List<client_netio_protocol.ClientResponse>, and the
			// field then refers to that list instead of the previous one.
			var m_socket_response_list = (System.Collections.Generic.List<client_netio_protocol.ClientResponse>)ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<client_netio_protocol.ClientResponse> ));
			netReq.m_socket_response_list = m_socket_response_list;
			return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_socket_response_list on a nil value");
        }
    }

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_service_type(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_service_type goes through luaL_checknumber and is truncated to int.
			int m_service_type = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_service_type = m_service_type;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_service_type on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_is_socket(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_is_socket takes its new value from slot 2 through luaL_checkboolean.
			bool m_is_socket = LuaDLL.luaL_checkboolean(L, 2);
			netReq.m_is_socket = m_is_socket;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_is_socket on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_uid(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// Whole numbers within int range, such as 123456, are stored exactly after the int
			// cast.
			int m_uid = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_uid = m_uid;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_uid on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_sid(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_sid follows the same int conversion as m_uid.
			int m_sid = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_sid = m_sid;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_sid on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_msid(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_msid follows the same int conversion as m_sid.
			int m_msid = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_msid = m_msid;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_msid on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_ksid(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_ksid follows the same int conversion as m_msid.
			int m_ksid = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_ksid = m_ksid;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_ksid on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_aid(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_aid is truncated to int like the other identifier fields.
			int m_aid = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_aid = m_aid;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_aid on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_scene(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_scene is truncated to int, so 4.99 is stored as 4.
			int m_scene = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_scene = m_scene;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_scene on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_pos(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_pos is truncated to int, so -0.5 is stored as 0.
			int m_pos = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_pos = m_pos;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_pos on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_cid(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_cid goes through luaL_checknumber and is truncated to int.
			int m_cid = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_cid = m_cid;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_cid on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_clv(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_clv goes through luaL_checknumber and is truncated to int.
			int m_clv = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_clv = m_clv;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_clv on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_login_time(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// tolua_checkint64 reads slot 2 as a 64-bit integer, so a value such as 5000000000
			// keeps all its digits instead of passing through an int cast like the other numeric
			// setters.
			long m_login_time = LuaDLL.tolua_checkint64(L, 2);
			netReq.m_login_time = m_login_time;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_login_time on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_cur_page(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			NetReq netReq = (NetReq)obj;
			// m_cur_page is the last setter; it reads a number and truncates it to int like the
			// rest.
			int m_cur_page = (int)LuaDLL.luaL_checknumber(L, 2);
			netReq.m_cur_page = m_cur_page;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index m_cur_page on a nil value");
		}
	}
}
