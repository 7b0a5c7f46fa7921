using System.Collections.Generic;
using UnityEngine;

// The nodes of a window by name: container["name"] searches the whole tree once (inactive nodes too) and keeps the hit;
// container[transform] wraps any node. Both give a UITransform (null when the name is not found).
public class TransContainer
{
    /// <summary>
    /// A destroyed root compares equal to null through Unity's overloaded ==, and then every name
    /// lookup gives null.
    /// </summary>
    private Transform m_root;
    private UITransform m_root_node;
    /// <summary>
    /// One wrapper per Transform, so asking twice gives the same UITransform and keeps its name
    /// cache.
    /// </summary>
    private Dictionary<Transform, UITransform> m_nodes = new Dictionary<Transform, UITransform>();

    public TransContainer(Transform root)
    {
        m_root = root;
    }

    private UITransform RootNode
    {
        get
        {
            if (m_root_node == null)
            {
                // Wrapping goes through the cache, so the root node is the same object as
                // container[root].
                m_root_node = this[m_root];
            }
            return m_root_node;
        }
    }

    // Looks the names up now, so later calls find them in the cache.
    public void Prepare(params string[] names)
    {
        // An explicit null array is a no-op.
        if (names == null)
        {
            return;
        }
        for (int i = 0; i < names.Length; i++)
        {
            if (this[names[i]] == null)
            {
                // A miss is only logged and is not cached, so a later lookup searches the tree
                // again.
                Debug.LogWarning("TransContainer.Prepare not found: " + names[i]);
            }
        }
    }

    public UITransform this[string name]
    {
        get { return m_root == null ? null : RootNode[name]; }
    }

    public UITransform this[Transform trans]
    {
        get
        {
            if (trans == null)
            {
                return null;
            }
            UITransform node;
            if (!m_nodes.TryGetValue(trans, out node))
            {
                // The node keeps its container, so the nodes it finds come from the same cache.
                node = new UITransform(trans, this);
                m_nodes[trans] = node;
            }
            return node;
        }
    }

    public UITransform this[GameObject go]
    {
        get { return go == null ? null : this[go.transform]; }
    }
}

// One node of a TransContainer, with shortcuts to the NGUI widget on it.
public class UITransform
{
    private Transform m_trans;
    private TransContainer m_container;
    /// <summary>
    /// Hits by name, below this node only.
    /// </summary>
    private Dictionary<string, Transform> m_found = new Dictionary<string, Transform>();

    public UITransform(Transform trans, TransContainer container)
    {
        m_trans = trans;
        m_container = container;
    }

    public Transform transform { get { return m_trans; } }
    public GameObject gameObject { get { return m_trans.gameObject; } }

    // The first node called name below this one (breadth first); a destroyed or moved-away hit is looked up again.
    public UITransform this[string name]
    {
        get
        {
            // An empty name never matches, and neither does anything under a destroyed node.
            if (string.IsNullOrEmpty(name) || m_trans == null)
            {
                return null;
            }
            Transform t;
            // A cached hit is also searched again when it was renamed, not just when it was
            // destroyed or moved.
            if (!m_found.TryGetValue(name, out t) || t == null || t.name != name || !t.IsChildOf(m_trans))
            {
                t = Search(name);
                if (t == null)
                {
                    // The stale entry is dropped, so a failed name never leaves a dead Transform
                    // in the cache.
                    m_found.Remove(name);
                    return null;
                }
                m_found[name] = t;
            }
            return m_container[t];
        }
    }

    /// <summary>
    /// The search starts at the children, so the node never matches its own name. With duplicate
    /// names the shallowest one wins, and among those the first sibling. Inactive children are
    /// searched too.
    /// </summary>
    private Transform Search(string name)
    {
        Queue<Transform> queue = new Queue<Transform>();
        for (int i = 0; i < m_trans.childCount; i++)
        {
            queue.Enqueue(m_trans.GetChild(i));
        }
        while (queue.Count > 0)
        {
            Transform t = queue.Dequeue();
            if (t.name == name)
            {
                return t;
            }
            for (int i = 0; i < t.childCount; i++)
            {
                queue.Enqueue(t.GetChild(i));
            }
        }
        return null;
    }

    public bool active
    {
        get { return m_trans.gameObject.activeSelf; }
        set { m_trans.gameObject.SetActive(value); }
    }

    public Transform parent
    {
        get { return m_trans.parent; }
        set { m_trans.parent = value; }
    }

    // The node and all below it.
    public int layer
    {
        get { return m_trans.gameObject.layer; }
        set { Util.SetLayer(m_trans.gameObject, value); }
    }

    // The label's text (an input's value when there is no label).
    public string text
    {
        get
        {
            UILabel lbl = m_trans.GetComponent<UILabel>();
            if (lbl != null)
            {
                return lbl.text;
            }
            UIInput ipt = input;
            // With neither a label nor an input this is "", never null.
            return ipt != null ? ipt.value : string.Empty;
        }
        set
        {
            UILabel lbl = m_trans.GetComponent<UILabel>();
            if (lbl != null)
            {
                lbl.text = value;
                return;
            }
            UIInput ipt = input;
            if (ipt != null)
            {
                ipt.value = value;
            }
            else
            {
                Debug.LogWarning("UITransform.text no UILabel on " + m_trans.name);
            }
        }
    }

    public float sliderValue
    {
        get
        {
            UISlider slider = m_trans.GetComponent<UISlider>();
            // Without a UISlider this reads 0 and writes are ignored.
            return slider != null ? slider.value : 0f;
        }
        set
        {
            UISlider slider = m_trans.GetComponent<UISlider>();
            if (slider != null)
            {
                slider.value = value;
            }
        }
    }

    // The node's widget depth (its panel's, or the lowest widget below it, when it has no widget).
    // Setting it moves every widget below by the same amount, so their order stays.
    public int depth
    {
        get
        {
            UIWidget w = m_trans.GetComponent<UIWidget>();
            if (w != null)
            {
                return w.depth;
            }
            UIPanel p = m_trans.GetComponent<UIPanel>();
            if (p != null)
            {
                return p.depth;
            }
            // Inactive widgets count too, and with no widget at all the value is 0. E.g. widgets
            // at 5, 3 and 8 give 3.
            UIWidget[] ws = m_trans.GetComponentsInChildren<UIWidget>(true);
            int min = 0;
            for (int i = 0; i < ws.Length; i++)
            {
                // The first widget seeds min, so negative depths are found as well.
                if (i == 0 || ws[i].depth < min)
                {
                    min = ws[i].depth;
                }
            }
            return min;
        }
        set
        {
            UIPanel p = m_trans.GetComponent<UIPanel>();
            // A bare panel moves alone; the widgets below it keep their depths.
            if (p != null && m_trans.GetComponent<UIWidget>() == null)
            {
                p.depth = value;
                return;
            }
            // GetComponentsInChildren includes the node itself. E.g. lowest depth 3 and value 10
            // give delta 7, so 3, 5 and 8 become 10, 12 and 15.
            int delta = value - depth;
            UIWidget[] ws = m_trans.GetComponentsInChildren<UIWidget>(true);
            for (int i = 0; i < ws.Length; i++)
            {
                ws[i].depth += delta;
            }
        }
    }

    // Of every renderer from this node down.
    public int sortingLayerID
    {
        get
        {
            // This reads the first renderer found, the node's own before its children's, inactive
            // ones included; with no renderer it is 0.
            Renderer r = m_trans.GetComponentInChildren<Renderer>(true);
            return r != null ? r.sortingLayerID : 0;
        }
        set
        {
            Renderer[] rs = m_trans.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < rs.Length; i++)
            {
                rs[i].sortingLayerID = value;
            }
        }
    }

    // The sprite's name (from the widget's atlas) or, for an LYIcon, the icon to load.
    public string icon
    {
        set
        {
            UISprite sp = m_trans.GetComponent<UISprite>();
            if (sp != null)
            {
                sp.spriteName = value;
            }
            else
            {
                JALVERIO.SetIcon(value, m_trans);
            }
        }
    }

    public UIInput input
    {
        get { return m_trans.GetComponent<UIInput>(); }
    }

    // Called whenever the input's text changes (replaces the earlier callback).
    public EventDelegate.Callback inputChange
    {
        set
        {
            UIInput ipt = input;
            // Without a UIInput the callback is dropped.
            if (ipt != null)
            {
                EventDelegate.Set(ipt.onChange, value);
            }
        }
    }

    // The node's UIPlayTweens, or else its tweeners, forward or back.
    public void PlayTween(bool forward)
    {
        // Only this node's own UIPlayTweens count. When there is one, the tweeners below are not
        // played directly.
        UIPlayTween[] plays = m_trans.GetComponents<UIPlayTween>();
        if (plays.Length > 0)
        {
            for (int i = 0; i < plays.Length; i++)
            {
                plays[i].Play(forward);
            }
            return;
        }
        // This takes the tweeners of the node and all below it, inactive ones too.
        UITweener[] tweens = m_trans.GetComponentsInChildren<UITweener>(true);
        for (int i = 0; i < tweens.Length; i++)
        {
            tweens[i].Play(forward);
        }
    }
}
