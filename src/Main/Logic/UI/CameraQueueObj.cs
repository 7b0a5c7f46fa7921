using UnityEngine;

// A UI camera that UICameraManeger lends to a window (or a special camera): its layer, its depth and the depths it keeps
// for the window's scroll cameras.
public class CameraQueueObj
{
    public Transform m_camera;
    public Transform m_uiwindow;
    public Transform m_use_tran;
    public int m_camera_depth;
    public int m_layer;
    public BetterList<bool> m_depth_use_list;
    public bool m_is_static_depth;
}
