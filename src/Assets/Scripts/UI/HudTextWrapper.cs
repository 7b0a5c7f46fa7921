using UnityEngine;

// One kind of floating battle text (skill name, damage, cure...) over a summoner: a HUDText on the same object.
// While the battle's time stands still (feature camera) the text follows real time, at the given speed.
public class HudTextWrapper : MonoBehaviour
{
    public Color color = Color.white;
    public float stay_duration = 0.5f;     // a plain value: nothing in src pins it

    private HUDText m_hud_text;
    private bool m_ignore_time_scale;
    private float m_speed = 1f;

    void Awake()
    {
        m_hud_text = GetComponent<HUDText>();
    }

    public void ShowText(string icon, string text)
    {
        float stay = m_ignore_time_scale ? stay_duration / Mathf.Max(m_speed, 0.01f) : stay_duration;
        m_hud_text.Add(icon, text, color, stay);
    }

    public void IgnoreTimeScale(bool ignore)
    {
        m_ignore_time_scale = ignore;
    }

    public void SetSpeed(float speed)
    {
        m_speed = speed;
    }
}
