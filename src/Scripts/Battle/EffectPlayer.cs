/*
 * Plays battle particle effects and keeps a list of every effect it has started. Each entry point
 * follows the same path. It resolves where the effect goes, returns a running copy when reuse
 * applies, and otherwise loads the prefab through ResMgr and hands it to Play. Play names, scales
 * and starts the effect, records it in the shared list, and schedules its destruction when it has
 * a duration. ClearUnUsedParticleEffects later destroys whatever in that list is still alive.
 */
using System.Collections.Generic;
using UnityEngine;

// Plays the battle's particle effects (ResMgr's effects) on an owner, at its mount point, or at a place. An effect
// with a duration goes when it is over; a reused one (is_reuse) that still plays under the same name starts again.
public class EffectPlayer
{
    /// <summary>
    /// A single shared player, so every caller's effects land in the same m_effect_list.
    /// </summary>
    public static readonly EffectPlayer Instance = new EffectPlayer();

    /// <summary>
    /// Holds effects that may already be destroyed by their duration; those read as null under
    /// Unity's object comparison and are pruned in Play.
    /// </summary>
    private List<GameObject> m_effect_list = new List<GameObject>();

    public Transform PlayEffect(EffectInfo effect_info, Transform owner, bool is_reuse, float particle_scale, string name)
    {
        Transform mount = GetMountPoint(effect_info, owner);
        // On reuse the running copy is restarted and returned, so no second copy is loaded.
        Transform old = FindReusable(mount, is_reuse, effect_info, name);
        if (old != null)
        {
            return old;
        }
        GameObject go = ResMgr.GetEffect(effect_info.fileName, null, null, mount);
        // A failed load gives null, and nothing is added to the list.
        return go == null ? null : Play(go.transform, effect_info, particle_scale, name);
    }

    public Transform PlayEffect(EffectInfo effect_info, Vector3 position, Quaternion rotation, bool is_reuse = false)
    {
        // A null effect_info gives null here rather than failing on fileName.
        GameObject go = effect_info == null ? null : ResMgr.GetEffect(effect_info.fileName);
        if (go == null)
        {
            return null;
        }
        go.transform.position = position;
        go.transform.rotation = rotation;
        // A scale of 1 skips particle scaling, and a null name makes Play name the object after
        // its file name.
        return Play(go.transform, effect_info, 1f, null);
    }

    // The effect loads within a frame. play_over_callback: no caller passes one; an effect is over when it goes.
    public void PlayEffectAsync(EffectInfo effect_info, Transform owner, bool is_reuse, float particle_scale, string name,
        System.Action<Transform> load_callback = null, System.Action<Transform> play_over_callback = null)
    {
        Transform mount = GetMountPoint(effect_info, owner);
        Transform old = FindReusable(mount, is_reuse, effect_info, name);
        if (old != null)
        {
            if (load_callback != null)
            {
                load_callback(old);
            }
            return;
        }
        // If the load yields null, nothing plays and load_callback is never called.
        ResMgr.LoadEffectAsyn(effect_info.fileName, (param, trans) =>
        {
            if (trans != null)
            {
                Play(trans, effect_info, particle_scale, name);
                if (load_callback != null)
                {
                    load_callback(trans);
                }
            }
        }, null, mount.gameObject);
    }

    public void ClearUnUsedParticleEffects()
    {
        // Destroys every tracked effect, including ones still waiting on their duration timer.
        foreach (GameObject go in m_effect_list)
        {
            if (go != null)
            {
                Object.Destroy(go);
            }
        }
        m_effect_list.Clear();
    }

    private static Transform GetMountPoint(EffectInfo effect_info, Transform owner)
    {
        // An empty mount_point_name, or a name not found under owner, falls back to owner itself.
        Transform mount = string.IsNullOrEmpty(effect_info.mount_point_name) ? null : Util.GetTrans(owner, effect_info.mount_point_name);
        return mount == null ? owner : mount;
    }

    private static Transform FindReusable(Transform mount, bool is_reuse, EffectInfo effect_info, string name)
    {
        // Looks under mount for the name Play gives effects: the name argument if set, else the
        // file name.
        Transform old = is_reuse ? mount.Find(string.IsNullOrEmpty(name) ? effect_info.fileName : name) : null;
        if (old != null)
        {
            foreach (ParticleSystem ps in old.GetComponentsInChildren<ParticleSystem>())
            {
                // Stop before Play so the particles restart from the beginning instead of carrying
                // on.
                ps.Stop();
                ps.Play();
            }
        }
        return old;
    }

    private Transform Play(Transform trans, EffectInfo effect_info, float particle_scale, string name)
    {
        trans.name = string.IsNullOrEmpty(name) ? effect_info.fileName : name;
        // Only a scale other than exactly 1 is applied.
        if (particle_scale != 1f)
        {
            BattleSceneUtil.ScaleParticle(trans, particle_scale);
        }
        foreach (ParticleSystem ps in trans.GetComponentsInChildren<ParticleSystem>())
        {
            ps.Play();
        }
        // Drops destroyed entries before adding, so the list does not keep growing with effects
        // that timed out.
        m_effect_list.RemoveAll(go => go == null);
        m_effect_list.Add(trans.gameObject);
        // A duration of 0 or less leaves the effect in place until ClearUnUsedParticleEffects
        // destroys it.
        if (effect_info.duration > 0)
        {
            Object.Destroy(trans.gameObject, effect_info.duration);
        }
        return trans;
    }
}
