/*
 * Lays out one marker per threshold along a UISlider whose foreground is inset by the fraction
 * offset at each end, and maps a value onto the slider. InitProgress must run first: it spaces the
 * markers evenly over the inset width, labels each with its threshold and sets the slider. A value
 * becomes a rate by finding the first threshold above it, interpolating within that segment and
 * subtracting a share of the foreground border. The foreground is then shifted in x according to
 * the rate.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyOffsetProgress : MonoBehaviour {

    private bool m_has_init;
    // instaniate obj
    private ObjInstantian m_progress_obj_list = new ObjInstantian();

    // define a value. Outline+inline=value.(The visual effect is a outline circle) 
    public float offset;

    private UISlider m_slider;
    private float m_border_offset;

    private List<int> m_values = new List<int>();

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        m_slider = transform.GetComponent<UISlider>();
        m_progress_obj_list.Init(transform, 0,0, 1);
    }

    /// <summary>
    /// 刷新进度条数据
    /// </summary>
    /// <param name="values"></param>
    public void InitProgress(List<int> values,long cur_value)
    {
        if (!m_has_init)
        {
            Init();
            m_has_init = true;
        }
        // Checked after the one-time Init, so an empty list still initializes but leaves the
        // markers unchanged.
        if (values == null || values.Count == 0)
        {
            Debug.LogError("MyOffsetProgress Values error!");
            return;
        }
        // Keeps the caller's list itself; it must be ascending for the rate lookup.
        m_values = values;
        m_progress_obj_list.ReturnAllItem();

        float fg_w = m_slider.foregroundWidget.width;

        // Width left after trimming offset from both ends: 200 wide with offset 0.1 gives 160.
        float adjust_fg_width = fg_w * (1-2*offset);

        // Each threshold gets an equal share: 160 over 4 values gives 40.
        float oneInlineWidth = adjust_fg_width / m_values.Count;

        Vector3 fg_local_pos = Vector3.zero;
        fg_local_pos = m_slider.foregroundWidget.transform.localPosition;

        float start_pos_x = fg_local_pos.x - adjust_fg_width / 2;

        // When the first threshold is not 0, markers start one segment in so the last sits at the
        // right end. For example, −80 becomes −40, giving markers at −40, 0, 40 and 80.
        start_pos_x = m_values[0] == 0 ? start_pos_x : start_pos_x + oneInlineWidth;

        float border_x = m_slider.foregroundWidget.border.x;
        // Border width as a fraction of the foreground width, used to pull the rate back.
        m_border_offset = (border_x / fg_w);

        for (int i = 0; i < m_values.Count; i++)
        {
            Transform desTran = m_progress_obj_list.AddItem();
            var tmpX = start_pos_x + oneInlineWidth * i;

            var progress_local_pos = new Vector3(tmpX, 0, 0);
            desTran.localPosition = progress_local_pos;
            UiUtil.SetLabel(Util.GetTrans(desTran, "label_desc"), "(" + m_values[i].ToString("n0") + ")");
            if (i == m_values.Count - 1)
            {
                // The last marker hides its split sprite.
                Util.SetActive(Util.GetTrans(desTran, "split_sp"), false);
            }
        }
        float sliderPercent = CalculateProgressValueRate(cur_value);
        // Any positive value shows at least 1% of the bar.
        if (cur_value > 0 && sliderPercent < 0.01f)
        {
            sliderPercent = 0.01f;
        }

        m_slider.sliderValue = sliderPercent;

        AdjustProgressForegroundPos(sliderPercent);
    }

    /// <summary>
    /// 设置进度条值
    /// </summary>
    /// <param name="value"></param>
    public void SetSliderValue(int value)
    {
        if (!m_has_init)
        {
            Debuger.LogError("You must InitProgress before using!");
            return;
        }
        // Unlike InitProgress, this applies no 1% minimum.
        float sliderPercent = CalculateProgressValueRate(value);
        m_slider.sliderValue = sliderPercent;
        
        AdjustProgressForegroundPos(sliderPercent);
    }

    /// <summary>
    /// 计算Progress中Level所占的百分比
    /// </summary>
    /// <param name="cur_value"></param>
    /// <returns></returns>
    private float CalculateProgressValueRate(long cur_value)
    {
        // Zero or negative values give an empty bar; values at or above the last threshold keep 1
        // and fill it.
        if (cur_value <= 0) 
        {
            return 0;
        }

        float progress_rate = 1f;
        for (int i = 0; i < m_values.Count; i++)
        {
            if (cur_value < m_values[i])
            {
                //由小到大排列
                int _minusval = (i != 0) ? m_values[i - 1] : 0;
                // Whole segments below plus the fraction inside the current one, divided by the
                // count. With thresholds 100, 200, 300, 400 and value 250, i = 2 and the rate is
                // (2 + 50 / 100) / 4 = 0.625.
                progress_rate = 1f * (i + 1f * (cur_value - _minusval) / (m_values[i] - _minusval)) / m_values.Count;
                // The border correction is full in the first segment and shrinks linearly to none
                // in the last. With 4 values and border share 0.05, i = 2 subtracts 0.05 × (1 −
                // 2/3) ≈ 0.017.
                progress_rate -= m_border_offset * (1 - (m_values.Count > 1 ? 1f * i / (m_values.Count - 1) : 0f));
                break;
            }
        }
        progress_rate = progress_rate > 1 ? 1 : progress_rate;
        progress_rate = progress_rate < 0 ? 0 : progress_rate;
        return progress_rate;
    }

    /// <summary>
    /// 根据value调整滑动条进度
    /// </summary>
    /// <param name="rate"></param>
    private void AdjustProgressForegroundPos(float rate)
    {
        // Shifts the foreground right of the background by offset × background width × (1 − rate):
        // a 200 wide background, offset 0.1 and rate 0.5 give +10.
        float length = m_slider.backgroundWidget.width * offset;
        Vector3 desPos = m_slider.backgroundWidget.transform.localPosition;
        desPos.x += length * (1 - rate);
        m_slider.foregroundWidget.transform.localPosition = desPos;
    }
}
