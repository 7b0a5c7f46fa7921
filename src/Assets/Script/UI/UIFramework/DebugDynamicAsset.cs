/*
 * Reads asset-name keys from a JSON file on disk into two lists, one for its "contains" table and
 * one for its "start" table, keeping only keys whose l field is 1. IsDebugAsset returns false for
 * every name and does not look at these lists.
 */
using System.Collections.Generic;

public class DebugDynamicAsset
{
    public DebugDynamicAsset()
    {

    }

    static private void LoadConfig()
    {
        // The file is read through System.IO with a path relative to the working directory, not
        // through Resources, so it must exist on disk at that location.
        string json_path = "Assets/Resources/Config/DebugDynamicAsset.json";
        string content = System.IO.File.ReadAllText((json_path));
        JSONObject json = new JSONObject(content);
        // Both tables must be present. Otherwise an error is logged and both lists keep whatever
        // value they had before.
        if( !JSONObject.IsValid(json) || !json.HasField("contains") || !json.HasField("start") )
        {
            UnityEngine.Debug.LogError("DebugDynamicAsset.json Error!");
            return;
        }

        m_contains_list = new List<string>();
        m_start_list = new List<string>();

        JSONObject contains = json["contains"];
        foreach( string key in contains.keys )
        {
            if (contains[key].l == 1)
            {
                m_contains_list.Add(key);
            }
        }

        JSONObject start = json["start"];
        foreach (string key in start.keys)
        {
            if (start[key].l == 1)
            {
                m_start_list.Add(key);
            }
        }
    }

    static public bool IsDebugAsset(string asset_name)
    {
        return false;
    }

    static List<string> m_contains_list = null;
    static List<string> m_start_list = null;
}
