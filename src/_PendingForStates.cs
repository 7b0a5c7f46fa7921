// Members of TelnoNex, whose first-commit file the start issue brings into the build, that the battle state machine
// and display call, written as the real file has them. The start issue deletes this part.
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

    public static void SetLowProfile(GameObject go)
    {
        if (go == null)
            return;

        ParticleIgnoreTimeScale[] timeScaleComponents = go.GetComponentsInChildren<ParticleIgnoreTimeScale>(true);
        for (int i = 0; i < timeScaleComponents.Length; i++)
        {
            timeScaleComponents[i].enabled = false;
        }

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
