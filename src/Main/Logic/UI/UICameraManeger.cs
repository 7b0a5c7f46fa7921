/*
 * Hands out Unity cameras and render layers to UI windows and to the scroll views nested inside
 * them, so that each window draws with its own camera at its own depth. A window first calls
 * GetCamera with is_window_camera true; that registers it, picks a depth and layer, and takes a
 * camera from the pool. Scroll views under the window then call GetCamera without the flag and
 * receive one of the window's 13 spare depth slots plus the window's layer, and are moved far
 * along x so they do not overlap. Closing a window through ReturnWindowCamera gives back its
 * camera, its layer and the slots of its inactive scroll views. Init must run before any other
 * instance method.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICameraManeger
{
    public static string m_camera_prefab_name = "prefab/ui/UICamera";

    /// <summary>
    /// Layers 17 to 32 are the pool from which GetLayer assigns window layers.
    /// </summary>
    public static int CAMERA_BEGIN_LAYER = 17;
    public static int CAMERA_END_LAYER = 32;

    public static int UI_CAMERA_DEPTH = 10;
    public static int CAMERA_BEGIN_DEPTH = 20;

    /// <summary>
    /// Depth slots per window: slot 0 is the window itself and slots 1 to 13 go to its scroll
    /// views, so consecutive windows are spaced 14 depths apart.
    /// </summary>
    public static int WINDOW_DEPTH = 14;
    /// <summary>
    /// Cameras handed back to the pool are parked on this layer so they stop rendering any window's
    /// layer.
    /// </summary>
    public static int UI_TEMP_LAYER = 16;

    private ObjInstantian m_ui_camera_pool;  //摄像机 摄像机不会超过16个
    private Dictionary<Transform, CameraQueueObj> m_used_camera_dic;

    /// <summary>
    /// Maps each layer ever allocated to whether it is currently in use; a false entry is reused
    /// before a new layer is added.
    /// </summary>
    private Dictionary<int, bool> m_layer_status_dic;
    /// <summary>
    /// Scroll view transform to the slot, layer and original x it was given by GetCamera.
    /// </summary>
    private Dictionary<Transform, ScrollInfo> m_scroll_camera_dic;
    private Camera m_first_uicamera;

    private static UICameraManeger s_instance = null;

    /// <summary>
    /// Horizontal gap added when a scroll view is moved away from others already placed.
    /// </summary>
    private readonly float X_OFFSET = 1500f;

    public UICameraManeger()
    {
    }

    public static UICameraManeger GetInstance()
    {
        if (s_instance == null)
        {
            s_instance = new UICameraManeger();
        }
        return s_instance;
    }

    /// <summary>
    /// Builds the dictionaries and the camera pool, then takes the first pooled camera as the plain
    /// UI camera: depth 10, a culling mask of 0 so it draws nothing, and event masks of 0.
    /// </summary>
    public void Init(Transform root)
    {

        m_layer_status_dic = new Dictionary<int, bool>();
        m_used_camera_dic = new Dictionary<Transform, CameraQueueObj>();

        m_scroll_camera_dic = new Dictionary<Transform, ScrollInfo>();

        GameObject obj = (GameObject)ResourceManager.Load(m_camera_prefab_name, null);
        m_ui_camera_pool = new ObjInstantian();
        m_ui_camera_pool.Init(root, obj, 0, 0, 1);
        
        Transform trans = m_ui_camera_pool.AddItem();
        trans.name = "UICamera_Real";
        UICamera camera = trans.GetComponent<UICamera>();
        camera.cachedCamera.depth = UI_CAMERA_DEPTH;
        camera.cachedCamera.orthographicSize = 1;
        camera.cachedCamera.cullingMask = 0;
        camera.cachedCamera.eventMask = 0;
        camera.eventReceiverMask = 0;
        m_first_uicamera = camera.cachedCamera;

    }
   
    
    //depth >=20 在这时depth是自定义的只有当depth值不为0时使用
    public CameraQueueObj GetCamera(Transform trans, bool is_window_camera = false, int depth = 0)
    {
        CameraQueueObj cqo = new CameraQueueObj();
        cqo.m_use_tran = trans;

        if (is_window_camera)
        {

            if (!m_used_camera_dic.ContainsKey(trans))//不包含时
            {
                cqo.m_uiwindow = trans;
                cqo.m_camera_depth = 0;
                cqo.m_depth_use_list = new BetterList<bool>();
                for (int i = 0; i < WINDOW_DEPTH; i++)
                {
                    if (i == 0)
                        cqo.m_depth_use_list.Add(true);
                    else
                        cqo.m_depth_use_list.Add(false);
                }

                m_used_camera_dic.Add(trans, cqo);
            }
            else
            {
                CameraQueueObj old_cqo = m_used_camera_dic[trans];
                if (old_cqo.m_camera != null)
                {
                    old_cqo.m_camera.GetComponent<Camera>().enabled = false;
                    UiUtil.SetUICameraLayer(old_cqo.m_camera.gameObject, UI_TEMP_LAYER);
                    m_ui_camera_pool.ReturnItem(old_cqo.m_camera, true);
                    old_cqo.m_camera = null;
                }
                ReuseLayer(old_cqo.m_layer);
            }
           
            ReAllocationLayerDepth(trans,depth);
            SetCamera(trans);
            // In the re-register case the object created above is dropped here and the stored one
            // is returned.
            cqo = m_used_camera_dic[trans];
        }
        else
        {
            Transform window_trans = GetWindowsTrans(trans);
            if (window_trans == null)
            {
                // On these early returns the caller gets an object whose m_use_tran is set but
                // whose layer and depth were never assigned.
                Debug.LogError("ERROR: find window not exist!");
                return cqo;
            }

            if (!m_used_camera_dic.ContainsKey(window_trans))
            {
                Debug.LogError("ERROR: not window camera queue!");
                return cqo;
            }
            else
            {
                if (!m_scroll_camera_dic.ContainsKey(trans))
                {
                    CameraQueueObj wcq = m_used_camera_dic[window_trans];

                    int scroll_depth = wcq.m_camera_depth + 1;
                    int layer = wcq.m_layer;

                    bool has_free_depth = false;
                    // Scans slots 1 to 13 for the first free one. Example: window depth 34, slots
                    // 1 and 2 taken, so slot 3 is chosen and the depth is 37.
                    for (int i = 1; i < WINDOW_DEPTH; i++)
                    {
                        scroll_depth = wcq.m_camera_depth + i;
                        if (wcq.m_depth_use_list[i] == false)
                        {
                            has_free_depth = true;
                            wcq.m_depth_use_list[i] = true;
                            break;
                        }
                    }

                    if (!has_free_depth)
                    {
                        Debug.LogError("ERROR: Scroll view camera use over!");
                        return cqo;
                    }


                    ScrollInfo si = new ScrollInfo();
                    si.m_trans = trans;
                    si.m_depth = scroll_depth;
                    si.m_layer = layer;
                    // The scroll view's x before it is moved; ResetPos and ReturnSpecialCamera
                    // restore it from here.
                    si.m_parent_x_offset = trans.localPosition.x;

                    // This runs before the Add below, so the new transform is not yet in the
                    // dictionary it scans.
                    ReCalScrollCameraPos(trans, si);

                    m_scroll_camera_dic.Add(trans, si);

                    cqo.m_layer = layer;
                    cqo.m_camera_depth = scroll_depth;
                }
                else
                {
                    cqo.m_camera_depth = m_scroll_camera_dic[trans].m_depth;
                    cqo.m_layer = m_scroll_camera_dic[trans].m_layer;
                }
            }
        }

        if (is_window_camera)
            UICamera.ReSortCamera();

        return cqo;
    }


    //非窗口摄像机返回窗口摄像机用
    private Transform GetWindowsTrans(Transform trans)
    {
        Transform window_trans = null;
        while (trans)
        {
            if (trans.name.Contains(WindowManager.WINDOW_END))
            {
                window_trans = trans;
                break;
            }
            trans = trans.parent;
        }
        return window_trans;
    }

    //scroll view camera depend on parents's scroll view position
    private void ReCalScrollCameraPos(Transform trans, ScrollInfo si)
    {

        float max_parent = 0;
        foreach (KeyValuePair<Transform, ScrollInfo> cur in m_scroll_camera_dic)
        {
            if (cur.Key == null || trans == cur.Key)
                continue;

            float x_pos = cur.Key.localPosition.x;

            if (x_pos > max_parent)
                max_parent = x_pos;
        }

        Vector3 pos = trans.localPosition;
        pos.x = si.m_parent_x_offset + max_parent + X_OFFSET;
        trans.localPosition = pos;
    }

    private void ReAllocationLayerDepth(Transform trans, int depth)
    {
        CameraQueueObj cqo = m_used_camera_dic[trans];
        int camera_depth = -1;

        //depth设置只有用在特殊的窗口上，这个窗口层次比较特殊，优先级最高，只需调一次就行了，所以在之后的的窗口层次调整时需跳过这些窗口
        if (depth == 0)
        {
            foreach (KeyValuePair<Transform, CameraQueueObj> iter in m_used_camera_dic)
            {
                if (iter.Value.m_is_static_depth || iter.Key == trans)
                    continue;

                int cam_depth = iter.Value.m_camera_depth;
                if (cam_depth > camera_depth)
                    camera_depth = cam_depth;
            }

            camera_depth = camera_depth == -1 ? CAMERA_BEGIN_DEPTH : camera_depth + WINDOW_DEPTH;
        }
        else
        {
            cqo.m_is_static_depth = true;
            camera_depth = depth;
        }


        cqo.m_camera_depth = camera_depth;
        cqo.m_layer = GetLayer();
    }

    private void SetCamera(Transform trans)
    {
        CameraQueueObj cqo = m_used_camera_dic[trans];

        // Takes a pooled camera and sets its depth and layer from the values chosen in
        // ReAllocationLayerDepth, which must run first.
        cqo.m_camera = m_ui_camera_pool.AddItem();
        cqo.m_camera.name = "UICamera_" + cqo.m_layer.ToString();
        Camera camera = cqo.m_camera.GetComponent<Camera>();
        camera.enabled = true;
        camera.depth = cqo.m_camera_depth;
        camera.orthographicSize = 1;
        UiUtil.SetUICameraLayer(cqo.m_camera.gameObject, cqo.m_layer);
    }

    private int GetLayer()
    {
        int layer_result = -1;

        foreach (KeyValuePair<int, bool> iter in m_layer_status_dic)
        {
            if (iter.Value == false)
            {
                layer_result = iter.Key;
            }
        }

        if (layer_result != -1)
        {
            m_layer_status_dic[layer_result] = true;
        }
        else
        {
            if(m_layer_status_dic.Count <= CAMERA_END_LAYER - CAMERA_BEGIN_LAYER + 1)
            {
                layer_result = CAMERA_BEGIN_LAYER + m_layer_status_dic.Count;
                m_layer_status_dic.Add(layer_result, true);
            }
           else
            {
                Debuger.LogError("no free layer.");
            }
        }

        return layer_result;
    }

    private void ReuseLayer(int layer)
    {
        if (m_layer_status_dic.ContainsKey(layer))
        {
            m_layer_status_dic[layer] = false;
        }
    }

    //主要用作摄像机回收，一关闭窗口，摄像机就回收
    //true 还必须约束， must be( uicamera.activeSelf = false && canvas.activeSelf == false)
    public bool ReturnWindowCamera(Transform trans, bool consider_active = true)
    {
        // Returns true when nothing is registered. It returns false when the transform is unknown,
        // or when it is registered but holds no camera; in that last case the entry stays
        // registered.
        if (m_used_camera_dic.Count == 0)
        {
            return true;

        }
        if (m_used_camera_dic.ContainsKey(trans))
        {
            CameraQueueObj cqo = m_used_camera_dic[trans];

            if (cqo.m_camera != null)
            {
                Camera camera = cqo.m_camera.GetComponent<Camera>();
                camera.enabled = false;
                UiUtil.SetUICameraLayer(cqo.m_camera.gameObject, UI_TEMP_LAYER);
                m_ui_camera_pool.ReturnItem(cqo.m_camera, true);

                // This must run before the Remove below, because it looks the window up in
                // m_used_camera_dic and logs an error if it is gone.
                ReturnWindowScrollCamera(trans, consider_active);

                m_used_camera_dic.Remove(trans);

                ReuseLayer(cqo.m_layer);

                return true;
            }
        }
        return false;

    }

    //主回收部分
    public void ReturnWindowScrollCamera(Transform window_trans, bool consider_active = true)
    {
        if(!m_used_camera_dic.ContainsKey(window_trans))
        {
            Debug.LogError("ERROR: window has not exist! + " + window_trans.name);
            return;
        }

        List<Transform> used_scroll_list = new List<Transform>();

        CameraQueueObj window_cqo = m_used_camera_dic[window_trans];
        foreach (KeyValuePair<Transform, ScrollInfo> kv in m_scroll_camera_dic)
        {
            if (kv.Key == null)
                continue;
            int deep = kv.Value.m_depth - window_cqo.m_camera_depth;
            if (deep < WINDOW_DEPTH && deep > 0)
            {

                if (consider_active == true)
                {
                    if (kv.Key.gameObject.activeSelf == true)
                        continue;
                }
                if (!used_scroll_list.Contains(kv.Key))
                    used_scroll_list.Add(kv.Key);
                //不能在这里移除，需要重置归队队列
            }
        }

        // Removal happens in a second pass because the dictionary cannot be changed while it is
        // being enumerated above.
        foreach (Transform trans in used_scroll_list)
        {
            ScrollInfo sic = m_scroll_camera_dic[trans];
            m_scroll_camera_dic.Remove(trans);

            ResetPos(trans, sic);

            window_cqo.m_depth_use_list[(sic.m_depth - window_cqo.m_camera_depth)] = false;
        }

    }
    private void ResetPos(Transform temp, ScrollInfo sc)
    {
        Vector3 pos = temp.localPosition;
        pos.x = sc.m_parent_x_offset;
        temp.localPosition = pos;
    }

    /// <summary>
    /// Only objects that carry m_uiwindow, which GetCamera sets only for window cameras, are
    /// returned; scroll view objects are ignored here.
    /// </summary>
    public void ReturnWindowCamera(CameraQueueObj camera_obj, bool consider_active = true)
    {
        if (camera_obj.m_uiwindow && m_used_camera_dic.ContainsKey(camera_obj.m_uiwindow))
        {
            ReturnWindowCamera(camera_obj.m_uiwindow, consider_active);
        }
    }


    public void ReturnCamera(CameraQueueObj camera_obj, bool consider_active = true)
    {
        ReturnWindowCamera(camera_obj, consider_active);

    }
    
    public Camera GetUICamera()
    {
        return m_first_uicamera;
    }
    /// <summary>
    /// Matches on the registered transform's name and returns the first match, so windows that
    /// share a name cannot be told apart.
    /// </summary>
    public Camera GetUICameraByWindow(string name)
    {
        foreach (KeyValuePair<Transform, CameraQueueObj> iter in m_used_camera_dic)
        {
            if (iter.Value.m_use_tran.name == name)
            {
                return iter.Value.m_camera.GetComponent<Camera>();
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the window that owns trans, then looks its camera up by that window's name.
    /// </summary>
    public Camera GetUICameraByTrans(Transform trans)
    {
        if (trans == null)
            return null;

        Transform window_trans = GetWindowsTrans(trans);
        if (window_trans == null)
            return null;

        foreach (KeyValuePair<Transform, CameraQueueObj> iter in m_used_camera_dic)
        {
            if (iter.Value.m_use_tran.name == window_trans.name)
            {
                return iter.Value.m_camera.GetComponent<Camera>();
            }
        }
        return null;
    }


    //惰性加载的层次要在 UICanvas搜索完之后 所以进行了必要的刷新
    public static void SetUILayerDepth(Transform root, GameObject cur_camera, CameraQueueObj m_last_queue_obj)
    {
        Util.SetLayer(root.gameObject, m_last_queue_obj.m_layer);
        UiUtil.SetUICameraLayer(cur_camera, m_last_queue_obj.m_layer);
        cur_camera.GetComponent<Camera>().depth = m_last_queue_obj.m_camera_depth;
        UICamera.ReSortCamera();
    }


    public CameraQueueObj HandleSpeicialCamera(Transform camera_trans, ScrollInfo sc)
    {
        List<ScrollInfo> scr_list = new List<ScrollInfo>();
        scr_list.Add(sc);
        return HandleSpeicialCamera(camera_trans, scr_list);
    }


    /// <summary>
    /// Takes a scroll slot for camera_trans through the non-window path of GetCamera. It then gives
    /// that transform's Camera the slot's depth and layer, and puts each listed scroll view at the
    /// camera's x plus the view's stored offset, on the same layer.
    /// </summary>
    public CameraQueueObj HandleSpeicialCamera(Transform camera_trans, List<ScrollInfo> scr_list)
    {
        CameraQueueObj scroll_camera = UICameraManeger.GetInstance().GetCamera(camera_trans, false, 0);

        SetSpeicalCamera(scroll_camera, scr_list);

        return scroll_camera;
    }

    private void SetSpeicalCamera(CameraQueueObj scroll_camera, List<ScrollInfo> scr_list)
    {
        Transform camera_trans = scroll_camera.m_use_tran;
        if (camera_trans == null)
        {
            Debug.LogError("No such speical scroll camera");
            return;
        }

        UiUtil.SetUICameraLayer(camera_trans.gameObject, scroll_camera.m_layer);
        camera_trans.GetComponent<Camera>().depth = scroll_camera.m_camera_depth;

        Vector3 pos = camera_trans.localPosition;
        foreach (ScrollInfo cq in scr_list)
        {
            Vector3 temp = cq.m_trans.localPosition;
            temp.x = pos.x + cq.m_parent_x_offset;
            cq.m_trans.localPosition = temp;
            Util.SetLayer(cq.m_trans.gameObject, scroll_camera.m_layer);
        }

    }


    public void ReturnSpecialCamera(CameraQueueObj scroll_camera, ScrollInfo sc)
    {
        List<ScrollInfo> scr_list = new List<ScrollInfo>();
        scr_list.Add(sc);
        ReturnSpecialCamera(scroll_camera, scr_list);
    }


    /// <summary>
    /// Puts each listed scroll view back at its stored x. It does not touch the camera's slot,
    /// which stays registered until ReturnWindowScrollCamera releases it.
    /// </summary>
    public void ReturnSpecialCamera(CameraQueueObj scroll_camera, List<ScrollInfo> scr_list)
    {

        Transform camera_trans = scroll_camera.m_use_tran;
        if (camera_trans == null)
        {
            Debug.LogError("No such speical scroll camera");
            return;
        }
        foreach (ScrollInfo sc in scr_list)
        {
            Vector3 temp = sc.m_trans.localPosition;
            temp.x = sc.m_parent_x_offset;
            sc.m_trans.localPosition = temp;
        }
    }
}
