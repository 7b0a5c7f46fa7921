/*
 * Loads icons through ResMgr. When a load is refused, it falls back to a default icon chosen from
 * a JSON config that is read from Resources on first use.
 */
using System.Collections.Generic;
using UnityEngine;

public class IconUtil
{    
    /// <summary>
    /// Null names become empty before loading. If ResMgr.LoadIcon returns false, the default is
    /// loaded synchronously with no callback, so call_back is not invoked for the fallback.
    /// </summary>
    public static void LoadIcon(Transform obj, string icon_name, Callback<Texture> call_back = null, bool is_syn = false)
    {
        InitDefaultConfig();
        if (icon_name == null)
        {
            icon_name = string.Empty;
        }
        if (ResMgr.LoadIcon(obj, icon_name, string.Empty, false, call_back, is_syn))
        {
            return;
        }
        string default_name = GetDefaultName(icon_name);
        ResMgr.LoadIcon(obj, default_name, default_name, true, null, true);
    }

    private static void InitDefaultConfig()
    {
        if (m_has_icon_deault_init)
        {
            return;
        }
        // The config holds two objects, start_with and match_with, each mapping a key to a default
        // icon name. The flag is set only after both tables are filled.
        TextAsset default_config = (TextAsset)Resources.Load("Config/icon_default_config");
        JSONObject json_o = new JSONObject(default_config.bytes);
        JSONObject start_json_o = json_o["start_with"];
        for (int idx = 0; idx < start_json_o.keys_count; ++idx)
        {
            string key = start_json_o.keys[idx];
            m_start_with_dict.Add(key, start_json_o[key].str);
        }
        JSONObject match_json_o = json_o["match_with"];
        for (int idx = 0; idx < match_json_o.keys_count; ++idx)
        {
            string key = match_json_o.keys[idx];
            m_match_with_dict.Add(key, match_json_o[key].str);
        }
        m_has_icon_deault_init = true;
    }

    private static string GetDefaultName(string icon_name)
    {
        // An exact match wins. An empty mapped value means the icon name plus "_default", so "abc"
        // gives "abc_default".
        if (m_match_with_dict.ContainsKey(icon_name))
        {
            string default_name = m_match_with_dict[icon_name];
            if (default_name == string.Empty)
            {
                return icon_name + "_default";
            }
            else
            {
                return default_name;
            }
        }

        // Otherwise the text before the first '-' is looked up as a prefix, so "item-5" uses
        // "item". With no match, the result is m_default_icon.
        string[] key_list = icon_name.Split('-');
        if (key_list.Length > 0 && m_start_with_dict.ContainsKey(key_list[0]))
        {
            return m_start_with_dict[key_list[0]];
        }
        return m_default_icon;
    }
    #region static member
    private static string m_pkg_name = "dyn_resource_icon";
    private static string m_default_icon = "1000-1";
    private static string m_bg_default = "1000" + "-" + "1000";
    private static bool m_has_icon_deault_init = false;
    private static Dictionary<string, string> m_start_with_dict = new Dictionary<string, string>();
    private static Dictionary<string, string> m_match_with_dict = new Dictionary<string, string>();
    #endregion
}
