/*
 * Base behaviour for UI windows. Init builds the window's RenderTree, fits the root container to
 * the screen's aspect ratio and detects full-page layouts. ProcessCamera, run from SetCameraDepth
 * while active and from OnDisable, swaps the window camera obtained from UICameraManeger, stacks
 * scroll-view cameras above it and frees bloom layers on hide. SetBloom and SetNewCamera add
 * prefab cameras above the window camera and track them so SetCameraActive can toggle them. Update
 * forwards per-frame callbacks and reports first touches landing outside the window.
 */
using System;
using XLua;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SymeRa.Xml2Prefab;

public abstract class ViewBase : MonoBehaviour
{
    /// <summary>
    /// Static and shared by every window; ProcessCamera invokes it only for full-page windows,
    /// passing the window transform, the window and whether it is being shown. OnApplicationQuit
    /// clears it.
    /// </summary>
    private static Action<Transform, System.Object, bool> ProcessCameraCallback = null;
    public Action LateUpdateCallback = null;
    public Action UpdateCallback = null;
    private CameraQueueObj m_camera_obj = null;
    private RenderTree m_render_tree = null;
    /// <summary>
    /// Every LYScrollView under the window, inactive ones included, gathered once in Init; their
    /// cameras are stacked above the window camera in ProcessCamera.
    /// </summary>
    private LYScrollView[] m_views = null;
    private bool m_is_full_view = false;
    private bool m_is_opaque_full_view = false;
    private bool m_is_init = false;
    private Camera m_camera = null;
    private UICamera m_ui_camera = null;
    /// <summary>
    /// Depth requested from UICameraManeger; stays -1 until SetCameraDepth is called.
    /// </summary>
    private int m_window_depth = -1;
    private Action<Transform> m_touch_other_callback = null;
    /// <summary>
    /// Running offset above the window camera's depth for inner cameras: each scroll view adds 2 in
    /// ProcessCamera, and each added bloom or UI camera adds 1. Only SetCameraDepth resets it to 0.
    /// </summary>
    private int m_inner_cam_depth = 0;
    /// <summary>
    /// One render texture shared by the bloom cameras of every window, created on first use.
    /// </summary>
    private static RenderTexture m_render_texture;
    /// <summary>
    /// Static pool of bloom layers shared across windows, where true means taken; SetBloom claims
    /// the first free entry it enumerates and RecycleBloomLayer frees them.
    /// </summary>
    private static Dictionary<int, bool> BloomLayerDict = new Dictionary<int, bool>() {
        { 13, false},
        { 14, false},
        { 15, false} };
    public bool m_is_vertical_view = true;
    /// <summary>
    /// Transforms that received a camera prefab through SetBloom or SetNewCamera; SetCameraActive
    /// and RecycleBloomLayer walk this list.
    /// </summary>
    private List<Transform> m_new_add_cam_trans_list = new List<Transform>();
    protected ViewBase()
    {

    }
    public void Init()
    {
        // Runs once per instance; ProcessCamera and ViewBaseLua.Start both call Init, so later
        // calls stop here.
        if (m_is_init)
        {
            return;
        }
        m_is_init = true;

        JALVERIO.SetActive(true, transform);

        m_render_tree = RenderUtil.GenerateRenderTree(transform);
        RenderContainer rootRc = m_render_tree.m_node;
        // Aspect fit of the root container, with ratios from 1.7 to 1.8 left unchanged. Below 1.7
        // the height follows the width, e.g. a 1334x750 root on a 4:3 screen (ratio 1.333) becomes
        // 1334x1000.5. Above 1.8 the width follows the height, e.g. ratio 2.165 turns 1334x750
        // into about 1624x750.
        float sr = Screen.width * 1.0f / Screen.height;
        if (sr < 1.7)
        { 
            rootRc.m_size = new Vector2(rootRc.m_size.x, rootRc.m_size.x / sr);
        }
        else if (sr > 1.8)
        { 
            rootRc.m_size = new Vector2(rootRc.m_size.y * sr, rootRc.m_size.y);
        }

        if (TelnoNex.IsiPhoneX())
        {
            rootRc.m_size.x -= 2 * TelnoNex.IPhoneXAdaptHeight();
        }
        // Flagging the root makes the next layout pass apply the resized root.
        rootRc.m_is_dirty = true;

        m_views = transform.GetComponentsInChildren<LYScrollView>(true);

        // Requires a child named UICamera carrying both a Camera and a UICamera; if Find returns
        // null, GetComponent throws.
        m_camera = transform.Find("UICamera").GetComponent<Camera>();
        m_ui_camera = transform.Find("UICamera").GetComponent<UICamera>();
        this.AdjustCameraPositionAndNearFarPlane(m_camera);

        m_is_full_view = false;
        m_is_opaque_full_view = false;
        for (int i = 0, imax = this.transform.childCount; i < imax; ++i)
        {
            Transform child = this.transform.GetChild(i);
            // A child counts as a full page when its name ends in _page but not _pop_page and it
            // has head, body and foot children; any one of the listed background roots also makes
            // it opaque. Head, foot, the title bar and its two sprites are then widened to the
            // root's width.
            if (child.name.EndsWith("_page") && !child.name.EndsWith("_pop_page") && child.Find("head") != null && child.Find("body") != null && child.Find("foot") != null)
            {
                m_is_full_view = true;
                if (child.Find("win_bg_root")
                    || child.Find("win_bg_icon_root")
                    || child.Find("win_bg_battle_root")
                    || child.Find("win_bg_alliance_root")
                    || child.Find("win_bg_dragon_info_root")
                    || child.Find("win_bg_dragon_pop_root")
                    || child.Find("win_bg_hero_root"))
                {
                    m_is_opaque_full_view = true;
                }

                Transform head = child.Find("head");
                Transform foot = child.Find("foot");
                head.GetComponent<RenderContainer>().m_size = new Vector2(rootRc.m_size.x, head.GetComponent<RenderContainer>().m_size.y);
                foot.GetComponent<RenderContainer>().m_size = new Vector2(rootRc.m_size.x, foot.GetComponent<RenderContainer>().m_size.y);

                Transform winTitle = head.Find("win_title_root");
                if (winTitle != null)
                {
                    winTitle.GetComponent<RenderContainer>().m_size = new Vector2(rootRc.m_size.x, winTitle.GetComponent<RenderContainer>().m_size.y);

                    Transform headIcon = winTitle.Find("win_title_img");
                    if(headIcon != null)
                    {
                        UIBasicSprite iconSprite = headIcon.GetComponent<UIBasicSprite>();
                        iconSprite.width = (int)rootRc.m_size.x;
                    }

                    Transform cutbarIcon = winTitle.Find("cutbar_img");
                    if(cutbarIcon != null)
                    {
                        UIBasicSprite cutbarSprite = cutbarIcon.GetComponent<UIBasicSprite>();
                        cutbarSprite.width = (int)rootRc.m_size.x;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The default handler accepts every message by returning true; subclasses override it.
    /// </summary>
    public virtual bool OnMessage(string msg_name, Hashtable msg_param)
    {
        return true;
    }
    /// <summary>
    /// Hiding the window runs ProcessCamera(false), which hands back its camera and frees its bloom
    /// layers.
    /// </summary>
    private void OnDisable()
    {
        ProcessCamera(false);
    }

    private void OnApplicationQuit()
    {
        ViewBase.SetCameraCallback(null);
    }

    private void LateUpdate()
    {
        if (LateUpdateCallback != null)
        {
            LateUpdateCallback();
        }
    }

    private void Update()
    {
        if (UpdateCallback != null)
        {
            UpdateCallback();
        }

        // Only the Began phase of the first touch counts. A raycast from the current UI camera,
        // limited to its culling mask, reports the hit transform when it lies outside this window;
        // a miss reports nothing, and with no current camera the callback gets null.
        if (m_touch_other_callback != null)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    Vector3 pos = (Vector3)Input.GetTouch(0).position;
                    Camera camera = UICamera.currentCamera;
                    if (camera != null)
                    {
                        RaycastHit hit;
                        Ray ray = camera.ScreenPointToRay(pos);
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, camera.cullingMask))
                        {
                            Transform trans = hit.collider.transform;
                            if (!trans.IsChildOf(this.transform))
                            {
                                m_touch_other_callback(trans);
                            }
                        }
                    }
                    else
                    {
                        m_touch_other_callback(null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lays out the render tree through RenderUtil.UpdateUI with false as its second argument, then
    /// updates float-window positions from the last gathered scroll view to the first. Requires
    /// Init to have run.
    /// </summary>
    public void UpdateView()
    {
        RenderUtil.UpdateUI(m_render_tree, false);
        for (int i = m_views.Length - 1; i >= 0; --i)
        {
            m_views[i].UpdateFloatWindowPosition();
        }
    }


    /// <summary>
    /// Acts only on full-page windows. Every child ending in _page, pop pages included here, that
    /// has a foot/foot_extra_height_root container gets the height. The container is flagged dirty
    /// only when the height actually changes, so passing the same value triggers no relayout.
    /// </summary>
    public void SetFootExtra(float height)
    {
        if (IsFullView())
        {
            for (int i = 0, imax = this.transform.childCount; i < imax; ++i)
            {
                Transform child = this.transform.GetChild(i);
                if (child.name.EndsWith("_page"))
                {
                    Transform extra = child.Find("foot/foot_extra_height_root");
                    RenderContainer rc = extra != null ? extra.GetComponent<RenderContainer>() : null;
                    if (rc != null)
                    {
                        if (rc.m_size.y != height)
                        {
                            rc.m_size = new Vector2(rc.m_size.x, height);
                            rc.m_is_dirty = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the height of the first such container found, or 0 when the window is not a full
    /// page or no container exists.
    /// </summary>
    public float GetFootExtra()
    {
        if (IsFullView())
        {
            for (int i = 0, imax = this.transform.childCount; i < imax; ++i)
            {
                Transform child = this.transform.GetChild(i);
                if (child.name.EndsWith("_page"))
                {
                    Transform extra = child.Find("foot/foot_extra_height_root");
                    RenderContainer rc = extra != null ? extra.GetComponent<RenderContainer>() : null;
                    if (rc != null)
                    {
                        return rc.m_size.y;
                    }
                }
            }
        }

        return 0;
    }

    public bool IsFullView()
    {
        return m_is_full_view;
    }

    public bool IsOpaqueFullView()
    {
        return m_is_opaque_full_view;
    }

    public Camera GetViewCamera()
    {
        return m_camera;
    }

    /// <summary>
    /// Matches scroll views by GameObject name and returns the first match's camera, or null.
    /// </summary>
    public Camera GetScrollCamera(string name)
    {
        for (int i = 0, count = m_views.Length; i < count; i++)
        {
            LYScrollView view = m_views[i];
            if (view.name == name)
            {
                return view.m_camera_trans.GetComponent<Camera>();
            }
        }

        return null;
    }

    public int GetCameraDepth()
    {
        // The float depth is truncated to int.
        return (int)m_camera.depth;
    }

    /// <summary>
    /// Resetting the offset restarts inner-camera stacking from the new depth; while the GameObject
    /// is inactive, only the values are stored.
    /// </summary>
    public void SetCameraDepth(int depth)
    {
        m_window_depth = depth;
        m_inner_cam_depth = 0;
        if (this.gameObject.activeSelf)
        {
            ProcessCamera(true);
        }
    }

    /// <summary>
    /// Toggles input without hiding anything. The window and scroll-view UICameras stop or resume
    /// taking events, and drag scripts are switched. Drag momentum is zeroed so content stops
    /// moving, and on disable ImmediateConstrain runs on each scroll view.
    /// </summary>
    public void SetCameraEnable(bool enabled)
    {
        m_camera.transform.GetComponent<UICamera>().allowEvents = enabled;
        for (int i = 0; i < m_views.Length; i++)
        {
            UIDraggableCamera dragCamera = m_views[i].GetComponentInChildren<UIDraggableCamera>(true);
            UIDragCamera[] camera = m_views[i].GetComponentsInChildren<UIDragCamera>(true);
            if (camera != null)
            {
                for (int j = 0; j < camera.Length; j++)
                {
                    camera[j].enabled = enabled;
                }
            }

            if (dragCamera != null)
            {
                dragCamera.currentMomentum = Vector3.zero;
                dragCamera.enabled = enabled;
            }

            m_views[i].SetSpringPosition(false);
            if (!enabled)
            {
                m_views[i].ImmediateConstrain();
            }

            UICamera newCamera = m_views[i].m_camera_trans.GetComponent<UICamera>();
            if (newCamera != null)
            {
                newCamera.allowEvents = enabled;
            }
        }
    }

    /// <summary>
    /// Unlike SetCameraEnable, this switches the cameras themselves, including the BloomCamera and
    /// UICamera children added through SetBloom and SetNewCamera.
    /// </summary>
    public void SetCameraActive(bool active)
    {
        m_camera.enabled = active;
        m_ui_camera.enabled = active;
        for (int i = 0; i < m_views.Length; i++)
        {
            m_views[i].m_camera_trans.GetComponent<Camera>().enabled = active;
            UICamera newCamera = m_views[i].m_camera_trans.GetComponent<UICamera>();
            if (newCamera != null)
            {
                newCamera.enabled = active;
            }
        }

        for (int i = 0, count = m_new_add_cam_trans_list.Count; i < count; i++)
        {
            if (m_new_add_cam_trans_list[i].Find("BloomCamera"))
            {
                m_new_add_cam_trans_list[i].Find("BloomCamera").GetComponent<Camera>().enabled = active;
                UICamera newCamera = m_new_add_cam_trans_list[i].Find("BloomCamera").GetComponent<UICamera>();
                if (newCamera != null)
                {
                    newCamera.enabled = active;
                }
            }

            if (m_new_add_cam_trans_list[i].Find("UICamera"))
            {
                m_new_add_cam_trans_list[i].Find("UICamera").GetComponent<Camera>().enabled = active;
                UICamera newCamera = m_new_add_cam_trans_list[i].Find("UICamera").GetComponent<UICamera>();
                if (newCamera != null)
                {
                    newCamera.enabled = active;
                }
            }
        }
    }

    public void SetTouchOtherCallback(Action<Transform> callback)
    {
        m_touch_other_callback = callback;
    }

    public static void SetCameraCallback(Action<Transform, System.Object, bool> func)
    {
        ProcessCameraCallback = func;
    }

    /// <summary>
    /// Init runs first so the camera and scroll-view fields exist on a first call. Any camera held
    /// from before is returned before a new one is requested, so the window holds at most one at a
    /// time.
    /// </summary>
    private void ProcessCamera(bool show_camera)
    {
        Init();
        if (m_camera_obj != null)
        {
            UICameraManeger.GetInstance().ReturnWindowCamera(m_camera_obj, true);
            m_camera_obj = null;
        }

        if (show_camera)
        {
            // Scroll-view cameras sit 2 apart above the manager's depth. With depth 10 and two
            // views they get 12 and 14, and a later SetBloom camera takes 10 plus the next offset,
            // 15.
            m_camera_obj = UICameraManeger.GetInstance().GetCamera(this.transform, true, m_window_depth);
            JALVERIO.SetLayer(m_camera_obj.m_layer, this.transform);
            SetUICameraLayer(m_camera.gameObject, m_camera_obj.m_layer, m_camera_obj.m_camera_depth);
            JALVERIO.SetActive(false, m_camera_obj.m_camera);

            for (int i = 0, imax = m_views.Length; i < imax; ++i)
            {
                LYScrollView view = m_views[i];

                m_inner_cam_depth += 2;
                SetUICameraLayer(view.m_camera_trans.gameObject, m_camera_obj.m_layer, m_camera_obj.m_camera_depth + m_inner_cam_depth);
            }

            UICamera.ReSortCamera();
        }

        if(!show_camera)
        {
            this.RecycleBloomLayer();
        }

        // Only full-page windows notify the static callback.
        if (IsFullView() && ProcessCameraCallback != null)
        {
            ProcessCameraCallback(this.transform, this, show_camera);
        }
    }

    /// <summary>
    /// Sets the depth, then builds the culling and event masks as a single bit from the
    /// GameObject's current layer, e.g. layer 13 gives 1 &lt;&lt; 13 = 8192.
    /// </summary>
    private void SetUICameraLayer(GameObject view_camera, int layer, int depth)
    {
        UICamera ui_camera = view_camera.GetComponent<UICamera>();
        Camera camera = view_camera.GetComponent<Camera>();
        camera.depth = depth;
        if (camera != null)
        {
            camera.cullingMask = 1 << view_camera.layer;
        }
        if (ui_camera != null)
        {
            ui_camera.eventReceiverMask = 1 << view_camera.layer;
        }
    }

    /// <summary>
    /// Moves the camera 5 units back along world z and pushes both clip planes 5 further out. For a
    /// camera facing +z the planes keep their world positions, e.g. z 0 with near 0.1 and far 10
    /// becomes z -5 with near 5.1 and far 15.
    /// </summary>
    private void AdjustCameraPositionAndNearFarPlane(Camera camera)
    {
        int step = 5;
        var camera_trans = camera.transform;
        var camera_pos = camera_trans.position;
        camera_pos.z = camera_pos.z - step;
        camera_trans.position = camera_pos;
        camera.nearClipPlane = camera.nearClipPlane + step;
        camera.farClipPlane = camera.farClipPlane + step;
    }

    /// <summary>
    /// Does nothing when all three pool layers are taken. A transform that already has a
    /// BloomCamera child is relayered, restacked above the window camera and given new masks,
    /// without being added to the list here. Otherwise the window camera gets an AE_Bloom_mask
    /// once, and the BloomCamera prefab loads asynchronously for trans.
    /// </summary>
    public void SetBloom(Transform trans)
    {
        int BloomLayer = -1;
        foreach (var item in BloomLayerDict)
        {
            if(item.Value == false)
            {
                BloomLayer = item.Key;
                break;
            }
        }
        if(BloomLayer == -1)
        {
            return;
        }
        // The layer is claimed before the prefab has finished loading.
        BloomLayerDict[BloomLayer] = true;
        if (trans.Find("BloomCamera")!= null)
        {
            trans.Find("BloomCamera").GetComponent<Camera>().depth = m_camera.depth + ++m_inner_cam_depth;
            JALVERIO.SetLayer(BloomLayer, trans);
            trans.Find("BloomCamera").GetComponent<Camera>().cullingMask = 1 << BloomLayer;
            trans.Find("BloomCamera").GetComponent<UICamera>().eventReceiverMask = 1 << BloomLayer;
            return;
        }
        if (m_camera.GetComponent<AE_Bloom_mask>() == null)
        {
            AE_Bloom_mask bloom_mask = m_camera.gameObject.AddComponent<AE_Bloom_mask>();
            ResMgr.LoadObject("Materials/BloomBlend", (obj) => {
                bloom_mask.m_bloom_mask = (Material)obj;
            });
        }
        ResMgr.LoadPrefab("prefab/ui/BloomCamera", (arg1, arg2) =>
        {
            // The loaded camera copies the window camera's position, orthographic size and clip
            // planes, so it frames the same view. It renders only the claimed layer into the
            // shared texture, which is then bound to the mask material as _MainTex1.
            Transform trans_copy = m_camera.transform;
            Camera camera = arg2.GetComponent<Camera>();
            arg2.position = trans_copy.position;
            camera.orthographicSize = m_camera.orthographicSize;
            camera.nearClipPlane = m_camera.nearClipPlane;
            camera.farClipPlane = m_camera.farClipPlane;
            JALVERIO.SetLayer(BloomLayer, trans);
            camera.cullingMask = 1 << BloomLayer;
            camera.GetComponent<UICamera>().eventReceiverMask = 1 << BloomLayer;
            camera.depth = m_camera.depth + ++m_inner_cam_depth;
            if (m_render_texture == null)
            {
                // Screen-sized with a 16-bit depth buffer, created once; later windows reuse this
                // first size.
                m_render_texture = new RenderTexture(Screen.width, Screen.height, 16);
            }
            camera.targetTexture = m_render_texture;
            
            AE_Bloom_mask mask = m_camera.gameObject.GetComponent<AE_Bloom_mask>();
            mask.m_bloom_mask.SetTexture("_MainTex1", m_render_texture);

            m_new_add_cam_trans_list.Add(trans);
        }, null, trans.gameObject);
    }

    /// <summary>
    /// Returns each BloomCamera's layer to the shared pool; the transforms themselves stay in
    /// m_new_add_cam_trans_list.
    /// </summary>
    private void RecycleBloomLayer()
    {
        for (int i = 0, imax = m_new_add_cam_trans_list.Count; i < imax; ++i)
        {
            Transform trans = m_new_add_cam_trans_list[i];
            if (trans.Find("BloomCamera"))
            {
                int BloomLayer = trans.Find("BloomCamera").gameObject.layer;
                BloomLayerDict[BloomLayer] = false;
            }
        }
    }

    /// <summary>
    /// An existing UICamera child only gets restacked to the next depth slot. Otherwise the
    /// UICamera prefab loads asynchronously and receives the window camera's framing, masks for the
    /// given layer and the next depth slot.
    /// </summary>
    public void SetNewCamera(Transform trans, int layer)
    {
        if (trans.Find("UICamera") != null)
        {
            trans.Find("UICamera").GetComponent<Camera>().depth = m_camera.depth + ++m_inner_cam_depth;
            return;
        }
        ResMgr.LoadPrefab("prefab/ui/UICamera", (arg1, arg2) =>
        {
            Transform trans_copy = m_camera.transform;
            Camera camera = arg2.GetComponent<Camera>();
            arg2.position = trans_copy.position;
            camera.orthographicSize = m_camera.orthographicSize;
            camera.nearClipPlane = m_camera.nearClipPlane;
            camera.farClipPlane = m_camera.farClipPlane;
            camera.cullingMask = 1 << layer;
            camera.depth = m_camera.depth + ++m_inner_cam_depth;
            camera.GetComponent<UICamera>().eventReceiverMask = 1 << layer;

            m_new_add_cam_trans_list.Add(trans);
        }, null, trans.gameObject);
    }

    /// <summary>
    /// Vertical mode forces the root container to 750x1334, while false leaves the size unchanged.
    /// Requires Init, which builds m_render_tree.
    /// </summary>
    public void SetVerticalView(bool isVertical)
    {
        m_is_vertical_view = isVertical;
        if (m_is_vertical_view)
        {
            RenderContainer rootRc = this.m_render_tree.m_node;
            rootRc.m_size = new Vector2(750, 1334);
        }
    }
}

/// <summary>
/// C#-side window that only forwards OnMessage to the base.
/// </summary>
public class ViewBaseCSharp : ViewBase
{
    public ViewBaseCSharp()
    {

    }

    public override bool OnMessage(string msg_name, Hashtable msg_param)
    {
        return base.OnMessage(msg_name, msg_param);
    }
}

[LuaCallCSharp]
public class ViewBaseLua : ViewBase
{
    /// <summary>
    /// Invoked after Start's Init and then cleared, so it fires at most once.
    /// </summary>
    public Action InitFinshCallback = null;

    public ViewBaseLua()
    {

    }

    /// <summary>
    /// Lua-driven windows get Init here, before the callback runs.
    /// </summary>
    private void Start()
    {
        Init();

        if (InitFinshCallback != null)
        {
            InitFinshCallback();
            InitFinshCallback = null;
        }
    }

    [LuaCallCSharp]
    public override bool OnMessage(string msg_name, Hashtable msg_param)
    {
        return base.OnMessage(msg_name, msg_param);
    }
}
