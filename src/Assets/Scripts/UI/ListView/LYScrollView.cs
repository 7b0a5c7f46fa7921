using System;
using System.Collections;
using UnityEngine;

// A scroll area: its own camera (m_camera_trans, dragged by m_draggable_camera) shows the content under m_objects_panel_trans
// inside a viewport given by two world corners (or, until RenderUtil gives them, by the RenderContainer of this node).
// The camera and the objects panel share one parent; the content sits 3000 * m_offset_index to the right of the viewport so that
// only the scroll camera sees it. Drags reach the camera through a UIDragCamera on m_box_collider.
public class LYScrollView : MonoBehaviour
{
    public enum ScrollDirction
    {
        Horizontal,
        Vertical,
    }

    public ScrollDirction m_dirction = ScrollDirction.Vertical;
    // Content laid out from the top (left) when true, from the bottom (right) when false.
    public bool m_drag_forward = true;
    public int m_offset_index = 1;
    public Transform m_camera_trans;
    public Transform m_objects_panel_trans;
    public BoxCollider m_box_collider;
    public UIDraggableCamera m_draggable_camera;
    // Optional: a thumb widget along the right (bottom) edge of the view, and a node kept over a node of the content.
    public UIWidget m_scroll_bar;
    public Transform m_float_window;
    public Transform m_float_target;

    protected bool m_can_preview_trans;
    protected bool m_move_objects_panel = true;
    protected bool m_start_time;
    protected float m_stop_scroll_time;
    protected Vector3 m_last_camera_pos;

    // Seconds the view rests before the scroll bar hides (plain pick; nothing in src pins it).
    private const float c_scroll_bar_hide_time = 1f;
    private bool m_has_viewport;
    private Vector3 m_viewport_top_left;
    private Vector3 m_viewport_bottom_right;
    private bool m_pressed;
    private bool m_pulled_out;
    private int m_pull_distance = 50;
    private Action m_cb_in_offset;
    private Action m_cb_out_offset;
    private Action m_cb_refresh;

    public virtual void Start()
    {
        if (m_draggable_camera == null && m_camera_trans != null)
        {
            m_draggable_camera = m_camera_trans.GetComponent<UIDraggableCamera>();
        }
        if (m_box_collider == null)
        {
            m_box_collider = GetComponent<BoxCollider>();
        }
        if (m_draggable_camera != null)
        {
            m_draggable_camera.scale = m_dirction == ScrollDirction.Vertical ? new Vector2(0, 1) : new Vector2(1, 0);
            m_draggable_camera.onCalculateBounds = GetObjectsPanelBounds;
            m_draggable_camera.onPress += OnCameraPress;
            m_draggable_camera.onDrag += OnCameraDrag;
        }
        if (m_box_collider != null && m_box_collider.GetComponent<UIDragCamera>() == null)
        {
            m_box_collider.gameObject.AddComponent<UIDragCamera>().draggableCamera = m_draggable_camera;
        }
        ApplyViewport();
        m_last_camera_pos = m_camera_trans.localPosition;
    }

    protected virtual void LateUpdate()
    {
        if (Vector3.SqrMagnitude(m_last_camera_pos - m_camera_trans.localPosition) >= 1)
        {
            m_start_time = false;
            SetScrollBarState(true);
            UpdateFloatWindowPosition();
            UpdateScrollBarPosition();
            m_last_camera_pos = m_camera_trans.localPosition;
        }
        else if (!m_start_time)
        {
            m_start_time = true;
            m_stop_scroll_time = 0;
            StopCoroutine("CaculateScrollStopTime");
            StartCoroutine("CaculateScrollStopTime");
        }
        OnUpdate();
    }

    // Puts the camera (and, when m_move_objects_panel, the content) at the start of the content.
    public virtual void UpdateView(bool re_position)
    {
        m_start_time = false;
        SetScrollBarState(true);
        SetSpringPosition(false);
        if (re_position)
        {
            m_camera_trans.localPosition = ViewportCenter() + new Vector3(3000f * m_offset_index, 0);
            if (m_move_objects_panel)
            {
                m_objects_panel_trans.localPosition = m_camera_trans.localPosition;
            }
        }
        ImmediateConstrain();
        UpdateScrollBarLengthAndPosition();
        UpdateScrollBar();
        m_can_preview_trans = true;
    }

    public virtual bool CanPreviewTrans()
    {
        return m_can_preview_trans;
    }

    // Scrolls until the named node of the content is in view (at once, or by spring and then finished()).
    public virtual bool PreviewTrans(string trans_name, bool immediate, Action finished)
    {
        Transform target = JALVERIO.FindTrans(m_objects_panel_trans, trans_name);
        if (target == null)
        {
            return false;
        }
        SetSpringPosition(false);
        Vector3 old_pos = m_camera_trans.localPosition;
        Vector3 target_pos = m_camera_trans.parent.InverseTransformPoint(target.position);
        Vector3 new_pos = old_pos;
        if (m_dirction == ScrollDirction.Vertical)
        {
            new_pos.y = target_pos.y;
        }
        else
        {
            new_pos.x = target_pos.x;
        }
        m_camera_trans.localPosition = new_pos;
        ImmediateConstrain();
        if (!immediate)
        {
            Vector3 world_pos = m_camera_trans.position;
            m_camera_trans.localPosition = old_pos;
            SpringPosition sp = SpringPosition.Begin(m_camera_trans.gameObject, world_pos, 13f);
            sp.ignoreTimeScale = true;
            sp.worldSpace = true;
            if (finished != null)
            {
                sp.onFinished = () => finished();
            }
        }
        return true;
    }

    public UIDraggableCamera GetDraggableCamera()
    {
        return m_draggable_camera;
    }

    public virtual void UpdateViewPort(Vector3 top_left, Vector3 bottom_right)
    {
        m_has_viewport = true;
        m_viewport_top_left = top_left;
        m_viewport_bottom_right = bottom_right;
        ApplyViewport();
    }

    // Pull-to-refresh: pulling the start of the content more than distance into the view calls cb_out_offset, pushing it back
    // cb_in_offset; letting go while pulled out calls cb_refresh.
    public void SetDragCallback(Action cb_in_offset, Action cb_out_offset, Action cb_refresh, int distance)
    {
        m_cb_in_offset = cb_in_offset;
        m_cb_out_offset = cb_out_offset;
        m_cb_refresh = cb_refresh;
        m_pull_distance = distance;
    }

    // Turns the camera's spring (the glide back into bounds or to a previewed node) on or off.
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
            m_draggable_camera.CalculateBounds();
            m_draggable_camera.ConstrainToBounds(true);
        }
    }

    // Keeps m_float_window over m_float_target as the content scrolls (the scroll camera shows the content at its own scale).
    public virtual void UpdateFloatWindowPosition()
    {
        if (m_float_window == null || m_float_target == null || m_camera_trans == null)
        {
            return;
        }
        m_float_window.position = ViewportWorldCenter() + (m_float_target.position - m_camera_trans.position);
    }

    // The viewport's middle and size in the space of the camera's parent.
    protected Vector3 ViewportCenter()
    {
        return m_camera_trans.parent.InverseTransformPoint(ViewportWorldCenter());
    }

    protected Vector3 ViewportSize()
    {
        Vector3 tl, br;
        ViewportCorners(out tl, out br);
        Vector3 size = m_camera_trans.parent.InverseTransformPoint(br) - m_camera_trans.parent.InverseTransformPoint(tl);
        return new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), 0);
    }

    // Bounds of the content in the space of the camera's parent.
    protected virtual Bounds GetObjectsPanelBounds()
    {
        return NGUIMath.CalculateRelativeWidgetBounds(m_objects_panel_trans.parent, m_objects_panel_trans);
    }

    protected void SetScrollBarState(bool show)
    {
        if (m_scroll_bar != null)
        {
            NGUITools.SetActiveSelf(m_scroll_bar.gameObject, show && ContentLength() > ViewLength());
        }
    }

    // The thumb's length is the seen part of the content.
    protected void UpdateScrollBarLengthAndPosition()
    {
        if (m_scroll_bar == null)
        {
            return;
        }
        float content = ContentLength(), view = ViewLength();
        int length = Mathf.RoundToInt(content > view ? view * view / content : view);
        if (m_dirction == ScrollDirction.Vertical)
        {
            m_scroll_bar.height = length;
        }
        else
        {
            m_scroll_bar.width = length;
        }
        UpdateScrollBarPosition();
    }

    // The thumb runs along the view's edge as far as the view is into the content.
    protected void UpdateScrollBarPosition()
    {
        if (m_scroll_bar == null)
        {
            return;
        }
        Bounds b = GetObjectsPanelBounds();
        Vector3 view = ViewportSize(), cam = m_camera_trans.localPosition;
        bool vertical = m_dirction == ScrollDirction.Vertical;
        float content = ContentLength(), length = ViewLength();
        float gone = vertical ? b.max.y - (cam.y + view.y / 2) : cam.x - view.x / 2 - b.min.x;
        float progress = content > length ? Mathf.Clamp01(gone / (content - length)) : 0f;
        float bar = vertical ? m_scroll_bar.height : m_scroll_bar.width;
        float run = (length - bar) * progress + bar / 2 - length / 2;
        Vector3 local = vertical ? new Vector3(view.x / 2 - m_scroll_bar.width / 2f, -run) : new Vector3(run, -view.y / 2 + m_scroll_bar.height / 2f);
        Transform parent = m_camera_trans.parent;
        m_scroll_bar.transform.position = ViewportWorldCenter() + parent.TransformPoint(local) - parent.position;
    }

    // Content that fits the view needs no scroll bar.
    protected void UpdateScrollBar()
    {
        if (m_scroll_bar != null && m_scroll_bar.gameObject.activeSelf && ContentLength() <= ViewLength())
        {
            NGUITools.SetActiveSelf(m_scroll_bar.gameObject, false);
        }
    }

    // A resting view whose content changed under it glides back inside.
    protected void OnUpdate()
    {
        SpringPosition sp = m_camera_trans.GetComponent<SpringPosition>();
        if (m_pressed || m_draggable_camera == null || sp != null && sp.enabled)
        {
            return;
        }
        m_draggable_camera.CalculateBounds();
        if (m_draggable_camera.GetCameraOffset().sqrMagnitude > 1f)
        {
            m_draggable_camera.ConstrainToBounds(false);
        }
    }

    // Hides the scroll bar once the view has rested for c_scroll_bar_hide_time.
    private IEnumerator CaculateScrollStopTime()
    {
        while (m_stop_scroll_time < c_scroll_bar_hide_time)
        {
            yield return null;
            m_stop_scroll_time += Time.unscaledDeltaTime;
        }
        SetScrollBarState(false);
    }

    private void OnCameraPress(bool pressed)
    {
        m_pressed = pressed;
        if (!pressed && m_pulled_out)
        {
            m_pulled_out = false;
            if (m_cb_refresh != null)
            {
                m_cb_refresh();
            }
        }
    }

    private void OnCameraDrag()
    {
        Vector3 offset = m_draggable_camera.GetCameraOffset();
        float pull = m_dirction == ScrollDirction.Vertical ? offset.y : -offset.x;
        if (!m_drag_forward)
        {
            pull = m_dirction == ScrollDirction.Vertical ? -offset.y : offset.x;
        }
        bool out_now = pull > m_pull_distance;
        if (out_now != m_pulled_out)
        {
            m_pulled_out = out_now;
            Action cb = out_now ? m_cb_out_offset : m_cb_in_offset;
            if (cb != null)
            {
                cb();
            }
        }
    }

    private float ContentLength()
    {
        Vector3 size = GetObjectsPanelBounds().size;
        return m_dirction == ScrollDirction.Vertical ? size.y : size.x;
    }

    private float ViewLength()
    {
        Vector3 size = ViewportSize();
        return m_dirction == ScrollDirction.Vertical ? size.y : size.x;
    }

    private void ViewportCorners(out Vector3 tl, out Vector3 br)
    {
        if (m_has_viewport)
        {
            tl = m_viewport_top_left;
            br = m_viewport_bottom_right;
            return;
        }
        RenderContainer rc = GetComponent<RenderContainer>();
        Vector2 size = rc != null ? rc.m_size : Vector2.zero;
        tl = transform.TransformPoint(new Vector3(-size.x / 2, size.y / 2, 0));
        br = transform.TransformPoint(new Vector3(size.x / 2, -size.y / 2, 0));
    }

    private Vector3 ViewportWorldCenter()
    {
        Vector3 tl, br;
        ViewportCorners(out tl, out br);
        return (tl + br) / 2;
    }

    // Fits the drag collider to the viewport and makes the scroll camera show it at the content's scale: orthographic size from
    // the viewport's world height, screen rectangle as the UI camera that sees this node shows the viewport.
    private void ApplyViewport()
    {
        Vector3 tl, br;
        ViewportCorners(out tl, out br);
        if (m_box_collider != null)
        {
            Transform box = m_box_collider.transform;
            Vector3 size = box.InverseTransformPoint(br) - box.InverseTransformPoint(tl);
            m_box_collider.center = box.InverseTransformPoint((tl + br) / 2);
            m_box_collider.size = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), 0);
        }
        Camera cam = m_camera_trans != null ? m_camera_trans.GetComponent<Camera>() : null;
        float height = Mathf.Abs(tl.y - br.y), width = Mathf.Abs(br.x - tl.x);
        if (cam == null || height <= 0 || width <= 0)
        {
            return;
        }
        cam.orthographic = true;
        cam.orthographicSize = height / 2;
        Camera source = null;
        foreach (Camera c in Camera.allCameras)
        {
            if (c != cam && c.GetComponent<UIDraggableCamera>() == null && (c.cullingMask & (1 << gameObject.layer)) != 0
                && (source == null || c.depth > source.depth))
            {
                source = c;
            }
        }
        if (source != null)
        {
            Vector3 a = source.WorldToViewportPoint(tl), b = source.WorldToViewportPoint(br);
            cam.rect = new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }
        else
        {
            float w = width / height * Screen.height / Mathf.Max(1, Screen.width);
            cam.rect = w <= 1 ? new Rect(0, 0, w, 1) : new Rect(0, 0, 1, 1 / w);
        }
    }
}
