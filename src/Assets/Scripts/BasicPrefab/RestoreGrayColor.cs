using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Switches a UI subtree between a greyed, non-clickable look and its original look. On first use
/// TryInit snapshots the colours of the UIBasicSprite and UILabel widgets Util.GetAllWidget
/// collects under this transform, plus one BoxCollider. SetGray paints sprites black, labels a
/// fixed gray and disables the collider; Reset restores the snapshot and re-enables it, and
/// OnDisable calls Reset.
/// </summary>
public class RestoreGrayColor : MonoBehaviour {
	List<SpriteColor> m_sprite_list = new List<SpriteColor>();
	List<LabelColor> m_label_list = new List<LabelColor>();
	private BoxCollider m_box;

	struct LabelColor {
		public UILabel m_label;
		public Color m_color;
	}

	struct SpriteColor {
		public UIBasicSprite m_sprite;
		public Color m_color;
	}

	private bool mInit = false;
	private Color mGrayColor;
	/// <summary>
	/// Runs once, so colours changed after the first call are not captured and Reset restores the
	/// earliest ones.
	/// </summary>
	private void TryInit() {
		if(!mInit) {
			List<UIBasicSprite> sprite_list = new List<UIBasicSprite>();
			Util.GetAllWidget<UIBasicSprite>(this.transform, ref sprite_list);
			
			foreach(UIBasicSprite sprite in sprite_list) {
				SpriteColor color = new SpriteColor();
				color.m_sprite = sprite;
				color.m_color = sprite.color;
				m_sprite_list.Add(color);
			}
			
			List<UILabel> label_list = new List<UILabel>();
			Util.GetAllWidget<UILabel>(this.transform, ref label_list);
			
			foreach(UILabel label in label_list) {
				LabelColor color = new LabelColor();
				color.m_label = label;
				color.m_color = label.color;
				m_label_list.Add(color);
			}

			// Only the first BoxCollider on this object or its active children is toggled.
			m_box = this.transform.GetComponentInChildren<BoxCollider>();
			mGrayColor = UiUtil.IntToColor("#c7c8c8ff");

			mInit = true;
		}
	}

	/// <summary>
	/// Unity also calls a method named Reset in the editor when the component is added or reset.
	/// </summary>
	public void Reset() {
		TryInit();

		foreach(SpriteColor color in m_sprite_list) {
			color.m_sprite.color = color.m_color;
		}
		
		foreach(LabelColor color in m_label_list) {
			color.m_label.color = color.m_color;
		}

		if(m_box != null) {
			m_box.enabled = true;
		}
	}

	public void SetGray() {
		TryInit();

		foreach(SpriteColor color in m_sprite_list) {
			color.m_sprite.color = Color.black;
		}
		
		foreach(LabelColor color in m_label_list) {
			color.m_label.color = mGrayColor;
		}

		if(m_box != null) {
			m_box.enabled = false;
		}
	}

	void OnEnable() {
		TryInit();
	}

	void OnDisable() {
		TryInit();
		Reset();
	}
}
