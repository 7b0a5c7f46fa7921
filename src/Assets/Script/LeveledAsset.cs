/*
 * Trims an object to the device's quality tier on Awake, using the transforms JALVERIO.GetTrans
 * returns for "h" and "m". Low-profile devices lose both, medium-profile devices lose only "h",
 * and all others keep both; a missing node is logged. The component then destroys itself.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class LeveledAsset : MonoBehaviour {


    // Use this for initialization
    void Awake()
    {
        Transform high = JALVERIO.GetTrans(transform, "h");
        Transform medium = JALVERIO.GetTrans(transform, "m");
        if (ResMgr.IsLowProfileDevice())
        {
            if (high != null)
            {
                Object.Destroy(high.gameObject);
            }
            else
            {
                Debuger.LogError("LeveledAsset: " + gameObject.name + " no h node");
            }
            if (medium != null)
            {
                Object.Destroy(medium.gameObject);
            }
            else
            {
                Debuger.LogError("LeveledAsset: " + gameObject.name + " no m node");
            }
        }
        else if (ResMgr.IsMediumProfileDevice())
        {
            if (high != null)
            {
                Object.Destroy(high.gameObject);
            }
            else
            {
                Debuger.LogError("LeveledAsset: " + gameObject.name + " no h node");
            }
        }
        else
        {
            //no destroy for now!
        }
        Object.Destroy(this);
    }
}
