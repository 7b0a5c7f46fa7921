/*
 * Sets the mip-map bias of the renderer's shared main texture once and then removes itself. It
 * picks the high, medium or low value by the device profile that ResMgr reports. A higher bias
 * selects smaller mip levels. A missing renderer, material or texture only logs an error.
 */
using UnityEngine;

public class MipmapBiasByDeviceLevel : MonoBehaviour {
    public int high_mipmapbias = 0;
    public int medium_mipmapbias = 1;
    public int low_mipmapbias = 2;
    // Use this for initialization
    void Awake(){
        Renderer mr = GetComponent<Renderer>();
        if (mr != null)
        {
            // The bias is set on the texture asset itself, so every material using that texture is
            // affected.
            Material mat = mr.sharedMaterial;
            if(mat != null)
            {
                if (mat.mainTexture != null)
                {

                    if (ResMgr.IsHighProfileDevice())
                    {
                        mat.mainTexture.mipMapBias = high_mipmapbias;
                    }
                    else if (ResMgr.IsMediumProfileDevice())
                    {
                        mat.mainTexture.mipMapBias = medium_mipmapbias;
                    } else {
                    mat.mainTexture.mipMapBias = low_mipmapbias;
                }
                }
                else
                {
                    Debuger.LogError("MipmapBiasByDeviceLevel No MainTexture: "+name);
                }
            }
            else
            {
                Debuger.LogError("MipmapBiasByDeviceLevel No Material: " + name);
            }
        }
        else
        {
            Debuger.LogError("MipmapBiasByDeviceLevel No MeshRenderer: " + name); 
        }
        // Runs on every path, including the error ones, so the component only lives for this one
        // Awake.
        Destroy(this);
    }
}
