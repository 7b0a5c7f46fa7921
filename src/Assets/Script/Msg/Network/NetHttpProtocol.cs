/*
 * Tracks HTTP requests from submission to completion and feeds their table data into BinDatabase.
 * AddRequest registers each NetReq by sequence number and queues it by request type. Each frame
 * NetHttpProtocolHelper calls SendPkg, which hands at most one request per idle queue to NetHttp,
 * then HandleCanProcessReq and HandleRequestStatus. NetHttp's callback marks the matching request
 * RECEIVED; HandleRequestStatus finishes it once its wait time has passed, or times it out, and
 * frees its queue. Init must run first so the receive callback is registered.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using com.garlerio.game.protocol;

//发送请求和处理回包


public class NetHttpProtocol : MonoBehaviour
{
    /// <summary>
    /// Error code for transport failures, timeouts and discarded requests; positive, so it differs
    /// from NetHttp's negative parse errors.
    /// </summary>
    public const int NET_ERR = 10000;
    /// <summary>
    /// Stored in NetReq.m_status as an int; WAIT_SEND is 0, the field's default until SendPkg marks
    /// it SENT.
    /// </summary>
    private enum REQUEST_STATUS
    {
        WAIT_SEND,
        SENT,
        TIMEOUT,
        RECEIVED,
        FINISH
    }

    /// <summary>
    /// One queue per request type; a type's queue sends one request at a time.
    /// </summary>
    private static Dictionary<int, NetReqQueue> m_type_to_queue_hash = new Dictionary<int, NetReqQueue>();
    /// <summary>
    /// Live requests by sequence number; only these receive responses, and finished ones are
    /// removed by HandleRequestStatus.
    /// </summary>
    private static Dictionary<int, NetReq> m_session_hash = new Dictionary<int, NetReq>();
    public static NetHttpProtocolHelper m_netHelper;

    public static void Init()
    {
        // Timing out every live request has to come before ClearRequest empties the table it
        // walks.
        SetAllReqTimeOut();
        ClearRequest();
        NetHttp.SetPackageReceiveCallback(ReceivePkgCallback);
        if (m_netHelper == null)
        {
            m_netHelper = Manager.GetManagerObj().AddComponent<NetHttpProtocolHelper>();
        }
    }

    public static void AddRequest(NetReq np)
    {
        // A request reusing a sequence number replaces the earlier entry.
        SetSession(np);
        bool need_add = true;
        int req_type = np.m_request_type;

        np.m_begin_time = Time.realtimeSinceStartup;
        // Its response is held until HandleCanProcessReq sees m_wait_time elapsed since
        // m_begin_time.
        np.m_can_process_pkg = false;

        List<NetReq> clear_list = new List<NetReq>();
        if (m_type_to_queue_hash.ContainsKey(req_type) == true)
        {
            // Pruning by priority: m_abandon_other drops everything queued for the type,
            // m_abandon_by_commond drops queued requests with the same command, and otherwise
            // queued requests marked m_can_abandon are dropped.
            if (np.m_abandon_other == true)
            {
                clear_list = m_type_to_queue_hash[req_type].ClearAllRequest();
            }
            else if (np.m_abandon_by_commond == true)
            {
                clear_list = m_type_to_queue_hash[req_type].ClearAbandonRequestByCommand(np.m_command);
            }
            else
            {
                clear_list = m_type_to_queue_hash[req_type].ClearCanAbandonRequest();
            }
            // The queue refuses an abandonable request while anything is queued or in flight; the
            // refused request is then discarded like the pruned ones.
            need_add = m_type_to_queue_hash[req_type].AddRequest(np);
            if (need_add == false)
            {
                clear_list.Add(np);
            }
        }
        else
        {
            NetReqQueue queue_node = new NetReqQueue();
            queue_node.AddRequest(np);
            m_type_to_queue_hash.Add(req_type, queue_node);
        }

        for (int i = 0; i < clear_list.Count; i++)
        {
            // Discarded requests get NET_ERR and leave the session table, so late responses for
            // them are ignored.
            RemoveRequest(clear_list[i].m_seq_num);
        }
    }



    public static void RemoveRequest(int seq)
    {
        if (m_session_hash.ContainsKey(seq) == false)
        {
            return;
        }
        else
        {
            m_session_hash[seq].m_err_code = NET_ERR;
        }
        m_session_hash.Remove(seq);

    }

    public static void ClearRequest()
    {
        m_session_hash.Clear();
        m_type_to_queue_hash.Clear();
    }

    /// <summary>
    /// Unknown sequence numbers count as finished, since finished requests are removed from the
    /// session table.
    /// </summary>
    public static bool HasRequestFinish(int seq)
    {
        bool ret = true;

        if (m_session_hash.ContainsKey(seq))
        {
            if (m_session_hash[seq].m_status != (int)REQUEST_STATUS.FINISH)
            {
                ret = false;

            }
        }

        return ret;
    }

    public static void HandleRequestStatus()
    {
        List<NetReq> remove_node_list = new List<NetReq>();

         

        foreach (KeyValuePair<int, NetReq> item in m_session_hash)
        {
            NetReq val = item.Value;
            // Response handling runs before the timeout check, so a request completed this frame
            // is already FINISH and is not timed out.
            HandleReceivePkg(val);
            ProcessReqTimeOut(val);

            if (val.m_status == (int)REQUEST_STATUS.FINISH)
            {
                remove_node_list.Add(val);
            }
        }
        // Removal waits until after the loop because a Dictionary cannot be changed while it is
        // enumerated.
        for (int i = 0; i < remove_node_list.Count; ++i)
        {
            m_session_hash.Remove(remove_node_list[i].m_seq_num);
        }
    }

    private static void HandleReceivePkg(NetReq param)
    {
        // Both conditions are needed: the response has arrived and the request's wait time has
        // passed.
        if (param.m_status == (int)REQUEST_STATUS.RECEIVED && param.m_can_process_pkg == true)
        {
            int ret_code = param.m_err_code;
            int relogin = 0;
            param.m_status = (int)REQUEST_STATUS.FINISH;
            param.isDone = true;
            // A non-zero code finishes the request without loading tables but still frees its
            // queue.
            if (ret_code != 0 && relogin != 1)
            {
                SetCanRequest(param);
                return;
            }


            for (int i = 0; i < param.m_table_data_list.Count; ++i)
            {
                NetReq.TableDataNode node = param.m_table_data_list[i];
                BinDatabase.AddTable(node.m_table_name, 0, node.m_data);
            }

            SetCanRequest(param);

        }
    }

    /// <summary>
    /// Responses whose sequence number is no longer in the session table are dropped.
    /// </summary>
    private static void ReceivePkgCallback(int seq, HttpPackage pkg)
    {
        if (m_session_hash.ContainsKey(seq))
        {

            NetReq val = m_session_hash[seq];

            val.m_table_data_list = pkg.m_data_list;
            val.m_err_code = pkg.m_ret_code;
            val.m_status = (int)REQUEST_STATUS.RECEIVED;
        }

    }

    public static void ProcessReqTimeOut(NetReq param)
    {
        // Deadline in seconds; e.g. begin 10.0 with the default 15 second timeout expires after
        // 25.0 unless the request is already FINISH.
        float time_out = param.m_begin_time + param.m_time_out;
        if (time_out < Time.realtimeSinceStartup && param.m_status != (int)REQUEST_STATUS.FINISH)
        {
            SetReqTimeOut(param);

            Debuger.LogError("[Socket]" + param.m_command + " request timeout, now reconnect socket, seq:" + param.m_seq_num);
        }
    }
    private static void SetAllReqTimeOut()
    {
        foreach (KeyValuePair<int, NetReq> item in m_session_hash)
        {
            SetReqTimeOut(item.Value);
            Debuger.LogError("[Socket]Force Time out before reconnect, " + item.Value.m_command + " request timeout, now reconnect socket, seq:" + item.Value.m_seq_num);
        }
    }

    private static void SetReqTimeOut(NetReq param)
    {
        // Frees the type's queue so the next request of that type can be sent.
        SetCanRequest(param);
        param.m_status = (int)REQUEST_STATUS.FINISH;
        param.isDone = true;
        Debug.LogError("enter setreqtimeout");
        param.m_is_time_out = true;

        param.m_err_code = NET_ERR;
    }

    private static int SetSession(NetReq param)
    {
        if (m_session_hash.ContainsKey(param.m_seq_num) == true)
        {
            m_session_hash.Remove(param.m_seq_num);

        }
        m_session_hash.Add(param.m_seq_num, param);

        return 0;
    }

    public static void SendPkg()
    {
        // At most one request per type per frame, and only from a queue with nothing in flight.
        foreach (KeyValuePair<int, NetReqQueue> item in m_type_to_queue_hash)
        {
            if (item.Value.CanRequest())
            {
                NetReq req = item.Value.GetRequest();
                NetHttp.AddPackage(new HttpPackage(req));
                req.m_status = (int)REQUEST_STATUS.SENT;
                Debuger.Log("[Http]send request type:" + item.Key + ", cmd:" + req.m_command);
                
            }
        }
    }

    /// <summary>
    /// Request types without a queue are ignored.
    /// </summary>
    public static void SetCanRequest(NetReq param)
    {
        int req_type = param.m_request_type;
        if (m_type_to_queue_hash.ContainsKey(req_type) == true)
        {
            m_type_to_queue_hash[req_type].SetCanRequest();
        }
    }

    public static void HandleCanProcessReq()
    {
        float curr_time = Time.realtimeSinceStartup;
        foreach (KeyValuePair<int, NetReq> item in m_session_hash)
        {
            NetReq item_value = item.Value;
            // A negative m_wait_time, the default, makes a request processable on the first check.
            if ((item_value.m_begin_time + item_value.m_wait_time) <= curr_time)
            {
                item_value.m_can_process_pkg = true;
            }
        }
    }
}
