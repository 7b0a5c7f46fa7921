/*
 * Moves a feeding dragon along the z axis as a state machine held in State, whose setter also
 * starts or stops the idle wait-fed loop. Init runs once after the tuning properties are set. Each
 * frame Update waits until the food passed to SetFood stays still long enough to record a settled
 * z. It then walks to a spot beside the food, turns with DOTween and calls Eat, which picks an
 * animation from the food's height. Timed callbacks from DelayTime later move the state to EatOver
 * or back to Idle.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class DragonFeedCtl : MonoBehaviour
{
	public EnumDargonType DragonType
	{
		set;
		get;
	}

	private DragonFeedState m_state;
	/// <summary>
	/// Every assignment of Idle starts a new WaitFedByInterval coroutine, even when the state was
	/// already Idle; any other value stops all coroutines started under that name, so Rotate, Find
	/// or Eat cancels a pending wait-fed animation.
	/// </summary>
	public DragonFeedState State
	{
		get
		{
			return this.m_state;
		}
		set
		{
			this.m_state = value;
			if(this.m_state == DragonFeedState.Idle)
			{
				StartCoroutine("WaitFedByInterval");
			}
			else
			{
				StopCoroutine("WaitFedByInterval");
			}
		}
	}

	public Vector3 InitPosition
	{
		set;
		get;
	}

	public int WaitFedIntervalFloor
	{
		set;
		get;
	}

	public int WaitFedIntervalCeil
	{
		set;
		get;
	}

	public float WalkSpeed
	{
		set;
		get;
	}

	public float DragonHeadHalfSize
	{
		set;
		get;
	}

	public float DragonEatFoodDistance
	{
		set;
		get;
	}

	private UnityEngine.Animator m_animator;

	private BoxCollider m_head_box_collider;
	public BoxCollider HeadBoxCollider
	{
		get
		{
			return this.m_head_box_collider;
		}
	}

	private Transform m_head_trans;

	public float LeftBorderZ
	{
		set;
		get;
	}

	public float RightBorderZ
	{
		set;
		get;
	}

	public float FoodSilienceDistance
	{
		set;
		get;
	}

	public int FoodSilienceFrameCount
	{
		set;
		get;
	}

	public Vector3 RotationRight
	{
		set;
		get;
	}

	public Vector3 RotationLeft
	{
		set;
		get;
	}

	public float DragonTargetPositionOffset
	{
		set;
		get;
	}

	public Vector3 DragonHeadCenterOffset
	{
		set;
		get;
	}

	public Transform DragonHeadCenterTrans
	{
		set;
		get;
	}

	public float DragonRotationDuration
	{
		set;
		get;
	}

	private const string AnimatorTriggerFun = "feed_play";
	private string AnimatorTriggerWaitFed = string.Empty;
	private const string AnimatorTriggerJumpEat = "feed_jump_eat";
	private const string AnimatorTriggerBowEat = "feed_down_eat";
	private const string AnimatorTriggerParallelEat = "feed_parallel_eat";
	private const string AnimatorTriggerWalk = "feed_walk";
	private const string AnimatorTriggerIdle = "feed_idle";

	private float AnimationLengthFun = 0;
	private float AnimationLengthWaitFed = 0;
	private float AnimationLengthJumpEat = 0;
	private float AnimationLengthBowEat = 0;
	private float AnimationLengthParallelEat = 0;

	private string AnimationNameWaitFed = string.Empty;
	private string AnimationNameJumpEat = string.Empty;
	private string AnimationNameBowEat = "Feed_DownEat";
	private string AnimationNameParallelEat = "Feed_ParallelEat";
	private string AnimationNameFun = "Win";

	private string AnimatorStateNameWaitFed = string.Empty;
	private string AnimatorStateNameJumpEat = "Feed_JumpEat";
	private string AnimatorStateNameBowEat = "Feed_DownEat";
	private string AnimatorStateNameParallelEat = "Feed_ParallelEat";
	private string AnimatorStateNameFun = "Feed_Play";
	private const string AnimatorStateIdle = "Feed_Idle";

	private float m_head_body_distance = 0;

	private Transform m_food;
	/// <summary>
	/// Z of the food's last settled position; FoodInitPos.z (-100) is the sentinel for no settled
	/// position yet, which Update treats as nothing to walk to.
	/// </summary>
	private float m_food_last_pos_z = 0;
	/// <summary>
	/// Consecutive frames the food has moved less than FoodSilienceDistance; reset on a new food,
	/// on each settle check and on any larger move.
	/// </summary>
	private int m_update_food_pos_frame_count = 0;
	private Vector3 m_food_pos_last_frame;
	private static readonly Vector3 FoodInitPos = new Vector3 (0f, 0f, -100f);

	public DragonFeedCtl()
	{
		this.m_food_last_pos_z = DragonFeedCtl.FoodInitPos.z;
		this.m_food_pos_last_frame = DragonFeedCtl.FoodInitPos;
	}

	void Start()
	{

	}

	/// <summary>
	/// Reads InitPosition, RotationRight, DragonHeadCenterOffset and DragonType, so they must be
	/// set before this call.
	/// </summary>
	public void Init()
	{
		transform.position = InitPosition;
		transform.localEulerAngles = RotationRight;

		m_head_box_collider = GetComponentInChildren<BoxCollider>();
		m_head_box_collider.gameObject.AddComponent<DragonFeedHeadCollision>();
		m_head_box_collider.isTrigger = true;
		m_head_trans = m_head_box_collider.transform;
		JALVERIO.SetLayer (4, m_head_trans, null);

		DragonHeadCenterTrans = new GameObject("head_center_socket").transform;
		DragonHeadCenterTrans.parent = m_head_trans;

		// A zero offset puts the socket at the head collider's world bounds centre; otherwise the
		// offset is local to the head transform.
		if (this.DragonHeadCenterOffset == Vector3.zero) 
		{
			DragonHeadCenterTrans.position = m_head_box_collider.bounds.center;
		}
		else
		{
			DragonHeadCenterTrans.localPosition = this.DragonHeadCenterOffset;
		}
		DragonHeadCenterTrans.localScale = Vector3.one;
		DragonHeadCenterTrans.localEulerAngles = Vector3.zero;

		m_animator = GetComponent<UnityEngine.Animator>();
		// Young dragons use the jump-eat trigger as their wait-fed animation and swap the clip
		// names for jump-eat and fun; every other type uses parallel eat.
		if (this.DragonType == EnumDargonType.YoungDragon) 
		{
			AnimatorTriggerWaitFed = AnimatorTriggerJumpEat;
			AnimatorStateNameWaitFed = AnimatorStateNameJumpEat;
			AnimationNameJumpEat = "Win";
			AnimationNameFun = "Feed_Play";
			AnimationNameWaitFed = AnimationNameJumpEat;
			AnimationLengthJumpEat = BattleSceneUtil.GetAnimationClipLength (m_animator, AnimationNameJumpEat, AnimatorStateNameJumpEat);
		}
		else 
		{
			AnimatorTriggerWaitFed = AnimatorTriggerParallelEat;
			AnimatorStateNameWaitFed = AnimatorStateNameParallelEat;
			AnimationNameWaitFed = AnimationNameParallelEat;
		}
		AnimationLengthWaitFed = BattleSceneUtil.GetAnimationClipLength(m_animator, AnimationNameWaitFed, AnimatorStateNameWaitFed);
		AnimationLengthFun = BattleSceneUtil.GetAnimationClipLength(m_animator, AnimationNameFun, AnimatorStateNameFun);
		AnimationLengthBowEat = BattleSceneUtil.GetAnimationClipLength(m_animator, AnimationNameBowEat, AnimatorStateNameBowEat);
		AnimationLengthParallelEat = BattleSceneUtil.GetAnimationClipLength(m_animator, AnimationNameParallelEat, AnimatorStateNameParallelEat);
		m_animator.Play(AnimatorStateIdle);
		State = DragonFeedState.Idle;

		// Measured after the body is placed and turned, so it is the head's z reach from the body,
		// e.g. head at z 1.2 and body at 0.5 give 0.7.
		m_head_body_distance = Math.Abs(m_head_trans.position.z - transform.position.z);
	}

	public void Fun()
	{
		if (this.State == DragonFeedState.Idle)
		{
			State = DragonFeedState.Fun;
			m_animator.SetTrigger(AnimatorTriggerFun);
			DelayTime(AnimationLengthFun, ()=>{
				State = DragonFeedState.Idle;
			});
		}
	}

	/// <summary>
	/// Only moves Idle to WaitFed, which stops the waiting loop; no animation is triggered here.
	/// </summary>
	public void WaitFed()
	{
		if (this.State == DragonFeedState.Idle)
		{
			State = DragonFeedState.WaitFed;
			
		}
	}

	/// <summary>
	/// Tracking is reset only when the transform changes, so passing the same food again keeps its
	/// settle count and settled z.
	/// </summary>
	public void SetFood(Transform food)
	{
		if (m_food != food) 
		{
			m_update_food_pos_frame_count = 0;
			m_food_pos_last_frame = FoodInitPos;
			m_food_last_pos_z = FoodInitPos.z;
		}

		m_food = food;
	}

	public Transform GetFood()
	{
		return m_food;
	}

	public void PlayLevelUpEffect()
	{
		Transform eff_live_up = this.transform.GetTrans(DragonFeedConst.DragonLevelUpEffect);
		if (eff_live_up)
		{
			JALVERIO.SetActive(false, eff_live_up, null);
			JALVERIO.SetActive(true, eff_live_up, null);
		}
		else
		{
			ResMgr.LoadEffectAsyn(DragonFeedConst.DragonLevelUpEffect, null, null, this.gameObject);
		}
	}

	/// <summary>
	/// Requires a non-null food. With head y 2 and DragonHeadHalfSize 0.5, food above 2.5 makes an
	/// adult drop to Idle and a young dragon jump-eat; food from 1.5 to 2.5 gets a level eat, and
	/// food below 1.5 a bow eat.
	/// </summary>
	public void Eat()
	{
		if (State == DragonFeedState.Eat) return;

		float max_width_allow_eat = m_head_trans.position.y + DragonHeadHalfSize;
		float min_width_allow_eat = m_head_trans.position.y - DragonHeadHalfSize;
		Vector3 foodPos = m_food.position;
		if (foodPos.y > max_width_allow_eat)
		{
			if (this.DragonType == EnumDargonType.AdultDragon) // 成年
			{
				if (State != DragonFeedState.Idle)
				{
					State = DragonFeedState.Idle;
					m_animator.SetTrigger(AnimatorTriggerIdle);
				}
			}
			else
			{
				State = DragonFeedState.Eat;
				m_animator.SetTrigger(AnimatorTriggerJumpEat);
				DelayTime(AnimationLengthJumpEat, ()=>{
					if(State == DragonFeedState.Eat){
						State = DragonFeedState.EatOver;
					}
				});
			}
		}
		else if (foodPos.y <= max_width_allow_eat && foodPos.y >= min_width_allow_eat)
		{
			State = DragonFeedState.Eat;
			m_animator.SetTrigger(AnimatorTriggerParallelEat);
			DelayTime(AnimationLengthParallelEat, ()=>{
				if(State == DragonFeedState.Eat){
					State = DragonFeedState.EatOver;
				}
			});
		}
		else
		{
			State = DragonFeedState.Eat;
			m_animator.SetTrigger(AnimatorTriggerBowEat);
			DelayTime(AnimationLengthBowEat, ()=>{
				if(State == DragonFeedState.Eat){
					State = DragonFeedState.EatOver;
				}
			});
		}
	}

	void Update()
	{
		if (m_food) 
		{
			// 监听食物运行情况
			if(State == DragonFeedState.Idle 
				|| State == DragonFeedState.Find
				|| State == DragonFeedState.Eat 
				|| State == DragonFeedState.EatOver
				|| State == DragonFeedState.RotateOver)
			{
				// Food counts as settled after FoodSilienceFrameCount consecutive frames each
				// moving less than FoodSilienceDistance; the test is for equality, so a count of
				// zero or less never settles.
				m_update_food_pos_frame_count += 1;
				if (Vector3.Distance (m_food.position, m_food_pos_last_frame) < FoodSilienceDistance) 
				{
					if (m_update_food_pos_frame_count == FoodSilienceFrameCount) 
					{
						m_update_food_pos_frame_count = 0;
						if (Math.Abs (m_food.position.z - m_food_last_pos_z) > 0.01f) 
						{
							m_food_last_pos_z = m_food.position.z;
						}
					}
				} else 
				{
					m_update_food_pos_frame_count = 0;
				}
				m_food_pos_last_frame = m_food.position;
				//如果当前目标食物已经吃到了则返回
				if (m_food_last_pos_z == DragonFeedCtl.FoodInitPos.z) 
				{
					// 监听食物吐骨头结束
					if(State == DragonFeedState.EatOver || State == DragonFeedState.RotateOver)
					{
						State = DragonFeedState.Idle;
						m_animator.SetTrigger(AnimatorTriggerIdle);
					}
					// Until the food has settled once, the dragon does not move toward it, and a
					// finished eat or turn falls back to Idle.
					return;
				}
			}
			// 移动向食物
			if(State == DragonFeedState.Idle 
			   || State == DragonFeedState.Find
			   || State == DragonFeedState.EatOver
			   || State == DragonFeedState.RotateOver)
			{
				float my_z = transform.position.z;
				float targetZ = 0;
				//如果当前已经能碰到了则进行吃
				float foodLeftEdgeOffsetZ = m_food_last_pos_z - DragonEatFoodDistance - m_head_body_distance;
				// Standing spots on either side of the settled food, e.g. food z 5,
				// DragonEatFoodDistance 0.3 and head reach 0.7 give 4 on the left and 6 on the
				// right.
				float foodRightEdgeOffsetZ = m_food_last_pos_z + DragonEatFoodDistance + m_head_body_distance;
				// A spot is usable only strictly inside the borders; if neither is, the right spot
				// is chosen.
				bool bCanGoLeft = foodLeftEdgeOffsetZ > LeftBorderZ;
				bool bCanGoRight = foodRightEdgeOffsetZ < RightBorderZ;
				bool bFoodIsOnRight = false;

				if (bCanGoLeft && bCanGoRight) 
				{
					//选择就近的一侧
					if (Mathf.Abs (foodLeftEdgeOffsetZ - my_z) < Mathf.Abs (foodRightEdgeOffsetZ - my_z)) 
					{
						targetZ = foodLeftEdgeOffsetZ;
						bFoodIsOnRight = true;
					} else 
					{
						targetZ = foodRightEdgeOffsetZ;
						bFoodIsOnRight = false;
					}
				} 
				else 
				{
					targetZ = bCanGoLeft ? foodLeftEdgeOffsetZ : foodRightEdgeOffsetZ;
					bFoodIsOnRight = bCanGoLeft ? true : false;
				}
				// Arrival window: with food on the right the body must be at targetZ or up to
				// DragonTargetPositionOffset past it, mirrored on the left, e.g. target 4 and
				// offset 0.1 accept z 4.0 to 4.1.
				if ((bFoodIsOnRight && my_z - targetZ >= 0 && my_z - targetZ <= DragonTargetPositionOffset) 
				    || (!bFoodIsOnRight && my_z - targetZ <= 0 && my_z - targetZ >= -DragonTargetPositionOffset)) {
					// Faces the food by comparing its settled z with the body; a started turn ends
					// this frame, and later frames resume from RotateOver.
					if (this.Rotate(m_food_last_pos_z - my_z > 0 ? RotationRight : RotationLeft))
					{
						return;
					}
					// 如果待吃食物离目标点位置大于一定距离，则停止移动，等待食物掉落的位置
					if (Math.Abs(m_food.position.z - m_food_last_pos_z) > 0.2f)
					{
						// Reached when the live food is more than 0.2 away in z from its settled
						// spot, so it is still moving; the dragon idles until it settles again.
						if (State != DragonFeedState.Idle)
						{
							State = DragonFeedState.Idle;
							m_animator.SetTrigger(AnimatorTriggerIdle);
						}
						return;
					}
					else
					{
						Eat();
					}
					return;
				} else 
				{
					if (this.State == DragonFeedState.Idle || this.State == DragonFeedState.EatOver) {
						m_animator.SetTrigger(AnimatorTriggerWalk);
						State = DragonFeedState.Find;
					}
					if (this.Rotate(targetZ - my_z > 0 ? RotationRight : RotationLeft))
					{
						return;
					}
					var pos = transform.position;
					// One step of WalkSpeed times frame time toward the target, e.g. speed 2 at
					// 0.02 s moves 0.04; a step wider than the arrival window can pass it, and
					// later frames turn and walk back.
					pos.z += (targetZ - my_z > 0 ? 1 : -1) * Time.deltaTime * WalkSpeed;
					transform.position = pos;
				}
				return;
			}
		} else {
			// Without food, interrupted walking, eating and turning settle to Idle, and an idle
			// dragon facing left turns back to RotationRight, then returns to Idle via RotateOver.
			if (this.State == DragonFeedState.Find || this.State == DragonFeedState.EatOver || State == DragonFeedState.RotateOver)
			{
				m_animator.SetTrigger(AnimatorTriggerIdle);
				State = DragonFeedState.Idle;
				return;
			}
			if(State == DragonFeedState.Idle && this.transform.localEulerAngles == this.RotationLeft){
				Rotate(this.RotationRight);
				return;
			}
		}
	}

	private void DelayTime(float time, Action callback)
	{
		StartCoroutine(DelayTimeCoroutine(time, callback));
	}

	private IEnumerator DelayTimeCoroutine(float time, Action callback)
	{
		yield return new WaitForSeconds(time);
		if (callback != null)
		{
			callback();
		}
	}

	private IEnumerator WaitFedByInterval()
	{
		// Integer Random.Range excludes the ceiling, e.g. floor 3 and ceil 6 wait 3, 4 or 5
		// seconds.
		yield return new WaitForSeconds(UnityEngine.Random.Range(WaitFedIntervalFloor, WaitFedIntervalCeil));
		m_animator.SetTrigger(AnimatorTriggerWaitFed);
		// The return to Idle after the clip happens whatever the state is then, and restarts this
		// loop.
		DelayTime(AnimationLengthWaitFed, ()=>{
			m_animator.SetTrigger(AnimatorTriggerIdle);
			State = DragonFeedState.Idle;
		});
		State = DragonFeedState.WaitFed;
	}

	/// <summary>
	/// Returns true only when a new turn starts, telling Update to skip the rest of the frame;
	/// while a turn runs, or when already at dir by Unity's approximate Vector3 equality, it
	/// returns false.
	/// </summary>
	private bool Rotate(Vector3 dir)
	{
		if(State == DragonFeedState.Rotate)
		{
			return false;
		}
		if (transform.localEulerAngles == dir)
		{
			return false;
		}
		State = DragonFeedState.Rotate;
		m_animator.SetTrigger(AnimatorTriggerWalk);
		transform.DORotate(dir, DragonRotationDuration).SetEase(Ease.OutSine).OnComplete(()=>{
			State = DragonFeedState.RotateOver;
		});

		return true;
	}
}
