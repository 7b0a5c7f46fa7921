// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenScale, TweenPosition, TweenVolume) and SpringPosition (plug-in not available).
// Driven by Update with the game clock (unscaled when ignoreTimeScale), they really move their value.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public Style style;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float m_factor, m_wait;
    int m_dir = 1;
    bool m_started;

    public float tweenFactor { get { return m_factor; } set { m_factor = Mathf.Clamp01(value); } }

    // Adds (or reuses) the tween on go and restarts it from the beginning, forward, once.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.m_started = false;
        comp.m_factor = 0f;
        comp.m_dir = 1;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
        comp.enabled = true;
        return comp;
    }

    // A zero duration ends at once.
    protected static T Finish<T>(T comp) where T : UITweener
    {
        if (comp.duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }

    void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!m_started)
        {
            m_started = true;
            m_wait = delay;
        }
        if (m_wait > 0f)
        {
            m_wait -= dt;
            return;
        }
        m_factor += (duration > 0f ? dt / duration : 1f) * m_dir;
        if (style == Style.Loop && m_factor > 1f)
        {
            m_factor -= Mathf.Floor(m_factor);
        }
        else if (style == Style.PingPong && (m_factor > 1f || m_factor < 0f))
        {
            m_factor = m_factor > 1f ? 2f - m_factor : -m_factor;
            m_dir = -m_dir;
        }
        if (style == Style.Once && (m_factor > 1f || m_factor < 0f))
        {
            m_factor = Mathf.Clamp01(m_factor);
            Sample(m_factor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
        {
            Sample(m_factor, false);
        }
    }

    public void Sample(float factor, bool isFinished)
    {
        // There is no easing method here, so only animationCurve reshapes the factor. NGUI's
        // UITweener first applies its method (linear, ease in, ease out and so on) and then the
        // curve.
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(factor) : factor, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Play(bool forward)
    {
        m_dir = forward ? 1 : -1;
        // Nothing moves until the next Update here, while NGUI's Play runs one Update at once.
        if (!enabled)
        {
            m_started = false;
            enabled = true;
        }
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    public void ResetToBeginning()
    {
        m_started = false;
        m_factor = m_dir < 0 ? 1f : 0f;
        Sample(m_factor, false);
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }
}

// Fades the UIRect (widget or panel) on its object or below it, else a SpriteRenderer.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get
        {
            UIRect rect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>();
            SpriteRenderer sr = rect == null ? GetComponent<SpriteRenderer>() : null;
            return rect != null ? rect.alpha : sr != null ? sr.color.a : 1f;
        }
        set
        {
            UIRect rect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>();
            if (rect != null)
            {
                rect.alpha = value;
                return;
            }
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                Color c = sr.color;
                c.a = value;
                sr.color = c;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        return Finish(comp);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localScale = from * (1f - factor) + to * factor;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = go.transform.localScale;
        comp.to = scale;
        return Finish(comp);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Vector3 p = from * (1f - factor) + to * factor;
        if (worldSpace)
        {
            transform.position = p;
        }
        else
        {
            transform.localPosition = p;
        }
    }
}

public class TweenVolume : UITweener
{
    public float from = 1f;
    public float to = 1f;
    AudioSource m_source;

    public AudioSource audioSource
    {
        get { return m_source != null ? m_source : (m_source = GetComponent<AudioSource>()); }
        set { m_source = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (audioSource != null)
        {
            audioSource.volume = Mathf.Lerp(from, to, factor);
        }
    }
}

// Springs its object toward target (frame-rate independent), then disables itself and calls onFinished.
public class SpringPosition : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public bool worldSpace;
    public bool ignoreTimeScale;
    public OnFinished onFinished;
    float m_threshold;

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPosition>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.m_threshold = 0f;
        sp.enabled = true;
        return sp;
    }

    // Eases from toward to: each millisecond closes strength/1000 of the gap.
    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        // This is the closed form of NGUI's per-millisecond loop, but the milliseconds are not
        // rounded. Strength 10 over 0.0166 s gives t = 1 − 0.99^16.6 ≈ 0.154, where NGUI's 17
        // whole steps give about 0.157.
        float t = 1f - (float)System.Math.Pow(Mathf.Clamp01(1f - 0.001f * strength), Mathf.Min(deltaTime, 1f) * 1000f);
        return from + (to - from) * t;
    }

    void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        Vector3 pos = worldSpace ? transform.position : transform.localPosition;
        if (m_threshold == 0f)
        {
            m_threshold = Mathf.Max((target - pos).sqrMagnitude * 0.001f, 1e-8f);
        }
        pos = SpringLerp(pos, target, strength, dt);
        bool done = (target - pos).sqrMagnitude < m_threshold;
        if (done)
        {
            pos = target;
        }
        if (worldSpace)
        {
            transform.position = pos;
        }
        else
        {
            transform.localPosition = pos;
        }
        if (done)
        {
            enabled = false;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
}
