/*
 * Lays out a row of tabs under "grid_root" whose widths split this object's width evenly or weight
 * it by percentage values, labels each tab with its percentage and marks one tab as selected.
 * Values come from SetData at runtime or from UseEditorData, which parses the strings saved by
 * SetEditorData. UpdateView reads these fields, gets the widths from GetWithAccordingToChanceList
 * and places each tab against the previous one. Tabs are found by the name "[i]equip_quality_btn",
 * so the prefab needs one tab for each counted entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LuaInterface;
/// <summary>
/// 按照品质占比显示控件
/// </summary>
public class LYPercent : MonoBehaviour
{
    /// <summary>
    /// 现有的选择索引
    /// </summary>
    public int m_select_index = 0;
    /// <summary>
    /// 需要显示的数量
    /// </summary>
    public int m_count = 0;
    /// <summary>
    /// 编辑器中设置的数量
    /// </summary>
    [SerializeField]
    private int m_editor_count = 0;    
    /// <summary>
    /// 占比
    /// </summary>
    public List<float> m_chance_list = new List<float>();
    /// <summary>
    /// 编辑器中设置的占比
    /// </summary>
    [SerializeField]
    private string m_editor_chance_list;
    /// <summary>
    /// 编辑器中设置的索引位置
    /// </summary>
    [SerializeField]
    private int m_editor_select_index = 0;
    //两种模式
    //等分，用于无法配置
    //百分比，根据配置
    /// <summary>
    /// 设置数值
    /// </summary>
    /// <param name="count"></param>
    /// <param name="chance_list"></param>
    public void SetData(int count, object[] chance_list, int selecct_index)
    {
        m_chance_list.Clear();
        if (chance_list != null)
        {
            foreach (var item in chance_list)
            {
                // Each entry goes through ToString and float.Parse, so numbers and numeric strings
                // work and anything else throws FormatException.
                this.m_chance_list.Add(float.Parse(item.ToString()));
            }
        }
        this.m_select_index = selecct_index;
        this.m_count = count;
    }

    /// <summary>
    /// 刷新数值
    /// </summary>
    public void UpdateView()
    {
        // An empty list is refused, so the equal split below is only reached when every entry is
        // zero or negative.
        if (this.m_chance_list.Count <= 0)
        {
            Debug.LogError("param error");
            return;
        }
        //总宽度
        RenderContainer container = GetComponent<RenderContainer>();
        float width = container.m_size.x;
        //获取相对的宽度
        var width_list = GetWithAccordingToChanceList();
        //按照比例设置tab的宽度与位置
        //开始的位置x值假定为左侧位置值或者0
        var parent_tran = this.transform.Find("grid_root");
        // m_chance_list needs at least m_count entries, because both this loop and the width
        // calculation index it by i up to m_count.
        for (int i = 0; i < width_list.Count; i++)
        {
            Transform obj = parent_tran.Find("[" + i + "]equip_quality_btn");
            JALVERIO.SetActive(true, obj);
            if (i != 0)
            {
                var last_tran = parent_tran.Find("[" + (i - 1) + "]equip_quality_btn");
                // Each tab's centre is the previous centre plus half of both widths. With widths
                // 240, 192 and 168 in a width of 600, the centres are −180, 36 and 216, and the
                // last right edge lands at 300.
                Vector3 pos = new Vector3(last_tran.localPosition.x + width_list[i] / 2 + width_list[i - 1] / 2, 0, 0);
                obj.localPosition = pos;
            }
            else
            {
                // The first tab's left edge sits at −width/2, the left side of this object.
                obj.localPosition = new Vector3(1 * (-width / 2) + width_list[i] / 2, 0, 0);
            }
            //设置宽度
            UISprite backgound_sprite = obj.GetComponent<UISprite>();
            if (backgound_sprite != null)
            {
                backgound_sprite.width = width_list[i];
            }
            var select_tran = obj.Find("selected_tab_status");
            if (select_tran != null)
            {
                var select_sprite = select_tran.GetComponent<UISprite>();
                if (select_sprite != null)
                {
                    select_sprite.width = width_list[i]+6;
                }
            }
            var desc_label = obj.Find("desc").GetComponent<UILabel>();
            desc_label.text = this.m_chance_list[i]+"%";
            desc_label.width = width_list[i];
            //显示选择状态
            LYTabGroup group = obj.GetComponent<LYTabGroup>();
            // A select index outside 0 to m_count−1 leaves every tab unselected.
            if (i == this.m_select_index)
            {
                //选择状态
                group.Active("selected_tab_status");
            }
            else
            {
                //非选择状态
                group.Active("unselect_tab_status");
            }
        }
    }
    /// <summary>
    /// 根据情况获取宽度值
    /// </summary>
    /// <returns></returns>
    private List<int> GetWithAccordingToChanceList()
    {
        RenderContainer container = GetComponent<RenderContainer>();
        float width = container.m_size.x;
        List<int> width_list = new List<int>();
        bool exist_chance = false;
        foreach (var item in this.m_chance_list)
        {
            // The loop stops at the first positive entry, so exist_chance ends true if any entry
            // is positive.
            exist_chance = item > 0;
            if (exist_chance)
            {
                break;
            }
        }
        for (int i = 0; i < this.m_count; i++)
        {
            //分割法
            if (!exist_chance)
            {
                // Equal split: width 600 and count 3 give 200 each. The cast truncates, so the row
                // can come out a few units short of the full width.
                int equal_width = (int)(width/ this.m_count);
                width_list.Add(equal_width);
            }
            else
            {
                //60%为平分+40%*率
                int avg_width = Mathf.RoundToInt(width * 0.6f / this.m_count);
                width_list.Add(Mathf.RoundToInt(avg_width + width * 0.4f * this.m_chance_list[i] * 0.01f));
            }
        }
        return width_list;
    }

    /// <summary>
    /// 获取编辑器相关参数
    /// </summary>
    [NoToLuaAttribute]
    public void SetEditorData(int count, string chance_list, int select_index)
    {
        this.m_editor_chance_list = chance_list;
        this.m_editor_count = count;
        this.m_editor_select_index = select_index;
    }

    /// <summary>
    /// 使用编辑器获取到的相关更新数据
    /// </summary>
    [NoToLuaAttribute]
    public void UseEditorData()
    {
        // This fills the same fields as SetData. An empty string leaves the list empty, and
        // UpdateView then logs an error.
        this.m_chance_list.Clear();
        if (!string.IsNullOrEmpty(this.m_editor_chance_list))
        {
            var float_list = this.m_editor_chance_list.Split(',');
            for (int i = 0; i < float_list.Length; i++)
            {
                this.m_chance_list.Add(float.Parse(float_list[i]));
            }
        }
        this.m_count = this.m_editor_count;
        this.m_select_index = this.m_editor_select_index;
    }
}
