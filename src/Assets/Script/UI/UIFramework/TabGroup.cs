/*
 * Shows one page and hides the rest, picking the pages either from a list of added transforms or
 * from a node's direct children.
 */
using System.Collections.Generic;
using UnityEngine;

// Pages of which one is shown at a time.
public class TabGroup
{
    private List<Transform> m_tab_list = new List<Transform>();

    public void AddTab(Transform tab)
    {
        if (tab == null)
        {
            Debug.LogWarning("Add tab null.");
            return;
        }
        if (!m_tab_list.Contains(tab))
        {
            m_tab_list.Add(tab);
        }
    }

    public void SetTab(Transform tab)
    {
        for (int i = 0; i < m_tab_list.Count; i++)
        {
            // A tab that is not in the list hides every page.
            m_tab_list[i].gameObject.SetActive(m_tab_list[i] == tab);
        }
    }

    public void SetTab(string tab_name)
    {
        for (int i = 0; i < m_tab_list.Count; i++)
        {
            // Every page with that name is shown, so pages sharing a name show together.
            m_tab_list[i].gameObject.SetActive(m_tab_list[i].name == tab_name);
        }
    }
}

// The same on a node: its children are the pages.
public class TabGroupGameobject : MonoBehaviour
{
    public void SetTab(Transform tab)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Only direct children count; deeper nodes keep their state.
            Transform child = transform.GetChild(i);
            child.gameObject.SetActive(child == tab);
        }
    }
}
