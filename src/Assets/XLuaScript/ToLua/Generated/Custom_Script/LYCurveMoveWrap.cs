/*
 * Lets Lua drive LYCurveMove components. Begin converts a Lua array of Vector3 values, a number
 * and a callback into C# values and calls the component's Begin. Stop calls the component's Stop,
 * and __eq uses Unity's object equality.
 */
using System;
using LuaInterface;

public class LYCurveMoveWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(LYCurveMove), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("Begin", Begin);
		L.RegFunction("Stop", Stop);
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Begin(System.IntPtr L)
	{
		try
		{
			// There are four slots because the component itself is slot 1 under obj:Begin(points,
			// n, fn).
			ToLua.CheckArgsCount(L, 4);
			LYCurveMove obj = (LYCurveMove)ToLua.CheckObject(L, 1, typeof(LYCurveMove));
			UnityEngine.Vector3[] arg0 = ToLua.CheckObjectArray<UnityEngine.Vector3>(L, 2);
			// The Lua double is narrowed to float, so the value may lose precision.
			System.Single arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
			System.Action arg2 = null;
			LuaTypes funcType = LuaDLL.lua_type(L, 4);

			// A Lua function in slot 4 is wrapped into a System.Action, while any other value must
			// pass CheckObject as an Action.
			if (funcType != LuaTypes.LUA_TFUNCTION)
			{
				arg2 = (System.Action)ToLua.CheckObject(L, 4, typeof(System.Action));
			}
			else
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 4);
				arg2 = DelegateFactory.CreateDelegate(typeof(System.Action), func) as System.Action;
			}

			obj.Begin(arg0, arg1, arg2);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Stop(System.IntPtr L)
	{
		try
		{
			// Only the component is expected, so Lua must call obj:Stop() with colon syntax.
			ToLua.CheckArgsCount(L, 1);
			LYCurveMove obj = (LYCurveMove)ToLua.CheckObject(L, 1, typeof(LYCurveMove));
			obj.Stop();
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
			// Unity's overloaded == makes a destroyed component compare equal to null.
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
