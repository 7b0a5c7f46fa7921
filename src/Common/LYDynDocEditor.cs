/*
 * Holds a text template and an integer id as serialized fields, with no behaviour of its own.
 */
using UnityEngine;

public class LYDynDocEditor : MonoBehaviour
{
	public string m_doc;
	public int m_id;
}
