/*
 * Each frame after updates, reapplies the inspector-set sorting layer name and order to this
 * object's Renderer.
 */
using UnityEngine;

public class SortLayerOrder : MonoBehaviour
{
    public string layer;
    public int order;
    private Renderer render;

    void OnEnable()
    {
        render = GetComponent<Renderer>();
    }

    void LateUpdate()
    {
        render.sortingLayerName = layer;
        render.sortingOrder = order; 
    }

}
