// Classes whose first-commit files other issues bring into the build, with the members that the battle state
// machine and display call, written as the real files have them where the build allows. The issue that brings the
// real class in deletes its part here (TelnoNex: the start issue; ResMgr, SoundManager: the resources issue).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// Partial, as in the other pending files. BattleCamAnimatorCtl calls IsHighScreen.
public partial class TelnoNex
{
    public static bool IsHighScreen()
    {
        float w = Screen.width;
        float h = Screen.height;
        return (w / h > 2.164f);
    }

    public static void AddJsonFloat(ref StringBuilder ab,string key,float value)
    {
        ab.Append("\"");
        ab.Append(key);
        ab.Append("\":");
        ab.Append(value);
        ab.Append(",");
    }

    public static void AddJsonBool(ref StringBuilder ab,string key,bool value)
    {
        string val = value ? "true" : "false";
        ab.Append("\"");
        ab.Append(key);
        ab.Append("\":");
        ab.Append(val);
        ab.Append(",");
    }

    // The real one also turns off the particles' ParticleIgnoreTimeScale, which is not in the build yet.
    public static void SetLowProfile(GameObject go)
    {
        if (go == null)
            return;

        ParticleSystemUnscaledTime[] unscaleComponents = go.GetComponentsInChildren<ParticleSystemUnscaledTime>(true);
        for (int i = 0; i < unscaleComponents.Length; i++)
        {
            unscaleComponents[i].enabled = false;
        }
        Animator[] animators = go.GetComponentsInChildren<Animator>(true);
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].enabled = false;
        }
        ParticleSystem[] particles = go.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < particles.Length; i++)
        {
            GameObject.DestroyImmediate(particles[i]);
        }
    }
}

// The device level is high, as the real one starts; without its pools nothing loads and nothing is cleared.
public partial class ResMgr
{
    public static string GetResourceLevelPath()
    {
        return "high";
    }

    public static bool IsLowProfileDevice()
    {
        return false;
    }

    public static bool IsHighProfileDevice()
    {
        return true;
    }

    public static string GetRPGBattleSceneModelNameBySceneName(string name)
    {
        return name.Substring(0, name.LastIndexOf("_"));
    }

    public static GameObject GetRPGBattleScene(string name, System.Action<object, Transform> call_back = null, object param = null, bool low_level = true)
    {
        return null;
    }

    public static GameObject GetEffect(string effect_name, System.Action<object, Transform> call_back = null, object param = null, Transform parent = null)
    {
        return null;
    }

    public static void LoadEffectAsyn(string effect_name, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
    }

    public static GameObject GetDragon(string name, System.Action<object, Transform> call_back = null, object param = null, bool low_level = true)
    {
        return null;
    }

    public static void PreLoadEffectAsync(string effect_name, System.Action<object> call_back, object param = null)
    {
    }

    public static void SetEffectCanRemove(bool can_remove)
    {
    }

    public static void SetCharactorCanRemove(bool can_remove)
    {
    }

    public static void SetBattleSceneCanRemove(bool can_remove)
    {
    }

    public static void ClearCharactorObjList()
    {
    }

    public static void ClearEffectObjList()
    {
    }

    public static void ClearBattleSceneObjList()
    {
    }
}

// No sound loads yet, so nothing plays (the SLG battle calls Play, PlayBG and Stop).
public class SoundManager
{
    public static AudioClip LoadMusic(string name)
    {
        return null;
    }

    public static bool PlayBG(string sound_name, float wait_time = 0) { return false; }
    public static bool Play(string sound_name, bool reset = false, bool loop = false, float weak_bg_time = 0) { return false; }
    public static void Stop(string sound_name, float weak_time = 0) { }
}
