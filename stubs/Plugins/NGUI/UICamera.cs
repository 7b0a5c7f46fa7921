// Stand-in for NGUI's UICamera (the UI event entry), UIDraggableCamera and UIDragCamera (plug-in not available).
// There is no ray casting here: the host names the object an event hits and UICamera.Press/Click/Tap/Drag (and the
// selectedObject setter) deliver it the way NGUI does, as a message (OnPress(bool), OnClick(), OnDrag(Vector2), OnSelect(bool)).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public delegate bool GetKeyStateFunc(KeyCode key);
    public delegate float GetAxisFunc(string name);
    public delegate void OnScreenResize();
    public delegate void OnCustomInput();
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);
    public delegate void KeyCodeDelegate(GameObject go, KeyCode key);
    public delegate void MoveDelegate(Vector2 delta);
    public delegate int GetTouchCountCallback();
    public delegate Touch GetTouchCallback(int index);

    static readonly List<UICamera> s_list = new List<UICamera>();
    static GameObject s_selected;

    public static UICamera current;
    public static Camera currentCamera;
    public static Vector2 lastTouchPosition;
    public static Vector3 lastWorldPosition;
    public static GameObject hoveredObject;

    public int eventReceiverMask = -1;
    // Events to objects this camera sees are dropped while false.
    public bool allowEvents = true;

    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    // Setting it sends OnSelect(false) to the old object and OnSelect(true) to the new one.
    public static GameObject selectedObject
    {
        get { return s_selected; }
        set
        {
            if (s_selected == value)
            {
                return;
            }
            GameObject old = s_selected;
            s_selected = value;
            Notify(old, "OnSelect", false);
            Notify(value, "OnSelect", true);
        }
    }

    void OnEnable()
    {
        s_list.Add(this);
        ReSortCamera();
    }

    void OnDisable()
    {
        s_list.Remove(this);
    }

    // The project's own addition: keeps the cameras in event order (highest camera depth first).
    public static void ReSortCamera()
    {
        s_list.RemoveAll(c => c == null);
        s_list.Sort((a, b) => Depth(b).CompareTo(Depth(a)));
    }

    static float Depth(UICamera c)
    {
        Camera cam = c.cachedCamera;
        return cam != null ? cam.depth : 0f;
    }

    // Sends funcName (with obj, if any) to go's components, like NGUI: only to an active object, no error without a receiver.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    // Makes the first enabled UICamera that sees go's layer (and allows events) the current one; false when none does.
    static bool Hit(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return false;
        }
        current = null;
        foreach (UICamera c in s_list)
        {
            if (c != null && (c.eventReceiverMask & (1 << go.layer)) != 0)
            {
                current = c;
                break;
            }
        }
        if (current != null && !current.allowEvents)
        {
            return false;
        }
        currentCamera = current != null ? current.cachedCamera : null;
        hoveredObject = go;
        return true;
    }

    // Touch down (true) or up (false) on go: a press also selects it.
    public static void Press(GameObject go, bool pressed)
    {
        if (!Hit(go))
        {
            return;
        }
        if (pressed)
        {
            selectedObject = go;
        }
        Notify(go, "OnPress", pressed);
    }

    public static void Click(GameObject go)
    {
        if (Hit(go))
        {
            Notify(go, "OnClick", null);
        }
    }

    // A full tap: press, release, click.
    public static void Tap(GameObject go)
    {
        Press(go, true);
        Press(go, false);
        Click(go);
    }

    public static void Drag(GameObject go, Vector2 delta)
    {
        if (Hit(go))
        {
            lastTouchPosition += delta;
            Notify(go, "OnDrag", delta);
        }
    }
}

// Drags its camera across the content under rootForBounds; offsets are in the camera parent's units (UI pixels under a UIRoot).
public class UIDraggableCamera : MonoBehaviour
{
    public Transform rootForBounds;
    public Vector2 scale = Vector2.one;
    public Vector3 currentMomentum = Vector3.zero;
    // The project's own additions.
    public System.Action<bool> onPress;
    public System.Action onDrag;
    // Bounds of the content in the camera parent's space, given by a scroll view whose content is not all widgets; when set,
    // they replace the widgets under rootForBounds.
    public System.Func<Bounds> onCalculateBounds;

    Bounds m_bounds;

    public void CalculateBounds()
    {
        m_bounds = onCalculateBounds != null ? onCalculateBounds()
            : NGUIMath.CalculateRelativeWidgetBounds(transform.parent != null ? transform.parent : transform, rootForBounds);
    }

    // How far the camera's view reaches past the content bounds (0 inside; positive = beyond the right/top edge).
    public Vector3 GetCameraOffset()
    {
        if (rootForBounds == null && onCalculateBounds == null)
        {
            return Vector3.zero;
        }
        Camera cam = GetComponent<Camera>();
        Vector3 ps = transform.parent != null ? transform.parent.lossyScale : Vector3.one;
        float half_h = cam != null ? cam.orthographicSize / (ps.y != 0f ? ps.y : 1f) : 0f;
        float half_w = cam != null ? half_h * cam.aspect : 0f;
        Vector3 p = transform.localPosition;
        return new Vector3(scale.x != 0f ? Offset(p.x - half_w, p.x + half_w, m_bounds.min.x, m_bounds.max.x, false) : 0f,
            scale.y != 0f ? Offset(p.y - half_h, p.y + half_h, m_bounds.min.y, m_bounds.max.y, true) : 0f, 0f);
    }

    // A view larger than the content keeps to its top (or left) edge.
    static float Offset(float vmin, float vmax, float bmin, float bmax, bool top)
    {
        if (vmax - vmin > bmax - bmin)
        {
            return top ? vmax - bmax : vmin - bmin;
        }
        if (vmin < bmin)
        {
            return vmin - bmin;
        }
        return vmax > bmax ? vmax - bmax : 0f;
    }

    // Moves the camera back inside the bounds, at once or by a spring; true if it was outside.
    public bool ConstrainToBounds(bool immediate)
    {
        Vector3 offset = GetCameraOffset();
        if (offset.sqrMagnitude <= 0f)
        {
            return false;
        }
        currentMomentum = Vector3.zero;
        if (immediate)
        {
            transform.localPosition -= offset;
        }
        else
        {
            SpringPosition.Begin(gameObject, transform.localPosition - offset, 13f).worldSpace = false;
        }
        return true;
    }

    public void Press(bool isPressed)
    {
        if (!enabled)
        {
            return;
        }
        if (isPressed)
        {
            currentMomentum = Vector3.zero;
            CalculateBounds();
        }
        if (onPress != null)
        {
            onPress(isPressed);
        }
        if (!isPressed)
        {
            ConstrainToBounds(false);
        }
    }

    // The content follows the finger, so the camera moves the other way.
    public void Drag(Vector2 delta)
    {
        if (!enabled)
        {
            return;
        }
        Vector3 move = new Vector3(-delta.x * scale.x, -delta.y * scale.y, 0f);
        transform.localPosition += move;
        currentMomentum = move;
        if (onDrag != null)
        {
            onDrag();
        }
    }
}

// Put on a collider: forwards the presses and drags it gets to its draggable camera.
public class UIDragCamera : MonoBehaviour
{
    public UIDraggableCamera draggableCamera;

    void OnPress(bool isPressed)
    {
        if (enabled && draggableCamera != null)
        {
            draggableCamera.Press(isPressed);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && draggableCamera != null)
        {
            draggableCamera.Drag(delta);
        }
    }
}
