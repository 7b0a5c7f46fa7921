/*
 * Tests how UICameraManeger gives out UI cameras under the UI root and takes them back. A window
 * gets its own layer and depth, a list inside that window shares the window's layer at the next
 * depth, and a returned layer goes to the next window. A second test checks that CameraView's drag
 * camera takes over its scroll view's collider. Each test starts from a reset loop and a fresh
 * Manager.Init, and Dispose stops the game.
 */
using System;
using UnityEngine;
using Xunit;

// UI cameras from the prefab/ui/UICamera and scroll_view_camera_tmp prefabs under UI_root: one per window,
// one per scroll view
public class CameraTests : IDisposable
{
    readonly Transform m_root;
    readonly UICameraManeger m_cameras = UICameraManeger.GetInstance();

    public CameraTests()
    {
        PlayerLoop.Reset();
        TestSupport.NoAssetFiles();
        Manager.Init();
        m_root = GameObject.Find(WindowManager.UI_ROOT_NAME).transform;      // WindowManager.Init gave it its cameras
    }

    public void Dispose()
    {
        TestSupport.StopGame();
    }

    Transform Window(string name)
    {
        // The window's name ends in WindowManager.WINDOW_END, and the window is parented under the
        // UI root.
        Transform window = new GameObject(name + WindowManager.WINDOW_END).transform;
        window.parent = m_root;
        return window;
    }

    [Fact]
    public void Each_window_gets_its_own_camera_layer_and_depth_and_gives_them_back()
    {
        Transform a = Window("A");
        CameraQueueObj ca = m_cameras.GetCamera(a, true, 0);
        Camera cam_a = ca.m_camera.GetComponent<Camera>();
        Assert.Equal("UICamera_17", ca.m_camera.name);
        Assert.Equal(m_root, ca.m_camera.parent);
        // The first window gets layer 17 and depth 20, and its culling mask 1 << 17 shows only
        // that layer.
        Assert.Equal(20f, cam_a.depth);
        Assert.Equal(1 << 17, cam_a.cullingMask);

        CameraQueueObj cb = m_cameras.GetCamera(Window("B"), true, 0);
        Assert.Equal(18, cb.m_layer);
        // Window depths step by 14: A gets 20, B gets 34, and C later gets 48, even though C
        // reuses layer 17.
        Assert.Equal(34, cb.m_camera_depth);

        Transform list = new GameObject("list").transform;
        list.parent = a;
        CameraQueueObj cl = m_cameras.GetCamera(list, false, 0);
        Assert.Equal(17, cl.m_layer);
        // A list that is not a window reuses its window's layer 17 and gets depth 21, one above
        // the window. It is moved to x = 1500 while it holds the camera.
        Assert.Equal(21, cl.m_camera_depth);
        Assert.Equal(1500f, list.localPosition.x);

        Assert.True(m_cameras.ReturnWindowCamera(a, false));
        Assert.False(cam_a.enabled);
        // A returned camera is disabled and parked on layer 16, and the list under it goes back to
        // x = 0.
        Assert.Equal(16, cam_a.gameObject.layer);
        Assert.Equal(0f, list.localPosition.x);
        CameraQueueObj cc = m_cameras.GetCamera(Window("C"), true, 0);
        Assert.Equal(17, cc.m_layer);                  // the freed layer
        Assert.Equal(48, cc.m_camera_depth);
    }

    [Fact]
    public void A_scroll_view_gets_a_drag_camera_that_takes_over_its_collider()
    {
        Transform window = Window("A");
        m_cameras.GetCamera(window, true, 0);
        Transform list = new GameObject("list").transform;
        list.parent = window;
        list.gameObject.AddComponent<BoxCollider>().size = new Vector3(400, 300, 0);
        GameObject item = new GameObject("item");
        item.transform.parent = list;
        item.AddComponent<BoxCollider>();

        CameraView view = new CameraView();
        view.Init(list);
        view.UpdateView();
        PlayerLoop.Frame();

        // The drag camera is a child named after the list plus _scroll_camera. It takes the list's
        // 400x300 collider and leaves the list without one.
        Transform cam = list.Find("list_scroll_camera");
        Assert.Equal(new Vector3(400, 300, 0), cam.GetComponent<BoxCollider>().size);
        Assert.Null(list.GetComponent<BoxCollider>());
        Assert.Equal(21f, view.GetCamera().depth);
        Assert.Equal(17, list.gameObject.layer);
        // Each collider item under the list gets a UIDragCamera that points at the view's current
        // draggable camera.
        Assert.Same(view.cur_dragable_camera_sp, item.GetComponent<UIDragCamera>().draggableCamera);
    }
}
