// Stand-in for NGUI's EventDelegate: callback lists that widgets execute; a copy made by Instantiate keeps no callback (plug-in not available).
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    Callback m_callback;
    public bool oneShot;

    public EventDelegate(Callback call)
    {
        m_callback = call;
    }

    public bool Execute()
    {
        if (m_callback == null)
        {
            return false;
        }
        m_callback();
        return true;
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        list.Clear();
        return Add(list, callback);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
    {
        if (list == null || callback == null)
        {
            return null;
        }
        foreach (EventDelegate d in list)
        {
            if (d.m_callback == callback)
            {
                return d;
            }
        }
        EventDelegate ed = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(ed);
        return ed;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        return list != null && list.RemoveAll(d => d.m_callback == callback) > 0;
    }

    // Runs every delegate of the list (one-shot ones are removed); a throwing callback is logged, the others still run.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        // The snapshot means a delegate added while this list runs waits for the next Execute;
        // NGUI's index loop reaches it in the same pass.
        foreach (EventDelegate d in list.ToArray())
        {
            if (d.oneShot)
            {
                list.Remove(d);
            }
            try { d.Execute(); }
            catch (System.Exception e) { Debug.LogException(e); }
        }
    }
}
