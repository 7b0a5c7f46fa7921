/*
 * Exposes IapUtil's static members to Lua through ToLua. Register builds a Lua class table for
 * IapUtil that derives from MonoBehaviour. Each function wrapper reads its arguments from the Lua
 * stack, calls the matching IapUtil member, pushes any result and returns how many values it
 * pushed. Exceptions thrown on the C# side reach toluaL_exception and surface as Lua errors
 * instead of crossing the native boundary. The RegVar pairs let Lua read and replace IapUtil's
 * static product-id array and its four callback fields. The three delegate constructors let
 * scripts turn Lua functions into IapUtil callback delegates.
 */
using System;
using LuaInterface;

public class IapUtilWrap
{
	/// <summary>
	/// Registrations attach to the class opened by BeginClass, so any new RegFunction or RegVar
	/// belongs between it and EndClass.
	/// </summary>
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(IapUtil), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("HasProduct", HasProduct);
		L.RegFunction("GetProductByGems", GetProductByGems);
		L.RegFunction("IsSubScriptProduct", IsSubScriptProduct);
		L.RegFunction("GetProductByDays", GetProductByDays);
		L.RegFunction("GetGemByProductId", GetGemByProductId);
		L.RegFunction("Purchase", Purchase);
		L.RegFunction("IsProductListValid", IsProductListValid);
		L.RegFunction("Init", Init);
		L.RegFunction("Clear", Clear);
		L.RegFunction("GetProductFormattedPrice", GetProductFormattedPrice);
		L.RegFunction("GetIapBoughtBrief", GetIapBoughtBrief);
		L.RegFunction("RealGemsToPrice", RealGemsToPrice);
		// __eq routes Lua's == on two IapUtil values to op_Equality below, and __tostring uses the
		// library's generic formatter.
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// Each RegVar pairs a getter with a setter: a Lua read runs the get_ wrapper and a Lua
		// assignment runs the set_ wrapper.
		L.RegVar("m_real_product_id", get_m_real_product_id, set_m_real_product_id);
		L.RegVar("purchaseSuccessCallBack", get_purchaseSuccessCallBack, set_purchaseSuccessCallBack);
		L.RegVar("purchaseFailedCallBack", get_purchaseFailedCallBack, set_purchaseFailedCallBack);
		L.RegVar("receivedEventCallBack", get_receivedEventCallBack, set_receivedEventCallBack);
		L.RegVar("receivedFailEventCallBack", get_receivedFailEventCallBack, set_receivedFailEventCallBack);
		// These names let Lua build delegate objects of IapUtil's nested callback types, for
		// example IapUtil.IapStringCallBack(fn) or IapUtil.IapStringCallBack(fn, self), which can
		// then be assigned to the callback fields.
		L.RegFunction("IapStringCallBack", IapUtil_IapStringCallBack);
		L.RegFunction("IapReceivedEventCallBack", IapUtil_IapReceivedEventCallBack);
		L.RegFunction("IapPurchaseCallBack", IapUtil_IapPurchaseCallBack);
		L.EndClass();
	}

	/// <summary>
	/// The function wrappers up to op_Equality follow one pattern. CheckArgsCount raises a Lua
	/// error when the call has any other number of arguments. The int returned is the number of
	/// values left on the stack for the Lua caller. The catch block hands exceptions to
	/// toluaL_exception.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int HasProduct(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			System.String arg0 = ToLua.CheckString(L, 1);
			System.Boolean o = IapUtil.HasProduct(arg0);
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetProductByGems(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// Lua numbers arrive as doubles, and the int cast truncates toward zero, so a Lua
			// value of 120.9 reaches GetProductByGems as 120.
			System.Int32 arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
			ProductInfo o = IapUtil.GetProductByGems(arg0);
			LuaInterface.ToLua.PushObject(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int IsSubScriptProduct(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			System.String arg0 = ToLua.CheckString(L, 1);
			System.Boolean o = IapUtil.IsSubScriptProduct(arg0);
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetProductByDays(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// The day count goes through the same truncating conversion, so 29.5 becomes 29.
			System.Int32 arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
			ProductInfo o = IapUtil.GetProductByDays(arg0);
			LuaInterface.ToLua.PushObject(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetGemByProductId(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			System.String arg0 = ToLua.CheckString(L, 1);
			System.Int32 o = IapUtil.GetGemByProductId(arg0);
			LuaInterface.LuaDLL.lua_pushinteger(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Purchase(System.IntPtr L)
	{
		try
		{
			// Lua supplies only the product id; the second argument to IapUtil.Purchase is fixed
			// here, so Lua callers cannot choose it.
			ToLua.CheckArgsCount(L, 1);
			System.String arg0 = ToLua.CheckString(L, 1);
			IapUtil.Purchase(arg0, "0_0");
			// Purchase gives Lua nothing back directly, so zero values are returned.
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int IsProductListValid(System.IntPtr L)
	{
		try
		{
			// Takes no arguments; passing any argument from Lua raises an error before
			// IsProductListValid runs.
			ToLua.CheckArgsCount(L, 0);
			System.Boolean o = IapUtil.IsProductListValid();
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Init(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			// Init and Clear push nothing and return 0, so the Lua call yields no values.
			IapUtil.Init();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Clear(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			IapUtil.Clear();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetProductFormattedPrice(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			System.String arg0 = ToLua.CheckString(L, 1);
			System.String o = IapUtil.GetProductFormattedPrice(arg0);
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetIapBoughtBrief(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// The same truncating conversion as GetProductByGems applies to this integer argument.
			System.Int32 arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
			System.String o = IapUtil.GetIapBoughtBrief(arg0);
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int RealGemsToPrice(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			System.Int32 arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
			System.Single o = IapUtil.RealGemsToPrice(arg0);
			// The float result is widened to a Lua double, so float rounding shows through: 0.99f
			// reads in Lua as about 0.9900000095.
			LuaInterface.LuaDLL.lua_pushnumber(L, o);
			return 1;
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
			// ToObject performs no type check, so the casts throw for any value that is not a
			// UnityEngine.Object, and the catch turns that into a Lua error.
			UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// UnityEngine.Object's overloaded == is used, so a destroyed object compares equal to
			// null rather than only by reference.
			bool o = arg0 == arg1;
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_real_product_id(System.IntPtr L)
	{
		try
		{
			// The getters skip argument checks and push the current static value.
			ToLua.Push(L, IapUtil.m_real_product_id);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_purchaseSuccessCallBack(System.IntPtr L)
	{
		try
		{
			ToLua.Push(L, IapUtil.purchaseSuccessCallBack);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_purchaseFailedCallBack(System.IntPtr L)
	{
		try
		{
			ToLua.Push(L, IapUtil.purchaseFailedCallBack);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_receivedEventCallBack(System.IntPtr L)
	{
		try
		{
			ToLua.Push(L, IapUtil.receivedEventCallBack);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_receivedFailEventCallBack(System.IntPtr L)
	{
		try
		{
			ToLua.Push(L, IapUtil.receivedFailEventCallBack);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_real_product_id(System.IntPtr L)
	{
		try
		{
			// In a field assignment, Lua passes the class at slot 1 and the new value at slot 2,
			// so the setters read slot 2.
			System.String[] arg0 = ToLua.CheckStringArray(L, 2);
			IapUtil.m_real_product_id = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_purchaseSuccessCallBack(System.IntPtr L)
	{
		try
		{
			IapUtil.IapPurchaseCallBack arg0 = null;
			// If the value is a Lua function, DelegateFactory wraps it into an
			// IapPurchaseCallBack. Any other value goes through CheckObject as that delegate type,
			// such as one built earlier with IapUtil.IapPurchaseCallBack(fn).
			LuaTypes funcType = LuaDLL.lua_type(L, 2);

			if (funcType != LuaTypes.LUA_TFUNCTION)
			{
				arg0 = (IapUtil.IapPurchaseCallBack)ToLua.CheckObject(L, 2, typeof(IapUtil.IapPurchaseCallBack));
			}
			else
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 2);
				arg0 = DelegateFactory.CreateDelegate(typeof(IapUtil.IapPurchaseCallBack), func) as IapUtil.IapPurchaseCallBack;
			}

			// The assignment replaces the previous callback rather than adding to it.
			IapUtil.purchaseSuccessCallBack = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_purchaseFailedCallBack(System.IntPtr L)
	{
		try
		{
			IapUtil.IapStringCallBack arg0 = null;
			// This follows the same rule as the success setter, but with IapStringCallBack, the
			// type that the failed-purchase and received-fail fields share.
			LuaTypes funcType = LuaDLL.lua_type(L, 2);

			if (funcType != LuaTypes.LUA_TFUNCTION)
			{
				arg0 = (IapUtil.IapStringCallBack)ToLua.CheckObject(L, 2, typeof(IapUtil.IapStringCallBack));
			}
			else
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 2);
				arg0 = DelegateFactory.CreateDelegate(typeof(IapUtil.IapStringCallBack), func) as IapUtil.IapStringCallBack;
			}

			IapUtil.purchaseFailedCallBack = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_receivedEventCallBack(System.IntPtr L)
	{
		try
		{
			IapUtil.IapReceivedEventCallBack arg0 = null;
			// A Lua function is wrapped into an IapReceivedEventCallBack; any other value must
			// pass CheckObject as that delegate type.
			LuaTypes funcType = LuaDLL.lua_type(L, 2);

			if (funcType != LuaTypes.LUA_TFUNCTION)
			{
				arg0 = (IapUtil.IapReceivedEventCallBack)ToLua.CheckObject(L, 2, typeof(IapUtil.IapReceivedEventCallBack));
			}
			else
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 2);
				arg0 = DelegateFactory.CreateDelegate(typeof(IapUtil.IapReceivedEventCallBack), func) as IapUtil.IapReceivedEventCallBack;
			}

			IapUtil.receivedEventCallBack = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_receivedFailEventCallBack(System.IntPtr L)
	{
		try
		{
			IapUtil.IapStringCallBack arg0 = null;
			// The same IapStringCallBack conversion is used as in set_purchaseFailedCallBack.
			LuaTypes funcType = LuaDLL.lua_type(L, 2);

			if (funcType != LuaTypes.LUA_TFUNCTION)
			{
				arg0 = (IapUtil.IapStringCallBack)ToLua.CheckObject(L, 2, typeof(IapUtil.IapStringCallBack));
			}
			else
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 2);
				arg0 = DelegateFactory.CreateDelegate(typeof(IapUtil.IapStringCallBack), func) as IapUtil.IapStringCallBack;
			}

			IapUtil.receivedFailEventCallBack = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int IapUtil_IapStringCallBack(System.IntPtr L)
	{
		try
		{
			// With one argument, the Lua function is wrapped alone. With two or more, slot 2 must
			// be a table that is bound as self, so the function is invoked with that table as its
			// first parameter; arguments past slot 2 are ignored. A call with no arguments fails
			// in CheckLuaFunction.
			int count = LuaDLL.lua_gettop(L);

			if (count == 1)
			{
				LuaFunction func = ToLua.CheckLuaFunction(L, 1);
				System.Delegate arg0 = DelegateFactory.CreateDelegate(typeof(IapUtil.IapStringCallBack), func);
				LuaInterface.ToLua.Push(L, arg0);
			}
			else
			{
				LuaFunction func = ToLua.CheckLuaFunction(L, 1);
				LuaTable self = ToLua.CheckLuaTable(L, 2);
				System.Delegate arg0 = DelegateFactory.CreateDelegate(typeof(IapUtil.IapStringCallBack), func, self);
				LuaInterface.ToLua.Push(L, arg0);
			}

			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int IapUtil_IapReceivedEventCallBack(System.IntPtr L)
	{
		try
		{
			// Builds an IapReceivedEventCallBack under the same one-or-two-argument rule as
			// IapUtil_IapStringCallBack.
			int count = LuaDLL.lua_gettop(L);

			if (count == 1)
			{
				LuaFunction func = ToLua.CheckLuaFunction(L, 1);
				System.Delegate arg0 = DelegateFactory.CreateDelegate(typeof(IapUtil.IapReceivedEventCallBack), func);
				LuaInterface.ToLua.Push(L, arg0);
			}
			else
			{
				LuaFunction func = ToLua.CheckLuaFunction(L, 1);
				LuaTable self = ToLua.CheckLuaTable(L, 2);
				System.Delegate arg0 = DelegateFactory.CreateDelegate(typeof(IapUtil.IapReceivedEventCallBack), func, self);
				LuaInterface.ToLua.Push(L, arg0);
			}

			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int IapUtil_IapPurchaseCallBack(System.IntPtr L)
	{
		try
		{
			// Builds an IapPurchaseCallBack under the same one-or-two-argument rule as
			// IapUtil_IapStringCallBack.
			int count = LuaDLL.lua_gettop(L);

			if (count == 1)
			{
				LuaFunction func = ToLua.CheckLuaFunction(L, 1);
				System.Delegate arg0 = DelegateFactory.CreateDelegate(typeof(IapUtil.IapPurchaseCallBack), func);
				LuaInterface.ToLua.Push(L, arg0);
			}
			else
			{
				LuaFunction func = ToLua.CheckLuaFunction(L, 1);
				LuaTable self = ToLua.CheckLuaTable(L, 2);
				System.Delegate arg0 = DelegateFactory.CreateDelegate(typeof(IapUtil.IapPurchaseCallBack), func, self);
				LuaInterface.ToLua.Push(L, arg0);
			}

			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
