/*
 * Drives one card's battle model as a per-frame state machine: assigning State runs a one-time
 * entry method, and Update then runs that state's per-frame method until something assigns a new
 * state. Moving, fighting troop groups, attacking a wall and the end-of-battle retreat, cheer or
 * capture all move the model transform directly. Skill timing comes from a per-skill last-release
 * table, and attacks finish through animation events that arrive via the message system and are
 * matched by animator hash. A big move runs ReleaseBigMove first, then ReleaseBigMoveSkillEffect
 * when the animation's Attack event arrives, or after a real-time timeout while paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


/// <summary>
/// Exposes the model transform, the enemy regiment list and the parent AI through settable
/// properties. CardAIInfo and ModelTrans must both be set before any state is entered, because the
/// entry methods and update methods read them without null checks.
/// </summary>
public class SLGBattleAICardSingle : MonoBehaviour
{
    private const string STATE_NAME_IDLE = "Idle";
    private const string STATE_NAME_WALK = "Walk";
    private const string STATE_NAME_WIN = "Win";
    private const string STATE_NAME_CAPTURE = "xuanyun_chenshui";

    /// <summary>
    /// Holds a randomized re-release delay for each skill past the first, indexed by skill
    /// position, so there is room for 100 skills.
    /// </summary>
    private float[] temp_interval = new float[100];
    /// <summary>
    /// True from the moment a skill starts until SetAttackFinished runs. While it is set,
    /// StateAttack does nothing and Attack will not start another skill.
    /// </summary>
    private bool m_is_attacking;
    private CardAIInfo m_cardAIInfo;
    private float m_attackRange;

    /// <summary>
    /// Set from Time.realtimeSinceStartup, so the paused big-move timeout in Update is not affected
    /// by Time.timeScale.
    /// </summary>
    private float timeSinceBigMoveStart;
    private const float BIG_MOVE_RELEASE_TIME_LIMIT = 5f;
    private bool isSendBigMoveReleased;
    /// <summary>
    /// Both flags come from the is_user_operation argument of ReleaseBigMove. Only a user-started
    /// big move broadcasts its release, deals damage and plays the cast sound.
    /// </summary>
    private bool isBigMoveHasDamage;

    public SLGBattleSkillConfig SkillConfig;
    /// <summary>
    /// Returned value is how many enemy deaths a big move may cause, which
    /// ReleaseBigMoveSkillEffect hands out across enemy groups. It has to be assigned before any
    /// damaging big move resolves.
    /// </summary>
    public static Func<float> BigMoveDieNumFunc;

    #region attr

    private int m_animator_hash;
    /// <summary>
    /// Index into the target group's model lists, or -1 when no living model was found.
    /// </summary>
    private int m_target_index = -1;
    /// <summary>
    /// Random approach offset around the target model; the zero vector means no offset has been
    /// chosen yet.
    /// </summary>
    private Vector3 m_target_offset = Vector3.zero;

    public CardAIInfo CardAIInfo
    {
        get
        {
            return m_cardAIInfo;
        }
        // Rebuilds the release-time table with 0 for every skill, so at startup each skill can
        // fire once Time.time reaches its interval. The table uses Dictionary.Add, so the same
        // skill object appearing twice throws. Attack range is taken from the first skill, so the
        // list must not be empty.
        set
        {
            m_SkillLastReleaseTimeDict.Clear();
            m_cardAIInfo = value;
            for (int index = 0; index < m_cardAIInfo.CardAISkills.Count; index++)
            {
                m_SkillLastReleaseTimeDict.Add(m_cardAIInfo.CardAISkills[index], 0f);
                temp_interval[index] = UnityEngine.Random.Range(0f, m_cardAIInfo.CardAISkills[index].Interval);
            }

            m_attackRange = m_cardAIInfo.CardAISkills[0].Range;
        }
    }
    private Transform m_trans;
    private Animator m_animator;
    private Quaternion m_original_rotation;
    private Vector3 m_original_scale;
    private Vector3 m_original_position;
    private SLGAnimationEvent m_anim_event;
    private CardAISkill CurrentSkill;
    public Transform ModelTrans
    {
        get
        {
            return m_trans;
        }
        // Captures rotation, position and scale at assignment time, and ToStateUnit later restores
        // exactly these values. The model needs an Animator, since its hash is read at once and
        // used to match incoming animation events to this card.
        set
        {
            m_trans = value;
            m_animator = m_trans.GetComponent<Animator>();
            m_animator_hash = m_animator.GetHashCode();
            m_original_rotation = m_trans.rotation;
            m_original_position = m_trans.position;
            m_original_scale = m_trans.localScale;
            m_anim_event = m_trans.GetComponent<SLGAnimationEvent>();
        }
    }

    private bool m_pause = false;
    /// <summary>
    /// While true, Update skips all state logic and only checks the big-move timeout.
    /// </summary>
    public bool Pause
    {
        get
        {
            return m_pause;
        }
        set
        {
            m_pause = value;
        }
    }
    protected SLGBattleGroup m_target;
    /// <summary>
    /// Lazily picks the nearest enemy group with living models, so reading Target can change
    /// m_target. It stays null when no such group exists.
    /// </summary>
    public SLGBattleGroup Target
    {
        get
        {
            if (m_target == null)
            {
                m_target = FindNearestGroup();
            }
            return m_target;
        }
        set
        {
            m_target = value;
        }
    }
    protected List<SLGBattleRegiment> m_enemy_regiment_list;
    public List<SLGBattleRegiment> EnemyRegimentList
    {
        get
        {
            if (m_enemy_regiment_list == null)
            {
                m_enemy_regiment_list = new List<SLGBattleRegiment>();
            }
            return m_enemy_regiment_list;
        }
        set
        {
            m_enemy_regiment_list = value;
        }
    }

    internal bool IsWin;
    internal bool IsAttacker;
    /// <summary>
    /// Destination that StateWin walks toward, chosen by ToStateWin.
    /// </summary>
    private Vector3 m_retreat_target;
    internal float RetreatSpeed;

    private Transform modelCenterTransform;
    private Action m_finish_state_action;
    internal int cardTypeId;
    private GameObject m_hint_effect_obj;

    #endregion


    #region ToState
    private Vector3 m_attackWallFaceVector = Vector3.one;
    /// <summary>
    /// Computed once, using Vector3.one as the "not yet computed" marker, and nothing here resets
    /// it. It points toward the wall when WallTrans exists; otherwise it uses the parent AI's
    /// facing.
    /// </summary>
    private Vector3 AttackWallFaceVector
    {
        get
        {
            if (m_attackWallFaceVector == Vector3.one)
            {
                if (WallTrans != null)
                {
                    m_attackWallFaceVector = WallTrans.position - ModelTrans.position;
                    m_attackWallFaceVector.Normalize();
                }
                else
                {
                    m_attackWallFaceVector = ParentAI.FaceVector;
                }
            }
            return m_attackWallFaceVector;
        }
    }


    private SLGBattleAICardSingleState m_state = SLGBattleAICardSingleState.UnInit;
    public SLGBattleAICardSingleState State
    {
        get
        {
            return m_state;
        }
        // Runs the entry method before m_state is assigned, so entry methods still see the
        // previous state, and assigning the current state again does nothing. ReleaseBigMove has
        // no case here, so it falls to the default and only plays Idle.
        set
        {
            if (m_state != value)
            {
                switch (value)
                {
                    case SLGBattleAICardSingleState.Idle:
                        ToStateIdle();
                        break;
                    case SLGBattleAICardSingleState.Move:
                        ToStateMove();
                        break;
                    case SLGBattleAICardSingleState.Attack:
                        ToStateAttack();
                        break;
                    case SLGBattleAICardSingleState.AttackWall:
                        ToStateAttackWall();
                        break;
                    case SLGBattleAICardSingleState.Win:
                        ToStateWin();
                        break;
                    case SLGBattleAICardSingleState.BeCaptured:
                        ToStateBeCaptured();
                        break;
                    case SLGBattleAICardSingleState.UnInit:
                        ToStateUnit();
                        break;
                    case SLGBattleAICardSingleState.Over:
                        ToStateOver();
                        break;
                    case SLGBattleAICardSingleState.Ready:
                        ToStateReady();
                        break;
                    case SLGBattleAICardSingleState.ReTreat:
                        ToStateReTreat();
                        break;
                    default:
                        ToStateIdle();
                        break;
                }
                m_state = value;
            }
        }
    }

    /// <summary>
    /// Turns the model to face the opposite way from its starting rotation, so StateReTreat's
    /// forward movement carries it away.
    /// </summary>
    private void ToStateReTreat()
    {
        ModelTrans.rotation = m_original_rotation;
        ModelTrans.Rotate(0, 180, 0);
        SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_WALK, false);
    }

    /// <summary>
    /// Forwards this model's animation events to the message system and listens for them. After two
    /// seconds the card goes Idle. A Move entry before then cancels that delay through
    /// StopAllCoroutines.
    /// </summary>
    private void ToStateReady()
    {
        m_anim_event.RegisterEvent("SLGAICard", "action_anim_event");
        MsgManager.AddListener(MsgHelper.Action("SLGAICard", "action_anim_event"), action_anim_event);
        StartCoroutine(DelayTime(2f, () =>
        {
            State = SLGBattleAICardSingleState.Idle;
        }));
    }

    /// <summary>
    /// Undoes the event registration and listener added by ToStateReady.
    /// </summary>
    private void ToStateOver()
    {
        m_anim_event.RegisterEvent(null, null);
        MsgManager.RemoveListener(MsgHelper.Action("SLGAICard", "action_anim_event"), action_anim_event);
    }

    /// <summary>
    /// Cancels pending delays such as an attack-finish wait, returns the transform to its captured
    /// originals and resets every skill's last release time to 0. The randomized intervals in
    /// temp_interval are kept.
    /// </summary>
    private void ToStateUnit()
    {
        StopAllCoroutines();
        m_is_attacking = false;
        m_trans.rotation = m_original_rotation;
        m_trans.position = m_original_position;
        m_trans.localScale = m_original_scale;
        CurrentSkill = null;
        Idle();
        m_SkillLastReleaseTimeDict.Clear();
        for (int index = 0; index < m_cardAIInfo.CardAISkills.Count; index++)
        {
            m_SkillLastReleaseTimeDict.Add(m_cardAIInfo.CardAISkills[index], 0f);
        }
    }

    /// <summary>
    /// Waits three seconds, then places the capture effect at the model and plays the capture sound
    /// and animation state.
    /// </summary>
    private void ToStateBeCaptured()
    {
        StartCoroutine(DelayTime(3f, () =>
        {
            GameObject capt = SLGBattleResourceManager.GetObject(SLGBattleResourceType.GeneralCapture);
            capt.transform.position = ModelTrans.position;
            SoundManager.Play(SLGBattleMusic.GENERAL_CAPTURE, true, false);
            SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_CAPTURE, false);
        }));
    }

    public bool beCaptured { get; internal set;}

    public Vector3 RetreatePos { get; internal set; }

    public SLGBattleAICard ParentAI { get; internal set; }

    public Transform WallTrans { get; internal set; }

    /// <summary>
    /// A wall counts as standing only while its GameObject is active.
    /// </summary>
    protected bool IsWallNotFall()
    {
        return WallTrans != null && WallTrans.gameObject.activeSelf;
    }

    /// <summary>
    /// Picks where to walk to cheer: the defender's spot on a standing wall, beside a captured
    /// enemy general, or beside the retreat position. It then faces that point so StateWin can move
    /// along forward.
    /// </summary>
    private void ToStateWin()
    {
        // stand on defender wall
        if (!IsAttacker && IsWallNotFall())
        {
            m_retreat_target = SLGBattleUtil.WallNotFallDefenderCheerCenterPos();
        }
        else if (EnemyCaptured)
        {
            m_retreat_target = EnemyGeneralTrans.position + SLGBattleUtil.GetDragonRelativeCheerPosOffset();
        }
        else
        {
            m_retreat_target = RetreatePos + SLGBattleUtil.GetDragonRelativeCheerPosOffset();
        }
        ModelTrans.LookAt(m_retreat_target);
    }

    /// <summary>
    /// Moves along the current facing at the card's move speed, scaled by frame time.
    /// </summary>
    protected void MoveForward()
    {
        m_trans.position += m_trans.forward * this.CardAIInfo.MoveSpeed * Time.deltaTime;
    }

    /// <summary>
    /// Clears the approach offset and any attack in progress, then runs the Move entry, which
    /// cancels coroutines, plays Walk and faces the parent AI's direction.
    /// </summary>
    private void ToStateAttackWall()
    {
        m_target_offset = new Vector3(0, 0, 0);
        m_is_attacking = false;
        ToStateMove();
    }

    /// <summary>
    /// Picks the nearest living model of the current Target, which may pick Target itself if none
    /// is set.
    /// </summary>
    private void ToStateAttack()
    {
        m_is_attacking = false;
        m_target_index = FindNearestModel();
    }

    private void ToStateMove()
    {
        StopAllCoroutines();
        SLGBattleUtil.PlayAnimState(this.m_animator, STATE_NAME_WALK, true);
        m_trans.rotation = Quaternion.LookRotation(ParentAI.FaceVector);
    }

    private void ToStateIdle()
    {
        Idle();
    }
    #endregion



    #region update

    /// <summary>
    /// Each frame dispatches to the current state's update method unless paused. While paused, a
    /// user big move whose animation event never arrived is resolved after
    /// BIG_MOVE_RELEASE_TIME_LIMIT real seconds.
    /// </summary>
    void Update()
    {
        if (!m_pause)
        {
            switch (m_state)
            {
                case SLGBattleAICardSingleState.Idle:
                    StateIdle();
                    break;
                case SLGBattleAICardSingleState.Move:
                    StateMove();
                    break;
                case SLGBattleAICardSingleState.Attack:
                    StateAttack();
                    break;
                case SLGBattleAICardSingleState.ReleaseBigMove:
                    StateReleaseBigMove();
                    break;
                case SLGBattleAICardSingleState.AttackWall:
                    StateAttackWall();
                    break;
                case SLGBattleAICardSingleState.Win:
                    StateWin();
                    break;
                case SLGBattleAICardSingleState.BeCaptured:
                    StateBeCaptured();
                    break;
                case SLGBattleAICardSingleState.ReTreat:
                    StateReTreat();
                    break;
                case SLGBattleAICardSingleState.UnInit:
                    StateUnit();
                    break;
                case SLGBattleAICardSingleState.Over:
                    StateOver();
                    break;
                case SLGBattleAICardSingleState.Ready:
                    StateReady();
                    break;
                default:
                    StateIdle();
                    break;
            }
        }
        else
        {
            if (isSendBigMoveReleased && Time.realtimeSinceStartup - timeSinceBigMoveStart > BIG_MOVE_RELEASE_TIME_LIMIT)
            {
                ReleaseBigMoveSkillEffect();
            }
        }
    }

    private void StateReleaseBigMove()
    {
        
    }

    /// <summary>
    /// Broadcasts the skill-released message at most once per big move, returns the animator to
    /// normal update mode and clears the flag so later calls do nothing.
    /// </summary>
    private void SendBigMoveReleased()
    {
        if (isSendBigMoveReleased)
        {
            m_animator.updateMode = AnimatorUpdateMode.Normal;
            MsgManager.Broadcast(MsgHelper.Action("SLGBattle", "action_card_skill_released"), new Hashtable());
        }
        isSendBigMoveReleased = false;
    }

    private void StateReTreat()
    {
        // Retreat moves at twice RetreatSpeed, while StateWin walks at single speed.
        ModelTrans.position += ModelTrans.forward * RetreatSpeed * 2 * Time.deltaTime;
    }

    private void StateReady()
    {
        
    }

    /// <summary>
    /// Winners keep playing the win animation. Losers that were not captured keep moving forward at
    /// retreat speed.
    /// </summary>
    private void StateOver()
    {
        if (IsWin)
        {
            SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_WIN, false);
        }
        else if (!beCaptured)
        {
            ModelTrans.position += ModelTrans.forward * RetreatSpeed * 2 * Time.deltaTime;
        }
    }

    /// <summary>
    /// Stores a callback that StateWin invokes once on arriving at its cheer point. Pending
    /// coroutines are stopped before the final state is chosen, in order: win, then captured, then
    /// retreat.
    /// </summary>
    public void End(Action finishStateAction)
    {
        m_finish_state_action = finishStateAction;
        StopAllCoroutines();
        if (IsWin)
        {
            State = SLGBattleAICardSingleState.Win;
        }
        else if (beCaptured)
        {
            State = SLGBattleAICardSingleState.BeCaptured;
        }
        else
        {
            State = SLGBattleAICardSingleState.ReTreat;
        }
    }

    private void StateUnit()
    {
    }

    private void StateBeCaptured()
    {
    }

    /// <summary>
    /// Keeps calling PlayAnimState for Win every frame after arrival. FinishAction fires the stored
    /// callback only the first time because it clears it.
    /// </summary>
    private void StateWin()
    {
        if (SLGBattleUtil.ArriveAt(ModelTrans.position, m_retreat_target))
        {
            FinishAction();
            SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_WIN, false);
        }
        else
        {
            ModelTrans.position += ModelTrans.forward * RetreatSpeed * Time.deltaTime;
        }
    }

    public Transform EnemyGeneralTrans {get; internal set;}
    public bool EnemyCaptured { get; internal set;}

    /// <summary>
    /// Only the z-axis gap to the wall is compared with AttackRange. Example: range 8, card at z 0
    /// and wall at z 12 gives a gap of 12, so the card keeps walking until the gap falls to 8.
    /// </summary>
    private void StateAttackWall()
    {
        if (Mathf.Abs(m_trans.position.z - WallTrans.position.z) > AttackRange)
        {
            m_trans.rotation = Quaternion.LookRotation(AttackWallFaceVector);
            MoveForward();
        }
        else
        {
            Attack();
        }
    }

    /// <summary>
    /// Starts the first skill that GetAvailableSkill allows, stamps its release time and marks the
    /// card as attacking. A trigger skill forces Idle first so the trigger starts from a known
    /// state. A skill with neither trigger nor state clears the attacking flag at once, but its
    /// timestamp stays, so it waits out its interval again.
    /// </summary>
    private void Attack()
    {
        CardAISkill availableSkill = GetAvailableSkill();
        if (availableSkill != null && !m_is_attacking)
        {
            CurrentSkill = availableSkill;
            m_SkillLastReleaseTimeDict[availableSkill] = Time.time;
            m_is_attacking = true;
            if (!string.IsNullOrEmpty(availableSkill.ActionTrigger))
            {
                Idle(true);
                if (CurrentSkill.ModelScaleWhenReleaseSkill)
                {
                    PlayModelScaleAnimation();
                }
                SLGBattleUtil.PlayAnimTrigger(m_animator, availableSkill.ActionTrigger, 1f);
            }
            else if (!string.IsNullOrEmpty(availableSkill.ActionAnimationState))
            {
                if (CurrentSkill.ModelScaleWhenReleaseSkill)
                {
                    PlayModelScaleAnimation();
                }
                SLGBattleUtil.PlayAnimState(m_animator, availableSkill.ActionAnimationState, true);
            }
            else
            {
                m_is_attacking = false;
            }
        }
    }

    /// <summary>
    /// Moves toward or hits the chosen model of Target. In-range tests compare squared distances.
    /// Example: AttackRange 5 means a squared distance under 25 counts as in range. Out of range,
    /// it walks toward the model plus a random offset picked once on a circle of AttackRange, and
    /// the offset is cleared when it reaches range.
    /// </summary>
    private void StateAttack()
    {
        if (m_is_attacking)
        {
            return;
        }
        bool should_return = CheckAttackOrMove();
        if (should_return)
        {
            return;
        }

        if (m_target_index >= 0 && Target != null && Target.m_trans_alive_list.Count > m_target_index)
        {
            if (Target.m_trans_alive_list[m_target_index])
            {
                Transform target_model_trans = Target.m_trans_list[m_target_index];
                if (SLGBattleUtil.SqrDistance(target_model_trans.position, m_trans.position) < AttackRange * AttackRange)
                {
                    m_target_offset = new Vector3(0, 0, 0);
                    m_trans.LookAt(target_model_trans);
                    CurrentSkill = null;
                    Attack();
                }
                else
                {
                    if (m_target_offset == new Vector3(0, 0, 0))
                    {
                        m_target_offset = SLGBattleUtil.GenerateRandomCircle(AttackRange);
                    }
                    SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_WALK, false);
                    m_trans.LookAt(target_model_trans.position + m_target_offset);
                    m_trans.position += ModelTrans.forward * WalkSpeed * Time.deltaTime;
                }
            }
            else
            {
                // The chosen model died, so pick the nearest living one again. The result may be
                // -1, which leads to the Idle branch on the next frame.
                m_target_index = FindNearestModel();
            }
        }
        else
        {
            SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_IDLE, false);
        }
    }

    /// <summary>
    /// Returns true when it changed State, so the caller stops this frame. In Attack, a wiped-out
    /// target is replaced only by a group with the same melee type; otherwise the card goes back to
    /// Move. In other states, a group within 20 units (squared distance under 400), or within 10 on
    /// the z axis, starts an attack.
    /// </summary>
    private bool CheckAttackOrMove()
    {
        // check target 
        if (State == SLGBattleAICardSingleState.Attack)
        {
            if (Target != null && Target.m_alive_model_num == 0)
            {
                SLGBattleGroup other_group = FindNearestGroup();
                if (other_group != null && SLGBattleUtil.IsMelee(m_target.m_type) == SLGBattleUtil.IsMelee(other_group.m_type))
                {
                    ChangeTarget(other_group);
                }
                else
                {
                    State = SLGBattleAICardSingleState.Move;
                    return true;
                }
            }
        }
        else
        {
            SLGBattleGroup other_group = FindNearestGroup();
            if (other_group != null)
            {
                if (SLGBattleUtil.SqrDistance(ModelTrans.position, other_group.Center) < 20 * 20 || Mathf.Abs(ModelTrans.position.z - other_group.Center.z) < 10)
                {
                    ChangeTarget(other_group);
                    State = SLGBattleAICardSingleState.Attack;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Resets the model index for the new group, so the old index is never used against different
    /// lists.
    /// </summary>
    private void ChangeTarget(SLGBattleGroup target)
    {
        this.Target = target;
        this.m_target_index = FindNearestModel();
    }

    /// <summary>
    /// Walks forward until CheckAttackOrMove finds a group close enough and switches to Attack.
    /// </summary>
    private void StateMove()
    {
        bool should_return = CheckAttackOrMove();
        if (should_return)
        {
            return;
        }

        MoveForward();
    }

    private void StateIdle()
    {
    }

    #endregion

    #region attack
    public float AttackRange { get { return m_attackRange; } }
    public float AttackInterval { get { return 5; } } // 5秒一次攻击
    public float WalkSpeed { get { return this.CardAIInfo.MoveSpeed; } }


    /// <summary>
    /// Ignores events from other animators by comparing hashes. PlayCastEffect shows the current
    /// skill's release effect. Attack finishes a normal skill by trajectory, impact effect or
    /// animation wait, or resolves the big move when no normal skill is current. CastMaximum plays
    /// the big-move sound only for a damaging big move.
    /// </summary>
    private void action_anim_event(Hashtable param)
    {
        int animator_id = (int)param["animator_id"];
        string event_name = (string)param["event_name"];
        if (animator_id == m_animator_hash)
        {
            if (event_name.Equals("PlayCastEffect", StringComparison.OrdinalIgnoreCase))
            {
                SLGBattleResourceConfig releaseEffect = null;
                if (CurrentSkill != null)
                {
                    if (CurrentSkill.ReleaseEffect != null)
                    {
                        releaseEffect = CurrentSkill.ReleaseEffect;
                    }
                }
                if (releaseEffect != null)
                {
                    ShowReleaseEffect(releaseEffect);
                }

            }
            else if (event_name.Equals("Attack", StringComparison.OrdinalIgnoreCase))
            {
                if (CurrentSkill != null)
                {
                    if (CurrentSkill.TrajectoryEffect != null)
                    {
                        PlayTrajectory();
                    }
                    else if (CurrentSkill.SkillEffect != null)
                    {
                        PlaySkillEfect();
                    }
                    else
                    {
                        WaitUtilAnimationEnd();
                    }
                }
                else if (State == SLGBattleAICardSingleState.ReleaseBigMove)
                {
                    ReleaseBigMoveSkillEffect();
                }
            }
            else if (event_name.Equals("CastMaximum", StringComparison.OrdinalIgnoreCase))
            {
                if (State == SLGBattleAICardSingleState.ReleaseBigMove && isBigMoveHasDamage)
                {
                    SoundManager.Play(this.CardAIInfo.BigMove.SoundName, true, false);
                }
            }
        }
    }

    /// <summary>
    /// After the hint animation's length, returns the hint object to the resource pool and forgets
    /// it so it is not returned twice.
    /// </summary>
    private IEnumerator SetEffectReused(float len)
    {
        yield return new WaitForSeconds(len);
        if (m_hint_effect_obj != null)
        {
            SLGBattleResourceManager.MarkCanReuse(CardAIInfo.BigMove.HintEffect.m_type, m_hint_effect_obj);
            m_hint_effect_obj = null;
        }
    }

    /// <summary>
    /// Resolves a big move. For a damaging one it broadcasts the release, then spends the death
    /// budget on in-range groups first and out-of-range groups next. It plays the hint object's
    /// closing trigger, using 3 seconds when the returned length is near zero, and asks the UI to
    /// refresh. Every big move then places its final effect and returns to AttackWall or Attack.
    /// </summary>
    private void ReleaseBigMoveSkillEffect()
    {
        Vector3 targetPosition;
        List<SLGBattleGroup> groupsOutofRange;
        List<SLGBattleGroup> groupsInRange;
        GetAttackTroopGroups(out targetPosition, out groupsOutofRange, out groupsInRange);
        float hintLen = -1f;

        if (isBigMoveHasDamage)
        {
            SendBigMoveReleased();

            float die_num = BigMoveDieNumFunc();
            // try to hurt enemies inside range
            die_num = TakeGroupListDamage(die_num, groupsInRange);
            // try to hurt enemies outside range
            die_num = TakeGroupListDamage(die_num, groupsOutofRange);
            if (m_hint_effect_obj != null)
            {
                Animator animator = m_hint_effect_obj.transform.GetComponentInChildren<Animator>();
                if (animator != null)
                {
                    float len = JALVERIO.SetAnimatorTrigger("eff_SLG_shifangquyu03", animator.transform, string.Empty);
                    if (Math.Abs(len) < 0.01f)
                    {
                        len = 3f;
                    }
                    hintLen = len;
                }
            }

            // update ui
            MsgManager.Broadcast(MsgHelper.Action("SLGBattle", "action_ui_update"), new Hashtable());
        }
        
        GameObject finalEffect = SLGBattleResourceManager.GetFinalEffect(this.CardAIInfo.BigMove.SkillEffect.m_type);
        if (finalEffect != null)
        {
            finalEffect.transform.position = targetPosition;
        }

        if (IsWallNotFall())
        {
            State = SLGBattleAICardSingleState.AttackWall;
        }
        else
        {
            State = SLGBattleAICardSingleState.Attack;
        }
        if (hintLen >= 0f)
        {
            StartCoroutine(SetEffectReused(hintLen));
        }
    }

    /// <summary>
    /// Places the effect on the first in-range group (the fewest current troops), then the nearest
    /// out-of-range group, then the wall, then the card itself when no living enemy group exists.
    /// </summary>
    private void GetAttackTroopGroups(out Vector3 targetPosition, out List<SLGBattleGroup> groupsOutofRange, out List<SLGBattleGroup> groupsInRange)
    {
        FindNearestGroups(this.CardAIInfo.BigMove.Range, out groupsOutofRange, out groupsInRange);

        // calculate final effect position
        if (groupsInRange.Count > 0)
        {
            targetPosition = groupsInRange[0].Center;
        }
        else if (groupsOutofRange.Count > 0)
        {
            targetPosition = groupsOutofRange[0].Center;
        }
        else if (WallTrans != null)
        {
            targetPosition = WallTrans.position;
        }
        else
        {
            targetPosition = ModelTrans.position;
        }
    }

    /// <summary>
    /// Hands the death budget to each group in order until less than one death remains, treating
    /// negative returns as zero. Example: budget 50 with groups taking 30 and then 25 leaves 20
    /// after the first group and about -5 after the second, so the next list gets nothing.
    /// </summary>
    private float TakeGroupListDamage(float die_num, List<SLGBattleGroup> groups)
    {
        float remainedDieNum = die_num;
        if (die_num >= 1 && groups.Count > 0)
        {
            for (int i = 0; i < groups.Count; i++)
            {
                SLGBattleGroup group = groups[i];
                if (remainedDieNum >= 1)
                {
                    int hurtedDieNum = group.m_ai.TakeBigMoveDamage(remainedDieNum);
                    hurtedDieNum = Math.Max(0, hurtedDieNum);
                    remainedDieNum -= hurtedDieNum;
                }
                else
                {
                    break;
                }
            }
        }
        return remainedDieNum;
    }

    /// <summary>
    /// Waits for the rest of the current animation on layer 0. Example: length 2 s at normalized
    /// time 0.25 gives 2 × 0.75 = 1.5 s before OnAttackFinished.
    /// </summary>
    private void WaitUtilAnimationEnd()
    {
        AnimatorStateInfo state_info = m_animator.GetCurrentAnimatorStateInfo(0);
        float delay = state_info.length * (1 - state_info.normalizedTime);
        StartCoroutine(DelayTime(delay, OnAttackFinished));
    }

    /// <summary>
    /// Kills earlier tweens on the model so scale animations never stack, scales up, and after the
    /// configured delay eases back to the captured original scale. With independent true, DOTween's
    /// SetUpdate lets the scale-up tween ignore Time.timeScale.
    /// </summary>
    private void PlayModelScaleAnimation(bool independent = false)
    {
        // kill old animation
        ModelTrans.DOKill();

        // add model scale animation
        ModelTrans.DOScale(CardAIInfo.ModelScaleAnimation.animation_scale, CardAIInfo.ModelScaleAnimation.animation_scale_time)
            .OnComplete(() =>
            {
                ModelTrans.DOScale(m_original_scale, CardAIInfo.ModelScaleAnimation.back_common_scale_time)
                    .SetDelay(CardAIInfo.ModelScaleAnimation.back_common_delayTime)
                    .SetEase(ScaleAnimationCurve);
            })
            .SetEase(ScaleAnimationCurve)
            .SetUpdate(independent);
    }

    public Ease ScaleAnimationCurve { get; internal set; }

    /// <summary>
    /// Optionally asks for a camera shake, places the impact effect at the attack target, and ends
    /// the attack when the current animation finishes.
    /// </summary>
    private void PlaySkillEfect()
    {
        if (CurrentSkill.IsCameraShake)
        {
            MsgManager.Broadcast(MsgHelper.Action("SLGBattle", "action_play_camera_shake"), new Hashtable());
        }
        GameObject obj = SLGBattleResourceManager.GetFinalEffect(CurrentSkill.SkillEffect.m_type);
        if (obj != null)
        {
            obj.transform.position = GetAttackerPosition();
        }
        WaitUtilAnimationEnd();
    }

    private void LogInfo(string info)
    {
    }
    /// <summary>
    /// 如果正在攻击，则从目标位置飞过来。否则从墙体上方飞过来砸
    /// </summary>
    /// <returns></returns>
    private Vector3 GetAttackerPosition()
    {
        // The target's centre is used in Attack, and in ReleaseBigMove when a target exists; every
        // other state uses the wall's position.
        if (m_state == SLGBattleAICardSingleState.Attack || ((m_state == SLGBattleAICardSingleState.ReleaseBigMove) && Target != null))
        {
            return Target.Center;
        }
        else
        {
            return WallTrans.position;
        }
    }
    /// <summary>
    /// Builds an arc from spawn height above the card to a random point near the target, within ±4
    /// on x and ±2 on z. Flight time and peak height scale with distance over AttackRange. Example:
    /// distance 15 with range 10 gives a rate of 1.5, so a configured 1 s flight becomes 1.5 s,
    /// with a 0.1 s minimum. The projectile ends the attack through OnAttackFinished.
    /// </summary>
    private void PlayTrajectory()
    {
        var target =Target;
        if(m_state == SLGBattleAICardSingleState.Attack && target == null){
            OnAttackFinished();
            return;
        }

        Vector3 targetPosition = GetAttackerPosition();
       
        float attack_range_rate = Vector3.Distance(ModelTrans.position,targetPosition) / AttackRange;
        float fly_time = Mathf.Max(0.1f,CurrentSkill.TrajectoryFlyTime * attack_range_rate);
        float mid_height = CurrentSkill.TrajectoryMaxHeight * attack_range_rate;
        Action<object, Transform> action = (object obj, Transform trans) =>
        {
            Hashtable param = (Hashtable)obj;
            Vector3 from_pos = (Vector3)param["from_pos"];
            Vector3 to_pos = (Vector3)param["to_pos"];
            Vector3 mid_pos = (Vector3)param["mid_pos"];
            trans.transform.position = from_pos;
            SLGBattleProjectile projectile = trans.gameObject.AddComponent<SLGBattleProjectile>();
            projectile.Curve = new Curve(from_pos, to_pos, mid_pos, fly_time);
            projectile.TypeInt = CurrentSkill.TrajectoryEffect.m_type;
            projectile.NeedExplode = false;
            if (CurrentSkill.SkillEffect != null)
            {
                projectile.NeedExplode = true;
                projectile.ExplodeTypeInt = CurrentSkill.SkillEffect.m_type;
                projectile.GetExlodeEffectAction = (int resourceType) =>
                {
                    return SLGBattleResourceManager.GetFinalEffect(resourceType);
                };
            }
            projectile.FinishAction = OnAttackFinished;
        };


        Vector3 from = ModelTrans.position;
        from.y += CurrentSkill.TrajectorSpawnHeight;
        Vector3 to = targetPosition + new Vector3(UnityEngine.Random.Range(-4f,4f),0,UnityEngine.Random.Range(-2f,2f));
        Vector3 mid = (from + to) * 0.5f;
        mid.y += mid_height;

        Hashtable param = new Hashtable();
        param.Add("from_pos", from);
        param.Add("to_pos", to);
        param.Add("mid_pos", mid);

        GameObject go = SLGBattleResourceManager.GetTrajectoryEffect(CurrentSkill.TrajectoryEffect.m_type);
        // With no trajectory object available, the attack falls back to an impact effect at the
        // target.
        if(go == null)
        {
            PlaySkillEfect();
        }
        else
        {
            action(param, go.transform);
        }
    }

    /// <summary>
    /// Adds the skill's configured wait, if any, before the card may attack again.
    /// </summary>
    private void OnAttackFinished()
    {
        // 处理技能释放完之后延时相关逻辑,例如荥阳城的角斗士技能。
        if (CurrentSkill != null && CurrentSkill.SkillFinishWaitTime > 0f)
        {
            StartCoroutine(DelayTime(CurrentSkill.SkillFinishWaitTime, SetAttackFinished));
        }
        else
        {
            SetAttackFinished();
        }
    }

    private void SetAttackFinished()
    {
        m_is_attacking = false;
    }

    private void CommandArmyAttack()
    {
        m_animator.SetTrigger("1");
    }

    /// <summary>
    /// Runs the action after a scaled-time delay. Any state entry that calls StopAllCoroutines, and
    /// End, cancel it first.
    /// </summary>
    private IEnumerator DelayTime(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        if (action != null)
        {
            action();
        }
    }

    private void Idle(bool force = false)
    {
        SLGBattleUtil.PlayAnimState(m_animator, STATE_NAME_IDLE, force);
    }

    protected IEnumerator DelayTime(float time, Action<Hashtable> callback, Hashtable param)
    {
        yield return new WaitForSeconds(time);
        if (callback != null)
        {
            callback(param);
        }
    }

    /// <summary>
    /// Splits living enemy groups by comparing their squared distance with range. In-range groups
    /// are sorted by current troop count, ascending. The others are sorted by squared distance,
    /// nearest first, using a lookup filled during the scan.
    /// </summary>
    protected void FindNearestGroups(float range, out List<SLGBattleGroup> groups, out List<SLGBattleGroup> groupsInRange)
    {
        groups = new List<SLGBattleGroup>();
        groupsInRange = new List<SLGBattleGroup>();
        Dictionary<SLGBattleGroup, float> dict = new Dictionary<SLGBattleGroup, float>();
        for (int regimentIndex = 0; regimentIndex < m_enemy_regiment_list.Count; regimentIndex++)
        {
            SLGBattleRegiment regiment = m_enemy_regiment_list[regimentIndex];
            for (int i = 0; i < regiment.m_group_list.Count; i++)
            {
                var group = regiment.m_group_list[i];
                float dist = SLGBattleUtil.SqrDistance(ModelTrans.position, group.Center);
                if (group.m_alive_model_num > 0)
                {
                    if (dist < range)
                    {
                        groupsInRange.Add(group);
                    }
                    else
                    {
                        groups.Add(group);
                    }
                    dict.Add(group, dist);
                }
            }
        }
        groupsInRange.Sort((x, y) => {
            int count_sub = x.m_current_num - y.m_current_num;
            if (count_sub == 0)
            {
                return 0;
            }
            return count_sub > 0 ? 1 : -1;
        });
        groups.Sort((x, y) =>
        {
            float sub = dict[x] - dict[y];
            if (sub == 0)
            {
                return 0;
            }
            return sub > 0 ? 1 : -1;
        });
    }

    /// <summary>
    /// Returns the living group with the smallest squared distance from the model, or null when
    /// every group is dead or the list is empty.
    /// </summary>
    protected SLGBattleGroup FindNearestGroup()
    {
        SLGBattleGroup nearest_group = null;
        float dist_sqr_min = float.MaxValue;
        for (int regimentIndex = 0; regimentIndex < m_enemy_regiment_list.Count; regimentIndex++)
        {
            SLGBattleRegiment regiment = m_enemy_regiment_list[regimentIndex];
            for (int i = 0; i < regiment.m_group_list.Count; i++)
            {
                var group = regiment.m_group_list[i];
                float dist_sqr = SLGBattleUtil.SqrDistance(ModelTrans.position, group.Center);
                if (group.m_alive_model_num > 0 && dist_sqr < dist_sqr_min)
                {
                    dist_sqr_min = dist_sqr;
                    nearest_group = group;
                }
            }
        }
        return nearest_group;
    }

    /// <summary>
    /// Scans the target's model lists in parallel and returns the index of the nearest model still
    /// marked alive. It returns -1 when there is no target or no living model.
    /// </summary>
    protected int FindNearestModel()
    {
        float dist_min = float.MaxValue;
        int nearest_index = -1;
        SLGBattleGroup target = Target;
        if (target != null)
        {
            for (int i = 0; i < Target.m_trans_list.Count; i++)
            {
                if (Target.m_trans_alive_list[i])
                {
                    Vector3 pos = Target.m_trans_list[i].position;
                    float dist = SLGBattleUtil.SqrDistance(m_trans.position, pos);
                    if (dist < dist_min)
                    {
                        dist_min = dist;
                        nearest_index = i;
                    }
                }
            }
        }
        return nearest_index;
    }


    private Dictionary<CardAISkill, float> m_SkillLastReleaseTimeDict = new Dictionary<CardAISkill, float>();
    /// <summary>
    /// Lower indices win when several skills are ready. Skill 0 uses its fixed interval. Each other
    /// skill uses a random wait between 0 and its interval that is rolled again when it fires.
    /// Example: skill 1 with interval 6 and a roll of 2.5 can fire 2.5 s after its last release.
    /// The method returns null when nothing is ready.
    /// </summary>
    private CardAISkill GetAvailableSkill()
    {
        CardAISkill canReleaseSkill = null;
        float nowtime = Time.time;
        for (int i = 0; i < m_cardAIInfo.CardAISkills.Count; i++)
        {
            CardAISkill cardAiSkill = m_cardAIInfo.CardAISkills[i];
            float lastReleaseTime = m_SkillLastReleaseTimeDict[cardAiSkill];
            if (i > 0)
            {
                if (nowtime - lastReleaseTime >= temp_interval[i])
                {
                    temp_interval[i] = UnityEngine.Random.Range(0f, cardAiSkill.Interval);
                    return cardAiSkill;
                }
            }
            else if (nowtime - lastReleaseTime >= cardAiSkill.Interval)
            {
                return cardAiSkill;
            }
        }
        return canReleaseSkill;
    }
    
    #endregion

    #region common logic

    /// <summary>
    /// Clears the callback after calling it, so it runs at most once per End.
    /// </summary>
    private void FinishAction()
    {
        if (m_finish_state_action != null)
        {
            m_finish_state_action();
            m_finish_state_action = null;
        }
    }

    /// <summary>
    /// Cached after the first lookup. It falls back to the model root when no "stomach_socket"
    /// child exists.
    /// </summary>
    public Transform ModelCenterTransform
    {
        get
        {
            if (modelCenterTransform == null)
            {
                modelCenterTransform = ModelTrans.FindTrans("stomach_socket", true);
                if (modelCenterTransform == null)
                {
                    modelCenterTransform = ModelTrans;
                }
            }
            return modelCenterTransform;
        }
    }
    /// <summary>
    /// Attaches the release effect to the model's centre at zero offset with a fixed world tilt,
    /// and passes the speed to an unscaled-time particle script when one is present.
    /// </summary>
    private void ShowReleaseEffect(SLGBattleResourceConfig releaseEffect, float speed = 1)
    {
        GameObject prefab = SLGBattleResourceManager.GetReleaseEffect(releaseEffect.m_type);
        if (prefab != null)
        {
            GameObject effect = prefab;
            effect.transform.parent = ModelCenterTransform;
            effect.transform.localPosition = new Vector3(0, 0, 0);
            effect.transform.eulerAngles = new Vector3(100, 0, 0);
            var particleScript = effect.GetComponent<ParticleSystemUnscaledTime>();
            if (particleScript != null)
            {
                particleScript.Speed = speed;
            }
        }
    }

    /// <summary>
    /// Keeps the hint object so ReleaseBigMoveSkillEffect can trigger its closing animation and
    /// SetEffectReused can pool it later. Its animator runs in unscaled time so it keeps playing
    /// while the game is slowed or paused.
    /// </summary>
    private void ShowHintEffect(SLGBattleResourceConfig hintEffect, Vector3 targetPosition)
    {
        GameObject prefab = SLGBattleResourceManager.GetObject(hintEffect.m_type);
        if (prefab != null)
        {
            m_hint_effect_obj = prefab;
            GameObject effect = prefab;
            Animator effect_animator = effect.transform.GetComponentInChildren<Animator>();
            effect.transform.position = targetPosition;
            if (effect_animator != null)
            {
                effect_animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                effect_animator.Play("eff_SLG_shifangquyu01");
            }
        }
    }
    #endregion

    /// <summary>
    /// Entering ReleaseBigMove through State only plays Idle, and the per-frame update for that
    /// state does nothing, so the move advances only through animation events or the paused
    /// timeout. A user operation enables the broadcast and the damage, and places the hint effect
    /// where ReleaseBigMoveSkillEffect will later place the final effect.
    /// </summary>
    internal void ReleaseBigMove(bool is_user_operation)
    {
        State = SLGBattleAICardSingleState.ReleaseBigMove;
		
		isSendBigMoveReleased = is_user_operation;
		isBigMoveHasDamage = is_user_operation;

        timeSinceBigMoveStart = Time.realtimeSinceStartup;
        Idle(true);
        CurrentSkill = null;
        CardAIBigMove bigMove = this.CardAIInfo.BigMove;
        if (!string.IsNullOrEmpty(bigMove.ActionTrigger))
        {
            Idle(true);
            ShowReleaseEffect(this.CardAIInfo.BigMove.ReleaseEffect, SkillConfig.release_skill_animation_rate);
            PlayModelScaleAnimation(true);
            SLGBattleUtil.PlayAnimTrigger(m_animator, bigMove.ActionTrigger, SkillConfig.release_skill_animation_rate, is_user_operation);
        }
        else if (!string.IsNullOrEmpty(bigMove.ActionAnimationState))
        {
            ShowReleaseEffect(this.CardAIInfo.BigMove.ReleaseEffect, SkillConfig.release_skill_animation_rate);
            PlayModelScaleAnimation(true);
            SLGBattleUtil.PlayAnimState(m_animator, bigMove.ActionAnimationState, true, SkillConfig.release_skill_animation_rate, is_user_operation);
        }

        // show hint effect
        if (is_user_operation)
        {
            Vector3 targetPosition;
            List<SLGBattleGroup> groupsOutofRange;
            List<SLGBattleGroup> groupsInRange;
            GetAttackTroopGroups(out targetPosition, out groupsOutofRange,out groupsInRange);
            if (bigMove.HintEffect != null)
            {
                ShowHintEffect(bigMove.HintEffect, targetPosition);
            }
        }
    }
}
