/*
 * Checks what Manager.Init brings up through LuaTestBase: the LuaManager and LuaLooper components
 * on the manager object, the start-up chunk having set main_called, and the bound types being
 * visible as globals. Wait slots fire from frame time, and MsgManager routes "Table:action"
 * messages to methods on Lua tables. A separately created TestLuaClient builds its own LuaState
 * instead of reusing the manager's.
 */
using System.Collections;
using System.Reflection;
using LuaInterface;
using UnityEngine;
using Xunit;

// The program's LuaState: LuaManager's start, LuaWaitSeconds, the message routes to Lua, and the TestLuaClient entry
public class LuaStartTests : LuaTestBase
{
    [Fact]
    public void ManagerInitStartsTheProgramsLua()
    {
        LuaManager lm = Manager.GetManagerObj().GetComponent<LuaManager>();
        Assert.NotNull(lm);
        Assert.NotNull(m_lua);
        Assert.NotNull(Manager.GetManagerObj().GetComponent<LuaLooper>());
        Assert.Equal(true, Eval("main_called"));
        Assert.Equal(true, Eval("NetReq ~= nil and LYFileUtil ~= nil and IapUtil ~= nil and QueueMode ~= nil"));
        // UnInit clears both Manager.GameLua and the static LuaWaitSeconds.m_lua_func.
        lm.UnInit();
        Assert.Null(Manager.GameLua);
        Assert.Null(LuaWaitSeconds.m_lua_func);
    }

    [Fact]
    public void WaitOfTwoSecondsCallsCheckCoroutineWithItsSlot()
    {
        Run("co = coroutine.create(function() resumed = (resumed or 0) + 1 end)");
        int other = LuaWaitSeconds.AddWaitSeconds(10f);
        int slot = LuaWaitSeconds.AddWaitSeconds(2f);
        // Each AddWaitSeconds call returns its own slot number, and the chunk uses that number as
        // the key in the Lua table waits.
        Assert.NotEqual(other, slot);
        Run("waits[...] = co", slot);
        // 1.9 s is short of the 2 s wait, so nothing resumes. Another 0.4 s makes 2.3 s in all,
        // which passes the mark and resumes the coroutine exactly once.
        PlayerLoop.Advance(1.9f);
        Assert.Null(Eval("resumed"));
        PlayerLoop.Advance(0.4f);
        Assert.Equal(1.0, Eval("resumed"));
        // The slot's entry in waits is cleared once it fires. A further 2 s therefore leaves
        // resumed at 1.
        Assert.Equal(true, Eval("waits[...] == nil", slot));
        PlayerLoop.Advance(2f);
        Assert.Equal(1.0, Eval("resumed"));
    }

    [Fact]
    public void PluginMessagesReachTheLuaPluginTable()
    {
        Run(@"Shop = {}
              function Shop:action_price(param) return param.id * 14 end
              function Shop:action_show(json) self.json = json end");
        Hashtable param = new Hashtable { { "id", 3 } };
        LuaReturn ret = MsgManager.BroadcastWithReturn("Shop:action_price", param);
        // A Lua method that returns a value marks the broadcast as cut, and its result comes back
        // as a double: id 3 × 14 = 42.
        Assert.True(ret.m_is_cut);
        Assert.Equal(42.0, ret.m_ret);

        MsgManager.BroadcastToLua("Shop:action_show", "{\"a\":1}");
        Assert.Equal("{\"a\":1}", Eval("Shop.json"));

        int heard = 0;
        Callback listener = () => heard++;
        MsgManager.AddListener("Bag:action_open", listener);
        try
        {
            // Broadcast returns false here, and the C# listener is still called exactly once.
            Assert.False(MsgManager.Broadcast("Bag:action_open"));
            Assert.Equal(1, heard);
        }
        finally
        {
            MsgManager.RemoveListener("Bag:action_open", listener);
        }
    }

    [Fact]
    public void TestLuaClientRunsMain()
    {
        TestLuaClient client = new GameObject("lua_client").AddComponent<TestLuaClient>();
        // luaState is a private field of LuaClient. It is read by reflection so the client's state
        // can be compared with the manager's.
        LuaState state = (LuaState)typeof(LuaClient).GetField("luaState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
        Assert.NotSame(m_lua, state);
        object[] r = state.DoString("return main_called, NetReq ~= nil");
        Assert.Equal(new object[] { true, true }, r);
    }
}
