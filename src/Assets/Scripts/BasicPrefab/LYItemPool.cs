/*
 * Pools Transforms by GameObject name. The first transform seen for a name is kept as its
 * template, later ones become spares in a per-name list, and GetItem hands out a spare, removing
 * it from the list, or clones the template when no spare is left. Items go back into the pool by
 * passing them to AddItem again, optionally with an int index that GetItem uses to prefer the same
 * instance. Handed-out items are not tracked, so SetOtherDeactive, SetOtherPosition and
 * ClearAllItem act only on spares and templates.
 */
using System.Collections.Generic;
using UnityEngine;

public class LYItemPool
{

    private Transform m_parent_trans;
    /// <summary>
    /// A key exists for every name ever added, even when its spare list is empty.
    /// </summary>
    private Dictionary<string, List<Transform>> m_item_dict = new Dictionary<string, List<Transform>>();
    private Dictionary<string, Transform> m_item_template_dict = new Dictionary<string, Transform>();
    /// <summary>
    /// Last transform added under each index; AddItem calls without an index all share 100000 and
    /// overwrite each other.
    /// </summary>
    private Dictionary<int, Transform> m_item_index_dict = new Dictionary<int, Transform>();

    public LYItemPool() { }

    public void Init(Transform parent)
    {
        // Resets spares and templates but not the index table, then registers each child, so the
        // first child of each name becomes its template.
        m_item_dict = new Dictionary<string, List<Transform>>();
        m_item_template_dict = new Dictionary<string, Transform>();

        m_parent_trans = parent;

        if (parent != null)
        {
            int _count = parent.childCount;
            for (int i = 0; i < _count; ++i)
            {
                AddItem(parent.GetChild(i));
            }
        }
    }

    public Transform GetParent()
    {
        return m_parent_trans;
    }

    public void AddItem(Transform tran, bool insert_from_head = false, int index = 100000)
    {
        if (tran == null)
        {
            return;
        }

        if (m_item_index_dict.ContainsKey(index))
        {
            m_item_index_dict.Remove(index);
            m_item_index_dict.Add(index, tran);
        }
        else
        {
            m_item_index_dict.Add(index, tran);
        }

        TelnoNex.RemoveParamList(tran);
        string _key = tran.name;

        if (!m_item_dict.ContainsKey(_key))
        {
            m_item_dict.Add(_key, new List<Transform>());
        }

        // A name's first transform becomes the template and is not a spare; another transform
        // joins the spares once, with duplicates ignored; re-adding the template itself only hides
        // it.
        if (!m_item_template_dict.ContainsKey(_key))
        {
            AddTemplateItem(tran);
        }
        else if (tran != m_item_template_dict[_key])
        {
            if (m_item_dict.ContainsKey(_key) && !m_item_dict[_key].Contains(tran))
            {
                if (insert_from_head)
                {
                    m_item_dict[_key].Insert(0, tran);
                }
                else
                {
                    m_item_dict[_key].Add(tran);
                }
            }
        }
        else
        {
            tran.gameObject.SetActive(false);
        }
    }

    public bool HasItem(string name)
    {
        return m_item_dict.ContainsKey(name);
    }

    public Transform GetItem(string name, int index = 0)
    {
        if (!HasItem(name))
        {
            Debug.LogError("[Error, GetItem !m_item_dict.ContainsKey:" + name);
            return null;
        }
        List<Transform> _each_list = m_item_dict[name];
        Transform _out_trans = null;
        if (_each_list.Count > 0)
        {
            // Choice order: the spare registered under index, else the first active spare, else
            // the last spare. E.g. spares [A hidden, B active, C hidden] with no index match give
            // B; all hidden gives C.
            int _get_index = _each_list.Count - 1;
            bool _get_index_null = false;
            for (int i = 0, _count = _each_list.Count; i < _count; i++)
            {
                if (m_item_index_dict.ContainsKey(index) && m_item_index_dict[index] == _each_list[i])
                {
                    _get_index = i;
                    _get_index_null = true;
                    break;
                }
            }
            for (int i = 0, _count = _each_list.Count; i < _count; i++)
            {
                if (_each_list[i].gameObject.activeSelf && !_get_index_null)
                {
                    _get_index = i;
                    break;
                }
            }
            
            _out_trans = _each_list[_get_index];
            _each_list.RemoveAt(_get_index);
            m_item_dict[name] = _each_list;
        }
        else
        {
            // No spare left, so the template is cloned; the rename below drops the "(Clone)"
            // suffix Unity appends.
            _out_trans = GameObject.Instantiate(m_item_template_dict[name]) as Transform;
        }
        if (m_parent_trans != null)
        {
            _out_trans.parent = m_parent_trans;
        }
        JALVERIO.SetActive(true, _out_trans);
        _out_trans.name = name;
        _out_trans.localPosition = Vector3.zero;
        _out_trans.localScale = Vector3.one;
        return _out_trans;
    }

    //外部用来决定是否需要强制刷新一次
    public bool JudgeItemNeedForceDrawCall(int index, Transform trans)
    {
        // False only while index still maps to this exact transform.
        if (m_item_index_dict.ContainsKey(index) && m_item_index_dict[index] == trans)
        {
            return false;
        }
        return true;
    }

    public void SetOtherDeactive()
    {
        foreach (List<Transform> _each_list in m_item_dict.Values)
        {
            for (int i = 0, _count = _each_list.Count; i < _count; i++)
            {
                _each_list[i].gameObject.SetActive(false);
            }
        }
        foreach (Transform _each_trans in m_item_template_dict.Values)
        {
            _each_trans.gameObject.SetActive(false);
        }
    }

    public void SetOtherPosition(Vector3 pos)
    {
        foreach (List<Transform> _each_list in m_item_dict.Values)
        {
            for (int i = 0, _count = _each_list.Count; i < _count; i++)
            {
                _each_list[i].position = pos;
            }
        }
        foreach (Transform _each_trans in m_item_template_dict.Values)
        {
            _each_trans.position = pos;
        }
    }

    private void AddTemplateItem(Transform tran)
    {
        TelnoNex.RemoveParamList(tran);
        string _key = tran.name;
        if (!m_item_template_dict.ContainsKey(_key))
        {
            m_item_template_dict.Add(_key, tran);
        }
    }

    /// <summary>
    /// Keeps templates and name keys, so later GetItem calls clone from templates.
    /// </summary>
    public void ClearAllItem()
    {
        foreach (KeyValuePair<string, List<Transform>> _each_param in m_item_dict)
        {
            List<Transform> _each_param_list = _each_param.Value;
            for (int i = _each_param_list.Count - 1; i >= 0; i--)
            {
                GameObject.Destroy(_each_param_list[i].gameObject);
            }
            _each_param_list.Clear();
        }
    }
}
