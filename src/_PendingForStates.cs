// Classes whose first-commit files other issues bring into the build, with the members that the battle state
// machine and the files it needs call, written as the real files have them where the build allows. The issue that
// brings the real class in deletes its part here (TelnoNex: the start issue; BattleSceneUtil, CameraShake,
// SummonerBattleStatus, Summoner, SkillShow, SkillShowModel: the battle display issue).
using System.Collections.Generic;
using DG.Tweening;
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

// Init finds only what these members use.
public class BattleSceneUtil
{
    private static Transform scene_root;
    private static DropManager drop_manager;
    private static Dictionary<int, string> m_doc_label_dict = new Dictionary<int, string>();

    public static void Init()
    {
        scene_root = GameObject.Find("CardBattle_scene").transform;
        drop_manager = scene_root.Find("ScriptContainer").GetComponent<DropManager>();
    }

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

    public static void NotifyNewHandGuide()
    {
        MsgManager.BroadcastToLua(MsgHelper.Action("user", "action_card_battle_newhand_dialogue"), string.Empty);
    }

    public static BattleCamAnimatorCtl GetBattleCamAnimatorCtl()
    {
        return scene_root.Find("UICamera").GetComponent<BattleCamAnimatorCtl>();
    }

    public static DropManager GetDropManager()
    {
        return drop_manager;
    }

    public static void InitDocLabelDict(Dictionary<string, string> doc_label_dict)
    {
        m_doc_label_dict = new Dictionary<int, string>();
        foreach (KeyValuePair<string, string> kvp in doc_label_dict)
        {
            m_doc_label_dict.Add(int.Parse(kvp.Key), kvp.Value);
        }
    }

    public static string GetEffectModelNameByEffectName(string eff_name)
    {
        string model_name = eff_name;
        if (eff_name.Contains("SkillEff_"))
        {
            string[] t = eff_name.Split('_');
            string id = t[1];
            model_name = "SkillEff_" + id;
        }
        return model_name;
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

// In BattleSceneUtil.cs too; LYMapUtil shakes the map camera with it.
public class CameraShake : MonoBehaviour
{
    public void Shake(float duration, Vector3 strength, int vibrato)
    {
        StopShake();
        transform.DOShakePosition(duration * 2.4f, strength, vibrato, 90f, false).SetUpdate(UpdateType.Late, false);
    }

    public void StopShake()
    {
        transform.DOKill(false);
    }
}

// No buff icons exist yet, so none is left to destroy.
public class SummonerBattleStatus : MonoBehaviour
{
    public static void ClearUnusedBuff()
    {
    }
}

// The state machine only reads a summoner's transform.
public class Summoner : MonoBehaviour
{
}

// The fields that BattleStateManager reads: sounds and effect names to preload.
public class SkillShow
{
    public List<List<ShootBulletInfo>> bulletList;
    public EffectInfo cast_effect;
    public EffectInfo move_effect;
    public EffectInfo attack_effect;
    public List<PlayAttackEffectInfo> play_attack_effect_info_list;
    public string cast_sound_effect;
    public string cast_maximum_sound;
    public string hit_sound;
}

// The default effects (table op_default_skill_effect) come with the real file; none yet.
public class SkillShowModel
{
    public static List<EffectInfo> GetDefaultEffectInfoList()
    {
        return new List<EffectInfo>();
    }
}
