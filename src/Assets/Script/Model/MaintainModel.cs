/*
 * Works out the maintenance or update state shown to the player from the cached "op_new_maintain"
 * JSON table. GetMaintain reads the "global" block and merges it with the current server's own
 * entry, which GetMaintainBySid finds in "svrList". IsCurSvrInMaintain uses only the per-server
 * entry together with the game clock. GetMaintainLabelById reads localized text from a bundled
 * config resource instead.
 */
using System;
using JsonUtils;
using UnityEngine;

public class MaintainModel {

	/// <summary>
	/// Checks in this order and takes the first that matches: global 3, global 2, server 2, global
	/// 1, server 1, global 4; anything else gives 0. In the server branches the server's begin and
	/// end times replace the global ones.
	/// </summary>
	public static MaintainInfo GetMaintain()
	{
		TableItem _item = Database.GetTable("op_new_maintain");
		// A missing table or missing data gives a default MaintainInfo.
		if (_item == null || _item.m_data == null)
			return new MaintainInfo();
		
		
		JSONObject _data = new JSONObject(_item.m_data);
		int _sid = BinDatabase.ServerId;

		// The per-server result is fetched up front because both the no-global path and the
		// fallback branches below depend on it.
		MaintainInfo _tmp_info = MaintainModel.GetMaintainBySid(_sid);
		
		// With no usable "global" block, only the per-server status 1 or 2 and its times are
		// copied, and no message text is set.
		if(!_data.HasField("global") || !JSONObject.IsValid(_data["global"]) || _data["global"].type == JSONObject.Type.NULL)
		{
			// The shared m_info is replaced here, so this path never carries over fields from an
			// earlier call.
			m_info = new MaintainInfo();
			if(_tmp_info.m_status == 2)
			{
				m_info.m_status = 2;
				m_info.m_begin_time = _tmp_info.m_begin_time;
				m_info.m_end_time = _tmp_info.m_end_time;
				
			}
			else if(_tmp_info.m_status == 1)
			{
				m_info.m_status = 1;
				m_info.m_begin_time = _tmp_info.m_begin_time;
				m_info.m_end_time = _tmp_info.m_end_time;
			}
			
			return m_info;
		}

        // The begin and end times are read before the status checks, so the placeholder
        // replacement in the branches formats the global times.
        int status = (int)_data ["global"] ["status"].n;
        m_info.m_begin_time     = _data ["global"] ["begin"].l;
        m_info.m_end_time       = _data ["global"] ["end"].l;
        if (status == 3) {
            m_info.m_status = 3;
            m_info.m_maintain_info = _data ["base"] ["update_info"].str;
        }
        else if (status == 2) {
            m_info.m_status = 2;
            m_info.m_maintain_info = _data ["base"] ["maintain_info"].str;
            // Only one placeholder is filled: if the text contains the begin marker, any end
            // marker in it stays as written.
            if( m_info.m_maintain_info.Contains("$MAINTAIN_BEGIN$") )
            {
                m_info.m_maintain_info = m_info.m_maintain_info.Replace("$MAINTAIN_BEGIN$" , Util.GetFormatTime(m_info.m_begin_time));
            }
            else if(m_info.m_maintain_info.Contains("$MAINTAIN_END$"))
            {
                m_info.m_maintain_info = m_info.m_maintain_info.Replace("$MAINTAIN_END$" , Util.GetFormatTime(m_info.m_end_time));
            }
            
        }
        else if (_tmp_info.m_status == 2) {
            m_info.m_status = 2;
            m_info.m_begin_time = _tmp_info.m_begin_time;
            m_info.m_end_time = _tmp_info.m_end_time;
            
            m_info.m_maintain_info = _data ["base"] ["maintain_info"].str;
            if( m_info.m_maintain_info.Contains("$MAINTAIN_BEGIN$") )
            {
                m_info.m_maintain_info = m_info.m_maintain_info.Replace("$MAINTAIN_BEGIN$" , Util.GetFormatTime(m_info.m_begin_time));
            }
            else if(m_info.m_maintain_info.Contains("$MAINTAIN_END$"))
            {
                m_info.m_maintain_info = m_info.m_maintain_info.Replace("$MAINTAIN_END$" , Util.GetFormatTime(m_info.m_end_time));
            }
            
        }
        else if (status == 1) {
            m_info.m_status = 1;
            m_info.m_maintain_info = _data ["base"] ["to_maintain"].str;
            if( m_info.m_maintain_info.Contains("$MAINTAIN_BEGIN$") )
            {
                m_info.m_maintain_info = m_info.m_maintain_info.Replace("$MAINTAIN_BEGIN$" , Util.GetFormatTime(m_info.m_begin_time));
            }
            else if(m_info.m_maintain_info.Contains("$MAINTAIN_END$"))
            {
                m_info.m_maintain_info = m_info.m_maintain_info.Replace("$MAINTAIN_END$" , Util.GetFormatTime(m_info.m_end_time));
            }
        }
        else if (_tmp_info.m_status == 1) {
            m_info.m_status = 1;
            m_info.m_begin_time = _tmp_info.m_begin_time;
            m_info.m_end_time = _tmp_info.m_end_time;
            
            m_info.m_maintain_info = _data ["base"] ["to_maintain"].str;
            if( m_info.m_maintain_info.Contains("$MAINTAIN_BEGIN$") )
            {
                m_info.m_maintain_info = m_info.m_maintain_info.Replace("$MAINTAIN_BEGIN$" , Util.GetFormatTime(m_info.m_begin_time));
            }
            else if(m_info.m_maintain_info.Contains("$MAINTAIN_END$"))
            {
                m_info.m_maintain_info = m_info.m_maintain_info.Replace("$MAINTAIN_END$" , Util.GetFormatTime(m_info.m_end_time));
            }
        }
        else if (status == 4) {
            m_info.m_status = 4;
            m_info.m_maintain_info = _data ["base"] ["update_info"].str;
        }
        else {
            m_info.m_status = 0;
        }
		// The app URL is set on every path that has a global block, even when the status ends up
		// 0.
		m_info.m_app_url = _data["global"]["url"].str;
		
		return m_info;
	}
	
	/// <summary>
	/// Returns a status of 0, 1 or 2 plus the "sb" and "se" times for the server whose "sid" string
	/// equals sid. Any other status value maps to 0.
	/// </summary>
	public static MaintainInfo GetMaintainBySid(int sid)
	{
		MaintainInfo _info = new MaintainInfo();
		
		TableItem _item = Database.GetTable("op_new_maintain");
		
		if (_item == null || _item.m_data == null)
			return new MaintainInfo();
		
		JSONObject _data = new JSONObject(_item.m_data);
		
		
		// If "svrList" is missing or invalid, or the table is absent, the result is a default
		// MaintainInfo.
		if(!JSONObject.IsValid(_data["svrList"]))
			return _info;
		
		JSONObject _child_obj = null;
		// The loop does not stop at the first match, so if a sid appears twice the last entry
		// wins.
		for (int list_idx = 0; list_idx < _data["svrList"].list_count; ++list_idx) {
			if (_data["svrList"][list_idx]["sid"].str == sid.ToString())
				_child_obj = _data["svrList"][list_idx];
		}
		
		if(_child_obj == null)
			return _info;
		
		int status =_child_obj["status"].n1 ;
		_info.m_begin_time = _child_obj["sb"].l;
		_info.m_end_time = _child_obj["se"].l;
		if (status == 2) {
			_info.m_status = 2;
		} else if (status == 1) {
			_info.m_status = 1;
		} else {
			_info.m_status = 0;
		}
		
		return _info;
		
	}
	
	public static bool IsCurSvrInMaintain(int sid)
	{
		MaintainInfo _info =MaintainModel.GetMaintainBySid(sid);
		// The check uses a half-open window. For example, with begin 100 and end 200, a game time
		// of 150 counts as maintenance and a time of 200 does not. Status 2 counts as maintenance
		// whatever the times are.
		if(_info.m_status == 2 || (_info.m_begin_time <= TimerManager.GameTime() && _info.m_end_time > TimerManager.GameTime())) {
			return true;
		}
		return false;
	}


	/// <summary>
	/// Compares the client version with the global bounds. For example, with min_ver 1.2 and
	/// max_ver 1.5, a client at 1.1 gives 3, at 1.3 gives 4, and at 1.5 gives 0. These are the same
	/// codes GetMaintain uses for update states.
	/// </summary>
	private static int UpdateStatus(JSONObject data)
	{
		float topVer = (float)data["global"]["max_ver"].n;
		float bottomVer = (float)data["global"]["min_ver"].n;
		float curVer = Const.CLIENT_VERSION;
		if(curVer < bottomVer)
		{
			return 3;
		}
		else if(curVer<topVer)
		{
			return 4;
		}
		return 0;
	}

    public static string GetMaintainLabelById(string id) {
        UnityEngine.TextAsset json_txt = (UnityEngine.TextAsset)UnityEngine.Resources.Load("Config/doc_maintain");
        JSONObject json = new JSONObject(json_txt.text);
        if (json == null || !JSONObject.IsValid(json) || !json.HasField("data"))
            return "no data";
        int language_id = ConfigUtil.GetIntField(ConfigType.LanguageId);
        JSONObject data = json["data"];
        // The text is looked up by language index first and then by id. If there is no entry, "no
        // data" is returned.
        if (data[language_id][id] != null) {
            return data[language_id][id]["info"].str;
        }
        return "no data";
    }

	/// <summary>
	/// GetMaintain fills in and returns this static instance when a global block exists.
	/// </summary>
	private static MaintainInfo m_info = new MaintainInfo();
	
	public static int m_cur_sid = -1;

	private static long m_last_update_seq = 0;
}
