/*
 * Loads and caches localized login text from JSON config assets: random loading tips, account
 * labels and account error messages, plus file names for per-language documents. Each JSON asset
 * is loaded once into a static field and the asset is then unloaded. The cached object is kept for
 * the rest of the run, so a later language change does not reload the tips.
 */
using System;
using UnityEngine;

public class LoginModel : MonoBehaviour
{
	public static JSONObject GetLoginLoadingJson()
	{
		if (LoginModel.s_loading_lang_json == null)
		{
			string text = LoginModel.GetCurLanguageString();
			TextAsset textAsset = (TextAsset)Resources.Load("Config/loading_" + text);
			if (textAsset != null)
			{
				// The bytes are parsed, then the asset is unloaded because only the parsed object
				// is kept. If no asset exists for the current language, the English one below is
				// used instead.
				LoginModel.s_loading_lang_json = new JSONObject(textAsset.bytes, false);
				Resources.UnloadAsset(textAsset);
			}
		}
		if (LoginModel.s_loading_lang_json == null)
		{
			TextAsset textAsset2 = (TextAsset)Resources.Load("Config/loading_english");
			LoginModel.s_loading_lang_json = new JSONObject(textAsset2.text);
			Resources.UnloadAsset(textAsset2);
		}
		return LoginModel.s_loading_lang_json;
	}

	public static string GetCurLanguageString()
	{
		return Util.GetCurLanguageString(ConfigUtil.GetIntField(ConfigType.LanguageId));
	}

	public static string GetCurDocName()
	{
		string result = "document_english.bytes.txt";
		// For example, a language string of "english" gives "document_english.bytes.txt".
		result = "document_" + LoginModel.GetCurLanguageString() + ".bytes" + ".txt";
		return result;
	}

	public static string GetCurSubDocName()
	{
		string result = "sub_document_english.bytes.txt";
		result = "sub_document_" + LoginModel.GetCurLanguageString() + ".bytes" + ".txt";
		return result;
	}

	public static int GetLangId(SystemLanguage lang)
	{
		// Returns the ENGLISH value for every lang argument.
		LANGUAGE_TYPE result = LANGUAGE_TYPE.ENGLISH;
		return (int)result;
	}

	public static JSONObject GetLoginAccountJson()
	{
		if (LoginModel.s_account_json == null)
		{
			TextAsset textAsset = (TextAsset)Resources.Load("Config/doc_account");
			LoginModel.s_account_json = new JSONObject(textAsset.text);
			Resources.UnloadAsset(textAsset);
		}
		if (LoginModel.s_account_json == null)
		{
			Debug.LogError("account_english ERROR!");
			return null;
		}
		return LoginModel.s_account_json;
	}

	public static JSONObject GetAccountErrJson()
	{
		if (LoginModel.s_loading_err_json == null)
		{
			TextAsset textAsset = (TextAsset)Resources.Load("Config/doc_loading_err");
			LoginModel.s_loading_err_json = new JSONObject(textAsset.text);
			Resources.UnloadAsset(textAsset);
		}
		if (LoginModel.s_loading_err_json == null)
		{
			Debug.LogError("account_err_english ERROR!");
			return null;
		}
		return LoginModel.s_loading_err_json;
	}

	public static string GetLoginAccountLabel(int id)
	{
		JSONObject loginAccountJson = LoginModel.GetLoginAccountJson();
		int intField = ConfigUtil.GetIntField(ConfigType.LanguageId);
		if (JSONObject.IsValid(loginAccountJson) && loginAccountJson.HasField("data"))
		{
			JSONObject jsonobject = loginAccountJson["data"];
			// Labels are looked up as data[language id][id]["info"]; a missing id yields an empty
			// string.
			if (jsonobject[intField][id.ToString()] != null)
			{
				return jsonobject[intField][id.ToString()]["info"].str;
			}
		}
		return string.Empty;
	}

	public static string GetAccountErrLabel(int id)
	{
		JSONObject accountErrJson = LoginModel.GetAccountErrJson();
		int intField = ConfigUtil.GetIntField(ConfigType.LanguageId);
		if (JSONObject.IsValid(accountErrJson) && accountErrJson.HasField("data"))
		{
			JSONObject jsonobject = accountErrJson["data"];
			if (jsonobject[intField][id.ToString()] != null)
			{
				return jsonobject[intField][id.ToString()]["info"].str;
			}
		}
		// Fallback text for when no entry matches.
		return "Network Error!\nPlease try later";
	}

	public static string GetRandomLoginLoadingDesc()
	{
		JSONObject loginLoadingJson = LoginModel.GetLoginLoadingJson();
		if (JSONObject.IsValid(loginLoadingJson) && loginLoadingJson.HasField("data"))
		{
			JSONObject jsonobject = loginLoadingJson["data"];
			int list_count = jsonobject.list_count;
			// The int overload of Random.Range excludes its upper bound, so index lies between 0
			// and list_count-1. If the data field is missing, the method returns null.
			int index = UnityEngine.Random.Range(0, list_count);
			return jsonobject[index].str;
		}
		return null;
	}

	private static JSONObject s_loading_lang_json;

	private static JSONObject s_account_json;

	private static JSONObject s_loading_err_json;
}
