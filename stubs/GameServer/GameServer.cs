// Stand-in for the game server: answers the client's socket frames and HTTP GETs on 127.0.0.1 from a folder of files.
// Run: dotnet run --project stubs/GameServer -- PORT DATADIR
// DATADIR has one folder per command (login_get, gem_recharge...). Every file in it but _reply.json is a table of
// the reply (name = file name without extension, data = the file's bytes). _reply.json may set ret_code,
// fresh_code, uid, sid (else the request's own, as a real server answers), "silent": true (no answer at all) and
// "enc": 1 (the HTTP tables block is encrypted).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using ProtoBuf;

public class GameServer : IDisposable
{
    // The wire contracts, written to match the client's (head: 4 bytes total length, 4 service, 4 seq, 5 zero; big-endian)
    [ProtoContract]
    public class Request
    {
        [ProtoMember(1)] public int service_type;
        [ProtoMember(2)] public uint seq;
        [ProtoMember(3)] public long uid;
        [ProtoMember(4)] public int sid;
        [ProtoMember(6)] public string req_url;

        public string Param(string key)
        {
            string query = req_url.Substring(req_url.IndexOf('?') + 1);
            query = query.StartsWith("request=") ? query.Substring(8) : query;
            if (!query.StartsWith("&") && !TryDecrypt(ref query))
            {
                return null;
            }
            foreach (string pair in query.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && pair.Substring(0, eq) == key)
                {
                    return Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
            }
            return null;
        }
    }

    [ProtoContract]
    public class Response
    {
        [ProtoMember(1)] public int service_type;
        [ProtoMember(2)] public int ret_code;
        [ProtoMember(3)] public int fresh_code;
        [ProtoMember(4)] public uint seq;
        [ProtoMember(5)] public long game_time;
        [ProtoMember(6)] public long cost_time;
        [ProtoMember(7)] public long uid;
        [ProtoMember(8)] public int sid;
        [ProtoMember(9)] public List<Table> table_dom_data = new List<Table>();
    }

    [ProtoContract]
    public class Table
    {
        [ProtoMember(1)] public string table_name;
        [ProtoMember(2)] public int updt_type;
        [ProtoMember(3)] public byte[] dom_data;
    }

    class Reply
    {
        public int ret_code, fresh_code, sid, enc;
        public long uid;
        public bool silent;
        public List<Table> tables = new List<Table>();
    }

    const int HEAD = 17;
    static readonly byte[] s_key = Encoding.ASCII.GetBytes("ly_external_lib");

    public int Port;
    public int SplitAt = 0;  // > 0: every write goes out in pieces of this many bytes, 20 ms apart
    public int Batch = 1;    // socket replies are held until this many are ready, then written at once
    readonly string m_dir;
    readonly List<Request> m_requests = new List<Request>();
    readonly List<NetworkStream> m_clients = new List<NetworkStream>();
    TcpListener m_listener;

    public GameServer(string data_dir)
    {
        m_dir = data_dir;
    }

    public static void Main(string[] args)
    {
        GameServer server = new GameServer(args.Length > 1 ? args[1] : ".");
        server.Start(args.Length > 0 ? int.Parse(args[0]) : 9090);
        Console.WriteLine("game server on 127.0.0.1:" + server.Port + ", data: " + Path.GetFullPath(server.m_dir) + " (Ctrl+C stops)");
        Thread.Sleep(Timeout.Infinite);
    }

    public int Start(int port = 0)
    {
        m_listener = new TcpListener(IPAddress.Loopback, port);
        m_listener.Start();
        Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
        new Thread(Accept) { IsBackground = true }.Start();
        return Port;
    }

    public Request[] Requests()
    {
        lock (m_requests)
        {
            return m_requests.ToArray();
        }
    }

    // Closes every client connection (the listener stays open), also one the client already counts as open
    // while it still waits in the listen queue
    public void DropClients()
    {
        lock (m_clients)
        {
            TakePending();
            m_clients.ForEach(s => s.Socket.Close());
            m_clients.Clear();
        }
    }

    public void Dispose()
    {
        lock (m_clients)
        {
            DropClients();
            m_listener.Stop();
        }
    }

    // Writes raw bytes (frames built with Frame, or anything else) to every client
    public void Send(byte[] bytes)
    {
        lock (m_clients)
        {
            TakePending();
            m_clients.ForEach(s => Write(s, bytes));
        }
    }

    public static byte[] Frame(Response resp)
    {
        MemoryStream ms = new MemoryStream();
        ms.SetLength(HEAD);
        ms.Position = HEAD;
        Serializer.SerializeWithLengthPrefix(ms, resp, PrefixStyle.Base128, 1);
        byte[] frame = ms.ToArray();
        WriteUInt(frame, 0, (uint)frame.Length);
        WriteUInt(frame, 4, (uint)resp.service_type);
        WriteUInt(frame, 8, resp.seq);
        return frame;
    }

    // Connections are only taken under the lock, so DropClients and Send see every one the client sees as open
    void Accept()
    {
        Socket listen = m_listener.Server;
        try
        {
            while (true)
            {
                listen.Poll(100000, SelectMode.SelectRead);
                lock (m_clients)
                {
                    TakePending();
                }
            }
        }
        catch (Exception)
        {
            // stopped
        }
    }

    void TakePending()
    {
        while (m_listener.Pending())
        {
            TcpClient client = m_listener.AcceptTcpClient();
            NetworkStream stream = client.GetStream();
            m_clients.Add(stream);
            new Thread(() => Serve(client, stream)) { IsBackground = true }.Start();
        }
    }

    void Serve(TcpClient client, NetworkStream stream)
    {
        byte[] head = new byte[HEAD];
        MemoryStream held = new MemoryStream();
        int held_count = 0;
        try
        {
            if (!ReadFull(stream, head, 0, 4))
            {
                return;
            }
            if (Encoding.ASCII.GetString(head, 0, 4) == "GET ")
            {
                ServeHttp(stream);
                return;
            }
            do
            {
                if (!ReadFull(stream, head, 4, HEAD - 4))
                {
                    break;
                }
                byte[] body = new byte[ReadUInt(head, 0) - HEAD];
                if (!ReadFull(stream, body, 0, body.Length))
                {
                    break;
                }
                Request req = Serializer.Deserialize<Request>(new MemoryStream(body));
                Reply reply = Record(req, "socket");
                if (reply.silent)
                {
                    continue;
                }
                Response resp = new Response();
                resp.service_type = req.service_type == 2009 ? 2004 : req.service_type + 1;
                resp.seq = req.seq;
                resp.ret_code = reply.ret_code;
                resp.fresh_code = reply.fresh_code;
                resp.uid = reply.uid;
                resp.sid = reply.sid;
                resp.game_time = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                resp.table_dom_data = reply.tables;
                byte[] frame = Frame(resp);
                held.Write(frame, 0, frame.Length);
                if (++held_count >= Batch)
                {
                    Write(stream, held.ToArray());
                    held.SetLength(0);
                    held_count = 0;
                }
            }
            while (ReadFull(stream, head, 0, 4));
        }
        catch (Exception e)
        {
            Console.WriteLine("connection closed: " + e.Message);
        }
        finally
        {
            lock (m_clients)
            {
                m_clients.Remove(stream);
            }
            client.Close();
        }
    }

    void ServeHttp(NetworkStream stream)
    {
        StringBuilder text = new StringBuilder("GET ");
        int b;
        while (!text.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) != -1)
        {
            text.Append((char)b);
        }
        Request req = new Request();
        req.req_url = text.ToString().Split(' ')[1];
        Reply reply = Record(req, "http");
        if (reply.silent)
        {
            return;
        }
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        MemoryStream block = new MemoryStream();
        block.WriteByte((byte)'[');
        for (int i = 0; i < reply.tables.Count; i++)
        {
            byte[] data = reply.tables[i].dom_data;
            Put(block, (i > 0 ? "," : "") + "{\"key\":\"[" + reply.tables[i].table_name + ":" + Md5(data) + ":0:0:" + data.Length + "]\",\"data\":");
            block.Write(data, 0, data.Length);
            block.WriteByte((byte)'}');
        }
        block.WriteByte((byte)']');
        byte[] svr = block.ToArray();
        if (reply.enc == 1)
        {
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                z.Write(svr, 0, svr.Length);
            }
            svr = Encoding.ASCII.GetBytes("\"" + Convert.ToBase64String(Rc4(packed.ToArray())) + "\"");
        }
        MemoryStream body = new MemoryStream();
        Put(body, "{\"res_header\":{\"ret_code\":" + reply.ret_code + ",\"refresh_code\":" + reply.fresh_code + ",\"ret_time_s\":" + now
            + "},\"res_data\":[{\"key\":\"[svr:" + Md5(svr) + ":" + now + ":" + reply.enc + ":" + svr.Length + "]\",\"data\":");
        body.Write(svr, 0, svr.Length);
        Put(body, "}]}");
        MemoryStream response = new MemoryStream();
        Put(response, "HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
        body.WriteTo(response);
        Write(stream, response.ToArray());
    }

    Reply Record(Request req, string kind)
    {
        string command = req.Param("command");
        lock (m_requests)
        {
            m_requests.Add(req);
        }
        Console.WriteLine(kind + " " + req.service_type + " " + command + " seq " + req.seq);
        Reply reply = new Reply { uid = req.uid, sid = req.sid };
        string dir = Path.Combine(m_dir, command ?? ".");
        if (string.IsNullOrEmpty(command) || command.StartsWith(".") || command.IndexOfAny(new[] { '/', '\\' }) >= 0 || !Directory.Exists(dir))
        {
            return reply;
        }
        foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
        {
            if (Path.GetFileName(file) != "_reply.json")
            {
                reply.tables.Add(new Table { table_name = Path.GetFileNameWithoutExtension(file), dom_data = File.ReadAllBytes(file) });
                continue;
            }
            JsonElement e = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            JsonElement v;
            reply.ret_code = e.TryGetProperty("ret_code", out v) ? v.GetInt32() : 0;
            reply.fresh_code = e.TryGetProperty("fresh_code", out v) ? v.GetInt32() : 0;
            reply.uid = e.TryGetProperty("uid", out v) ? v.GetInt64() : reply.uid;
            reply.sid = e.TryGetProperty("sid", out v) ? v.GetInt32() : reply.sid;
            reply.enc = e.TryGetProperty("enc", out v) ? v.GetInt32() : 0;
            reply.silent = e.TryGetProperty("silent", out v) && v.GetBoolean();
        }
        return reply;
    }

    void Write(NetworkStream stream, byte[] bytes)
    {
        int piece = SplitAt > 0 ? SplitAt : bytes.Length;
        try
        {
            lock (stream)
            {
                for (int off = 0; off < bytes.Length; off += piece)
                {
                    stream.Write(bytes, off, Math.Min(piece, bytes.Length - off));
                    if (off + piece < bytes.Length)
                    {
                        Thread.Sleep(20);
                    }
                }
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
        }
    }

    static bool ReadFull(NetworkStream stream, byte[] buf, int off, int len)
    {
        while (len > 0)
        {
            int n = stream.Read(buf, off, len);
            if (n <= 0)
            {
                return false;
            }
            off += n;
            len -= n;
        }
        return true;
    }

    static uint ReadUInt(byte[] b, int off)
    {
        return (uint)(b[off] << 24 | b[off + 1] << 16 | b[off + 2] << 8 | b[off + 3]);
    }

    static void WriteUInt(byte[] b, int off, uint v)
    {
        b[off] = (byte)(v >> 24);
        b[off + 1] = (byte)(v >> 16);
        b[off + 2] = (byte)(v >> 8);
        b[off + 3] = (byte)v;
    }

    static void Put(MemoryStream ms, string s)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(s);
        ms.Write(bytes, 0, bytes.Length);
    }

    static string Md5(byte[] data)
    {
        return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
    }

    // The URL payload of ExternalLib.EncryptUrl: RC4, then base64 with '-', '_' and no padding
    static bool TryDecrypt(ref string query)
    {
        string s = query.Replace('-', '+').Replace('_', '/');
        try
        {
            query = Encoding.UTF8.GetString(Rc4(Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='))));
            return true;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    // The cipher of the client's ExternalLib stand-in (RC4 with the same key)
    static byte[] Rc4(byte[] data)
    {
        byte[] s = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
        for (int i = 0, j = 0; i < 256; i++)
        {
            j = (j + s[i] + s_key[i % s_key.Length]) & 255;
            (s[i], s[j]) = (s[j], s[i]);
        }
        for (int k = 0, i = 0, j = 0; k < data.Length; k++)
        {
            i = (i + 1) & 255;
            j = (j + s[i]) & 255;
            (s[i], s[j]) = (s[j], s[i]);
            data[k] ^= s[(s[i] + s[j]) & 255];
        }
        return data;
    }
}
