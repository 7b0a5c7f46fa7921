/*
 * Runs the socket and HTTP clients end to end against GameServer on loopback. Each test writes
 * canned replies with Reply into a fresh temp folder. A file named after a table comes back as
 * that table, while _reply.json carries top-level fields such as uid, sid, ret_code, silent or
 * enc. The test then connects or queues NetReq objects and pumps PlayerLoop until they finish. The
 * constructor starts the server and a UDP log listener before Manager.Init, and Dispose
 * disconnects first and removes the folder last.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestSupport;

// Socket and HTTP jobs against the stand-in game server on 127.0.0.1 (port from the OS)
public class NetTests : IDisposable
{
    readonly string m_dir = Path.Combine(Path.GetTempPath(), "net_data_" + Guid.NewGuid().ToString("N"));
    readonly GameServer m_server;
    readonly UdpClient m_udp_log = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));

    public NetTests()
    {
        PlayerLoop.Reset();
        Directory.CreateDirectory(m_dir);
        m_server = new GameServer(m_dir);
        m_server.Start();
        // UDPSender's log lines go to this listener's OS-chosen port, and the reconnect test reads
        // the first of them.
        UDPSender.m_port = ((IPEndPoint)m_udp_log.Client.LocalEndPoint).Port;
        Manager.Init();
    }

    public void Dispose()
    {
        NetSocket.DisConnect();
        m_server.Dispose();
        m_udp_log.Close();
        StopGame();
        Directory.Delete(m_dir, true);
    }

    string HttpHost
    {
        get { return "http://127.0.0.1:" + m_server.Port + "/game"; }
    }

    // A few frames and 200 ms for anything still under way to arrive
    static void Settle()
    {
        for (int i = 0; i < 20; i++)
        {
            PlayerLoop.Frame(0.001f);
            Thread.Sleep(10);
        }
    }

    static string Text(string table)
    {
        return Encoding.UTF8.GetString(BinDatabase.GetTable(table).m_data);
    }

    [Fact]
    public void ConnectsAndReconnectsAfterTheServerCloses()
    {
        Reply(m_dir, "login_get", "svr_login.json", "{}");
        using Heard resync = new Heard("data:action_svr_login_update");
        Connect(m_server);
        IPEndPoint from = null;
        m_udp_log.Client.ReceiveTimeout = 5000;
        // A 5000 ms ReceiveTimeout keeps Receive from waiting forever. The first log line must
        // announce the connect to this server's port.
        Assert.EndsWith("[Socket]: start connect: 127.0.0.1:" + m_server.Port, Encoding.UTF8.GetString(m_udp_log.Receive(ref from)));
        // LoginOver and UserId 7 set up a logged-in session before the server drops its clients.
        BinDatabase.LoginOver = true;
        BinDatabase.UserId = 7;
        m_server.DropClients();
        // needReconnect becomes true and the socket reports disconnected before it connects again.
        Assert.True(Pump(() => NetSocket.needReconnect));
        Assert.False(NetSocket.IsConnected());
        Assert.True(Pump(() => NetSocket.IsConnected()));
        // The reconnect comes only after realtimeSinceStartup has passed 3 s.
        Assert.True(Time.realtimeSinceStartup > 3f);
        // the login_get that follows the reconnect gets a plain answer: the user stays logged in
        Assert.True(Pump(() => resync.Got.Count > 0));
        Assert.Equal(7, BinDatabase.UserId);
    }

    [Fact]
    public void LoginGetSetsTheUserStoresTheTableAndBroadcasts()
    {
        // _reply.json sets uid 7 and sid 3, and svr_login.json is stored as the svr_login table.
        Reply(m_dir, "login_get", "_reply.json", "{\"uid\":7,\"sid\":3}");
        Reply(m_dir, "login_get", "svr_login.json", "{\"name\":\"p7\"}");
        Heard update = new Heard("data:action_svr_login_update");
        Connect(m_server);
        NetReq req = new NetReq(Const.s_server_url, "login_get");
        NetSocketProtocol.AddRequest(req);
        Assert.True(Pump(() => req.isDone));
        update.Dispose();
        Assert.Equal(0, req.m_err_code);
        Assert.Equal(7, BinDatabase.UserId);
        Assert.Equal(3, BinDatabase.ServerId);
        Assert.Equal("{\"name\":\"p7\"}", Text("svr_login"));
        Assert.NotNull(update.Got.LastOrDefault());
    }

    [Fact]
    public void ServerErrorAndMissingAnswerReachTheRequest()
    {
        // ret_code 30001 becomes the refused request's m_err_code, and silent leaves guild_get
        // unanswered.
        Reply(m_dir, "gem_recharge", "_reply.json", "{\"ret_code\":30001}");
        Reply(m_dir, "guild_get", "_reply.json", "{\"silent\":true}");
        Connect(m_server);
        NetReq refused = new NetReq(Const.s_server_url, "gem_recharge", 1);
        NetReq lost = new NetReq(Const.s_server_url, "guild_get", 2);
        NetSocketProtocol.AddRequest(refused);
        NetSocketProtocol.AddRequest(lost);
        // Waiting until the server has logged guild_get makes sure the lost request was sent
        // before time is moved on.
        Assert.True(Pump(() => refused.isDone && m_server.Requests().Any(r => r.Param("command") == "guild_get")));
        Assert.Equal(30001, refused.m_err_code);
        // Time moves to 0.5 s before m_begin_time + 15. For example, begin 1.2 s and now 1.4 s
        // gives an advance of 14.3 s, landing at 15.7 s, and the request is still pending. One
        // more second passes 16.2 s, and the request ends with 10000 and needReconnect set.
        PlayerLoop.Advance(lost.m_begin_time + 15f - Time.realtimeSinceStartup - 0.5f);
        Assert.False(lost.isDone);
        PlayerLoop.Advance(1f);
        Assert.True(lost.isDone);
        Assert.Equal(10000, lost.m_err_code);
        Assert.True(NetSocket.needReconnect);
    }

    [Fact]
    public void SplitAndMergedFramesGiveWholePackages()
    {
        Reply(m_dir, "rank_get", "rank_list.json", "{\"r\":\"" + new string('r', 3000) + "\"}");
        Reply(m_dir, "chat_get", "chat_list.json", "{\"n\":1}");
        Connect(m_server);
        m_server.SplitAt = 5;  // the 17-byte head and the body come in pieces
        NetReq split = new NetReq(Const.s_server_url, "chat_get", 1);
        NetSocketProtocol.AddRequest(split);
        Assert.True(Pump(() => split.isDone));
        // Even though the frame arrives in pieces, the response's seq equals the request's
        // m_seq_num.
        Assert.Equal((uint)split.m_seq_num, split.m_socket_response_list[0].seq);
        m_server.SplitAt = 0;
        m_server.Batch = 2;    // two replies in one write; the first is longer than one 1024-byte read
        NetReq big = new NetReq(Const.s_server_url, "rank_get", 1);
        NetReq small = new NetReq(Const.s_server_url, "chat_get", 2);
        NetSocketProtocol.AddRequest(big);
        NetSocketProtocol.AddRequest(small);
        Assert.True(Pump(() => big.isDone && small.isDone));
        Assert.Equal(new[] { 0, 0 }, new[] { big.m_err_code, small.m_err_code });
        Assert.Equal((uint)big.m_seq_num, big.m_socket_response_list[0].seq);
        Assert.Equal("rank_list", big.m_socket_response_list[0].table_dom_data[0].table_name);
        Assert.Equal((uint)small.m_seq_num, small.m_socket_response_list[0].seq);
        // The body '{"r":"' plus 3000 r characters plus '"}' is 6 + 3000 + 2 = 3008 bytes.
        Assert.Equal(3008, Text("rank_list").Length);
    }

    [Fact]
    public void BadAndUnknownFramesAreDroppedWithoutLosingTheStream()
    {
        Connect(m_server);
        NetReq first = new NetReq(Const.s_server_url, "chat_get", 1);
        NetSocketProtocol.AddRequest(first);
        Assert.True(Pump(() => first.isDone));
        byte[] bad = GameServer.Frame(new GameServer.Response { service_type = 2004, seq = 999 });
        for (int i = 17; i < bad.Length; i++)
        {
            bad[i] = 0xFF;  // the body is no protobuf any more
        }
        byte[] beat = GameServer.Frame(new GameServer.Response { service_type = 2002, seq = 1000 });
        // A corrupt 2004 frame and a 2002 frame arrive together, unasked for. The next request
        // still completes with 0 on a socket that stays connected.
        m_server.Send(bad.Concat(beat).ToArray());
        NetReq next = new NetReq(Const.s_server_url, "chat_get", 1);
        NetSocketProtocol.AddRequest(next);
        Assert.True(Pump(() => next.isDone));
        Assert.Equal(0, next.m_err_code);
        Assert.True(NetSocket.IsConnected());
    }

    [Fact]
    public void HeartbeatGoesOutEvery20SecondsOnceLoggedIn()
    {
        Connect(m_server);
        BinDatabase.LoginOver = true;
        BinDatabase.UserId = 7;
        // Counts the service 2001 requests whose command parameter is heart_beat.
        Func<int> beats = () => m_server.Requests().Count(r => r.service_type == 2001 && r.Param("command") == "heart_beat");
        // At 20.5 s one beat has gone out. Advancing to 0.2 s before the 40 s mark and settling
        // still shows one, and another 0.5 s brings the second.
        PlayerLoop.Advance(20.5f);
        Assert.True(Pump(() => beats() == 1));
        PlayerLoop.Advance(40f - Time.realtimeSinceStartup - 0.2f);
        Settle();
        Assert.Equal(1, beats());
        PlayerLoop.Advance(0.5f);
        Assert.True(Pump(() => beats() == 2));
    }

    [Fact]
    public void HttpRequestGetsRetCodeAndTables()
    {
        Reply(m_dir, "mail_get", "mail_list.json", "{\"mails\":[1,2]}");
        Reply(m_dir, "mail_get", "mail_count.json", "{\"n\":2}");
        Reply(m_dir, "shop_buy", "_reply.json", "{\"ret_code\":20007}");
        NetReq ok = new NetReq(HttpHost, "mail_get", 1);
        NetReq refused = new NetReq(HttpHost, "shop_buy", 2);
        NetHttpProtocol.AddRequest(ok);
        NetHttpProtocol.AddRequest(refused);
        Assert.True(Pump(() => ok.isDone && refused.isDone));
        Assert.Equal(0, ok.m_err_code);
        // The names are sorted, so the order in which the tables arrive does not matter.
        Assert.Equal(new[] { "mail_count", "mail_list" }, ok.m_table_data_list.Select(t => t.m_table_name).OrderBy(n => n));
        Assert.Equal("{\"mails\":[1,2]}", Text("mail_list"));
        Assert.Equal(20007, refused.m_err_code);
    }

    [Fact]
    public void EncryptedRequestAndEncryptedTablesBlock()
    {
        // enc 1 sends the tables back encrypted, and bag_items must still decode to the plain
        // JSON.
        Reply(m_dir, "bag_get", "_reply.json", "{\"enc\":1}");
        Reply(m_dir, "bag_get", "bag_items.json", "{\"items\":[3]}");
        Const.WITH_ENCRYPT = true;
        NetReq req = new NetReq(HttpHost, "bag_get");
        NetHttpProtocol.AddRequest(req);
        bool done = Pump(() => req.isDone);
        // WITH_ENCRYPT is static and is reset before any assertion, so a failure cannot leave it
        // on for other tests.
        Const.WITH_ENCRYPT = false;
        Assert.True(done);
        Assert.Equal(0, req.m_err_code);
        Assert.Equal("{\"items\":[3]}", Text("bag_items"));
        // With encryption on, the URL the server received carries no plain command= parameter.
        Assert.DoesNotContain("command=", m_server.Requests().Single().req_url);
    }
}
