/*
 * Helpers that build UI object trees for the widget tests. Node walks a slash-separated path,
 * creating missing levels and adding requested components, and Add and Rc build on it to fetch or
 * attach one component and set a RenderContainer's size. GridPool uses Node to build the row and
 * cell templates that LYGrid clones. Every call reuses nodes and components that already exist, so
 * repeated paths share one object.
 */
using System;
using UnityEngine;

// Builds UI trees for the widget tests.
internal static class UiTree
{
    // The node at path under root (made where missing), with the components given (added where missing).
    public static Transform Node(Transform root, string path, params Type[] comps)
    {
        Transform t = root;
        foreach (string name in path.Split('/'))
        {
            Transform child = t.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                // The false argument keeps the new child's local position at zero instead of
                // preserving its world placement.
                child.SetParent(t, false);
            }
            t = child;
        }
        // Components are added only where missing, so the same path can be called again with more
        // types without duplicating any.
        foreach (Type c in comps)
        {
            if (t.GetComponent(c) == null)
            {
                t.gameObject.AddComponent(c);
            }
        }
        return t;
    }

    public static T Add<T>(Transform root, string path) where T : Component
    {
        // A null path targets root itself rather than a child.
        Transform t = path == null ? root : Node(root, path);
        return t.GetComponent<T>() ?? t.gameObject.AddComponent<T>();
    }

    public static Transform Root(string name)
    {
        return new GameObject(name).transform;
    }

    public static RenderContainer Rc(Transform root, string path, float w, float h)
    {
        RenderContainer rc = Add<RenderContainer>(root, path);
        rc.m_size = new Vector2(w, h);
        return rc;
    }

    // A LYGrid's pool: the row and cell templates, and a "score" label cell score_height high
    public static void GridPool(Transform pool, int score_height)
    {
        foreach (string bg in new[] { "dark_bg", "highlight_bg", "normal_bg", "header_bg" })
        {
            // Each row background is a separate UISprite under row_bg_status, the node whose
            // LYTabGroup the grid test reads.
            Node(pool, "grid_list_item/row_bg_status/" + bg, typeof(UISprite));
        }
        Node(pool, "grid_list_item/row_bg_status", typeof(LYTabGroup));
        Node(pool, "grid_list_item/cell_content/cell_line_content");
        Node(pool, "grid_list_item/cell_content/cell_item_content");
        Node(pool, "row_line_item");
        Node(pool, "cell_item");
        Node(pool, "cell_line", typeof(UISprite));
        // The score label's height is what sets the row height in the grid test.
        Add<UILabel>(pool, "score").height = score_height;
    }
}
