using System.Collections;
using JsonUtils;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Draws the debug login menu. On open it shows the stored UID, a background texture, a status line
/// built from the quick-login config, the build time and a device profile line. On close it unloads
/// the texture and plays the tween backward. The FPS and Lua-memory checkboxes add or toggle
/// overlay components on the "Game" object.
/// </summary>
public class AMeauView : WindowBaseView {

    private UIPlayTween m_play_tween;
    public static bool DEVELOPER_USER = false;
    public static float TEST_VERSION = 0.9f;
    public static bool TEST_USER = true;

    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare(new string[]{"bg_icon" });

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        // A saved "aoe_config.json" in persistent storage is deleted each time the view is set up.
        string fpath = TelnoNex.GetPersistentDataPath() + "/aoe_config.json";
        if (File.Exists(fpath)) {
            File.Delete(fpath);
        }
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        int key = ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY);
        m_ui_container["login_uid_input"].input.value = key.ToString();

        UITexture icon_tex = m_ui_container["bg_icon"].transform.GetComponent<UITexture>();
        // The texture is loaded on every open, and view_close unloads it through
        // Resources.UnloadAsset.
        Object loadpic = Resources.Load("texture/1001-31",typeof(Texture));
        icon_tex.mainTexture = (Texture)loadpic;

		bool if_cache = BinDatabase.LoginOver;
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        // Precedence runs from a replaced account, to quick login being off, to the stored UID.
        if (ConfigUtil.GetField(ConfigType.IsAccountReplaced).b) {
            m_ui_container["load_status_info_lb"].text = "当前使用新账号";
        } else if (!ConfigUtil.GetField(ConfigType.USE_QUICK_LOGIN).b) {
            m_ui_container["load_status_info_lb"].text = "当前走正常账号流程";
        } else {
            m_ui_container["load_status_info_lb"].text = "当前使用UID ：" + key.ToString();
        }
        m_ui_container["build_time"].text = "Build Time ：" + Util.SecToYMDHMS(Const.BUILD_VERSION_TIME);

        SetProfileInfo();
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        UITexture icon_tex = m_ui_container["bg_icon"].transform.GetComponent<UITexture>();
        Resources.UnloadAsset(icon_tex.mainTexture);

        // When there is a tween, it plays backward instead of hiding the window directly.
        if (m_play_tween != null) {
            m_play_tween.Play(false);
        } else {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }

	public IEnumerator view_clear_uid_btn(Hashtable hash_param) {
		m_ui_container["login_uid_input"].input.value = ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY).ToString();
		m_ui_container["load_status_info_lb"].text = "当前走正常账号流程";
		yield break;
	}

	public IEnumerator view_set_uid_btn(Hashtable hash_param) {
		m_ui_container["load_status_info_lb"].text = "当前使用UID ：" + ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY).ToString();
		yield break;
	}

	public IEnumerator view_new_account_btn(Hashtable hash_param) {
		m_ui_container["load_status_info_lb"].text = "当前使用新账号";
		yield break;
	}

	void view_get_token_btn(Hashtable map) {
	}

	IEnumerator GetAndSendNotiToken() {
		yield break;
	}

	private void SetProfileInfo() {
		
		// Frequency and memory sizes are reported in megabytes or megahertz and scaled here. For
		// example, 2400 becomes "2.4GHz". The "#.#" format drops a leading zero, so 512 MB of
		// graphics memory shows as ".5GB".
		string cpu = "CPU:" + (SystemInfo.processorFrequency / 1000.0f).ToString("#.#") + "GHz";
		string ram = "RAM:" + (SystemInfo.systemMemorySize / 1000.0f).ToString("#.#") + "GB";
		string gmo = "Graphics:" + (SystemInfo.graphicsMemorySize / 1024.0f).ToString("#.#") + "GB";
		string quality = ResMgr.IsLowProfileDevice() ? "低端机" : (ResMgr.IsMediumProfileDevice() ? "中端机" : "高端机");
		string gid = "GID:" + TelnoNex.GetDeviceId();
		m_ui_container["bottom"]["profile_lb"].text = cpu + "  " + ram + "  " + gmo + "  " + quality ;
		
		// Both overlays start switched off on each open, whatever state they were left in.
		JALVERIO.SetCheckBox(false, m_ui_container["bottom"]["fps_checkbox"].transform);
		SetShowFPS(false);
		JALVERIO.SetCheckBox(false, m_ui_container["bottom"]["luamemory_checkbox"].transform);
		SetShowLuaMemory(false);
	}
	
	/// <summary>
	/// Turning on adds the component to "Game" if it is missing. Turning off only disables a
	/// component that already exists and never adds one.
	/// </summary>
	private void SetShowFPS(bool status) {
		
		if (status) {
			ShowFPS _m_show = GameObject.Find("Game").GetComponent<ShowFPS>();
			if ( _m_show == null ) {
				_m_show = GameObject.Find("Game").AddComponent<ShowFPS>();
			}
			if ( _m_show != null ) {
				_m_show.enabled = true;
			}
		} else {
			ShowFPS _m_show = GameObject.Find("Game").GetComponent<ShowFPS>();
			if( _m_show != null ) {
				_m_show.enabled = false;
			}
		}
	}

	public IEnumerator view_fps_checkbox(Hashtable hash_param) {
		// The overlay follows the checkbox's current state, which is read back from the UI.
		SetShowFPS(JALVERIO.GetCheckBox(m_ui_container["bottom"]["fps_checkbox"].transform));
		yield break;
	}


	private void SetShowLuaMemory(bool status) {
		
		if (status) {
			ShowLuaMemory _m_show = GameObject.Find("Game").GetComponent<ShowLuaMemory>();
			if ( _m_show == null ) {
				_m_show = GameObject.Find("Game").AddComponent<ShowLuaMemory>();
			}

			if ( _m_show != null ) {
				_m_show.enabled = true;
			}
		} else {
			ShowLuaMemory _m_show = GameObject.Find("Game").GetComponent<ShowLuaMemory>();
			if( _m_show != null ) {
				_m_show.enabled = false;
			}
		}
	}
	
	public IEnumerator view_luamemory_checkbox(Hashtable hash_param) {
		SetShowLuaMemory(JALVERIO.GetCheckBox(m_ui_container["bottom"]["luamemory_checkbox"].transform));
		yield break;
	}
}
