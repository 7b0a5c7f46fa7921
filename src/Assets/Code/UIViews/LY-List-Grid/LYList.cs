/*
 * Shows queued items in order, each a pooled transform taken from LYItemPool by name. AddItems
 * queues; UpdateView returns the previous transforms to the pool and takes one per queued item. It
 * makes each item the last sibling, fills it through its callback and deactivates the rest. It
 * then refreshes the Xml2Prefab render tree and stores the result in this object's
 * RenderContainer. With m_auto_width set, it also sizes to the panel's widget bounds and centres
 * the panel. The editor methods build the queue from a string of 1-based child indices and counts.
 */
#region namespace
using UnityEngine;
using System.Collections.Generic;
using System;
using LuaInterface;
#endregion

/// <summary>
/// 列表没height显示限制(没有显示区域,只有渲染区域),一旦有限制就会出现显示不完整,scrollview有可能会调整
/// </summary>
public class LYList : MonoBehaviour {

	#region structor
	#region type
	private class Item {
		public int m_idx;
		public Transform m_trans;
		public string m_name;
		public object m_data;
		public Action<Transform, object, int> m_set_value_func;

		public Item() {

		}

		public void Init() {
			m_idx = 0;
			m_trans = null;
			m_data = null;
			m_set_value_func = null;
		}
	}
	#endregion
	#endregion
	#region func
	//通过数据获得行数传入List
	[NoToLua]
	public Transform m_objects_panel_trans;
	/// <summary>
	/// Created on the first UpdateView with the panel as root, so the panel holds templates and
	/// shown items alike.
	/// </summary>
	LYItemPool m_item_pool;
	public bool m_auto_width;

	[SerializeField]
	string m_editor_item_str_list;//index-num,index-num,...

	private List<Item> m_item_list = new List<Item>();
	private List<Item> m_item_temp_list = new List<Item>();

	public void AddItems(string name, object[] data_list, Action<Transform, object, int> callback) {
		int count = data_list.Length;
		for (int i = 0; i < count; ++i) {
			Item item = new Item();
			item.Init();
			item.m_name = name;
			item.m_data = data_list[i];
			item.m_set_value_func = callback;
			item.m_idx = m_item_temp_list.Count;
			m_item_temp_list.Add(item);
		}
	}

	/// <summary>
	/// 更新视图
	/// JALVERIO.SetActive不需要手动调正，引擎自动调正一个物体
	/// </summary>
	public void UpdateView() {
		if (m_item_pool == null) {
			m_item_pool = new LYItemPool();
			m_item_pool.Init(m_objects_panel_trans);
		}
		for (int i = 0; i < m_item_list.Count; ++i) {
			m_item_pool.AddItem(m_item_list[i].m_trans, false, i);
		}
		m_item_list.Clear();
		m_item_list.AddRange(m_item_temp_list);
		m_item_temp_list.Clear();
		for (int i = 0, max_i = m_item_list.Count; i < max_i; ++i) {
			Item item = m_item_list[i];
			item.m_trans = m_item_pool.GetItem(item.m_name, i);
			// Keeps sibling order the same as list order.
			item.m_trans.SetAsLastSibling();
			if (item.m_set_value_func != null)
				item.m_set_value_func.Invoke(item.m_trans, item.m_data, item.m_idx);
		}
		m_item_pool.SetOtherDeactive();

		SymeRa.Xml2Prefab.RenderTree rt = SymeRa.Xml2Prefab.RenderUtil.GenerateRenderTree(m_objects_panel_trans);
		SymeRa.Xml2Prefab.RenderUtil.SetRenderTreeDirty(rt);
		SymeRa.Xml2Prefab.RenderUtil.UpdateUI(rt, true);
		// An empty list reports zero height while keeping the width.
		if (m_item_list.Count == 0) {
			rt.m_node.m_size = new Vector2(rt.m_node.m_size.x, 0);
		}

		//----自适应
		RenderContainer rc = transform.GetComponent<RenderContainer>();
		rc.m_is_dirty = rc.m_size != rt.m_node.m_size ? true : false;
		rc.m_size = rt.m_node.m_size;
		var bs = NGUIMath.CalculateRelativeWidgetBounds(m_objects_panel_trans);
		if (m_auto_width &&
			!System.Object.Equals(rc.m_size, bs.size)) {
			rc.m_size = bs.size;
			m_objects_panel_trans.transform.localPosition = new Vector3((rt.m_node.m_size.x - bs.size.x) / 2, 0, 0);
		}
	}
	#endregion

	#region editor
	[NoToLua]
	public void SetEditorItems(string items) {
		if (string.IsNullOrEmpty(items)) {
			// With no string given, each panel child is used once: three children give
			// "1:1,2:1,3:1".
			var arr = new List<string>();
			for (int i = 0; i < m_objects_panel_trans.childCount; ++i) {
				arr.Add("" + (i + 1) + ":" + 1);
			}
			items = string.Join(",", arr.ToArray());
		}
		m_editor_item_str_list = items;
	}

	[NoToLua]
	public void UseEditorItems(Action<Transform, object, int> call_back) {
		m_item_temp_list.Clear();
		var splits = m_editor_item_str_list.Split(',');
		foreach (var split in splits) {
			var st = split.Split(':');
			int child_index = int.Parse(st[0]) - 1;
			int child_num = int.Parse(st[1]);
			// Queues child_num items with null data, using the name of the panel child as the pool
			// template.
			AddItems(m_objects_panel_trans.GetChild(child_index).name, new object[child_num], call_back);
		}
	}
	#endregion
}
