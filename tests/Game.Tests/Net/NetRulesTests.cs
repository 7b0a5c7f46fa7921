/*
 * Checks three pieces without any connection: how NetReq builds its URL, how PackageProtocol
 * decodes a frame from a reused buffer, and how NetHttp.StringSplit parses one table block.
 * GameServer is used here only to encode frames.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pomelo.DotNetClient;
using Xunit;

// Framing and parsing rules of the networking code, without a connection
public class NetRulesTests
{
    [Fact]
    public void ToUrlAppendsEscapedParamsAfterTheFixedKeys()
    {
        NetReq req = new NetReq(Const.s_server_url, "cmd");
        req.AddParam("key0", "a b&c");
        string url = req.ToUrl();
        Assert.StartsWith(Const.s_server_url + "?request=&vs=1.0&", url);
        // AddParam values are form-escaped, so space becomes + and & becomes %26.
        Assert.EndsWith("&command=cmd&in_check=0&key0=a+b%26c", url);
        // The text before each = is kept, so the test fixes the order and names of the keys, not
        // their values.
        string[] keys = url.Substring(url.IndexOf('?') + 1).Split('&').Select(p => p.Split('=')[0]).ToArray();
        Assert.Equal(("request vs sy dt did pid idfa platform uid sid pg rtype ksid rid cidx aid npc pguide android_params reqno lg sn pp"
            + " time bs lang sbox reqcost syslang ad_version meta_ver kochava_did command in_check key0").Split(' '), keys);
    }

    // A frame decodes by the length in its head, though the reused receive buffer holds an older, longer frame behind it
    [Fact]
    public void DecodeReadsOnlyTheFrameLengthOfTheReusedBuffer()
    {
        byte[] buffer = new byte[512000];
        GameServer.Response old = new GameServer.Response { service_type = 2004, seq = 1 };
        old.table_dom_data.Add(new GameServer.Table { table_name = "old", dom_data = new byte[4000] });
        GameServer.Frame(old).CopyTo(buffer, 0);
        // The second frame is shorter and is written over the start of the first, so the tail of
        // the older frame stays in the buffer behind it.
        GameServer.Frame(new GameServer.Response { service_type = 2006, seq = 2, sid = 5 }).CopyTo(buffer, 0);
        Package pkg = PackageProtocol.decode(buffer);
        Assert.True(pkg.m_is_invalid_pkg);
        Assert.Single(pkg.m_response_list);
        Assert.Equal(2u, pkg.m_response_list[0].seq);
        Assert.Empty(pkg.m_response_list[0].table_dom_data);
        // The intact frame gave m_is_invalid_pkg true. Corrupting byte 17, the first one after the
        // head, turns it false.
        buffer[17] = 0xFF;
        Assert.False(PackageProtocol.decode(buffer).m_is_invalid_pkg);
    }

    // "[name:md5:time:enc:len]" then 9 bytes ("\",\"data\":"), then len bytes of data
    [Theory]
    [InlineData("[t:m:0:0:9]\",\"data\":{\"a\":[1]}}", 0, "{\"a\":[1]}")]
    [InlineData("[t:m:0:0:12]\",\"data\":{\"a\":1}}", -2, null)]
    [InlineData("[t:m:0:7]\",\"data\":{\"a\":1}}", -3, null)]
    [InlineData("[t:m:x:0:7]\",\"data\":{\"a\":1}}", -3, null)]
    public void TableBlockRules(string block, int ret, string data)
    {
        Dictionary<string, NetHttp.DataTableBrief> tables = new Dictionary<string, NetHttp.DataTableBrief>();
        // In case one, len 9 matches '{"a":[1]}' and the result is 0. In case two, len 12 asks for
        // more than the 8 bytes that are left, giving -2 and storing nothing. A block with only
        // four fields, or a non-numeric time, gives -3.
        Assert.Equal(ret, NetHttp.StringSplit(Encoding.UTF8.GetBytes(block), ref tables));
        Assert.Equal(data, tables.ContainsKey("t") ? Encoding.UTF8.GetString(tables["t"].m_byte_data) : null);
    }
}
