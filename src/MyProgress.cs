/*
 * Draws labelled markers for level thresholds along a UISlider, with an extra 0 marker at the
 * start. The slider value and thumb are placed by where the current value falls between
 * thresholds. The thumb is taken from the slider on first use, so the slider stops moving it and
 * this code places it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 橙绿进度条
/// </summary>
public class MyProgress : MonoBehaviour {

    /// <summary>
    /// Marker prefab that Init loads once through ResourceManager.
    /// </summary>
    private static string thumb_item_path = "prefab/ui/ui_use_item/progress_thumb";

    private bool m_has_init;
    // instaniate obj
    private Transform m_tran_thumb;
    private ObjInstantian m_progress_obj_list = new ObjInstantian();

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        m_progress_obj_list.Init(transform, (GameObject)ResourceManager.Load(thumb_item_path), 0,0, 1);
    }

    /// <summary>
    /// 刷新进度条数据
    /// </summary>
    /// <param name="values"></param>
    public void InitProgress(List<int> values, int cur_value)
    {
        if (!m_has_init)
        {
            Init();
            m_has_init = true;
        }
        // Copies the list before inserting a leading 0, so the caller's list is untouched.
        values = new List<int>(values);
        values.Insert(0, 0);
        if (values == null || values.Count == 0)
        {
            Debug.LogError("Values error!");
            return;
        }
        UISlider slider = GetComponent<UISlider>();
        UiUtil.SetLabel(Util.GetTrans(transform, "exp_value"), cur_value.ToString());
        m_progress_obj_list.ReturnAllItem();
        float container_width = slider.foregroundWidget.width;
        // With the added 0, n thresholds give n segments: a 300 wide bar with 10, 20, 30 puts
        // markers at 0, 100, 200 and 300 from the start.
        float oneInlineWidth = container_width / (values.Count - 1);
        float start_pos_x = slider.foregroundWidget.transform.localPosition.x;
        for (int i = 0; i < values.Count; i++)
        {
            Transform desTran = m_progress_obj_list.AddItem();
            var tmpX = start_pos_x + oneInlineWidth * i;
            var progress_local_pos = new Vector3(tmpX, 0, 0);
            desTran.localPosition = progress_local_pos;
            UiUtil.SetLabel(Util.GetTrans(desTran, "label"), values[i].ToString());
        }

        // Only the first call detaches the thumb; later calls reuse the stored transform.
        if (m_tran_thumb == null)
        {
            m_tran_thumb = slider.thumb;
            slider.thumb = null;
        }

        var progress_value_rate = CalculateProgressValueRate(values, cur_value);
        // Thumb x follows the rate along the foreground width: rate 0.5 on a 300 wide bar is 150
        // past the start.
        m_tran_thumb.localPosition = new Vector3(start_pos_x + slider.foregroundWidget.width * progress_value_rate, m_tran_thumb.localPosition.y);
        slider.sliderValue = CalculateProgressValueRate(values, cur_value);
    }

    /// <summary>
    /// 计算Progress中Level所占的百分比
    /// </summary>
    /// <param name="values"></param>
    /// <param name="cur_value"></param>
    /// <returns></returns>
    private float CalculateProgressValueRate(List<int> values, int cur_value) {
        float progress = 1;
        for (int i = 0; i < values.Count; i++)
        {
            if (cur_value < values[i])
            {
                // The first threshold above the value decides the segment: with 0, 10, 20, 30 and
                // value 25, i = 3 gives (2 + 5 / 10) / 3 ≈ 0.833. A value at or above the last
                // threshold stays at 1.
                progress = 1f * (i - 1 + 1f * (cur_value - values[i - 1]) / (values[i] - values[i - 1])) / (values.Count - 1);
                break;
            }
        }
        return progress > 1 ? 1 : progress;
    }
}
