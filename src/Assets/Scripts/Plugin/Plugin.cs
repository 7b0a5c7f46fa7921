/*
 * Wraps one named plugin and, on construction, uses reflection to look up a companion type named
 * after the plugin plus "Ctl". For UI and SCENE it calls that type's public static Init when the
 * type has one. For SYSTEM it also creates an instance and keeps it as the controller object, and
 * it sets the type to -1 when the companion type is missing. GetController returns a component
 * found on the plugin's window transform for UI and null for SCENE. Otherwise it returns the kept
 * object, and when none is kept it falls back to the Lua table that has the plugin's name.
 */
using UnityEngine;
using System;
using System.Reflection;

public class Plugin
    {
    public enum EnumPluginType { UI, SYSTEM, LUA, SCENE}
        protected string m_plugin_name;
        /// <summary>
        /// -1 marks a plugin with no usable type; the SYSTEM branch sets it when the companion type
        /// cannot be found.
        /// </summary>
        protected int m_plugin_type = -1;
        public static string CONTROLLER_END = "Ctl";
        object m_plugin_obj;

        string m_init_func_name = "Init";

        public Plugin(string plugin_name, int type, object plugin_obj = null)
        {
            m_plugin_name = plugin_name;
            m_plugin_type = type;
            if (m_plugin_type == (int)EnumPluginType.UI || m_plugin_type == (int)EnumPluginType.SCENE)
            {
                // Type.GetType with a bare name only finds a type without a namespace in the
                // calling assembly or mscorlib, so the companion class must match that exact name,
                // such as "BagCtl" for the plugin "Bag".
                Type sub_plugin = Type.GetType(plugin_name + CONTROLLER_END);
                if (sub_plugin != null)
                {
                    // GetMethod only checks that a public method named Init exists; the call
                    // itself looks for a static Init with no arguments.
                    if (sub_plugin.GetMethod(m_init_func_name) != null)
                    {
                        sub_plugin.InvokeMember(m_init_func_name, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, null);
                    }
                }
                else
                {
                    // Unlike SYSTEM, UI and SCENE plugins keep their type even when the companion
                    // type is missing.
                    Debuger.LogError("[Plugin System not exist.]: " + plugin_name);
                }
            }
            else if (m_plugin_type == (int)EnumPluginType.SYSTEM)
            {
                Type sub_plugin = Type.GetType(plugin_name + CONTROLLER_END);
                if (sub_plugin != null)
                {
                    // The instance becomes the object GetController returns for SYSTEM plugins.
                    m_plugin_obj = System.Activator.CreateInstance(sub_plugin);// create object instance
                    if (sub_plugin.GetMethod(m_init_func_name) != null)
                    {
                        sub_plugin.InvokeMember(m_init_func_name, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, null);
                    }
                }
                else
                {
                    Debuger.LogError("[Plugin System not exist.]: " + plugin_name);
                    // With type -1, the plugin sorts after every valid type in PluginManager's
                    // lists.
                    m_plugin_type = -1;
                }
            }
            else if (m_plugin_type == (int)EnumPluginType.LUA)
            {
            }
        }


        public string GetPluginName()
        {
            return m_plugin_name;
        }

        public int GetPluginType()
        {
            return m_plugin_type;
        }

        /// <summary>
        /// force is passed through to WindowManager.GetPluginTrans; null comes back when no
        /// transform is returned.
        /// </summary>
        public object GetController(bool force)
        {
            if (m_plugin_type == (int)EnumPluginType.UI)
            {
                Transform t = WindowManager.GetPluginTrans(m_plugin_name, force);
                if (null == t)
                {
                    return null;
                }
                // A BaseController takes priority; if there is none, the ViewBase component is
                // returned, which may also be null.
                BaseController ctl = t.GetComponent<BaseController>();
                if (ctl != null)
                {
                    return ctl;
                }
                else
                {
                    return t.GetComponent<ViewBase>();
                }
            }
            else if (m_plugin_type == (int)EnumPluginType.SCENE)
            {
                return null;
            }
            else
            {
                // Reached for SYSTEM, LUA and -1 plugins. When no object is kept, the Lua table
                // named after the plugin is fetched and cached, so later calls reuse it.
                if (m_plugin_obj == null)
                {
                    LuaInterface.LuaTable t = Manager.GameLua.GetTable(m_plugin_name);
                    m_plugin_obj = t;
                }
                return m_plugin_obj;
            }
            
        }
        
    }
