/*
 * Drives one walker through a timed state machine of Idle, Walk, SignAction and ClickAction; each
 * state ends once Time.time passes its start time plus its limit. Walking tweens the model with
 * DOTween from nav point to nav point. At the end of a path, CheckNewPath asks the PathFinder for
 * the next one; once enough rounds are done it asks for one ending at a building, after which
 * Terminate parks the walker and reports to the callback. SetState keeps the Animator in step.
 * modelTrans, pathFinder and the end listener must be set before Relocate and Walk.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class MainCityPeopleCtl : MonoBehaviour
{
    private const string WALK_ANIM_NAME = "Walk";
    private const string IDLE_ANIM_NAME = "Idle";
    private const string SIGN_ANIM_NAME = "Show";
    private const string CLICK_ACTION_ANIM_NAME = "Feedback";

    // 导航点小于该改变才会切换导航点 目的是让路线流畅
    private const float CHANGE_NAV_POINT_THRESHOLD = 1f;

    private const string TRIGGER_IDLE_WALK = "Idle_Walk";
    private const string TRIGGER_IDLE_FEEDBACK = "Idle_Feedback";
    private const string TRIGGER_IDLE_SIGN = "Idle_Show";

    private const string TRIGGER_SIGN_IDLE = "Show_Idle";
    private const string TRIGGER_WALK_IDLE = "Walk_Idle";

    private const string TRIGGER_WALK_FEEDBACK = "Walk_Feedback";
    private const string TRIGGER_SIGN_FEEDBACK = "Show_Feedback";

    private const string TRIGGER_FEEDBACK_WALK = "Feedback_Walk";

    //LookAt方法要求该相机的forward的直线与XZ平面不能平行，否则运行时会报错无解。
    private static Vector3 lookVector = new Vector3(513.8551f, 400f, 379.9768f);

    private enum WalkState { Idle,Walk, SignAction, ClickAction}

    /// <summary>
    /// These hold the lengths of the Show and Feedback clips, read in the modelTrans setter; they
    /// stay 0 until then.
    /// </summary>
    private float m_sign_action_time_limit = 0;

    private float m_click_action_time_limit = 0;

    // 是否已经在真的walk状态了
    private bool m_has_in_real_walk = false;

    /// <summary>
    /// The tweens are kept so that StopTweener can kill them before a new move or a click.
    /// </summary>
    private Tweener m_moving_tweener;
    private Tweener m_rotation_tweener;
    private Transform m_model_trans;
    private Animator m_model_animator;
    /// <summary>
    /// Set by SetEndListener. Terminate calls it without a check, so it must be set before the
    /// walker can end.
    /// </summary>
    private Action<int, MainCityPeopleCtl> m_callback;

    // 所在场景id
    [NonSerialized]
    public int scene_id;
    // 终点点
    [NonSerialized]
    public int path_end_point_idx;
    // 出发点
    [NonSerialized]
    public int last_path_start_point_idx;
    // 寻路类
    [NonSerialized]
    public PathFinder pathFinder;
    public string sound_name; // 音效名

    public Transform modelTrans
    {
        get
        {
            return m_model_trans;
        }
        set
        {
            // The model must carry an Animator with a controller. The last clip whose name
            // contains "Show" or "Feedback" sets the matching duration, so a 1.5 s Show clip gives
            // 1.5; with no match, the duration falls back to 2 s.
            m_model_trans = value;
            m_model_animator = m_model_trans.GetComponent<Animator>();
            AnimationClip[] clips = m_model_animator.runtimeAnimatorController.animationClips;
            for (int i = 0; i < clips.Length; i++)
            {
                if (clips[i].name.Contains(SIGN_ANIM_NAME))
                {
                    m_sign_action_time_limit = clips[i].length;
                }
                else if (clips[i].name.Contains(CLICK_ACTION_ANIM_NAME))
                {
                    m_click_action_time_limit = clips[i].length;
                }
            }
            if(m_sign_action_time_limit == 0)
            {
                m_sign_action_time_limit = 2f;
            }
            if (m_click_action_time_limit == 0)
            {
                m_click_action_time_limit = 2f;
            }
        }
    }

    private Vector3[] m_nav_point_list;
    public Vector3[] navPointList
    {
        get
        {
            return m_nav_point_list;
        }
        set
        {
            // 数组最少两个点才行
            if (value == null || value.Length <= 1)
            {
                // Null or one-point arrays keep the current list and only reset the start index;
                // Update then terminates the walker if it still has no usable list.
                m_from_nav_point_index = 0;
                return;
            }
            if (m_nav_point_list != value)
            {
                m_nav_point_list = value;
            }
        }
    }

    private float m_speed = 1;   // 移动速度
    public float speed
    {
        get
        {
            return m_speed;
        }
        set
        {
            m_speed = value;
        }
    }

    private float m_walk_time_limit = 10f; // 每次行走可坚持时间
    public float walk_time_limit
    {
        get
        {
            return m_walk_time_limit;
        }
        set
        {
            m_walk_time_limit = value;
        }
    }

    private float m_stay_time = 4f; // 离开后停下来时间
    public float stay_time
    {
        get
        {
            return m_stay_time;
        }
        set
        {
            m_stay_time = value;
        }
    }

    private float m_stay_time_after_sign_action = 2f; // 标志性动作后停下来时间
    public float stay_time_after_sign_action
    {
        get
        {
            return m_stay_time_after_sign_action;
        }
        set
        {
            m_stay_time_after_sign_action = value;
        }
    }

    /// <summary>
    /// This is the short pause that leads into a sign action rather than a rest. Update tells the
    /// pauses apart by comparing the limit with stay_time and stay_time_after_sign_action.
    /// </summary>
    private float m_stay_time_before_sign_action = 0.1f;

    private int m_round = 4;  // 每踏上新的征途（远途）走的轮数
    public int round
    {
        get
        {
            return m_round;
        }
        set
        {
            m_round = value;
        }
    }

    private int m_sign_action_count = 1; // 标志性动作次数
    public int sign_action_count
    {
        get
        {
            return m_sign_action_count;
        }
        set
        {
            m_sign_action_count = value;
        }
    }

    private bool m_is_cycle = false;
    public bool isCycle
    {
        get
        {
            return m_is_cycle;
        }
        set
        {
            m_is_cycle = value;
        }
    }

    private string animator_trigger_name = TRIGGER_IDLE_WALK;

    private float current_state_start_time = 0;   // 当前状态开始时间
    private float current_state_limit_time = 0;      // 当前状态持续时间
    private int current_round_count = 0;   // 已经走过的轮数
    private int current_sign_action_count = 0;  // 已经做过的标志性动作个数

    /// <summary>
    /// Set when the current path was picked as a building path; reaching its end terminates the
    /// walker.
    /// </summary>
    private bool find_build_path = false;

    private Vector3 m_from_nav_point;    // 起始导航点
    private int m_from_nav_point_index;  // 起始导航点序号

    private Vector3 m_to_nav_point;      // 移动导航点
    private WalkState m_state;               // 当前状态

    private void Update()
    {
        // A walker with no model, or without a path of at least two points, is parked at once
        // through Terminate, which needs pathFinder and the callback.
        if (m_model_trans == null || m_nav_point_list == null || m_nav_point_list.Length <= 1)
        {
            Terminate();
            return;
        }

        // Evaluated once per frame against the limit of the state that is current at frame start.
        bool is_limit_time_reach = Time.time - current_state_start_time >= current_state_limit_time;

        switch (m_state)
        {
            case WalkState.Idle:
                // While layer 0 still shows the Walk state after Idle was entered, nothing else
                // happens this frame, so the idle logic waits for the animator to leave Walk.
                bool is_anim_end = m_model_animator.GetCurrentAnimatorStateInfo(0).IsName(WALK_ANIM_NAME);
                if (is_anim_end)
                {
                    return;
                }
                StopTweener();
                // 说明到时间了，切换状态
                if (is_limit_time_reach)
                {
                    // 如果是刚停下来一会儿，说明要walk了
                    if(current_state_limit_time == stay_time_after_sign_action || current_state_limit_time == stay_time)
                    {
                        // 如果已经走了足够的轮数，那么寻找回出生点路径
                        if (current_round_count >= round)
                        {

                            // A limit this large keeps the walk from timing out, so the walker
                            // keeps going until CheckNewPath picks a building path and Terminate
                            // ends the trip.
                            current_state_limit_time = 2147483647f;
                        }
                        else
                        {
                            current_state_limit_time = walk_time_limit;
                        }
                        StartWalk();
                    }
                    else
                    {
                        // Any other limit is the 0.1 s pre-sign pause, which leads into a sign
                        // action.
                        StartSignAction();
                    }
                }
                break;
            case WalkState.SignAction:
                // 说明到时间了，切换状态
                if (is_limit_time_reach)
                {
                    // Each finished Show play counts once. With sign_action_count 2, the clip
                    // replays from its start once; then the walker rests for
                    // stay_time_after_sign_action and the counter resets.
                    current_sign_action_count++;
                    // 走到目的地了，等待一会
                    if (current_sign_action_count >= sign_action_count)
                    {
                        current_state_limit_time = stay_time_after_sign_action;
                        StartIdle();
                        current_sign_action_count = 0;
                    }
                    else
                    {
                        m_model_animator.Play(SIGN_ANIM_NAME, -1, 0f);
                        current_state_limit_time = m_sign_action_time_limit;
                        current_state_start_time = Time.time;
                    }
                }
                break;
            case WalkState.ClickAction:
                // 说明到时间了，切换状态
                if (is_limit_time_reach)
                {
                    // After the feedback clip, walking resumes with a fresh walk_time_limit, and
                    // round counting is untouched.
                    current_state_limit_time = walk_time_limit;
                    StartWalk();
                }
                break;
            case WalkState.Walk:
                if (!m_has_in_real_walk)
                {
                    // When Walk is entered, movement waits until the animator reaches the Walk
                    // state; SetState clears m_has_in_real_walk so that this wait happens again on
                    // every entry.
                    bool is_walk_anim_end = m_model_animator.GetCurrentAnimatorStateInfo(0).IsName(WALK_ANIM_NAME);
                    if (!is_walk_anim_end)
                    {
                        return;
                    }
                }
                // 说明到时间了，切换状态
                if (is_limit_time_reach)
                {
                    // Random.Range(0, 10) gives 0 to 9, so 7 times in 10 the walker rests for
                    // stay_time; otherwise it pauses briefly before a sign action.
                    int random = UnityEngine.Random.Range(0, 10);
                    if(random <= 6)
                    {
                        current_state_limit_time = stay_time;
                    }
                    else
                    {
                        current_state_limit_time = m_stay_time_before_sign_action;
                    }
                    StartIdle();
                    return;
                }

                // The first moving frame restarts the tween toward the current target.
                if (!m_has_in_real_walk)
                {
                    Move();
                }
                m_has_in_real_walk = true;

                float dist = Vector3.Distance(m_model_trans.position, m_to_nav_point);
                // 如果距离结束点足够近，则开始朝下一个导航点出发
                if (dist < CHANGE_NAV_POINT_THRESHOLD)
                {
                    // MoveToNextPoint can end the trip through Terminate, which disables the
                    // component, so no new tween is started in that case.
                    MoveToNextPoint();
                    if (enabled)
                    {
                        Move();
                    }
                }
                break;
        }
    }

    private void Move()
    {
        // 停止tween动画
        StopTweener();

        // The walker faces the target at its own height, so it only turns about the vertical axis.
        Vector3 something = m_to_nav_point;
        something.y = m_model_trans.position.y;

        m_rotation_tweener = m_model_trans.DOLookAt(something, 0.2f);

        float distance = Vector3.Distance(something, m_model_trans.position);
        // The duration is horizontal distance divided by speed, which keeps the pace steady: 5
        // units at speed 2 take 2.5 s.
        float time = distance / m_speed;

        m_moving_tweener = m_model_trans.DOMove(m_to_nav_point, time);

        m_rotation_tweener.Play();
        m_moving_tweener.Play();
    }

    // 设置到达回调
    public void SetEndListener(Action<int, MainCityPeopleCtl> callback)
    {
        m_callback = callback;
    }

    // 开始行走
    public void Walk()
    {
        // The walk limit is set before StartWalk, and the tween starts at once. Update starts the
        // tween again once the animator is in Walk.
        current_state_limit_time = walk_time_limit;
        StartWalk();
        Move();
    }

    // 停止动作一段时间
    public void Stop(float time = 0)
    {
        // StopTimer is started by name so that the string form of StopCoroutine can cancel a
        // pending timer; after the delay it resumes walking.
        StartIdle();
        if (time > 0)
        {
            StopCoroutine("StopTimer");
            StartCoroutine("StopTimer", time);
        }
    }

    // 销毁函数
    public void Terminate()
    {
        // Resets the per-trip counters, frees the held path and moves the object to y -500 before
        // disabling it. The callback then lets the manager send the walker out again or return its
        // model.
        StopTweener();
        m_state = WalkState.Idle;
        current_state_start_time = 0;
        current_state_limit_time = 0;
        current_sign_action_count = 0;
        current_round_count = 0;
        find_build_path = false;
        pathFinder.RemoveObjOccupyPath(GetInstanceID());
        transform.position = new Vector3(0, -500, 0);
        enabled = false;
        m_callback(scene_id, this);
    }

    // navPointList指定的定位到指定索引的导航点，暴露给外部使用
    public void Relocate(int navPointIndex = 0)
    {
        // Indexes past the end are ignored. MoveToNextPoint(false) keeps the index, so Relocate(0)
        // makes point 0 the start and point 1 the target. Relocating to the last point makes
        // CheckNewPath load a new path first.
        if (m_model_trans != null && m_nav_point_list != null && m_nav_point_list.Length > navPointIndex)
        {
            Vector3 position = m_nav_point_list[navPointIndex];
            m_model_trans.position = position;
            m_from_nav_point_index = navPointIndex;
            MoveToNextPoint(false);       
        }
    }

    /// <summary>
    /// Only tweens that are still playing are killed.
    /// </summary>
    private void StopTweener()
    {   if(m_moving_tweener != null && m_moving_tweener.IsPlaying())
        {
            m_moving_tweener.Kill();
        }
        if (m_rotation_tweener != null && m_rotation_tweener.IsPlaying())
        {
            m_rotation_tweener.Kill();
        }
    }

    private void SetState(WalkState state)
    {
        // Cleared so that every new Walk state waits for the animator and restarts the tween.
        m_has_in_real_walk = false;
        string trigger_name = string.Empty;
        // Allowed moves: Idle to ClickAction, Walk or SignAction; Walk to ClickAction or Idle;
        // ClickAction to Walk; SignAction to Idle or ClickAction. Any other pair logs an error and
        // fires no trigger, but m_state still changes.
        if(m_state == WalkState.Idle)
        {
            if(state == WalkState.ClickAction)
            {
                trigger_name = TRIGGER_IDLE_FEEDBACK;
            }
            else if(state == WalkState.Walk)
            {
                trigger_name = TRIGGER_IDLE_WALK;
            }
            else if(state == WalkState.SignAction)
            {
                trigger_name = TRIGGER_IDLE_SIGN;
            }
            else
            {
                Debug.LogError("before action=" + m_state.ToString() + " error " + state.ToString());
            }
        }
        else if(m_state == WalkState.Walk)
        {
            if (state == WalkState.ClickAction)
            {
                // 取消掉tween动画，不然会转过头
                StopTweener();

                trigger_name = TRIGGER_WALK_FEEDBACK;
            }
            else if (state == WalkState.Idle)
            {
                trigger_name = TRIGGER_WALK_IDLE;
            }
            else
            {
                Debug.LogError("before action=" + m_state.ToString() + " error " + state.ToString());
            }
        }
        else if(m_state == WalkState.ClickAction)
        {
            if (state == WalkState.Walk)
            {
                trigger_name = TRIGGER_FEEDBACK_WALK;
            }
            else
            {
                Debug.LogError("before action=" + m_state.ToString() + " error " + state.ToString());
            }
        }
        else if (m_state == WalkState.SignAction)
        {
            if (state == WalkState.Idle)
            {
                trigger_name = TRIGGER_SIGN_IDLE;
            }
            else if(state == WalkState.ClickAction)
            {
                trigger_name = TRIGGER_SIGN_FEEDBACK;
            }
            else
            {
                Debug.LogError("before action=" + m_state.ToString() + " error " + state.ToString());
            }
        }
        else
        {
            Debug.LogError("before action=" + m_state.ToString() + " error " + state.ToString());
        }

        string before_state_name = GetStateAnimName(m_state);

        m_state = state;
    
        // If the animator is not showing the previous state's clip, the new clip is played from
        // its start directly; otherwise the named trigger drives the transition.
        if (!m_model_animator.GetCurrentAnimatorStateInfo(0).IsName(before_state_name))
        {
            string state_name = GetStateAnimName(m_state);
            m_model_animator.Play(state_name, -1, 0f);
        }
        else
        {
            if (!string.IsNullOrEmpty(trigger_name) && m_model_animator != null)
            {
                m_model_animator.SetTrigger(trigger_name);
            }
        }
    }

    /// <summary>
    /// Clip names double as Animator state names for both Play and IsName.
    /// </summary>
    private string GetStateAnimName(WalkState state)
    {
        string state_name = string.Empty;
        switch (state)
        {
            case WalkState.ClickAction:
                state_name = CLICK_ACTION_ANIM_NAME;
                break;
            case WalkState.Idle:
                state_name = IDLE_ANIM_NAME;
                break;
            case WalkState.SignAction:
                state_name = SIGN_ANIM_NAME;
                break;
            case WalkState.Walk:
                state_name = WALK_ANIM_NAME;
                break;
        }
        return state_name;
    }

    private void StartWalk()
    {
        SetState(WalkState.Walk);
        current_state_start_time = Time.time;
    }

    /// <summary>
    /// Callers set current_state_limit_time before calling this. A limit equal to stay_time or
    /// stay_time_after_sign_action marks a rest and adds a round, so each walk timeout adds one
    /// round, either directly or after its sign actions.
    /// </summary>
    private void StartIdle()
    {
        // 如果是从walk转为idle,则计数
        if (current_state_limit_time == stay_time_after_sign_action || current_state_limit_time == stay_time)
        {
            current_round_count++;
        }
        SetState(WalkState.Idle);
        current_state_start_time = Time.time;
    }

    public void ClickAction()
    {
        // Clicks during a running feedback are ignored, so the sound and the clip are not
        // restarted.
        if(m_state == WalkState.ClickAction)
        {
            return;
        }
        // 播放音效
        SoundManager.Play(sound_name, true, false, 0f);
        StartClickAction();
    }

    private void StartSignAction()
    {
        SetState(WalkState.SignAction);
        current_state_limit_time = m_sign_action_time_limit;
        current_state_start_time = Time.time;
    }

    private void StartClickAction()
    {

        // The turn toward lookVector is immediate rather than tweened, and it keeps the walker's
        // height.
        SetState(WalkState.ClickAction);
        Vector3 something = lookVector;
        something.y = m_model_trans.position.y;
        m_model_trans.LookAt(something);
  
        current_state_limit_time = m_click_action_time_limit;
        current_state_start_time = Time.time;
    }


    // 由当前正在进行的位置剩下的目标位置转移到下一目标位置
    private void MoveToNextPoint(bool update_from_index = true)
    {
        // 如果是在行走中，当前点就是结尾的点了，所以下个出发点应该是后一个点
        if (update_from_index)
        {
            m_from_nav_point_index++;
        }

        // The start point is read from the old list before CheckNewPath may swap it. With 4 points
        // and index 2, the index becomes 3, and since 3 + 1 ≥ 4 a new path is loaded with the
        // index reset to 0. The target then becomes point 1 of the new list.
        m_from_nav_point = m_nav_point_list[m_from_nav_point_index];
        // 计算是否接近路径尽头
        CheckNewPath();
        m_to_nav_point = m_nav_point_list[m_from_nav_point_index + 1];
    }

    private void CheckNewPath()
    {
        //如果已经到达路径尽头，则开始下一段路
        if (m_from_nav_point_index + 1 >= m_nav_point_list.Length)
        {
            // 重置导航索引
            m_from_nav_point_index = 0;

            // 找到建筑物了，寻路结束，消失
            if (find_build_path)
            {
                Terminate();
                return;
            }
            // 走的轮数够了，寻找建筑物
            if (current_round_count >= round)
            {
                int start_point_idx;
                bool success;
                // Passing last_path_start_point_idx avoids heading straight back to where the
                // finished path began. If no enabled building is reachable, success is false and a
                // normal path is used, so the search repeats at the next path end.
                m_nav_point_list = pathFinder.GetPathList(GetInstanceID(), path_end_point_idx, last_path_start_point_idx, true, out success, out start_point_idx).ToArray();
                find_build_path = success;
                // The vertex just reached becomes the start to avoid next time, and the new path's
                // last vertex becomes the next query point.
                last_path_start_point_idx = path_end_point_idx;
                path_end_point_idx = start_point_idx;
            }
            // 不够，随机寻找下一个点
            else
            {
                int start_point_idx;
                bool success;
                m_nav_point_list = pathFinder.GetPathList(GetInstanceID(), path_end_point_idx, last_path_start_point_idx, false, out success, out start_point_idx).ToArray();
                find_build_path = false;
                last_path_start_point_idx = path_end_point_idx;
                path_end_point_idx = start_point_idx;
            }
        }
    }

    /////////////////////////////
    //功能性函数
    private void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset; it restores the
        // state machine's defaults.
        StopTweener();
        navPointList = null;
        speed = 1;
        isCycle = false;
        m_state = WalkState.Idle;
        animator_trigger_name = TRIGGER_IDLE_WALK;
        current_state_start_time = 0;
        current_state_limit_time = 0;
        current_round_count = 0;
        current_sign_action_count = 0;
        find_build_path = false;
    }

    private IEnumerator StopTimer(float time)
    {
        yield return new WaitForSeconds(time);
        // Walking resumes with whatever limit is left in current_state_limit_time.
        StartWalk();
    }
}
