using UnityEngine;

// A scroll camera of a window (UICameraManeger): the camera node, its depth and layer, and its x before it was moved aside.
public class ScrollInfo
{
    public Transform m_trans;
    public int m_depth;
    public int m_layer;
    public float m_parent_x_offset;
}
