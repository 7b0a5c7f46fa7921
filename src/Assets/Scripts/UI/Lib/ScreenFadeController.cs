using UnityEngine;

// Put on a camera: fades its picture in from fade_color (fade_in) or out to it, over duration seconds of real time.
// No drawing here: alpha is the overlay's opacity. A finished fade-in removes itself; a fade-out stays dark
// until the next controller on that camera replaces it.
public class ScreenFadeController : MonoBehaviour
{
    public float duration = 0.5f;
    public bool fade_in = true;
    public Color fade_color = Color.black;
    public float alpha = 0f;

    private float m_elapsed = 0f;

    void Start()
    {
        ScreenFadeController[] others = GetComponents<ScreenFadeController>();
        for (int i = 0; i < others.Length; i++)
        {
            if (others[i] != this)
            {
                Destroy(others[i]);
            }
        }
        alpha = fade_in ? 1f : 0f;
    }

    void Update()
    {
        m_elapsed += Time.unscaledDeltaTime;
        float t = duration > 0f ? Mathf.Clamp01(m_elapsed / duration) : 1f;
        alpha = fade_in ? 1f - t : t;
        if (t >= 1f && fade_in)
        {
            Destroy(this);
        }
    }
}
