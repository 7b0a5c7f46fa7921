/*
 * Animates a UISlider filling toward a target, optionally wrapping past full several times first.
 * AddProgressAnimation adds wraps and sets the target. ProgressGrowUp advances the value by
 * m_speed per second and resets it to 0 at each full bar until the wraps are used up. It then
 * clamps at the target, clears the counts and fires the finish callback. The change callback fires
 * after every step.
 */
using UnityEngine;

public class ProgressAnimation : MonoBehaviour
{
    public delegate void OnProgressAnimationChange();
    public delegate void OnProgressAnimationFinish();
    public UISlider m_slider;
    public OnProgressAnimationChange onProgressAnimationChange;
    public OnProgressAnimationFinish onProgressAnimationFinish;

    private int m_exceed_count;
    private int m_cur_exceed_count;
    private float m_end_slider;
    private float m_speed;
    private bool m_grow_done;

    void Start()
    {
        m_exceed_count = 0;
        m_cur_exceed_count = 0;
        m_end_slider = 1;
        m_speed = 1;
        m_grow_done = true;
    }

    void Update()
    {

    }

    public void SetSpeed(int speed)
    {
        m_speed = speed;
    }

    /// <summary>
    /// Wraps add up across calls while the target is replaced; AddProgressAnimation(1, 2) fills the
    /// bar twice to wrap and then once more to end at 1.
    /// </summary>
    public void AddProgressAnimation(int end_slider, int exceed_count = 0)
    {
        m_exceed_count += exceed_count;
        m_end_slider = end_slider;
        m_grow_done = false;
    }

    private void ProgressGrowUp()
    {
        if (m_cur_exceed_count < m_exceed_count)
        {
            // At speed 1 a full bar takes one second; any overshoot past 1 is dropped when the
            // value resets to 0.
            m_slider.value += m_speed * Time.deltaTime;
            if (m_slider.value >= 1)
            {
                ++m_cur_exceed_count;
                m_slider.value = 0;
            }
        }
        else
        {
            m_slider.value += m_speed * Time.deltaTime;
            if (m_slider.value >= m_end_slider)
            {
                m_slider.value = m_end_slider;
                m_exceed_count = 0;
                m_cur_exceed_count = 0;
                m_grow_done = true;

                if (onProgressAnimationFinish != null)
                {
                    onProgressAnimationFinish();
                }
            }
        }
        if (onProgressAnimationChange != null)
        {
            onProgressAnimationChange();
        }
    }
}
