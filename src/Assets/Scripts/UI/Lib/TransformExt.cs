using System;
using System.Collections;
using UnityEngine;

// t.GetTrans(path) and the like: the JALVERIO / Util helpers as Transform extensions, and Ext_Move.
public static class TransformExt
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

    // Moves a transform (a bullet, a card) straight to a point in the given time, then calls back with the extra data.
    public static IEnumerator Ext_Move(this Transform trans, Vector3 dest, float time, Action<Transform, object> on_arrive = null, object extra = null)
    {
        Vector3 start = trans.position;
        float elapse = 0f;
        while (elapse < time && trans != null)
        {
            trans.position = Vector3.Lerp(start, dest, elapse / time);
            yield return null;
            elapse += Time.deltaTime;
        }
        if (trans != null)
        {
            trans.position = dest;
        }
        if (on_arrive != null)
        {
            on_arrive(trans, extra);
        }
    }
}
