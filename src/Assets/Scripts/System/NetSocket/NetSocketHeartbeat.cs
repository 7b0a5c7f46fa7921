/*
 * Sends a no-response "heart_beat" request once logged in and connected, whenever m_interval
 * seconds pass without a reply of certain service types. Init registers it as NetSocket's status
 * listener and NetSocketProtocol's request receive listener. Replies of the listed types reset the
 * timer, so the interval counts from the last such reply. After each reconnect while logged in, it
 * queues a "login_get" refresh.
 */
using UnityEngine;
using Pomelo.DotNetClient;

public class NetSocketHeartbeat : MonoBehaviour
{
    /// <summary>
    /// Static, so the timer state is shared by every instance of the component.
    /// </summary>
    static float m_interval = 0;
    static float m_last_send_time = 0;

    public void Init(float interval)
    {
        m_interval = interval;
        NetSocket.SetNetStatusEventCallback(NetStatusEventCallback);
        NetSocketProtocol.SetRequestReceiveCallback(RequestReceiveCallback);
    }
    
    static void RequestReceiveCallback(NetReq nr)
    {
        if (nr.m_service_type == 2003
            || nr.m_service_type == 2010
            || nr.m_service_type == 2012
            || nr.m_service_type == 2005)
        {
            // Only finished replies reach this callback, so a reply of one of these types counts
            // as recent traffic.
            m_last_send_time = Time.realtimeSinceStartup;
        }
    }

    static void NetStatusEventCallback(int status)
    {
        if (status == 2)//connected
        {
            // Resetting to 0 makes the next Update send a heartbeat at once, provided
            // realtimeSinceStartup has passed the interval.
            m_last_send_time = 0;
            if (BinDatabase.LoginOver)
            {
                m_need_sync_data = true;
            }
        }
    }
    /// <summary>
    /// This flag is separate from NetSocket.m_need_sync_data; only this component reads it.
    /// </summary>
    static bool m_need_sync_data = false;
    

    private void Update()
    {
        if (!NetSocket.IsConnected())
        {
            return;
        }

        if (!BinDatabase.LoginOver || BinDatabase.UserId == 0)
        {
            return;
        }

        // The refresh waits while the new-player guide runs and is sent once on the first frame
        // after it ends.
        if (m_need_sync_data && !UtilUserData.IsNewhandGuiding())
        {
            m_need_sync_data = false;
            NetReq temp = new NetReq(Const.s_server_url, "login_get", 0);
            temp.m_refresh_type = 1;
            NetSocketProtocol.AddRequest(temp);
        }

        if (Time.realtimeSinceStartup - m_last_send_time < m_interval)
        {
            return;
        }
        m_last_send_time = Time.realtimeSinceStartup;
        NetReq req = new NetReq(Const.s_server_url, "heart_beat", 99);
        // Without a response, the request never gets a session, so it is neither timed out nor
        // marked finished.
        req.m_need_response = false;
        NetSocketProtocol.AddRequest(req);
    }
}
