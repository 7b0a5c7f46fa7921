/*
 * Runs a ranged troop as one unit; archers shoot arrows and any other type throws stones. In
 * either wall phase it picks the nearest live enemy group each frame, walks its models forward
 * until they are within attack range, then fires volleys on an interval. A volley plays the attack
 * animation, waits a jittered shoot time, and sends one projectile per living model along a curve
 * to the target. After the flight time it deals damage if the target has not moved far. A winning
 * siege troop stops and idles on retreat or general capture instead of using the base behaviour.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SLGBattleAIRange : SLGBattleAITroop
{
    /// <summary>
    /// Per-model flags, index-aligned with m_trans_list. Each one turns true after that model's
    /// random start delay, and only flagged models move.
    /// </summary>
    protected List<bool> m_move_start_list;
    /// <summary>
    /// Base value only; ShootAnimTime adds random jitter each time it is read.
    /// </summary>
    private float m_shoot_anim_time;
    protected float m_arrow_spawn_height;
    /// <summary>
    /// Full-range values; AttackCoroutine scales flight time and arc height by how far the target
    /// is relative to the attack range.
    /// </summary>
    protected float m_arrow_fly_time = 3f;
    protected float m_arrow_max_height = 30f;

    public SLGBattleResourceType ArrowPrefabType
    {
        get
        {
            if (m_battle_group.m_type == TroopType.Archer)
            {
                return SLGBattleResourceType.Arrow;
            }
            else
            {
                return SLGBattleResourceType.Stone;
            }
        }
    }

    public float ShootAnimTime
    {
        // Each read returns a new value; a base of 0.5 gives something between 0.4 and 0.6.
        get { return m_shoot_anim_time + UnityEngine.Random.Range(-0.1f, 0.1f); }
        set { m_shoot_anim_time = value; }
    }

    public float ArrowFlyTime { get { return m_arrow_fly_time; } set { m_arrow_fly_time = value; } }
    public float ArrowMaxHeight { get { return m_arrow_max_height; } set { m_arrow_max_height = value; } }
    public float ArrowSpawnHeight { get { return m_arrow_spawn_height; } set { m_arrow_spawn_height = value; } }
    /// <summary>
    /// MoveToTarget compares this against a squared distance to the wall, so it works as a squared
    /// threshold.
    /// </summary>
    public float TroopDistanceOfWall { get; internal set; }

    protected override void ToStateReady()
    {
        base.ToStateReady();
        InitMoveList();
        // Clearing the target makes DetermineTarget pick a fresh one. Starting as in range makes
        // the first out-of-range frame count as a transition, which starts the walk.
        m_target = null;
        m_target_in_range = true;
    }

    protected override void ToStateRetreat()
    {
        // A winning siege troop stops pending volleys and walk delays, marks the state finishable
        // and idles its live models. StateRetreat skips the base update for the same case.
        if (m_is_winner && m_battle_group.m_type == TroopType.Siege)
        {
            StopAllCoroutines();
            m_state_can_finish = true;
            for (int i = 0; i < m_battle_group.m_trans_list.Count; i++)
            {
                if (m_battle_group.m_trans_alive_list[i])
                {
                    SLGBattleUtil.PlayAnimState(m_battle_group.m_animator_list[i], STATE_NAME_IDLE, false);
                }
            }
        }
        else
        {
            base.ToStateRetreat();
        }
    }

    protected override void ToStateCaptureGeneral()
    {
        if (m_is_winner && m_battle_group.m_type == TroopType.Siege)
        {
            StopAllCoroutines();
            m_state_can_finish = true;
            for (int i = 0; i < m_battle_group.m_trans_list.Count; i++)
            {
                if (m_battle_group.m_trans_alive_list[i])
                {
                    SLGBattleUtil.PlayAnimState(m_battle_group.m_animator_list[i], STATE_NAME_IDLE, false);
                }
            }
        }
        else
        {
            base.ToStateCaptureGeneral();
        }
    }

    protected override void StateBeforeWallFall()
    {
        // The order matters: DetermineTarget runs before MoveToTarget and Attack because both read
        // m_target. ModelDie runs even when no models are alive.
        if (m_battle_group.m_alive_model_num > 0)
        {
            DetermineTarget();
            MoveToTarget();
            Attack();
        }
        ModelDie();
    }

    protected override void StateAfterWallFall()
    {
        if (m_battle_group.m_alive_model_num > 0)
        {
            DetermineTarget();
            MoveToTarget();
            Attack();
        }
        ModelDie();
    }

    protected override void StateRetreat()
    {
        // Matches ToStateRetreat: the base per-frame retreat runs only when the troop is not a
        // winning siege troop.
        if (!m_is_winner || m_battle_group.m_type != TroopType.Siege)
        {
            base.StateRetreat();
        }
    }

    protected override void StateCaptureGeneral()
    {
        if (!m_is_winner || m_battle_group.m_type != TroopType.Siege)
        {
            base.StateCaptureGeneral();
        }
    }

    protected virtual void DetermineTarget()
    {
        // Retargets only when there is no target or its m_current_num has reached zero. Candidates
        // are filtered by m_alive_model_num, and the old target is kept when no live group is
        // found.
        if (m_target == null || m_target.m_current_num <= 0)
        {
            float min = float.MaxValue;
            for (int i = 0; i < m_enemy_regiment_list.Count; i++)
            {
                SLGBattleRegiment regiment = m_enemy_regiment_list[i];
                for (int j = 0; j < regiment.m_group_list.Count; j++)
                {
                    SLGBattleGroup group = regiment.m_group_list[j];
                    float sd = SLGBattleUtil.SqrDistance(m_battle_group.Center, group.Center);
                    if (group.m_alive_model_num > 0 && sd < min)
                    {
                        min = sd;
                        m_target = group;
                    }
                }
            }
        }
    }

    protected virtual void MoveToTarget()
    {
        // Squared distance is compared with squared range; a range of 10 means walking until the
        // centres are within 100 squared.
        if (m_target.m_alive_model_num > 0 && SLGBattleUtil.SqrDistance(m_battle_group.Center, m_target.Center) > m_attack_range * m_attack_range)
        {
            // state change
            if (m_target_in_range)
            {
                // On the switch to walking, all move flags are reset, then each live model starts
                // walking after its own 0.2–1.0 s delay. The index and animator are copied to
                // locals so each delegate captures its own model.
                m_target_in_range = false;

                InitMoveList();
                for (int i = 0; i < m_battle_group.m_trans_list.Count; i++)
                {
                    if (m_battle_group.m_trans_alive_list[i])
                    {
                        int index = i;
                        Animator animator = m_battle_group.m_animator_list[i];
                        this.StartCoroutine(DelayTime(UnityEngine.Random.Range(0.2f, 1.0f), delegate(Hashtable param)
                        {
                            SLGBattleUtil.PlayAnimState(animator, "Walk", true);
                            m_move_start_list[index] = true;
                        }, null));
                    }
                }
            }

            // move
            bool is_before_wallfall = (m_state == SLGBattleSceneState.BeforeWallFall);
            // Each frame, every model that is alive and past its start delay steps forward.
            for (int i = 0; i < m_battle_group.m_trans_list.Count; i++)
            {
                if (m_battle_group.m_trans_alive_list[i] && m_move_start_list[i])
                {
                    Transform unit = m_battle_group.m_trans_list[i];
                    bool can_melee = true;
                    // Before the wall falls, a model whose squared distance to the wall is under
                    // TroopDistanceOfWall stops in place.
                    if (is_before_wallfall)
                    {
                        float sd = SLGBattleUtil.SqrDistance(unit.position, m_wall_position);
                        if (sd < TroopDistanceOfWall)
                        {
                            can_melee = false;
                        }
                    }
                    if (can_melee)
                    {
                        // Models face the troop's FaceVector rather than the target and advance
                        // walk_speed × deltaTime per frame.
                        unit.rotation = Quaternion.LookRotation(FaceVector);
                        unit.position += unit.forward * m_walk_speed * Time.deltaTime;
                    }
                }
            }
        }
        else
        {
            // state change
            if (!m_target_in_range)
            {
                // On the switch back into range, live models return to the idle animation once.
                m_target_in_range = true;
                for (int i = 0; i < m_battle_group.m_trans_list.Count; i++)
                {
                    if (m_battle_group.m_trans_alive_list[i])
                    {
                        SLGBattleUtil.PlayAnimState(m_battle_group.m_animator_list[i], STATE_NAME_IDLE, true);
                    }
                }
            }
            // look at
            Vector3 target_offset = m_target.Center - m_battle_group.Center;
            // Every live model turns to the same direction, the offset between the two group
            // centres.
            for (int i = 0; i < m_battle_group.m_trans_list.Count; i++)
            {
                if (m_battle_group.m_trans_alive_list[i])
                {
                    Transform unit = m_battle_group.m_trans_list[i];
                    unit.rotation = Quaternion.LookRotation(target_offset);
                }
            }
        }
    }

    protected virtual void Attack()
    {
        // A volley fires only while in range with a live target, and only after m_attack_interval
        // has passed since the last one.
        if (m_target_in_range && m_target.m_alive_model_num > 0 &&
            Time.time > m_last_attack_time + m_attack_interval)
        {
            m_last_attack_time = Time.time;
            this.StopCoroutine(AttackCoroutine());
            this.StartCoroutine(AttackCoroutine());
        }
    }

    private IEnumerator AttackCoroutine()
    {
        for (int i = 0; i < m_battle_group.m_trans_list.Count; i++)
        {
            if (m_battle_group.m_trans_alive_list[i])
            {
                SLGBattleUtil.PlayAnimState(m_battle_group.m_animator_list[i], STATE_NAME_ATTACK, true);
            }
        }
        // The projectiles are released after the shoot animation time.
        yield return new WaitForSeconds(ShootAnimTime);

        // The target is checked again because it may have died during the wait.
        if (m_target.m_alive_model_num > 0)
        {
            if (m_battle_group.m_type == TroopType.Archer)
				SoundManager.Play(SLGBattleMusic.RANGE_ATTACK);
            else
                SoundManager.Play(SLGBattleMusic.SIEGE_ATTACK);
            // Example: distance 15 with range 30 gives ratio 0.5. Flight time is max(1, 3 × 0.5) =
            // 1.5 s. An archer's arc height is max(2, 30 × 0.5) = 15, while siege always uses the
            // full height.
            float ratio = Vector3.Distance(m_battle_group.Center, m_target.Center) / m_attack_range;
            float fly_time = Mathf.Max(1f, m_arrow_fly_time * ratio);
            float fly_height = m_battle_group.m_type == TroopType.Archer ? Mathf.Max(2f, m_arrow_max_height * ratio) : m_arrow_max_height;
            // Places the object from the resource manager at the spawn point and attaches a
            // projectile that follows a curve through mid_pos over fly_time. The explosion type is
            // chosen by troop type.
            Action<object, Transform> callback = delegate(object obj, Transform trans)
            {
                Hashtable param = (Hashtable)obj;
                Vector3 from_pos = (Vector3)param["from_pos"];
                Vector3 to_pos = (Vector3)param["to_pos"];
                Vector3 mid_pos = (Vector3)param["mid_pos"];
                trans.transform.position = from_pos;
                SLGBattleProjectile projectile = trans.gameObject.AddComponent<SLGBattleProjectile>();
                projectile.Curve = new Curve(from_pos, to_pos, mid_pos, fly_time);
                projectile.Type = ArrowPrefabType;
                projectile.NeedExplode = true;
                projectile.ExplodeType = m_battle_group.m_type == TroopType.Siege ? SLGBattleResourceType.ProjectileExplodeLand : SLGBattleResourceType.ProjectileExplodeInfantryArcher;
            };
            for (int i = 0; i < m_battle_group.m_trans_list.Count; i++)
            {
                if (m_battle_group.m_trans_alive_list[i])
                {
                    Vector3 from_pos = m_battle_group.m_trans_list[i].position;
                    from_pos.y += m_arrow_spawn_height;
                    // Landing points scatter within ±4 on x and ±2 on z around the target centre.
                    Vector3 to_pos = m_target.Center + new Vector3(UnityEngine.Random.Range(-4f, 4f), 0, UnityEngine.Random.Range(-2f, 2f));
                    // The curve's middle control point is the midpoint of start and end, raised by
                    // fly_height.
                    Vector3 mid_pos = new Vector3((from_pos.x + to_pos.x) / 2, (from_pos.y + to_pos.y) / 2 + fly_height, (from_pos.z + to_pos.z) / 2);
                    Hashtable param = new Hashtable();
                    param.Add("from_pos", from_pos);
                    param.Add("to_pos", to_pos);
                    param.Add("mid_pos", mid_pos);
                    GameObject trans = SLGBattleResourceManager.GetObject(ArrowPrefabType);
                    callback.Invoke(param, trans.transform);
                }
            }
            // Damage is applied once per volley, however many projectiles were fired, and only if
            // the target centre moved less than 5 units (25 squared) during the flight.
            var old_center = m_target.Center;
            yield return new WaitForSeconds(fly_time);
            if (SLGBattleUtil.SqrDistance(old_center, m_target.Center) < 25f)
                m_target.m_ai.TakeDamage();
            if (m_battle_group.m_type == TroopType.Siege)
            {
                SoundManager.Play(SLGBattleMusic.SIEGE_PROJECTILE_LAND, true);
            }
        }
    }

    /// <summary>
    /// Creates a new list with one false flag per model, so no model moves until its start delay
    /// runs.
    /// </summary>
    protected void InitMoveList()
    {
        m_move_start_list = new List<bool>(m_battle_group.m_trans_list.Count);
        for (int i = 0; i < m_battle_group.m_trans_list.Count; i++)
        {
            m_move_start_list.Add(false);
        }
    }
}
