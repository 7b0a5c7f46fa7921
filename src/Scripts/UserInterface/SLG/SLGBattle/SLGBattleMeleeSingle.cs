/*
 * Controls one melee model inside a group run by SLGBattleAIMelee, which creates it, sets Trans
 * and Parent, and then drives it through State, ChangeTarget or End. Setting State runs the
 * matching entry method once, and Update runs the handler for the current state every frame unless
 * paused. Walking waits for a random start delay before m_move_started lets MoveForward advance
 * the model. Attacking picks one model of the target group, approaches a random point near it,
 * swings on an interval and damages the target group one second after each swing, provided the
 * target group is unchanged.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Debug = SimpleFramework.Debuger;

internal class SLGBattleMeleeSingle : MonoBehaviour
{
    private SLGBattleMeleeSingleState m_state;
    private bool m_pause = false;
    private float m_attack_interval;

    private Transform m_trans;
    private Animator m_animator;

    private SLGBattleAIMelee m_parent;
    private SLGBattleGroup m_self_group;

    private SLGBattleGroup m_target_group;
    /// <summary>
    /// -1 means no living target model has been chosen.
    /// </summary>
    private int m_target_index = -1;

    private Transform m_wall_trans;

    private float m_attack_range;
    private float m_walk_speed;
    /// <summary>
    /// Random approach offset; zero means none is picked yet. It is reset to zero once in range, so
    /// the next approach picks a new one.
    /// </summary>
    private Vector3 m_target_offset = Vector3.zero;

    protected const string STATE_NAME_IDLE = "Idle";
    protected const string STATE_NAME_WALK = "Walk";
    protected const string STATE_NAME_CHARGE = "Walk";
    protected const string STATE_NAME_ATTACK = "Attack";
    protected const string STATE_NAME_DIE = "Die";
    protected const string STATE_NAME_WIN = "Win";

    private float m_last_attack_time;
    /// <summary>
    /// Set only by the start-delay callbacks; MoveForward moves the model only while this is true.
    /// </summary>
    private bool m_move_started;

    public SLGBattleMeleeSingleState State
    {
        get { return m_state; }
        set
        {
            // The entry method runs only on a real change and before m_state is updated. An
            // unknown value runs the Idle entry but is still stored as given.
            if (m_state != value)
            {
                switch (value)
                {
                    case SLGBattleMeleeSingleState.Idle: ToStateIdle(); break;
                    case SLGBattleMeleeSingleState.Move: ToStateMove(); break;
                    case SLGBattleMeleeSingleState.Attack: ToStateAttack(); break;
                    case SLGBattleMeleeSingleState.AttackWall: ToStateAttackWall(); break;
                    case SLGBattleMeleeSingleState.Win: ToStateWin(); break;
                    default: ToStateIdle(); break;
                }
                m_state = value;
            }
        }
    }

    public bool Pause
    {
        get { return m_pause; }
        set { m_pause = value; }
    }

    public float AttackInterval
    {
        get { return m_attack_interval; }
        set { m_attack_interval = value; }
    }

    public Transform Trans
    {
        get { return m_trans; }
        set
        {
            // Sets m_state to Move directly without running ToStateMove. A later State = Move is
            // therefore ignored until the state changes.
            m_trans = value;
            m_animator = m_trans.GetComponent<Animator>();
            m_state = SLGBattleMeleeSingleState.Move;
        }
    }

    public SLGBattleAIMelee Parent
    {
        get { return m_parent; }
        set
        {
            // Copies the parent's values at this moment. Later changes on the parent reach this
            // single only for the target, which ChangeTarget and ToStateAttack read again.
            m_parent = value;
            m_self_group = m_parent.Group;
            m_target_group = m_parent.Target;
            m_wall_trans = m_parent.WallTrans;
            m_attack_range = m_parent.AttackRange;
            m_walk_speed = m_parent.WalkSpeed;
        }
    }

    private void Update()
    {
        // Pause skips only the per-frame handler; coroutines already started, such as delayed
        // damage, keep running.
        if (m_pause)
            return;

        switch (m_state)
        {
            case SLGBattleMeleeSingleState.Idle: StateIdle(); break;
            case SLGBattleMeleeSingleState.Move: StateMove(); break;
            case SLGBattleMeleeSingleState.Attack: StateAttack(); break;
            case SLGBattleMeleeSingleState.AttackWall: StateAttackWall(); break;
            case SLGBattleMeleeSingleState.Win: StateWin(); break;
            default: StateIdle(); break;
        }
    }

    /// <summary>
    /// Reads the parent's current target again and picks its nearest live model by full 3D
    /// distance; the result is -1 if none is alive.
    /// </summary>
    public void ChangeTarget()
    {
        m_target_group = m_parent.Target;
        m_target_index = FindNearestModel();
    }

    public void End()
    {
        // Stopping coroutines cancels pending start delays and delayed damage; the disabled
        // component no longer gets Update.
        this.StopAllCoroutines();
        this.enabled = false;
    }

    protected virtual void ToStateIdle()
    {
        m_move_started = false;
        SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_IDLE, true);
        this.StopAllCoroutines();
    }

    protected virtual void ToStateWin()
    {
        m_move_started = false;
        SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_WIN, true);
        this.StopAllCoroutines();
    }

    /// <summary>
    /// Picks the live model closest along the x axis only. Example: with this model at x = 0,
    /// targets at x = 3 and x = -1 give the one at -1. It neither stops coroutines nor resets
    /// m_move_started.
    /// </summary>
    protected virtual void ToStateAttack()
    {
        m_target_group = m_parent.Target;
        List<Transform> model_list = m_target_group.m_trans_list;
        int target_index = -1;
        float min = float.MaxValue;
        for (int i = 0; i < model_list.Count; i++)
        {
            if (m_target_group.m_trans_alive_list[i])
            {
                float sd = Mathf.Abs(model_list[i].position.x - m_trans.position.x);
                if (sd < min)
                {
                    target_index = i;
                    min = sd;
                }
            }
        }
        m_target_index = target_index;
    }

    protected virtual void ToStateMove()
    {
        // Cancels any earlier delay, then after 0.2–1.0 s plays the walk animation, faces the
        // parent's FaceVector and allows movement.
        this.StopAllCoroutines();
        this.StartCoroutine(DelayTime(UnityEngine.Random.Range(0.2f, 1.0f), delegate(Hashtable obj)
        {
            SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_WALK, true);
            m_trans.rotation = Quaternion.LookRotation(m_parent.FaceVector);
            m_move_started = true;
        }, null));
    }

    protected virtual void ToStateAttackWall()
    {
        this.StopAllCoroutines();
        // Clears the approach offset left over from any earlier attack.
        m_target_offset = Vector3.zero;
        this.StartCoroutine(DelayTime(UnityEngine.Random.Range(0.2f, 1.0f), delegate(Hashtable obj)
        {
            SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_WALK, true);
            m_trans.rotation = Quaternion.LookRotation(m_parent.FaceVector);
            m_move_started = true;
        }, null));
    }

    protected virtual void StateIdle()
    {

    }

    protected virtual void StateMove()
    {
        MoveForward();
    }

    protected virtual void StateAttack()
    {
        // The index must be valid and its model alive. In range, the model swings on its interval;
        // out of range, it walks toward a random point beside the target. A dead target model is
        // swapped for the nearest live one, and with no index the model idles.
        if (m_target_index >= 0 && m_target_group.m_trans_alive_list.Count > m_target_index)
        {
            if (m_target_group.m_trans_alive_list[m_target_index])
            {
                Transform target = m_target_group.m_trans_list[m_target_index];
                // Squared distance against squared range: a range of 3 means a swing happens
                // within 9 squared.
                if (SLGBattleUtil.SqrDistance(target.position, m_trans.position) < m_attack_range * m_attack_range)
                {
                    m_target_offset = Vector3.zero;
                    m_trans.LookAt(target);
                    if (Time.time > m_last_attack_time + m_attack_interval)
                    {
                        m_last_attack_time = Time.time;
                        switch (m_self_group.m_type)
                        {
    			            case TroopType.Calvary: SoundManager.Play(SLGBattleMusic.CAVALRY_ATTACK); break;
    			            case TroopType.Infantry: SoundManager.Play(SLGBattleMusic.INFANTRY_ATTACK); break;
                        }
                        SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_ATTACK, true);
                        // The group is captured so the damage one second later is skipped if
                        // ChangeTarget switched groups meanwhile. Damage goes to the group, not to
                        // the chosen model.
                        SLGBattleGroup old_group = m_target_group;
                        Hashtable param = new Hashtable();
                        param.Add("position", SLGBattleUtil.CenterOfTwoTransform(target, m_trans));

                        MsgManager.Broadcast(MsgHelper.Action("SLGBattle", "action_play_melee_effect"), param);
                        
                        StartCoroutine(DelayTime(1.0f, delegate(Hashtable obj)
                        {
                            if (m_target_group == old_group)
                            {
                                m_target_group.m_ai.TakeDamage();
                            }
                        }, null));
                    }
                }
                else
                {
                    if (m_target_offset == Vector3.zero)
                    {
                        // The offset is picked once and kept while approaching, so the heading
                        // stays steady from frame to frame.
                        m_target_offset = SLGBattleUtil.GenerateRandomCircle(m_attack_range);
                    }
                    SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_WALK, false);
                    m_trans.LookAt(target.position + m_target_offset);
                    m_trans.position += m_trans.forward * m_walk_speed * Time.deltaTime;
                }
            }
            else
            {
                m_target_index = FindNearestModel();
            }
        }
        else
        {
            SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_IDLE, false);
        }
    }

    protected virtual void StateAttackWall()
    {
        // Only the z gap to the wall counts; the model walks until it is within attack range along
        // z, then swings on its interval without dealing damage here.
        if (Mathf.Abs(m_trans.position.z - m_wall_trans.position.z) > m_attack_range)
        {
            MoveForward();
        }
        else
        {
            // Once at the wall, clearing the flag stops MoveForward until a new start delay sets
            // it again.
            m_move_started = false;
            if (Time.time > m_last_attack_time + m_attack_interval)
            {
                m_last_attack_time = Time.time;
                switch (m_self_group.m_type)
                {
    		        case TroopType.Calvary: SoundManager.Play(SLGBattleMusic.CAVALRY_ATTACK); break;
    		        case TroopType.Infantry: SoundManager.Play(SLGBattleMusic.INFANTRY_ATTACK); break;
                }
                
                SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_ATTACK, true);
            }
        }
    }

    protected virtual void StateWin()
    {

    }

    /// <summary>
    /// Runs the callback after the wait; a null callback just ends the coroutine.
    /// </summary>
    protected IEnumerator DelayTime(float time, Action<Hashtable> callback, Hashtable param)
    {
        yield return new WaitForSeconds(time);
        if (callback != null)
        {
            callback.Invoke(param);
        }
    }

    protected void MoveForward()
    {
        if (m_move_started)
        {
            m_trans.position += m_trans.forward * m_walk_speed * Time.deltaTime;
        }
    }

    /// <summary>
    /// Nearest live model of the target group by squared 3D distance; ties keep the first index,
    /// and -1 is returned when none is alive.
    /// </summary>
    protected int FindNearestModel()
    {
        float min = float.MaxValue;
        int target_index = -1;
        for (int i = 0; i < m_target_group.m_trans_list.Count; i++)
        {
            if (m_target_group.m_trans_alive_list[i])
            {
                Vector3 target_pos = m_target_group.m_trans_list[i].position;
                float sd = SLGBattleUtil.SqrDistance(m_trans.position, target_pos);
                if (sd < min)
                {
                    min = sd;
                    target_index = i;
                }
            }
        }
        return target_index;
    }
}
