using UnityEngine;

// Dev menu overlay: the memory the game's Lua state uses, read once a second.
public class ShowLuaMemory : MonoBehaviour
{
    private float m_kb;

    void OnEnable()
    {
        CancelInvoke("ReadMemory");
        InvokeRepeating("ReadMemory", 0f, 1f);
    }

    void OnDisable()
    {
        CancelInvoke("ReadMemory");
    }

    void ReadMemory()
    {
        if (Manager.GameLua != null)
        {
            object[] ret = Manager.GameLua.DoString("return collectgarbage('count')");
            m_kb = ret != null && ret.Length > 0 ? System.Convert.ToSingle(ret[0]) : 0f;
        }
    }

    void OnGUI()
    {
        GUI.Label(new Rect(10, 30, 200, 20), "Lua: " + m_kb.ToString("f0") + " KB");
    }
}
