using UnityEngine;

// Dev menu overlay: frames per second, counted over half a second of real time.
public class ShowFPS : MonoBehaviour
{
    private const float INTERVAL = 0.5f;
    private float m_last_time;
    private int m_frames;
    private float m_fps;

    void OnEnable()
    {
        m_last_time = Time.realtimeSinceStartup;
        m_frames = 0;
    }

    void Update()
    {
        m_frames++;
        float now = Time.realtimeSinceStartup;
        if (now - m_last_time >= INTERVAL)
        {
            m_fps = m_frames / (now - m_last_time);
            m_frames = 0;
            m_last_time = now;
        }
    }

    void OnGUI()
    {
        GUI.Label(new Rect(10, 10, 200, 20), "FPS: " + m_fps.ToString("f1"));
    }
}
