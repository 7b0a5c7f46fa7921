// Started for JALVERIO; the UI issue completes it.
using UnityEngine;

// A scroll area: its own camera (m_camera_trans, dragged by m_draggable_camera) shows the content inside a viewport
// given by two world corners.
public class LYScrollView : MonoBehaviour
{
    public Transform m_camera_trans;
    public UIDraggableCamera m_draggable_camera;

    protected Vector3 m_viewport_top_left;
    protected Vector3 m_viewport_bottom_right;

    public UIDraggableCamera GetDraggableCamera()
    {
        return m_draggable_camera;
    }

    public virtual void UpdateViewPort(Vector3 top_left, Vector3 bottom_right)
    {
        m_viewport_top_left = top_left;
        m_viewport_bottom_right = bottom_right;
    }

    // Turns the camera's spring (the glide back into bounds) on or off.
    public void SetSpringPosition(bool enable)
    {
        SpringPosition sp = m_camera_trans != null ? m_camera_trans.GetComponent<SpringPosition>() : null;
        if (sp != null)
        {
            sp.enabled = enable;
        }
    }

    // Puts the camera back inside the content at once.
    public void ImmediateConstrain()
    {
        if (m_draggable_camera != null)
        {
            m_draggable_camera.ConstrainToBounds(true);
        }
    }

    // Floating windows over the scroll content follow it here (the UI issue writes them).
    public virtual void UpdateFloatWindowPosition()
    {
    }
}
