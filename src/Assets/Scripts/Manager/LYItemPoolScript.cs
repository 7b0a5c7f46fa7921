/*
 * Makes the plain C# class LYItemPool usable from Lua through ToLua. Register binds a
 * zero-argument New constructor, nine instance methods and a tostring metamethod. Each
 * instance-method callback checks the exact argument count and takes the pool from slot 1 with
 * CheckObject. It then converts the remaining slots to C# values, forwards them to the matching
 * LYItemPool method and pushes back at most one result. Exceptions are reported to Lua as errors
 * through toluaL_exception.
 */
using System;
using LuaInterface;

public class LYItemPoolWrap
{
	public static void Register(LuaState L)
	{
		// Unlike LYGrid, the base type is object rather than a Unity type, so script code creates
		// instances through the New binding below.
		L.BeginClass(typeof(LYItemPool), typeof(object), null);
		L.RegFunction("Init", Init);
		L.RegFunction("GetParent", GetParent);
		L.RegFunction("AddItem", AddItem);
		L.RegFunction("HasItem", HasItem);
		L.RegFunction("GetItem", GetItem);
		L.RegFunction("JudgeItemNeedForceDrawCall", JudgeItemNeedForceDrawCall);
		L.RegFunction("SetOtherDeactive", SetOtherDeactive);
		L.RegFunction("SetOtherPosition", SetOtherPosition);
		L.RegFunction("ClearAllItem", ClearAllItem);
		L.RegFunction("New", _CreateLYItemPool);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateLYItemPool(IntPtr L)
	{
		try
		{
			// lua_gettop counts the arguments. LYItemPool.New() gives 0 and builds a pool, while
			// LYItemPool:New() passes the class table as an argument, gives 1 and reaches the
			// error below.
			int count = LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				LYItemPool pool = new LYItemPool();
				// PushObject hands the new instance to Lua as userdata, which is the single value
				// returned.
				ToLua.PushObject(L, pool);
				return 1;
			}

			return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: LYItemPool.New");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			LYItemPool pool = (LYItemPool)ToLua.CheckObject(L, 1, typeof(LYItemPool));
			UnityEngine.Transform parent = (UnityEngine.Transform)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.Transform));
			pool.Init(parent);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetParent(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			LYItemPool pool = (LYItemPool)ToLua.CheckObject(L, 1, typeof(LYItemPool));
			UnityEngine.Transform parent = pool.GetParent();
			ToLua.Push(L, (UnityEngine.Object)parent);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddItem(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 4);
			LYItemPool pool = (LYItemPool)ToLua.CheckObject(L, 1, typeof(LYItemPool));
			UnityEngine.Transform item = (UnityEngine.Transform)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.Transform));
			bool active = LuaDLL.luaL_checkboolean(L, 3);
			// index is truncated to int, so 4.5 becomes 4.
			int index = (int)LuaDLL.luaL_checknumber(L, 4);
			pool.AddItem(item, active, index);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int HasItem(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			LYItemPool pool = (LYItemPool)ToLua.CheckObject(L, 1, typeof(LYItemPool));
			string name = ToLua.CheckString(L, 2);
			bool has = pool.HasItem(name);
			LuaDLL.lua_pushboolean(L, has);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetItem(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			LYItemPool pool = (LYItemPool)ToLua.CheckObject(L, 1, typeof(LYItemPool));
			string name = ToLua.CheckString(L, 2);
			// drawCall arrives as a Lua number and is truncated to int before GetItem runs.
			int drawCall = (int)LuaDLL.luaL_checknumber(L, 3);
			UnityEngine.Transform item = pool.GetItem(name, drawCall);
			ToLua.Push(L, (UnityEngine.Object)item);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int JudgeItemNeedForceDrawCall(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			LYItemPool pool = (LYItemPool)ToLua.CheckObject(L, 1, typeof(LYItemPool));
			int index = (int)LuaDLL.luaL_checknumber(L, 2);
			// Here the slot order is the index first and then the Transform, which is the reverse
			// of AddItem's order of item, flag, then index.
			UnityEngine.Transform itemTrans = (UnityEngine.Transform)ToLua.CheckUnityObject(L, 3, typeof(UnityEngine.Transform));
			bool needed = pool.JudgeItemNeedForceDrawCall(index, itemTrans);
			LuaDLL.lua_pushboolean(L, needed);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetOtherDeactive(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			LYItemPool pool = (LYItemPool)ToLua.CheckObject(L, 1, typeof(LYItemPool));
			pool.SetOtherDeactive();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetOtherPosition(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			LYItemPool pool = (LYItemPool)ToLua.CheckObject(L, 1, typeof(LYItemPool));
			// ToVector3 converts the Lua-side Vector3 in slot 2 into a UnityEngine.Vector3.
			UnityEngine.Vector3 pos = ToLua.ToVector3(L, 2);
			pool.SetOtherPosition(pos);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ClearAllItem(IntPtr L)
	{
		try
		{
			// Only the pool itself is passed, and CheckArgsCount(L, 1) rejects any extra
			// arguments.
			ToLua.CheckArgsCount(L, 1);
			LYItemPool pool = (LYItemPool)ToLua.CheckObject(L, 1, typeof(LYItemPool));
			pool.ClearAllItem();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null);
		}
	}
}
