/*
 * Keeps binary table data pushed in by AddTable as a queue of items per table, each stamped from
 * one global counter that only rises. A version map keeps the sequence number of the oldest queued
 * item for each table. GetTable reads the head of a queue and PopTable removes it, except for
 * tables with static name prefixes, which are never popped. A separate queue of table names,
 * without duplicates, tells consumers which tables got data. Static callbacks pass version changes
 * and a synced game time onward. Init clears all state, so it must run before use.
 */
using System.Collections.Generic;

public class BinTableItem
{
	/// <summary>
	/// Set by AddTable from the shared counter; Database.GetTable copies it to know which item it
	/// last consumed.
	/// </summary>
	public long m_data_seq = 0;
	public int m_update_type = 0;		//0表示整个表更新，1表示表的某一行更新
	[LuaInterface.LuaByteBuffer]
	public byte[] m_data = null;

	public BinTableItem()
	{

	}
}

public class BinDatabase
{
	#region delegate
	public delegate void SetGameTimeDelegate(long fake_gt, long sync_time);
	public static SetGameTimeDelegate m_set_game_time_cbk = null;
	/// <summary>
	/// Gets the table name and version; SetTableSeqCbk replays existing entries to it, and AddTable
	/// calls it for each new item.
	/// </summary>
	public static Callback<string, long> m_set_table_seq_cbk = null;
	#endregion

	#region var
	/// <summary>
	/// AddTable sets a table's entry only when it is absent (later numbers are always higher, so
	/// they never replace it), and PopTable moves it to the next queued item.
	/// </summary>
	static Dictionary<string, long> m_table_seq_map = new Dictionary<string, long>(); //表名 - 配置文件版本号
	static Dictionary<string, List<BinTableItem>> m_table_data_map = new Dictionary<string, List<BinTableItem>>(); //表名 - 二进制数据
	/// <summary>
	/// Incremented before use, so the first item gets 1 and a version of 0 can mean "no data".
	/// </summary>
	static long m_seq_no = 0;
	/// <summary>
	/// Names of tables that received data, oldest first, each listed at most once.
	/// </summary>
	static List<string> m_need_update_table_list = new List<string>();

	//登录状态
	static int s_curr_sid = 0;
	static int s_curr_uid = 0;
	static bool s_login_over = false;
	#endregion

	#region method
	public BinDatabase()
	{

	}

	public static void Init()
	{
		m_seq_no = 0;

		m_table_seq_map.Clear();
		m_table_data_map.Clear();
		m_need_update_table_list.Clear();

		s_curr_uid = 0;
		// Server id resets to -1 while user id resets to 0.
		s_curr_sid = -1;
		s_login_over = false;
	}

	public static void UnInit()
	{
		m_set_game_time_cbk = null;
		m_set_table_seq_cbk = null;
	}

	public static void SetTableSeqCbk(Callback<string, long> cbk)
	{
		// A null callback is ignored and any earlier callback stays registered.
		if(cbk != null)
		{
			m_set_table_seq_cbk = cbk;
			// Replaying current versions lets a late subscriber catch up on tables that were added
			// before it registered.
			foreach(KeyValuePair<string, long> kv in m_table_seq_map)
			{
				m_set_table_seq_cbk(kv.Key, kv.Value);
			}
		}
	}

	//获取服务器表信息的版本号，无则返回0
	public static long GetSeqNo(string table_name)
	{
		if(m_table_seq_map.ContainsKey(table_name))
		{
			return m_table_seq_map[table_name];
		}
		return 0;
	}

	//获取表数据
	public static BinTableItem GetTable(string table_name)
	{
		// Returns the oldest queued item without removing it, or null if the table never got data
		// or its queue was drained.
		if(m_table_data_map.ContainsKey(table_name) && m_table_data_map[table_name].Count > 0)
		{
			return m_table_data_map[table_name][0];
		}
		else
		{
			Debuger.Log("[BinDatabase]:no data, " + table_name);
			return null;
		}
	}

	//弹出表数据
	public static BinTableItem PopTable(string table_name)
	{
		// Static tables are never removed, so GetTable keeps returning their first item. Example:
		// a queue holding seq 3 and 7; a pop returns 3 and the version becomes 7; the next pop
		// returns 7 and removes the version, so GetSeqNo then returns 0.
		if(!IsStaticTable(table_name) && m_table_data_map.ContainsKey(table_name) && m_table_data_map[table_name].Count > 0)
		{
			BinTableItem table = m_table_data_map[table_name][0];

			m_table_data_map[table_name].RemoveAt(0);
			if(m_table_data_map[table_name].Count > 0)
			{
				m_table_seq_map[table_name] = m_table_data_map[table_name][0].m_data_seq;
			}
			else
			{
				m_table_seq_map.Remove(table_name);
			}
			return table;
		}
		return null;
	}

	//添加表数据
	public static void AddTable(string table_name, int update_type, byte[] bindata)
	{
		// Incremented first, so each item across all tables gets a number greater than every
		// earlier one.
		m_seq_no++;

		BinTableItem table = new BinTableItem();
		table.m_data_seq = m_seq_no;
		table.m_update_type = update_type;
		table.m_data = bindata;

		if(m_table_data_map.ContainsKey(table_name))
		{
			List<BinTableItem> list = m_table_data_map[table_name];
			list.Add(table);
			m_table_data_map[table_name] = list;
		}
		else
		{
			List<BinTableItem> list = new List<BinTableItem>();
			list.Add(table);
			m_table_data_map.Add(table_name, list);
		}

		if(!m_table_seq_map.ContainsKey(table_name))
		{
			m_table_seq_map.Add(table_name, m_seq_no);
		}
		else if(m_table_seq_map[table_name] > m_seq_no)
		{
			m_table_seq_map[table_name] = m_seq_no;
		}

		//添加到datacenter中去
		if(m_set_table_seq_cbk != null)
		{
			m_set_table_seq_cbk(table_name, m_seq_no);
		}

		// A table is queued once however many items arrive, until PopUpdateTable takes its name.
		if(!m_need_update_table_list.Contains(table_name))
		{
			m_need_update_table_list.Add(table_name);
		}
	}

	//是否有表数据需要更新
	public static bool HasTableUpdate()
	{
		// Relies on GetTopUpdateTable returning string.Empty when no name is queued.
		if(GetTopUpdateTable() != string.Empty)
		{
			return true;
		}

		return false;
	}

	//弹出队列中的一个表名
	public static string PopUpdateTable()
	{
		// Takes names from the front, so they come out in the order AddTable first queued them.
		string name = string.Empty;
		if(m_need_update_table_list.Count > 0)
		{
			name = m_need_update_table_list[0];

			m_need_update_table_list.RemoveAt(0);
		}

		return name;
	}

	public static string GetTopUpdateTable()
	{
		string name = string.Empty;
		if(m_need_update_table_list.Count > 0)
		{
			name = m_need_update_table_list[0];
		}
		
		return name;
	}

	//设置虚拟游戏时间
	public static void SetGameTime(long gametime, long cost_time)
	{
		// The time is passed on only when cost_time is below 2. The sync stamp is whole seconds
		// since startup, truncated by the cast: 125.8 becomes 125.
		if(cost_time < 2 && m_set_game_time_cbk != null)
		{
			long now_sync_time = (long)(UnityEngine.Time.realtimeSinceStartup);
			m_set_game_time_cbk(gametime, now_sync_time);
		}
	}

	//静态表
	static bool IsStaticTable(string tbl_name)
	{
		// Names with these prefixes count as static, which makes PopTable refuse them.
		if(tbl_name.StartsWith("game_") || tbl_name.StartsWith("doc_") || tbl_name.StartsWith("equip_"))
		{
			return true;
		}

		if(tbl_name.StartsWith("sub_game_") || tbl_name.StartsWith("sub_doc_"))
		{
			return true;
		}

		return false;
	}
	#endregion

	#region prop
	public static int ServerId
	{
		get{ return s_curr_sid; }
		set{ s_curr_sid = value; }
	}

	public static int UserId
	{
		get
		{
			// Outside release builds, or in the macOS editor, the configured quick-login key is
			// returned instead of the stored id until LoginOver is set.
			if(!Const.IS_RELEASE || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor)
			{
				if(!s_login_over && ConfigUtil.GetBoolField(ConfigType.USE_QUICK_LOGIN))
				{
					return ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY);
				}
			}
			return s_curr_uid;
		}
		set{ s_curr_uid = value; }
	}

	public static bool LoginOver
	{
		get{ return s_login_over; }
		set{ s_login_over = value; }
	}
	#endregion
}
