// Stand-in for NGUI's NGUITools and NGUIMath helpers used by the game (plug-in not available).
using UnityEngine;

public static class NGUITools
{
    // Activates the object; when none of its children is active, activates the children too (NGUI's compatibility mode).
    public static void SetActive(GameObject go, bool state, bool compatibilityMode = true)
    {
        if (go == null)
        {
            return;
        }
        if (!state)
        {
            SetActiveSelf(go, false);
            return;
        }
        Activate(go.transform, compatibilityMode);
    }

    static void Activate(Transform t, bool compatibilityMode)
    {
        SetActiveSelf(t.gameObject, true);
        if (!compatibilityMode)
        {
            return;
        }
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.activeSelf)
            {
                return;
            }
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Activate(t.GetChild(i), true);
        }
    }

    public static void SetActiveSelf(GameObject go, bool state)
    {
        if (go != null && go.activeSelf != state)
        {
            go.SetActive(state);
        }
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            SetLayer(t.GetChild(i).gameObject, layer);
        }
    }

    // Fits the object's BoxCollider to its widget (or to the bounds of the widgets below it).
    public static void UpdateWidgetCollider(GameObject go)
    {
        // Only a BoxCollider is fitted in this stub. NGUI's UpdateWidgetCollider also fits a
        // BoxCollider2D when the object has one instead.
        BoxCollider box = go != null ? go.GetComponent<BoxCollider>() : null;
        if (box == null)
        {
            return;
        }
        UIWidget w = go.GetComponent<UIWidget>();
        Bounds b;
        if (w != null)
        {
            Vector3[] c = w.localCorners;
            b = new Bounds((c[0] + c[2]) * 0.5f, c[2] - c[0]);
        }
        else
        {
            b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
        }
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
    }
}

public static class NGUIMath
{
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        return CalculateRelativeWidgetBounds(trans, trans, false);
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
    {
        return CalculateRelativeWidgetBounds(trans, trans, considerInactive);
    }

    // Bounds of the widgets under content, in relativeTo's local space (zero bounds when there are none).
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive = false)
    {
        bool any = false;
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        if (content == null || relativeTo == null)
        {
            return b;
        }
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
        {
            if (!considerInactive && !w.enabled)
            {
                continue;
            }
            foreach (Vector3 corner in w.worldCorners)
            {
                Vector3 p = relativeTo.InverseTransformPoint(corner);
                if (any)
                {
                    b.Encapsulate(p);
                }
                else
                {
                    b = new Bounds(p, Vector3.zero);
                    any = true;
                }
            }
        }
        return b;
    }

    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        if (trans == null)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        bool any = false;
        Bounds b = new Bounds(trans.position, Vector3.zero);
        foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled)
            {
                continue;
            }
            foreach (Vector3 corner in w.worldCorners)
            {
                if (any)
                {
                    b.Encapsulate(corner);
                }
                else
                {
                    b = new Bounds(corner, Vector3.zero);
                    any = true;
                }
            }
        }
        return b;
    }
}
