/*
 * Exposes LYFileUtil to Lua. Register adds a zero-argument constructor, static helpers for files,
 * encrypted text, streaming assets and compression, and a static bytes field. Each private
 * function below unpacks Lua arguments, calls the matching static LYFileUtil method and pushes its
 * integer status. Loaders that produce text through an out parameter push that text as a second
 * result after the status. Exceptions from argument checks or from LYFileUtil are caught and
 * passed to toluaL_exception, so they surface as Lua errors instead of escaping the callback.
 */
using System;
using LuaInterface;

public class LYFileUtilWrap
{
	public static void Register(LuaState L)
	{
		// System.Object as the base gives the class no Unity base type. New below is the only
		// constructor exposed.
		L.BeginClass(typeof(LYFileUtil), typeof(System.Object), null);
		L.RegFunction("CreateDirectory", new LuaCSFunction(LYFileUtilWrap.CreateDirectory));
		L.RegFunction("ExistDirectory", new LuaCSFunction(LYFileUtilWrap.ExistDirectory));
		L.RegFunction("ExistFile", new LuaCSFunction(LYFileUtilWrap.ExistFile));
		L.RegFunction("DeleteFile", new LuaCSFunction(LYFileUtilWrap.DeleteFile));
		L.RegFunction("AppendString", new LuaCSFunction(LYFileUtilWrap.AppendString));
		L.RegFunction("SaveString", new LuaCSFunction(LYFileUtilWrap.SaveString));
		L.RegFunction("LoadString", new LuaCSFunction(LYFileUtilWrap.LoadString));
		L.RegFunction("SaveBytes", new LuaCSFunction(LYFileUtilWrap.SaveBytes));
		L.RegFunction("LoadBytes", new LuaCSFunction(LYFileUtilWrap.LoadBytes));
		L.RegFunction("LoadEncryptString", new LuaCSFunction(LYFileUtilWrap.LoadEncryptString));
		L.RegFunction("SaveEncryptString", new LuaCSFunction(LYFileUtilWrap.SaveEncryptString));
		L.RegFunction("LoadStreamingAssetsString", new LuaCSFunction(LYFileUtilWrap.LoadStreamingAssetsString));
		L.RegFunction("LoadStreamingAssetsBytes", new LuaCSFunction(LYFileUtilWrap.LoadStreamingAssetsBytes));
		L.RegFunction("UnCompressBytes", new LuaCSFunction(LYFileUtilWrap.UnCompressBytes));
		L.RegFunction("CompressBytes", new LuaCSFunction(LYFileUtilWrap.CompressBytes));
		// Lua reaches the constructor under the name New, not under the C# method name.
		L.RegFunction("New", new LuaCSFunction(LYFileUtilWrap._CreateLYFileUtil));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		// bytes is registered like a field, but its getter and setter touch the static
		// LYFileUtil.bytes, so all LYFileUtil values seen from Lua share one array.
		L.RegVar("bytes", new LuaCSFunction(LYFileUtilWrap.get_bytes), new LuaCSFunction(LYFileUtilWrap.set_bytes));
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateLYFileUtil(IntPtr L)
	{
		int result;
		try
		{
			// lua_gettop gives the argument count. Only a call with none builds an object. Any
			// argument, as in LYFileUtil.New(1), is rejected through luaL_throw with the ctor
			// message.
			int num = LuaDLL.lua_gettop(L);
			if (num == 0)
			{
				LYFileUtil o = new LYFileUtil();
				// PushObject hands the new instance to Lua as the single result.
				ToLua.PushObject(L, o);
				result = 1;
			}
			else
			{
				result = LuaDLL.luaL_throw(L, "invalid arguments to ctor method: LYFileUtil.New");
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int CreateDirectory(IntPtr L)
	{
		int result;
		try
		{
			// Each wrapped helper checks the exact argument count first. Extra or missing
			// arguments are therefore reported as Lua errors before LYFileUtil is touched.
			ToLua.CheckArgsCount(L, 1);
			string value = ToLua.CheckString(L, 1);
			// The integer returned by LYFileUtil goes back to Lua unchanged as the call's only
			// result.
			int in_num = LYFileUtil.CreateDirectory(value);
			LuaDLL.lua_pushinteger(L, in_num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ExistDirectory(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string strValue = ToLua.CheckString(L, 1);
			// The existence checks push a Lua boolean instead of an integer status.
			bool b = LYFileUtil.ExistDirectory(strValue);
			LuaDLL.lua_pushboolean(L, b);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ExistFile(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string strValue = ToLua.CheckString(L, 1);
			bool b = LYFileUtil.ExistFile(strValue);
			LuaDLL.lua_pushboolean(L, b);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int DeleteFile(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string filename = ToLua.CheckString(L, 1);
			int in_num = LYFileUtil.DeleteFile(filename);
			LuaDLL.lua_pushinteger(L, in_num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AppendString(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			string filename = ToLua.CheckString(L, 1);
			string text = ToLua.CheckString(L, 2);
			int in_num = LYFileUtil.AppendString(filename, text);
			LuaDLL.lua_pushinteger(L, in_num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SaveString(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			string filename = ToLua.CheckString(L, 1);
			string text = ToLua.CheckString(L, 2);
			int in_num = LYFileUtil.SaveString(filename, text);
			LuaDLL.lua_pushinteger(L, in_num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadString(IntPtr L)
	{
		int result;
		try
		{
			// Two arguments are required but only the first is read. The second fills the slot of
			// the C# out parameter, so Lua calls this as LoadString(path, nil) and gets back the
			// status and the loaded text.
			ToLua.CheckArgsCount(L, 2);
			string filename = ToLua.CheckString(L, 1);
			string outValue;
			int in_num = LYFileUtil.LoadString(filename, out outValue);
			LuaDLL.lua_pushinteger(L, in_num);
			LuaDLL.lua_pushstring(L, outValue);
			// Returning 2 tells Lua that both pushed values, status then text, are results.
			result = 2;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SaveBytes(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			string filename = ToLua.CheckString(L, 1);
			byte[] array = ToLua.CheckByteBuffer(L, 2);
			int in_num = LYFileUtil.SaveBytes(filename, array);
			LuaDLL.lua_pushinteger(L, in_num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadBytes(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string filename = ToLua.CheckString(L, 1);
			// Only the status integer is pushed; no byte data comes back through this call.
			int in_num = LYFileUtil.LoadBytes(filename);
			LuaDLL.lua_pushinteger(L, in_num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadEncryptString(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			string filename = ToLua.CheckString(L, 1);
			string outValue;
			int in_num = LYFileUtil.LoadEncryptString(filename, out outValue);
			LuaDLL.lua_pushinteger(L, in_num);
			LuaDLL.lua_pushstring(L, outValue);
			result = 2;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SaveEncryptString(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			string filename = ToLua.CheckString(L, 1);
			string inValue = ToLua.CheckString(L, 2);
			// The Lua order is filename then text, while the C# call receives the text first and
			// the filename second.
			int in_num = LYFileUtil.SaveEncryptString(inValue, filename);
			LuaDLL.lua_pushinteger(L, in_num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadStreamingAssetsString(IntPtr L)
	{
		int result;
		try
		{
			// This follows the same two-argument out-parameter pattern as LoadString, returning
			// status and text.
			ToLua.CheckArgsCount(L, 2);
			string filename = ToLua.CheckString(L, 1);
			string outValue;
			int in_num = LYFileUtil.LoadStreamingAssetsString(filename, out outValue);
			LuaDLL.lua_pushinteger(L, in_num);
			LuaDLL.lua_pushstring(L, outValue);
			result = 2;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadStreamingAssetsBytes(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string filename = ToLua.CheckString(L, 1);
			int in_num = LYFileUtil.LoadStreamingAssetsBytes(filename);
			LuaDLL.lua_pushinteger(L, in_num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int UnCompressBytes(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// The byte buffer is the only argument, and only the integer status from LYFileUtil is
			// pushed back.
			byte[] inBytes = ToLua.CheckByteBuffer(L, 1);
			int in_num = LYFileUtil.UnCompressBytes(inBytes);
			LuaDLL.lua_pushinteger(L, in_num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int CompressBytes(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			byte[] inBytes = ToLua.CheckByteBuffer(L, 1);
			int in_num = LYFileUtil.CompressBytes(inBytes);
			LuaDLL.lua_pushinteger(L, in_num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_bytes(IntPtr L)
	{
		int result;
		try
		{
			// tolua_pushlstring passes an explicit length, so the Lua string keeps every byte,
			// zeros included. If the static array is null, reading Length throws and the catch
			// reports it to Lua.
			LuaDLL.tolua_pushlstring(L, LYFileUtil.bytes, LYFileUtil.bytes.Length);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_bytes(IntPtr L)
	{
		int result;
		try
		{
			// The new array is read from index 2, so whatever sits at index 1 is ignored. The
			// assignment replaces the static array shared by all users of the class.
			byte[] bytes = ToLua.CheckByteBuffer(L, 2);
			LYFileUtil.bytes = bytes;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
}
