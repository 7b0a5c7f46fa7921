/*
 * Queues an operate_log request to the server, carrying the text as key0, with a 15 timeout.
 */
using UnityEngine;
using Debugger;

public class LogUtil  {
    public static void OperateLog(string log_content)
    {
        NetReq net_req = new NetReq(Const.s_server_url, "operate_log", 12);
        net_req.m_time_out = 15;
        net_req.AddParam("key0", log_content);
        NetSocketProtocol.AddRequest(net_req);
    }

}
