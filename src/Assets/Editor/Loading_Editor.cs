/*
 * Drives a loading screen whose progress bar keeps moving forward between updates from the caller.
 * view_init prepares the widgets, scales the background on screens narrower than 1334:750, loads
 * the two background textures and picks a random tip. view_open or view_check_progress stores the
 * parameter table, resets the start time and restarts a repeating SetProgress call every 0.1 s.
 * SetProgress estimates the current progress from the stored rate, moves the slider through
 * SetProgressCoro and places a lazily created trail effect near the thumb. view_close unloads the
 * background textures, destroys both effects and stops the repeating call.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEditor;

public class LoadingView : WindowBaseView
{
    private UIPlayTween play_tween;
    private float m_start_time;
    private Hashtable m_invoke_param;
    private string m_tip_label;
    private GameObject mTrailEffect;
    private GameObject mLogoEffect;
    /// <summary>
    /// Starts at -1, which can never equal a slider value, so the first forward step always places
    /// the trail before the coroutine moves the bar.
    /// </summary>
    private float m_last_progress = -1f;

    public override void view_init(Hashtable map)
    {
        play_tween = m_trans.GetComponent<UIPlayTween>();
        m_ui_container.Prepare("loading_progress_bar", "loading_lb", "window_bg_root", 
            "bg_icon_1", "bg_icon_2", "logo_icon","fg_sp","thumb");

        //宽屏的适配
        if ((Screen.width * 1.0f / Screen.height) < (1334 * 1.0f / 750))
        {
            // A screen narrower than 1334:750 gets a uniform scale equal to the ratio of the two
            // aspects. For example, 1024x768 has an aspect of 1.333, which gives a scale of 1.779
            // / 1.333 ≈ 1.33 on all three axes.
            float temp = (Screen.width * 1.0f / Screen.height);
            float scale_value = (1334 * 1.0f / 750) / temp;//允许的最大缩放值
            m_ui_container["window_bg_root"].transform.localScale = new Vector3(scale_value, scale_value, scale_value);
        }
        
        // The bar starts empty, and SetProgress only ever moves it forward from here.
        m_ui_container["loading_progress_bar"].sliderValue = 0f;
        
        UITexture tex1 = m_ui_container["bg_icon_1"].transform.GetComponent<UITexture>();
        Texture tex_icon1 = Resources.Load("texture/loading_bg_1", typeof(Texture)) as Texture;
        tex1.mainTexture = tex_icon1;
        
        UITexture tex2 = m_ui_container["bg_icon_2"].transform.GetComponent<UITexture>();
        Texture tex_icon2 = Resources.Load("texture/loading_bg_2", typeof(Texture)) as Texture;
        tex2.mainTexture = tex_icon2;

        window_depth = Const.LAYER_BASIC + 92;
        Util.SetActive(m_trans,true);
        // The tip comes from the language's loading config and is null when that config has no
        // "data" field.
        m_ui_container["info_root"]["info_lb"].text = GetRandomLoginLoadingDesc();
        m_tip_label = string.Empty;
    }

    /// <summary>
    /// Created on first access from a Resources prefab under "body" and given body's layer. It
    /// lives until view_close destroys it and clears the field, so the next access builds a new
    /// one.
    /// </summary>
    private GameObject TrailEffect
    {
        get
        {
            if (mTrailEffect == null)
            {
                UnityEngine.Object prefab = Resources.Load("animation/Eff_UI_LoadingLine_trail", typeof(GameObject));
                mTrailEffect = (GameObject)UnityEngine.Object.Instantiate(prefab, m_ui_container["body"].transform, false);
                JALVERIO.SetLayer(m_ui_container["body"].gameObject.layer, mTrailEffect.transform, null);
            }
            return mTrailEffect;
        }
    }

    /// <summary>
    /// Puts the trail at the thumb, then shifts it right in local space by 50*(1-value), but never
    /// by less than 15. At a value of 0.2 the shift is 40; at 0.8 it would be 10, so it is raised
    /// to 15.
    /// </summary>
    private void UpdateProgressTrailEffect(Vector3 position)
    {
        TrailEffect.transform.position = m_ui_container["thumb"].transform.position;
        float slider_value = m_ui_container["loading_progress_bar"].sliderValue;
        int offset = Math.Max(15, (int)(50f * (1f - slider_value)));
        TrailEffect.transform.localPosition += new Vector3((float)offset, 0f, 0f);
    }

    /// <summary>
    /// The first call loads the logo effect asynchronously and creates it, textures and layer
    /// included, only when the load finishes. Later calls reactivate the existing instance.
    /// </summary>
    private void PlayLogoEffect()
    {
        if (mLogoEffect == null)
        {
            StartCoroutine(LoadFromResourcesFolder("animation/Eff_UI_LoadingLogo_b", (UnityEngine.Object assetObj) =>
            {
                mLogoEffect = (GameObject)UnityEngine.Object.Instantiate(assetObj, m_ui_container["body"].transform, false);
                mLogoEffect.transform.position = m_ui_container["logo_icon"].transform.position;
                SetLogoTexture();
                JALVERIO.SetLayer(m_ui_container["body"].gameObject.layer, mLogoEffect.transform, null);
            }));
        }
        else
        {
            mLogoEffect.SetActive(true);
        }
    }

    /// <summary>
    /// Needs mLogoEffect to be set. Each child is optional, and a texture is assigned only when
    /// both the child and the texture resource are found.
    /// </summary>
    private void SetLogoTexture()
    {
        Transform logo_icon_a = mLogoEffect.transform.Find("logo_icon_a");
        Transform logo_icon_b = mLogoEffect.transform.Find("logo_icon_b");
        if (logo_icon_a)
        {
            UITexture tex_a = logo_icon_a.GetComponent<UITexture>();
            UnityEngine.Object logo_icon = Resources.Load("texture/loading_logo_icon", typeof(Texture));
            if (logo_icon)
            {
                tex_a.mainTexture = (Texture)logo_icon;
            }
        }
        if (logo_icon_b)
        {
            UITexture tex_b = logo_icon_b.GetComponent<UITexture>();
            UnityEngine.Object logo_bg = Resources.Load("texture/loading_logo_bg", typeof(Texture));
            if (logo_bg)
            {
                tex_b.mainTexture = (Texture)logo_bg;
            }
        }
    }

    /// <summary>
    /// Yields once per frame until the asynchronous load is done, then hands the loaded asset to
    /// the callback.
    /// </summary>
    private IEnumerator LoadFromResourcesFolder(string path, Action<UnityEngine.Object> callback)
    {
        ResourceRequest loadAsync = Resources.LoadAsync(path, typeof(GameObject));
        while (!loadAsync.isDone)
        {
            yield return null;
        }
        callback(loadAsync.asset);
    }

    /// <summary>
    /// CancelInvoke comes before InvokeRepeating so that repeated opens do not stack timers. The
    /// table needs float "progress", "max_progress" and "rate" and a string "tip_label"; the casts
    /// here and in SetProgress throw without them.
    /// </summary>
    public override IEnumerator view_open(Hashtable hash_param)
    {
        CancelInvoke("SetProgress");
        m_invoke_param = hash_param;
        m_start_time = Time.realtimeSinceStartup;
        InvokeRepeating("SetProgress", 0.01f, 0.1f);

        float progress = (float)hash_param["progress"];
        float max_progress = (float)hash_param["max_progress"];
        m_tip_label = (string)hash_param["tip_label"];
        SetUpdateAssetInfo();
        PlayLogoEffect();
        yield break;
    }

    /// <summary>
    /// Same as view_open but without the logo effect. It restarts the estimate clock from the new
    /// table.
    /// </summary>
    public IEnumerator view_check_progress(Hashtable hash_param)
    {
        CancelInvoke("SetProgress");
        m_invoke_param = hash_param;
        m_start_time = Time.realtimeSinceStartup;
        InvokeRepeating("SetProgress", 0.01f, 0.1f);

        float progress = (float)hash_param["progress"];
        float max_progress = (float)hash_param["max_progress"];
        m_tip_label = (string)hash_param["tip_label"];
        SetUpdateAssetInfo();
        
        yield break;
    }


    /// <summary>
    /// Estimates progress as the stored progress plus rate times the seconds since the last open or
    /// check, capped at max_progress. For example, 0.3 + 0.05 * 4 s gives 0.5, which becomes 0.45
    /// if that is the max. The target x is that fraction of the way between fg_sp's corner 0 and
    /// corner 3.
    /// </summary>
    void SetProgress()
    {
        if (!m_invoke_param.ContainsKey("progress"))
        {
            return;
        }

        float progress = (float)m_invoke_param["progress"];
        float max_progress = (float)m_invoke_param["max_progress"];
        float rate = (float)m_invoke_param["rate"];
        progress += rate * (Time.realtimeSinceStartup - m_start_time);
        progress = Mathf.Min(progress, max_progress);
        float cur_progress = m_ui_container["loading_progress_bar"].sliderValue;
        Vector3[] corners = m_ui_container["fg_sp"].gameObject.GetComponent<UIWidget>().worldCorners;
        Vector3 target_position = new Vector3(corners[0].x + progress * (corners[3].x - corners[0].x),
            m_ui_container["fg_sp"].gameObject.transform.position.y, 0f);
        
        // Progress only moves forward; a value at or below the slider's current value leaves the
        // bar as it is.
        if (cur_progress < progress)
        {
            if (m_last_progress != cur_progress)
            {
                Vector3 cur_position = new Vector3(corners[0].x + cur_progress * (corners[3].x - corners[0].x),
                    m_ui_container["fg_sp"].gameObject.transform.position.y, 0f);
                UpdateProgressTrailEffect(cur_position);
            }
            StopCoroutine("SetProgressCoro");
            StartCoroutine(SetProgressCoro(m_ui_container["loading_progress_bar"], progress, target_position));
        }
        else
        {
            progress = cur_progress;
        }
    }

    /// <summary>
    /// Sets the slider at once, waits for the end of the frame, then records the value and places
    /// the trail from the thumb's new position.
    /// </summary>
    private IEnumerator SetProgressCoro(UITransform uiProgress, float progress, Vector3 targetPosition)
    {
        uiProgress.sliderValue = progress;
        yield return new WaitForEndOfFrame();
        m_last_progress = progress;
        UpdateProgressTrailEffect(targetPosition);
    }

    /// <summary>
    /// The label is hidden only when both size keys are missing. Otherwise it shows tip_label
    /// followed by the loaded share as a percentage with the "n" format; for example, 300 of 1200
    /// gives 25.00%. Outside release builds, an "extra_info" string is appended.
    /// </summary>
    void SetUpdateAssetInfo()
    {
        if (!m_invoke_param.ContainsKey("loaded_size") && !m_invoke_param.ContainsKey("total_size"))
        {
            m_ui_container["loading_lb"].active = false;
            return;
        }
        else
        {
            m_ui_container["loading_lb"].active = true;
        }
        int loaded_size = (int)m_invoke_param["loaded_size"];
        int total_size = (int)m_invoke_param["total_size"];

        string temp = m_tip_label;
        m_ui_container["loading_lb"].text = temp + (loaded_size * 100f / total_size).ToString("n") + "%";
        if (!Const.IS_RELEASE && m_invoke_param.ContainsKey("extra_info"))
        {
            m_ui_container["loading_lb"].text = temp + (loaded_size * 100f / total_size).ToString("n") + "%"
                + (string)(m_invoke_param["extra_info"]);
        }
    }

    /// <summary>
    /// Unloads the textures loaded in view_init and hides the window. It destroys both effects and
    /// clears their fields so they are rebuilt on the next use, then stops the SetProgress timer.
    /// </summary>
    public override IEnumerator view_close(Hashtable hash_param)
    {
        UITexture tex1 = m_ui_container["bg_icon_1"].transform.GetComponent<UITexture>();
        UITexture tex2 = m_ui_container["bg_icon_2"].transform.GetComponent<UITexture>();
        
        Resources.UnloadAsset(tex1.mainTexture);
        Resources.UnloadAsset(tex2.mainTexture);

        Util.SetActive(m_trans, false);

        if (mTrailEffect)
        {
            UnityEngine.Object.Destroy(mTrailEffect);
        }
        if (mLogoEffect)
        {
            UnityEngine.Object.Destroy(mLogoEffect);
        }
        mTrailEffect = null;
        mLogoEffect = null;

        CancelInvoke("SetProgress");
        yield break;
    }

    public static string GetCurLanguageString()
    {
        int language_id = ConfigUtil.GetIntField(ConfigType.LanguageId);
        return Util.GetCurLanguageString(language_id);
    }

    /// <summary>
    /// Loads the loading config for the current language and falls back to the english file when
    /// that one is missing.
    /// </summary>
    public static JSONObject GetLoginLoadingJson()
    {
        TextAsset text = Resources.Load("Config/loading_" + GetCurLanguageString()) as TextAsset;
        JSONObject json = text != null ? new JSONObject(text.bytes, false) : null;
        if (json == null)
        {
            text = Resources.Load("Config/loading_english") as TextAsset;
            json = new JSONObject(text.bytes, false);
        }
        return json;
    }

    /// <summary>
    /// Random.Range with int arguments excludes its upper bound, so every index from 0 to len-1 can
    /// be chosen. Returns null when the json is invalid or has no "data".
    /// </summary>
    public static string GetRandomLoginLoadingDesc()
    {
        JSONObject json = GetLoginLoadingJson();
        if (JSONObject.IsValid(json)
            && json.HasField("data"))
        {
            JSONObject json_list = json["data"];
            int len = json_list.list_count;
            int rand_index = UnityEngine.Random.Range(0, len);
            return json_list[rand_index].str;
        }
        return null;
    }
}
