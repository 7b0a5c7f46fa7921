/*
 * Creates one floating-text root under a parent transform and keeps its HUDText component in a
 * static field, which the show method then writes to. InitHudText must run before ShowHudTest,
 * because the show call reads that field. The field holds only the component from the most recent
 * successful creation.
 */
using UnityEngine;

public class HudTextControl : MonoBehaviour {
	public static string m_hudtextroot_path = "prefab/ui/hudtextprefab/HudTextRoot";
	public static HUDText hudText;

	/// <summary>
	/// 创建飘字
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="textOffset">Text offset.</param>
	public static void InitHudText(Transform parent, Vector2 textOffset, bool needPanel = false, int sortingId = 0) {
		if(parent == null) {
			Debug.LogError("Error:partent cant null");
			return;
		}

		// If the parent already has a HudTextRoot child, this returns early and the static hudText
		// keeps whatever it last pointed to.
		Transform oldObj = Util.GetTrans (parent, "HudTextRoot");
		if (oldObj != null) {
			return;
		}

		// Loading is tried a second time if the first call returns null.
		GameObject obj = ResourceManager.LoadInstantiate(m_hudtextroot_path);
		if(obj == null) {
			obj = ResourceManager.LoadInstantiate(m_hudtextroot_path);
		}

		Transform tform = obj.transform;
		tform.parent = parent;//相对关系,不用managerResource.InstantiateObject
		obj.layer = parent.gameObject.layer;

		tform.localScale = Vector3.one;
		tform.localPosition = Vector3.zero;

		Transform target = Util.GetTrans(tform, "target");
		// The offset is added to the target's current local x and y, and z is reset to 0. For
		// example, a target at (0, 50) with an offset of (10, -5) moves to (10, 45).
		target.localPosition = new Vector3(target.localPosition.x + textOffset.x,
			target.localPosition.y + textOffset.y, 0);

		Transform textTrans = Util.GetTrans(tform, "hudtext");

		// The optional UIPanel gives the text object its own sorting layer id.
		if(needPanel) {
			UIPanel panel = textTrans.gameObject.AddComponent<UIPanel>();
			panel.sortingLayerId = sortingId;
		}

		hudText = textTrans.gameObject.GetComponent<HUDText>();
	}
		
	/// <summary>
	/// 显示飘字
	/// </summary>
	/// <param name="content">Content.</param>
	public static void ShowHudTest(object content, Color font_color, Font text_font = null, int font_size = 16, float dur_time = 0) {
		// Font size and the optional font are set on the shared component before the entry is
		// added.
		hudText.fontSize = font_size;
		if(text_font != null) {
			hudText.trueTypeFont = text_font;
		}
		hudText.Add(string.Empty, content, font_color, dur_time);
	}
}
