// Members of first-commit classes that other issues bring into the build (SoundManager: the sound issue; BattleSceneUtil
// and CameraShake: the battle display issue), as far as the main city, dragon feed, NPC
// and map files call them. The issue that brings the real class in deletes its part here.
using DG.Tweening;
using UnityEngine;

// No sounds are loaded yet: playing one changes nothing.
public class SoundManager
{
    public static bool Play(string sound_name, bool reset = false, bool loop = false, float weak_bg_time = 0)
    {
        return true;
    }
}

public class BattleSceneUtil
{
    public static GameObject AddChild(GameObject parent, GameObject go)
    {
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            JALVERIO.SetLayer(parent.layer, go.transform, null);
        }
        return go;
    }

    public static float GetAnimationClipLength(Animator animator, string clip_name, string state_name = "")
    {
        if (string.IsNullOrEmpty(state_name))
        {
            state_name = clip_name;
        }
        float time = 0;
        foreach (AnimationClip ac in animator.runtimeAnimatorController.animationClips)
        {
            if (ac.name.Trim().Equals(clip_name))
            {
                time = ac.length;
            }
        }
        float anim_speed = JALVERIO.GetAnimatorStateSpeed(animator, state_name);
        if (anim_speed > 0)
        {
            time /= anim_speed;
        }
        return time;
    }
}

public class CameraShake : MonoBehaviour
{
    public void Shake(float duration, Vector3 strength, int vibrato)
    {
        transform.DOKill(false);
        transform.DOShakePosition(duration * 2.4f, strength, vibrato, 90f, false).SetUpdate(UpdateType.Late, false);
    }
}
