/*
 * Drives the models of one troop group in an SLG battle: the ToState* overrides set up a phase and
 * the State* overrides advance it each frame, and both report through m_state_can_finish whether
 * the phase may end. Damage enters through TakeDamage or TakeBigMoveDamage and goes to
 * UpdateGroup, which marks models dead and gives each a flight curve; UpdateRegiment then adds up
 * the counts across the regiment. ModelDie runs each frame from the end states. It moves dying
 * models along their curves and, after a delay, sinks them with a DOTween move and parks them far
 * below the scene. The Group setter must run before ResetToBeginning or any damage, because it
 * builds the per-model lists those methods index.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class SLGBattleAITroop : SLGBattleAI
{
    protected const string STATE_NAME_IDLE = "Idle";
    protected const string STATE_NAME_WALK = "Walk";
    protected const string STATE_NAME_CHARGE = "Walk";
    protected const string STATE_NAME_ATTACK = "Attack";
    protected const string STATE_NAME_DIE = "Die";
    protected const string STATE_NAME_WIN = "Win";

    protected const float MODEL_WIDTH = 2.0f;
    protected const float MODEL_DEPTH = 3.0f;

    protected float m_last_attack_time;

    protected SLGBattleGroup m_battle_group;
    protected SLGBattleGroup m_target;
    protected Transform m_general_trans;
    protected List<SLGBattleRegiment> m_enemy_regiment_list;

    protected float m_start_battle_time;
    protected float m_end_battle_time;

    protected Transform m_wall_trans;
    protected Vector3 m_retreat_pos;
    protected Vector3 m_wall_position;
    private Vector3 m_forward_vector;

    /// <summary>
    /// Time.frameCount at the last recompute in RefreshVariable; the cached forward vector and
    /// pioneer index are reused until more than five frames have passed.
    /// </summary>
    private int m_last_update_frame;
    /// <summary>
    /// Index of the alive model lying furthest toward the target, recomputed by RefreshVariable.
    /// </summary>
    private int m_pioneer_index;
    /// <summary>
    /// When true for a defender whose wall is still active, TakeDamage starts its clock but kills
    /// nobody.
    /// </summary>
    private bool m_lock_health;
    /// <summary>
    /// Static, so the once-per-second UI broadcast in UpdateRegiment is throttled across every
    /// troop instance, and a reset on any troop clears it for all.
    /// </summary>
    protected static float m_last_ui_update_time = 0;

    /// <summary>
    /// Set from outside; takes the attacker flag and returns the most deaths a single TakeDamage
    /// call may apply.
    /// </summary>
    public static System.Func<bool, float> MaxDieNumFunc;

    protected bool m_target_in_range;
    /// <summary>
    /// Time.time of the first TakeDamage call since reset; 0 marks that no damage has started yet.
    /// </summary>
    protected float m_die_start_time;
    /// <summary>
    /// Flight curve of each model that has died and has not yet been handed to the sink tween.
    /// </summary>
    private Dictionary<Transform, Curve> m_die_anim_dict;
    /// <summary>
    /// Models whose delayed sink coroutine is already running, so ModelDie, which runs every frame,
    /// starts only one per model.
    /// </summary>
    private HashSet<Transform> m_sink_queued_set = new HashSet<Transform>();
    /// <summary>
    /// Models ready to sink. The delayed callbacks and ForceEndDieRoutine add to it, and ModelDie
    /// drains it.
    /// </summary>
    protected List<Transform> m_sink_model_list;
    /// <summary>
    /// Per-model cheer destination for winners, filled in by ToEndBattleState.
    /// </summary>
    protected Vector3[] m_retreat_target_list;
    /// <summary>
    /// Per-model flag set when that model's random start delay in ToEndBattleState has elapsed;
    /// EndBattleState moves only flagged models.
    /// </summary>
    protected bool[] m_start_retreat_list;

    /// <summary>
    /// Far below the scene; shadows, effects and sunk bodies are moved here to hide them.
    /// </summary>
    readonly Vector3 DEAD_TROOP_POSITION = new Vector3(0, -1000, 0);

    protected float m_walk_speed = 1.0f;
    protected float m_retreat_speed = 10.0f;
    protected float m_charge_speed = 5.0f;
    protected float m_attack_interval = 1.0f;
    protected float m_attack_range = 1.0f;
    protected float m_capture_general_distance = 10.0f;

    public float WalkSpeed
    {
        get { return m_walk_speed; }
        set { m_walk_speed = value; }
    }

    public float RetreatSpeed
    {
        get { return m_retreat_speed; }
        set { m_retreat_speed = value; }
    }

    public float ChargeSpeed
    {
        get { return m_charge_speed; }
        set { m_charge_speed = value; }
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

    public float CaptureGeneralDistance
    {
        get { return m_capture_general_distance; }
        set { m_capture_general_distance = value; }
    }

    public SLGBattleGroup Group 
    {
        get { return m_battle_group; }
        // Records each model's starting position, rotation and Animator, marks every model alive,
        // and recreates the death-tracking collections. ResetToBeginning later restores models
        // from these snapshots and clears the collections, so it needs this setter to have run
        // first.
        set 
        {
            m_battle_group = value;
            m_battle_group.m_original_pos_list = new List<Vector3>();
            m_battle_group.m_original_rotation_list = new List<Quaternion>();
            m_battle_group.m_animator_list = new List<Animator>();
        	m_battle_group.m_trans_alive_list = new List<bool>();
            m_die_anim_dict = new Dictionary<Transform, Curve>();
            m_sink_model_list = new List<Transform>();

            for (int i = 0; i < m_battle_group.m_trans_list.Count; ++i)
            {
                m_battle_group.m_original_pos_list.Add(m_battle_group.m_trans_list[i].position);
                m_battle_group.m_original_rotation_list.Add(m_battle_group.m_trans_list[i].rotation);
                m_battle_group.m_animator_list.Add(m_battle_group.m_trans_list[i].GetComponent<Animator>());
                m_battle_group.m_trans_alive_list.Add(true);
            }
        }
    }

    public SLGBattleGroup Target
    {
        get { return m_target; }
        set { m_target = value; }
    }

    public Transform GeneralTrans
    {
        get { return m_general_trans; }
        set { m_general_trans = value; }
    }

    public List<SLGBattleRegiment> EnemyRegimentList
    {
        // Created on first read, so callers never receive null.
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

    public float StartBattleTime
    {
        get { return m_start_battle_time; }
        set { m_start_battle_time = value; }
    }

    public float EndBattleTime
    {
        get { return m_end_battle_time; }
        set { m_end_battle_time = value; }
    }

    public Transform WallTrans
    {
        get { return m_wall_trans; }
        set { m_wall_trans = value; }
    }

    public Vector3 RetreatPos
    {
        get { return m_retreat_pos; }
        set { m_retreat_pos = value; }
    }

    public Vector3 WallPosition
    {
        get { return m_wall_position; }
        set { m_wall_position = value; }
    }

    public int PioneerIndex
    {
        // Reading this may trigger RefreshVariable's recompute.
        get
        {
            RefreshVariable();
            return m_pioneer_index;
        }
    }

    public Vector3 ForwardVector
    {
        get
        {
            RefreshVariable();
            return m_forward_vector;
        }
    }

    public bool LockHealth
    {
        get
        {
            return this.m_lock_health;
        }
        set
        {
            this.m_lock_health = value;
        }
    }

    protected float MaxDieNumAtTime
    {
        get { return MaxDieNumFunc(m_is_attacker); }
    }

    public SLGBattleTroopDieAniamtion DieAniamtionConfig { get; internal set; }

    public float TroopCheerPosRealtiveRadiusMin { get; internal set; }

    public float TroopCheerPosRealtiveRadiusMax { get; internal set; }

    public Vector3 WallNotFallDefenderCheerCenterPos
    {
        get { return SLGBattleUtil.WallNotFallDefenderCheerCenterPos(); }
    }

    /// <summary>
    /// Recomputes only when more than five frames have passed since the last recompute. For
    /// example, at frame 10 with the last recompute at 4 it recomputes, and at frame 15 it does
    /// not. The forward vector is the normalized direction from the group center to the target
    /// center. The pioneer is the alive model nearest a point 100 units ahead of the center. If no
    /// model is alive, the index falls back to 0. Because m_last_update_frame starts at 0, reads in
    /// the first five frames return the field defaults.
    /// </summary>
    private void RefreshVariable ()
    {
        if (Time.frameCount - m_last_update_frame > 5)
        {
            m_last_update_frame = Time.frameCount;

            m_forward_vector = m_target.Center - m_battle_group.Center;
            m_forward_vector.Normalize();

            int index = 0;
            float shortest_distance = float.MaxValue;

            for ( int i = 0; i < m_battle_group.m_trans_list.Count; ++i ) 
            {
            	if (m_battle_group.m_trans_alive_list[i]) {
                    Vector3 troop_current_pos = m_battle_group.m_trans_list[i].position;
                    Vector3 farthest_pos = m_battle_group.Center + 100.0f * m_forward_vector;
                    float current_distance = SLGBattleUtil.SqrDistance (troop_current_pos, farthest_pos);

                    if (current_distance < shortest_distance) {
                        shortest_distance = current_distance;
                        index = i;
                    }
                }
            }
            m_pioneer_index = index;
        }
    }

    /// <summary>
    /// Restores counts, transforms and alive flags from the snapshots taken in the Group setter,
    /// and clears all death tracking, so the battle can replay.
    /// </summary>
    public override void ResetToBeginning ()
    {
        base.ResetToBeginning ();

        m_last_attack_time = 0.0f;
        m_start_battle_time = 0.0f;
        m_end_battle_time = 0.0f;

        m_target_in_range = false;

        m_die_start_time = 0.0f;
        m_die_anim_dict.Clear ();
        m_sink_model_list.Clear ();
        m_sink_queued_set.Clear ();
        m_last_ui_update_time = 0;
        
        m_battle_group.m_alive_model_num = m_battle_group.m_model_num;
        m_battle_group.m_current_num = m_battle_group.m_original_num;

        for ( int i = 0; i < m_battle_group.m_trans_list.Count; ++i ) 
        {
            m_battle_group.m_trans_alive_list[i] = true;
            m_battle_group.m_trans_list[i].position = m_battle_group.m_original_pos_list[i];
            m_battle_group.m_trans_list[i].rotation = m_battle_group.m_original_rotation_list[i];
        }

        m_battle_group.ResetUpdate ();
        // Refreshes the regiment totals so they reflect the restored counts.
        UpdateRegiment ();
    }

    protected override void StateRetreat ()
    {
        EndBattleState (SLGBattleSceneState.Retreat);
    }

    protected override void StateCaptureGeneral ()
    {
        EndBattleState (SLGBattleSceneState.CaptureGeneral);
    }

    protected override void StateOver ()
    {
        // Each frame, surviving winners hold the Win animation while surviving losers keep moving
        // forward at retreat speed; ModelDie keeps any dying models animating.
        for ( int i = 0; i < m_battle_group.m_trans_list.Count; ++i )
        {
        	if (!m_battle_group.m_trans_alive_list[i]) {
                continue;
            }
            if ( m_is_winner )
            {
                SLGBattleUtil.PlayAnimState ( m_battle_group.m_animator_list[i], STATE_NAME_WIN, false, 1f);
            }
            else
            {
                Transform trans = m_battle_group.m_trans_list[i];
                trans.position += trans.forward * m_retreat_speed * Time.deltaTime;
            }
        }

        ModelDie();
    }

    protected override void ToStateReady ()
    {
        for ( int i = 0; i < m_battle_group.m_trans_list.Count; ++i )
        {
            // Every model is set to Idle, alive or not.
            SLGBattleUtil.PlayAnimState ( m_battle_group.m_animator_list[i], STATE_NAME_IDLE, true, 1f);
        }

        m_state_can_finish = true;
    }

    protected override void ToStateBeforeWallFall ()
    {
        m_state_can_finish = true;
    }

    protected override void ToStateAfterWallFall ()
    {
        m_state_can_finish = false;
    }

    protected override void ToStateRetreat ()
    {
        ToEndBattleState (SLGBattleSceneState.Retreat);
    }

    protected override void ToStateCaptureGeneral ()
    {
        ToEndBattleState (SLGBattleSceneState.CaptureGeneral);
    }

    protected override void ToStateOver ()
    {
        m_state_can_finish = true;
    }

    public virtual void TakeDamage ()
    {
        // Starts the death clock on the first call. A locked defender returns after this point, so
        // the clock keeps its original start.
        if (m_die_start_time == 0.0f)
        {
            m_die_start_time = Time.time;
        }

        if (!m_is_attacker && m_wall_trans.gameObject.activeSelf && m_lock_health)
        {
            return;
        }

        // Deaths follow a linear schedule from the first hit, and the +1 counts the first call as
        // one second. Example: 100 men, die_speed 5, 3 s after the first hit gives die_num 20 and
        // a target of 80. If 90 remain, 10 are due; with a cap of 4 only 4 die, leaving 86.
        float die_num = m_battle_group.m_die_speed * (Time.time - m_die_start_time + 1);
        int current_num = Mathf.Max (0, Mathf.RoundToInt (m_battle_group.m_original_num - die_num));
        
        float to_die_num = m_battle_group.m_current_num - current_num;
        float max_die_num = MaxDieNumAtTime;
        int real_die_num = Mathf.RoundToInt(System.Math.Min(to_die_num, max_die_num));
        current_num = m_battle_group.m_current_num - real_die_num;

        UpdateGroup (current_num);
        UpdateRegiment ();
    }

    public virtual int TakeBigMoveDamage(float die_num)
    {
        // Amounts of 0.1 or less do nothing and return 0. This path skips the health lock and the
        // per-call cap.
        if (die_num > 0.1f)
        {
            // The remainder is floored and clamped at 0. Example: 50 remaining and die_num 7.6
            // gives floor(42.4) = 42, so 8 die and 8 is returned.
            int current_num = Mathf.Max(0, Mathf.FloorToInt(m_battle_group.m_current_num - die_num));
            int real_die_num = m_battle_group.m_current_num - current_num;

            UpdateGroup(current_num);
            UpdateRegiment();

            return real_die_num;
        }
        else
        {
            return 0;
        }

    }

    protected virtual void UpdateGroup (int current_num)
    {
        m_battle_group.m_current_num = current_num;

        // Number of models that should still stand for the new head count, rounded up by
        // CeilToInt; for example 40 men at 10 per model means 4 models.
        int alive_model_num = Mathf.CeilToInt(m_battle_group.m_current_num / m_battle_group.m_num_per_model);

        int index = 0;
        bool isPlayDeathSound = false;
        // Kills alive models in list order from index 0 until the alive-model count drops to the
        // target or the list ends. With 6 alive and a target of 4, the first two alive entries
        // die.
        for ( ; alive_model_num < m_battle_group.m_alive_model_num && index < m_battle_group.m_trans_list.Count; ++index )
        {
        	if (!m_battle_group.m_trans_alive_list[index]) {
                continue;
            }
            isPlayDeathSound = true;
            m_battle_group.m_trans_alive_list[index] = false;

            OnModelDie(index);

            SLGBattleUtil.PlayAnimState ( m_battle_group.m_animator_list[index], STATE_NAME_DIE, true, 1f);

            Transform model_trans = m_battle_group.m_trans_list[index];
            Transform shadow_trans = model_trans.Find(SLGBattleUtil.shadowName);
            if (shadow_trans != null)
            {
                shadow_trans.position = DEAD_TROOP_POSITION;
            }

            Vector3 from_pos = model_trans.position;
            // The body flies to a random point within FlyEndPosRelativeRadius of where it fell,
            // arcing through FlyMidPosY halfway.
            Vector3 to_pos = model_trans.position + SLGBattleUtil.GenerateRandomCircle(DieAniamtionConfig.FlyEndPosRelativeRadius);
            Vector3 mid_pos = new Vector3((from_pos.x + to_pos.x) * 0.5f, DieAniamtionConfig.FlyMidPosY, (from_pos.z + to_pos.z) * 0.5f);
            Curve curve = new Curve (from_pos, to_pos, mid_pos, DieAniamtionConfig.FlyDuration);
            // A model is marked dead above and skipped afterwards, so it is added only once per
            // reset. Dictionary.Add would throw on a repeated key.
            m_die_anim_dict.Add (model_trans, curve);
            m_battle_group.m_alive_model_num--;
        }
        // The death sound plays at most once per call, however many models died.
        if (isPlayDeathSound)
        {
            SoundManager.Play(SLGBattleMusic.TROOP_KILL, false, false, 0);
        }

    }

    protected virtual void UpdateRegiment ()
    {
        // Sums every group in this regiment, including groups driven by other troop instances, and
        // broadcasts a UI update at most once per second.
        SLGBattleRegiment regiment = m_battle_group.m_regiment;

        int current_num = 0;
        int alive_model_num = 0;
        for ( int i = 0; i < regiment.m_group_list.Count; ++i )
        {
            SLGBattleGroup group = regiment.m_group_list[i];
            current_num += group.m_current_num;
            alive_model_num += group.m_alive_model_num;
        }

        regiment.m_current_num = current_num;
        regiment.m_alive_model_num = alive_model_num;

        if ( Time.time > m_last_ui_update_time + 1 )
        {
            m_last_ui_update_time = Time.time;
            MsgManager.Broadcast ( MsgHelper.Action("SLGBattle", "action_ui_update"), new Hashtable()  );
        }
    }

    protected virtual void OnModelDie (int index)
    {
        // Hides the dead model's child effects by moving every direct child whose name starts with
        // "eff_slg", in any case, out of view.
        Transform model_trans = m_battle_group.m_trans_list[index];
        for ( int i = 0; i < model_trans.childCount; ++i ) 
        {
            Transform child_trans = model_trans.GetChild (i);
            if (child_trans.name.ToLower ().StartsWith ("eff_slg")) {
                child_trans.position = DEAD_TROOP_POSITION;
            }
        }
    }

    protected void ToEndBattleState (SLGBattleSceneState state)
    {
        // Sizes the per-model retreat arrays to the full model list so they can be indexed like
        // the group's other lists.
        m_state_can_finish = false;
        m_start_retreat_list = new bool[m_battle_group.m_trans_list.Count];
        m_retreat_target_list = new Vector3[m_battle_group.m_trans_list.Count];
        for ( int i = 0; i < m_start_retreat_list.Length; ++i )
        {
            m_start_retreat_list[i] = false;
        }

        // Stopping coroutines cancels pending sink delays, so ForceEndDieRoutine then hands every
        // still-flying body straight to the next ModelDie call to sink.
        StopAllCoroutines ();
        ForceEndDieRoutine ();

        // Runs after each model's random delay: the model switches to Walk and is flagged to move,
        // and a loser is turned 180 degrees from its starting rotation so it runs away.
        System.Action<Hashtable> routine_active = delegate (Hashtable param)
        {
            int index = (int)param["index"];

            SLGBattleUtil.PlayAnimState ( m_battle_group.m_animator_list[index], STATE_NAME_WALK, false, 1f );
            m_start_retreat_list[index] = true;

            if ( !m_is_winner )
            {
                Transform trans = m_battle_group.m_trans_list[index];
                trans.rotation = m_battle_group.m_original_rotation_list [index];
                trans.Rotate (0, 180, 0);
            }
        };

        for ( int i = 0; i < m_battle_group.m_trans_list.Count; ++i )
        {
        	if (!m_battle_group.m_trans_alive_list[i]) {
                continue;
            }

            SLGBattleUtil.PlayAnimState ( m_battle_group.m_animator_list[i], STATE_NAME_IDLE, true, 1f);

            Hashtable param = new Hashtable ();
            param.Add ("index", i);
            
            // The random 0.2 to 1.0 s delay staggers when each model starts moving.
            StartCoroutine (DelayTime ( Random.Range ( 0.2f, 1.0f ), routine_active, param) );

            // A winner heads to the wall cheer center while a defender's wall still stands.
            // Otherwise it goes to the retreat point in Retreat or to the general in
            // CaptureGeneral. Each destination gets a random ring offset.
            if ( m_is_winner )
            {
                Vector3 target_cheer_pos;
                if (state == SLGBattleSceneState.Retreat) {
                    // 在Retreat狀態下,防守方城牆還沒有被攻破時,歡呼的點位
                    if (!m_is_attacker && m_wall_trans.gameObject.activeSelf) {
                        target_cheer_pos = this.WallNotFallDefenderCheerCenterPos + this.GetCheerPosOffset();
                    } else {
                        target_cheer_pos = m_retreat_pos + this.GetCheerPosOffset();
                    }
                } else {
                    if (!m_is_attacker && m_wall_trans.gameObject.activeSelf) {
                        target_cheer_pos = this.WallNotFallDefenderCheerCenterPos + this.GetCheerPosOffset();
                    } else {
                        target_cheer_pos = m_general_trans.position + this.GetCheerPosOffset();
                    }
                }
                m_retreat_target_list [i] = target_cheer_pos;
            }
        }
    }

    /// <summary>
    /// Returns a random point from SLGBattleUtil.GenerateRandomCircle, using a radius picked
    /// between the min and max cheer radius, so winners spread out around their destination.
    /// </summary>
    protected Vector3 GetCheerPosOffset() {
        Vector3 target_cheer_offset = SLGBattleUtil.GenerateRandomCircle (Random.Range (this.TroopCheerPosRealtiveRadiusMin,
            this.TroopCheerPosRealtiveRadiusMax));
        return target_cheer_offset;
    }

    /// <summary>
    /// Runs each frame in the end states. Winners that have started walk toward their target at
    /// retreat speed until ArriveAt holds, then play Win and, when capturing, face the general.
    /// Losers that have started run at 1.5 times retreat speed and never hold the phase open. The
    /// phase can finish only when every alive winner has started and arrived.
    /// </summary>
    protected void EndBattleState (SLGBattleSceneState state)
    {
        bool isNotAllArrived = false; // 有沒有部隊沒有到達指定位置(撤退或者抓捕)

        for ( int i = 0; i < m_battle_group.m_trans_list.Count; ++i )
        {
        	if (!m_battle_group.m_trans_alive_list[i]) {
            	continue;
            }

            Transform trans = m_battle_group.m_trans_list[i];

            if ( m_is_winner )
            {
                if (m_start_retreat_list [i])
                {
                    if ( SLGBattleUtil.ArriveAt ( trans.position, m_retreat_target_list[i] ) )
                    {
                        SLGBattleUtil.PlayAnimState ( m_battle_group.m_animator_list[i], STATE_NAME_WIN, false, 1f);

                        if (state == SLGBattleSceneState.CaptureGeneral)
                        {
                            trans.LookAt (m_general_trans);
                        }
                    }
                    else
                    {
                        isNotAllArrived = true;
                        trans.LookAt (m_retreat_target_list[i]);
                        trans.position += trans.forward * m_retreat_speed * Time.deltaTime;
                    }
                }
                else
                {
                    isNotAllArrived = true;
                }
            }
            else
            {
                if ( m_start_retreat_list [i] )
                {
                    trans.position += trans.forward * m_retreat_speed * 1.5f * Time.deltaTime;
                }
            }
        }

        m_state_can_finish = !isNotAllArrived;

        ModelDie ();
    }

    protected void ModelDie ()
    {
        // Queues the body for sinking; it is picked up by the next ModelDie call.
        System.Action<Hashtable> routine_active = delegate (Hashtable param)
        {
            Transform trans = (Transform)(param["trans"]);
            m_sink_model_list.Add( trans );
        };

        var enmuerator = m_die_anim_dict.GetEnumerator ();
        while ( enmuerator.MoveNext () )
        {
            Transform key = enmuerator.Current.Key;
            Curve curve = enmuerator.Current.Value;

            // Each frame snaps every dying body to its curve. When it sits exactly on the curve's
            // end point, one sink delay of SinkDelayTime is scheduled, guarded by
            // m_sink_queued_set.
            key.position = curve.CurrentPos;
            if ( key.position == curve.m_to_pos && m_sink_queued_set.Add ( key ) )
            {
                Hashtable param = new Hashtable ();
                param.Add ("trans", key);
                StartCoroutine( DelayTime( DieAniamtionConfig.SinkDelayTime, routine_active, param ));
            }
        }

        // Removes each queued body from tracking and tweens it down to SinkEndPosY over
        // SinkDuration. When the tween completes, the body is parked at DEAD_TROOP_POSITION.
        for ( int i = (m_sink_model_list.Count - 1); i >= 0; --i )
        {
            Transform sinkTrans = m_sink_model_list[i];
            m_die_anim_dict.Remove ( sinkTrans );
            m_sink_queued_set.Remove ( sinkTrans );
            m_sink_model_list[i].DOMoveY (DieAniamtionConfig.SinkEndPosY, DieAniamtionConfig.SinkDuration).OnComplete (() =>
                {
                    sinkTrans.position = DEAD_TROOP_POSITION;
                });
        }
        m_sink_model_list.Clear ();
    }

    /// <summary>
    /// Moves every body still in flight into the sink list. Keys are collected first because
    /// removing from a Dictionary while enumerating it throws.
    /// </summary>
    protected void ForceEndDieRoutine ()
    {
        List<Transform> remove_list = new List<Transform> ();

        var enmuerator = m_die_anim_dict.GetEnumerator ();
        while (enmuerator.MoveNext())
        {
            Transform key = enmuerator.Current.Key;
            m_sink_model_list.Add ( key );
            remove_list.Add ( key );
        }

        for ( int i = 0; i < remove_list.Count; ++i )
        {
            m_die_anim_dict.Remove ( remove_list[i] );
        }
    }

    protected bool NeedToAttackWall()
    {
        // True only for attackers whose wall object is still active.
        return m_is_attacker && m_wall_trans.gameObject.activeSelf;
    }

    internal virtual void SetAtterInterval(float interval)
    {
        this.AttackInterval = interval;
    }
}
