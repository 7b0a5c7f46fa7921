/*
 * Picks the account and socket server addresses at startup. Candidate URL lists are read from a
 * JSON config and narrowed by a chain of keys: login platform, then release or debug, then the
 * backstage choice in debug builds. StartReplaceUrl clears old state, loads the lists, and
 * restarts a coroutine on UrlReplaceHelper. That coroutine probes each URL type in turn, writes
 * the chosen addresses into Const, and finally sets m_url_replace_over. Init must run first so
 * that the helper component and the dictionary exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
public class UrlReplaceModel {
    /// <summary>
    /// Callers poll this flag to know when address selection has finished. When replacement is
    /// turned off, it becomes true at once.
    /// </summary>
    public static bool m_url_replace_over;
    /// <summary>
    /// In debug builds this is the last key used to pick the URL block, so it must be set before
    /// the lists are loaded.
    /// </summary>
    public static BACKSTAGE_SELECT_TYPE BACKSTAGE_SELECT = BACKSTAGE_SELECT_TYPE.invalid;
    private static UrlReplaceHelper m_url_replace_helper;
    public static Dictionary<string, List<string>> m_url_list_dic;
    /// <summary>
    /// This is the number of seconds a probe may run without an error before its URL is accepted.
    /// It defaults to 0.2 and can be overridden by "time_out" in the config.
    /// </summary>
    public static float m_time_out;
    // Use this for initialization
    public static void Init() {
        m_url_replace_helper = Manager.GetManagerObj().AddComponent<UrlReplaceHelper>();
        m_url_replace_over = false;
        m_time_out = 0.2f;
        m_url_list_dic = new Dictionary<string, List<string>>();
    }
    public static void UnInit() {
        m_url_list_dic.Clear();
        m_url_replace_over = false;
    }
    /// <summary>
    /// ----------------------------------------主要调用函数----------------------------------------
    /// </summary>
    public static void StartReplaceUrl() {
        if (!Const.NEED_REPLACE_URL) {
            m_url_replace_over = true;
            return;
        }
        // The dictionary has to be cleared first, because GetUrlFromJson uses Add, which throws on
        // a key that already exists.
        UnInit();
        LoadUrlFromDynamicAsset();
        // Stopping by name before starting keeps two probe runs from writing Const at the same
        // time.
        m_url_replace_helper.StopCoroutine("CheckUrlCanReach");
        m_url_replace_helper.StartCoroutine("CheckUrlCanReach");
    }
    /// <summary>
    /// ----------------------------------------加载URL函数----------------------------------------
    /// </summary>
    public static void LoadUrlFromDynamicAsset() {
        bool if_exists = File.Exists(AssetUpdateManager.GetAssetFullName("base","url_replace.lua"));
        if_exists = false;
        if (if_exists) {
            string url_replace_txt = Load.ForceLoadLua("base", "url_replace.lua");
            JSONObject url_replace_json = new JSONObject(url_replace_txt);
            LoadDataFromJson(url_replace_json);
        }else {
            Debug.LogError("the url replace lua don't download");
            TextAsset json_txt = (TextAsset)Resources.Load("Config/UrlReplaceJson");
            JSONObject json = new JSONObject(json_txt.text);
            LoadDataFromJson(json);
        }
    }
    public static void LoadDataFromJson(JSONObject url_json) {
        // "time_out" is read at the root, before the JSON is narrowed to the platform block.
        GetUrlTimeOut(url_json);
        List<string> key_list = new List<string>();
        key_list.Add(Const.ACCOUNT_LOGIN_PLATFROM);
        if (Const.IS_RELEASE) {
            key_list.Add("release");
        }
        else {
            key_list.Add("debug");
            key_list.Add(BACKSTAGE_SELECT.ToString());
        }
		url_json = GetUrlJson(url_json,key_list);
        foreach (URL_TYPE type in Enum.GetValues(typeof(URL_TYPE))) {
            GetUrlFromJson(url_json, type.ToString());
        }
        GetUrlTailFromJson(url_json);

    }
    public static void GetUrlTimeOut(JSONObject url_json) {
        if (url_json.HasField("time_out")) {
            m_time_out = (float)url_json["time_out"].n;
        }
    }
    /// <summary>
    /// Walks down one nested key per list entry. For example, in debug this goes from the platform
    /// key to "debug" and then to "test".
    /// </summary>
    public static JSONObject GetUrlJson(JSONObject url_json,List<string> key_list) {
        for (int i = 0, max = key_list.Count; i < max; i++) {
            url_json = url_json[key_list[i]];
        }
        return url_json;
    }
    /// <summary>
    /// Every URL type gets an entry, even an empty list, so that later lookups by type name find a
    /// key. Duplicate URLs are dropped, but order is kept.
    /// </summary>
    public static void GetUrlFromJson(JSONObject url_json, string url_type) {
        string temp_url;
        List<string> temp_url_list = new List<string>();
        if (url_json.HasField(url_type)) {
            for (int i = 0, max = url_json[url_type].list_count; i < max; i++) {
                temp_url = url_json[url_type][i].str;
                if (!temp_url_list.Contains(temp_url)) {
                    temp_url_list.Add(temp_url);
                }
            }
        }

        m_url_list_dic.Add(url_type, temp_url_list);
    }
    public static void GetUrlTailFromJson(JSONObject url_json) {
        if (url_json.HasField("time_out")) {
            m_time_out = (float)url_json["time_out"].n;
        }
    }
}
/// <summary>
/// Runs the probe coroutines, because the static model cannot start coroutines on its own.
/// </summary>
public class UrlReplaceHelper : MonoBehaviour {
    private IEnumerator CheckUrlCanReach() {
        foreach (URL_TYPE url_type in Enum.GetValues(typeof(URL_TYPE))) {
            // URL types are probed one after another, not in parallel.
            yield return StartCoroutine(RealCheckUrlCanReach(url_type));
        }
        UrlReplaceModel.m_url_replace_over = true;
    }
    private IEnumerator RealCheckUrlCanReach(URL_TYPE url_type) {
        List<string> url_list = UrlReplaceModel.m_url_list_dic[url_type.ToString()];
        {
            string can_reach_url;
            if (url_list.Count > 0) {
                // The first URL is never requested. It is the fallback used when every later
                // candidate reports an error, or when the list has only one entry.
                can_reach_url = url_list[0];
            }
            else {
                can_reach_url = string.Empty;
                yield break;
            }
            {
                // For example, with the list ["a:1","b:2","c:3"], if b reports an error it is
                // skipped. If c then finishes cleanly, or runs past the time-out with no error, c
                // is chosen.
                for (int i = 1, imax = url_list.Count; i < imax; i++) {
                    string url = url_list[i];
                    WWW www = new WWW(url);
                    float cur_time = Time.realtimeSinceStartup;
                    while (!www.isDone) {
                        if (string.IsNullOrEmpty(www.error) == false) {
                            break;
                        }
                        else if (Time.realtimeSinceStartup - cur_time >= UrlReplaceModel.m_time_out) {
                            can_reach_url = url;
                            // Setting i to imax ends the outer loop as well once this while loop
                            // breaks.
                            i = imax;//skip
                            break;
                        }
                        else {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                    if (string.IsNullOrEmpty(www.error)) {
                        can_reach_url = url;
                        break;
                    }
                }
            }
            if (url_type == URL_TYPE.account_url) {
                Const.s_account_url = can_reach_url;
                Debug.LogError("-------account_url has set :" + can_reach_url + "--------");
            }
            else if (url_type == URL_TYPE.socket_url) {
                Const.s_socket_url_list = url_list;
                // Socket entries must have the form "host:port". The port is parsed into
                // s_init_port, and the whole list is kept in Const.
                Const.s_init_host = can_reach_url.Split(':')[0];
                int.TryParse (can_reach_url.Split(':')[1] ,out Const.s_init_port);
                Debug.LogError("-------socket_url has set :" + can_reach_url + "--------");
            }
        }
    }
}
