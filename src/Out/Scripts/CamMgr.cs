/*
 * Loads a prefab by path, attaches it under the parent with the prefab's name and a ViewBaseLua
 * component, then passes it to a Lua callback.
 */
using UnityEngine;
using LuaInterface;

public class CamMgr
{
    public static void LoadView(string path, LuaFunction call_back, object param, GameObject parent)
    {
        GameObject res = ResourceManager.Load(path, null) as GameObject;
        Transform trans = JALVERIO.AddChild(parent, res).transform;
        trans.name = res.name;
        trans.gameObject.AddComponent<ViewBaseLua>();
        call_back.Call(param, trans);
    }
}
