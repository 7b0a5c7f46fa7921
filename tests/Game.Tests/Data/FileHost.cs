using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

// A download server on 127.0.0.1 (port from the OS): GET of a listed path answers its bytes, anything else 404.
public class FileHost : IDisposable
{
    readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
    readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();
    readonly List<string> m_requests = new List<string>();

    public FileHost()
    {
        m_listener.Start();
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
        lock (m_files)
        {
            return m_requests.FindAll(r => r == path).Count;
        }
    }

    public void Dispose()
    {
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
            client.Close();
        }
    }

    void Answer(TcpClient client)
    {
        NetworkStream stream = client.GetStream();
        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
        string path = Uri.UnescapeDataString(reader.ReadLine().Split(' ')[1]);
        while (!string.IsNullOrEmpty(reader.ReadLine()))
        {
        }
        byte[] body;
        lock (m_files)
        {
            m_requests.Add(path);
            m_files.TryGetValue(path, out body);
        }
        string head = (body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Length: "
            + (body == null ? 0 : body.Length) + "\r\nConnection: close\r\n\r\n";
        stream.Write(Encoding.ASCII.GetBytes(head));
        stream.Write(body ?? new byte[0]);
    }
}
