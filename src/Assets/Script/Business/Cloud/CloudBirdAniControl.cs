using UnityEngine;

// Owner of the drifting clouds and flying birds: an item that has crossed the map is given back here and removed.
public class CloudBirdAniControl : MonoBehaviour
{
    public void DestoryItem(Transform item)
    {
        if (item)
        {
            Destroy(item.gameObject);
        }
    }
}
