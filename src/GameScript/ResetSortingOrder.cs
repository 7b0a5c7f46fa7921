using UnityEngine;

// Marks a node whose renderers Util.AdjustSortingOrder draws m_sortorder above the given sorting order.
public class ResetSortingOrder : MonoBehaviour
{
	public int m_sortorder = 0;
}
