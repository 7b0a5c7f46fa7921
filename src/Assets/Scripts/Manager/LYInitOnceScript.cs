/*
 * Exposes the LYGrid MonoBehaviour to Lua through ToLua. Register declares LYGrid as a Lua class
 * that derives from MonoBehaviour and binds two methods, an equality metamethod, a tostring
 * metamethod and nine fields, each field through a getter and setter pair below. Every callback
 * receives the raw Lua state and reads its arguments by stack slot, with slot 1 holding the grid.
 * It then calls the matching LYGrid member, pushes any result and returns how many values it
 * pushed. Any exception is turned into a Lua error by toluaL_exception, so a bad call from a
 * script is reported inside Lua.
 */
using System;
using LuaInterface;

public class LYGridWrap
{
	/// <summary>
	/// The bindings must sit between BeginClass and EndClass on the same LuaState. A name bound
	/// with RegVar behaves as a field in Lua, so a script that writes grid.m_col_num = 3 reaches
	/// set_m_col_num, and a script that reads grid.m_col_num reaches get_m_col_num.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(LYGrid), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("AddItems", AddItems);
		L.RegFunction("UpdateView", UpdateView);
		// __eq routes Lua's == between two LYGrid userdata values through op_Equality instead of
		// comparing them by userdata identity.
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("m_objects_panel_trans", get_m_objects_panel_trans, set_m_objects_panel_trans);
		L.RegVar("m_grid_root_trans", get_m_grid_root_trans, set_m_grid_root_trans);
		L.RegVar("m_grid_pool_root", get_m_grid_pool_root, set_m_grid_pool_root);
		L.RegVar("m_col_num", get_m_col_num, set_m_col_num);
		L.RegVar("m_interlace", get_m_interlace, set_m_interlace);
		L.RegVar("m_cell_tb_padding", get_m_cell_tb_padding, set_m_cell_tb_padding);
		L.RegVar("m_row_min_height", get_m_row_min_height, set_m_row_min_height);
		L.RegVar("m_row_width", get_m_row_width, set_m_row_width);
		L.RegVar("m_col_style", get_m_col_style, set_m_col_style);
		L.EndClass();
	}

	/// <summary>
	/// Called from Lua as grid:AddItems(key, list, onCreate, onCreateAfter). Exactly five stack
	/// slots are required, counting the grid in slot 1, so leaving out a trailing callback raises a
	/// Lua error from CheckArgsCount.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddItems(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 5);
			LYGrid grid = (LYGrid)ToLua.CheckObject(L, 1, typeof(LYGrid));
			string key = ToLua.CheckString(L, 2);
			object[] list = ToLua.CheckObjectArray(L, 3);
			Action<UnityEngine.Transform, object, int> onCreateItem = null;
			LuaTypes createType = LuaDLL.lua_type(L, 4);

			// A Lua function in slot 4 is wrapped into a C# delegate through DelegateFactory.
			// Anything else goes to CheckObject, which accepts only an existing Action<Transform,
			// object, int> and raises a Lua error otherwise.
			if (createType != LuaTypes.LUA_TFUNCTION)
			{
				onCreateItem = (Action<UnityEngine.Transform, object, int>)ToLua.CheckObject(L, 4, typeof(Action<UnityEngine.Transform, object, int>));
			}
			else
			{
				LuaFunction createFunc = ToLua.ToLuaFunction(L, 4);
				onCreateItem = DelegateFactory.CreateDelegate(typeof(Action<UnityEngine.Transform, object, int>), createFunc) as Action<UnityEngine.Transform, object, int>;
			}

			Action<UnityEngine.Transform, int> onCreateItemAfter = null;
			LuaTypes afterType = LuaDLL.lua_type(L, 5);

			// Slot 5 follows the same two paths as slot 4, but with the two-argument
			// Action<Transform, int> type.
			if (afterType != LuaTypes.LUA_TFUNCTION)
			{
				onCreateItemAfter = (Action<UnityEngine.Transform, int>)ToLua.CheckObject(L, 5, typeof(Action<UnityEngine.Transform, int>));
			}
			else
			{
				LuaFunction afterFunc = ToLua.ToLuaFunction(L, 5);
				onCreateItemAfter = DelegateFactory.CreateDelegate(typeof(Action<UnityEngine.Transform, int>), afterFunc) as Action<UnityEngine.Transform, int>;
			}

			grid.AddItems(key, list, onCreateItem, onCreateItemAfter);
			// Nothing is pushed back to Lua, so the result count is 0.
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int UpdateView(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			LYGrid grid = (LYGrid)ToLua.CheckObject(L, 1, typeof(LYGrid));
			// Both bounds arrive as Lua numbers and are cast to int, which truncates toward zero,
			// so 2.9 becomes 2 and -1.5 becomes -1.
			int from = (int)LuaDLL.luaL_checknumber(L, 2);
			int to = (int)LuaDLL.luaL_checknumber(L, 3);
			grid.UpdateView(from, to);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int op_Equality(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// ToObject does not check types, so an argument that is not a UnityEngine.Object makes
			// this cast throw, and the catch reports it as a Lua error. Because both sides are
			// typed as UnityEngine.Object, Unity's overloaded == is used, and a destroyed object
			// compares equal to null instead of being compared by plain reference.
			UnityEngine.Object left = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object right = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool equal = left == right;
			LuaDLL.lua_pushboolean(L, equal);
			// One boolean is pushed, so the callback returns 1.
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_m_objects_panel_trans(IntPtr L)
	{
		// o is declared outside the try so that the catch can tell a nil receiver from other
		// failures. When slot 1 yields null, the field read throws, and the message names the
		// field being indexed instead of giving the raw exception text.
		object o = null;

		try
		{
			// The getters and setters read slot 1 with ToObject rather than CheckObject, so the
			// receiver's type is tested only by the LYGrid cast that follows.
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			UnityEngine.Transform value = grid.m_objects_panel_trans;
			// Casting to UnityEngine.Object selects the ToLua.Push overload for Unity objects
			// instead of a general object push.
			ToLua.Push(L, (UnityEngine.Object)value);
			return 1;
		}
		catch (Exception e)
		{
			// A slot-1 value of the wrong type fails at the LYGrid cast. Since o is then non-null,
			// the exception's own message is reported.
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_objects_panel_trans on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_m_grid_root_trans(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			UnityEngine.Transform value = grid.m_grid_root_trans;
			ToLua.Push(L, (UnityEngine.Object)value);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_grid_root_trans on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_m_grid_pool_root(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			UnityEngine.Transform value = grid.m_grid_pool_root;
			ToLua.Push(L, (UnityEngine.Object)value);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_grid_pool_root on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_m_col_num(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			int value = grid.m_col_num;
			// The int fields are sent back to Lua with lua_pushinteger, so Lua receives whole
			// numbers.
			LuaDLL.lua_pushinteger(L, value);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_col_num on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_m_interlace(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			bool value = grid.m_interlace;
			LuaDLL.lua_pushboolean(L, value);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_interlace on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_m_cell_tb_padding(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			int value = grid.m_cell_tb_padding;
			LuaDLL.lua_pushinteger(L, value);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_cell_tb_padding on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_m_row_min_height(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			int value = grid.m_row_min_height;
			LuaDLL.lua_pushinteger(L, value);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_row_min_height on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_m_row_width(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			int value = grid.m_row_width;
			LuaDLL.lua_pushinteger(L, value);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_row_width on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_m_col_style(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			string value = grid.m_col_style;
			LuaDLL.lua_pushstring(L, value);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_col_style on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_m_objects_panel_trans(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			// The new value must be a Transform. CheckUnityObject raises a Lua error for any other
			// type before the assignment runs.
			UnityEngine.Transform value = (UnityEngine.Transform)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.Transform));
			grid.m_objects_panel_trans = value;
			// Setters push nothing and return 0.
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_objects_panel_trans on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_m_grid_root_trans(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			UnityEngine.Transform value = (UnityEngine.Transform)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.Transform));
			grid.m_grid_root_trans = value;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_grid_root_trans on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_m_grid_pool_root(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			UnityEngine.Transform value = (UnityEngine.Transform)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.Transform));
			grid.m_grid_pool_root = value;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_grid_pool_root on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_m_col_num(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			// As in UpdateView, the Lua number is truncated to int, so assigning 3.7 stores 3.
			int value = (int)LuaDLL.luaL_checknumber(L, 2);
			grid.m_col_num = value;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_col_num on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_m_interlace(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			// luaL_checkboolean requires an actual Lua boolean in slot 2.
			bool value = LuaDLL.luaL_checkboolean(L, 2);
			grid.m_interlace = value;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_interlace on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_m_cell_tb_padding(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			int value = (int)LuaDLL.luaL_checknumber(L, 2);
			grid.m_cell_tb_padding = value;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_cell_tb_padding on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_m_row_min_height(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			int value = (int)LuaDLL.luaL_checknumber(L, 2);
			grid.m_row_min_height = value;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_row_min_height on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_m_row_width(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			int value = (int)LuaDLL.luaL_checknumber(L, 2);
			grid.m_row_width = value;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_row_width on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_m_col_style(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			LYGrid grid = (LYGrid)o;
			// m_col_style is the one string-valued field in this binding, and CheckString takes
			// its text from slot 2.
			string value = ToLua.CheckString(L, 2);
			grid.m_col_style = value;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_col_style on a nil value" : e.Message);
		}
	}
}
