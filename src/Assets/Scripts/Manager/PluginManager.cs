/*
 * Keeps a static table from plugin name to a list of Plugin objects, holding at most one per type
 * value, and hands out the first entry of a name's list. RegistPlugin builds the Plugin, whose
 * constructor runs the plugin's setup. It then appends the plugin and sorts the list by type,
 * highest first, so GetPlugin returns the entry with the largest type value. Init replaces the
 * table and UnInit empties it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PluginManager : Manager
{
    static System.Collections.Hashtable s_plugin_table = new System.Collections.Hashtable();

    public static void Init()
    {
        s_plugin_table = new System.Collections.Hashtable();
    }

    public static void UnInit()
    {
        s_plugin_table.Clear();
    }

    public static void RegistPlugin(string plg_name, int type)
    {
        List<Plugin> plugin_list = null;
        string key = plg_name;

        if (s_plugin_table.ContainsKey(key))
        {
            
            // The Hashtable stores values as object, so each list read back has to be cast.
            plugin_list = (List<Plugin>)(s_plugin_table[key]);
            for (int i = 0; i < plugin_list.Count; i++)
            {
                if (plugin_list[i].GetPluginType() == type)
                {
                    Debuger.LogError("[RegistPlugin]: plugin of this type has exist. " + plg_name + " , " + (Plugin.EnumPluginType)type);
                    return;
                }
            }
            Plugin ptemp = new Plugin(plg_name, type);
            plugin_list.Add(ptemp);
            // Sorts by type descending; for example, with UI (0) and SYSTEM (1) registered under
            // one name, SYSTEM moves to index 0.
            plugin_list.Sort((a, b)=>{return b.GetPluginType() - a.GetPluginType();});
            
            // Stores the same sorted list back under the same key.
            s_plugin_table.Remove(key);
            s_plugin_table.Add(key, plugin_list);
        }
        else
        {
            Plugin ptemp = new Plugin(plg_name, type);
            plugin_list = new List<Plugin>();
            plugin_list.Add(ptemp);
            s_plugin_table.Add(key, plugin_list);
        }
    }

    /// <summary>
    /// A type of -1 drops every plugin under the name. A missing name with a type given makes the
    /// Hashtable indexer return null, and the exception from plist.Count is swallowed by the empty
    /// catch.
    /// </summary>
    public static void UnregisterPlugin(string plugin_name, int type = -1)
    {
        try
        {
            if (type == -1)
            {
                s_plugin_table.Remove(plugin_name);
            }
            else
            {
                List<Plugin> plist = (List<Plugin>)(s_plugin_table[plugin_name]);
                for (int i = 0; i < plist.Count; i++)
                {
                    if (plist[i].GetPluginType() == type)
                    {
                        plist.RemoveAt(i);
                        // The key is dropped once its list is empty, so GetPlugin never reads
                        // index 0 of an empty list.
                        if (plist.Count == 0)
                            s_plugin_table.Remove(plugin_name);
                        break;
                    }
                }
            }
        }
        catch
        {

        }

    }
    
    public static Plugin GetPlugin(string plugin_name)
    {
        if (s_plugin_table.ContainsKey(plugin_name))
        {
            List<Plugin> plist = (List<Plugin>)(s_plugin_table[plugin_name]);
            // Returns the entry with the highest type value, because RegistPlugin keeps each list
            // sorted that way.
            return plist[0];
        }
        return null;
    }



}
