/// <summary>
/// Exposes Unity's QueueMode enum to Lua: Register builds an enum table with two fields that push
/// the matching values, plus an IntToEnum function that turns a Lua number into a QueueMode.
/// </summary>
public class UnityEngine_QueueModeWrap
{
	public UnityEngine_QueueModeWrap()
	{
	}

	public static void Register(LuaInterface.LuaState L)
	{
		// The RegVar and RegFunction calls between BeginEnum and EndEnum attach to the QueueMode
		// table, so they must stay inside that pair.
		L.BeginEnum(typeof(UnityEngine.QueueMode));
		L.RegVar("CompleteOthers", new LuaInterface.LuaCSFunction(UnityEngine_QueueModeWrap.get_CompleteOthers), null);
		L.RegVar("PlayNow", new LuaInterface.LuaCSFunction(UnityEngine_QueueModeWrap.get_PlayNow), null);
		L.RegFunction("IntToEnum", new LuaInterface.LuaCSFunction(UnityEngine_QueueModeWrap.IntToEnum));
		L.EndEnum();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_CompleteOthers(System.IntPtr L)
	{
		LuaInterface.ToLua.Push(L, UnityEngine.QueueMode.CompleteOthers);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_PlayNow(System.IntPtr L)
	{
		LuaInterface.ToLua.Push(L, UnityEngine.QueueMode.PlayNow);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int IntToEnum(System.IntPtr L)
	{
		// Reads argument 1 as a Lua number and casts it to int, which drops the fraction toward
		// zero, so 1.9 becomes 1.
		int num = (int)LuaInterface.LuaDLL.lua_tonumber(L, 1);
		UnityEngine.QueueMode o = (UnityEngine.QueueMode)num;
		LuaInterface.ToLua.Push(L, o);
		// Each callback returns the count of values it pushed, here one, for Lua to receive.
		return 1;
	}
}
