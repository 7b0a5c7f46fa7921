using UnityEngine;

// Put on a camera: its viewport is the screen rectangle between two UI nodes (topLeft, bottomRight) as sourceCamera sees them.
public class LYViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;

    private Camera m_camera;

    public void Init()
    {
        m_camera = GetComponent<Camera>();
        UpdateRect();
    }

    void LateUpdate()
    {
        UpdateRect();
    }

    private void UpdateRect()
    {
        if (m_camera == null || sourceCamera == null || topLeft == null || bottomRight == null)
        {
            return;
        }
        Vector3 tl = sourceCamera.WorldToViewportPoint(topLeft.position);
        Vector3 br = sourceCamera.WorldToViewportPoint(bottomRight.position);
        float x = Mathf.Clamp01(Mathf.Min(tl.x, br.x));
        float y = Mathf.Clamp01(Mathf.Min(tl.y, br.y));
        float w = Mathf.Clamp01(Mathf.Max(tl.x, br.x)) - x;
        float h = Mathf.Clamp01(Mathf.Max(tl.y, br.y)) - y;
        m_camera.rect = new Rect(x, y, w, h);
    }
}
