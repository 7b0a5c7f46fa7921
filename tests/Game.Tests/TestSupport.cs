using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Pomelo.DotNetClient;
using UnityEngine;
using Xunit;

// What the test classes share: the end of a test's game, frames pumped against real time, the stand-in game server,
// asset files, captures of broadcasts and error logs, and a file host.
internal static class TestSupport
{
    /// <summary>
    /// If the field is renamed, GetField returns null and StopGame throws a NullReferenceException.
    /// </summary>
    static readonly FieldInfo s_send_thread = typeof(AsynchronousClient).GetField("m_send_thread", BindingFlags.NonPublic | BindingFlags.Instance);

    // Ends the game that Manager.Init started. The socket client's send thread runs while IsPlaying and is waited for:
    // a next Manager.Init that still finds it alive starts none, and that test's socket requests never leave.
    public static void StopGame()
    {
        // Must come before the Join: the thread loops while IsPlaying, so joining first would wait
        // forever.
        GameUtil.IsPlaying = false;
        ((Thread)s_send_thread.GetValue(AsynchronousClient.Instance()))?.Join();
        // Only after the send thread has ended, so nothing sends while the manager is torn down.
        Manager.UnInit();
        PlayerLoop.Reset();
    }

    // Frames of 10 ms game time while the network works in real time; false after limit_ms of real time
    public static bool Pump(Func<bool> done, int limit_ms = 15000, int sleep_ms = 1)
    {
        // Measures real time, independent of the game time the frames advance.
        Stopwatch watch = Stopwatch.StartNew();
        while (!done())
        {
            // If done is already true, no frame runs. The limit is checked only between frames.
            if (watch.ElapsedMilliseconds > limit_ms)
            {
                return false;
            }
            PlayerLoop.Frame(0.01f);
            // Gives the network threads real time to work. Game time still moves only 10 ms per
            // frame, however long the sleep.
            Thread.Sleep(sleep_ms);
        }
        return true;
    }

    public static void Connect(GameServer server)
    {
        // the client resolves 127.0.0.1 through the host list: if ::1 comes first, the next try takes the other address
        for (int i = 0; i < 3 && !NetSocket.IsConnected(); i++)
        {
            NetSocket.Connect("127.0.0.1", server.Port);
            Pump(() => NetSocket.IsConnected() || NetSocket.needReconnect);
        }
        Assert.True(NetSocket.IsConnected());
    }

    // The stand-in server's answer to command: a table (file name = table name) or _reply.json
    public static void Reply(string data_dir, string command, string file, string text)
    {
        // One folder per command, so one command can hold several table files.
        Directory.CreateDirectory(Path.Combine(data_dir, command));
        File.WriteAllText(Path.Combine(data_dir, command, file), text);
    }

    // The sandbox's downloaded files, and the install package's manifests and files
    public static string Sandbox
    {
        // Both paths are tied to the Android platform folder; a test using another platform's
        // folder finds nothing here.
        get { return Application.persistentDataPath + "/AssetBundles/Android/"; }
    }

    public static string Raw
    {
        get { return Application.streamingAssetsPath + "/AssetSvr/Android/"; }
    }

    // no sandbox files, no install package manifests
    public static void NoAssetFiles()
    {
        // Deletes the whole folders recursively; they lie under the temp folder TestEnv sets.
        foreach (string dir in new[] { Sandbox, Raw })
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
    }

    public static void Write(string path, byte[] bytes)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    public static void Write(string path, string text)
    {
        Write(path, Encoding.UTF8.GetBytes(text));
    }

    public static string Md5(byte[] bytes)
    {
        // Lowercase hex, 32 characters.
        return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
    }

    // A file's entry in a file list
    public static string Entry(byte[] bytes, int ts = 1)
    {
        // 3 bytes with the default ts give {"md5":"<hex>","size":3,"ts":1}. No escaping is needed
        // because every part is hex or a number.
        return "{\"md5\":\"" + Md5(bytes) + "\",\"size\":" + bytes.Length + ",\"ts\":" + ts + "}";
    }

    // the install package's manifests: packages, the server file list (its "pkg" part) and the files it holds
    public static void InstallManifests(string url, string pkg, string files, string raw_files = "{}")
    {
        Write(Raw + "asset_info_pkg.json", "{\"pkg\":" + pkg + "}");
        // pkg and files are inserted as raw JSON, so they must already be valid objects. The
        // backup URL is url + "_bak".
        Write(Raw + "svr_file_list.json", "{\"url\":\"" + url + "\",\"url_bak\":\"" + url + "_bak\",\"pkg\":" + files + "}");
        Write(Raw + "asset_info_file.json", raw_files);
    }

    // The params of every broadcast of msg until undo runs
    public static List<Hashtable> Listen(string msg, List<Action> undo)
    {
        Heard heard = new Heard(msg);
        // The caller must run undo, or the listener stays registered and keeps collecting into
        // later tests.
        undo.Add(heard.Dispose);
        return heard.Got;
    }
}

// Records the messages broadcast under one name while alive.
internal sealed class Heard : IDisposable
{
    readonly string m_msg;
    public readonly List<Hashtable> Got = new List<Hashtable>();

    public Heard(string msg)
    {
        m_msg = msg;
        MsgManager.AddListener(msg, On);
    }

    void On(Hashtable param)
    {
        Got.Add(param);
    }

    public void Dispose()
    {
        // Removal works because a new delegate for the same method on the same instance compares
        // equal.
        MsgManager.RemoveListener(m_msg, On);
    }
}

// Records the error logs while alive.
internal sealed class Errors : IDisposable
{
    public readonly List<string> Got = new List<string>();

    public Errors()
    {
        Application.logMessageReceived += On;
    }

    void On(string condition, string stack, LogType type)
    {
        // Warnings and plain logs are not collected.
        if (type == LogType.Error || type == LogType.Exception)
        {
            Got.Add(condition);
        }
    }

    public void Dispose()
    {
        Application.logMessageReceived -= On;
    }
}

// A download server on 127.0.0.1 (port from the OS): GET of a listed path answers its bytes, anything else 404.
public class FileHost : IDisposable
{
    /// <summary>
    /// Port 0 lets the OS pick a free port; Url reads the actual one after Start.
    /// </summary>
    readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
    readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();
    readonly List<string> m_requests = new List<string>();

    public FileHost()
    {
        m_listener.Start();
        // A background thread, so a host that is never disposed does not keep the test process
        // alive.
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public string Url
    {
        get { return "http://127.0.0.1:" + ((IPEndPoint)m_listener.LocalEndpoint).Port; }
    }

    public void Add(string path, byte[] bytes)
    {
        lock (m_files)
        {
            m_files[path] = bytes;
        }
    }

    public int Count(string path)
    {
        // m_requests shares the m_files lock because Answer writes it on the server thread.
        lock (m_files)
        {
            return m_requests.FindAll(r => r == path).Count;
        }
    }

    public void Dispose()
    {
        // Stopping makes AcceptTcpClient throw, which ends Serve.
        m_listener.Stop();
    }

    void Serve()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = m_listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;     // stopped
            }
            try
            {
                Answer(client);
            }
            catch (Exception)
            {
                // the client went away
            }
            // Closed whether or not the answer went out; each connection carries one request.
            client.Close();
        }
    }

    void Answer(TcpClient client)
    {
        NetworkStream stream = client.GetStream();
        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
        // From a request line like "GET /a%20b HTTP/1.1", the second token is decoded to "/a b".
        // Add must therefore use unescaped paths.
        string path = Uri.UnescapeDataString(reader.ReadLine().Split(' ')[1]);
        // Skips the headers up to the blank line. A request body is never read.
        while (!string.IsNullOrEmpty(reader.ReadLine()))
        {
        }
        byte[] body;
        lock (m_files)
        {
            // Requests are recorded even when they end in 404, so Count includes misses.
            m_requests.Add(path);
            m_files.TryGetValue(path, out body);
        }
        // A 404 carries Content-Length 0 and an empty body.
        string head = (body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Length: "
            + (body == null ? 0 : body.Length) + "\r\nConnection: close\r\n\r\n";
        stream.Write(Encoding.ASCII.GetBytes(head));
        stream.Write(body ?? new byte[0]);
    }
}
