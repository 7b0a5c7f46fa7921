/*
 * Detects horizontal swipes. While the object is held, OnDrag adds up the drag deltas. On release,
 * OnPress fires the left or right callback if the total horizontal distance is past the threshold
 * and larger than the vertical distance.
 */
using UnityEngine;

public class LYDrag : MonoBehaviour {
    public EventDelegate.Callback DragLeftCallback;
    public EventDelegate.Callback DragRightCallback;
    public float CanCallBackDistance = 10;
    Vector2 m_detla_pos;

    public void SetCallback(EventDelegate.Callback dragLeft,
                            EventDelegate.Callback dragRight, float can_call_back_distance)
    {
        CanCallBackDistance = can_call_back_distance;
        DragLeftCallback = dragLeft;
        DragRightCallback = dragRight;
    }
    public void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            // Each new press clears the total, so each swipe is judged by itself.
            m_detla_pos = Vector2.zero;
            
        }
        else
        {
            if (m_detla_pos.x < 0)
            {
                // Example: with a threshold of 10, a total of (-15, 4) fires left, but (-15, 20)
                // fires nothing because the vertical distance is larger.
                if ( m_detla_pos.x < -CanCallBackDistance
                     && Mathf.Abs(m_detla_pos.x) > Mathf.Abs(m_detla_pos.y))
                {
                    if (DragLeftCallback != null)
                    {
                        DragLeftCallback();
                    }
                }
            }
            else if(m_detla_pos.x > CanCallBackDistance 
                    && Mathf.Abs(m_detla_pos.x) > Mathf.Abs(m_detla_pos.y))
            {
                if (DragRightCallback != null)
                {
                    DragRightCallback();
                }
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        m_detla_pos += delta;
    }
}
