/*
 * Pools the battle's objects by resource type id. Init swaps in a config and destroys everything
 * made before. GetObject pops a free instance or loads a new one through ResMgr, activates it, and
 * for a positive duration sets a SLGBattleResourceTimer that later hands it back through
 * MarkCanReuse. The skill-effect getters fall back to a default config. Curve and
 * SLGBattleProjectile fly a pooled object along a quadratic Bezier and return it to the pool on
 * arrival.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Pool of the battle's effects, projectiles and UI bars, by resource type of op_slg_config "resource".
// An object is taken from the pool active under s_effect_root and goes back (inactive) after its
// configured duration (never when the duration is 0), or when MarkCanReuse gives it back.
public static class SLGBattleResourceManager
{
    /// <summary>
    /// Loaded objects are parented here, and returned objects are moved back here. When it is null,
    /// they sit at the scene root.
    /// </summary>
    public static Transform s_effect_root;

    private static Dictionary<int, SLGBattleResourceConfig> s_config = new Dictionary<int, SLGBattleResourceConfig>();
    private static SLGBattleResourceConfig s_skill_default;
    /// <summary>
    /// Free instances per type; the Contains check in MarkCanReuse keeps any object from appearing
    /// twice.
    /// </summary>
    private static Dictionary<int, List<GameObject>> s_free = new Dictionary<int, List<GameObject>>();
    /// <summary>
    /// Every object ever loaded, including ones currently handed out, so Unload destroys those as
    /// well.
    /// </summary>
    private static List<GameObject> s_made = new List<GameObject>();

    public static void Init(Dictionary<int, SLGBattleResourceConfig> resourceConfig, SLGBattleResourceConfig skillDefaultResource)
    {
        // Objects from the previous config are destroyed first, so a type id cannot hand out an
        // instance made under an older config.
        Unload();
        // Keeps a reference to the caller's dictionary, not a copy, so later changes the caller
        // makes to it show here.
        s_config = resourceConfig;
        s_skill_default = skillDefaultResource;
    }

    // Destroys every object the pool made.
    public static void Unload()
    {
        for (int i = 0; i < s_made.Count; i++)
        {
            // Objects destroyed elsewhere compare equal to null in Unity and are skipped.
            if (s_made[i] != null)
            {
                UnityEngine.Object.Destroy(s_made[i]);
            }
        }
        s_made.Clear();
        s_free.Clear();
    }

    public static GameObject GetObject(SLGBattleResourceType type)
    {
        return GetObject((int)type);
    }

    public static GameObject GetObject(int type)
    {
        SLGBattleResourceConfig config;
        if (!s_config.TryGetValue(type, out config))
        {
            Debug.LogError("SLGBattleResourceManager: no resource of type " + type);
            return null;
        }
        List<GameObject> free = FreeList(type);
        GameObject obj = null;
        // Pops from the end, discarding destroyed entries until it finds a live one or the list is
        // empty.
        while (obj == null && free.Count > 0)
        {
            obj = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
        }
        if (obj == null)
        {
            obj = Load(config);
            if (obj == null)
            {
                Debug.LogError("SLGBattleResourceManager: can't load " + config.m_name);
                return null;
            }
            // Only newly loaded objects are recorded; reused ones are already in s_made.
            s_made.Add(obj);
        }
        obj.SetActive(true);
        // With a duration of 0 or less, no timer is set, and the object stays out until someone
        // calls MarkCanReuse.
        if (config.m_duration > 0f)
        {
            SLGBattleResourceTimer timer = obj.GetComponent<SLGBattleResourceTimer>();
            if (timer == null)
            {
                timer = obj.AddComponent<SLGBattleResourceTimer>();
            }
            timer.m_type = type;
            // Example: at Time.time 12.0 with a duration of 1.5, the object returns on the first
            // frame at or after 13.5.
            timer.m_free_time = Time.time + config.m_duration;
        }
        return obj;
    }

    public static float GetEffectLength(SLGBattleResourceType type)
    {
        SLGBattleResourceConfig config;
        // An unknown type gives 0, the same as a config without a time limit.
        return s_config.TryGetValue((int)type, out config) ? config.m_duration : 0f;
    }

    public static void MarkCanReuse(int type, GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        obj.SetActive(false);
        // The true argument keeps the world pose, so the object does not jump when it is next
        // taken.
        obj.transform.SetParent(s_effect_root, true);
        List<GameObject> free = FreeList(type);
        // If both the timer and a caller give the same object back, it is still listed only once.
        if (!free.Contains(obj))
        {
            free.Add(obj);
        }
    }

    // Card skill effects: an effect type without a resource of its own uses the card config's default one (or none).
    public static GameObject GetFinalEffect(int type)
    {
        return GetSkillEffect(type);
    }

    public static GameObject GetTrajectoryEffect(int type)
    {
        return GetSkillEffect(type);
    }

    public static GameObject GetReleaseEffect(int type)
    {
        return GetSkillEffect(type);
    }

    private static GameObject GetSkillEffect(int type)
    {
        if (s_config.ContainsKey(type))
        {
            return GetObject(type);
        }
        // The fallback is used only if the default's own type is configured. The timer then
        // returns the object under the default's type, not the requested one.
        if (s_skill_default != null && s_config.ContainsKey(s_skill_default.m_type))
        {
            return GetObject(s_skill_default.m_type);
        }
        return null;
    }

    private static List<GameObject> FreeList(int type)
    {
        List<GameObject> list;
        if (!s_free.TryGetValue(type, out list))
        {
            list = new List<GameObject>();
            s_free[type] = list;
        }
        return list;
    }

    private static GameObject Load(SLGBattleResourceConfig config)
    {
        Transform result = null;
        // Load reads result right after the ResMgr call returns, so it gets an object only when
        // the callback runs during that call. Otherwise it returns null and GetObject logs a load
        // error.
        Action<object, Transform> callback = delegate (object param, Transform trans) { result = trans; };
        GameObject parent = s_effect_root != null ? s_effect_root.gameObject : null;
        switch (config.m_class)
        {
            case SLGBattleResourceClass.Prefab:
                ResMgr.LoadPrefab(config.m_name, callback, null, parent);
                break;
            case SLGBattleResourceClass.SLGBattleModel:
                ResMgr.LoadSLGBattleModel(config.m_name, callback, null, parent);
                break;
            // Any class other than Prefab and SLGBattleModel loads as an effect.
            default:
                ResMgr.LoadEffect(config.m_name, callback, null, parent);
                break;
        }
        return result != null ? result.gameObject : null;
    }
}

// Gives a pooled object back when its time is up.
public class SLGBattleResourceTimer : MonoBehaviour
{
    public int m_type;
    public float m_free_time;

    void Update()
    {
        // Runs only while the object is active. After the hand-back deactivates it, it stays idle
        // until GetObject sets a new free time.
        if (Time.time >= m_free_time)
        {
            SLGBattleResourceManager.MarkCanReuse(m_type, gameObject);
        }
    }
}

// A quadratic Bezier from m_from_pos over m_mid_pos to m_to_pos in m_duration seconds of game time.
public class Curve
{
    public Vector3 m_to_pos;
    private Vector3 m_from_pos;
    private Vector3 m_mid_pos;
    private float m_duration;
    private float m_start_time;

    public Curve(Vector3 from, Vector3 to, Vector3 mid, float duration)
    {
        m_from_pos = from;
        m_to_pos = to;
        m_mid_pos = mid;
        m_duration = duration;
        // Uses game time, so a slowed or stopped time scale slows or stops the flight.
        m_start_time = Time.time;
    }

    public bool Arrived
    {
        // A duration of 0 counts as arrived at once, which keeps CurrentPos from dividing by zero.
        get { return Time.time - m_start_time >= m_duration; }
    }

    // Exactly m_to_pos once the time is over.
    public Vector3 CurrentPos
    {
        get
        {
            if (Arrived)
            {
                return m_to_pos;
            }
            float t = (Time.time - m_start_time) / m_duration;
            float u = 1f - t;
            // At t = 0.5 the weights are 0.25 for the start, 0.5 for the middle point and 0.25 for
            // the end; the curve bends toward the middle point without passing through it.
            return u * u * m_from_pos + 2f * u * t * m_mid_pos + t * t * m_to_pos;
        }
    }
}

// Flies its object along Curve; on arrival: the explosion (when NeedExplode), FinishAction, and the object back to the pool.
public class SLGBattleProjectile : MonoBehaviour
{
    public Curve Curve;
    public int TypeInt;
    public int ExplodeTypeInt;
    public bool NeedExplode;
    /// <summary>
    /// When set, it supplies the explosion object in place of the pool's GetObject.
    /// </summary>
    public Func<int, GameObject> GetExlodeEffectAction;
    public Action FinishAction;

    public SLGBattleResourceType Type
    {
        get { return (SLGBattleResourceType)TypeInt; }
        set { TypeInt = (int)value; }
    }

    public SLGBattleResourceType ExplodeType
    {
        get { return (SLGBattleResourceType)ExplodeTypeInt; }
        set { ExplodeTypeInt = (int)value; }
    }

    void Update()
    {
        if (Curve == null)
        {
            return;
        }
        Vector3 pos = Curve.CurrentPos;
        transform.position = pos;
        if (!Curve.Arrived)
        {
            return;
        }
        // Clearing Curve makes every later Update return early, so the arrival steps run once.
        Curve = null;
        if (NeedExplode)
        {
            GameObject explode = GetExlodeEffectAction != null ? GetExlodeEffectAction(ExplodeTypeInt) : SLGBattleResourceManager.GetObject(ExplodeTypeInt);
            if (explode != null)
            {
                explode.transform.position = pos;
            }
        }
        if (FinishAction != null)
        {
            FinishAction();
        }
        SLGBattleResourceManager.MarkCanReuse(TypeInt, gameObject);
        // Removes only this component, so the pooled object comes back without it, and the next
        // flight needs a new SLGBattleProjectile added.
        Destroy(this);
    }
}
