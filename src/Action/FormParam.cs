using UnityEngine;

// One field of a Form: its key (the node's name when m_key is empty) and the value of the widget on it.
public class FormParam : MonoBehaviour
{
    public string m_key = string.Empty;

    public string ParamKey()
    {
        return string.IsNullOrEmpty(m_key) ? gameObject.name : m_key;
    }

    // An input's text, a toggle's state, a slider's value or a label's text (in that order); null without a widget.
    public object ParamValue()
    {
        UIInput input = GetComponent<UIInput>();
        if (input != null)
        {
            return input.value;
        }
        UIToggle toggle = GetComponent<UIToggle>();
        if (toggle != null)
        {
            return toggle.value;
        }
        UISlider slider = GetComponent<UISlider>();
        if (slider != null)
        {
            return slider.value;
        }
        UILabel label = GetComponent<UILabel>();
        return label != null ? label.text : null;
    }
}
