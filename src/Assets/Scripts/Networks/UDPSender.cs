using System;
using System.Net.Sockets;
using System.Text;

// Sends one-line client logs as UDP datagrams to the log collector named by m_host/m_port; failures are ignored
public class UDPSender
{
    public static string m_host = "127.0.0.1";
    public static int m_port = 9099;  // nothing in src names the collector's port: a plain value
    static UdpClient s_client = new UdpClient();

    public static void sendMessage(string msg)
    {
        Send("[uid:" + BinDatabase.UserId + "][did:" + Util.GetDeviceId() + "]" + msg);
    }

    public static void sendMessageOnlyDeviceid(string msg)
    {
        Send("[did:" + Util.GetDeviceId() + "]" + msg);
    }

    static void Send(string msg)
    {
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(msg);
            lock (s_client)
            {
                s_client.Send(bytes, bytes.Length, m_host, m_port);
            }
        }
        catch (Exception e)
        {
            Debuger.Log("[UDPSender] " + e.Message);
        }
    }
}
