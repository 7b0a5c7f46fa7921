using System;
using System.Collections;
using UnityEngine;

// Moves a transform (a bullet, a card) straight to a point in the given time, then calls back with the extra data.
public static class TransformExt
{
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

// The camera closes on a summoner about to use a big skill, stays a moment, then the show goes on.
public static class FocusSummoner
{
    // How long the camera stays (a plain value: nothing in src pins it).
    public const float STAY_TIME = 0.5f;

    public static IEnumerator Focus(Summoner summoner, bool is_feature_camera, Action on_stay_over)
    {
        BattleCamAnimatorCtl cam_ctl = BattleSceneUtil.GetBattleCamAnimatorCtl();
        cam_ctl.Focus();
        yield return new WaitForSeconds(STAY_TIME);
        cam_ctl.ResetAnimatorSpeed();
        if (on_stay_over != null)
        {
            on_stay_over();
        }
    }
}
