using System;
using System.Collections;
using UnityEngine;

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
