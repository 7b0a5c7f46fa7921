/*
 * Makes a set of tab buttons act as a single-choice group. On first enable, each listed
 * transform's LYTabGroup is registered by name and the first entry is selected. Selecting a name
 * marks that button selected and all others unselected, then switches any linked tab groups to the
 * matching status.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LuaInterface;

public class LYButtonGroup : MonoBehaviour
{
	[NoToLua]
	public List<Transform>	m_trans_list = new List<Transform>();

	Dictionary<string, LYTabGroup> m_btn_dict = new Dictionary<string, LYTabGroup>();
	[NoToLua]
	public List<LYTabGroup> m_tab_group_list = new List<LYTabGroup>();

	private void OnEnable()
	{
		Init();
	}

	/// <summary>
	/// Runs only while the dictionary is empty. The first list entry must exist and names must be
	/// unique, because Dictionary.Add throws on duplicates. The nested Click calls Init again, but
	/// the dictionary is filled by then, so there is no recursion.
	/// </summary>
	private void Init ()
	{
		if (m_btn_dict.Count == 0)
		{
			int num = m_trans_list.Count;
			for (int i = 0; i < num; i ++)
			{
				LYTabGroup tab_group = m_trans_list[i].GetComponent<LYTabGroup>();
				tab_group.clickAction += Click;
				m_btn_dict.Add(m_trans_list[i].name, tab_group);
			}
			Click(m_trans_list[0]);
		}
	}

	void Click(Transform trans)
	{
		Click(trans.name);
	}

	public void Click(string name)
	{
		//需要一定时间才可初始化
		Init();
		if ( m_btn_dict.ContainsKey(name) )
		{
			int num = m_trans_list.Count;
			for ( int i = 0 ; i < num ; ++i )
			{
				string node_name = m_trans_list[i].name;
				bool seled = name.Equals(node_name);
				if ( seled )
				{
					m_btn_dict[ node_name ].Active("selected_tab_status");
				}
				else
				{
					m_btn_dict[ node_name ].Active("unselect_tab_status");
				}
			}

			if(m_tab_group_list.Count > 0)
			{
				for(int i = 0; i < m_tab_group_list.Count; i ++)
				{
					// Example: "shop_group_btn" becomes "shop_tab_status" for every linked group.
					m_tab_group_list[i].Active(name.Replace("_group_btn", "_tab_status"));
				}
			}
		}
		else
		{
			Debug.LogError("[Error! not exist button group]" + transform.name + ">" + name);
		}
	}
}
