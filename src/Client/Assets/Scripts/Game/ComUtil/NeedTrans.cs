/*
 * Looks up transforms under root by name; Util.GetAllTrans fills the hashtable once, and a name
 * not stored gives null.
 */
using UnityEngine;

using System.Collections;



public class NeedTrans {

	System.Collections.Hashtable m_hash = new System.Collections.Hashtable();

	public NeedTrans(Transform root, string[] need_names)

	{

		Util.GetAllTrans (root, need_names, ref m_hash);

	}



	public Transform GetTrans(string name)

	{

		return (Transform)m_hash [name];

	}



	public Transform this [string name]

	{

		get

		{

			return GetTrans (name);

		}

	}

}
