/*
 * Scales a popup window open or closed. An Animator loaded from a prefab animates its own
 * transform, and that scale is copied onto the popup's content. Awake finds the first child named
 * *_pop_page, records that child's children except win_bg ones, and instantiates the animator
 * under this object. If either is missing, the component removes itself. Play calls enable the
 * animator and sample the clip's first frame at once. LateUpdate then copies the animated scale
 * each frame, and open_end or close_end events reaching AnimationEvent restore full scale and run
 * the registered callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopWindowAnimator : MonoBehaviour
{
    private const string ANIMATOR_PATH = @"prefab/ui/pop_window_animator";
    private const string POP_OPEN_STATE_NAME = @"pop_window_open";
    private const string POP_CLOSE_STATE_NAME = @"pop_window_close";
    private const string POP_IDLE_STATE_NAME = @"idle";

    private Animator m_animator;
    private Transform m_pop_trans = null;
    /// <summary>
    /// Children that get scaled; objects named win_bg* keep their own scale.
    /// </summary>
    private List<Transform> m_pop_trans_list = null;
    private AnimationClip m_open_clip, m_close_clip;
    private Action m_open_callback;
    private Action m_close_callback;

    void Awake()
    {
        m_pop_trans_list = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            // Only the first matching child is used.
            if (transform.GetChild(i).name.EndsWith(@"_pop_page"))
            {
                m_pop_trans = transform.GetChild(i);
                for (int j = 0; j < m_pop_trans.childCount; ++j)
                {
                    var trans = m_pop_trans.GetChild(j);
                    if (!trans.name.StartsWith(@"win_bg"))
                    {
                        m_pop_trans_list.Add(trans);
                    }
                }
                break;
            }
        }
        if (m_pop_trans_list.Count == 0)
        {
            Debug.LogError(@"PopWindowAnimator awake can't find *_pop_page");
            Destroy(this);
        }
        else
        {
            var animatorObj = Resources.Load<GameObject>(ANIMATOR_PATH);
            if (animatorObj == null)
            {
                Debug.LogError(@"ButtonAnimator awake can't find animator prefab");
                Destroy(this);
            }
            else
            {
                var animatorTrans = GameObject.Instantiate(animatorObj);
                animatorTrans.name = @"pop_window_animator";
                // Parented here and given this object's layer. The clips animate its own
                // transform, and the animator stays disabled until a play call.
                animatorTrans.transform.parent = transform;
                JALVERIO.SetLayer(transform.gameObject.layer, animatorTrans.transform);

                m_animator = animatorTrans.GetComponent<Animator>();
                // Clips are found by names equal to the state constants; SetFirstFrameScale needs
                // both.
                var animClips = m_animator.runtimeAnimatorController.animationClips;
                for (int i = 0; i < animClips.Length; ++i)
                {
                    if (animClips[i].name.Equals(POP_OPEN_STATE_NAME))
                    {
                        m_open_clip = animClips[i];
                    }
                    else if (animClips[i].name.Equals(POP_CLOSE_STATE_NAME))
                    {
                        m_close_clip = animClips[i];
                    }
                }
                m_animator.enabled = false;
            }
        }
    }

    /// <summary>
    /// Disabling stops the animator, restores full scale and drops both callbacks, so they must be
    /// registered again before the next play.
    /// </summary>
    void OnDisable()
    {
        if (m_animator != null)
            m_animator.enabled = false;
        SetScale(Vector3.one);
        m_open_callback = null;
        m_close_callback = null;
    }
    void LateUpdate()
    {
        // Copied in LateUpdate, after the Animator has written this frame's scale.
        if (m_animator != null && m_animator.enabled)
        {
            var animScale = m_animator.transform.localScale;
            SetScale(animScale);
        }
    }

    public void PlayOpenAnim()
    {
        if (enabled)
        {
            // Plays from time 0, then samples frame 0 at once so the content shows the start scale
            // before the first rendered frame.
            m_animator.enabled = true;
            m_animator.Play(POP_OPEN_STATE_NAME, 0, 0);
            SetFirstFrameScale(@"open");
        }
    }

    public void PlayCloseAnim()
    {
        if (enabled)
        {
            m_animator.enabled = true;
            m_animator.Play(POP_CLOSE_STATE_NAME, 0, 0);
            SetFirstFrameScale(@"close");
        }
    }


    public void RegisterOpenCallback(Action func)
    {
        m_open_callback = func;
    }

    public void RegisterCloseCallback(Action func)
    {
        m_close_callback = func;
    }

    public void AnimationEvent(string name)
    {
        // Accepted only while the animator is in the matching clip, so an open_end arriving after
        // a close has started is ignored.
        if (name.Equals(@"open_end") && m_animator.GetCurrentAnimatorClipInfo(0)[0].clip.name.Equals(POP_OPEN_STATE_NAME))
        {
            SetScale(Vector3.one);
            // The callback runs only when JALVERIO.GetActive reports the pop page active.
            if (m_open_callback != null && JALVERIO.GetActive(m_pop_trans))
            {
                m_open_callback();
            }
        }
        else if (name.Equals(@"close_end") && m_animator.GetCurrentAnimatorClipInfo(0)[0].clip.name.Equals(POP_CLOSE_STATE_NAME))
        {
            SetScale(Vector3.one);
            if (m_close_callback != null && JALVERIO.GetActive(m_pop_trans))
            {
                m_close_callback();
            }
        }
    }

    private void SetScale(Vector3 scale)
    {
        for (int i = 0; i < m_pop_trans_list.Count; ++i)
        {
            m_pop_trans_list[i].localScale = scale;
        }
    }

    private void SetFirstFrameScale(string type)
    {
        if (type.Equals(@"open"))
        {
            m_open_clip.SampleAnimation(m_animator.gameObject, 0);
        }
        else if (type.Equals(@"close"))
        {
            m_close_clip.SampleAnimation(m_animator.gameObject, 0);
        }
        // Sampling moves the animator transform, and its scale is copied to the content right
        // away.
        SetScale(m_animator.transform.localScale);
    }
}
