using UnityEngine;

// t.GetTrans(path) and the like: the JALVERIO / Util helpers as Transform extensions.
public static class TransformExtension
{
    public static Transform GetTrans(this Transform trans, string path)
    {
        return JALVERIO.GetTrans(trans, path);
    }

    public static Transform FindTrans(this Transform trans, string name, bool include_unactive = true)
    {
        return JALVERIO.FindTrans(trans, name, include_unactive);
    }

    public static void AdaptParticles(this Transform trans)
    {
        JALVERIO.AdaptParticles(trans);
    }

    public static void AdjustRenderQueue(this Transform trans, int render_queue)
    {
        Util.AdjustRenderQueue(trans, render_queue);
    }
}
