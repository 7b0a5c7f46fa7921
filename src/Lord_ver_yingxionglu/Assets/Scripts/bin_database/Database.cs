/*
 * Caches one TableItem per table name and refreshes it on each GetTable call. Normally it drains
 * BinDatabase's queue for the table. When DebugJson.LoadLocalJson returns true, it loads the
 * table's .bytes file from the editor test path instead.
 */
using System.Collections.Generic;

public class TableItem
{
	public long m_data_seq = 0;
	public byte[] m_data = null;

	public TableItem()
	{

	}
}

public class Database
{
	static Dictionary<string, TableItem> m_table_data_map = new Dictionary<string, TableItem>();

	public Database()
	{

	}

	public static void Init()
	{
		m_table_data_map.Clear();
	}

	public static void UnInit()
	{
		m_table_data_map.Clear();
	}

	//获取表数据
	public static TableItem GetTable(string table_name)
	{
		TableItem table = null;
		if(!m_table_data_map.ContainsKey(table_name))
		{
			table = new TableItem();
			table.m_data_seq = 0;
			table.m_data = null;

			m_table_data_map[table_name] = table;
		}
		else
		{
			table = m_table_data_map[table_name];
		}
		
		if(!DebugJson.LoadLocalJson(table_name))
		{
			// Example: holding seq 0 with 3 and 7 queued, the loop takes 3 and pops it, then takes
			// 7 and pops it, after which GetSeqNo returns 0 and the loop ends holding 7.
			while(table.m_data_seq < BinDatabase.GetSeqNo(table_name))
			{
				BinTableItem bin_tbl = BinDatabase.GetTable(table_name);
				table.m_data_seq = bin_tbl.m_data_seq;
				table.m_data = bin_tbl.m_data;

				BinDatabase.PopTable(table_name);
			}
		}
		else
		{
			string bytepath = TelnoNex.GetEditorDataTestPath() + table_name + ".bytes";	
			if(LYFileUtil.ExistFile(bytepath))
			{
				table.m_data = CFileUtil.LoadFileBytes(bytepath);
			}
			else
			{
				UnityEngine.Debug.LogError("[DebugJson]path error:" + bytepath);
				table.m_data = null;
			}
		}

		return table;
	}
}
