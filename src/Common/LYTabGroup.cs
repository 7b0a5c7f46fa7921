using UnityEngine;
using System;
using System.Collections.Generic;

// Shows one of its tabs (children) at a time.
public class LYTabGroup : MonoBehaviour
{
	// The tabs; empty = all children.
	public List<Transform> m_trans_list = new List<Transform>();
	// Set in the editor: the tab shown by UseEditorActiveName (empty = the first).
	public string m_editor_active_name = string.Empty;
	// True when another component (LYButtonGroup, a list) decides which tab shows.
	public bool m_under_controller = false;
	// Called with this transform when the group is clicked.
	public Action<Transform> clickAction;

	string m_active_name = string.Empty;

	public string ActiveTabName
	{
		get { return m_active_name; }
	}

	/// <summary>
	/// The list is filled once from the children present at the first call; children added later
	/// are never picked up. With no children it stays empty and is rescanned on each call.
	/// </summary>
	List<Transform> Tabs()
	{
		if (m_trans_list.Count == 0)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				m_trans_list.Add(transform.GetChild(i));
			}
		}
		return m_trans_list;
	}

	// Shows the tab named name and hides the others.
	public void Active(string name)
	{
		// The name is kept even when no tab has it, and then every tab is hidden.
		m_active_name = name;
		List<Transform> tabs = Tabs();
		for (int i = 0; i < tabs.Count; i++)
		{
			// Destroyed entries compare equal to null and are skipped. Several tabs with the same
			// name all show.
			if (tabs[i] != null)
			{
				tabs[i].gameObject.SetActive(tabs[i].name == name);
			}
		}
	}

	// Shows the tab named name and leaves the others as they are (a listener handles them).
	public void ActiveSelf(string name)
	{
		m_active_name = name;
		List<Transform> tabs = Tabs();
		for (int i = 0; i < tabs.Count; i++)
		{
			if (tabs[i] != null && tabs[i].name == name)
			{
				tabs[i].gameObject.SetActive(true);
			}
		}
	}

	public void UseEditorActiveName()
	{
		List<Transform> tabs = Tabs();
		if (!string.IsNullOrEmpty(m_editor_active_name))
		{
			// The editor name wins even when no tab has it, which hides every tab.
			Active(m_editor_active_name);
		}
		else if (tabs.Count > 0 && tabs[0] != null)
		{
			Active(tabs[0].name);
		}
	}

	// NGUI sends OnClick to the clicked collider.
	void OnClick()
	{
		if (clickAction != null)
		{
			clickAction(transform);
		}
	}
}
