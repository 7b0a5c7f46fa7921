/*
 * Each test starts a GameServer that answers from reply files in its own temp folder, resets
 * GoogleIAB and the recorded Flurry calls, and deletes the stored purchase record. Tests
 * initialise the store with AsyncInitIapUtil and pump the player loop until a purchase status or
 * flag is set. They then check IapPurchase's error code, the record file and the requests the
 * server saw. Dispose disconnects, stops the server and sets the private static flags of IapUtil
 * and IOSPurchaseHelper back by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Prime31;
using UnityEngine;
using Xunit;
using static TestSupport;

// Purchase jobs against the billing stand-in (unpaid unless a test pays) and the stand-in game server on 127.0.0.1
public class IapTests : IDisposable
{
    /// <summary>
    /// Unique per test instance; it holds the server's reply files and is deleted with its contents
    /// in Dispose.
    /// </summary>
    readonly string m_dir = Path.Combine(Path.GetTempPath(), "iap_data_" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Local purchase record; deleted in the constructor so each test starts without one.
    /// </summary>
    readonly string m_record = Util.GetPersistentDataPath() + "iap_info.txt";
    readonly GameServer m_server;

    public IapTests()
    {
        PlayerLoop.Reset();
        GoogleIAB.Reset();
        FlurryStat.s_calls.Clear();
        File.Delete(m_record);
        Directory.CreateDirectory(m_dir);
        m_server = new GameServer(m_dir);
        m_server.Start();
        Manager.Init();
        // Same user id as the record in the delayed-delivery test.
        BinDatabase.UserId = 7;
    }

    public void Dispose()
    {
        NetSocket.DisConnect();
        m_server.Dispose();
        StopGame();
        // IapUtil keeps its start-up state in statics that only store answers reset
        IapUtil.Clear();
        typeof(IapUtil).GetField("hasReceivedEvent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(IapUtil).GetField("m_can_init_iab", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        typeof(IOSPurchaseHelper).GetField("m_iap_init", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Directory.Delete(m_dir, true);
    }

    GameServer.Request[] Sent(string command)
    {
        // Requests the server recorded whose command parameter matches.
        return m_server.Requests().Where(r => r.Param("command") == command).ToArray();
    }

    static void InitStore()
    {
        IapPurchase.AsyncInitIapUtil();
        Assert.True(Pump(IapPurchase.GetInitOver));
    }

    [Fact]
    public void InitListsTheStoreProductsWithPrices()
    {
        InitStore();
        Assert.True(IapPurchase.CanPurchase());
        Assert.Equal("US$0.99", IapUtil.GetProductFormattedPrice("50gems2"));
        Assert.Equal("0", IapUtil.GetProductFormattedPrice("999gems2"));
        // Init queries the store inventory for the gem product ids in one call.
        Assert.Contains(GoogleIAB.s_calls, c => c.StartsWith("queryInventory(10gems2 50gems2 100gems2 240gems2 375gems2"));
    }

    [Fact]
    public void WithoutBillingInitEndsAfter15SecondsAndPurchaseFails10102()
    {
        GoogleIAB.s_device_supports_billing = false;
        IapPurchase.AsyncInitIapUtil();
        // Without billing, init is not over at 14 s but is by 15.5 s, and purchases then fail with
        // 10102.
        PlayerLoop.Advance(14f);
        Assert.False(IapPurchase.GetInitOver());
        PlayerLoop.Advance(1.5f);
        Assert.True(IapPurchase.GetInitOver());
        Assert.False(IapPurchase.CanPurchase());
        IapPurchase.AsyncPurchase("50gems2");
        Assert.True(Pump(IapPurchase.GetLastPurchaseStatus));
        Assert.Equal(10102, IapPurchase.GetLastErrorCode());
    }

    [Fact]
    public void PurchaseCancelledInTheStoreEnds10110WithoutServerRequest()
    {
        Connect(m_server);
        InitStore();
        // GoogleIAB leaves this purchase unpaid, so it ends as cancelled with 10110; only an
        // operate_log request is sent and no record is written.
        IapPurchase.AsyncPurchase("50gems2", 11, 22, false, 7, 33);
        Assert.True(Pump(IapPurchase.GetLastPurchaseStatus));
        Assert.Equal(10110, IapPurchase.GetLastErrorCode());
        Assert.True(Pump(() => Sent("operate_log").Length > 0));
        Assert.Empty(Sent("gem_recharge"));
        Assert.False(File.Exists(m_record));
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(30001, 10105)]
    public void PaidPurchaseIsRecordedConsumedAndSettledByTheServer(int ret_code, int error_code)
    {
        // The server's reply file sets ret_code: 0 settles with error 0, and 30001 maps to 10105.
        Reply(m_dir, "gem_recharge", "_reply.json", "{\"ret_code\":" + ret_code + "}");
        Connect(m_server);
        InitStore();
        // Only this call makes GoogleIAB pay the next purchase.
        GoogleIAB.PayNextPurchase();
        IapPurchase.AsyncPurchase("50gems2", 11, 22, false, 7, 33);
        // the store has answered: the purchase is on disk, encrypted, at step 2, and consumed, before the server answers
        string stored = File.ReadAllText(m_record);
        // The product id is absent from the file text because the record is encrypted.
        Assert.DoesNotContain("50gems2", stored);
        JSONObject record = new JSONObject(ExternalLib.DecryptString(stored))[0];
        Assert.Equal(new object[] { "50gems2", 500L, 2L }, new object[] { record["product_id"].str, record["gem_num"].l, record["step"].l });
        Assert.Contains("consumeProduct(50gems2)", GoogleIAB.s_calls);

        Assert.True(Pump(IapPurchase.GetLastPurchaseStatus));
        Assert.Equal(error_code, IapPurchase.GetLastErrorCode());
        GameServer.Request req = Assert.Single(Sent("gem_recharge"));
        // The 11, 22 and 33 passed to AsyncPurchase come back as key4, key5 and key1, and key0
        // carries the 500 gems.
        Assert.Equal(new[] { "500", "33", "11", "22", "1" }, new[] { "key0", "key1", "key4", "key5", "is_sand_box" }.Select(req.Param));
        Assert.Equal(record["purchase_token"].str, req.Param("purchase_token"));
        // The local record is cleared whether the server accepted or refused the purchase.
        Assert.Equal(string.Empty, IapPurchase.GetRecentLocalIap());
        // The purchase is logged to Flurry only when ret_code is 0.
        Assert.Equal(ret_code == 0, FlurryStat.s_calls.Contains("LogPurchase(4.99,USD,gems=500)"));
    }

    [Fact]
    public void DelayedDeliverySendsTheRecordAndGivesItsGems()
    {
        // A step-2 record is written before connecting, so it exists before the delayed delivery
        // runs.
        IapPurchase.RecordLocalData(new IapPurchase.IapLocalBrief
        {
            m_transaction_id = "tok-9", m_purchase_token = "tok-9", m_receipt = "tok-9", m_product_id = "100gems2",
            m_gem_num = 1100, m_step = 2, user_id = 7, m_package_name = "com.game.test"
        });
        Assert.NotEqual(string.Empty, IapPurchase.GetRecentLocalIap());
        Connect(m_server);
        IapGem iap_gem = new IapGem(0);
        IapPurchase.AsyncDelayPurchase(iap_gem);
        // m_is_delay_purchasing drops back to false once the delayed delivery is done; by then the
        // gems are in iap_gem and the record is cleared.
        Assert.True(Pump(() => !IapPurchase.m_is_delay_purchasing));
        Assert.Equal(1100, iap_gem.m_gem_num);
        GameServer.Request req = Assert.Single(Sent("operate_gem_recharge"));
        Assert.Equal(new[] { "1100", "tok-9", "100gems2" }, new[] { "key0", "purchase_token", "item_id" }.Select(req.Param));
        Assert.Equal(string.Empty, IapPurchase.GetRecentLocalIap());
    }
}
