/*
 * Draws a slider split into equal segments, one per threshold in m_value_list, places a labelled
 * marker for each threshold under "step_root", and maps a value piecewise so that each segment
 * spans the range from the previous threshold to its own. UpdateView sets up the pool and slider
 * on first use and rebuilds the markers only then or when a new list is given; it always updates
 * the slider position.
 */
using UnityEngine;
using System.Collections.Generic;

public class LYProgressStepBar : MonoBehaviour {

    private LYItemPool  m_item_pool;
    private UISlider m_slider;
    /// <summary>
    /// These three thresholds are used until a caller passes its own list.
    /// </summary>
    private List<long> m_value_list = new List<long>() { 1, 2, 3 };

    public void UpdateView(long slider_value, long[] value_list )
    {
        bool refresh = false;
        if ( m_item_pool == null )
        {
            Init();
            refresh = true;
        }
        // A null list keeps the previous thresholds and skips the rebuild unless this is the first
        // call.
        if ( value_list != null )
        {
            m_value_list.Clear();
            refresh = true;
            for (int i = 0; i < value_list.Length; i++ )
            {
                m_value_list.Add( value_list[i] );
            }
        }
        if (refresh)
        {
            SetValueList();
        }
        SetSliderValue( slider_value );
    }

    void Init()
    {
        m_item_pool = new LYItemPool();
        Transform parent = this.transform.Find( "step_root" );
        m_item_pool.Init( parent );
        m_slider = this.transform.GetComponent<UISlider>();
    }

    /// <summary>
    /// 设置进度条样式
    /// </summary>
    void SetValueList()
    {        
        Transform parent = this.transform.Find( "step_root" );
        //回收态
        for ( int i = 0, max = parent.childCount; i < max; i++  )
        {
            m_item_pool.AddItem( parent.GetChild( i ), false, 100000 );
        }
        // Example: a foreground width of 300 and 3 thresholds give segments of 100 and markers at
        // −50, 50 and 150, the right end of each segment. The division is integer, so the list
        // must not be empty.
        int seg_width = m_slider.foregroundWidget.width / m_value_list.Count;
        int seg_start = -m_slider.foregroundWidget.width / 2 + seg_width;
        //设置
        for (int i = 0, max = m_value_list.Count; i < max; i++ )
        {
            Transform cur = m_item_pool.GetItem( "step_item" );
            cur.localPosition = new Vector3( seg_start + seg_width*i , 0, 0 );
            JALVERIO.SetText( new string[] { "(" + Util.LongValueToCommaString( m_value_list[i] ) + ")" }, cur, "label_desc" );
            // The last marker hides its "split_sp"; every other marker keeps it at x 5.
            if ( i == m_value_list.Count -1 )
            {
                JALVERIO.SetActive( false, cur, "split_sp" );
            }
            else
            {
                Transform split = cur.Find("split_sp");
                if (split != null)
                {
                    split.localPosition = new Vector3(5, 0, 0);
                }
            }
        }
        m_item_pool.SetOtherDeactive();
    }

    /// <summary>
    /// get slider
    /// </summary>
    /// <param name="cur_value"></param>
    void SetSliderValue( long cur_value )
    {
        float slider_value = 1.0f;
        for (int i = 0, max = m_value_list.Count; i < max; i++ )
        {
            // Thresholds are expected in ascending order. With [100,300,600] and a value of 200, i
            // is 1, the segment fraction is (200−100)/(300−100) = 0.5, and 0.5/3 + 1/3 = 0.5.
            // Values at or above the last threshold keep 1.0, and values below 0 clamp to 0.
            if (cur_value < m_value_list[i])
            {
                long start_val = 0;
                if (i > 0)
                {
                    start_val = m_value_list[i - 1];
                }
                slider_value = (float)(((float)(cur_value - start_val)) / (m_value_list[i] - start_val)) / m_value_list.Count + (float)(i) / m_value_list.Count;
                break;
            }
        }
        m_slider.sliderValue = Mathf.Clamp01(slider_value);
    }
}
