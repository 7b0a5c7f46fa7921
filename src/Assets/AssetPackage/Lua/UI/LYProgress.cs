/*
 * Shows two UISliders, "progress_before" and "progress_after": the first shows the current
 * fraction of max_val and the second shows the fraction after the gain, or is empty when the gain
 * is not positive.
 */
using UnityEngine;
/// <summary>
/// 进度条控件
/// </summary>
public class LYProgress : MonoBehaviour
{
    Transform progress_before;

    Transform progress_after;

    public void UpdateView(int cur_val, int max_val, int gain_val)
    {
        progress_before = this.transform.Find("progress_before");
        progress_after = this.transform.Find("progress_after");
        if (gain_val > 0)
        {
            UISlider slider_before = progress_before.GetComponent<UISlider>();
            // Example: cur 30, max 100 and gain 20 give 0.3 and 0.5. A gain of zero or less
            // empties the second slider.
            slider_before.value = (float)((cur_val * 1.0) / max_val);
            UISlider slider_after = progress_after.GetComponent<UISlider>();
            slider_after.value = (float)(((gain_val + cur_val) * 1.0) / max_val);
        }
        else
        {
            UISlider slider_before = progress_before.GetComponent<UISlider>();
            slider_before.value = (float)((cur_val * 1.0) / max_val);
            UISlider slider_after = progress_after.GetComponent<UISlider>();
            slider_after.value = 0;
        }
    }
}
