/*
 * Drives one dragon NPC through a timed, randomly chosen behaviour state machine: idle, walk,
 * sleep, special (care) animation, click reaction and a multi-stage flight, plus edit placement
 * and march hiding. Update dispatches on m_state each frame, and each state handler uses its own
 * end-time field, where 0 means "not started", to fire an animator trigger once and later hand
 * over to GetNextState. Movement is done with DOTween tweens on the transform, and grid lookup,
 * path generation and animation names come from the parent NpcMgr and NpcConfiguration. External
 * callers (clicks, edit mode, grid refresh, march) must clear the running state's timers before
 * switching, which the Clear* methods do.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System;
using LYShare;

public class DragonNpcCtl : MonoBehaviour
{
	public int m_id = 0; //npc的id
	public int m_type_id = 0;
	public NpcMgr m_mgr;//Npc控制类
	public Animator m_animator;

	public Transform m_shadow_trans;
	public Transform m_sleep_anim_trans;
	public int m_scene_id { get; set; }
	public DragonNpcState m_state = DragonNpcState.Idle;
	public WalkState m_walk_state; //移动状态
	public PathBlockNode m_last_grid; //龙最后所站立的位子
	/// <summary>
	/// Set only while a walk step is in progress; killed by StopWalking before the next step or on
	/// leaving Walk.
	/// </summary>
	private Tweener m_moving_tweener;
	private Tweener m_rotation_tweener;
	/// <summary>
	/// Remaining grid nodes of the current walk route, consumed from the front by GetNextWalkPoint.
	/// </summary>
	private LinkedList<PathBlockNode> m_path = new LinkedList<PathBlockNode>(); //路径点
	private LinkedList<PathBlockNode> m_gzimo_path = new LinkedList<PathBlockNode>(); //调试用路径点
	public float m_walk_move_end_time;//移动结束时间

	public FlyState m_fly_state; //飞行状态
	public Vector3 m_fly_start_pos; //飞行初始位置
	public PathBlockNode m_fly_land_grid; //飞行着陆点
	public List<Vector3> m_fly_path = new List<Vector3>(); //飞行点
	public List<Vector3> m_fly_curve_path = new List<Vector3>(); //飞行曲线点
	private List<Vector3> m_fly_gzimo_path = new List<Vector3>(); //调试用飞行点
	/// <summary>
	/// Gate for Fly(): set false when a flight tween starts and back to true in OnFlyMoveComplete,
	/// so only one flight leg is queued at a time.
	/// </summary>
	public bool m_fly_can_move = true; //是否能飞行移动
	/// <summary>
	/// 1 = descend to a hover point above the landing grid, 2 = final drop onto the grid.
	/// </summary>
	public int m_fly_land_stage = 1; // 飞行降落阶段
	/// <summary>
	/// Index into DragonFlySpeedList for the current leg; reset to 0 whenever a new curve is
	/// generated.
	/// </summary>
	public int m_curve_point_index; //当前走在曲线的那个点上面
	private Tweener m_fly_tweener;

	public float m_click_anim_time_limit; //点击的动画播放时间长度限制
	public float m_special_anim_time_limit; //特殊动作的动画播放时间长度限制
	public float m_fly_up_anim_time_limit;

	public bool m_need_turn_slow; //是否需要转弯慢一下
	public float m_walk_end_time; //行走状态结束时间
	public float m_idle_end_time; //待机状态结束时间
	public float m_sleep_end_time; //睡眠状态未未状态结束时间
	public float m_click_end_time; //点击状态未未状态结束时间
	public float m_special_end_time; //特殊状态未未状态结束时间
	public int m_special_repeat_times; //特殊动作重复次数
	public int m_special_play_times; //特殊动作已经播放次数

	public float m_last_wave_time; //最后一次扇动翅膀的时间
	public string m_last_anim_name = string.Empty;
	public float m_last_land_time; //最后一次降落的时间
	private string Idle2FlyTrigger = "idle_fly";
	private string FlyLandingTrigger = "fly_landing";
	private string AnyState2IdleTrigger = "any_2_idle";
	private string AnyState2ClickTrigger = "any_2_click";
	private string AnyState2SpecialTrigger = "any_2_special";
	private string AnyState2WalkTrigger = "any_2_walk";
	private string AnyState2SleepTrigger = "any_2_sleep";
	private string AnyState2FlyTrigger = "any_2_fly";
	/// <summary>
	/// Cumulative (running-sum) probabilities in the order Walk, Idle, Special, Sleep, Fly, built
	/// by InitStateRate.
	/// </summary>
	public List<float> m_state_rate = new List<float>(); //每个状态的概率
	private Collider m_collider;
	private Vector3 m_last_position;
	private bool m_invisible;

	public void SetBasicInfo(int id, int type_id, int scene_id)
	{
		m_id = id;
		m_type_id = type_id;
		m_scene_id = scene_id;
	}

	/// <summary>
	/// Identity comes from the object name: Util.GetParamList must yield at least three integer
	/// fields (id, type id, scene id), otherwise int.Parse or the indexing throws. Requires the
	/// parent to carry an NpcMgr.
	/// </summary>
	void Awake()
	{
		m_collider = transform.GetComponent<Collider>();
		m_mgr = transform.parent.GetComponent<NpcMgr>();
		m_animator = transform.GetComponent<Animator>();
		m_shadow_trans = JALVERIO.FindTrans(transform, "Plane_shadow", true);
		m_sleep_anim_trans = JALVERIO.FindTrans(transform, "top_socket", true);
		// Must run after m_animator is assigned, since the clip lengths are read from it.
		GetAnimationLength();
		List<string> params_list = Util.GetParamList(transform.name);
		SetBasicInfo(int.Parse(params_list[0]), int.Parse(params_list[1]), int.Parse(params_list[2]));
		m_last_grid = m_mgr.FindAvailableGrid(m_scene_id);
		transform.position = m_last_grid.Pos;
		InitStateRate();
	}

	// Use this for initialization
	void Start()
	{
		// Login start rerolls Sleep, so the dragon never begins asleep.
		m_state = GetNextState(true);
		if (m_mgr.IsDragonLoginFly(m_id))
		{ // 直接飞走
			m_state = DragonNpcState.Fly;
			// A login flight starts above a grid of the castle scene at fly height, already in the
			// Flying stage, with a path built from that position.
			int scene_id = m_mgr.GetCastleSceneId();
			PathBlockNode grid = m_mgr.FindAvailableGrid(scene_id);
			transform.position = grid.Pos + new Vector3(0, NpcConfiguration.GetConfiguration().FlyHeight, 0);
			m_fly_state = FlyState.Flying;
			GenerateFlyPath(true);
		}
		if (m_mgr.IsDragonOnMarch(m_id))
		{ // 直接设置为出征状态
			SetMarching();
		}
	}

	// Update is called once per frame
	void Update()
	{
		// While marching the dragon is parked off-screen and its state machine is frozen.
		if (m_invisible)
		{
			return;
		}
		switch (m_state)
		{
			case DragonNpcState.Idle:
				Idle();
				break;

			case DragonNpcState.Walk:
				Walk();
				break;

			// Edit mode is driven externally by EditBegin/EditEnd, so nothing runs here; None also
			// falls through to default and waits for a caller to set a state.
			case DragonNpcState.Edit:
				break;

			case DragonNpcState.Fly:
				Fly();
				break;

			case DragonNpcState.Sleep:
				Sleep();
				break;

			case DragonNpcState.Special:
				Special();
				break;

			case DragonNpcState.Click:
				Click();
				break;
			default:
				break;
		}
		CheckShadow();
		CheckSleepAnim();
	}

	void CheckShadow()
	{
		if (m_state == DragonNpcState.Fly && m_shadow_trans != null && m_shadow_trans.gameObject.activeSelf)
		{
			m_shadow_trans.gameObject.SetActive(false);
		}
		else if (m_state != DragonNpcState.Fly && m_shadow_trans != null && m_shadow_trans.gameObject.activeSelf == false)
		{
			m_shadow_trans.gameObject.SetActive(true);
		}
	}

	void CheckSleepAnim()
	{
		if (m_state == DragonNpcState.Sleep && m_sleep_anim_trans != null && m_sleep_anim_trans.gameObject.activeSelf == false)
		{
			m_sleep_anim_trans.gameObject.SetActive(true);
			// The callback renames the loaded effect to "sleep_anim", so this lookup keeps the
			// effect from being loaded twice.
			if (JALVERIO.GetTrans(transform, "sleep_anim") == null)
			{
				LoadSleepAnim();
			}
		}
		else if (m_state != DragonNpcState.Sleep && m_sleep_anim_trans != null && m_sleep_anim_trans.gameObject.activeSelf)
		{
			m_sleep_anim_trans.gameObject.SetActive(false);
		}
	}

	void LoadSleepAnim()
	{
		ResMgr.LoadEffect("UI_Effect/Eff_UI_ZZZ", LoadSleepAnimCallBack, null, m_sleep_anim_trans.gameObject);
	}

	void LoadSleepAnimCallBack(object param, Transform trans)
	{
		trans.name = "sleep_anim";
		trans.localRotation = Quaternion.Euler(0, -90, 0);
	}

	void DelayTime(float time, System.Action callback)
	{
		StartCoroutine(DelayTimeCoroutine(time, callback));
	}

	/// <summary>
	/// Waits the given seconds of scaled time, then invokes the callback if one was supplied.
	/// </summary>
	IEnumerator DelayTimeCoroutine(float time, System.Action callback)
	{
		yield return new WaitForSeconds(time);
		if (callback != null)
		{
			callback();
		}
	}

	void Change2IdleAnimatorState()
	{
		// Re-fires the idle trigger every frame until the base layer is actually in the animation
		// the manager maps to the current state.
		if (m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_mgr.GetDragonNpcAnimateName(m_state)) == false)
		{
			m_animator.SetTrigger(AnyState2IdleTrigger);
		}
	}

	//照顾龙的时候
	void Special()
	{
		// A repeat count of 0 marks a fresh care session: draw how many rounds to play, counting
		// this one as round 1.
		if (m_special_repeat_times == 0)
		{
			m_special_repeat_times = NpcConfiguration.GetConfiguration().GetDragonSpecialRepeatTimes();
			m_special_play_times = 1;
		}
		if (m_special_end_time == 0)
		{
			// One round lasts the clip length plus 2.6 s, e.g. a 2 s clip gives 4.6 s per round.
			m_special_end_time = Time.time + m_special_anim_time_limit + 2.6f;
			m_animator.SetTrigger(AnyState2SpecialTrigger);
		}
		if (Time.time > m_special_end_time)
		{
			// Passing through None and zeroing the end time makes the next Special() frame start a
			// new round and re-fire the trigger.
			SetState(DragonNpcState.None);
			m_special_end_time = 0;
			if (m_special_play_times < m_special_repeat_times)
			{
				m_special_play_times++;
				SetState(DragonNpcState.Special);
			}
			else
			{
				m_special_repeat_times = 0;
				m_special_play_times = 0;
				SetState(GetNextState());
			}
		}
	}

	//被点击的动画
	void Click()
	{
		if (m_click_end_time == 0)
		{
			// Clearing a pending walk trigger keeps it from overriding the click animation; the
			// state lasts the clip length plus 0.3 s.
			m_click_end_time = Time.time + m_click_anim_time_limit + 0.3f;
			m_animator.ResetTrigger(AnyState2WalkTrigger);
			m_animator.SetTrigger(AnyState2ClickTrigger);
		}
		if (Time.time > m_click_end_time)
		{
			m_click_end_time = 0;
			// A click always ends in Walk, never in a random pick.
			SetState(DragonNpcState.Walk);
		}
	}

	//睡眠
	void Sleep()
	{
		if (m_sleep_end_time == 0)
		{
			m_sleep_end_time = Time.time + NpcConfiguration.GetConfiguration().GetDragonNpcSleepStateDuration();
			m_animator.SetTrigger(AnyState2SleepTrigger);
		}
		if (Time.time > m_sleep_end_time)
		{
			// None is set first so GetNextState does not see a stale state (from Click it would
			// always return Walk).
			SetState(DragonNpcState.None);
			m_sleep_end_time = 0;
			SetState(GetNextState());
		}
	}

	void Idle()
	{
		//防止动画状态切换出问题
		if (m_idle_end_time == 0)
		{
			m_idle_end_time = Time.time + NpcConfiguration.GetConfiguration().GetDragonNpcIdleStateDuration();
		}
		Change2IdleAnimatorState();

		if (Time.time > m_idle_end_time)
		{
			SetState(DragonNpcState.None);
			m_idle_end_time = 0;
			SetState(GetNextState());
		}
	}

	void Fly()
	{
		// Each branch starts exactly one tween whose OnComplete advances m_fly_state or the
		// landing stage and reopens the gate.
		if (m_fly_can_move)
		{
			StopFlying();
			if (m_fly_state == FlyState.Arising)
			{
				m_fly_can_move = false;
				Vector3 ground_pos = new Vector3(transform.position.x, 0, transform.position.z);
				// Take-off: face the arise offset point, then rise from the ground to offset plus
				// FlyHeight at DragonFlySpeed, delayed until the fly-up clip (plus 0.5 s) has
				// played.
				transform.DOLookAt(ground_pos + NpcConfiguration.GetConfiguration().DragonFlyAriseOffset, 0.8f);
				m_animator.SetTrigger(AnyState2FlyTrigger);
				m_fly_start_pos = ground_pos + NpcConfiguration.GetConfiguration().DragonFlyAriseOffset + new Vector3(0, NpcConfiguration.GetConfiguration().FlyHeight, 0);
				float time = Vector3.Distance(m_fly_start_pos, ground_pos) / NpcConfiguration.GetConfiguration().DragonFlySpeed;
				m_fly_tweener = transform.DOMove(m_fly_start_pos, time).SetEase(Ease.Linear).SetDelay(m_fly_up_anim_time_limit + 0.5f).OnComplete(OnFlyMoveComplete);
			}
			else if (m_fly_state == FlyState.Landing)
			{
				m_fly_can_move = false;
				if (m_fly_land_stage == 1)
				{
					// Landing stage 1 glides to DragonAriseLandHigh above the landing grid while
					// turning towards the grid at fly height.
					Vector3 pos = m_fly_land_grid.Pos + new Vector3(0, NpcConfiguration.GetConfiguration().DragonAriseLandHigh, 0);
					float time = Vector3.Distance(pos, transform.position) / NpcConfiguration.GetConfiguration().DragonFlySpeed;
					m_fly_tweener = transform.DOMove(pos, time).SetEase(Ease.Linear).OnComplete(OnFlyMoveComplete);
					transform.DOLookAt(m_fly_land_grid.Pos + new Vector3(0, NpcConfiguration.GetConfiguration().FlyHeight, 0), 0.8f);
				}
				else
				{
					Vector3 pos = m_fly_land_grid.Pos;
					float time = Vector3.Distance(pos, transform.position) / NpcConfiguration.GetConfiguration().DragonFlySpeed;
					m_fly_tweener = transform.DOMove(pos, time).SetEase(Ease.Linear).OnComplete(OnFlyMoveComplete);
					m_last_land_time = Time.time;
					m_last_anim_name = m_mgr.GetDragonNpcFlyAnimateName(m_fly_state);
					m_animator.SetTrigger(FlyLandingTrigger);
				}
			}
			else if (m_fly_state == FlyState.Flying)
			{
				if (m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_mgr.GetDragonNpcAnimateName(m_state)) == false)
				{
					m_animator.Play(m_mgr.GetDragonNpcAnimateName(m_state), -1, 0);
				}
				// FlyState.Flying stage新的一段

				m_fly_can_move = false;
				// Cleared before GetNextFlyDestination, which sets it again only when a new curve
				// segment starts; that first leg uses the slower turn speed and turn time.
				m_need_turn_slow = false;
				Vector3 dest = GetNextFlyDestination();
				float speed = NpcConfiguration.GetConfiguration().DragonFlySpeedList[m_curve_point_index];
				float lookat_time = 0.3f;
				if (m_need_turn_slow)
				{
					speed = NpcConfiguration.GetConfiguration().DragonTurnAroundFlySpeed;
					lookat_time = NpcConfiguration.GetConfiguration().DragonTurnAroundFlyTime;
				}
				Vector3 pos = dest + new Vector3(0, NpcConfiguration.GetConfiguration().FlyHeight, 0);
				// Leg duration is distance over speed, e.g. 12 units at speed 4 gives a 3 s linear
				// tween.
				float time = Vector3.Distance(pos, transform.position) / speed;
				m_fly_tweener = transform.DOMove(pos, time).SetEase(Ease.Linear).OnComplete(OnFlyMoveComplete);
				transform.DOLookAt(pos, lookat_time);
			}
		}
	}

	void StopFlying()
	{
		if (m_fly_tweener != null)
		{
			m_fly_tweener.Kill();
		}
	}

	Vector3 GetNextFlyDestination()
	{
		// Incremented before the possible reset, so the first point of a new curve uses speed
		// index 0 and later points 1, 2, ….
		m_curve_point_index++; //为了下一步取变化量
		if (m_fly_curve_path.Count <= 0)
		{
			GenerateFlyCurvePath();
			m_curve_point_index = 0; //因为会生成新的曲线路径，所以点表要重开
			m_need_turn_slow = true;
		}
		Vector3 dest = m_fly_curve_path[0];
		m_fly_curve_path.RemoveAt(0);
		return dest;
	}

	void GenerateFlyCurvePath()
	{
		if (m_fly_path.Count <= 0) // 生成飞行路径
		{
			GenerateFlyPath();
		}
		// Each curve consumes two points from m_fly_path and starts from the dragon's current
		// ground projection, so the path list must hold at least two entries here.
		Vector3 point2 = m_fly_path[0];
		m_fly_path.RemoveAt(0);
		Vector3 point3 = m_fly_path[0];
		m_fly_path.RemoveAt(0);
		m_fly_curve_path = m_mgr.GenerateCurve(new Vector3(transform.position.x, 0, transform.position.z), point2, point3);
		m_fly_gzimo_path.AddRange(m_fly_curve_path);
	}

	/// <summary>
	/// Only builds a path when none is pending. A login or march return starts from the current
	/// position with 0 as the count argument; a normal take-off starts from the last grid plus the
	/// arise offset. The landing grid is written back via ref.
	/// </summary>
	void GenerateFlyPath(bool is_login_fly = false)
	{
		if (m_fly_path.Count <= 0)
		{
			if (is_login_fly)
			{
				m_fly_path = m_mgr.GenerateFlyPath(m_scene_id, transform.position, 0, ref m_fly_land_grid);
			}
			else
			{
				m_fly_path = m_mgr.GenerateFlyPath(m_scene_id, m_last_grid.Pos + NpcConfiguration.GetConfiguration().DragonFlyAriseOffset, (NpcConfiguration.GetConfiguration().GetFlyTimes() * 2 - 1), ref m_fly_land_grid);
			}
		}
	}

	void OnFlyMoveComplete()
	{
		if (m_fly_state == FlyState.Arising)
		{
			m_fly_state = FlyState.Flying;
			m_fly_gzimo_path.Clear();
		}
		else if (m_fly_state == FlyState.Landing)
		{
			// Stage 1 finished: the next Fly() frame runs stage 2.
			if (m_fly_land_stage == 1)
			{
				m_fly_land_stage = 2;
			}
			else
			{
				m_fly_land_stage = 1;
				SetState(DragonNpcState.None);
				// Touchdown: the landing grid becomes the standing grid, and the fly stage returns
				// to Arising for the next flight.
				m_last_grid = m_fly_land_grid;
				m_fly_state = FlyState.Arising;
				SetState(GetNextState());
			}
			transform.localRotation = Quaternion.identity;
		}
		else if (m_fly_state == FlyState.Flying)
		{
			// Landing begins only once both the coarse path and the current curve are used up.
			if (m_fly_path.Count <= 0 && m_fly_curve_path.Count <= 0)
			{
				m_fly_state = FlyState.Landing;
			}
		}
		m_fly_can_move = true;
	}

	//在阁层自己走
	void Walk()
	{
		if (m_walk_end_time == 0)
		{
			m_walk_end_time = Time.time + NpcConfiguration.GetConfiguration().GetDragonNpcWalkStateDuration();
		}
		// When the walk duration expires, any tween in progress is killed mid-step and the
		// remaining route is dropped before the next state is chosen.
		if (Time.time > m_walk_end_time)
		{
			SetState(DragonNpcState.None);
			m_animator.ResetTrigger(AnyState2WalkTrigger);
			StopWalking();
			m_walk_end_time = 0;
			m_path.Clear();
			SetState(GetNextState());
			return;
		}
		CheckSelfCanWalk();
		// A new step starts only after the previous one's move end time has passed;
		// CheckSelfCanWalk turns that time check into the CanWalk flag.
		if (m_walk_state == WalkState.CanWalk)
		{
			MakeSelfWalking();
			StopWalking();
			m_animator.SetTrigger(AnyState2WalkTrigger);
			PathBlockNode grid = GetNextWalkPoint();
			Vector3 dest = grid.Pos;
			float time = Vector3.Distance(dest, transform.position) / NpcConfiguration.GetConfiguration().DragonWalkSpeed;
			m_rotation_tweener = transform.DOLookAt(dest, 0.2f);
			m_moving_tweener = transform.DOMove(dest, time).SetEase(Ease.Linear);
			// Marks when this step's tween should finish. m_last_grid is updated at the start of
			// the step, so it already points at the destination.
			m_walk_move_end_time = Time.time + time;
			m_last_grid = grid;
		}
	}

	void StopWalking()
	{
		if (m_moving_tweener != null)
		{
			m_moving_tweener.Kill();
		}
		if (m_rotation_tweener != null)
		{
			m_rotation_tweener.Kill();
		}
	}

	void CheckSelfCanWalk()
	{
		if (Time.time > m_walk_move_end_time)
		{
			MakeSelfCanWalk();
		}
	}

	void MakeSelfWalking()
	{
		m_walk_state = WalkState.Walking;
	}

	void MakeSelfCanWalk()
	{
		m_walk_state = WalkState.CanWalk;
	}

	PathBlockNode GetNextWalkPoint()
	{
		if (m_path == null || m_path.Count <= 0)
		{
			// An empty route makes the manager pick a new destination and route from the last
			// grid.
			Vector2 dest = m_mgr.FindNextWalkDestination(m_scene_id);
			m_path = m_mgr.GenerateWalkPath(m_scene_id, new Vector2(m_last_grid.x, m_last_grid.y), dest);
			if (m_path != null)
			{
				m_gzimo_path = new LinkedList<PathBlockNode>(m_path);
			}
		}
		if (m_path == null || m_path.Count <= 0)
		{
			m_path = new LinkedList<PathBlockNode>();
			// No route found: the dragon stays put for this step (distance 0, zero-length tween)
			// and retries on the next step.
			return m_last_grid;
		}
		PathBlockNode grid = m_path.First.Value;
		m_path.RemoveFirst();
		return grid;
	}

	public void ClickDragon()
	{
		// Clicks are ignored during flight and while a click reaction is already playing.
		if (m_state == DragonNpcState.Fly || m_state == DragonNpcState.Click)
		{
			return;
		}
		transform.localRotation = Quaternion.Euler(0, 45, 0);
		ClearCurrentState();
		SetState(DragonNpcState.Click);
		SoundManager.Play(NpcConfiguration.GetConfiguration().DragonClickSoundName);
	}

	public void PlaceDragon(int grid_id)
	{
		EditBegin();
		// grid_id packs 1-based coordinates as x*100+y, e.g. 1205 gives x = 11, y = 4 after the
		// -1.
		EditEnd(true, m_scene_id, grid_id / 100 - 1, grid_id % 100 - 1);
		transform.localRotation = Quaternion.Euler(0, 45, 0);
		SetState(DragonNpcState.Click);
		SoundManager.Play(NpcConfiguration.GetConfiguration().DragonClickSoundName);
	}

	public void EditBegin()
	{
		EnterEditMode();
		m_animator.ResetTrigger(AnyState2WalkTrigger);
		m_animator.SetTrigger(AnyState2IdleTrigger);
		Transform modelTransform = GetModelTransform();
		m_collider.enabled = false;
		if (modelTransform != null)
		{
			// Enlarged 2.5× while being dragged; EditEnd multiplies by 0.4, which restores the
			// original scale (2.5 × 0.4 = 1).
			SetTransformRelativeLocalScale(modelTransform, 2.5f);
			modelTransform.localPosition = modelTransform.localPosition;
		}
	}

	public void SetTransformRelativeLocalScale(Transform transform, float radio)
	{
		transform.localScale *= radio;
	}

	public void EditEnd(bool result, int scene_id, int x, int y)
	{
		// An invalid scene, missing grid or wall cell rejects the drop, and the dragon snaps back
		// to its previous m_last_grid.
		if (m_mgr.IsSceneValid(scene_id) == false)
		{
			result = false;
		}
		if (result)
		{
			PathBlockNode grid = m_mgr.GetSceneGrid(scene_id, x, y);
			if (grid == null || grid.IsWall)
			{
				result = false;
			}
			else
			{
				m_scene_id = scene_id;
				m_last_grid = grid;
			}
		}
		transform.position = m_last_grid.Pos;
		Transform modelTransform = GetModelTransform();
		if (modelTransform != null)
		{
			modelTransform.localPosition = modelTransform.localPosition;
			SetTransformRelativeLocalScale(modelTransform, 0.4f);
		}
		m_collider.enabled = true;
		SetState(GetNextState());
	}

	public void EnterEditMode()
	{
		// Unlike ClearCurrentState, this also tears down an in-progress flight, so edit mode can
		// interrupt Fly.
		switch (m_state)
		{
			case DragonNpcState.Walk:
				ClearWalkState();
				break;
			case DragonNpcState.Fly:
				ClearFlyState();
				break;
			case DragonNpcState.Sleep:
				ClearSleepState();
				break;
			case DragonNpcState.Idle:
				ClearIdleState();
				break;
			case DragonNpcState.Special:
				ClearSpecialState();
				break;
			case DragonNpcState.Click:
				ClearClickState();
				break;
			default:
				SetState(DragonNpcState.None);
				break;
		}
		SetState(DragonNpcState.Edit);
	}

	public void SetState(DragonNpcState state)
	{
		m_state = state;
	}

	public void OnGridDataUpdateBegin()//网格数据发生变化时通知Dragon
	{
		ClearCurrentState();
	}

	//切页面的时候会触发，因为原本的页面会重置
	public void OnGridDataUpdateComplete()
	{
		// Re-validates the standing grid first, so the later cases snap to a walkable cell.
		RelocateSelf();//检查Dragon原来所在的位置是否还是可行走路线
		switch (m_state)
		{
			case DragonNpcState.Fly:
				if (m_fly_land_grid != null)
				{
					PathBlockNode grid = m_mgr.GetSceneGrid(m_scene_id, m_fly_land_grid.x, m_fly_land_grid.y);
					// A landing target that became a wall is swapped for another free grid in the
					// same scene.
					if (grid.IsWall)
					{
						m_fly_land_grid = m_mgr.FindAvailableGrid(m_scene_id);
					}
				}
				break;
			// Walk is left alone; its next step routes from the already revalidated m_last_grid.
			case DragonNpcState.Walk:
				break;
			case DragonNpcState.Idle:
			case DragonNpcState.Sleep:
			case DragonNpcState.Special:
			case DragonNpcState.Click:
				if (m_last_grid != null)
				{
					transform.position = m_last_grid.Pos;
				}
				break;
			// Covers None and Edit: the dragon leaves either one and resumes with a random state.
			default:
				SetState(GetNextState());
				break;
		}
	}

	public void RelocateSelf()
	{
		if (m_last_grid != null)
		{
			PathBlockNode grid = m_mgr.GetSceneGrid(m_scene_id, m_last_grid.x, m_last_grid.y);
			if ((grid == null || grid.IsWall))
			{
				m_last_grid = m_mgr.FindAvailableGrid(m_scene_id);
			}
		}
	}

	/*********************************   出征  ****************************************/
	public void SetMarching()
	{
		SetNpcInvisible(true);
	}

	public void OnMarchingReturn()
	{
		SetNpcInvisible(false);
		bool can_fly = m_mgr.IsDragonCanFly(m_id);
		// A flight-capable dragon then overrides that state and flies in from the march return
		// point at fly height.
		if (can_fly)
		{
			m_state = DragonNpcState.Fly;
			transform.position = m_mgr.GetDragonMarchReturnPos();
			transform.position += new Vector3(0, NpcConfiguration.GetConfiguration().FlyHeight, 0);
			m_fly_state = FlyState.Flying;
			m_fly_path.Clear();
			GenerateFlyPath(true);
		}
	}

	public void SetNpcInvisible(bool enable)
	{
		m_invisible = enable;
		m_collider.enabled = !enable;
		if (enable)
		{
			m_animator.SetTrigger(AnyState2IdleTrigger);
			EnterEditMode();
			// Saves the model child's local position before every child is pushed 10000 units
			// away, and that saved position is restored on every child when the dragon reappears.
			Transform transform = GetModelTransform();
			m_last_position = transform.localPosition;
			SetLocalPosition(this.transform, new Vector3(10000f, 10000f, 10000f));
		}
		else
		{
			SetLocalPosition(this.transform, m_last_position);
			EnterEditMode();
			// On reappearing, the dragon is placed on any free grid of its scene and resumes with
			// a random state.
			m_last_grid = m_mgr.FindAvailableGrid(m_scene_id);
			transform.position = m_last_grid.Pos;
			SetState(DragonNpcState.None);
			SetState(GetNextState());
		}
	}

	public void SetLocalPosition(Transform targetTransform, Vector3 localPosition)
	{
		for (int i = 0; i < targetTransform.childCount; i++)
		{
			targetTransform.GetChild(i).localPosition = localPosition;
		}
	}

	void ClearCurrentState()
	{
		switch (m_state)
		{
			case DragonNpcState.Walk:
				ClearWalkState();
				break;
			case DragonNpcState.Fly:
				// Flight is not interrupted here; only EnterEditMode clears it.
				break;
			case DragonNpcState.Sleep:
				ClearSleepState();
				break;
			case DragonNpcState.Idle:
				ClearIdleState();
				break;
			case DragonNpcState.Special:
				ClearSpecialState();
				break;
			case DragonNpcState.Click:
				ClearClickState();
				break;
			default:
				SetState(DragonNpcState.None);
				break;
		}
	}

	public void ClearWalkState()
	{
		StopWalking();
		MakeSelfCanWalk();
		m_path.Clear();
		m_walk_end_time = 0;
		m_animator.ResetTrigger(AnyState2WalkTrigger);
	}

	Transform GetModelTransform()
	{
		return JALVERIO.GetTrans(transform, "Revise");
	}

	public void ClearFlyState()
	{
		StopFlying();
		m_fly_state = FlyState.Arising;
		m_fly_path.Clear();
		m_fly_curve_path.Clear();
		m_fly_gzimo_path.Clear();
		m_fly_can_move = true;
		m_fly_land_stage = 1;
	}

	public void ClearIdleState()
	{
		m_idle_end_time = 0;
	}

	public void ClearSleepState()
	{
		m_sleep_end_time = 0;
	}

	public void ClearSpecialState()
	{
		m_special_repeat_times = 0;
		m_special_play_times = 0;
		m_special_end_time = 0;
	}

	public void ClearClickState()
	{
		m_click_end_time = 0;
	}
	//上下飞是一个状态，不能我只设置了一边的状态，另一边的状态也会位return状态
	//采见type AnimationTransition
	public bool NeedSetTrigger(string name, string target_name)
	{
		// True when either the current or the target animation is the fly-up or fly-down clip.
		if (name.CompareTo(NpcConfiguration.GetConfiguration().DragonNpcFlyUpAnimName) == 0 ||
			name.CompareTo(NpcConfiguration.GetConfiguration().DragonNpcFlyDownAnimName) == 0 ||
			 target_name.CompareTo(NpcConfiguration.GetConfiguration().DragonNpcFlyUpAnimName) == 0 ||
			target_name.CompareTo(NpcConfiguration.GetConfiguration().DragonNpcFlyDownAnimName) == 0
			)
		{
			return true;
		}


		return false;
	}

	public void OnDrawGizmos()
	{
	}

	#region 状态概率
	private DragonNpcState GetNextState(bool is_login = false)
	{
		if (m_state == DragonNpcState.Click)
		{
			return DragonNpcState.Walk;
		}
		DragonNpcState state = DragonNpcState.None;
		while (true)
		{
			// Draws a number in [0, total), where total is the last cumulative rate. E.g. rates
			// 30,20,10,20,20 give cumulative 30,50,60,80,100, and a draw of 9055 gives 9055 % 100
			// = 55, i.e. Special.
			float num = 1f * UnityEngine.Random.Range(0, 10000) % (m_state_rate[m_state_rate.Count - 1]);
			state = GetStateFromRate(num);
			if (is_login && state == DragonNpcState.Sleep)
			{
				continue;
			}
			break;
		}
		return state;
	}

	void InitStateRate()
	{
		float last = 0f;
		List<float> state_rate_list = NpcConfiguration.GetConfiguration().DragonStateRate;
		for (int i = 0; i < state_rate_list.Count; i++)
		{
			last = (last + state_rate_list[i]);
			m_state_rate.Add(last);
		}
		//判断动物是否能飞
		if (m_mgr.IsDragonCanFly(m_id) == false)
		{
			// With five entries the fly slot collapses, the total becomes the Sleep bound (80 in
			// the example above), and a draw can no longer reach Fly.
			m_state_rate[4] = m_state_rate[3]; //猎人手的龙不能飞，但也让它拥有飞的空档概率
		}
	}

	DragonNpcState GetStateFromRate(float random_num)
	{
		DragonNpcState ret = DragonNpcState.Idle;
		if (random_num <= m_state_rate[0])
		{
			ret = DragonNpcState.Walk;
		}
		else if (random_num <= m_state_rate[1])
		{
			ret = DragonNpcState.Idle;
		}
		else if (random_num <= m_state_rate[2])
		{
			ret = DragonNpcState.Special;
		}
		else if (random_num <= m_state_rate[3])
		{
			ret = DragonNpcState.Sleep;
		}
		else if (random_num <= m_state_rate[4])
		{
			ret = DragonNpcState.Fly;
		}
		// A value above every bound defaults to Idle.
		return ret;
	}
	#endregion

	#region 动画长度
	void GetAnimationLength()
	{
		m_click_anim_time_limit = BattleSceneUtil.GetAnimationClipLength(m_animator, NpcConfiguration.GetConfiguration().DragonNpcClickShowAnimName, "Click_feedback");
		m_special_anim_time_limit = BattleSceneUtil.GetAnimationClipLength(m_animator, NpcConfiguration.GetConfiguration().DragonNpcSpecialAnimName, "Special");
		m_fly_up_anim_time_limit = BattleSceneUtil.GetAnimationClipLength(m_animator, NpcConfiguration.GetConfiguration().DragonNpcFlyUpAnimName, "Fly_up");
		// A length of 0 (clip not found) falls back to 2 s, so the state timers never become
		// zero-length.
		if (m_click_anim_time_limit == 0)
		{
			m_click_anim_time_limit = 2.0f;
		}
		if (m_special_anim_time_limit == 0)
		{
			m_special_anim_time_limit = 2f;
		}
		if (m_fly_up_anim_time_limit == 0)
		{
			m_fly_up_anim_time_limit = 2f;
		}
	}
	#endregion
}
