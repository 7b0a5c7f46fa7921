/*
 * Keeps track of the game server endpoint for user links. Init resets the saved state and waits
 * for the system "load_over" message. At that point LoadOver reads the endpoint from the cached
 * "op_user_link" table and starts listening for link-update messages.
 */
using System;
using System.Collections;
using UnityEngine;
using JsonUtils;

public class UserLinkerModel {
	public struct MetaUrlInfo {
		public string m_name;
		public string m_url;
		public string m_bak_url;
		public string m_md5;
		public int m_size;
	}

	private static string s_old_host = string.Empty;
	private static int s_old_port = 0;
	private static int s_cur_bak_idx = 0;
	
    public static void Init()
    {
        s_old_host = string.Empty;
        s_old_port = 0;
        s_cur_bak_idx = 0;
		MsgManager.AddListener (MsgHelper.Action ("system", "load_over"), LoadOver);
    }

	public static void LoadOver(Hashtable map)
	{
		// The endpoint is read only after loading is over, once the table is available.
		GetServerEndPoint (ref s_old_host, ref s_old_port);

		MsgManager.AddListener (MsgHelper.Action ("data", "action_svr_user_link_update"), NetworkChanged);
	}

	public static void NetworkChanged(Hashtable map)
	{
	}

    public static void GetServerEndPoint(ref string host, ref int port)
    {
        // Host and port come from the first entry of the table's JSON data.
        BinTableItem _item = BinDatabase.GetTable("op_user_link");
        JSONObject _data = new JSONObject(_item.m_data);
        JSONObject tmp_obj = _data[0];
        host = tmp_obj["ip"].str;
        port = tmp_obj["port"].n1;
    }

    public static void GetBakServerEndPoint(ref string host, ref int port)
    {
    }

	public static UserLinkerModel.MetaUrlInfo GetMetaUrlInfo()
	{
        MetaUrlInfo info = new MetaUrlInfo();
        return info;
	}
}
