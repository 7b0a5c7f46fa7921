/*
 * Adds a request layer on top of NetSocket. AddRequest records each request that needs a response
 * in m_session_hash by sequence number and places it in a NetReqQueue for its request type. Each
 * frame, NetSocketProtocolHelper calls SendPkg, which takes one request from every queue that
 * allows sending and stages it in NetSocket. ReceivePkgCallback marks the matching session
 * RECEIVED, HandleCanProcessReq releases it after its wait time, and HandleReceivePkg writes the
 * returned tables into BinDatabase, finishes the request, frees its queue and broadcasts table
 * updates. ProcessReqTimeOut finishes an overdue request and asks NetSocket to reconnect; the
 * connect event then times out and clears all pending state.
 */
using System.Collections.Generic;
using UnityEngine;
using Pomelo.DotNetClient;

public class NetSocketProtocol : MonoBehaviour
{
    public enum REQUEST_STATUS
    {
        WAIT_SEND,
        SENT,
        TIMEOUT,
        RECEIVED,
        FINISH
    }
    /// <summary>
    /// One queue per request type; SetCanRequest lets a queue send its next request.
    /// </summary>
    static Dictionary<int, NetReqQueue> m_type_to_queue_hash = new Dictionary<int, NetReqQueue>();
    /// <summary>
    /// Only requests that need a response are tracked here, and this dictionary drives receiving,
    /// timeouts and HasRequestFinish.
    /// </summary>
    static Dictionary<int, NetReq> m_session_hash = new Dictionary<int, NetReq>();

    static NetSocketProtocolHelper m_netHelper;
    static NetSocketHeartbeat m_heartbeat;

    private static Callback<NetReq> m_request_receive_callback = null;

    /// <summary>
    /// Error code given to requests that are cancelled, replaced or timed out.
    /// </summary>
    const int NET_ERR = 10000;

    /// <summary>
    /// Pending state is finished and cleared before the callbacks are hooked. Each component is
    /// added only once, so calling Init again just resets state and the heartbeat interval.
    /// </summary>
    public static void Init()
    {
        SetAllReqTimeOut();
        ClearRequest();
        NetSocket.SetPackageReceiveCallback(ReceivePkgCallback);
        NetSocket.SetNetConnectEventCallback(NetConnectCallback);
        
        if (m_netHelper == null)
        {
            m_netHelper = Manager.GetManagerObj().AddComponent<NetSocketProtocolHelper>();
        }
        if (m_heartbeat == null)
        {
            m_heartbeat = Manager.GetManagerObj().AddComponent<NetSocketHeartbeat>();
        }
        m_heartbeat.Init(20f);
    }

    public static void AddRequest(NetReq np)
    {
        // The session is recorded before queueing; a request with the same sequence number
        // replaces the existing entry.
        SetSession(np);

        bool add_ret = true;
        int req_type = np.m_request_type;
        np.m_begin_time = Time.realtimeSinceStartup;
        np.m_can_process_pkg = false;

        List<NetReq> lst_cannel = new List<NetReq>();

        // The new request's flags select which of NetReqQueue's clear methods runs, and each
        // returns the requests it removed.
        if (m_type_to_queue_hash.ContainsKey(req_type))
        {
            if (np.m_abandon_other)
            {
                lst_cannel = m_type_to_queue_hash[req_type].ClearAllRequest();
            }
            else if (np.m_abandon_by_commond)
            {
                lst_cannel = m_type_to_queue_hash[req_type].ClearAbandonRequestByCommand(np.m_command);
            }
            else
            {
                lst_cannel = m_type_to_queue_hash[req_type].ClearCanAbandonRequest();
            }

            add_ret = m_type_to_queue_hash[req_type].AddRequest(np);
            // A request the queue refuses is cancelled along with the cleared ones.
            if (!add_ret)
            {
                lst_cannel.Add(np);
            }
        }
        else
        {
            // The first request of a type creates its queue, and its m_need_response is passed to
            // the new queue.
            NetReqQueue queue = new NetReqQueue(np.m_need_response);
            queue.AddRequest(np);
            m_type_to_queue_hash.Add(req_type, queue);
        }

        // Cancelled requests are finished with NET_ERR; requests with no session, because they
        // need no response, are skipped.
        for (int i = 0; i < lst_cannel.Count; i++)
        {
            RemoveRequest(lst_cannel[i].m_seq_num);
        }
    }

    /// <summary>
    /// Marks the request finished with NET_ERR and drops its session; an unknown sequence number
    /// does nothing.
    /// </summary>
    public static void RemoveRequest(int seq)
    {
        if (m_session_hash.ContainsKey(seq))
        {
            m_session_hash[seq].m_err_code = NET_ERR;
            m_session_hash[seq].m_status = (int)REQUEST_STATUS.FINISH;
            m_session_hash[seq].isDone = true;
            m_session_hash.Remove(seq);
        }
    }

    public static void ClearRequest()
    {
        m_session_hash.Clear();
        m_type_to_queue_hash.Clear();
    }

    public static void SetRequestReceiveCallback(Callback<NetReq> callback)
    {
        m_request_receive_callback = callback;
    }


    /// <summary>
    /// Returns true for any sequence number not tracked, which includes requests already finished
    /// and removed and requests that never needed a response.
    /// </summary>
    public static bool HasRequestFinish(int seq)
    {
        bool bres = true;

        if (m_session_hash.ContainsKey(seq))
        {
            if (m_session_hash[seq].m_status != (int)REQUEST_STATUS.FINISH)
            {
                bres = false;
            }
        }

        return bres;
    }
    
    public static void HandleRequestStatus()
    {
        // Replies are handled before timeouts, so a request whose reply was released this frame
        // finishes normally instead of timing out.
        HandleReceivePkg();
        ProcessReqTimeOut();
    }

    static void HandleReceivePkg()
    {
        List<NetReq> lst_can_remove = new List<NetReq>();
        List<string> tableNameList = new List<string>();
 
        foreach (KeyValuePair<int, NetReq> item in m_session_hash)
        {
            NetReq req = item.Value;
            // A reply is processed only after HandleCanProcessReq releases it, that is, once its
            // wait time has elapsed.
            if (req.m_status == (int)REQUEST_STATUS.RECEIVED && req.m_can_process_pkg)
            {
                int recv_err_code = req.m_err_code;
                int refresh_code = req.m_socket_response_list[0].fresh_code;

                lst_can_remove.Add(req);

                // error code exist
                if (recv_err_code != 0 && refresh_code != 1)
                {
                    req.m_status = (int)REQUEST_STATUS.FINISH;
                    req.isDone = true;
                    SetCanRequest(req);
                    Debuger.Log("[NetSocketProtocol]error, ret code:" + recv_err_code + ", refresh code:" + refresh_code + ", seq:" + req.m_seq_num);
                    continue;
                }

                // For these service types, the game time is taken from the first response.
                if (req.m_service_type == 2003
                    || req.m_service_type == 2005
                    || req.m_service_type == 2009)
                {
                    BinDatabase.SetGameTime(req.m_socket_response_list[0].game_time, req.m_socket_response_list[0].cost_time);
                    TimerManager.SetGameTime(req.m_socket_response_list[0].game_time, req.m_socket_response_list[0].cost_time);
                }

                // The first 2004 response sets both server and user id and ends the scan; a 2006
                // response only sets the server id and the scan continues.
                for (int i = 0; i < req.m_socket_response_list.Count; i++)
                {
                    if (req.m_socket_response_list[i].service_type == 2004)
                    {
                        BinDatabase.ServerId = req.m_socket_response_list[i].sid;
                        BinDatabase.UserId = (int)(req.m_socket_response_list[i].uid);
                        break;
                    }
                    if (req.m_socket_response_list[i].service_type == 2006)
                    {
                        BinDatabase.ServerId = req.m_socket_response_list[i].sid;
                    }
                }
                for (int i = 0; i < req.m_socket_response_list.Count; i++)
                {
                    client_netio_protocol.ClientResponse oneResponse = req.m_socket_response_list[i];

                    // Every table from every response is written to BinDatabase, and its name is
                    // collected for the broadcast.
                    for (int j = 0; j < oneResponse.table_dom_data.Count; j++)
                    {
                        client_netio_protocol.TableDomData oneTable = oneResponse.table_dom_data[j];
                        BinDatabase.AddTable(oneTable.table_name, oneTable.updt_type, oneTable.dom_data);
                        tableNameList.Add(oneTable.table_name);
                    }

                }

                req.m_status = (int)REQUEST_STATUS.FINISH;
                req.isDone = true;
                SetCanRequest(req);
                // Called only for successful or refreshed replies; NetSocketHeartbeat relies on
                // this to reset its timer.
                if (m_request_receive_callback != null)
                {
                    m_request_receive_callback(req);
                }
            }
        }

        // One update message is sent per collected name after all requests are handled; a table
        // that arrives twice is broadcast twice.
        for (int i = 0; i < tableNameList.Count; i++)
        {
            MsgManager.Broadcast(MsgHelper.Action("data", "action_" + tableNameList[i] + "_update"), new System.Collections.Hashtable());
        }

        // Removal happens after the loop because a Dictionary cannot be changed while it is being
        // enumerated.
        for (int i = 0; i < lst_can_remove.Count; i++)
        {
            m_session_hash.Remove(lst_can_remove[i].m_seq_num);
        }
    }

    static void ReceivePkgCallback(int seq, Package pkg)
    {
        // Replies are routed by the service type of the first response; for these types the data
        // is attached to the waiting session.
        if (pkg.m_response_list[0].service_type == 2004
            || pkg.m_response_list[0].service_type == 2013
            || pkg.m_response_list[0].service_type == 2011
            || pkg.m_response_list[0].service_type == 2006
            || pkg.m_response_list[0].service_type == 34080)
        {
            // A reply with no matching session, such as one for a request already timed out, is
            // ignored.
            if (m_session_hash.ContainsKey((int)pkg.m_response_list[0].seq))
            {
                NetReq req = m_session_hash[(int)pkg.m_response_list[0].seq];
                req.m_socket_response_list = pkg.m_response_list;
                req.m_err_code = req.m_socket_response_list[0].ret_code;
                req.m_status = (int)REQUEST_STATUS.RECEIVED;
            }
        }
        else if (pkg.m_response_list[0].service_type == 2008)
        {
            // A 2008 package is applied straight away, without a session, and no update message is
            // broadcast for it.
            BinDatabase.SetGameTime(pkg.m_response_list[0].game_time, pkg.m_response_list[0].cost_time);
            TimerManager.SetGameTime(pkg.m_response_list[0].game_time, pkg.m_response_list[0].cost_time);
            for (int i = 0; i < pkg.m_response_list.Count; i++)
            {
                client_netio_protocol.ClientResponse oneResponse = pkg.m_response_list[i];

                for (int j = 0; j < oneResponse.table_dom_data.Count; j++)
                {
                    client_netio_protocol.TableDomData oneTable = oneResponse.table_dom_data[j];
                    BinDatabase.AddTable(oneTable.table_name, oneTable.updt_type, oneTable.dom_data);
                }
            }
        }
        else if (pkg.m_response_list[0].service_type == 2015)
        {
            // 2015 asks for a full login refresh with refresh type 1, and 2014 for a plain
            // "login_get".
            NetReq temp = new NetReq(Const.s_server_url, "login_get", 0);
            temp.m_refresh_type = 1;
            AddRequest(temp);
        }
        else if (pkg.m_response_list[0].service_type == 2014)
        {
            NetReq temp = new NetReq(Const.s_server_url, "login_get", 0);
            AddRequest(temp);
        }
        else
        {
            Debuger.LogError("[NetSocketProtocol]error service type:" + pkg.m_response_list[0].service_type);
        }
    }

    public static void ProcessReqTimeOut()
    {
        List<NetReq> lst_time_out_req = new List<NetReq>();
        bool bconn_again = false;
        foreach (KeyValuePair<int, NetReq> item in m_session_hash)
        {
            NetReq req = item.Value;
            // For example, a request started at 10 s with a 5 s timeout expires once
            // realtimeSinceStartup passes 15 s.
            float ltime = req.m_begin_time + req.m_time_out;
            if (ltime < Time.realtimeSinceStartup && req.m_status != (int)REQUEST_STATUS.FINISH)
            {
                SetReqTimeOut(req);
                Debuger.LogError("[NetSocketProtocol]" + req.m_command + " request timeout, now reconnect socket, seq:" + req.m_seq_num);
                bconn_again = true;
                lst_time_out_req.Add(req);
                // Stops at the first expired request, so at most one is timed out per call; the
                // reconnect then clears the rest.
                break;
            }
        }
        if (bconn_again)
        {
            NetSocket.needReconnect = bconn_again;
        }

        for (int i = 0; i < lst_time_out_req.Count; i++)
        {
            m_session_hash.Remove(lst_time_out_req[i].m_seq_num);
        }
    }

    /// <summary>
    /// Finishes every pending request without removing any; both callers follow it with
    /// ClearRequest.
    /// </summary>
    static void SetAllReqTimeOut()
    {
        foreach (KeyValuePair<int, NetReq> item in m_session_hash)
        {
            NetReq req = item.Value;
            SetReqTimeOut(req);
            Debuger.LogError("[NetSocketProtocol]Force Time out before reconnect, " + req.m_command + " request timeout, now reconnect socket, seq:" + req.m_seq_num);

        }
    }

    static void SetReqTimeOut(NetReq param)
    {
        // The queue is freed first, so its next request can be sent.
        SetCanRequest(param);
        param.m_status = (int)REQUEST_STATUS.FINISH;
        param.isDone = true;
        param.m_is_time_out = true;
        param.m_err_code = NET_ERR;
    }

    static void NetConnectCallback()
    {
        // NetSocket.Connect fires this event before reconnecting, so nothing pending carries over
        // to the new connection.
        SetAllReqTimeOut();
        ClearRequest();
    }

    static int SetSession(NetReq param)
    {
        // Requests that need no response get no session; the return value tells the cases apart.
        if (!param.m_need_response)
        {
            return -1;
        }
        if (m_session_hash.ContainsKey(param.m_seq_num))
        {
            m_session_hash.Remove(param.m_seq_num);
        }
        m_session_hash.Add(param.m_seq_num, param);
        return 0;
    }

    public static void SendPkg()
    {
        foreach (KeyValuePair<int, NetReqQueue> item in m_type_to_queue_hash)
        {
            // Sends at most one request per queue each frame, and only while connected.
            if (item.Value.CanRequest() && NetSocket.IsConnected())
            {
                NetReq req = item.Value.GetRequest();
                // NetSocket.AddPackage throws if this sequence number is already staged.
                NetSocket.AddPackage(req.m_seq_num, new Package(req));
                req.m_status = (int)REQUEST_STATUS.SENT;
            }
        }
    }

    public static void SetCanRequest(NetReq param)
    {
        int req_type = param.m_request_type;
        if (m_type_to_queue_hash.ContainsKey(req_type))
        {
            m_type_to_queue_hash[req_type].SetCanRequest();
        }
    }

    /// <summary>
    /// Delays reply processing. For example, a request started at 10 s with a 0.5 s wait is
    /// processed from 10.5 s on, even if its reply arrived earlier.
    /// </summary>
    public static void HandleCanProcessReq()
    {
        float now = Time.realtimeSinceStartup;
        foreach (KeyValuePair<int, NetReq> item in m_session_hash)
        {
            NetReq req = item.Value;
            if (req.m_begin_time + req.m_wait_time <= now)
            {
                req.m_can_process_pkg = true;
            }
        }
    }
}
