// Stand-in for NGUI's controls: UISlider, UIToggle, UIInput, UIButtonColor, UIButton, UIPlayTween (plug-in not available).
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public Transform thumb;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    float m_value = 1f;

    // 0..1; a change runs onChange and fills a Filled foreground sprite.
    public float value
    {
        get { return m_value; }
        set
        {
            value = Mathf.Clamp01(value);
            if (m_value == value)
            {
                return;
            }
            m_value = value;
            UIBasicSprite fg = foregroundWidget as UIBasicSprite;
            if (fg != null && fg.type == UIBasicSprite.Type.Filled)
            {
                fg.fillAmount = value;
            }
            EventDelegate.Execute(onChange);
        }
    }

    public float sliderValue { get { return value; } set { this.value = value; } }
}

// On click it flips its value; turning one on turns off the others of the same group (group 0 = no group), and the one on stays on.
public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> s_list = new List<UIToggle>();

    public int group;
    public bool instantTween;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool m_value;

    public bool value
    {
        get { return m_value; }
        set
        {
            if (m_value == value || !value && group != 0 && !s_list.Exists(t => t != this && t.group == group && t.m_value))
            {
                return;
            }
            m_value = value;
            if (value && group != 0)
            {
                foreach (UIToggle t in s_list.ToArray())
                {
                    if (t != this && t.group == group && t.m_value)
                    {
                        t.m_value = false;
                        EventDelegate.Execute(t.onChange);
                    }
                }
            }
            EventDelegate.Execute(onChange);
        }
    }

    void OnEnable()
    {
        s_list.Add(this);
    }

    void OnDisable()
    {
        s_list.Remove(this);
    }

    void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }
}

// Holds the typed text; the host types by setting value and ends with Submit(). Taps run onTouch, selection runs onSelect.
public class UIInput : MonoBehaviour
{
    public int characterLimit;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onCancel = new List<EventDelegate>();
    // The project's own additions.
    public List<EventDelegate> onTouch = new List<EventDelegate>();
    public List<EventDelegate> onSelect = new List<EventDelegate>();
    public bool selectAllTextOnFocus = true;
    public bool userHideInput;
    string m_value = "";

    public string value
    {
        get { return m_value; }
        set
        {
            value = value ?? "";
            if (characterLimit > 0 && value.Length > characterLimit)
            {
                value = value.Substring(0, characterLimit);
            }
            if (m_value != value)
            {
                m_value = value;
                // the input shows its text in its label (the first one on or below it)
                UILabel label = GetComponentInChildren<UILabel>(true);
                if (label != null)
                {
                    label.text = value;
                }
                Run(onChange);
            }
        }
    }

    public bool isSelected
    {
        get { return UICamera.selectedObject == gameObject; }
        set
        {
            if (value)
            {
                UICamera.selectedObject = gameObject;
            }
            else if (isSelected)
            {
                UICamera.selectedObject = null;
            }
        }
    }

    // The project's own addition: there is no native edit box here.
    public void SetNativeInputText(string text)
    {
    }

    public void OnClick()
    {
        Run(onTouch);
        isSelected = true;
    }

    void OnSelect(bool selected)
    {
        if (selected)
        {
            Run(onSelect);
        }
    }

    public void Submit()
    {
        Run(onSubmit);
    }

    void Run(List<EventDelegate> list)
    {
        EventDelegate.Execute(list);
    }
}

// Tints its target widget with the pressed colour while pressed.
public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    // Plain picks (nothing in src pins them).
    public Color hover = Color.white;
    public Color pressed = Color.gray;
    public Color defaultColor = Color.white;
    bool m_init;

    UIWidget Target()
    {
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        UIWidget w = go.GetComponent<UIWidget>();
        if (w != null && !m_init)
        {
            m_init = true;
            defaultColor = w.color;
        }
        return w;
    }

    void Start()
    {
        Target();
    }

    void OnPress(bool isPressed)
    {
        UIWidget w = Target();
        if (enabled && w != null)
        {
            w.color = isPressed ? pressed : defaultColor;
        }
    }
}

public class UIButton : UIButtonColor
{
}

// Plays the active tweens on tweenTarget (and its children) forward or back; onFinished runs when they are all done,
// then tweenTarget is disabled when disableWhenFinished names the direction played.
public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;
    public bool includeChildren = true;
    public AnimationOrTween.DisableCondition disableWhenFinished = AnimationOrTween.DisableCondition.DoNotDisable;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    int m_active;
    bool m_forward;

    public void Play(bool forward)
    {
        m_forward = forward;
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
        m_active = tweens.Length;
        if (m_active == 0)
        {
            Finished();
        }
        foreach (UITweener tw in tweens)
        {
            EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
            tw.Play(forward);
        }
    }

    void OnTweenFinished()
    {
        if (--m_active == 0)
        {
            Finished();
        }
    }

    void Finished()
    {
        EventDelegate.Execute(onFinished);
        if ((int)disableWhenFinished == (m_forward ? 1 : -1))
        {
            (tweenTarget != null ? tweenTarget : gameObject).SetActive(false);
        }
    }
}

namespace AnimationOrTween
{
    public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 }
}
