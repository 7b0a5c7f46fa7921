/*
 * Reuses UI item transforms grouped by a key, which is the item's name with its bracketed part
 * removed, so "item[3]" and "item[7]" share the key "item". Init registers each child of the
 * parent as a hidden template. GetItem then hands out a free instance if one exists, or clones the
 * template otherwise; it places the item under the pool's parent and resets it. AddItem puts a
 * finished item back into its key's list. Templates are never placed in the free lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicItemPool
{
    /// <summary>
    /// Free instances for each key. GetItem takes from the end of the list, and AddItem adds to the
    /// end unless insert_from_head is set, so the item returned most recently is handed out first.
    /// </summary>
    public Dictionary<string, List<Transform>> item_pool;
    public Dictionary<string, Transform> item_template_map;
    private Transform m_parent;

    public DynamicItemPool() { }

    /// <summary>
    /// Must be called before any other method, because it creates both maps. If several children
    /// share a key once brackets are removed, only the first becomes the template and the later
    /// ones are left alone.
    /// </summary>
    public void Init( Transform parent = null )
    {
        item_pool = new Dictionary<string, List<Transform>>();
        item_template_map = new Dictionary<string, Transform>();

        m_parent = parent;

        if (parent != null)
        {
            for (int i = 0; i < parent.childCount; ++i)
            {
                Transform trans = parent.GetChild(i);
                AddItemTemplate(trans);
            }
        }
    }

    /// <summary>
    /// Empties the free lists but keeps the templates; the removed items are neither hidden nor
    /// destroyed.
    /// </summary>
    public void Clear()
    {
        foreach (List<Transform> pool_list in item_pool.Values)
        {
            pool_list.Clear();
        }
    }

    public void AddItemTemplate(Transform tran)
    {
        string name = RemoveParamList(tran.name);
        if (!item_template_map.ContainsKey(name))
        {
            item_template_map.Add(name, tran);
            tran.gameObject.SetActive(false);
            AddItem(tran, false);
        }
    }

    /// <summary>
    /// A transform whose key is not known yet becomes that key's template instead of a pooled item.
    /// The template itself is only hidden. Any other transform is added once, and repeats are
    /// ignored. Items added to a list are not hidden here.
    /// </summary>
    public void AddItem(Transform tran, bool insert_from_head = false)
    {

        string name = RemoveParamList(tran.name);

        if (!item_pool.ContainsKey(name))
        {
            List<Transform> temp_list = new List<Transform>();
            item_pool.Add(name, temp_list);
        }

        if (!item_template_map.ContainsKey(name))
        {
            AddItemTemplate(tran);

        }
        else if (tran != item_template_map[name])
        {
            if (item_pool.ContainsKey(name) && !item_pool[name].Contains(tran))
            {
                if (insert_from_head)
                {
                    item_pool[name].Insert(0, tran);
                }
                else
                {
                    item_pool[name].Add(tran);
                }
            }
        }
        else
        {
            tran.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The key must already have been registered by a template or by AddItem, because the pool list
    /// is read with the indexer. Example: GetItem("cell[2]") takes an item from key "cell" and
    /// names it "cell[2]".
    /// </summary>
    public Transform GetItem(string name)
    {
        string _name = RemoveParamList(name);
        List<Transform> pool_list = item_pool[_name];
        Transform ret_tran = null;
        if (pool_list.Count > 0)
        {
            int last_index = pool_list.Count - 1;
            ret_tran = pool_list[last_index];
            pool_list.RemoveAt(last_index);
            item_pool[_name] = pool_list;
        }
        else if (item_template_map.ContainsKey(_name))
        {
            ret_tran = Object.Instantiate(item_template_map[_name]) as Transform;
        }
        else
        {
            Debug.LogError("have no item transform");
        }
        if (m_parent != null)
        {
            ret_tran.parent = m_parent;
            Util.SetLayer(ret_tran.gameObject, m_parent.gameObject.layer);
        }

        Util.SetActive(ret_tran, true);
        // The item gets the full requested name, so when it is later returned with AddItem it
        // still falls under the same key.
        ret_tran.name = name;
        ret_tran.localPosition = Vector3.zero;
        ret_tran.localScale = Vector3.one;
        return ret_tran;
    }

    /// <summary>
    /// Hides every free item and every template; items currently handed out are left as they are.
    /// </summary>
    public void SetDeactive()
    {
        foreach (string pool_name in item_pool.Keys)
        {
            List<Transform> child_list = item_pool[pool_name];
            for (int i = 0; i < child_list.Count; ++i)
            {
                child_list[i].gameObject.SetActive(false);
            }

        }
        foreach (KeyValuePair<string, Transform> kv in item_template_map)
        {
            kv.Value.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Removes everything from the first '[' through the last ']' when the ']' comes after the '['.
    /// For example, "row[1][2]" becomes "row", while "a]b[" is left unchanged.
    /// </summary>
    private string RemoveParamList(string name)
    {
        int c = name.IndexOf('[');
        int t = name.LastIndexOf(']');

        if (t > c)
        {
            name = name.Remove(c, t - c + 1);
        }
        return name;
    }
}
