using UnityEngine;

// Input of a 3D scene camera (main city, dragon feed, path tool), NGUI's UICamera for the scene: every frame it reads the
// first touch (else the left mouse button), casts a ray from this camera through it and reports press, release, click,
// double click and drag of the collider hit at the press, and mouse-wheel scroll.
public class SceneCamera : MonoBehaviour
{
    public delegate void OnScreenResize();
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);
    public delegate void KeyCodeDelegate(GameObject go, KeyCode key);
    public delegate void MoveDelegate(Vector2 delta);

    public VoidDelegate onClick;
    public VoidDelegate onDoubleClick;
    public BoolDelegate onPress;
    public VectorDelegate onDrag;
    public FloatDelegate onScroll;

    // Layers the ray can hit.
    public int eventReceiverMask = -1;
    // Pixels a press must move to become a drag (a drag ends without a click).
    public float dragThreshold = 10f;
    // Seconds between two clicks on one object that make a double click.
    public float doubleClickTime = 0.25f;

    // Screen positions of the touch in the previous and in this frame.
    public Vector2 lastTouchPosition;
    public Vector2 curTouchPosition;
    // Where the last Raycast hit.
    public Vector3 lastWorldPosition;
    // The ray through the touch (updated while it moves).
    public Ray currentRay;

    private GameObject m_hit;
    private GameObject m_pressed;
    private bool m_touching = false;
    private bool m_dragging = false;
    private Vector2 m_press_pos;
    private GameObject m_last_click;
    private float m_last_click_time = -1f;

    private Camera cachedCamera
    {
        get { return GetComponent<Camera>(); }
    }

    // Casts the ray through a screen point; true (and lastWorldPosition set) when a collider is hit.
    public bool Raycast(Vector3 screen_pos)
    {
        m_hit = null;
        Camera cam = cachedCamera;
        if (cam == null)
        {
            return false;
        }
        currentRay = cam.ScreenPointToRay(screen_pos);
        RaycastHit hit;
        if (Physics.Raycast(currentRay, out hit, Mathf.Infinity, eventReceiverMask))
        {
            lastWorldPosition = hit.point;
            m_hit = hit.collider.gameObject;
            return true;
        }
        return false;
    }

    void Update()
    {
        Vector2 pos;
        bool down;
        if (Input.touchCount > 0)
        {
            Touch t = Input.GetTouch(0);
            pos = t.position;
            down = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
        }
        else
        {
            pos = Input.mousePosition;
            down = Input.GetMouseButton(0);
        }

        if (down && !m_touching)
        {
            TouchBegin(pos);
        }
        else if (down)
        {
            TouchMove(pos);
        }
        else if (m_touching)
        {
            TouchEnd(pos);
        }

        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0f && onScroll != null)
        {
            Raycast(Input.mousePosition);
            onScroll(m_hit, scroll);
        }
    }

    private void TouchBegin(Vector2 pos)
    {
        m_touching = true;
        m_dragging = false;
        m_press_pos = pos;
        lastTouchPosition = curTouchPosition = pos;
        Raycast(pos);
        m_pressed = m_hit;
        if (m_pressed != null && onPress != null)
        {
            onPress(m_pressed, true);
        }
    }

    private void TouchMove(Vector2 pos)
    {
        lastTouchPosition = curTouchPosition;
        curTouchPosition = pos;
        Camera cam = cachedCamera;
        if (cam != null)
        {
            currentRay = cam.ScreenPointToRay(pos);
        }
        if (!m_dragging && (pos - m_press_pos).magnitude > dragThreshold)
        {
            m_dragging = true;
        }
        Vector2 delta = curTouchPosition - lastTouchPosition;
        if (m_dragging && delta != Vector2.zero && m_pressed != null && onDrag != null)
        {
            onDrag(m_pressed, delta);
        }
    }

    private void TouchEnd(Vector2 pos)
    {
        TouchMove(pos);
        m_touching = false;
        GameObject go = m_pressed;
        m_pressed = null;
        if (go == null)
        {
            return;
        }
        if (onPress != null)
        {
            onPress(go, false);
        }
        if (m_dragging || go == null)
        {
            return;
        }
        if (onClick != null)
        {
            onClick(go);
        }
        if (go != null && go == m_last_click && Time.unscaledTime - m_last_click_time <= doubleClickTime)
        {
            m_last_click = null;
            if (onDoubleClick != null)
            {
                onDoubleClick(go);
            }
        }
        else
        {
            m_last_click = go;
            m_last_click_time = Time.unscaledTime;
        }
    }
}
