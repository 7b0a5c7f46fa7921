/*
 * Layout data for one node of the render tree: size, margin, border, padding, alignment, pivot and
 * auto-sizing flags, plus the dirty flag the layout passes check.
 */
using UnityEngine;
using SymeRa.Xml2Prefab;

public class RenderContainer : MonoBehaviour
{
    public string m_name;
    public string m_id;
    public Vector2 m_margin;
    public Vector2 m_size;
    public bool m_auto_width;
    public bool m_auto_height;
    public bool m_is_dirty;
    public LayoutType m_layout_type;
    public Vector4 m_border;    // 填充padding space
    public Anchor m_align;
    public UIWidget.Pivot m_pivot;
    public bool m_is_size_ingore_margin;
    public bool m_is_child_ignore;

    public Vector4 m_padding; // left,right,top,bottom 填充space2

    /// <summary>
    /// Enabling or disabling the object flags it dirty, so showing or hiding a node triggers a
    /// relayout at the next dirty check.
    /// </summary>
    private void OnEnable()
    {
        m_is_dirty = true;
    }

    private void OnDisable()
    {
        m_is_dirty = true;
    }
}
