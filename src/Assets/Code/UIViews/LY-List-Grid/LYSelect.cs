/*
 * Lays out pooled items at fixed offsets chosen by how many there are. AddItems and UseEditorItems
 * only queue entries. UpdateView then hands the previously shown transforms back to the LYItemPool
 * and takes one item per queued entry by its name. It places each item, runs its callback and
 * empties the queue. The pool is made on the first UpdateView, so m_objects_panel_trans must be
 * set before then.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

// A list like LYList whose items stand at fixed places: with n items (1..5), item i goes to offset_list_n[i]
// (local to m_objects_panel_trans); an item without such a place stands at the panel origin.
public class LYSelect : MonoBehaviour
{
    [NoToLua]
    public Transform m_objects_panel_trans;
    /// <summary>
    /// Lists 1 to 5 are picked by the item count in UpdateView and by cache_id in
    /// SetOffsetListData; any other number gets no list.
    /// </summary>
    public List<Vector3> offset_list_1 = new List<Vector3>();
    public List<Vector3> offset_list_2 = new List<Vector3>();
    public List<Vector3> offset_list_3 = new List<Vector3>();
    public List<Vector3> offset_list_4 = new List<Vector3>();
    public List<Vector3> offset_list_5 = new List<Vector3>();

    [SerializeField]
    private string m_editor_item_str_list;//index:num,index:num,...

    private LYItemPool m_item_pool;
    private List<Transform> m_trans_list = new List<Transform>();
    /// <summary>
    /// Kept in step with m_callback_temp_list, so entry i of both belongs to the same item.
    /// AddItems adds one pair per datum: three data under one name give three items of that name.
    /// </summary>
    private List<KeyValuePair<string, object>> m_item_temp_list = new List<KeyValuePair<string, object>>();
    private List<Action<Transform, object, int>> m_callback_temp_list = new List<Action<Transform, object, int>>();

    public void AddItems(string name, object[] data_list, Action<Transform, object, int> callback)
    {
        for (int i = 0; i < data_list.Length; ++i)
        {
            m_item_temp_list.Add(new KeyValuePair<string, object>(name, data_list[i]));
            m_callback_temp_list.Add(callback);
        }
    }

    // Takes back the shown items, then shows the added ones at the places for their count.
    public void UpdateView()
    {
        if (m_item_pool == null)
        {
            m_item_pool = new LYItemPool();
            m_item_pool.Init(m_objects_panel_trans);
        }
        for (int i = 0; i < m_trans_list.Count; ++i)
        {
            m_item_pool.AddItem(m_trans_list[i], false, i);
        }
        m_trans_list.Clear();

        // With 6 or more items GetOffsetList gives null and no item is moved. With 3 items and
        // only 2 points in offset_list_3, the third item keeps the position GetItem gives it.
        List<Vector3> offsets = GetOffsetList(m_item_temp_list.Count);
        for (int i = 0; i < m_item_temp_list.Count; ++i)
        {
            Transform trans = m_item_pool.GetItem(m_item_temp_list[i].Key, i);
            if (offsets != null && i < offsets.Count)
            {
                trans.localPosition = offsets[i];
            }
            m_trans_list.Add(trans);
            if (m_callback_temp_list[i] != null)
            {
                m_callback_temp_list[i](trans, m_item_temp_list[i].Value, i);
            }
        }
        m_item_temp_list.Clear();
        m_callback_temp_list.Clear();
        m_item_pool.SetOtherDeactive();
    }

    // The wrap's names: cache_id picks the list (1..5), cache_key holds its places as "x,y[,z];x,y[,z];..." (nothing else in src
    // pins their meaning).
    public void SetOffsetListData(int cache_id, string cache_key)
    {
        List<Vector3> list = GetOffsetList(cache_id);
        if (list == null)
        {
            return;
        }
        list.Clear();
        // The list is cleared first, so the string replaces it: "1,2;3,4,5" gives (1,2,0) and
        // (3,4,5). A cache_id outside 1..5 changes nothing.
        foreach (string point in (cache_key ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] v = point.Split(',');
            list.Add(new Vector3(float.Parse(v[0]), float.Parse(v[1]), v.Length > 2 ? float.Parse(v[2]) : 0));
        }
    }

    [NoToLua]
    public void UseEditorItems(Action<Transform, object, int> call_back)
    {
        // Drops anything queued before; the queued items appear only on the next UpdateView.
        m_item_temp_list.Clear();
        m_callback_temp_list.Clear();
        if (string.IsNullOrEmpty(m_editor_item_str_list))
        {
            for (int i = 0; i < m_objects_panel_trans.childCount; ++i)
            {
                AddItems(m_objects_panel_trans.GetChild(i).name, new object[1], call_back);
            }
            return;
        }
        // Each entry is a 1-based child index and a count. "2:3,1:1" queues three items named as
        // the second child, then one named as the first, each with null data.
        foreach (string split in m_editor_item_str_list.Split(','))
        {
            string[] st = split.Split(':');
            AddItems(m_objects_panel_trans.GetChild(int.Parse(st[0]) - 1).name, new object[int.Parse(st[1])], call_back);
        }
    }

    private List<Vector3> GetOffsetList(int count)
    {
        switch (count)
        {
            case 1: return offset_list_1;
            case 2: return offset_list_2;
            case 3: return offset_list_3;
            case 4: return offset_list_4;
            case 5: return offset_list_5;
            default: return null;
        }
    }
}
