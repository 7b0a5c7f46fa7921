/*
 * Reports whether a command string is switched on for debugging, using the keys of the
 * Config/DebugCommand resource. The table is loaded on the first IsDebugCommand call and kept in a
 * static set for later calls.
 */
using System.Collections.Generic;

public class DebugCommand
{
    public DebugCommand()
    {

    }

    static private void LoadConfig()
    {
        UnityEngine.TextAsset file = (UnityEngine.TextAsset)UnityEngine.Resources.Load("Config/DebugCommand");
        string content = file.text;
        JSONObject json = new JSONObject( content );
        if( !JSONObject.IsValid(json) || !json.IsTable() )
        {
            UnityEngine.Debug.LogError("DebugCommand.json Error!");
            return;
        }

        m_local_table_set = new HashSet<string>();

        foreach( string key in json.keys )
        {
            // A key is kept only when its value's l field is 1; any other value leaves it out.
            if( json[key].l == 1 )
            {
                m_local_table_set.Add(key);
            }
        }
    }

    /// <summary>
    /// Loads the table only while the set is null, so after the first successful load the resource
    /// is not read again.
    /// </summary>
    static public bool IsDebugCommand(string command)
    {
        if (m_local_table_set == null)
        {
            LoadConfig();
        }
        return m_local_table_set.Contains(command);
    }

    static HashSet<string> m_local_table_set = null;
}
