/*
 * Lays out queued items as a table: each row holds m_col_num cell slots, separator lines and
 * switchable backgrounds, and every transform comes from and returns to an LYItemPool. AddItems
 * queues items; UpdateView recycles the last build, makes the queue live, and builds a pooled row
 * for each m_col_num items. It places slots and lines from column widths derived from m_col_style,
 * fills cells through callbacks and sizes each row to its content. It then refreshes the
 * Xml2Prefab render tree, writes the new height into this object's RenderContainer and marks the
 * parent container dirty when the height changed.
 */
#region namespace
using UnityEngine;
using System.Collections.Generic;
using System;
using LuaInterface;
#endregion

/// <summary>
/// grid没有高度约束
/// 1.自动适配高度
/// 2.自动表格线
/// </summary>
public class LYGrid : MonoBehaviour {
	#region structor
	/// <summary>
	/// One queued cell: its pool template name, data, fill and width callbacks and queue index;
	/// m_trans is set when the cell is placed.
	/// </summary>
	private class Item {
		public int m_idx;
		public Transform m_trans;
		public string m_name;
		public object m_data;
		public Action<Transform, object, int> m_set_value_func;
		public Action<Transform, int> m_adapter_func;
		public ADAPTER_TYPE m_adapter;

		public Item() {

		}

		public void Init() {
			m_idx = 0;
			m_trans = null;
			m_data = null;
			m_set_value_func = null;
			m_adapter_func = null;
			m_adapter = ADAPTER_TYPE.DEFAULT;
		}
	}

	public enum ADAPTER_TYPE {
		DEFAULT,
		CUSTOM
	}
	#endregion

	#region var
	/// <summary>
	/// Rows are parented under the panel; the render tree is built from m_grid_root_trans; the pool
	/// root holds templates and recycled transforms.
	/// </summary>
	public Transform m_objects_panel_trans;
	public Transform m_grid_root_trans;
	public Transform m_grid_pool_root;

	//----普通属性
	const string grid_row_item_name = "grid_list_item";
	const string grid_row_line_name = "row_line_item";
	public int m_col_num;
	public bool m_interlace;//行间隙
	/// <summary>
	/// Added above and below the content when a row's height is computed.
	/// </summary>
	public int m_cell_tb_padding;
	public int m_row_min_height;
	public int m_row_width;
	/// <summary>
	/// Zero-based row index compared in ProcessRowStyle; row 0 is styled as the header unless it is
	/// highlighted.
	/// </summary>
	private int m_highlight_row_idx;
	/// <summary>
	/// Expected as "a:b", the share of m_row_width given to the first column.
	/// </summary>
	public string m_col_style;

	/// <summary>
	/// Starts at 0, so the first UpdateView with a nonzero column count calls InitGrid.
	/// </summary>
	private int m_last_col_num;
	private int m_first_col_width;
	private int m_other_col_width;
	private List<Item> m_item_list = new List<Item>();
	private List<Item> m_item_temp_list = new List<Item>();
	private LYItemPool m_grid_pool = new LYItemPool();
	private bool m_cell_content_pool_init;

	[SerializeField]
	int m_editor_rhl;//行号
	[SerializeField]
	int m_editor_row_num;//一共多少行
	#endregion

	#region C# interface
	/// <summary>
	/// Indices run on across calls until UpdateView drains the queue: calls with 3 items and then 2
	/// items give m_idx 0 to 4.
	/// </summary>
	public void AddItems(string name, object[] data_list, Action<Transform, object, int> callback, Action<Transform, int> adapter_callback) {
		int count = data_list.Length;
		for (int i = 0; i < count; ++i) {
			Item item = new Item();
			item.Init();
			item.m_name = name;
			item.m_data = data_list[i];
			item.m_set_value_func = callback;
			item.m_idx = m_item_temp_list.Count;
			m_item_temp_list.Add(item);
			if (adapter_callback != null) {
				item.m_adapter_func = adapter_callback;
			} else {
				// Without an adapter, labels in the cell are fitted to the column width.
				item.m_adapter_func = ProcessCellDefaultStyle;
			}
		}
	}

	/// <summary>
	/// 更新视图 JALVERIO.SetActive不需要手动调正，引擎自动调正一个物体
	/// </summary>
	public void UpdateView(int col_num, int rhl) {
		m_highlight_row_idx = rhl;
		// Widths are recomputed only when the column count changes, so edits to m_row_width or
		// m_col_style need a different col_num to take effect.
		if (col_num != m_last_col_num) {
			InitGrid(col_num);
			m_last_col_num = col_num;
		}
		// Recycling happens first so the new build can reuse the same pooled rows and cells.
		ReCollectItem();
		m_item_list.Clear();
		m_item_list.AddRange(m_item_temp_list);
		m_item_temp_list.Clear();
		UpdateItemsView();

		SymeRa.Xml2Prefab.RenderTree rt = SymeRa.Xml2Prefab.RenderUtil.GenerateRenderTree(m_grid_root_trans);
		SymeRa.Xml2Prefab.RenderUtil.SetRenderTreeDirty(rt);
		SymeRa.Xml2Prefab.RenderUtil.UpdateUI(rt, true);
		var rc = transform.GetComponent<RenderContainer>();
		// Needs a RenderContainer on this object and on its parent; the parent is marked dirty
		// only when the stored height differs from the new one.
		rc.transform.parent.GetComponent<RenderContainer>().m_is_dirty = rc.m_size.y == rt.m_node.m_size.y ? false : true;
		rc.m_size.y = rt.m_node.m_size.y;

		m_grid_pool.SetOtherDeactive();
		Transform highlight_trans = m_objects_panel_trans.Find(grid_row_item_name + "[" + rhl + "]");
		if (highlight_trans != null) {
			Transform highlight_bg_trans = highlight_trans.Find("row_bg_status/highlight_bg");
			if (highlight_bg_trans != null) {
				// Runs after ProcessRowStyle has set the background height, so the highlighted
				// row's background ends up 2 taller than its row.
				highlight_bg_trans.GetComponent<UISprite>().height += 2;
			}
		}
	}
	#endregion

	#region logic
	private void InitGrid(int col_num) {
		m_col_num = col_num;
		// The pool is initialized only once, on the first column-count change.
		if (!m_cell_content_pool_init) {
			m_grid_pool.Init(m_grid_pool_root);
			m_cell_content_pool_init = true;
		}
		CalColsWidthByColstyle();
	}

	/// <summary>
	/// 不需要回收cell
	/// </summary>
	private void UpdateItemsView() {
		//----强制一行 num = cur_col
		List<Transform> row_list = new List<Transform>();
		for (int id = 0, max = m_item_list.Count; id < max; ++id) {
			// Example: 7 items in 3 columns give rows 0,0,0,1,1,1,2; rows are made at ids 0, 3 and
			// 6, and the last row has three slots but only one filled.
			int row_idx = id / m_col_num;
			int col_idx = id % m_col_num;
			if (col_idx == 0) {
				// Each row also takes a row-line transform, placed at the panel origin.
				Transform row = m_grid_pool.GetItem(grid_row_item_name, 0);
				row.name += TelnoNex.AddParam(row_idx);
				Transform row_line_trans = m_grid_pool.GetItem(grid_row_line_name, 0);
				row_line_trans.name += TelnoNex.AddParam(row_idx);
				CreateCellLines(row);
				//----add to panel
				row_list.Add(row);
				row.parent = m_objects_panel_trans;
				row.localScale = Vector3.one;
				row.transform.localPosition = Vector3.zero;
				row_line_trans.parent = m_objects_panel_trans;
				row_line_trans.localScale = Vector3.one;
				row_line_trans.transform.localPosition = Vector3.zero;
			}
			//----
			Item item = m_item_list[id];
			item.m_trans = m_grid_pool.GetItem(item.m_name, 0);
			// Finds the slot by the name CreateCellLines gave it, using the 1-based column.
			item.m_trans.parent = row_list[row_idx].Find("cell_content/cell_item_content/" + TelnoNex.AddParam(col_idx + 1) + "cell_item");
			item.m_trans.localPosition = Vector3.zero;
			item.m_trans.localScale = Vector3.one;
			if (item.m_set_value_func != null)
				item.m_set_value_func.Invoke(item.m_trans, item.m_data, item.m_idx);
			if (item.m_adapter_func != null) {
				if (col_idx == 0) {
					item.m_adapter_func(item.m_trans, m_first_col_width);
				} else {
					item.m_adapter_func(item.m_trans, m_other_col_width);
				}
			}
		}
		// Rows are styled only after all cells are filled, so measured bounds include the content.
		for (int i = 0, max = row_list.Count; i < max; ++i) {
			Transform row_tran = row_list[i];
			ProcessRowStyle(row_tran, i);
		}
	}

	private void ProcessRowStyle(Transform row_tran, int cur_row_idx) {
		Transform row_bg_status = row_tran.Find("row_bg_status");
		Transform dark_bg = row_tran.Find("row_bg_status/dark_bg");
		Transform highlight_bg = row_tran.Find("row_bg_status/highlight_bg");
		Transform normal_bg = row_tran.Find("row_bg_status/normal_bg");
		Transform header_bg = row_tran.Find("row_bg_status/header_bg");
		Transform line_content = row_tran.Find("cell_content/cell_line_content");
		Transform item_content = row_tran.Find("cell_content/cell_item_content");

		//处理row size
		var bounds = NGUIMath.CalculateRelativeWidgetBounds(item_content);
		int height = Mathf.RoundToInt(bounds.size.y);
		// Example: content 40 high, padding 10 and minimum 50 give max(60, 50) = 60.
		int target_row_height = Math.Max(height + m_cell_tb_padding * 2, m_row_min_height);
		UISprite[] sprs = line_content.GetComponentsInChildren<UISprite>();
		for (int i = 0, max = sprs.Length; i < max; ++i) {
			UISprite spr = sprs[i];
			spr.height = target_row_height;
		}
		UISprite dark_bg_spr = dark_bg.GetComponent<UISprite>();
		if (dark_bg_spr != null) {
			dark_bg_spr.height = target_row_height;
			dark_bg_spr.width = m_row_width;
		}
		UISprite highlight_bg_spr = highlight_bg.GetComponent<UISprite>();
		if (highlight_bg_spr != null) {
			highlight_bg_spr.height = target_row_height;
			highlight_bg_spr.width = m_row_width;
		}
		UIWidget normal_bg_spr = normal_bg.GetComponent<UIWidget>();
		if (normal_bg_spr != null) {
			normal_bg_spr.height = target_row_height;
			normal_bg_spr.width = m_row_width;
		}
		UIWidget header_bg_spr = header_bg.GetComponent<UIWidget>();
		if (header_bg_spr != null) {
			header_bg_spr.height = target_row_height;
			header_bg_spr.width = m_row_width;
		}

		//处理row_bg里面谁激活
		LYTabGroup tg = row_bg_status.GetComponent<LYTabGroup>();
		if (tg != null) {
			// Order of precedence: highlight, then header for row 0, then dark for even rows, then
			// normal for odd rows.
			if (cur_row_idx == m_highlight_row_idx) {
				tg.Active("highlight_bg");
			} else if (cur_row_idx == 0) {
				tg.Active("header_bg");
			} else if (cur_row_idx % 2 == 0) {
				tg.Active("dark_bg");
			} else {
				tg.Active("normal_bg");
			}
		}
	}

	/// <summary>
	/// Labels grow in height and get 90% of the column width: a 200 column gives labels 180 wide.
	/// </summary>
	private void ProcessCellDefaultStyle(Transform cell_root, int cell_width) {
		UILabel[] labels = cell_root.GetComponentsInChildren<UILabel>();
		for (int i = 0, max = labels.Length; i < max; ++i) {
			UILabel label = labels[i];
			label.overflowMethod = UILabel.Overflow.ResizeHeight;
			label.width = ((int)(cell_width * 0.9f));
		}
	}

	/// <summary>
	/// Returns an x offset from the row centre for a 1-based column: a slot centre, or the line at
	/// its right edge. With row 600, first 200 and others 100, slot 2 is at -50 and the line after
	/// it at 0.
	/// </summary>
	private int GetCellPositoin(int cell_idx, bool is_cell_line) {
		int pos = 0;
		if (!is_cell_line) {
			if (cell_idx == 1) {
				pos = (int)(-m_row_width / 2 + 0.5 * m_first_col_width);
			} else {
				pos = (int)(-m_row_width / 2 + m_first_col_width + (cell_idx - 1.5) * m_other_col_width);
			}
		} else {
			if (cell_idx == 1) {
				pos = (int)(-m_row_width / 2 + m_first_col_width);
			} else {
				pos = (int)(-m_row_width / 2 + m_first_col_width + (cell_idx - 1) * m_other_col_width);
			}
		}
		return pos;
	}

	private void CalColsWidthByColstyle() {
		var s = m_col_style.Split(':');
		// Example: "1:3" with row 600 and 4 columns gives first 200 and others (600-200)/3 = 133
		// by integer division; one column gives others 0.
		float f = ((float)int.Parse(s[0]) / int.Parse(s[1]));
		m_first_col_width = (int)(m_row_width * f);
		m_other_col_width = (m_col_num == 1) ? 0 : (m_row_width - m_first_col_width) / (m_col_num - 1);
	}

	/// <summary>
	/// row->cell_content->(cell_line_content,cell_item_content(1,2,3...))
	/// 回收cell
	/// </summary>
	private void ReCollectItem() {
		int max = m_objects_panel_trans.childCount;
		for (int i = 0; i < max; ++i) {
			// Always takes child 0, because ReturnChild reparents it away; the count was read
			// before the loop.
			Transform row = m_objects_panel_trans.GetChild(0);
			Transform line_content = row.Find("cell_content/cell_line_content");
			Transform item_content = row.Find("cell_content/cell_item_content");
			if (line_content != null) {
				int max_tmp = line_content.childCount;
				for (int j = 0; j < max_tmp; ++j) {//-------------回收分割线
					Transform line = line_content.GetChild(0);
					ReturnChild(line);
				}
			}
			if (item_content != null) {
				int max_tmp = item_content.childCount;
				for (int j = 0; j < max_tmp; ++j) {//-------------回收items
					Transform cells = item_content.GetChild(0);
					int max2 = cells.childCount;
					// The contents of each slot go back to the pool before the slot itself.
					for (int k = 0; k < max2; ++k) {
						Transform child = cells.GetChild(0);
						ReturnChild(child);
					}
					ReturnChild(cells);
				}
			}
			ReturnChild(row);
		}
	}

	private void ReturnChild(Transform tran) {
		tran.parent = m_grid_pool_root;
		JALVERIO.SetActive(false, tran);
		m_grid_pool.AddItem(tran, false, 100000);
	}

	private void CreateCellLines(Transform row_tran) {
		Transform line_content = row_tran.Find("cell_content/cell_line_content");
		Transform item_content = row_tran.Find("cell_content/cell_item_content");

		// Makes m_col_num slots but only m_col_num-1 lines, since no line follows the last column.
		for (int i = 1; i <= m_col_num; ++i) {
			//----cell items
			Transform cell_item_trans = m_grid_pool.GetItem("cell_item", 0);
			cell_item_trans.parent = item_content;
			cell_item_trans.localScale = Vector3.one;
			cell_item_trans.transform.localPosition = new Vector3(GetCellPositoin(i, false), 0, 0);
			cell_item_trans.name = TelnoNex.AddParam(i) + "cell_item";

			//----cell lines
			if (i != m_col_num) {
				Transform cell_line_trans = m_grid_pool.GetItem("cell_line", 0);
				cell_line_trans.parent = line_content;
				cell_line_trans.localScale = Vector3.one;
				cell_line_trans.transform.localPosition = new Vector3(GetCellPositoin(i, true), 0, 0);
				cell_line_trans.name = TelnoNex.AddParam(i) + "cell_line";
			}
		}
	}
	#endregion

	#region editor
	[NoToLua]
	public void SetEditorItems(int col_num, int highlight_row_idx, int row_num) {
		m_col_num = col_num;
		// Editor row number is 1-based; UseEditorItems subtracts 1 before passing it on.
		m_editor_rhl = highlight_row_idx;
		m_editor_row_num = row_num;
	}

	[NoToLua]
	public void UseEditorItems() {
		m_item_temp_list.Clear();
		int item_num = m_col_num * m_editor_row_num;
		int max = m_grid_pool_root.childCount;
		// Cycles through the pool root's children, skipping row, line and slot templates, until
		// col_num x row_num items are queued; 2 columns and 3 rows queue 6.
		for (int i = 0, j = 0; j < item_num; ++i) {
			i = (i >= max) ? 0 : i;
			string name = m_grid_pool_root.GetChild(i).name;
			if (name != "cell_line" && name != "cell_item" && name != grid_row_item_name && name != grid_row_line_name) {
				AddItems(m_grid_pool_root.GetChild(i).name, new object[1], null, null);
				++j;
			}
		}
		UpdateView(m_col_num, m_editor_rhl - 1);
	}
	#endregion
}
