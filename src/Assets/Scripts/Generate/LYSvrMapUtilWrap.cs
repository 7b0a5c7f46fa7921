/*
 * Exposes LYSvrMapUtil to Lua as a New constructor plus two static functions, InitPrefabRoot and
 * SetPrefab. Neither function reads an instance from the stack, so Lua calls them with dot syntax.
 * Each callback turns exceptions into Lua errors through toluaL_exception.
 */
using System;
using LuaInterface;

public class LYSvrMapUtilWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(LYSvrMapUtil), typeof(object));
		L.RegFunction("InitPrefabRoot", new LuaCSFunction(LYSvrMapUtilWrap.InitPrefabRoot));
		L.RegFunction("SetPrefab", new LuaCSFunction(LYSvrMapUtilWrap.SetPrefab));
		L.RegFunction("New", new LuaCSFunction(LYSvrMapUtilWrap._CreateLYSvrMapUtil));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateLYSvrMapUtil(IntPtr L)
	{
		int result;
		try
		{
			// lua_gettop gives the argument count. Only a call with no arguments builds an
			// instance, and any other call raises the invalid-arguments error through luaL_throw.
			int num = LuaDLL.lua_gettop(L);
			if (num == 0)
			{
				LYSvrMapUtil o = new LYSvrMapUtil();
				ToLua.PushObject(L, o);
				result = 1;
			}
			else
			{
				result = LuaDLL.luaL_throw(L, "invalid arguments to ctor method: LYSvrMapUtil.New");
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int InitPrefabRoot(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// CheckUnityObject requires argument 1 to be a Transform.
			UnityEngine.Transform inRoot = (UnityEngine.Transform)ToLua.CheckUnityObject(L, 1, typeof(UnityEngine.Transform));
			LYSvrMapUtil.InitPrefabRoot(inRoot);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetPrefab(IntPtr L)
	{
		int result;
		try
		{
			// Needs a Transform root followed by two strings, passed on in order as name and
			// assetName.
			ToLua.CheckArgsCount(L, 3);
			UnityEngine.Transform root = (UnityEngine.Transform)ToLua.CheckUnityObject(L, 1, typeof(UnityEngine.Transform));
			string name = ToLua.CheckString(L, 2);
			string assetName = ToLua.CheckString(L, 3);
			LYSvrMapUtil.SetPrefab(root, name, assetName);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
}
