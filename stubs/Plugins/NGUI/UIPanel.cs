// Stand-in for NGUI's UIPanel, UIRoot, UIGrid, SpringPanel, UIViewport, UIFollowTarget and the HUD Text add-on's HUDText (plug-in not available).
using UnityEngine;

public class UIPanel : UIRect
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

    float m_alpha = 1f;
    public int depth;
    public int sortingOrder;
    // The project's own addition.
    public int sortingLayerId;
    public Clipping clipping;
    public Vector2 clipOffset;

    public override float alpha { get { return m_alpha; } set { m_alpha = Mathf.Clamp01(value); } }

    // Nothing is drawn here.
    public void RebuildAllDrawCalls()
    {
    }
}

public class UIRoot : MonoBehaviour
{
    // The project's design size (JALVERIO.ResetUIRootSize).
    public int manualWidth = 750;
    public int manualHeight = 1334;

    // Height in UI pixels that the screen shows: the design height, or more when the screen is narrower than the design.
    public int activeHeight
    {
        get
        {
            float screen = (float)Screen.width / Mathf.Max(1, Screen.height);
            float design = (float)manualWidth / Mathf.Max(1, manualHeight);
            return screen < design ? Mathf.RoundToInt(manualWidth / screen) : manualHeight;
        }
    }

    void Start()
    {
        UpdateScale();
    }

    // One UI pixel = 2 / activeHeight world units (an orthographic UI camera of size 1).
    public void UpdateScale(bool updateAnchors = true)
    {
        float s = 2f / activeHeight;
        transform.localScale = new Vector3(s, s, s);
    }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public delegate void OnReposition();

    public Arrangement arrangement;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public bool repositionNow;
    public OnReposition onReposition;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            Reposition();
        }
    }

    // Lays the (active) children out in sibling order: rows of maxPerLine going right then down, or columns going down then right.
    public void Reposition()
    {
        repositionNow = false;
        int i = 0;
        foreach (Transform t in transform)
        {
            if (hideInactive && !t.gameObject.activeSelf)
            {
                continue;
            }
            int line = maxPerLine > 0 ? i / maxPerLine : 0, pos = maxPerLine > 0 ? i % maxPerLine : i;
            Vector3 p = arrangement == Arrangement.Horizontal ? new Vector3(pos * cellWidth, -line * cellHeight) : new Vector3(line * cellWidth, -pos * cellHeight);
            p.z = t.localPosition.z;
            t.localPosition = p;
            i++;
        }
        if (onReposition != null)
        {
            onReposition();
        }
    }
}

// Moves its panel toward target (the clip offset follows, so the view stays put); then disables itself.
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = SpringPosition.SpringLerp(before, target, strength, Time.unscaledDeltaTime);
        if ((target - after).sqrMagnitude < 0.0001f)
        {
            after = target;
            enabled = false;
        }
        transform.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
        }
    }
}

public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
}

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;
}

// Floating texts: each Add shows a child UILabel that goes away after its stay time plus one second.
public class HUDText : MonoBehaviour
{
    public Font trueTypeFont;
    public int fontSize = 20;

    public void Add(string icon, object obj, Color c, float stayDuration)
    {
        GameObject go = new GameObject("hud_text");
        go.layer = gameObject.layer;
        go.transform.SetParent(transform, false);
        UILabel label = go.AddComponent<UILabel>();
        label.text = obj != null ? obj.ToString() : "";
        label.color = c;
        label.fontSize = fontSize;
        label.trueTypeFont = trueTypeFont;
        Destroy(go, stayDuration + 1f);
    }
}
