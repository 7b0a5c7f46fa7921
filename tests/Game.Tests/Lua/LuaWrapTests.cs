/*
 * Checks the Lua bindings for NetReq, NetHttpProtocol, IapUtil, IapPurchase and QueueMode. It also
 * covers how DelegateFactory wraps Lua functions in typed C# delegates and how C# exceptions reach
 * Lua as errors that pcall can catch. C# ints and floats come back from Lua as doubles, so the
 * expected numbers are written with .0.
 */
using System;
using LuaInterface;
using Xunit;

// The net and purchase wraps from Lua, errors from C#, and the delegates that DelegateFactory makes
public class LuaWrapTests : LuaTestBase
{
    [Fact]
    public void NetReqIsMadeFilledAndReadFromLua()
    {
        object[] r = Run(@"
            local req = NetReq.New('http://127.0.0.1/', 'user_info', 3)
            req.m_time_out = 15
            req.m_need_response = true
            req.m_uid = 77
            req:AddParam('card', '12')
            req:AddParam('card', '13')
            req:SetCustomParam('&x=1')
            return req, req.m_command, req.m_request_type, req.m_time_out, req.m_need_response, req.m_uid, req:GetParam('card'), req:GetParam('none')");
        // Adding 'card' twice keeps the later value, '13', and an unknown key gives nil. Fields
        // set from Lua are the C# fields themselves: m_uid reads 77 as an int on the C# side.
        NetReq req = Assert.IsType<NetReq>(r[0]);
        Assert.Equal("user_info", r[1]);
        Assert.Equal(3.0, r[2]);
        Assert.Equal(15.0, r[3]);
        Assert.Equal(true, r[4]);
        Assert.Equal(77.0, r[5]);
        Assert.Equal("13", r[6]);
        Assert.Null(r[7]);
        Assert.Equal(77, req.m_uid);
        Assert.Equal("13", req.GetParam("card"));
        Assert.StartsWith("http://127.0.0.1/?request=", (string)Eval("(...):ToUrl()", req));
    }

    [Fact]
    public void NetHttpProtocolIapUtilAndIapPurchaseAreCallable()
    {
        object[] r = Run(@"
            local req = NetReq.New('http://127.0.0.1/', 'user_info', 0)
            NetHttpProtocol.AddRequest(req)
            local waiting = NetHttpProtocol.HasRequestFinish(req.m_seq_num)
            NetHttpProtocol.RemoveRequest(req.m_seq_num)
            local err = req.m_err_code
            NetHttpProtocol.ClearRequest()
            return waiting, err, NetHttpProtocol.NET_ERR, NetHttpProtocol.HasRequestFinish(req.m_seq_num), NetHttpProtocol.m_netHelper ~= nil");
        // Right after AddRequest, the request is not finished. After RemoveRequest, its m_err_code
        // equals NET_ERR, 10000. Once ClearRequest has run, HasRequestFinish reports true for that
        // sequence number.
        Assert.Equal(new object[] { false, 10000.0, 10000.0, true, true }, r);

        r = Run(@"return IapUtil.GetGemByProductId('50gems2'), IapUtil.IsSubScriptProduct('30days'), IapUtil.RealGemsToPrice(2500),
            IapPurchase.GetLastErrorCode(), IapPurchase.GetInitOver(), IapPurchase.CanPurchase()");
        // '50gems2' maps to 500 gems, '30days' counts as a subscription, and 2500 real gems
        // convert to a price of 19.99. The price is compared to three decimal places.
        Assert.Equal(500.0, r[0]);
        Assert.Equal(true, r[1]);
        Assert.Equal(19.99, (double)r[2], 3);
        // Only the types of the IapPurchase results are checked.
        Assert.IsType<double>(r[3]);
        Assert.IsType<bool>(r[4]);
        Assert.IsType<bool>(r[5]);
    }

    [Fact]
    public void LuaCallbacksBecomeDelegatesWithALuaDelegateTarget()
    {
        try
        {
            Run("IapUtil.purchaseFailedCallBack = function(err) failed = err end");
            object[] fs = m_lua.DoString("return function(self, err) got = self.name .. ':' .. err end, { name = 'shop' }");
            // The table passed as self becomes the first argument of the Lua function, so 'no sku'
            // arrives as got = 'shop:no sku'.
            IapUtil.receivedFailEventCallBack = (IapUtil.IapStringCallBack)DelegateFactory.CreateDelegate(typeof(IapUtil.IapStringCallBack), (LuaFunction)fs[0], (LuaTable)fs[1]);
            IapUtil.purchaseFailedCallBack("User canceled");
            IapUtil.receivedFailEventCallBack("no sku");
            Assert.Equal("User canceled", Eval("failed"));
            Assert.Equal("shop:no sku", Eval("got"));
            // The delegate's Target is the LuaDelegate, and it keeps the self table.
            LuaDelegate target = Assert.IsType<LuaDelegate>(IapUtil.receivedFailEventCallBack.Target);
            Assert.NotNull(target.self);

            Run("IapUtil.purchaseSuccessCallBack = function(p) error('bad purchase ' .. tostring(p)) end");
            // error() inside the Lua function surfaces in C# as a LuaException whose message keeps
            // the Lua text.
            LuaException e = Assert.Throws<LuaException>(() => IapUtil.purchaseSuccessCallBack("x"));
            Assert.Contains("bad purchase x", e.Message);
        }
        finally
        {
            // These callback fields are static, so they are reset to null whether or not the
            // assertions pass.
            IapUtil.purchaseFailedCallBack = null;
            IapUtil.receivedFailEventCallBack = null;
            IapUtil.purchaseSuccessCallBack = null;
        }
    }

    [Fact]
    public void EveryListedDelegateTypeIsMade()
    {
        LuaFunction f = (LuaFunction)m_lua.DoString("return function(...) n = select('#', ...) return 7 end")[0];
        // More than 90 types are registered. Each one must yield a delegate of exactly that type
        // whose Target is a LuaDelegate.
        Assert.True(DelegateFactory.dict.Count > 90);
        foreach (Type t in DelegateFactory.dict.Keys)
        {
            Delegate d = DelegateFactory.CreateDelegate(t, f);
            Assert.IsType(t, d);
            Assert.IsType<LuaDelegate>(d.Target);
        }
        Predicate<int> p = (Predicate<int>)DelegateFactory.CreateDelegate(typeof(Predicate<int>), f);
        Comparison<int> c = (Comparison<int>)DelegateFactory.CreateDelegate(typeof(Comparison<int>), f);
        // The Lua function returns 7, which the Predicate reads as true and the Comparison returns
        // as 7. The last call, to the Comparison, passed two arguments, so n is 2.
        Assert.True(p(1));
        Assert.Equal(7, c(1, 2));
        Assert.Equal(2.0, Eval("n"));
        // Func<int> is refused with a LuaException.
        Assert.Throws<LuaException>(() => DelegateFactory.CreateDelegate(typeof(Func<int>), f));
    }

    [Fact]
    public void CSharpExceptionIsACatchableLuaError()
    {
        // pcall catches two failures: a C# exception from ToUrl on an empty host, whose text is
        // found in err, and a constructor call with one argument. The later NetReq.New and 2 + 2
        // show the state still works afterwards.
        object[] r = Run(@"
            local ok, err = pcall(function() return NetReq.New('', 'cmd', 0):ToUrl() end)
            local ok2, err2 = pcall(NetReq.New, 'only one')
            return ok, err, ok2, err2, NetReq.New('h', 'after', 0).m_command");
        string message = Assert.ThrowsAny<Exception>(() => new NetReq("", "cmd", 0).ToUrl()).Message;
        Assert.Equal(false, r[0]);
        Assert.Contains(message, (string)r[1]);
        Assert.Equal(false, r[2]);
        Assert.Contains("invalid arguments to ctor method: NetReq.New", (string)r[3]);
        Assert.Equal("after", r[4]);
        Assert.Equal(4.0, Eval("2 + 2"));
    }

    [Fact]
    public void QueueModeIsAnEnum()
    {
        object[] r = Run("return QueueMode.PlayNow, QueueMode.IntToEnum(0)");
        // IntToEnum(0) yields CompleteOthers, UnityEngine's QueueMode value 0.
        Assert.Equal(UnityEngine.QueueMode.PlayNow, r[0]);
        Assert.Equal(UnityEngine.QueueMode.CompleteOthers, r[1]);
    }
}
