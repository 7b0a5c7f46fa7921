using UnityEngine;

// Put on a window camera with bloom: m_bloom_mask is the material that blends the bloom camera's picture over it.
// Nothing is rendered in this build, so the material is only held.
public class AE_Bloom_mask : MonoBehaviour
{
    /// <summary>
    /// Serialized by name: renaming the field drops the material set in scenes.
    /// </summary>
    public Material m_bloom_mask;
}
