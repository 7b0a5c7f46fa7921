/*
 * Holds debug switches: a set of table names read from the Config/DebugJson resource, and two maps
 * recording whether a request type or a table is marked as saved. Init replaces both maps with
 * empty ones. The name set is loaded on the first GetDebugTableList call. Both LoadLocalJson
 * overloads return false.
 */
using System.Collections.Generic;

public class DebugJson
{
    // key : request type
    // value : is saved
    static Dictionary<int, bool> m_req_type_debug_dic = new Dictionary<int, bool>();
    // key : table
    // value : is saved
    static Dictionary<string, bool> m_table_debug_dic = new Dictionary<string, bool>();


    public DebugJson()
    {

    }

    static private void LoadConfig()
    {
        UnityEngine.TextAsset file = (UnityEngine.TextAsset)UnityEngine.Resources.Load("Config/DebugJson");
        string content = file.text;

        JSONObject json = new JSONObject(content);
        m_local_table_set = new HashSet<string>();
        foreach( string key in json.keys )
        {
            // A table name is kept only when its l field is 1.
            if( json[key].l == 1 )
            {
                m_local_table_set.Add(key);
            }
        }
    }


    static public bool LoadLocalJson(int type)
    {
        return false;
    }


    /// <summary>
    /// Builds a new list on each call, so callers can change it without touching the stored set;
    /// the order is whatever order the set enumerates in.
    /// </summary>
    static public List<string> GetDebugTableList()
    {
        if (m_local_table_set == null)
        {
            LoadConfig();
        }
        List<string> ret_list = new List<string>();
        foreach( string table in m_local_table_set )
        {
            ret_list.Add(table);
        }
        return ret_list;
    }

    static public bool LoadLocalJson(string table_name)
    {
        return false;
    }


    // Call this at first when enter UI_Scene
    static public void Init()
    {
        // Throws away every recorded request-type and table flag.
        m_req_type_debug_dic = new Dictionary<int, bool>();
        m_table_debug_dic = new Dictionary<string, bool>();
    }

    /// <summary>
    /// A request type that was never set counts as not saved.
    /// </summary>
    static public bool IsSavedReqType(int type)
    {
        if (m_req_type_debug_dic.ContainsKey(type))
        {
            return m_req_type_debug_dic[type];
        }
        return false;
    }

    /// <summary>
    /// Removing the key first makes this an overwrite; Add on its own would throw when the key
    /// already exists.
    /// </summary>
    static public void SetReqTypeSave(int type, bool saved)
    {
        if (m_req_type_debug_dic.ContainsKey(type))
        {
            m_req_type_debug_dic.Remove(type);
        }
        m_req_type_debug_dic.Add(type, saved);
    }

    /// <summary>
    /// Always stores true, so a table cannot be marked as not saved through this method.
    /// </summary>
    static public void AddDebugTable(string table)
    {
        if ( m_table_debug_dic.ContainsKey(table) )
        {
            m_table_debug_dic.Remove(table);
        }
        m_table_debug_dic.Add(table, true);
    }

    static HashSet<string> m_local_table_set = null;
}
