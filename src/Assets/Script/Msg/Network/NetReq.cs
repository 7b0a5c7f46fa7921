/*
 * Describes one request and turns it into a URL for NetHttp. The constructor assigns a wrapping
 * sequence number and picks a service type and socket flag from the host and command. AddParam and
 * SetCustomParam collect extra parameters, and ToUrl joins the host, fixed device, account and
 * build parameters and the extra ones, encrypting the parameter string when Const.WITH_ENCRYPT is
 * set. NetReqQueue holds one type's pending requests and allows one in flight at a time, which
 * NetHttpProtocol uses to order sends.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using LitJson;
using com.garlerio.game.protocol;
using com.zenvalor.protocol;
using UnityEngine;
//网络请求

public class NetReq
{

    /// <summary>
    /// Name and payload of one table from a response, as passed to BinDatabase.
    /// </summary>
    public struct TableDataNode
    {
        public string m_table_name;
        public byte[] m_data;
    }

    public enum NET_ERR { NO_ERR = 0 }

   
	//url param
	public string m_host;
	public string m_command;
	/// <summary>
	/// Key of the NetReqQueue this request joins in NetHttpProtocol.
	/// </summary>
	public int m_request_type;
	/// <summary>
	/// Lets later requests drop this one from the queue, and makes a busy queue refuse it.
	/// </summary>
	public bool m_can_abandon;
	/// <summary>
	/// When set, queuing this request discards every queued request of the same type.
	/// </summary>
	public bool m_abandon_other;
	/// <summary>
	/// When set, queuing this request discards queued requests with the same command.
	/// </summary>
	public bool m_abandon_by_commond;
	public string m_url;
	public bool m_sync;
    public bool m_is_time_out;
    /// <summary>
    /// Server ret_code after a response, or NetHttpProtocol.NET_ERR after failure, timeout or
    /// discard.
    /// </summary>
    public int m_err_code;

    public float m_time_cost;
    public int m_seq_num;
    /// <summary>
    /// Set from Time.realtimeSinceStartup when queued; base for both the timeout and the wait time.
    /// </summary>
    public float m_begin_time;
	/// <summary>
	/// Shared counter behind m_seq_num; wraps to 0 after 10000000.
	/// </summary>
	private static int m_static_seq_num = 0;
	/// <summary>
	/// Seconds after m_begin_time before NetHttpProtocol times the request out.
	/// </summary>
	public float m_time_out = 15f;
    public bool m_need_response = true;
    public int m_refresh_type;
    /// <summary>
    /// Seconds after m_begin_time before a received response may be processed; -1 allows it on the
    /// first check.
    /// </summary>
    public float m_wait_time = -1;
    public bool m_can_process_pkg = true;
    public int m_pguide;
    public int m_is_login;
    /// <summary>
    /// Cost of the last completed HTTP request in milliseconds, sent as reqcost.
    /// </summary>
    private static long m_last_req_time_cost = 0;
    /// <summary>
    /// Appended as it is after the custom parameters, so it must carry its own '&amp;' separators.
    /// </summary>
    private string m_custom_param = string.Empty;
    private System.Collections.Hashtable m_params;
    /// <summary>
    /// Both builders are static and shared by every request; ToUrl resets them on each call, so the
    /// returned string is the copy to keep.
    /// </summary>
    private static StringBuilder m_url_builder = new StringBuilder(Const.GET_PARAM_LENGTH);
    private static StringBuilder m_encry_builder = new StringBuilder(Const.GET_PARAM_LENGTH);



    /// <summary>
    /// Holds a NetHttpProtocol REQUEST_STATUS value.
    /// </summary>
    public int m_status;
    public bool isDone;
    /// <summary>
    /// Filled from the response by NetHttpProtocol's receive callback.
    /// </summary>
    public List<TableDataNode> m_table_data_list;
    public List<client_netio_protocol.ClientResponse> m_socket_response_list;
    public int m_service_type = 2003;
    /// <summary>
    /// -1 means BinDatabase.ServerId is sent as sid instead.
    /// </summary>
    public int m_sid = -1;
    public int m_msid = -1;
    public bool m_is_socket;

    public int m_uid;
    public int m_ksid;
    public int m_aid;

    //guide_op
    public int m_scene;
    public int m_pos;
    public int m_cid;
    public int m_clv;

    //about login
    public long m_login_time;

    public int m_cur_page;
    public NetReq(string host, string command, int request_type = 0)
    {
        m_host = host;
        m_command = command;
        m_request_type = request_type;
        m_params = new System.Collections.Hashtable();
        // Increments before use, so the first request gets 1; the request after 10000000 gets 0.
        m_static_seq_num++;
        if (m_static_seq_num > 10000000)
        {
            m_static_seq_num = 0;
        }
        m_seq_num = m_static_seq_num;
        // Default service type; the branches below change it only for the listed hosts, and for
        // the main server only for certain commands.
        m_service_type = 2003;
        if (host == Const.s_server_url)
        {
            m_is_socket = true;
            if (command == "guide_finish")
            {
                m_service_type = 2009;
            }
            else if (command == "heart_beat")
            {
                m_service_type = 2001;
            }
            else if(command == "login_get" && BinDatabase.UserId == 0)
            {
                // Chosen only while no user id is known (UserId 0); the same holds for operate_log
                // below.
                m_service_type = 2009;
            }
            else if(command == "operate_log" && BinDatabase.UserId == 0)
            {
                m_service_type = 2009;
            }
            else if(command == "login" || command == "register" || command == "binding_product" || command == "forget_passwd" || command == "change_passwd" || command == "check_account_status")
            {
                m_service_type = 34079;
            }
        }
        else if (host == Const.m_rank_url)
        {
            m_is_socket = true;
            m_service_type = 2012;
        }
        else if(host == Const.s_chat_url)
        {
            m_is_socket = true;
            m_service_type = 2010;
        }
        else if (host == Const.s_static_url)
        {
            m_service_type = 2005;
            m_is_socket = true;
        }

        else if (host == Const.s_iap_url)
        {
            // This host only sets the socket flag and keeps the default service type.
            m_is_socket = true;
        }
    }

    public void AddParam(string k, string v)
    {
        // Adding an existing key replaces its value instead of throwing.
        if (m_params.ContainsKey(k))
        {
            m_params.Remove(k);
        }
        m_params.Add(k, v);
    }

    public object GetParam(string k)
    {
        if (m_params.ContainsKey(k))
        {
            return m_params[k];
        }
        return null;
    }

    public void SetCustomParam(string param)
    {
        m_custom_param = param;
    }

    public string ToUrl()
    {
        m_url_builder.Length = 0;

        m_url_builder.Append(m_host);
        // m_host must not be empty, since its last character is read; a '?' is added only when
        // missing.
        if (m_url_builder[m_url_builder.Length - 1] != '?')
        {
            m_url_builder.Append('?');
        }

        m_url_builder.Append("request=");

        m_encry_builder.Length = 0;
        // Every parameter starts with '&', so the parameter string begins with '&'. Built-in
        // parameters come first in this fixed order, then the AddParam ones in Hashtable order,
        // which is not defined.
        AddDeviceParam(m_encry_builder);
        AddCustomParam(m_encry_builder);
        AddAndroidParam(m_encry_builder);
        AddBaseParam(m_encry_builder);

        foreach (DictionaryEntry tmp in m_params)
        {
            m_encry_builder.Append('&');
            m_encry_builder.Append(tmp.Key);
            m_encry_builder.Append('=');
            // A null value is logged and skipped after its key and '=' are already written,
            // leaving that key with an empty value.
            if (tmp.Value == null)
            {
                Debug.LogError("!!!!!!!!!!!!!!!!!!!!command:" + m_command + "  key:" + tmp.Key);

                BuglyAgent.PrintLog(LogSeverity.LogError, "command:" + m_command + "  key:" + tmp.Key);
                continue;
            }
            // Only AddParam values are URL-escaped; the built-in ones are appended as they are.
            m_encry_builder.Append(WWW.EscapeURL(tmp.Value.ToString()));
        }

        // With encryption the whole parameter string goes through ExternalLib.EncryptUrl and only
        // the result follows request=; otherwise it follows in plain form.
        if (Const.WITH_ENCRYPT)
        {
            string encrypt = m_encry_builder.ToString();
            Debuger.LogWarning("[MdNetParam ToUrl]:" + m_command + ":" +Time.realtimeSinceStartup + " \n" + encrypt);
            string result = string.Empty;
            ExternalLib.EncryptUrl(encrypt, ref result);
            TelnoNex.BuglyLog("net request:" + m_command + ":" + result);
            m_url_builder.Append(result);
        }
        else
        {
            m_url_builder.Append(m_encry_builder);
        }

        return m_url_builder.ToString();
    }

    void AddDeviceParam(StringBuilder builder)
    {
        builder.Append("&vs=");
        // Written with one decimal place, e.g. 3 becomes 3.0.
        builder.Append(Const.CLIENT_VERSION.ToString("0.0"));
        builder.Append("&sy=");
        builder.Append(Util.GetOS());
        builder.Append("&dt=");
        builder.Append(Util.GetDevice());
        builder.Append("&did=");
        builder.Append(Util.GetDeviceId());
        builder.Append("&pid=");
        builder.Append(Const.APP_ID);
        builder.Append("&idfa=");
        builder.Append(Util.GetAdvertiseId());
        builder.Append("&platform=");
        builder.Append(Util.GetPlatform());
    }

    void AddCustomParam(StringBuilder builder)
    {
        builder.Append("&uid=");
        builder.Append(BinDatabase.UserId);
        builder.Append("&sid=");
        // A request-specific server id takes precedence over BinDatabase.ServerId.
        builder.Append(m_sid == -1 ? BinDatabase.ServerId : m_sid);
        builder.Append("&pg=");
        builder.Append(m_cur_page);
        builder.Append("&rtype=");
        builder.Append(m_refresh_type);
        builder.Append("&ksid=");
        builder.Append(m_ksid);
        builder.Append("&rid=");
        builder.Append(AccountUtil.AccountRid);
        builder.Append("&cidx=");
        builder.Append("0");
        builder.Append("&aid=");
        builder.Append(m_aid);
        builder.Append("&npc=");
        builder.Append("0");
        builder.Append("&pguide=");
        builder.Append(m_pguide);
        builder.Append(m_custom_param);
    }

    void AddAndroidParam(StringBuilder builder)
    {
        builder.Append("&android_params=");
        // Height x width, then graphics memory, processor count, system memory and processor
        // frequency, each after '_'; sent on every platform.
        builder.Append("" + Screen.currentResolution.height);
        builder.Append("x" + Screen.currentResolution.width);
        builder.Append("_" + SystemInfo.graphicsMemorySize);
        builder.Append("_" + SystemInfo.processorCount);
        builder.Append("_" + SystemInfo.systemMemorySize);
        builder.Append("_" + SystemInfo.processorFrequency);
    }
    void AddBaseParam(StringBuilder builder)
    {
        builder.Append("&reqno=");
        // The sequence number is sent twice, as reqno and as sn.
        builder.Append(m_seq_num);
        builder.Append("&lg=");
        builder.Append(m_is_login);
        builder.Append("&sn=");
        builder.Append(m_seq_num);
        builder.Append("&pp=");
        builder.Append(Const.MAIL_NUM_PER_PAGE);
        builder.Append("&time=");
        builder.Append(TimerManager.GameTime());
        builder.Append("&bs=");
        builder.Append(Const.CLIENT_VERSION.ToString("0.0"));
        builder.Append("&lang=");
        builder.Append(ConfigUtil.GetIntField(ConfigType.LanguageId));
        builder.Append("&sbox=");
        builder.Append(0);
        builder.Append("&reqcost=");
        // Milliseconds of the previous request, from SetLastNetCost.
        builder.Append(GetLastNetCost());
        builder.Append("&syslang=" + Application.systemLanguage.ToString());
        builder.Append("&ad_version="+Const.CLIENT_AD_VERSION);
        builder.Append("&meta_ver="+SvrMetaManager.MetaVersion);
        builder.Append("&kochava_did=" + KochavaUtil.GetKochavaDid());
        builder.Append("&command=");
        builder.Append(m_command);
        builder.Append("&in_check=" + (UtilUserData.HasAd() ? 1 : 0));
    }
    public static long GetLastNetCost()
    {
        return m_last_req_time_cost;

    }

    public static void SetLastNetCost(float cost)
    {
        // Seconds to whole milliseconds, truncated; e.g. 0.2537 becomes 253.
        m_last_req_time_cost = (long)(cost * 1000);
    }
}

/// <summary>
/// FIFO of one type's pending requests plus an in-flight flag: CanRequest is true only when nothing
/// is in flight and something is queued, GetRequest sets the flag, and SetCanRequest clears it.
/// </summary>
public class NetReqQueue
{
    bool m_has_request = false;
    BetterList<NetReq> m_request_list = new BetterList<NetReq>();
    /// <summary>
    /// When false, GetRequest leaves the in-flight flag unset, so queued requests can go out one
    /// per frame without waiting for responses.
    /// </summary>
    private bool m_need_response = true;

    public NetReqQueue(bool need_response = true)
    {
        m_need_response = need_response;
    }

    public void RemoveTypeOfRequest(int type)
    {
        for (int i = 0; i < m_request_list.size; ++i)
        {
            if (m_request_list[i].m_request_type == type)
            {
                m_request_list.RemoveAt(i);
                // Steps back so the element shifted into index i is checked too.
                i--;
            }
        }
    }
    public bool AddRequest(NetReq param)
    {
        // A queue that is busy or non-empty refuses abandonable requests; other requests are
        // appended.
        if (m_request_list.size > 0 || m_has_request == true)
        {
            if (param.m_can_abandon == true)
            {
                return false;
            }
        }
        m_request_list.Add(param);

        return true;
    }

    public NetReq GetRequest()
    {
        if (m_need_response == true)
        {
            m_has_request = true;
        }
        // Assumes a non-empty list; callers check CanRequest first.
        NetReq ret_item = m_request_list[0];
        m_request_list.RemoveAt(0);
        return ret_item;
    }

    public bool CanRequest()
    {
        if (m_has_request == false && m_request_list.size > 0)
        {
            return true;
        }
        return false;
    }

    public List<NetReq> Uninit()
    {
        List<NetReq> remove_list = ClearAllRequest();
        // Unlike ClearAllRequest, also clears the in-flight flag.
        m_has_request = false;
        return remove_list;
    }

    public List<NetReq> ClearAllRequest()
    {
        List<NetReq> remove_list = new List<NetReq>();
        for (int i = 0; i < m_request_list.size; ++i)
        {
            remove_list.Add(m_request_list[i]);
        }
        // The removed requests are returned so the caller can discard their sessions.
        m_request_list.Clear();
        return remove_list;
    }

    public List<NetReq> ClearAbandonRequestByCommand(string command)
    {
        List<NetReq> remove_list = new List<NetReq>();
        int index = 0;
        while (index < m_request_list.size)
        {
            // Matches on command alone, whether or not the request is abandonable; index advances
            // only when nothing was removed.
            if (m_request_list[index].m_command == command)
            {
                remove_list.Add(m_request_list[index]);
                m_request_list.RemoveAt(index);
            }
            else
            {
                index++;
            }
        }
        return remove_list;
    }

    public List<NetReq> ClearCanAbandonRequest()
    {
        List<NetReq> remove_list = new List<NetReq>();
        int index = 0;
        while (index < m_request_list.size)
        {
            if (m_request_list[index].m_can_abandon == true)
            {
                remove_list.Add(m_request_list[index]);
                m_request_list.RemoveAt(index);
            }
            else
            {
                index++;
            }
        }
        return remove_list;
    }

    public BetterList<NetReq> GetAllRequest()
    {
        return m_request_list;
    }

    public void SetCanRequest()
    {
        m_has_request = false;
    }

    public int RequestNum()
    {
        return m_request_list.size;
    }



}
