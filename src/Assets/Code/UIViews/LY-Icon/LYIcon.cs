/*
 * Shows a named icon on the UIBasicSprite of the same object by passing the name to
 * IconUtil.LoadIcon, with a callback that puts back the sprite's type and border, which are
 * captured once. OnEnable builds that callback and picks synchronous loading for sprites wider or
 * taller than 512. It loads only static icons or sprites larger than 256 on a side; SetIconName
 * triggers any other load. When merge sizing is on, a coroutine waits each frame for the sprite's
 * texture name to end with the icon name, then scales the sprite to fit the limit box. SetIconName
 * and OnDisable ask ResMgr to unload textures larger than 256.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// icon的name对应的尺寸比例不能小于里面的scale比例(即不放大)
/// </summary>
public class LYIcon : MonoBehaviour {
	#region constructor
	//----
	//for editor
	[HideInInspector][SerializeField] string m_icon_name = string.Empty;						//图片名或标签名
	//----
	[HideInInspector][SerializeField] bool m_is_static = true;							//true:静态加载 false:动态更新
	[HideInInspector][SerializeField] bool m_need_merge = false;							//true:合图加载 false:普通加载
	/// <summary>
	/// Limit box used by InitMergeFunc; if either limit is left at 0, the fitted sprite gets a
	/// width and height of 0.
	/// </summary>
	[HideInInspector][SerializeField] int m_limit_width = 0;								//合图界限宽度
	[HideInInspector][SerializeField] int m_limit_height = 0;							//合图界限高度
	[HideInInspector][SerializeField] Vector4 m_tex_border = new Vector4();
	[HideInInspector][SerializeField] UIBasicSprite.Type m_tex_type = UIBasicSprite.Type.Simple;
	//----
	[HideInInspector][SerializeField] bool m_has_init = false;
	#endregion
	#region func
	/// <summary>
	/// Assigned only in OnEnable, so a SetIconName call made before the component is first enabled
	/// passes null to IconUtil.LoadIcon.
	/// </summary>
	private Callback<Texture> load_callback;
	private System.Action<UIBasicSprite> LoadedCallback;
	/// <summary>
	/// Set in OnEnable from the sprite's size and reused by later SetIconName calls.
	/// </summary>
	private bool is_syn = false;

	//for c#
	public void SetIconName(string icon_name, bool is_static, bool is_editor = false) {
		if (string.IsNullOrEmpty(icon_name)) {
			return;
		}
		// With is_editor true, only the name and static flag are stored: nothing is unloaded or
		// loaded.
		if (!is_editor)
			UnInit();
		m_icon_name = icon_name;
		m_is_static = is_static;
		if (!is_editor) {
			// UnInit ran before m_icon_name was overwritten, so the previous icon's name is the
			// one released.
			IconUtil.LoadIcon(transform, m_icon_name, load_callback, is_syn);
		}
		//----
		if (m_need_merge) {
			// Installs the fit-to-limits callback and starts a wait for the new texture.
			SetLoadedCallback(InitMergeFunc());
		}
	}

	public string IconName {
		get {
			return m_icon_name;
		}
	}

	public void SetLoadedCallback(System.Action<UIBasicSprite> callback) {
		LoadedCallback = callback;
		// Each call starts another coroutine, and every running one invokes whatever
		// LoadedCallback holds when its wait ends.
		if (LoadedCallback != null)
			StartCoroutine(WaitLoaded());
	}

	public void SetLoadMergeSize(bool need_merge, int width = 0, int height = 0) {
		m_need_merge = need_merge;
		m_limit_width = width;
		m_limit_height = height;
	}

	private void InitTexRef() {
		UIBasicSprite tex = transform.GetComponent<UIBasicSprite>();
		if (tex != null) {
			m_tex_border = tex.border;
			m_tex_type = tex.type;
		}
	}

	private void OnEnable() {
		//----
		load_callback = delegate(Texture obj) {
			var tex = transform.GetComponent<UIBasicSprite>();
			if (tex != null) {
				tex.type = m_tex_type;
				tex.border = m_tex_border;
			}
		};
		// m_has_init is serialized, so the type and border are captured once and kept across
		// enable cycles.
		if (!m_has_init) {
			m_has_init = true;
			InitTexRef();
		}
		//----
		if (m_need_merge) {
			LoadedCallback = InitMergeFunc();
		}
		var icon = transform.GetComponent<UIBasicSprite>();
		bool is_bg = false;
		if (icon != null) {
			// Example: a 600x100 sprite loads synchronously and counts as background; a 300x100
			// sprite counts as background but loads asynchronously.
			is_syn = icon.width > 512 || icon.height > 512;
			is_bg = icon.width > 256 || icon.height > 256;
		}
		if (m_is_static || is_bg) {
			if (!string.IsNullOrEmpty(m_icon_name)) {
				IconUtil.LoadIcon(transform, m_icon_name, load_callback, is_syn);
				if (LoadedCallback != null)
					StartCoroutine(WaitLoaded());
			}
		}
	}


	private void UnInit() {
		//----
		UIBasicSprite ut = transform.GetComponent<UIBasicSprite>();
		if (ut != null && ut.mainTexture != null) {
			// Tests the size of the texture now on the sprite, not the sprite's own size.
			if (ut.mainTexture.width > 256 || ut.mainTexture.height > 256) {
				ResMgr.AsynUnloadIcon(m_icon_name);
			}
		}
	}
	private void OnDisable() {
		UnInit();
	}
	//----

	private System.Action<UIBasicSprite> InitMergeFunc() {
		System.Action<UIBasicSprite> func = delegate(UIBasicSprite bs) {
			float rate_x = 1.0f * m_limit_width / bs.mainTexture.width;
			float rate_y = 1.0f * m_limit_height / bs.mainTexture.height;
			// Uses the smaller ratio so both sides fit; with limits 200x100 and a 400x100 texture,
			// rate_x 0.5 < rate_y 1.0, giving 200x50.
			if (rate_x >= rate_y) {
				bs.width = (int)(bs.mainTexture.width * rate_y);
				bs.height = (int)(bs.mainTexture.height * rate_y);
			} else {
				bs.width = (int)(bs.mainTexture.width * rate_x);
				bs.height = (int)(bs.mainTexture.height * rate_x);
			}
		};
		return func;
	}

	private IEnumerator WaitLoaded() {
		var bs = transform.GetComponent<UIBasicSprite>();
		if (bs != null) {
			// The suffix test keeps waiting while the sprite still shows an earlier texture.
			while (!(bs.mainTexture != null && bs.mainTexture.name.EndsWith(m_icon_name))) {
				yield return new WaitForEndOfFrame();
			}
			if (LoadedCallback != null)
				LoadedCallback.Invoke(bs);
		}
	}
	#endregion
}
