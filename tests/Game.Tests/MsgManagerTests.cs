/*
 * Checks MsgManager's listener bookkeeping, with the instance method OnBuy as the listener. The
 * Hashtable is passed through unchanged, a second registration of an equal delegate is ignored,
 * removal works with an equal delegate, and the message is converted to JSON for the Lua callback.
 * xUnit creates a new instance for each test, so m_calls and m_got start empty every time.
 */
using System.Collections;
using Xunit;

public class MsgManagerTests
{
    private int m_calls;
    private Hashtable m_got;

    private void OnBuy(Hashtable param)
    {
        m_calls++;
        m_got = param;
    }

    [Fact]
    public void ListenerGetsTheBroadcastHashtable()
    {
        Hashtable param = new Hashtable() { { "id", 3 } };
        MsgManager.AddListener("Shop:action_buy", OnBuy);
        bool cut = MsgManager.Broadcast("Shop:action_buy", param);
        MsgManager.RemoveListener("Shop:action_buy", OnBuy);
        Assert.Same(param, m_got);
        Assert.False(cut);
    }

    [Fact]
    public void SameListenerTwiceIsCalledOnce()
    {
        MsgManager.AddListener("Shop:action_twice", OnBuy);
        // A new Callback over the same method counts as the listener already added, so one
        // broadcast calls it once.
        MsgManager.AddListener("Shop:action_twice", new Callback<Hashtable>(OnBuy));
        MsgManager.Broadcast("Shop:action_twice", new Hashtable());
        MsgManager.RemoveListener("Shop:action_twice", OnBuy);
        Assert.Equal(1, m_calls);
    }

    [Fact]
    public void RemovedListenerIsNotCalled()
    {
        MsgManager.AddListener("Shop:action_removed", OnBuy);
        // Removal goes by delegate equality: a separate delegate over OnBuy still removes the
        // first registration.
        MsgManager.RemoveListener("Shop:action_removed", new Callback<Hashtable>(OnBuy));
        MsgManager.Broadcast("Shop:action_removed");
        Assert.Equal(0, m_calls);
    }

    [Fact]
    public void LuaGetsTheParamAsJson()
    {
        string got = null;
        MsgManager.SetMsgToLuaCbk((msg, json) => { if (msg == "Shop:action_lua") got = json; });
        MsgManager.Broadcast("Shop:action_lua", new Hashtable() { { "name", "gem" } });
        // The Lua callback is cleared right after the broadcast so that later broadcasts do not
        // reach this lambda.
        MsgManager.SetMsgToLuaCbk(null);
        Assert.Equal("{\"name\":\"gem\"}", got);
    }
}
