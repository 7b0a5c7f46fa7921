/*
 * Runs the defending wall's archers and its collapse. While in BeforeWallFall, a timer counts up
 * to WallFallTime. Until then Attack runs every frame: it keeps or picks the nearest living enemy
 * group, turns the archers toward it and, at most once per AttackInterval, starts AttackRoutine.
 * AttackRoutine launches one arrow per archer and applies damage after the flight. When the timer
 * is reached, WallFall hides the wall and gate, plays the collapse effect on real time and
 * broadcasts wall-fall and resume messages, and only then lets the phase finish. ArcherTransList
 * and WallGateTrans must be assigned first, because their setters cache the animators used
 * throughout.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class SLGBattleAIWall : SLGBattleAI
{
    protected const string STATE_NAME_IDLE = "Idle";
    protected const string STATE_NAME_ATTACK = "Attack";
    protected const string STATE_NAME_DIE = "Die";
    protected const string STATE_NAME_WIN = "Win";

    private Transform m_wall_gate_trans;
    private Animator m_wall_gate_animator;

    private Transform m_wall_trans;
    private float m_wall_fall_time;

    private List<Transform> m_archer_trans_list;
    private Animator[] m_animator_list;
    private float m_attack_interval;
    private float m_attack_range;
    /// <summary>
    /// Delay between starting the Attack animation and spawning the arrows.
    /// </summary>
    private float m_shoot_anim_time;
    protected float m_arrow_spawn_height;
    /// <summary>
    /// Flight time of an arrow at exactly AttackRange; AttackRoutine scales it by distance.
    /// </summary>
    private float m_arrow_fly_time = 2.0f;
    protected List<SLGBattleRegiment> m_enemy_regiment_list;

    /// <summary>
    /// Seconds spent in BeforeWallFall, compared against m_wall_fall_time.
    /// </summary>
    private float m_wall_fall_timing;
    /// <summary>
    /// Set once the timer is reached; it stops further attacks and keeps WallFall from starting
    /// twice.
    /// </summary>
    private bool m_wall_falled;

    private float m_last_attack_time;
    private SLGBattleGroup m_target;

    public Transform WallGateTrans
    {
        get { return m_wall_gate_trans; }
        set 
        { 
            m_wall_gate_trans = value;
            m_wall_gate_animator = m_wall_gate_trans.GetComponent<Animator> ();
        }
    }

    public Transform WallTrans
    {
        get { return m_wall_trans; }
        set { m_wall_trans = value; }
    }

    public float WallFallTime
    {
        get { return m_wall_fall_time; }
        set { m_wall_fall_time = value; }
    }

    public List<Transform> ArcherTransList
    {
        get 
        { 
            return m_archer_trans_list; 
        }
        set 
        { 
            // Builds an Animator array parallel to the archer list, so both are indexed by the
            // same i.
            m_archer_trans_list = value; 
            m_animator_list = new Animator[m_archer_trans_list.Count];
            for ( int i = 0; i < m_archer_trans_list.Count; ++i )
            {
                m_animator_list [i] = m_archer_trans_list [i].GetComponent<Animator>();
            }
        }
    }

    public float AttackInterval
    {
        get { return m_attack_interval; }
        set { m_attack_interval = value; }
    }

    public float AttackRange
    {
        get { return m_attack_range; }
        set { m_attack_range = value; }
    }

    public float ShootAnimTime
    {
        get { return m_shoot_anim_time; }
        set { m_shoot_anim_time = value; }
    }

    public float ArrowSpawnHeight
    {
        get { return m_arrow_spawn_height; }
        set { m_arrow_spawn_height = value; }
    }

    public List<SLGBattleRegiment> EnemyRegimentList
    {
        get 
        {
            if (null == m_enemy_regiment_list)
            {
                m_enemy_regiment_list = new List<SLGBattleRegiment>();
            }

            return m_enemy_regiment_list; 
        }
        set { m_enemy_regiment_list = value; }
    }

    protected override void ToStateReady ()
    {
        // Clears any old target. Each archer starts Idle after its own random delay so the
        // animation loops are out of step. The delegate captures gate_animator, a fresh local in
        // each iteration, so each delayed call plays its own archer.
        m_state_can_finish = true;
        m_target = null;

        for ( int i = 0; i < m_animator_list.Length; ++i )
        {
            Animator gate_animator = m_animator_list[i];
            StartCoroutine (DelayTime ( Random.Range ( 0.2f, 1.0f ), delegate(Hashtable obj) {
                SLGBattleUtil.PlayAnimState(gate_animator, STATE_NAME_IDLE, true, 1f);
            }, null));
            m_archer_trans_list [i].rotation = Quaternion.LookRotation (FaceVector);
        }
    }

    protected override void ToStateBeforeWallFall ()
    {
        // Cancels pending Idle starts and restarts the fall timer. The phase stays open until
        // WallFall completes.
        StopAllCoroutines ();

        m_state_can_finish = false;

        m_wall_fall_timing = 0.0f;
        m_wall_falled = false;
    }

    protected override void ToStateAfterWallFall ()
    {
        m_state_can_finish = true;
    }

    protected override void ToStateRetreat ()
    {
        // Archers cheer only if the wall never fell.
        if (!m_wall_falled)
        {
            for ( int i = 0; i < m_animator_list.Length; ++i )
            {
                SLGBattleUtil.PlayAnimState ( m_animator_list[i], STATE_NAME_WIN, true, 1f);
            }
        }

        m_state_can_finish = true;
    }

    protected override void ToStateCaptureGeneral ()
    {
        if (!m_wall_falled)
        {
            for ( int i = 0; i < m_animator_list.Length; ++i )
            {
                SLGBattleUtil.PlayAnimState ( m_animator_list[i], STATE_NAME_WIN, true, 1f );
            }
        }

        m_state_can_finish = true;
    }

    protected override void ToStateOver ()
    {
        m_state_can_finish = true;
    }

    protected override void ToStateUninit ()
    {
        m_state_can_finish = true;
    }

    protected override void StateBeforeWallFall ()
    {
        // After the fall this does nothing, so Attack stops once m_wall_falled is set.
        if (!m_wall_falled)
        {
            m_wall_fall_timing += Time.deltaTime;
            if (m_wall_fall_timing >= m_wall_fall_time)
            {
                m_wall_falled = true;
                for (int i = 0; i < m_animator_list.Length; ++i)
                {
                    SLGBattleUtil.PlayAnimState(m_animator_list[i], STATE_NAME_IDLE, true, 1f);
                }
                StopAllCoroutines();
                StartCoroutine(WallFall());
            }
            else
            {
                Attack();
            }
        }
    }

    private void Attack ()
    {
        FindTarget ();

        // A target with no living models is ignored, so nothing fires when FindTarget found none.
        if (m_target != null && m_target.m_alive_model_num > 0)
        {
            for ( int i = 0; i < m_archer_trans_list.Count; ++i )
            {
                Vector3 target_pos = m_target.Center;
                // Every archer aims at the target center levelled to the first archer's height.
                target_pos.y = m_archer_trans_list[0].position.y;
                m_archer_trans_list[i].LookAt (target_pos);
            }
            
            // m_last_attack_time starts at 0, so the first volley fires as soon as Time.time
            // exceeds AttackInterval.
            if (Time.time > m_last_attack_time + m_attack_interval)
            {
                m_last_attack_time = Time.time;
                StartCoroutine(AttackRoutine());
            }
        }
    }

    private void FindTarget ()
    {
        // Keeps the current target while any of its models live.
        if (m_target != null && m_target.m_alive_model_num > 0)
        {
            return;
        }

        float nearest_distance = float.MaxValue;
        for ( int i = 0; i < m_enemy_regiment_list.Count; ++i )
        {
            SLGBattleRegiment regiment = m_enemy_regiment_list[i];
            for ( int j = 0; j < regiment.m_group_list.Count; ++j )
            {
                SLGBattleGroup group = regiment.m_group_list[j];

                // Picks the living group nearest the wall by squared distance across all enemy
                // regiments. If none is found, m_target keeps its previous value.
                float current_distance = SLGBattleUtil.SqrDistance (group.Center, m_wall_trans.position);
                if ( group.m_alive_model_num > 0 && current_distance < nearest_distance )
                {
                    nearest_distance = current_distance;
                    m_target = group;
                }
            }
        }
    }

    public override void ResetToBeginning ()
    {
        // Reactivates the wall and gate hidden by WallFall and clears the timer, the target and
        // the attack clock so the battle can replay.
        StopAllCoroutines ();

        m_wall_trans.gameObject.SetActive (true);
        m_wall_gate_trans.gameObject.SetActive (true);

        m_state_can_finish = false;

        m_wall_fall_timing = 0.0f;
        m_wall_falled = false;

        m_target = null;
        m_last_attack_time = 0;
    }

    IEnumerator WallFall ()
    {
        // 播放城墻塌陷效果
        SoundManager.Play( SLGBattleMusic.WALL_FALL, true, false, 1.0f );

        m_wall_trans.gameObject.SetActive (false);
        m_wall_gate_trans.gameObject.SetActive (false);

        GameObject wall_fall_go = SLGBattleResourceManager.GetObject (SLGBattleResourceType.WallFall);
        if (wall_fall_go)
        {
            wall_fall_go.transform.position = m_wall_gate_trans.position;
        }

        if (wall_fall_go)
        {
            SLGBattleUtil.SetAnimationIgnoreTimeScale (wall_fall_go, true);
        }

        MsgManager.BroadcastToLua(MsgHelper.Action("SlgBattleMain", "action_change_setting_state"), "{\"visible\": 0}");

        Hashtable param = new Hashtable();
        param.Add("fake", true);
        MsgManager.Broadcast(MsgHelper.Action("SLGBattle", "action_wall_fall"), param);

        // Waits in real time for the effect's length, and the effect animations ignore the time
        // scale for the same span, so the collapse plays out whatever the battle's time scale.
        yield return new WaitForSecondsRealtime (SLGBattleResourceManager.GetEffectLength (SLGBattleResourceType.WallFall));
        
        MsgManager.BroadcastToLua(MsgHelper.Action("SlgBattleMain", "action_wall_fall"), string.Empty);
        
        if (wall_fall_go)
        {
            SLGBattleUtil.SetAnimationIgnoreTimeScale (wall_fall_go, false);
        }

        // The same param table, with its "fake" entry, is sent with both the wall-fall and the
        // resume broadcasts.
        MsgManager.Broadcast(MsgHelper.Action("SLGBattle", "action_resume_battle"), param);
        MsgManager.BroadcastToLua(MsgHelper.Action("SlgBattleMain", "action_change_setting_state"), "{\"visible\": 1}");

        m_state_can_finish = true;
    }

    IEnumerator AttackRoutine ()
    {
        for ( int i = 0; i < m_animator_list.Length; ++i )
        {
            SLGBattleUtil.PlayAnimState ( m_animator_list[i], STATE_NAME_ATTACK, true, 1f);
        }

        // The arrows appear only after the shoot animation has had m_shoot_anim_time seconds to
        // play.
        yield return new WaitForSeconds ( m_shoot_anim_time );

        if (m_target.m_alive_model_num > 0)
        {
            // Flight time grows with the distance from the gate. Example: 15 units at range 20
            // gives ratio 0.75 and 1.5 s, while 5 units gives 0.5 and is raised to the 1 s
            // minimum.
            float ratio = Vector3.Distance (m_wall_gate_trans.position, m_target.Center) / m_attack_range;
            float fly_time = Mathf.Max (1.0f, m_arrow_fly_time * ratio);

            // Places an arrow object at its start and attaches a projectile that follows the arc
            // over fly_time.
            System.Action<object, Transform> active = delegate (object obj, Transform trans)
                {
                    Hashtable param = (Hashtable)obj;

                    Vector3 from_pos = (Vector3)param["from_pos"];
                    Vector3 to_pos = (Vector3)param["to_pos"];
                    Vector3 mid_pos = (Vector3)param["mid_pos"];

                    trans.transform.position = from_pos;

                    SLGBattleProjectile current_project = trans.gameObject.AddComponent<SLGBattleProjectile>();
                    current_project.Curve = new Curve (from_pos, to_pos, mid_pos, fly_time);
                    current_project.Type = SLGBattleResourceType.Arrow;
                };

            for ( int i = 0; i < m_archer_trans_list.Count; ++i )
            {
                Vector3 from_pos = m_archer_trans_list[i].position;
                from_pos.y += ArrowSpawnHeight;
                // Each arrow lands within 4 units in x and 2 in z of the target center, and its
                // arc peaks 5 units above its spawn point.
                Vector3 to_pos = m_target.Center + new Vector3 ( Random.Range ( -4f, 4f ), 0,
                     Random.Range ( -2f, 2f ));
                Vector3 mid_pos = new Vector3 ( (from_pos.x+to_pos.x)/2, from_pos.y+5, (from_pos.z+to_pos.z)/2 );

                Hashtable param = new Hashtable ();
                param.Add("from_pos", from_pos);
                param.Add("to_pos", to_pos);
                param.Add("mid_pos", mid_pos);

                GameObject project_trans = SLGBattleResourceManager.GetObject(SLGBattleResourceType.Arrow);
                active(param, project_trans.transform);
            }

            Vector3 old_center = m_target.Center;
            yield return new WaitForSeconds(fly_time);
            // Damage lands only if the target center moved less than 5 units (25 squared) during
            // the flight. It is one TakeDamage call per volley, whatever the archer count.
            if (SLGBattleUtil.SqrDistance(old_center, m_target.Center) < 25f)
            {
                m_target.m_ai.TakeDamage();
            }
        }
    }
}
