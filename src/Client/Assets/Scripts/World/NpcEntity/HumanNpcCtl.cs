/*
 * Runs one wandering human NPC on a scene grid as a timed state machine. Update dispatches on
 * m_state to Idle, Walk, Click, Special1 or Special2. Each of these treats a zero end time as "not
 * started", and once Time.time passes that end time it resets and moves to a next state, which is
 * usually drawn at random by weight. Walking moves grid to grid with DOTween tweens along paths
 * from NpcMgr, and m_last_grid holds the grid the NPC stands on or is heading to. ClickHuman,
 * EditBegin and SetNpcInvisible call ClearCurrentState before switching, so stale timers and
 * tweens do not carry over.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class HumanNpcCtl : MonoBehaviour {
	public int m_id;
	public int m_type_id;
	public int m_scene_id {get;set;}
	
	
	
	public NpcMgr m_mgr;
	public Animator m_animator;
	
	/// <summary>
	/// CanWalk lets Walk start the next grid step; Walking blocks that until m_walk_move_time has
	/// passed.
	/// </summary>
	public WalkState m_walk_state = WalkState.NoWalk;
	public string m_last_anim_name = string.Empty;
	public HumanNpcState m_state = HumanNpcState.Idle;
	public PathBlockNode m_last_grid;
	public Vector2 m_last_coord;
	private LinkedList<PathBlockNode> m_path = new LinkedList<PathBlockNode>();
	private LinkedList<PathBlockNode> m_gzimo_path = new LinkedList<PathBlockNode>();
	private Tweener m_moving_tweener;
	private Tweener m_rotation_tweener;
	
	
	/// <summary>
	/// Running totals of the state weights, built by InitStateRate; the last entry is the total
	/// used as the modulus in GetNextState.
	/// </summary>
	public List<float> m_state_rate = new List<float>();
	/// <summary>
	/// Special clip lengths in seconds from GetAnimationLength, or 2 s when a length reads as 0;
	/// each play waits this long plus 0.3 s.
	/// </summary>
	public float m_special1_anim_time_limit;
	public float m_special2_anim_time_limit;
	
	/// <summary>
	/// Time at which the current grid step's tween is due to finish; CheckSelfCanWalk compares
	/// Time.time against it.
	/// </summary>
	public float m_walk_move_time;
	/// <summary>
	/// End times of the timed states; 0 means the state has not started, so the next tick starts
	/// it.
	/// </summary>
	public float m_walk_end_time;
	public float m_idle_end_time;
	public float m_click_end_time;
	public float m_special1_end_time;
	public float m_special2_end_time;
	/// <summary>
	/// Target and completed play counts for the repeating special animations; a target of 0 means a
	/// new run must first draw its count.
	/// </summary>
	public int m_special1_repeat_times;
	public int m_special1_play_times;
	public int m_special2_repeat_times;
	public int m_special2_play_times;
	
	private Collider m_collider;
	/// <summary>
	/// Model-local position saved while hidden, so that SetNpcInvisible(false) can put it back.
	/// </summary>
	private Vector3 m_last_position;
	
	/// <summary>
	/// Tip count passed in by ClickHuman; Click shows tips only while this is below
	/// HumanTipsMaxTimes.
	/// </summary>
	public int m_tip_times;
	
	private bool m_invisible;
	
	
	private string AnyState2IdleTrigger = "any_2_idle";
	private string AnyState2ClickTrigger = "any_2_click";
	private string AnyState2Special01Trigger = "any_2_special01";
	private string AnyState2Special02Trigger = "any_2_special02";
	private string AnyState2WalkTrigger = "any_2_walk";
	
	
	public void SetBasicInfo(int id, int type_id, int scene_id) {
		this.m_id = id;
		this.m_type_id = type_id;
		this.m_scene_id = scene_id;
	}
	
	/// <summary>
	/// Order matters here: the animator is read before GetAnimationLength, and the scene id parsed
	/// from the GameObject name (id, type id, scene id) is set before FindAvailableGrid picks the
	/// start grid. int.Parse throws on a non-integer entry.
	/// </summary>
	void Awake() {
		m_collider = this.transform.GetComponent<Collider>();
		m_mgr = this.transform.parent.GetComponent<NpcMgr>();
		m_animator = this.transform.GetComponent<Animator>();
		GetAnimationLength();
		
		List<string> params_list = Util.GetParamList(transform.name);
		SetBasicInfo(int.Parse(params_list[0]), int.Parse(params_list[1]), int.Parse(params_list[2]));
		m_last_grid = m_mgr.FindAvailableGrid(m_scene_id);
							
		transform.position = m_last_grid.Pos;
		
		InitStateRate();
	}
	
	void Start () {
		SetState(GetNextState());
		// 主堡在行军时不显示
		if(m_mgr.IsHumanOnMarch())
			SetNpcInvisible(true);
	}
	
	void Update () {
		// Hidden NPCs are frozen. Edit and None do no per-frame work, so the NPC stays put until
		// an outside call sets a new state.
		if (m_invisible == true) {
			return;
		}
		
		switch(m_state) {
		case HumanNpcState.Idle:
			Idle();
			break;
		case HumanNpcState.Walk:
			Walk();
			break;
		case HumanNpcState.Edit:
			break;
		case HumanNpcState.Click:
			Click();
			break;
		case HumanNpcState.Special1:
			Special1();
			break;
		case HumanNpcState.Special2:
			Special2();
			break;
		}
	}
	
	void Idle() {
		// On the first Idle tick, draw a duration (for example, a stand range of [3,5] gives 3 to
		// 6 s) and fire the idle trigger once.
		if (m_idle_end_time == 0) {
			m_idle_end_time = Time.time + NpcConfiguration.GetConfiguration().GetHumanNpcIdleStateDuration();
			m_animator.SetTrigger(AnyState2IdleTrigger);
		}
		
		if (Time.time > m_idle_end_time) {
			m_idle_end_time = 0;
			SetState(GetNextState());
		}
	}
	
	void ClearIdleState() {
		m_idle_end_time = 0;
	}
	
	void Click() {
		if (m_click_end_time == 0) {
			// Tips show only while fewer than the maximum have been shown: with a maximum of 3,
			// tip_times 2 gives tips and 3 gives none. The duration and the flag are sent to Lua.
			bool have_tip = m_tip_times < NpcConfiguration.GetConfiguration().HumanTipsMaxTimes ? true : false;
			float time = NpcConfiguration.GetConfiguration().GetHumanNpcClickStateDuration(have_tip);
			m_click_end_time = Time.time + time;
			
			m_animator.SetTrigger(AnyState2ClickTrigger);
			
			JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
			data.AddField("open_duration", time);
			data.AddField("have_tips", have_tip);
			MsgManager.BroadcastToLua(MsgHelper.Action("MainCity", "action_open_npc_tips"), data.ToString());
		}
		
		// When the click time ends, the NPC goes straight back to walking instead of drawing a
		// random state, and Lua is told to close the tips.
		if (Time.time > m_click_end_time) {
			SetState(HumanNpcState.None);
			m_click_end_time = 0;
			
			SetState(HumanNpcState.Walk);
			m_animator.SetTrigger(AnyState2WalkTrigger);
			
			MsgManager.BroadcastToLua(MsgHelper.Action("MainCity", "action_close_npc_tips"), string.Empty);
		}
	}
	
	void ClearClickState() {
		m_click_end_time = 0;
		// Closing the tips here keeps Lua in step when a click is cut short before its timer ends.
		MsgManager.BroadcastToLua(MsgHelper.Action("MainCity", "action_close_npc_tips"), string.Empty);
	}
	
	void Special1() {
		// A target of 0 marks a fresh run: draw how many plays to make (for example, [2,3] gives 2
		// or 3) and count this play as the first.
		if (m_special1_repeat_times == 0) {
			m_special1_repeat_times = NpcConfiguration.GetConfiguration().GetHumanSpecial1RepeatTimes();
			m_special1_play_times = 1;
		}
		
		
		if (m_special1_end_time == 0) {
			// 因为会等上一个动作播完后再播放，并且是动画事件，所以不能多等而错过下一个动作播放
			m_special1_end_time = Time.time + m_special1_anim_time_limit + 0.3f;
			
			m_animator.SetTrigger(AnyState2Special01Trigger);
		} 
		
		// After each play, either replay, with the end time reset to 0 so the next tick fires the
		// trigger again, or clear the counters and draw the next state. A count of 3 plays the
		// clip 3 times.
		if (Time.time > m_special1_end_time) {
			SetState(HumanNpcState.None);
			m_special1_end_time = 0;
			
			if (m_special1_play_times < m_special1_repeat_times) {
				++m_special1_play_times;
				SetState(HumanNpcState.Special1);
			} else {
				m_special1_repeat_times = 0;
				m_special1_play_times = 0;
				
				SetState(GetNextState());
			}
		}
	}
	
	void ClearSpecial1() {
		m_special1_repeat_times = 0;
		m_special1_play_times = 0;
		m_special1_end_time = 0;
	}
	
	void Special2() {
		// Same repeat logic as Special1, with its own counters and clip length.
		if (m_special2_repeat_times == 0) {
			m_special2_repeat_times = NpcConfiguration.GetConfiguration().GetHumanSpecial2RepeatTimes();
			m_special2_play_times = 1;
		}
			
		if (m_special2_end_time == 0) {
			// 因为会等上一个动作播完后再播放，并且是动画事件，所以不能多等而错过下一个动作播放
			m_special2_end_time = Time.time + m_special2_anim_time_limit + 0.3f;
			
			m_animator.SetTrigger(AnyState2Special02Trigger);
		} 
		
		if (Time.time > m_special2_end_time) {
			SetState(HumanNpcState.None);
			m_special2_end_time = 0;
			
			if (m_special2_play_times < m_special2_repeat_times) {
				++m_special2_play_times;
				SetState(HumanNpcState.Special2);
			} else {
				m_special2_repeat_times = 0;
				m_special2_play_times = 0;
				
				SetState(GetNextState());
			}
		}
	}
	
	void ClearSpecial2() {
		m_special2_repeat_times = 0;
		m_special2_play_times = 0;
		m_special2_end_time = 0;
	}
	
	void Walk() {
		// The whole walk phase lasts one drawn duration, and the single grid steps run inside it.
		if (m_walk_end_time == 0) {
			m_walk_end_time = Time.time + NpcConfiguration.GetConfiguration().GetHumanNpcWalkStateDuration();
		}
		
		if (Time.time > m_walk_end_time) {
			SetState(HumanNpcState.None);
			// walk
			{
				// Kill the running tweens so the NPC halts mid-step when the phase ends.
				StopWalking();
				
			}
			m_walk_end_time = 0;
			
			m_path.Clear();		// 多个npc走去同一路径时会清空，所以每个npc都提前清一下
			SetState(GetNextState());
			return;
		}
			
		// A new step starts only after the previous step's tween time has passed; between steps,
		// Walk only checks the timers.
		CheckSelfCanWalk();
		
		if (m_walk_state == WalkState.CanWalk) {
			MakeSelfWalking();			
			
			// Kill any step still running so two tweens never drive the transform at once.
			StopWalking();
			
			m_animator.SetTrigger(AnyState2WalkTrigger);
			
			PathBlockNode next_grid = GetNextWalkPoint();
			
			Vector3 target = next_grid.Pos;	
			// Step time is distance over speed, played with linear easing: 2 units at speed 0.5
			// gives 4 s. With no path the target is the current grid, so the time is 0.
			float distance_time = Vector3.Distance(target, this.transform.position) / NpcConfiguration.GetConfiguration().HumanWalkSpeed;
			
			m_rotation_tweener = transform.DOLookAt(target, 0.2f);
			m_moving_tweener = transform.DOMove(target, distance_time, false).SetEase(Ease.Linear);

			// 为了平滑播放动作提前判断
			m_walk_move_time = Time.time + distance_time;
			
			// m_last_grid becomes the step target at once, so the next path search, EditEnd and
			// ReBoot treat the NPC as already there.
			m_last_grid = next_grid;
		}
	}
	
	void StopWalking() {
		// walking
		{
			if (m_moving_tweener != null && m_moving_tweener.IsPlaying()) {
				m_moving_tweener.Kill();
			}
			
			if (m_rotation_tweener != null && m_rotation_tweener.IsPlaying()) {
				m_rotation_tweener.Kill();
			}
		}
	}
	
	void CheckSelfCanWalk() {
		if (Time.time > m_walk_move_time) {
			MakeSelfCanWalk();
		}
	}
	
	void MakeSelfWalking() {
		m_walk_state = WalkState.Walking;
	}
	
	void MakeSelfCanWalk() {
		m_walk_state = WalkState.CanWalk;
	}
	
	// walking
	PathBlockNode GetNextWalkPoint() {
		
		// 如果路线没了，那么去随机一个目的寻找路线
		if (m_path == null || m_path.Count <= 0) {
			
			// The destination and path come from NpcMgr, starting from the grid coordinates of
			// m_last_grid.
			Vector2 destination_point = m_mgr.FindNextWalkDestination(m_scene_id);
			
			m_path = m_mgr.GenerateWalkPath(m_scene_id, new Vector2(m_last_grid.x, m_last_grid.y), destination_point);

			if (m_path != null) {
				// A separate copy of the new path is kept in m_gzimo_path.
				m_gzimo_path = new LinkedList<PathBlockNode>(m_path);
			}
			
			// With no path, keep an empty list and return the current grid, so the NPC stands
			// still for this step and retries on the next one.
			if (m_path == null || m_path.Count <= 0) {
				m_path = new LinkedList<PathBlockNode>();
				return m_last_grid;
			}
		}
		
		// Otherwise pop the front node; the path is used up one grid per step.
		PathBlockNode target_node = m_path.First.Value;
		m_path.RemoveFirst();
		return target_node;
	}
		
	
	public void ClickHuman(int tip_times) {
		// A repeat click while in Click is ignored, so the timer and the Lua message are not
		// restarted.
		if (m_state == HumanNpcState.Click) {
			return;
		}
		
		// The NPC turns to a fixed 45 degree yaw for the click pose.
		this.transform.localRotation = Quaternion.Euler(0, 45, 0);

		m_tip_times = tip_times;
		
		ClearCurrentState();
		SetState(HumanNpcState.Click);

		// 点击播放音效
		SoundManager.Play(NpcConfiguration.GetConfiguration().HumanClickSoundName, true);
	}
	
	
	// 编辑npc位置
	public void EditBegin() {
		// Editing stops the state cycle and disables the collider. The model child is enlarged 2.5
		// times and offset, and EditEnd undoes both.
		ClearCurrentState();
		SetState(HumanNpcState.Edit);
		
		m_animator.SetTrigger(AnyState2IdleTrigger);
		
		m_collider.enabled = false;
		
		Transform transform = GetModelTransform();

		if (transform != null) {
			// npc 缩放
			SetTransformRelativeLocalScale(transform, 2.5f);
			transform.localPosition += NpcMgr.GetEditPositionOffset();
		}
	}
	
	private Transform GetModelTransform() {
		// Model child returned by JALVERIO.GetTrans for "Revise".
		Transform transform = JALVERIO.GetTrans(this.transform, "Revise");
		
		return transform;
	}
	
	public void EditEnd(bool result, int scene_id, int x, int y) {
		// 载入地图的时候和点击事件，只坐标转换会没有错误检测了
		if(!m_mgr.IsSceneValid(scene_id)){
			result = false;
		}
		if (result) {
			// 先去取坐标对应的格子，格子可走再切换场景。
			
			PathBlockNode pbn = m_mgr.GetSceneGrid(scene_id, x, y);
			
			// 如果坐标对应的格子不能走就取消编辑
			if(pbn == null || pbn.IsWall) {
				result = false;
			} else {
				m_scene_id = scene_id;
				m_last_grid = pbn;
			}
		}
		
		this.transform.position = m_last_grid.Pos;
		
		Transform transform = GetModelTransform();

		// Scaling by 0.4 undoes EditBegin's 2.5 (2.5 × 0.4 = 1), so EditBegin and EditEnd must be
		// called in pairs.
		if (transform != null) {
			transform.localPosition -= NpcMgr.GetEditPositionOffset();
			SetTransformRelativeLocalScale(transform, 0.4f);
		}
		
		m_collider.enabled = true;
		
		// Every edit, accepted or not, resumes in Walk.
		SetState(HumanNpcState.Walk);
	}
	
	public void SetTransformRelativeLocalScale(Transform transform, float radio) {
		// Scales multiplicatively, so repeated calls compound.
		transform.localScale *= radio;
	}

	public void SetState(HumanNpcState state) {
		// Only records the state; the state's start-up work runs on a later Update through the
		// zero end-time checks.
		m_state = state;
	}
	
	public void ReBoot() {
		SetState(HumanNpcState.Walk);
		
		// Checks the stored grid again; if it is now missing or a wall, a free grid is taken,
		// though the transform is not moved here.
		if (m_last_grid != null) {		// 空气墙变化或者其他变化重新格子补齐
			PathBlockNode grid = m_mgr.GetSceneGrid(m_scene_id, m_last_grid.x, m_last_grid.y);
			
			if (grid == null || grid.IsWall) {
				this.m_last_grid = m_mgr.FindAvailableGrid(m_scene_id);
			}
		}
	}
	
	public void ClearCurrentState() {
		// Edit and None need no cleanup; every path ends in None.
		switch(m_state) {
		case HumanNpcState.Walk:
			ClearWalkState();
			break;
		case HumanNpcState.Idle:
			ClearIdleState();
			break;
		case HumanNpcState.Click:
			ClearClickState();
			break;
		case HumanNpcState.Special1:
			ClearSpecial1();
			break;
		case HumanNpcState.Special2:
			ClearSpecial2();
			break;
		}
		
		SetState(HumanNpcState.None);
	}
	
	public void ClearWalkState() {
		StopWalking();
		// CanWalk and an empty path make the next Walk tick start a fresh step toward a new
		// destination.
		MakeSelfCanWalk();

		m_path.Clear();
	}
	
	public void SetNpcInvisible(bool enable) {
		m_invisible = enable;
		
		Transform trans = GetModelTransform();
		
		m_collider.enabled = !enable;
		
		// Hiding clears the state, sets the animator to idle and moves the model child to 10000 on
		// each axis while the root stays where it is.
		if (enable == true) {
			ClearCurrentState();
			
			m_animator.SetTrigger(AnyState2IdleTrigger);
			
			m_last_position = trans.localPosition;
			trans.localPosition = new UnityEngine.Vector3(10000, 10000, 10000);
		} else {
			// Showing restores the model, places the root on a free grid and draws a new state.
			trans.localPosition = m_last_position;
			ClearCurrentState();
			
			m_last_grid = m_mgr.FindAvailableGrid(m_scene_id);
			this.transform.position = m_last_grid.Pos;
			
			this.SetState(HumanNpcState.None);
			this.SetState(GetNextState());
		}
	}
	
	public void OnDrawGizmos() {
	}

	// 从概率堆栈中获取
	private HumanNpcState GetNextState() {
		HumanNpcState state = HumanNpcState.Idle;

		// Draws an integer from 0 to 9999 and folds it into 0 to total minus 1 by modulo. With
		// weights [5000,3000,2000] the totals are [5000,8000,10000], and a draw of 6200 falls into
		// Idle.
		float random_number = 1.0f * UnityEngine.Random.Range(0, NpcConfiguration.WAN) % m_state_rate[m_state_rate.Count - 1];

		state = GetStateFromRate(random_number);
		
		return state;
	}
	
	
	private void InitStateRate() {
		float total_rate = 0.0f;
		List<float> tmp = NpcConfiguration.GetConfiguration().HumanStateRate;
		
		// Builds running totals, so [5000,3000,2000] becomes [5000,8000,10000]. Awake calls it
		// once; a second call would append another set.
		for (int i = 0; i < tmp.Count; ++i) {
			total_rate += tmp[i];
			m_state_rate.Add(total_rate);
		}
	}
	
	private HumanNpcState GetStateFromRate(float random_num) {
		HumanNpcState return_state = HumanNpcState.Idle;
		
		// The bounds are inclusive: up to the first total gives Walk, up to the second gives Idle,
		// and up to the third splits between the specials. Anything above falls back to Idle, and
		// only the first three entries are read.
		if (random_num <= m_state_rate[0]) {
			return_state = HumanNpcState.Walk;
		} else if (random_num <= m_state_rate[1]) {
			return_state = HumanNpcState.Idle;
		} else if (random_num <= m_state_rate[2]) {
			// Random.Range(0, 50) returns 0 to 49, so 26 to 49 (24 of 50 values) pick Special1 and
			// 0 to 25 (26 of 50) pick Special2.
			if (UnityEngine.Random.Range(0, 50) > 25) {
				return_state = HumanNpcState.Special1;
			} else {
				return_state = HumanNpcState.Special2;
			}
		}
		
		return return_state;
	}
	
	private void GetAnimationLength() {
		AnimationClip[] clips = m_animator.runtimeAnimatorController.animationClips ;
		
		// Clip lengths come from the animator by the names set in NpcConfiguration.
		m_special1_anim_time_limit = BattleSceneUtil.GetAnimationClipLength(m_animator, NpcConfiguration.GetConfiguration().HumanNpcSpecial1AnimName);
		m_special2_anim_time_limit = BattleSceneUtil.GetAnimationClipLength(m_animator, NpcConfiguration.GetConfiguration().HumanNpcSpecial2AnimName);
		
		if (m_special1_anim_time_limit == 0) {
			m_special1_anim_time_limit = 2.0f;
		}
		
		if (m_special2_anim_time_limit == 0) {
			m_special2_anim_time_limit = 2.0f;
		}
	}
}
