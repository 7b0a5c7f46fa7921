/*
 * Keeps a list's template children in a hidden sibling holder and clones them into the list by
 * name. Init moves every child of the list root into the holder. AddItem clones a template into
 * the list inactive, and ReturnItems destroys all children of the list root while the templates
 * stay. Init must succeed before the other methods are called.
 */
using UnityEngine;



public class ListItemPool {

	private Transform m_tmp_root;

	private Transform m_list_root;

	public ListItemPool()

	{



	}


	public void Init(Transform list_tran)

	{

		if (list_tran == null)

		{

			Debug.LogError ("Empty tran!!!");

			return;

		}



		m_list_root = list_tran;

		GameObject tmp_root_obj = new GameObject ();

		tmp_root_obj.name = list_tran.name + "_list_item_pool";

		tmp_root_obj.transform.parent = m_list_root.parent;

		m_tmp_root = tmp_root_obj.transform;

		// Always takes child 0, since reparenting it shrinks childCount until the root is empty.
		while (m_list_root.childCount > 0)

		{

			Transform tmp_tran = m_list_root.GetChild (0);

			tmp_tran.parent = m_tmp_root;

		}

		NGUITools.SetActive(m_tmp_root.gameObject, false);

	}



	public Transform AddItem(string name)

	{



		NGUITools.SetActive(m_tmp_root.gameObject, false);





		Transform ret = null;

		for (int i = 0; i < m_tmp_root.childCount; i ++)

		{

			Transform child = m_tmp_root.GetChild (i);

			// Every template with this name is cloned into the list; the last clone is returned,
			// or null if none matches.
			if (child.name == name)

			{

				ret = (UnityEngine.Object.Instantiate (child.gameObject) as GameObject).transform;

				ret.parent = m_list_root;

				ret.localScale = Vector3.one;

				ret.localEulerAngles = Vector3.zero;

				NGUITools.SetActive(ret.gameObject, false);

			}

		}



		return ret;

	}



	public void ReturnItems()

	{

		while (m_list_root.childCount > 0)

		{

			Transform tmp_tran = m_list_root.GetChild (0);

			UnityEngine.Object.DestroyImmediate(tmp_tran.gameObject);

		}

	}

}
