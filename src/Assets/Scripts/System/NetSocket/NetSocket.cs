/*
 * Provides a static front end over the Pomelo AsynchronousClient. It holds the current endpoint, a
 * dictionary of outgoing packages keyed by sequence number, and the connection state reported
 * through NetworkChanged. NetSocketHelper drives it every frame: SendPackage hands the queued
 * packages to the client, and ReceivePackage pops at most one received package and passes it to
 * the receive callback. A closed, error, disconnected or timeout state sets m_need_reconnect and
 * moves the endpoint to the next backup, and the helper then calls Connect. Init must run before
 * Connect and the send or receive methods, since they all use m_async_client.
 */
using System.Collections.Generic;
using UnityEngine;
using Pomelo.DotNetClient;

public class NetSocket
{
    public static List<string> m_bak_host_list = new List<string>();
    public static List<int> m_bak_port_list = new List<int>();
    /// <summary>
    /// Index of the backup endpoint in use; it starts at 0, so the first rotation over three
    /// backups selects index 1.
    /// </summary>
    private static int s_cur_bak_idx = 0;
    public static NetSocketHelper m_netHelper;
    private static NetWorkState m_net_state = NetWorkState.CLOSED;
    private static Callback<int, Package> m_receive_call_back = null;
    private static AsynchronousClient m_async_client = null;
    private static Dictionary<int, Package> m_send_dic = new Dictionary<int, Package>();
    private static List<Package> m_receive_list = new List<Package>();
    public static bool m_need_reconnect = false;
    public static bool m_need_sync_data = false;

    public static bool needReconnect
    {
        get { return m_need_reconnect; }
        set { m_need_reconnect = value; }
    }

    private static string m_host = System.String.Empty;

    private static int m_port = 9090;

    public static void Init()
    {
        m_async_client = AsynchronousClient.Instance();
        m_async_client.ClearAllPackage();
        m_async_client.Init(m_host, m_port, NetworkChanged);

        m_netHelper = Manager.GetManagerObj().AddComponent<NetSocketHelper>();
    }

    /// <summary>
    /// With the default arguments, the current endpoint is kept, which may be a backup chosen by
    /// rotation. Passing only one of host or port overwrites both; for example, Connect("", 8080)
    /// also sets the host to empty.
    /// </summary>
    public static void Connect(string host = "", int port = 0)
    {
        if (m_net_state == NetWorkState.CONNECTING)
        {
            Debuger.LogError("[NetSocket]No need connect, cur state is: " + m_net_state.ToString());
            return;
        }
        // Fired before reconnecting; NetSocketProtocol uses it to time out and clear all pending
        // requests.
        if (m_connect_event != null)
        {
            m_connect_event();
        }

        if (host != System.String.Empty || port != 0)
        {
            m_host = host;
            m_port = port;
        }

        m_async_client.Init(m_host, m_port, NetworkChanged);
        Debuger.Log(("[NetSocket]: start connect: " + m_host + ":" + m_port));
        LogManager.CBLog(CB_LOG_TYPE.OTHER,"[NetSocket]: start connect: " + m_host + ":" + m_port, null, true, false);
        UDPSender.sendMessage("[Socket]: start connect: " + m_host + ":" + m_port);

        // Packages staged for the previous connection are dropped so they are not sent on the new
        // one.
        ClearPackage();

        // The state is set directly, without NetworkChanged, so no status callback fires here; the
        // client's own callbacks report the next states.
        m_net_state = NetWorkState.CLOSED;
        m_async_client.Reconnect();
    }

    public static void DisConnect()
    {
        m_async_client.Disconnect();
        // Called by hand so status listeners hear CLOSED and the reconnect flag and backup
        // rotation take effect.
        NetworkChanged(NetWorkState.CLOSED);
    }

    public static void SetNetStatusEventCallback(Callback<int> callback)
    {
        m_net_callback = callback;
    }

    public static void SetNetConnectEventCallback(Callback callback)
    {
        m_connect_event = callback;
    }

    public static void SetPackageReceiveCallback(Callback<int, Package> fin_cb)
    {
        m_receive_call_back = fin_cb;
    }

    public static void AddPackage(int seq, Package pkg)
    {
        // Dictionary.Add throws if the sequence number is already queued.
        m_send_dic.Add(seq, pkg);
    }
    
    public static void RemovePackage(int seq)
    {
        if (m_send_dic.ContainsKey(seq))
        {
            m_send_dic.Remove(seq);
        }
    }
    
    public static void ClearPackage()
    {
        m_send_dic.Clear();
    }
    
    /// <summary>
    /// Packages go to the client in dictionary enumeration order, and the dictionary is then
    /// emptied so nothing is sent twice.
    /// </summary>
    public static void SendPackage()
    {
        foreach (KeyValuePair<int, Package> item in m_send_dic)
        {
            m_async_client.AddSendPackage(item.Value);
        }
        ClearPackage();
    }
    /// <summary>
    /// Handles at most one package per call, which is one per frame from NetSocketHelper. The
    /// sequence number is read from the first response, and the receive callback must already be
    /// set, which NetSocketProtocol.Init does.
    /// </summary>
    public static void ReceivePackage()
    {
        Package pkg = m_async_client.PopReceivePackage();
        if ( pkg != null)
        {
            m_receive_call_back((int)pkg.m_response_list[0].seq,pkg);
        }
    }

    public static bool IsConnected()
    {
        return m_net_state == NetWorkState.CONNECTED;
    }

    private static void NetworkChanged(NetWorkState state)
    {
        UnityEngine.Debug.LogError("[NetSocket]State change:" + state);
        m_net_state = state;
        // CONNECTING and CONNECTED clear the reconnect flag. CONNECTED also sets m_need_sync_data,
        // and every failing state sets the reconnect flag.
        if (state == NetWorkState.CONNECTING)
        {
            m_need_reconnect = false;
        }
        else if (state == NetWorkState.CONNECTED)
        {
            m_need_reconnect = false;
            m_need_sync_data = true;
        }
        else if (state == NetWorkState.CLOSED || state == NetWorkState.ERROR || state == NetWorkState.DISCONNECTED)
        {
            m_need_reconnect = true;
        }
        else if (state == NetWorkState.TIMEOUT)
        {
            m_need_reconnect = true;
        }
        // The endpoint moves on at every failing state change, so repeated failures cycle through
        // the backup list.
        if (m_need_reconnect)
        {
            SetBakServerEndPoint();
        }
        if (m_net_callback != null)
        {
            // Listeners receive the enum's int value; NetSocketHeartbeat treats 2 as connected.
            m_net_callback(((int)state));
        }
    }

    /// <summary>
    /// Hosts and ports are paired by index, so the port list must be at least as long as the host
    /// list.
    /// </summary>
    public static void SetBakPointList(string[] host_list, int[] port_list)
    {
        m_bak_host_list = new List<string>(host_list);
        m_bak_port_list = new List<int>(port_list);
    }

    
    /// <summary>
    /// Rotates cyclically; with three hosts, the index goes 0, 1, 2, 0. With an empty list, the
    /// endpoint is left unchanged.
    /// </summary>
    private static void SetBakServerEndPoint()
    {
        Debuger.LogError("[NetSocket] set bak server end point");
        if (m_bak_host_list.Count > 0)
        {
            s_cur_bak_idx = ( s_cur_bak_idx + 1 ) % m_bak_host_list.Count;
            m_host = m_bak_host_list[s_cur_bak_idx];
            m_port = m_bak_port_list[s_cur_bak_idx];
        }
    }


    public static Callback<int> m_net_callback = null;
    public static Callback m_connect_event = null;
}
