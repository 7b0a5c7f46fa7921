using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Builds UI trees for the widget tests and catches what the game broadcasts and logs.
internal static class UiTree
{
    // The node at path under root (made where missing), with the components given (added where missing).
    public static Transform Node(Transform root, string path, params Type[] comps)
    {
        Transform t = root;
        foreach (string name in path.Split('/'))
        {
            Transform child = t.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                child.SetParent(t, false);
            }
            t = child;
        }
        foreach (Type c in comps)
        {
            if (t.GetComponent(c) == null)
            {
                t.gameObject.AddComponent(c);
            }
        }
        return t;
    }

    public static T Add<T>(Transform root, string path) where T : Component
    {
        Transform t = path == null ? root : Node(root, path);
        return t.GetComponent<T>() ?? t.gameObject.AddComponent<T>();
    }

    public static Transform Root(string name)
    {
        return new GameObject(name).transform;
    }

    public static RenderContainer Rc(Transform root, string path, float w, float h)
    {
        RenderContainer rc = Add<RenderContainer>(root, path);
        rc.m_size = new Vector2(w, h);
        return rc;
    }
}

// Records the messages broadcast under one name while alive.
internal sealed class Heard : IDisposable
{
    readonly string m_msg;
    public readonly List<Hashtable> Got = new List<Hashtable>();

    public Heard(string msg)
    {
        m_msg = msg;
        MsgManager.AddListener(msg, On);
    }

    void On(Hashtable param)
    {
        Got.Add(param);
    }

    public void Dispose()
    {
        MsgManager.RemoveListener(m_msg, On);
    }
}

// Records the error logs while alive.
internal sealed class Errors : IDisposable
{
    public readonly List<string> Got = new List<string>();

    public Errors()
    {
        Application.logMessageReceived += On;
    }

    void On(string condition, string stack, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            Got.Add(condition);
        }
    }

    public void Dispose()
    {
        Application.logMessageReceived -= On;
    }
}
