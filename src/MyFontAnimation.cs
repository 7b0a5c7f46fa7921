/*
 * Plays a zoom-in, text-cycling, zoom-out effect on a UILabel with DOTween, then restores the
 * label and removes itself. AdjustLabelFont saves the label's layout, sets the target font size
 * and shrinks the scale so the text looks like the start size. It tweens up to full scale, shows
 * each string of the list in turn over the text duration, and tweens back down. Last it restores
 * everything and calls animationOver once. If disabled mid-play, OnDisable puts the saved layout
 * back, and OnEnable restarts the sequence.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MyFontAnimation : MonoBehaviour
{
    public UILabel m_label;
    public int m_from_font = 16;
    public int m_to_font = 48;
    public float m_font_duration = 1;
    public List<string> m_text_list = new List<string>();
    public float m_text_duration = 1;
    /// <summary>
    /// Fires once at the end, or straight from Play when no label is set, and is cleared after
    /// firing.
    /// </summary>
    public AnimationOver animationOver;

    /// <summary>
    /// True from the start of AdjustLabelFont until its final restore; it decides whether OnEnable
    /// restarts and OnDisable restores.
    /// </summary>
    private bool m_playing = false;
    private Tween m_tween;
    /// <summary>
    /// Label state copied when playing began; OnDisable uses these to undo an interrupted run.
    /// </summary>
    private UILabel.Overflow m_saved_over;
    private Vector2 m_saved_size;
    private Vector3 m_saved_scale;
    private int m_saved_font;
    private UIWidget.Pivot m_saved_pivot;
    private Vector3 m_saved_pos;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Only sets parameters; Play must be called separately.
    /// </summary>
    public void Init(UILabel label, int from_font, int to_font, float duration, List<string> text_list,float text_duration)
    {
        m_label = label;
        m_from_font = from_font;
        m_to_font = to_font;
        m_font_duration = duration;
        m_text_list = text_list;
        m_text_duration = text_duration;
    }

    private void UnInit()
    {
        m_label = null;
        m_from_font = 16;
        m_to_font = 48;
        m_font_duration = 1;
        m_text_list = new List<string>();
        m_text_duration = 1;
        animationOver = null;
    }

    /// <summary>
    /// Without a label nothing animates, but the callback still fires once.
    /// </summary>
    public void Play()
    {
        if (m_label != null)
        {
            StartCoroutine(AdjustLabelFont());
        }
        else
        {
            if (animationOver != null)
            {
                animationOver();
                animationOver = null;
            }
        }
    }

    void OnEnable()
    {
        // Forces scale 1 first, so a restarted run saves 1 as the scale to restore.
        if (m_label != null) m_label.transform.localScale = Vector3.one;
        StopAllCoroutines();
        // Restarts the whole sequence from the beginning rather than resuming.
        if (m_playing) StartCoroutine(AdjustLabelFont());
    }

    void OnDisable()
    {
        if (m_label != null) m_label.transform.localScale = Vector3.one;
        StopAllCoroutines();
        // Interrupted mid-play: kills the tween and puts back the saved layout. m_playing stays
        // true, so the next OnEnable restarts.
        if (m_playing)
        {
            if (m_tween != null) m_tween.Kill();
            if (m_label != null)
            {
                m_label.width = (int)m_saved_size.x;
                m_label.height = (int)m_saved_size.y;
                m_label.overflowMethod = m_saved_over;
                m_label.transform.localScale = m_saved_scale;
                m_label.fontSize = m_saved_font;
                m_label.pivot = m_saved_pivot;
                m_label.transform.localPosition = m_saved_pos;
            }
        }
    }

    void OnDestroy()
    {
        if (m_label != null) m_label.transform.localScale = Vector3.one;
        StopAllCoroutines();
    }

    IEnumerator AdjustLabelFont()
    {
        // These locals serve the normal end of this run; the m_saved copies serve OnDisable.
        UILabel.Overflow over = m_label.overflowMethod;
        Vector2 size = m_label.localSize;
        Vector3 local_scale = m_label.transform.localScale;
        int font_size = m_label.fontSize;
        UIWidget.Pivot pivot = m_label.pivot;
        Vector3 local_pos = m_label.transform.localPosition;
        m_saved_over = over;
        m_saved_size = size;
        m_saved_scale = local_scale;
        m_saved_font = font_size;
        m_saved_pivot = pivot;
        m_saved_pos = local_pos;
        m_playing = true;

        // ResizeFreely lets the label grow with the larger font, and the center pivot keeps
        // scaling centered.
        m_label.overflowMethod = UILabel.Overflow.ResizeFreely;
        m_label.pivot = UIWidget.Pivot.Center;

        m_label.fontSize = m_to_font;
        // Starting scale that makes the target font look like the start font: 16 / 48 ≈ 0.333, so
        // a 48 px font at that scale appears 16 px.
        float adjust_time = (float)m_from_font / m_to_font;
        m_label.transform.localScale = new Vector3(adjust_time, adjust_time, adjust_time);

        Tween tween = m_label.transform.DOScale(Vector3.one, m_font_duration);
        m_tween = tween;

        // Waits the tween's duration rather than for its completion.
        yield return new WaitForSeconds(m_font_duration);

        float start_time = Time.realtimeSinceStartup;
        if (m_text_list.Count > 0)
        {
            int i = 0;
            while (i < m_text_list.Count)
            {
                m_label.text = m_text_list[i];
                yield return new WaitForEndOfFrame();
                // The index follows elapsed real time, not frames: with 4 strings over 1 second,
                // 0.6 s gives floor(0.6 / 1 × 4) = 2. Long frames can skip strings, and the loop
                // ends once the duration has passed.
                i = Mathf.FloorToInt((Time.realtimeSinceStartup - start_time) / m_text_duration * m_text_list.Count);
            }
            // Leaves the last string showing even if the loop skipped it.
            m_label.text = m_text_list[m_text_list.Count - 1];
        }

        m_label.transform.localScale = Vector3.one;
        // Reverse zoom, from full scale back to the small starting scale over the same duration.
        tween = m_label.transform.DOScale(new Vector3(adjust_time, adjust_time, adjust_time), m_font_duration);
        m_tween = tween;
        // Once shrunk, sets scale 1 with the start font size, which looks the same.
        tween.OnComplete(()=>
        {
            m_label.transform.localScale = Vector3.one;
            m_label.fontSize = m_from_font;
        });

        yield return new WaitForSeconds(m_font_duration);

        // Restores the state captured at the start of this run.
        m_label.width = (int)size.x;
        m_label.height = (int)size.y;
        m_label.overflowMethod = over;
        m_label.transform.localScale = local_scale;
        m_label.fontSize = font_size;
        m_label.pivot = pivot;
        m_label.transform.localPosition = local_pos;
        m_playing = false;

        if (animationOver != null)
        {
            animationOver();
            animationOver = null;
        }

        // The component removes itself after one run, so another play needs a new instance.
        Destroy(this);
    }

    /// <summary>
    /// 动画结束后的回调
    /// </summary>
    public delegate void AnimationOver();
}
