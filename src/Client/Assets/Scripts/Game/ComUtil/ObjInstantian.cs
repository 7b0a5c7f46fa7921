/*
 * Keeps a pool of cloned UI items under one parent and lays them out in a grid, reusing hidden
 * items before cloning new ones. create_item_list and item_in_use_list are parallel lists: index i
 * in one matches index i in the other, and every method that adds or removes an item changes both.
 * One of the first two Init overloads sets the template, the item size and the items per row.
 * Instantiate, AddItem, ReturnItem and ReturnAllItem then hand items out and take them back. The
 * third Init and GopInstantiate run a separate pool keyed by Item index that stacks sections of
 * different item types vertically.
 */
using UnityEngine;


using System.Collections.Generic;



//克隆系列对象```````````````````````````````````````````````````````````````````````````

public class ObjInstantian

{

	List<Transform> create_item_list = new List<Transform>();



	public Transform cur_parent = null;

	GameObject instantiate_obj = null;



	float create_item_height;//os列表项的高度

	float create_item_weight;

	float create_item_line_num;//每行显示的对象个数

	string create_item_name;



	float m_insert_position_y = 0;

	float m_last_trans_height = 0;

	string m_last_trans_ui_name = string.Empty;



	List<bool> item_in_use_list = new List<bool>();

	

	/// <summary>
	/// The template comes from the caller. If it is a child of parent, it is cloned into a detached
	/// copy and the child is destroyed, so it is not left showing among the items. The pool starts
	/// empty, so the first Instantiate clones every item.
	/// </summary>
	public void Init(Transform parent, GameObject instantiate, float height = 0, float weight = 0, int line_num = 1)

	{



		cur_parent = parent;



		Transform tmp_tran = null;

		for (int i = 0; i < parent.childCount; i++)

		{

			if (parent.GetChild(i) == instantiate.transform)

			{

				tmp_tran = parent.GetChild(i);

				break;

			}

		}



		if (tmp_tran == null)

		{

			instantiate_obj = instantiate;

			create_item_name = instantiate_obj.name;

		}

		else

		{

			instantiate_obj = UnityEngine.Object.Instantiate(tmp_tran.gameObject) as GameObject;

			create_item_name = tmp_tran.name;

			UnityEngine.Object.DestroyImmediate(tmp_tran.gameObject);

		}



		create_item_height = height;

		create_item_weight = weight;

		create_item_line_num = line_num;

	}



	/// <summary>
	/// Uses parent's existing children as the pool: each is hidden and marked free, and the first
	/// one doubles as template and name source, so parent needs at least one child. Item size is
	/// measured from the first child's widget bounds unless force_bouns asks for the given height
	/// and width.
	/// </summary>
	public void Init(Transform parent, float height = 0, float weight = 0, int line_num = 1, bool force_bouns = false)

	{

		for (int i = 0, max = parent.childCount; i < max; i++)

		{

			create_item_list.Add(parent.GetChild(i));

			item_in_use_list.Add(false);

			Util.SetActive (create_item_list[i], false);

		}



		cur_parent = parent;

		create_item_name = create_item_list[0].name;

		instantiate_obj = create_item_list[0].gameObject;



		create_item_line_num = line_num;



		if (force_bouns)

		{

			create_item_height = height;

			create_item_weight = weight;

		}

		else

		{

			Bounds new_size = NGUIMath.CalculateRelativeWidgetBounds(create_item_list[0], true);

			create_item_height = new_size.size.y;

			create_item_weight = new_size.size.x;

		}

	}



	//注意:别直接调用clear,应该调用return_all_item()

	public void Clear()

	{

		for (int i = 0; i < create_item_list.Count; i++)

		{

			if (create_item_list[i] != null)

				UnityEngine.Object.DestroyImmediate(create_item_list[i].gameObject);

		}



		create_item_list.Clear();

		item_in_use_list.Clear();

	}



	//重新克隆出N个对象，返回这N个对象在parent下的transform，第一次初始化时也可以使用

	public void Instantiate(int need_num, ref List<Transform> need_list, bool re_pos = true)

	{

		need_list.Clear();

		Transform tmp_obj = null;



		// Items 0 to need_num-1 reuse pooled entries by index, and any extra ones are cloned from
		// the template.
		for (int i = 0, max = need_num; i < max; i++)

		{

			if (i < create_item_list.Count)

			{

				tmp_obj = create_item_list[i];

				item_in_use_list[i] = true;

			}

			else

			{

				tmp_obj = (UnityEngine.Object.Instantiate(instantiate_obj) as GameObject).transform;

				create_item_list.Add(tmp_obj);

				item_in_use_list.Add(true);

			}



			tmp_obj.parent = cur_parent;

			tmp_obj.name = create_item_name;

			tmp_obj.localScale = Vector3.one;



			if (re_pos)

			{

				float border_height = 0f;

				// The column is i modulo the line count. The row is i divided by the float line
				// count, truncated to int. The half-height term puts the first row's centre half
				// an item below the parent. Example: line_num 2, width 100, height 40 and i 3 give
				// x 100 and y -(1*40+20) = -60.
				tmp_obj.localPosition = new Vector3(

					i % create_item_line_num * create_item_weight,

					-((int)(i / create_item_line_num) * (create_item_height + border_height) + 0.5f * create_item_height),

					0f);

			}

			tmp_obj.localEulerAngles = Vector3.zero;

			Util.SetLayer(tmp_obj.gameObject, cur_parent.gameObject.layer);

			Util.SetActive(tmp_obj, true);



			Transform shadow_trans = tmp_obj.Find("shadow_trans");

			if (shadow_trans != null)

			{

				// A "shadow_trans" child is shown on every item of this batch except the last one.
				shadow_trans.gameObject.SetActive(i != need_num - 1);

			}



			need_list.Add(tmp_obj);

		}



        // Pooled items past need_num are renamed, marked free and hidden, not destroyed.
        for (int i = need_num, max = create_item_list.Count; i < max; i++)

		{

			create_item_list[i].name = create_item_name;

			item_in_use_list[i] = false;

			Util.SetActive(create_item_list[i], false);

		}

	}



	// 重新克隆N个对象，返回内个对象的transform，第一次初始化时也可以使用

	public List<Transform> Instantiate(int need_num, bool re_pos = true)

	{

		List<Transform> ret = new List<Transform>();

		Instantiate(need_num, ref ret, re_pos);



		return ret;

	}



	//由对象池中得到一个对象

	public Transform AddItem()

	{

		Transform tmp_trans = null;

		// Takes the first free slot in list order; only when none is free is a new clone made and
		// appended as in use.
		for (int i = 0; i < item_in_use_list.Count; i ++)

		{

			if (!item_in_use_list[i])

			{

				tmp_trans = create_item_list[i];

				item_in_use_list[i] = true;

				break;

			}

		}



		if (tmp_trans == null)

		{

			tmp_trans = (UnityEngine.Object.Instantiate(instantiate_obj) as GameObject).transform;

			create_item_list.Add(tmp_trans);

			item_in_use_list.Add(true);

		}



		Util.SetActive (tmp_trans, true);

		tmp_trans.parent = cur_parent;

		tmp_trans.name = create_item_name;

		tmp_trans.localScale = Vector3.one;

		// Unlike Instantiate, no grid placement is done: the item is reset to the parent's origin
		// and the caller positions it.
		tmp_trans.localPosition = Vector3.zero;

		tmp_trans.localEulerAngles = Vector3.zero;

		Util.SetLayer(tmp_trans.gameObject, cur_parent.gameObject.layer);



		return tmp_trans;

	}



	public void ReturnItem(Transform return_trans, bool set_status = false)

	{

		// set_status picks the returned item's active state, hidden by default. A transform not in
		// the pool is still reparented and its active state set, but no slot changes.
		Util.SetActive (return_trans, set_status);

		if (return_trans.parent != cur_parent)

		{

			return_trans.parent = cur_parent;

		}

		for (int i = 0; i < create_item_list.Count; i++)

		{

			if (create_item_list[i] == return_trans)

			{

				item_in_use_list[i] = false;

				create_item_list[i].name = create_item_name;

				return;

			}

		}

	}



	public int GetItemCount()

	{

		// Counts every pooled entry, whether free or in use.
		return create_item_list.Count;

	}



	//把所有的对象都回收 

	public void ReturnAllItem()

	{

		// Every entry is reparented, renamed, freed and hidden; none is destroyed.
		for (int i = 0, max = create_item_list.Count; i < max; i++)

		{

			create_item_list[i].parent = cur_parent;

			create_item_list[i].name = create_item_name;

			item_in_use_list[i] = false;

			Util.SetActive(create_item_list[i], false);

		}



	}



	public void DeleteItem(Transform delete_trans)

	{

		for (int i = 0; i < create_item_list.Count; i++)

		{

			if (create_item_list[i] == delete_trans)

			{

				create_item_list.RemoveAt(i);

				item_in_use_list.RemoveAt(i);

				UnityEngine.Object.DestroyImmediate(delete_trans.gameObject);

				// If the destroyed object was the template, Unity's null check makes
				// instantiate_obj compare equal to null, and the first remaining item becomes the
				// new template.
				if (instantiate_obj == null && create_item_list.Count > 0)

				{

					instantiate_obj = create_item_list[0].gameObject;

				}

				return;

			}

		}

	}



	public void DestoryAllItem()

	{

		// Deletes from index 1 until only the first entry is left, then returns that one hidden.
		// With the second Init this keeps the template item alive.
		while(create_item_list.Count > 1)

		{

			DeleteItem(create_item_list[1]);

		}

		if (create_item_list.Count > 0)
			ReturnItem(create_item_list[0]);

	}



	//for gop model



	public struct Item

	{

		/// <summary>
		/// Name of the template child this entry describes, matched against parent's children by
		/// exact name.
		/// </summary>
		public string m_name;

		public int m_height;

		public int m_width;

		/// <summary>
		/// Items per row for this type; GopInstantiate centres each row of this many items around x
		/// 0.
		/// </summary>
		public int m_line_num;

	}



	/// <summary>
	/// Every child of parent gets a UIWidget. A child whose name equals an Item's m_name gets that
	/// Item's width and height, is filed under the Item's index in m_has_create_trans_dict and is
	/// hidden. Children matching no Item keep an unsized widget and are not pooled.
	/// </summary>
	public void Init(Transform parent, List<Item> item_list)

	{



		cur_parent = parent;

		m_item_list = item_list;



		for (int i = parent.childCount - 1; i >= 0; i--)

		{

			Transform tmp_tran = parent.GetChild(i);

			UIWidget tmp_widget = tmp_tran.gameObject.AddComponent<UIWidget>();

			for (int j = item_list.Count - 1; j >= 0; j--)

			{

				if (item_list[j].m_name == tmp_tran.name)

				{

					tmp_widget.SetRect(0, 0, item_list[j].m_width, item_list[j].m_height);



					List<Transform> tmp_trans_list = new List<Transform>();

					if (m_has_create_trans_dict.ContainsKey(j))

					{

						tmp_trans_list = m_has_create_trans_dict[j];

					}

					else

					{

						m_has_create_trans_dict.Add(j, tmp_trans_list);

					}

					tmp_trans_list.Add(tmp_tran);



					Util.SetActive(tmp_tran, false);

				}



			}

		}

	}



	List<Item> m_item_list = new List<Item>();

	/// <summary>
	/// For each Item index, every transform made for that type; entry 0 of each list is the
	/// template that new clones copy.
	/// </summary>
	Dictionary<int, List<Transform> > m_has_create_trans_dict = new Dictionary<int, List<Transform> >();

	/// <summary>
	/// For each Item index, how many leading entries of the matching create list have been handed
	/// out since the last first-line call.
	/// </summary>
	Dictionary<int, List<Transform> > m_has_used_trans_dict = new Dictionary<int, List<Transform> >();



	public void GopInstantiate(int need_num, ref List<Transform> need_list, int obj_index, bool is_first_line = true, int top_empty_gap = 0)

	{

		// Two early returns log an error: an index past the Item list, and an index with no
		// template child. The second check runs after any first-line reset has already happened.
		if (m_item_list.Count <= obj_index)

		{

			Debug.LogError("ERROR, NO THIS OBJECT");

			return;

		}



		if (is_first_line)

		{

			// A first-line call starts a new layout: all used lists are dropped and every created
			// item of every type is hidden.
			m_has_used_trans_dict.Clear();

			foreach(KeyValuePair<int, List<Transform> > pair in m_has_create_trans_dict)

			{

				foreach (Transform tran in pair.Value)

				{

					Util.SetActive(tran, false);

				}

			}



		}



		need_list.Clear();



		Transform tmp_obj = null;

		List<Transform> create_trans_list = new List<Transform>();

		List<Transform> used_trans_list = new List<Transform>();



		if (m_has_create_trans_dict.ContainsKey(obj_index))

		{

			create_trans_list = m_has_create_trans_dict[obj_index];

		}

		else

		{

			Debug.LogError("ERROR, NO THIS OBJECT");

			return;

		}



		if (m_has_used_trans_dict.ContainsKey(obj_index))

		{

			used_trans_list = m_has_used_trans_dict[obj_index];

		}

		else

		{

			m_has_used_trans_dict.Add(obj_index, used_trans_list);

		}



		float obj_height = m_item_list[obj_index].m_height;

		float obj_width = m_item_list[obj_index].m_width;

		int obj_line = m_item_list[obj_index].m_line_num;



		// Centres the row. With 3 per row and width 100, start x is -100, so the items sit at
		// -100, 0 and 100.
		Vector3 start_pos = new Vector3((-1) * (obj_line - 1) * (obj_width / 2), 0, 0);



		// The free count is fixed before the loop. Item i takes create_trans_list at the current
		// used count, which moves forward as used grows. Once the free items run out, new ones are
		// cloned from the type's first entry.
		int free_count = create_trans_list.Count - used_trans_list.Count;

		for (int i = 0, max = need_num; i < max; i++)

		{

			if (i < free_count)

			{

				tmp_obj = create_trans_list[used_trans_list.Count];

				used_trans_list.Add(tmp_obj);

			}

			else

			{

				tmp_obj = (UnityEngine.Object.Instantiate(create_trans_list[0].gameObject) as GameObject).transform;

				create_trans_list.Add(tmp_obj);



				used_trans_list.Add(tmp_obj);

			}

			Util.SetActive(tmp_obj, true);



			Util.SetLayer(tmp_obj.gameObject, cur_parent.gameObject.layer);

			tmp_obj.parent = cur_parent;

			tmp_obj.name = m_item_list[obj_index].m_name;

			tmp_obj.localScale = Vector3.one;



			if (i == 0)

			{

				// m_insert_position_y is the running distance down from the parent and carries
				// across calls. A first line starts at half its item height. A later section adds
				// a twentieth of its own height as spacing, plus half its own and half the
				// previous section's item height. Example: a first section of height 40 puts y at
				// 20; a next section of height 60 adds 3 + 30 + 20, giving 73.
				if (is_first_line)

				{

					m_insert_position_y = obj_height / 2;

				}

				else

				{

					m_insert_position_y += (obj_height / 20);

					m_insert_position_y += obj_height / 2;

					m_insert_position_y += m_last_trans_height / 2;

				}



				// top_empty_gap adds space above the section's first row only.
				m_insert_position_y += top_empty_gap;

			}

			else if (i % obj_line == 0)

			{

				// Each new row in the section moves down one item height.
				m_insert_position_y += obj_height;

			}



			tmp_obj.localPosition = start_pos + new Vector3(i % obj_line * obj_width, -m_insert_position_y, 0);

			tmp_obj.localEulerAngles = Vector3.zero;



			m_last_trans_height = obj_height;



			need_list.Add(tmp_obj);

		}



		// Items of this type past the used count stay pooled but are hidden.
		for (int i = used_trans_list.Count, max = create_trans_list.Count; i < max; i++)

		{

			create_trans_list[i].name = m_item_list[obj_index].m_name;

			Util.SetActive(create_trans_list[i], false);

		}

	}

}
