/*
 * Drives a debug login menu. Buttons pick which backend the URL config uses and then start the
 * game load. Others set, clear or replace the quick-login UID kept in config, and the checkbox
 * actions re-render the view.
 */
using System.Collections;
using UnityEngine;

public class AMeauCtl : WindowBaseCtl {

	public override IEnumerator action_open(Hashtable hash_param) {
		yield return StartCoroutine(base.action_open(hash_param));
		this.RenderView(hash_param);

	}

	public override IEnumerator action_close(Hashtable map) {
		RenderView(map);
		yield break;
	}

	/// <summary>
	/// The choice is stored where LoadDataFromJson reads it as the last key in non-release builds.
	/// The menu then starts the game load and closes itself. The dev and num buttons do the same
	/// with their own values.
	/// </summary>
	IEnumerator action_test_use_btn(Hashtable map) {
        UrlReplaceModel.BACKSTAGE_SELECT = BACKSTAGE_SELECT_TYPE.test;
        MsgManager.Broadcast("system:game_load", new Hashtable());
		MsgManager.Broadcast("AMeau:action_close", new Hashtable());
		yield break;
	}

	IEnumerator action_dev_use_btn(Hashtable map) {
        UrlReplaceModel.BACKSTAGE_SELECT = BACKSTAGE_SELECT_TYPE.dev;
        MsgManager.Broadcast("system:game_load", new Hashtable());
		MsgManager.Broadcast("AMeau:action_close", new Hashtable());
		yield break;
	}
    IEnumerator action_num_use_btn(Hashtable map)
    {
        UrlReplaceModel.BACKSTAGE_SELECT = BACKSTAGE_SELECT_TYPE.num;
        MsgManager.Broadcast("system:game_load", new Hashtable());
        MsgManager.Broadcast("AMeau:action_close", new Hashtable());
        yield break;
    }

	/// <summary>
	/// Accepts only a whole number above 0 that differs from the stored key. For example, "123"
	/// with a stored 0 is saved, while "abc", "0" or an unchanged UID opens the error window
	/// instead.
	/// </summary>
	public IEnumerator action_set_uid_btn(Hashtable hash_param) {
		string uid_str = (string) hash_param["login_uid_desc"];
		int uid = 0;
		Hashtable t_map = new Hashtable();
		if (int.TryParse(uid_str,out uid) && uid > 0) {
			if (uid != ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY)) {
				// Saving a UID also clears the replaced-account flag and turns quick login on, so
				// the view's status label switches to the UID line.
				ConfigUtil.ModifyField(ConfigType.IsAccountReplaced, new JSONObject(false));
				ConfigUtil.ModifyField(ConfigType.USE_QUICK_LOGIN, new JSONObject(true));
				ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(uid));
                RenderView(hash_param);
			} else {
				t_map.Add("content","UID没有发生变化");
				MsgManager.Broadcast(MsgHelper.Action("Error","action_open"), t_map);
			}
		} else {
			t_map.Add("content","输入的UID格式不正确(全数字并且大于0，不做其他验证)。");
			MsgManager.Broadcast(MsgHelper.Action("Error","action_open"), t_map);
		}
		yield break;
	}

	public IEnumerator action_clear_uid_btn(Hashtable hash_param) {
		// Clearing resets the flag, the switch and the key together, so view_open shows the
		// normal-account text.
		ConfigUtil.ModifyField(ConfigType.IsAccountReplaced, new JSONObject(false));
		ConfigUtil.ModifyField(ConfigType.USE_QUICK_LOGIN, new JSONObject(false));
		ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(0));
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_new_account_btn(Hashtable hash_param) {
		AccountLoginModel.AccountNewGame = true;
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_fps_checkbox(Hashtable hash_param) {
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_luamemory_checkbox(Hashtable hash_param) {
		RenderView(hash_param);
		yield break;
	}
}
