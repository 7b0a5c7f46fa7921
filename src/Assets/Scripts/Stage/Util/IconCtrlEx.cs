/*
 * Waits for one UI object's downloadable icon bundle, then loads it through IconCtrl.LoadIcon.
 * SetIcon starts polling CheckLoadIcon every 0.1 seconds. Once the bundle is downloaded, the icon
 * is loaded, optionally resized, and the component removes itself. CacheTexInfo can switch the
 * UITexture to a placeholder border and type while waiting, and StopSetIcon or a finished load
 * restores the saved values.
 */
using UnityEngine;

/// <summary>
/// Description of DynamicLoadIcon.
/// </summary>
public class DynamicLoadIcon : MonoBehaviour {

    [SerializeField]
    private string m_icon_name;

    [SerializeField]
    private bool m_pixel_perfect;

    /// <summary>
    /// -1 means no size limit; set by SetIconLimitSize.
    /// </summary>
    [SerializeField]
    private float m_icon_size = -1;

    /// <summary>
    /// Used only when greater than zero.
    /// </summary>
    [SerializeField]
    private float m_icon_relative_size = -1;
    public static string m_pkg_name = "dyn_resource_icon";

    // 提高图片认知度需要
    [SerializeField]
    private bool m_has_init;
    [SerializeField]
    private UITexture m_tex;
    [SerializeField]
    private Vector4 m_size;
    [SerializeField]
    private UIBasicSprite.Type m_tex_type;

    public void SetIcon(string icon_name)
    {
        // Resets the size limit and the pixel-perfect flag, so SetIconLimitSize or SetPixelPerfect
        // must be called after this; the relative size is kept.
        this.m_pixel_perfect = false;
        this.m_icon_size = -1;
        this.m_icon_name = icon_name;

        CancelInvoke();
        // The first check runs immediately, then every 0.1 s until the download is seen or
        // StopSetIcon runs.
        InvokeRepeating("CheckLoadIcon", 0, 0.1f);
    }

    public void StopSetIcon()
    {
        CancelInvoke();
        if (m_has_init)
        {
            m_tex = this.transform.GetComponent<UITexture>();
            if (m_tex != null)
            {
                m_tex.border = m_size;
                m_tex.type = m_tex_type;
            }

            m_has_init = false;
        }
    }

    public void DelayLoadIcon()
    {
        Invoke("RealDelayLoadIcon", 0.2f);
    }

    private void RealDelayLoadIcon()
    {
        IconCtrl.LoadIcon(this.transform, this.m_icon_name);
    }

    private void CheckLoadIcon()
    {
        if (AssetUpdateManager.IsAssetDownloaded(m_pkg_name, m_icon_name + ".assetbundle"))
        {
            if (m_has_init)
            {
                m_tex = this.transform.GetComponent<UITexture>();
                if (m_tex != null)
                {
                    m_tex.border = m_size;
                    m_tex.type = m_tex_type;
                }
            }
            IconCtrl.LoadIcon(this.transform, this.m_icon_name);
            // Only one adjustment runs, in this order of precedence: size limit, then relative
            // size, then pixel-perfect.
            if (m_icon_size != -1)
            {
                UiUtil.AdjustToMaxSize(this.transform, m_icon_size);
            }
            else if (m_icon_relative_size > 0)
            {
                UiUtil.SetObjAdaptTexture(this.transform, m_icon_relative_size);
            }
            else if (m_pixel_perfect)
            {
                UiUtil.MakePixelPerfect(this.transform);
            }

            CancelInvoke();
            // Removed at once so later GetComponent lookups, such as the one in LoadIcon, no
            // longer find it.
            Object.DestroyImmediate(this);
        }
    }

    public void SetIconLimitSize(float size)
    {
        m_icon_size = size;
    }

    public void SetIconRelativeSize(float size)
    {
        m_icon_relative_size = size;
    }

    public void SetPixelPerfect()
    {
        m_pixel_perfect = true;
    }

    // 缓存下原来的信息
    public void CacheTexInfo()
    {
        // Guards against a second call overwriting the saved original border and type with the
        // placeholder ones.
        if (!m_has_init)
        {
            m_tex = this.transform.GetComponent<UITexture>();
            if (m_tex != null)
            {
                m_size = m_tex.border;
                m_tex_type = m_tex.type;
                m_tex.border = new Vector4(6, 6, 6, 6);
                m_tex.type = UIBasicSprite.Type.Focus;
                m_has_init = true;
            }
        }
    }
}
