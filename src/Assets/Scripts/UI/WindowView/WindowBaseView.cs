/*
 * Base view for windows. On each enable it sets up the transform container, can convert atlas
 * sprites into loose textures, and loads background icons. It then recentres the window and takes
 * a UI camera whose layer it applies to the window. The camera comes from UICameraManeger at
 * m_window_depth: changing window_depth or opening with "top" returns the held camera and takes a
 * new one, and OnDisable hands it back. A repeating SetGems check runs once a second while the
 * window is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class WindowBaseView : BaseView
{
    #region unity
    protected string m_item_path = "prefab/ui/ui_use_item/";

    private int m_total_node;
    #endregion

    #region scene_node
    private int m_window_depth;
    /// <summary>
    /// The setter has a side effect: each assignment re-acquires the camera at the new depth.
    /// </summary>
    public int window_depth
    {
        get { return m_window_depth; }
        set 
        {
            m_window_depth = value;
            SetCamera();
        }
    }

    /// <summary>
    /// Camera held by this window between SetCamera and OnDisable; null while none is held.
    /// </summary>
    public CameraQueueObj m_camera_obj = null;

    public TransContainer m_ui_container;
    #endregion

    public override void view_init(Hashtable map)
    {
    }

    public override void view_uninit(Hashtable map)
    {
        
    }

    public override IEnumerator view_open(Hashtable map)
    {
        bool b = false;
        if (map.Contains("top"))
        {
            // Unboxing cast, so "top" must be a bool; it arrives through the AddParam call in
            // WindowBaseCtl.action_open.
            b = (bool)map["top"];
        }

        if (b)
        {
            // false is passed on as consider_active to ReturnWindowCamera when the old camera is
            // handed back.
            SetCamera(false);
        }

        yield break;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        yield break;
    }

    #region func
    private List<Transform> m_gem_tran_list = new List<Transform>();
    public IEnumerator view_gem_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("Iap", "action_open"), new Hashtable());
        yield break;
    }

    public virtual void OnEnable()
    {
        // m_trans is null only before the first enable, so the container and gem button list are
        // built once and reused on later enables.
        if (m_trans == null)
        {
            m_trans = transform;
            m_ui_container = new TransContainer(m_trans);
            m_gem_tran_list = Util.GetAllTrans(m_trans, "gem_btn");
        }

        // Conversion runs before AddSlide because AddSlide wires sliders to UITexture children,
        // which TransformSPToTex creates from the sprites.
        if (Const.IS_ART && m_trans.name!= "IapPromotedefault_uiwindow")
        {
            TransformSPToTex();

            SetTexture();

            AddSlide();
        }

        SetBackground();
        SetFrameFrontBg();

        m_trans.localPosition = Vector3.zero;

        SetCamera();

        // Cancelling first keeps a re-enable from stacking a second repeating call.
        CancelInvoke("SetGems");
        InvokeRepeating("SetGems", 0.01f, 1.0f);
    }

    private void AddSlide()
    {
        UISlider[] slides = transform.GetComponentsInChildren<UISlider>();
        foreach (UISlider slider in slides)
        {
            UITexture[] tex = slider.GetComponentsInChildren<UITexture>();
            foreach (UITexture t in tex)
            {
                // Sliders are matched by child name; children with other names are left
                // unassigned.
                if (t.transform.name == "fg_sp" || t.transform.name == "Foreground" || t.transform.name == "foreground" || t.transform.name == "hero_energy_fg")
                {
                    slider.foregroundWidget = t;
                }
                else if (t.transform.name == "bg_sp" || t.transform.name == "Background" || t.transform.name == "backround" || t.transform.name == "hero_energy_bg")
                {
                    slider.backgroundWidget = t;
                }
            }
        }
    }

    public static string TEXTURE_PATH = "test_texture/";
    private void TransformSPToTex()
    {
        // Passing true includes inactive children.
        UISprite[] sps = transform.GetComponentsInChildren<UISprite>(true);

        foreach (UISprite sp in sps)
        {
            string spName = null;
            spName = sp.spriteName;

            UISprite atlasSprite = Util.GetOneWidget<UISprite>(sp.transform);
            // Sprites without atlas data are skipped and keep their UISprite.
            UISpriteData sd = atlasSprite.GetAtlasSprite();
            if (sd == null)
            {
                continue;
            }

            // The new texture copies pivot, position, depth, size, colour, type and the sprite
            // border, whose Vector4 order is left, bottom, right, top.
            UITexture texture = sp.gameObject.AddComponent<UITexture>();
            if (atlasSprite != null)
            {
                Vector3 position = atlasSprite.transform.localPosition;
                texture.pivot = atlasSprite.pivot;
                texture.transform.localPosition = atlasSprite.transform.localPosition;
                texture.depth = atlasSprite.depth;
                texture.width = atlasSprite.width;
                texture.height = atlasSprite.height;
                texture.color = atlasSprite.color;
                texture.type = atlasSprite.type;

                texture.transform.localPosition = position;
                texture.border = new Vector4(sd.borderLeft, sd.borderBottom, sd.borderRight, sd.borderTop);

                // The sprite is removed at once; spName was read beforehand and names the texture
                // loaded below.
                DestroyImmediate(atlasSprite);
            }

            Texture tex = LoadTexture(spName);
            texture.mainTexture = tex;
        }
    }

    public static Texture LoadTexture(string sp_name)
    {
        Texture texture;

        // Example: a sprite named "btn" loads "test_texture/btn" from Resources. Resources.Load
        // returns null when no such asset exists, leaving the texture empty.
        UnityEngine.Object o = Resources.Load(TEXTURE_PATH + sp_name, typeof(Texture));
        texture = (Texture)o;

        return texture;
    }

    private void SetBackground()
    {
        List<Transform> bg_roots = Util.GetAllTransContains(m_trans, "window_bg_root");
        for(int i = 0; i < bg_roots.Count; i ++)
        {
            // Each background root's "bg" child gets a centred pivot if it is a sprite, then a
            // fixed icon loaded through IconCtrl.
            Transform bg = Util.GetTrans(bg_roots[i], "bg");
            if (bg != null)
            {
                UISprite sprite = bg.GetComponent<UISprite>();
                if (sprite != null)
                    sprite.pivot = UIWidget.Pivot.Center;

                IconCtrl.LoadIcon(bg, "1001-31", false);
            }
        }
    }

    private void SetFrameFrontBg()
    {
        List<Transform> front_bg_roots = Util.GetAllTransContains(m_trans, "frame_front_bg_root");
        for (int i = 0; i < front_bg_roots.Count; i++)
        {
            UITexture sprite = front_bg_roots[i].GetComponent<UITexture>();
            // Only roots that carry a UITexture receive the front icon.
            if (sprite != null)
            {
                IconCtrl.LoadIcon(front_bg_roots[i], "1001-32", false);               
            }
        }       
    }

    private void SetTexture()
    {
        UITexture[] tes = m_trans.GetComponentsInChildren<UITexture>();

        foreach (UITexture te in tes)
        {
            // Each texture is reloaded through IconCtrl under its current texture name; unnamed
            // textures and the background icon id are skipped.
            if (te.mainTexture != null && te.mainTexture.name != null && te.mainTexture.name != "1001-31")
            {
                bool b = IconCtrl.LoadIcon(te.transform, te.mainTexture.name, false);
            }
        }
    }

    private void SetCamera(bool consider_active= true)
    {
        // The held camera is returned before a new one is taken, so the window holds at most one.
        if (m_camera_obj != null)
        {
            UICameraManeger.GetInstance().ReturnWindowCamera(m_camera_obj, consider_active);
        }

        m_camera_obj = UICameraManeger.GetInstance().GetCamera(m_trans, true, m_window_depth);

        Util.SetLayer(m_trans.gameObject, m_camera_obj.m_layer);
    }

    protected IEnumerator view_set_adv_info(Hashtable map)
    {
        yield break;
    }

    private void SetAdvItemValue()
    {

    }

    private IEnumerator view_refresh_adv_window(Hashtable map)
    {
        // Reopens only when the advert content root exists and is active. The plugin to reopen
        // comes from the "cur_plugin" value added by WindowBaseCtl.action_refresh_adv_window.
        if (m_ui_container["adv_info_content_root"] != null && m_ui_container["adv_info_content_root"].active)
        {
            string cur_p_name = (string)map["cur_plugin"];
            Debug.Log(cur_p_name);
            Hashtable param = new Hashtable();
            param.Add("refresh_adv", false);
            MsgManager.Broadcast(MsgHelper.Action(cur_p_name, "action_open"), param);
        }

        yield break;
    }

    public virtual void OnDisable()
    {
        // The field is cleared so a later SetCamera does not return the same camera twice.
        UICameraManeger.GetInstance().ReturnWindowCamera(m_camera_obj);
        m_camera_obj = null;

        // The node count is taken on disable; outside release builds, windows with more than 500
        // nodes are logged.
        m_total_node = Util.GetChildCount(transform);
        if (!Const.IS_RELEASE && m_total_node > 500)
        {
            LogUtil.OperateLog("PREFAB_NODE_STAT:" + transform.name + ", node:" + m_total_node);
        }
    }

    public int TotalNodeCount()
    {
        // Returns the count from the most recent disable, or 0 before the first one.
        return m_total_node;
    }

    private void SetGems()
    {
        // Stops the repeating call once the window's GameObject is inactive.
        if (!Util.GetActive(m_trans.gameObject))
        {
            CancelInvoke("SetGems");
            return;
        }
    }
    #endregion
}
