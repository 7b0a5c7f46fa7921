/*
 * Scrolls a queue of item views one at a time across this object's container, either forever or
 * for a set number of passes. Items are queued into a pending list by AddItems, or by
 * UseEditorItems from serialized editor strings. UpdateView hands the previously shown transforms
 * back to the pool, moves the pending items into the display list, takes one pooled transform per
 * item by name and fills it through the item's callback. BeginDisplay then activates only the
 * current index, CalculatePosition derives start and end points from the container and item sizes,
 * and MoveTransform tweens between them. The tween's completion advances the index and calls
 * BeginDisplay again, so AddItems or UseEditorItems must run before UpdateView.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;
using SymeRa.Xml2Prefab;
using LuaInterface;

/// <summary>
/// marquee控件
/// </summary>
public class LYMarquee : MonoBehaviour
{
    /// <summary>
    /// item parent transform
    /// </summary>
    public Transform m_objects_panel_trans;
    /// <summary>
    /// item pool
    /// </summary>
    private LYItemPool m_item_pool;
    /// <summary>
    /// item出现的间隔时间
    /// </summary>
    private float m_interval;
    /// <summary>
    /// 总计循环次数,-1为无限循环
    /// </summary>
    private int m_loop;
    /// <summary>
    /// 显示队列中的item
    /// </summary>
    private List<Transform> m_trans_list = new List<Transform>();
    /// <summary>
    /// 显示队列中的item信息
    /// </summary>
    private List<ItemInfo> m_item_info_list = new List<ItemInfo>();
    /// <summary>
    /// 临时的item信息，用于设置item，当设置后，会把该队列赋值给m_item_info_list，并清理该队列
    /// </summary>
    private List<ItemInfo> m_item_temp_info_list = new List<ItemInfo>();
    /// <summary>
    /// 目前需要显示的item
    /// </summary>
    private Transform m_current_item;
    /// <summary>
    /// 目前需要显示的item信息
    /// </summary>
    private ItemInfo m_current_item_info;

    /// <summary>
    /// 当前循环次数
    /// </summary>
    private int m_current_loop = 0;
    /// <summary>
    /// 当前显示的序列号
    /// </summary>
    private int m_current_index = 0;
    /// <summary>
    /// 显示item的方向
    /// </summary>
    public enum MarqueeDirection
    {
        /// <summary>
        /// Horizontal moves an item from the higher local x to the lower one, and Vertical from the
        /// higher local y to the lower one, as CalculatePosition sets them.
        /// </summary>
        Horizontal,
        Vertical,
    }
    /// <summary>
    /// 每一个item的属性
    /// </summary>
    private class ItemInfo
    {
        /// <summary>
        /// m_idx is the item's position among all items queued since the last clear, and it is
        /// passed as the third argument of m_set_value_func.
        /// </summary>
        public int m_idx;
        public string m_name;
        /// <summary>
        /// 持续时间，单位：秒
        /// </summary>
        public float m_duration;
        public MarqueeDirection m_direction;
        public object m_data;
        /// <summary>
        /// Assigned only in UpdateView, from the pool, and kept in step with the same index in
        /// m_trans_list.
        /// </summary>
        public Transform m_trans;
        public Action<Transform, object, int> m_set_value_func;
    }
    /// <summary>
    /// Recomputed for the current item by CalculatePosition; originalPosition is restored after
    /// each pass, so the next calculation starts from the item's resting place.
    /// </summary>
    private Vector3 startPositon = Vector3.zero;
    private Vector3 endPosition = Vector3.zero;
    private Vector3 originalPosition = Vector3.zero;
    /// <summary>
    /// 一个字典用于存储每个样式方向与持续时间，用于兼容每个样式的不同参数
    /// </summary>
    private Dictionary<string, string> m_item_param_dict = new Dictionary<string, string>();

    /// <summary>
    /// add item
    /// </summary>
    /// <param name="name">item name</param>
    /// <param name="data_list">have some info as array</param>
    /// <param name="callback">callback function for setting info on item</param>
    /// <param name="need_clear">need clear previous for adding items, true or false</param>
    public void AddItems(string name, object[] data_list, Action<Transform, object, int> callback, bool need_clear)
    {
        // The table is built lazily on the first AddItems from m_editor_item_param, pairing the
        // i-th comma-separated entry with the i-th child's name. For example, "h:8,v:5" maps child
        // 0 to "h:8" and child 1 to "v:5". Dictionary.Add throws if two children share a name, and
        // GetChild throws if there are more entries than children.
        if (this.m_item_param_dict.Count <= 0)
        {
            var str_list = this.m_editor_item_param.Split(',');
            for (int i = 0; i < str_list.Length; i++)
            {
                this.m_item_param_dict.Add(this.m_objects_panel_trans.GetChild(i).name, str_list[i]);
            }
        }
        // need_clear drops only pending items that UpdateView has not yet taken; the display list
        // stays until the next UpdateView.
        if (need_clear)
        {
            m_item_temp_info_list.Clear();
            m_trans_list.Clear();
        }
        for (int i = 0; i < data_list.Length; i++)
        {
            ItemInfo item = new ItemInfo();
            item.m_name = name;
            // Indices continue across calls: queuing 3 items and then 2 without clearing gives
            // 0,1,2 and then 3,4.
            item.m_idx = m_item_temp_info_list.Count;
            item.m_data = data_list[i];//设置item数据
            item.m_direction = MarqueeDirection.Horizontal;//设置初始方向
            // These defaults of horizontal and 10 seconds remain when the name has no entry in the
            // table.
            item.m_duration = 10f;//设置初始持续时间
            item.m_set_value_func = callback;
            if (m_item_param_dict != null && m_item_param_dict.ContainsKey(name))
            {
                //方向与持续时间通过字典获取
                var param_str = m_item_param_dict[name];
                var param_list = param_str.Split(':');
                var direction_str = param_list[0];
                // The duration is parsed as an int, so "h:7.5" throws FormatException, and an
                // entry with no ':' throws when index 1 is read. Any direction other than exactly
                // "h" becomes vertical.
                var duration_int = int.Parse(param_list[1]);
                if (direction_str.Equals("h"))
                {
                    item.m_direction = MarqueeDirection.Horizontal;
                }
                else
                {
                    item.m_direction = MarqueeDirection.Vertical;
                }
                item.m_duration = duration_int;
            }
            m_item_temp_info_list.Add(item);
        }
    }

    /// <summary>
    /// 刷新整个页面
    /// </summary>
    /// <param name="loop">-1 for no limit</param>
    public void UpdateView(float interval = 1f, int loop = -1)
    {
        // The interval becomes the delay MoveTransform waits before each item starts moving.
        m_interval = interval;
        m_loop = loop;
        if (m_item_pool == null)
        {
            m_item_pool = new LYItemPool();
            m_item_pool.Init(m_objects_panel_trans);
        }
        for (int i = 0, max = m_item_info_list.Count; i < max; i++)
        {
            //回收之前的item
            m_current_item.DOKill();
            m_item_pool.AddItem(m_item_info_list[i].m_trans, false, 100000);
        }
        // The pending list is moved rather than copied, so at least one item must be pending here,
        // because BeginDisplay reads index 0.
        m_item_info_list.Clear();
        m_trans_list.Clear();
        m_item_info_list.AddRange(m_item_temp_info_list);//把之前设置的item添加到显示队列
        m_item_temp_info_list.Clear();//清理临时显示队列
        for (int i = 0, max = m_item_info_list.Count; i < max; i++)
        {
            var item = m_item_info_list[i];
            item.m_trans = m_item_pool.GetItem(item.m_name);
            m_trans_list.Add(item.m_trans);
            // Each transform is filled right after it is taken from the pool, before any item is
            // activated or moved.
            SetItemValue(item);
        }
        m_item_pool.SetOtherDeactive();
        this.m_current_index = 0;
        this.m_current_loop = 0;
        // A loop of 0, or any negative value other than -1, starts nothing; the items stay placed
        // and filled but never scroll.
        if (m_loop == -1 || m_current_loop < m_loop)
        {
            BeginDisplay();
        }
    }

    /// <summary>
    /// set transform's info
    /// </summary>
    /// <param name="item"></param>
    private void SetItemValue(ItemInfo item)
    {
        // The callback is optional, and items added by UseEditorItems pass null, so they show the
        // pooled item as it is. The render tree is rebuilt after the callback, so it picks up
        // whatever the callback changed.
        if (item.m_set_value_func != null)
        {
            item.m_set_value_func(item.m_trans, item.m_data, item.m_idx);
        }
        RenderTree rt = RenderUtil.GenerateRenderTree(item.m_trans);
        RenderUtil.SetRenderTreeDirty(rt);
        RenderUtil.UpdateUI(rt);
    }

    /// <summary>
    /// begin play action
    /// </summary>
    private void BeginDisplay()
    {
        // m_trans_list and m_item_info_list are filled together in UpdateView, so the same index
        // refers to the same item in both.
        m_current_item = m_trans_list[m_current_index];
        m_current_item_info = m_item_info_list[m_current_index];
        SetActiveIndex(m_current_index);
        CalculatePosition();
        MoveTransform();
    }

    /// <summary>
    /// 计算位置
    /// </summary>
    private void CalculatePosition()
    {
        RenderContainer cont = GetComponent<RenderContainer>();
        float cont_width = cont.m_size.x;
        float cont_height = cont.m_size.y;
        RenderContainer item_cont = m_current_item.GetComponent<RenderContainer>();
        //get max width
        float max_width = 0;
        // The item must contain a UILabel with its own RenderContainer. A label wider than the
        // item stretches the duration: label 300 on an item 150 gives 10 × 2 = 20 s, and this
        // replaces any duration taken from the table.
        UILabel label = m_current_item.GetComponentInChildren<UILabel>();
        if (label.GetComponent<RenderContainer>().m_size.x > item_cont.m_size.x)
        {
            m_current_item_info.m_duration = 10f * (label.GetComponent<RenderContainer>().m_size.x / item_cont.m_size.x);
        }
        // max_width ends as the larger of the label width and the item width; the height comes
        // from the item alone.
        if (label.GetComponent<RenderContainer>().m_size.x > max_width)
        {
            max_width = label.GetComponent<RenderContainer>().m_size.x;
        }
        if (item_cont.m_size.x > max_width)
        {
            max_width = item_cont.m_size.x;
        }
        //get max height
        float max_height = item_cont.m_size.y;
        if (m_current_item_info.m_direction == MarqueeDirection.Horizontal)
        {
            //horizon
            startPositon = new Vector3(m_current_item.localPosition.x + cont_width / 2f + max_width / 2f, m_current_item.localPosition.y, m_current_item.localPosition.z);
            endPosition = new Vector3(m_current_item.localPosition.x - cont_width / 2f - max_width / 2f, m_current_item.localPosition.y, m_current_item.localPosition.z);
        }
        else
        {
            //vertical
            startPositon = new Vector3(m_current_item.localPosition.x, m_current_item.localPosition.y + cont_height / 2f + max_height / 2f, m_current_item.localPosition.z);
            endPosition = new Vector3(m_current_item.localPosition.x, m_current_item.localPosition.y - cont_height / 2f - max_height / 2f, m_current_item.localPosition.z);
        }
        // The resting position is taken before MoveTransform moves the item to the start point.
        originalPosition = m_current_item.localPosition;
    }

    /// <summary>
    /// 移动display基础类
    /// </summary>
    private void MoveTransform()
    {
        // The item jumps to the start point at once and waits there for m_interval, because of
        // SetDelay, before it moves at constant speed.
        m_current_item.localPosition = startPositon;
        m_current_item.DOLocalMove(endPosition, m_current_item_info.m_duration).SetEase(Ease.Linear).SetDelay(m_interval).OnComplete(() =>
        {
            // The item is reset before the index advances, so a later CalculatePosition for this
            // transform measures from its resting place and not from the end point.
            m_current_item.localPosition = originalPosition;
            if (m_loop == -1)
            {
                //如果是无限循环，就索引加一，如果已经指向最后一个，就从头指向第一个,反复循环
                m_current_index++;
                if (m_current_index >= m_trans_list.Count)
                {
                    m_current_index = 0;
                }
                this.BeginDisplay();
            }
            else
            {
                // Finite example with 3 items and m_loop 2: indices 0,1,2 are shown, the loop
                // count becomes 1 and the index returns to 0, then 0,1,2 are shown again, the
                // count becomes 2 and playback stops with item 0 still active at rest.
                if (m_current_index == m_trans_list.Count - 1)
                {
                    //该loop的最后一个
                    m_current_loop++;
                    m_current_index = 0;
                }
                else
                {
                    m_current_index++;
                }
                if (m_current_loop < m_loop)
                {
                    //当前的loop小于总体的loop，就继续循环
                    this.BeginDisplay();
                }
            }
        });
    }

    /// <summary>
    /// set active appointed item
    /// </summary>
    /// <param name="index"></param>
    public void SetActiveIndex(int index)
    {
        // Exactly one item is left active. An out-of-range index only logs an error and changes
        // nothing.
        if (index >= 0 && index < m_trans_list.Count)
        {
            for (int i = 0; i < m_trans_list.Count; i++)
            {
                m_trans_list[i].gameObject.SetActive(i == index);
            }
        }
        else
        {
            Debug.LogError("select index error");
        }
    }


    /// <summary>
    /// m_editor_data holds "interval,loop", m_editor_item_str_list holds "childNumber:count" pairs
    /// with 1-based child numbers, and m_editor_item_param uses the same "direction:duration"
    /// format as the table.
    /// </summary>
    [SerializeField]
    private string m_editor_data;//设置相关的数值
    [SerializeField]
    private string m_editor_item_str_list;//设置每一个样式相关的数值
    [SerializeField]
    private string m_editor_item_param;//设置每一个样式方向与持续事件数值

    /// <summary>
    /// 获取编辑器相关数据
    /// </summary>
    /// <param name="interval"></param>
    /// <param name="loop"></param>
    /// <param name="items">样式组成的字符串数组</param>
    [NoToLuaAttribute]
    public void SetEditorItems(float interval, int loop, string items, string item_param)
    {
        this.m_editor_data = interval + "," + loop;
        // With no items given, one item per child is queued: 3 children give "1:1,2:1,3:1".
        if (string.IsNullOrEmpty(items))
        {
            List<string> temp_str_list = new List<string>();
            for (int i = 0; i < this.m_objects_panel_trans.childCount; i++)
            {
                temp_str_list.Add("" + (i + 1) + ":1");
            }
            items = string.Join(",", temp_str_list.ToArray());
        }
        this.m_editor_item_str_list = items;
        this.m_editor_item_param = item_param;
    }

    /// <summary>
    /// 使用从编辑器中获取到的数据
    /// </summary>
    [NoToLuaAttribute]
    public void UseEditorItems()
    {
        // The table is rebuilt here, unlike the lazy build in AddItems, so edits to
        // m_editor_item_param take effect.
        this.m_item_param_dict.Clear();
        var str_list = this.m_editor_item_param.Split(',');
        for (int i = 0; i < str_list.Length; i++)
        {
            this.m_item_param_dict.Add(this.m_objects_panel_trans.GetChild(i).name, str_list[i]);
        }
        // Only the display list is cleared. The items below are appended to any pending ones, and
        // UpdateView is still needed to show them.
        this.m_item_info_list.Clear();
        var param_list = this.m_editor_item_str_list.Split(',');
        foreach (var item in param_list)
        {
            var item_param_list = item.Split(':');
            // "2:3" selects child index 1 and queues three items with null data and no callback.
            var item_index = int.Parse(item_param_list[0]) - 1;
            var item_count = int.Parse(item_param_list[1]);
            this.AddItems(this.m_objects_panel_trans.GetChild(item_index).name, new object[item_count], null, false);
        }
        string[] data_list = this.m_editor_data.Split(',');
        // Defaults of 2 s and endless looping apply when m_editor_data has fewer than two fields;
        // any fields past the second are ignored.
        m_interval = 2;
        m_loop = -1;
        for (int i = 0; i < data_list.Length; i++)
        {
            if (i == 0)
            {
                m_interval = float.Parse(data_list[i]);
            }
            if (i == 1)
            {
                m_loop = int.Parse(data_list[i]);
            }
        }
    }
}
