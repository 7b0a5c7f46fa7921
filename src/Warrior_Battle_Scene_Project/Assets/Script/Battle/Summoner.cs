/*
 * Drives how one battle character looks and moves in a Unity battle scene: skill animation and
 * movement toward a target, hit and heal feedback, buff visuals, and its HP and speed bars. A
 * skill runs as the UseSkill coroutine, which sets an animator trigger and then waits until
 * skillEnd (and go_back as well, when the skill has a move) before restoring the starting pose.
 * Public steps such as Move, Attack, GoBack and CastMaximum do the work in between and report back
 * through the onAttack, onGoBack and onCastEnd callbacks. Bar and buff updates go to the shared
 * boss UI when the card is a boss and boss UI is shown, and to this character's own statusView
 * otherwise. CacheRendererComponents must run before any tint, brightness or transparency call,
 * because those walk the cached renders array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Summoner :MonoBehaviour
{
	/// <summary>
	/// Prefab loaded only when battle_ui_ctl has no free status widget left to reuse.
	/// </summary>
	private static readonly string INFO_CONTAINER_PREFAB_PATH = WarriorBattleSceneConst.PREFAB_UI_PATH + "info_container_NGUI";
	private static readonly string HUD_PREFAB_PATH = WarriorBattleSceneConst.PREFAB_UI_PATH + "hud_root_NGUI";

	/// <summary>
	/// World-space height per unit of card scale, added above m_top in AdjustBloodBar; for example,
	/// a card scale of 2 gives 0.2 units.
	/// </summary>
	private const float IdleRangeY = 0.1f;
	/// <summary>
	/// Added, in UI local units, to the projected bar height in AdjustBloodBar before it is
	/// compared with the top of the screen.
	/// </summary>
	private const int BuffIconHalfPixel = 15;

	/// <summary>
	/// These three callbacks are invoked with no null check (in Attack, GoBackCorountine and
	/// FinishFeatureCamera), so they must be assigned before those methods run.
	/// </summary>
	public Action onAttack;
	public Action onGoBack;
	public Action onCastEnd;
	
	//Data
	public BSMCard battleCharacterInfo;
	/// <summary>
	/// Reset to false at the start of UseSkill; the UseSkill loop cannot finish until it becomes
	/// true again.
	/// </summary>
	public bool skillEnd;
	
	private Animator m_ani;
	/// <summary>
	/// Restored by ResetPositionAndRotation when a skill ends; Converged also uses it to place the
	/// halo on the ground.
	/// </summary>
	public Vector3 initialPosition;
	public Quaternion initialRotation;
	public Vector3 normal_position;// 最初の位置
	private SkillShow m_skillShow;
	
	private Transform m_top;//只用于顶部UI跟随
	private Transform foot_front;

	private Transform stomach;//只用于血条之类的UI跟随
	public SummonerBattleStatus statusView;
	private GameObject m_plane;
	/// <summary>
	/// Set by UseSkill. PlayEffect reads its position to stretch effects, and Move and Flash pass
	/// it to GetMoveDest, so those need a skill to have started first.
	/// </summary>
	private Summoner m_defender;
	public BattleGlobalData m_battleGlobalData;
	private BattleUICtl battle_ui_ctl;
	private HudTextController hud_text_ctl;

	public bool is_die;

	private bool go_back;
	/// <summary>
	/// Control flags, set in PlayAddBuffEffect and cleared in RemoveBuff or RemoveAllBuff. While
	/// any of them is set, Hitted skips the hit animation, and they decide the pose that
	/// UpdateAnimatorState picks.
	/// </summary>
	private bool is_sleep;
	private bool is_frozen;
	private bool is_dizzy;
	/// <summary>
	/// While true, the shared converged halo is shown and hidden along with this character's
	/// transparency, follows PositionMoved, and is paused or resumed with it.
	/// </summary>
	private bool m_is_converged;

	/// <summary>
	/// Static, so every Summoner shares one cached shader lookup.
	/// </summary>
	private static Shader m_realtime_shader;

	#region 技能特效
	private const int NORMAL_ATTACK_HITTED_EFFECT_ID = 43;
	private const int POWER_ATTACK_HITTED_EFFECT_ID = 44;
	private const int CRITICAL_ATTACK_HITTED_EFFECT_ID = 45;
	#endregion


	#region 自己掌控的子buff对象
	/// <summary>
	/// Transforms of the dizzy, frozen and sleep effects spawned here; they are destroyed either by
	/// RemoveAllBuff or one at a time by the RemoveControlEffect methods.
	/// </summary>
	private List<Transform> control_effect_trans_list = new List<Transform>();
	#endregion

	/// <summary>
	/// Queue of buff effects, consumed from the front by CoroutinePlayBuffEffectList.
	/// </summary>
	private List<BDGeneralEffectId> m_to_play_buff_effect_list = new List<BDGeneralEffectId>();
	/// <summary>
	/// Keyed by display text, so the same text added twice gives one entry; ShowMergedHud shows
	/// every entry and then empties the dictionary.
	/// </summary>
	private Dictionary<string, BDHudType> m_merged_hud_content_dict = new Dictionary<string, BDHudType>();


	//材质闪烁
	private Renderer[] renders;

	//切换视角时是否在特写摄像机内
	public bool IsInFeatureCamera { get; set; }

	/// <summary>
	/// Bar fraction being displayed. UpdateHP and SetHP overwrite it, and ChangeHP adds signed
	/// deltas to it.
	/// </summary>
	private float m_hp_progress_bar_percent;

	private float victory_animation_clip_length;
	public string HitSound { get; set; } // 受击声音

	#region MonoBehaviour

	void Awake()
	{
		// Runs first. It may destroy child objects, so the later child lookups in Awake, such as
		// the BoxCollider search, see the pruned hierarchy.
		SetRealtimeShadow();

		m_ani = GetComponent<Animator>();
		Transform halfBodyPos = Util.GetTrans(transform,"top_socket");
		// The anchor is created under the socket's parent, not under the socket itself, and is
		// placed 0.2 units along the socket's up axis.
		m_top = new GameObject().transform; 
		m_top.name = "custom top";
		BattleSceneUtil.AddChild(halfBodyPos.parent.gameObject, m_top.gameObject);
		m_top.position = halfBodyPos.position + halfBodyPos.up * 0.2f;
        foot_front = new GameObject().transform;
        BattleSceneUtil.AddChild(gameObject, foot_front.gameObject);
        foot_front.position = transform.position + transform.forward * 1f;
    
		stomach =  Util.GetTrans(transform,"stomach_socket");
		
		// The selection halo is parented under the scene root rather than this character, so
		// Selected and PositionMoved must move it by hand, and OnDestroy has to destroy it
		// explicitly.
		GameObject halo_root = Util.GetTrans(BattleSceneUtil.GetSceneRoot(), "selected_halo_root").gameObject;
		GameObject eff = ResMgr.GetEffect("xuanzhong");
		JALVERIO.SetChild(halo_root, eff);
		m_plane = eff;
		Util.SetActive(m_plane, false);

		battle_ui_ctl = BattleSceneUtil.GetBattleUICtl();

		// Needs battle_ui_ctl from the line above, because the HUD root comes from its pool.
		InitHudTextCtl();

		// Read once here, using m_ani from earlier in Awake; Win relies on this value.
		victory_animation_clip_length = BattleSceneUtil.GetAnimationClipLength(m_ani, WarriorBattleSceneConst.ANIMATOR_STATE_VICTORY);

		// 战斗场景中需要关闭碰撞，否则影响UI事件响应
		BoxCollider box = GetComponentInChildren<BoxCollider>();
		// Destroy takes effect at the end of the frame, so the collider is gone from the next
		// frame on.
		Destroy(box);
	}

	void Start()
	{

	}
	#endregion

	public void PlayBuffEffectList()
	{
		// Unity cannot start a coroutine on an inactive object, so when inactive the queued ids
		// are dropped instead of being kept to play later.
		if (isActiveAndEnabled) {
			StopCoroutine (CoroutinePlayBuffEffectList ());
			StartCoroutine (CoroutinePlayBuffEffectList ());
		} else {
			m_to_play_buff_effect_list.Clear ();
		}
	}

	/// <summary>
	/// Plays the queued effects one by one, 0.5 seconds apart, and ends when the queue is empty. If
	/// an effect has a child named "buff", its local z is set to -1 for player cards and 1 for
	/// enemy cards.
	/// </summary>
	public IEnumerator CoroutinePlayBuffEffectList(){
		while (m_to_play_buff_effect_list.Count > 0) {
			BDGeneralEffectId eff_id = m_to_play_buff_effect_list [0];
			m_to_play_buff_effect_list.RemoveAt (0);
			Transform eff_trans = PlayGeneralEffect (eff_id, false);
			Transform buff_icon_trans = eff_trans.Find ("buff");
			if (buff_icon_trans != null) {
				Vector3 pos = buff_icon_trans.localPosition;
				pos.z = battleCharacterInfo.battle_info.is_player ? -1 : 1;
				buff_icon_trans.localPosition = pos;
			}
			yield return new WaitForSeconds (0.5f);
		}
	}

	///技能相关动画功能
	public IEnumerator UseSkill(Summoner defender, SkillShow skillShow, BattleGlobalData battleGlobalData)
	{
		// Cleared at the start of every skill, so flags left over from the previous skill cannot
		// end this loop early.
		skillEnd = false;
		go_back = false;
		m_defender = defender;
		m_skillShow = skillShow;
		
		//动画播放之前调整朝向
		transform.LookAt(defender.transform);
		// LookAt can tilt the model toward a lower or higher target; zeroing the x angle keeps
		// only the turn about the vertical axis.
		Vector3 angles = transform.localRotation.eulerAngles;
		angles.x = 0;
		transform.localRotation = Quaternion.Euler(angles);

		//播放动画
		Idle();
		// Waits one frame so the Idle state set just above is in effect before the skill trigger
		// is set.
		yield return null;
		m_ani.SetTrigger(m_skillShow.trigger);

		if(!string.IsNullOrEmpty(m_skillShow.cast_sound_effect))
		{
			SoundManager.Play(m_skillShow.cast_sound_effect, true);
		}

		// Polls once per frame. A skill with a move also waits for go_back, which GoBackCorountine
		// sets; a skill without one waits only for skillEnd. Both paths restore the initial
		// position and rotation and play Idle.
		while (true)
		{
			if(m_skillShow.move != null)
			{
				if(go_back && skillEnd)
				{
					ResetPositionAndRotation();
					break;
				}
			}
			else
			{
				if(skillEnd)
				{
					ResetPositionAndRotation();
					break;
				}
			}

			yield return null;
		}
	}
	
	/// <summary>
	/// 播关键效果
	/// </summary>
	public Transform PlayGeneralEffect(BDGeneralEffectId general_effect_id, bool is_reuse = false, float particle_scale = 1f, string name = null)
	{
		// Looks up the EffectInfo by the enum's integer value; returns null when none exists or
		// when PlayEffect gives nothing back.
		EffectInfo effect = SkillShowModel.GetGeneralEffectInfoById((int)general_effect_id);
		if (effect != null) {
			return PlayEffect (effect, is_reuse, particle_scale, name);
		}
		return null;
	}

	public void PlayGeneralEffectAsync(BDGeneralEffectId general_effect_id, bool is_reuse = false
		, string name = null, System.Action<Transform>load_callback = null)
	{
		EffectInfo effect = SkillShowModel.GetGeneralEffectInfoById ((int)general_effect_id);
		if (effect != null) {
			// Uses the card's base scale as the particle scale. The wrapper callback registers the
			// loaded particles with FeatureCameraParticleSystem during a close-up, so
			// FinishFeatureCamera can clear them later, and then forwards the object to the
			// caller.
			PlayEffectAsync (effect, is_reuse, battleCharacterInfo.base_info.scale, name, (Transform obj) => {
				if(IsInFeatureCamera)
				{
					FeatureCameraParticleSystem fc_ps = gameObject.GetComponent<FeatureCameraParticleSystem>();
					fc_ps.AddParticles(obj.gameObject);
				}
				if(load_callback != null)
				{
					load_callback.Invoke(obj);
				}
			});
		}
	}
	
	/// <summary>
	/// 按与目标的距离拉伸效果长度
	/// </summary>
	public Transform PlayEffect(EffectInfo effect_info, bool is_reuse = false, float particle_scale = 1f, string name = null)
	{
		if (effect_info == null) {
			return null;
		}
		// The EffectPlayer is given this transform as the effect's anchor; a null result is passed
		// on as null.
		Transform t = EffectPlayer.Instance.PlayEffect (effect_info, this.transform, is_reuse, particle_scale, name);
		if (t == null) {
			return null;
		}
		// Stretches the effect along local z to fit the distance to the target. For example, a
		// distance of 6 with original_length 3 gives a z scale of 2. A length of 0 or less skips
		// the stretch, which also avoids dividing by zero.
		if(effect_info.original_length > 0)
		{
			float d = Vector3.Distance(this.transform.position, m_defender.transform.position);
			float action_rate = d / effect_info.original_length;
			Vector3 t_scale = t.localScale;
			t_scale.z = action_rate;
			t.localScale = t_scale;
		}
		return t;
	}
	
	public void PlayEffectAsync(EffectInfo effect_info, bool is_reuse = false, float particle_scale = 1f
		,string name = null, System.Action<Transform>load_callback = null, System.Action<Transform>play_over_callback = null)
	{
		if (effect_info == null) {
			return;
		}
		EffectPlayer.Instance.PlayEffectAsync (effect_info, this.transform, is_reuse, particle_scale, name, load_callback, play_over_callback);
	}
	
	/// <summary>
	/// Reads m_skillShow, so it only works after UseSkill has set it. The loaded particles join the
	/// close-up particle set the same way as in PlayGeneralEffectAsync.
	/// </summary>
	public void PlayCastEffect()
	{
		if (m_skillShow.cast_effect != null)
		{
			PlayEffectAsync (m_skillShow.cast_effect, false, battleCharacterInfo.base_info.scale, null, (Transform obj) => {
				if(IsInFeatureCamera)
				{
					FeatureCameraParticleSystem fc_ps = gameObject.GetComponent<FeatureCameraParticleSystem>();
					fc_ps.AddParticles(obj.gameObject);
				}
			});
		}
	}
	
	public void CastMaximum()
	{
		FinishFeatureCamera ();
		// The cast sound plays only under the new sound setting; with the old setting this call
		// only ends the close-up.
		if (!string.IsNullOrEmpty (m_skillShow.cast_maximum_sound) && m_battleGlobalData.static_info.is_use_new_sound) {
			SoundManager.Play (m_skillShow.cast_maximum_sound, true);
		}
	}
    
	/// <summary>
	/// Clears the close-up particles and fires onCastEnd. CastMaximum, Attack and Move all call it,
	/// and each call fires onCastEnd again.
	/// </summary>
	private void FinishFeatureCamera()
	{
		FeatureCameraParticleSystem fc_ps = gameObject.GetComponent<FeatureCameraParticleSystem>();
		fc_ps.ClearParticles();
		onCastEnd();
	}

	public void PlayMoveEffect()
	{
		if (m_skillShow.move_effect != null)
		{
			PlayEffectAsync (m_skillShow.move_effect, false, battleCharacterInfo.base_info.scale, null, null, null);
		}
	}

	public void PlayAttackEffect()
	{
		if (m_skillShow.attack_effect != null)
		{
			PlayEffectAsync (m_skillShow.attack_effect, false, battleCharacterInfo.base_info.scale, null, null, null);
		}
	}
	
	public void Attack()
	{
		FinishFeatureCamera ();
		onAttack();
	}

	public void GoBack()
	{
		// go_back is set only after the skill's close_action_complete_delay, so UseSkill keeps
		// waiting through that delay.
		StartCoroutine(GoBackCorountine());
	}

	private IEnumerator GoBackCorountine()
	{
		yield return new WaitForSeconds(m_skillShow.close_action_complete_delay);
		go_back = true;
		onGoBack();
	}

	public void Move()
	{
		// Skills without move data do not move, and this returns before the close-up is ended.
		if (m_skillShow.move == null)
		{
			return;
		}

		FinishFeatureCamera ();

		// While paused, the time scale saved before the pause is used, so the speed changes below
		// are computed from the normal running speed and not from the paused value.
		float time_scale = BattleDisplayManager.instance.IsPaused ? BattleDisplayManager.instance.PausedBeforeTimeScale :  Time.timeScale;
		// Enemy moves only: the time scale is divided by move_time, so with a base of 1 and a
		// move_time of 2 the scene runs at 0.5.
		if(!battleCharacterInfo.battle_info.is_player)
		{
			BattleDisplayManager.instance.SetTimeScale(time_scale / m_battleGlobalData.static_info.move_time);
		}

		Vector3 move_dest = BattleSceneUtil.GetMoveDest(m_skillShow.move, this, m_defender, m_battleGlobalData.playerList, m_battleGlobalData.enemyList);
		AnimatorStateInfo ani_state_info = m_ani.GetCurrentAnimatorStateInfo(0);
		// Keeps only the unfinished part of the current animation loop. A normalizedTime of 1.3
		// leaves 0.3, so the tween lasts 70% of the clip length and the move ends with the clip.
		float rest_normalized_time = ani_state_info.normalizedTime - Mathf.Floor(ani_state_info.normalizedTime);
		float rest_length = ani_state_info.length * (1 - rest_normalized_time);
		// Maps the configured curve to a DOTween ease; any other value stays Linear.
		Ease ease = Ease.Linear;
		if(m_skillShow.move.move_curve == EnumMoveCurve.InOutCubic)
		{
			ease = Ease.InOutCubic;
		}
		else if(m_skillShow.move.move_curve == EnumMoveCurve.InCubic)
		{
			ease = Ease.InCubic;
		}
		else if(m_skillShow.move.move_curve == EnumMoveCurve.OutCubic)
		{
			ease = Ease.OutCubic;
		}
		// When the move finishes, an enemy's time scale becomes the base scale divided by
		// enemy_attack_time.
		transform.DOMove(move_dest, rest_length).SetEase(ease).OnComplete(() => {
			if(!battleCharacterInfo.battle_info.is_player)
			{
				BattleDisplayManager.instance.SetTimeScale(time_scale / m_battleGlobalData.static_info.enemy_attack_time);
			}//攻击动作时间到)
		});
	}

	public void Flash()
	{
		// Jumps straight to the same destination Move would tween to, with no ease and no time
		// scale change.
		Vector3 move_dest = BattleSceneUtil.GetMoveDest(m_skillShow.move, this, m_defender, m_battleGlobalData.playerList, m_battleGlobalData.enemyList);
		transform.position = move_dest;
	}

	public void ResetPositionAndRotation()
	{
		transform.position = initialPosition;
		transform.rotation = initialRotation;
		// Also resets the animator to Idle, so after a skill the character returns to its starting
		// pose.
		m_ani.Play(WarriorBattleSceneConst.ANIMATOR_STATE_IDLE);
	}

	public void Hitted(HittedInfo hittedInfo)
	{
		// A dizzy, sleeping or frozen character keeps its control pose; the HP change and text
		// below still apply.
		if (!is_sleep && !is_dizzy && !is_frozen)
		{
			if (m_ani.GetCurrentAnimatorStateInfo(0).IsName(WarriorBattleSceneConst.ANIMATOR_STATE_IDLE)){
				m_ani.SetTrigger(WarriorBattleSceneConst.ANIMATOR_STATE_HITTED_TRIGGER);
			}
			else{
				// When not idle, the character is put into Idle first, so the trigger is set from
				// the idle state in both branches.
				Idle();
				m_ani.SetTrigger(WarriorBattleSceneConst.ANIMATOR_STATE_HITTED_TRIGGER);
			}	
		}

		// Negative values are damage. Only negative values show a number and a red flash, but
		// every value moves the bar.
		ChangeHP(hittedInfo.hurt);
		if (hittedInfo.hurt < 0) {
			SetRed ();
			ShowDamageValue (Mathf.Abs (hittedInfo.hurt).ToString ());
		}

		// Critical and strong hits shake the camera when enabled, with the critical shake larger
		// (0.4 against 0.3). The attacker's property selects the effect, and any property other
		// than Wind, Fire or Null uses the Water variant.
		if (hittedInfo.attackType == EnumBSMAttackEffect.Critical)
		{

			ShowDamageType(BattleSceneUtil.GetLabelById(EnumLabelId.CriticalStrike));

			if(m_battleGlobalData.static_info.is_camera_shake){
				CameraShake cs = BattleSceneUtil.sceneCamera.GetComponent<CameraShake>();
				cs.Shake(0.4f, new Vector3(0, 0.4f, 0.15f), 30);
			}
			
			if(!m_battleGlobalData.static_info.is_use_new_sound){
				// Random.Range with int bounds excludes the upper bound, so any index of the clip
				// array can be picked.
				SoundManager.Play(BDMusic.HitCriticalMusics[UnityEngine.Random.Range(0, BDMusic.HitCriticalMusics.Length)], true);
			}
			
			if (hittedInfo.attacker_property == BSMCardProperty.Wind)
			{
				PlayGeneralEffectAsync(BDGeneralEffectId.CriticalHittedWind, true);
			}
			else if (hittedInfo.attacker_property == BSMCardProperty.Fire)
			{
				PlayGeneralEffectAsync(BDGeneralEffectId.CriticalHittedFire, true);
			}
			else if (hittedInfo.attacker_property == BSMCardProperty.Null)
			{
				PlayGeneralEffectAsync(BDGeneralEffectId.CriticalHittedNoneProperty, true);
			}
			else
			{
				PlayGeneralEffectAsync(BDGeneralEffectId.CriticalHittedWater, true);
			}
		}
		else if (hittedInfo.attackType == EnumBSMAttackEffect.NoHit)
		{

			ShowDamageType(BattleSceneUtil.GetLabelById(EnumLabelId.NotHit));
			if(!m_battleGlobalData.static_info.is_use_new_sound){
				SoundManager.Play(BDMusic.HitMissMusics[UnityEngine.Random.Range(0, BDMusic.HitMissMusics.Length)], true);
			}
		}
		else if (hittedInfo.attackType == EnumBSMAttackEffect.Strong)
		{
			if(m_battleGlobalData.static_info.is_camera_shake){
				CameraShake cs = BattleSceneUtil.sceneCamera.GetComponent<CameraShake>();
				cs.Shake(0.3f, new Vector3(0, 0.3f, 0.1f), 30);
			}
			ShowDamageType(BattleSceneUtil.GetLabelById(EnumLabelId.StrongStrike));
			if(!m_battleGlobalData.static_info.is_use_new_sound){
				SoundManager.Play(BDMusic.HitPowerMusics[UnityEngine.Random.Range(0, BDMusic.HitPowerMusics.Length)], true);
			}
			if (hittedInfo.attacker_property == BSMCardProperty.Wind)
			{
				PlayGeneralEffectAsync(BDGeneralEffectId.PowerHittedWind, true);
			}
			else if (hittedInfo.attacker_property == BSMCardProperty.Fire)
			{
				PlayGeneralEffectAsync(BDGeneralEffectId.PowerHittedFire, true);
			}
			else if (hittedInfo.attacker_property == BSMCardProperty.Null)
			{
				PlayGeneralEffectAsync(BDGeneralEffectId.PowerHittedNoneProperty, true);
			}
			else
			{
				PlayGeneralEffectAsync(BDGeneralEffectId.PowerHittedWater, true);
			}
		}
		else if (hittedInfo.attackType == EnumBSMAttackEffect.Normal)
		{
			if(!m_battleGlobalData.static_info.is_use_new_sound){
				SoundManager.Play(BDMusic.HitNormalMusics[UnityEngine.Random.Range(0, BDMusic.HitNormalMusics.Length)], true);
			}
			if (hittedInfo.attacker_property == BSMCardProperty.Wind)
			{
				PlayGeneralEffectAsync(BDGeneralEffectId.NormalHittedWind, true);
			}
			else if (hittedInfo.attacker_property == BSMCardProperty.Fire)
			{
				PlayGeneralEffectAsync(BDGeneralEffectId.NormalHittedFire, true);
			}
			else if (hittedInfo.attacker_property == BSMCardProperty.Null)
			{
				PlayGeneralEffectAsync(BDGeneralEffectId.NormalHittedNoneProperty, true);
			}
			else
			{
				PlayGeneralEffectAsync(BDGeneralEffectId.NormalHittedWater, true);
			}
		}

		// The per-character hit sound plays after the legacy sound branches above; it only sounds
		// under the new sound setting.
		PlayHitSound();
	}

	public void Cured(HittedInfo curedInfo)
	{
		ChangeHP(curedInfo.hurt);
		// The label and amount are shown for any value, even zero or a negative one, but the heal
		// effect plays only for a positive amount.
		ShowCuredValue(BattleSceneUtil.GetLabelById(EnumLabelId.Heal) + " " +  curedInfo.hurt.ToString());
		if (curedInfo.hurt > 0) {
			PlayGeneralEffectAsync (BDGeneralEffectId.BuffAddHP);
		}

		PlayHitSound();
	}
    ///死亡
    public void Die()
	{
		// Non-immediate, so the model fades over 0.24 seconds and is then deactivated.
		SetTransparency(SummonerTranparency.Transparent, false);

		SetNoRed ();

		if (statusView) {
			statusView.ClearAllBuff();
		}

		// Redraws the speed bar from the current progress at once, without a tween.
		UpdateAttackSpeedProgress(false);
        
		is_die = true;
        
		// Mana stones drop only for enemy cards, and only when dropping is enabled.
		if(!battleCharacterInfo.battle_info.is_player && m_battleGlobalData.static_info.is_drop_mana_stone)
		{
			DropTreasure();
		}

		//如果主将死亡, 解除合体
		BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;
		if (dungeon_info.selected_converged_card != null && dungeon_info.selected_converged_card.base_info.id == battleCharacterInfo.base_info.id) {
			dungeon_info.selected_converged_card = null;
			CancelConverged();
		}
	}
    /// 灵魂护盾
    public void SoulProtected()
	{
		StopCoroutine (CoroutineSoulProtected ());
		StartCoroutine (CoroutineSoulProtected ());
	}

	/// <summary>
	/// Marks the character dead and fades it out over 0.48 seconds. It then shows the shield name,
	/// waits another 0.48 seconds, refreshes the HP bar with a tween and fades back in. Passing the
	/// private float overload of SetTransparency to DOTween.To makes it the tween's setter, running
	/// from 1 to 0 and back from 0 to 1.
	/// </summary>
	IEnumerator CoroutineSoulProtected()
	{
		SetNoRed ();
		if (statusView) {
			statusView.ClearAllBuff ();
		}
		UpdateAttackSpeedProgress (false);
		is_die = true;
		yield return DOTween.To(SetTransparency, 1, 0, 0.48f).WaitForCompletion();
		ShowBuffName(DocmData.GetSkillEffectNameById(15));
		yield return new WaitForSeconds(0.48f);
		UpdateHP (true);
		yield return DOTween.To(SetTransparency, 0, 1, 0.48f).WaitForCompletion();
	}

	public void Resurgence()
	{
		// Only clears the death flag and fades in at once; the HP bar is left for other calls to
		// update.
		is_die = false;
		SetTransparency(SummonerTranparency.Opacity);
	}

	
	public enum SummonerTranparency
	{
		Transparent,
		Semi_Transparent,
		Opacity,	
	}
	
	/// <summary>
	/// The object is activated first so that renderers and coroutines work even when it is
	/// currently hidden. Transparent maps to alpha 0, Semi_Transparent to 0.5 and Opacity to 1.
	/// Transparent ends by deactivating the object and hiding the halo; Opacity shows the halo
	/// again; Semi_Transparent changes neither.
	/// </summary>
	public void SetTransparency(SummonerTranparency t, bool immediate = true)
	{
		gameObject.SetActive (true);//armature,effect用
		
		float alpha = 0;
		switch (t) {
		case SummonerTranparency.Transparent:
			alpha = 0;
			break;
		case SummonerTranparency.Semi_Transparent:
			alpha = 0.5f;
			break;
		case SummonerTranparency.Opacity:
			alpha = 1;
			break;
		default:
			break;
		}
		if (immediate) {
			SetTransparency(alpha);
			if (t == SummonerTranparency.Transparent) {
				gameObject.SetActive (false);
				if (m_is_converged) {
					GameObject halo = GetConvergedHalo ();
					halo.SetActive (false);
				}
			} else if (t == SummonerTranparency.Opacity) {
				if (m_is_converged) {
					GameObject halo = GetConvergedHalo ();
					halo.SetActive (true);
				}
			}
		} else {
			// Same end actions as the immediate branch, run by the callback after a 0.24-second
			// fade.
			StartCoroutine(GradualSetTransparency(0.24f, alpha, () => {
				if (t == SummonerTranparency.Transparent)
				{
					gameObject.SetActive (false);
					if (m_is_converged) {
						GameObject halo = GetConvergedHalo ();
						halo.SetActive (false);
					}
				}
				else if (t == SummonerTranparency.Opacity)
				{
					if (m_is_converged) {
						GameObject halo = GetConvergedHalo ();
						halo.SetActive (true);
					}
				}
			}));

		}

	}
	
	IEnumerator GradualSetTransparency(float duration, float target_alpha, System.Action callback)
	{
		// Starts from the first cached renderer's current opacity, so it needs
		// CacheRendererComponents to have found at least one renderer.
		float now_alpha = renders[0].material.GetFloat("_Opacity");
		float start_time = Time.time;
		float elapse = 0;
		// Uses Time.time, which is scaled time. The percent is clamped so the last step lands
		// exactly on the target: fading from 1 to 0 over 0.24 seconds gives 0.5 after 0.12
		// seconds.
		while (elapse < duration) {
			elapse = Time.time - start_time;
			float percent = elapse / duration;
            percent = Mathf.Clamp01(percent);
			float alpha = Mathf.Lerp(now_alpha, target_alpha, percent);
			SetTransparency (alpha);
			yield return null;
		}
		callback.Invoke ();
	}
		
	private void SetTransparency(float alpha)
	{
		if (statusView) {
			// The status widget fades together with the model.
			statusView.GetComponent<UIWidget> ().alpha = alpha;
		}
		//armature,effect用
		SetRendersTransparency (renders, alpha);
	}
    
	private void SetRendersTransparency(Renderer[] renders, float transparency)
	{
		foreach (var r in renders) {
			// Renderers destroyed since caching are skipped. Reading r.material gives each
			// renderer its own material instance, so the change does not reach other objects that
			// share the asset.
			if (r != null && !r.Equals (null)) {
				Material mat = r.material;
				if (mat != null && !mat.Equals (null)) {
					mat.SetFloat ("_Opacity", transparency);
				}
			}
		}
	}
	
	public void Selected()
	{
		// Placed on the ground plane (y = 0) directly below the character.
		m_plane.transform.position = new Vector3 (transform.position.x, 0, transform.position.z);
		Util.SetActive(m_plane, true);
	}

	public void UnSelected()
	{
		Util.SetActive(m_plane, false);
	}
	
	/// <summary>
	/// Skinned renderers come first, followed by mesh renderers. For example, 2 skinned and 3 mesh
	/// renderers give 5 entries, with the mesh renderers starting at index 2.
	/// </summary>
	public void CacheRendererComponents ()
	{
		SkinnedMeshRenderer[] skinned_mesh_renders = gameObject.GetComponentsInChildren<SkinnedMeshRenderer> ();
		MeshRenderer[] mesh_renders = gameObject.GetComponentsInChildren<MeshRenderer> ();
		int length = (skinned_mesh_renders != null ? skinned_mesh_renders.Length : 0) + (mesh_renders != null ? mesh_renders.Length : 0);
		renders = new Renderer[length];
		int i = 0;
		if (skinned_mesh_renders != null) 
		{
			skinned_mesh_renders.CopyTo (renders, i);
			i = skinned_mesh_renders.Length;
		}
		if (mesh_renders != null) 
		{
			mesh_renders.CopyTo (renders, i);
		}
	}

	public void InitInfoContainer()
	{
		// A widget from the pool is reused when one is free; otherwise the prefab is loaded, and
		// statusView is assigned inside the load callback.
		Transform uiInfo = battle_ui_ctl.GetFreeSummonerStatusWidget();
		if (uiInfo == null) {
			//Load UI Info
			Camera uiCamera = BattleSceneUtil.uiCamera;
			Camera gameCamera = BattleSceneUtil.sceneCamera;
			Transform parent = Util.GetTrans(BattleSceneUtil.GetSceneRoot().Find("UI Root"), "summoner_status_root");
			Transform uiContainer = parent;
			ResMgr.LoadObject (INFO_CONTAINER_PREFAB_PATH, (obj)=>{
				GameObject infoContainer = UnityEngine.GameObject.Instantiate((GameObject)obj);
				// The prefab's scale is saved before parenting and restored afterward, so it
				// survives AddChild.
				Vector3 scale = infoContainer.transform.localScale;
				BattleSceneUtil.AddChild (uiContainer.gameObject, infoContainer);
				infoContainer.transform.localScale = scale;

				UIFollowTarget uft = infoContainer.AddComponent<UIFollowTarget>();
				uft.uiCamera = uiCamera;
				uft.gameCamera = gameCamera;
				uft.target = m_top;

				statusView = infoContainer.GetComponent<SummonerBattleStatus>();
			});
		}
		else{
			// A reused widget may have been faded out or had parts hidden by an earlier user, so
			// its alpha, follow target and both child sections are reset.
			UIWidget widget = uiInfo.GetComponent<UIWidget>();
			widget.alpha = 1;

			UIFollowTarget uft = uiInfo.GetComponent<UIFollowTarget>();
			uft.target = m_top;
			uft.enabled = true;

			SummonerBattleStatus sbs = uiInfo.GetComponent<SummonerBattleStatus>();
			statusView = sbs;

			statusView.transform.Find("container/buff_root").gameObject.SetActive(true);
			statusView.transform.Find("container/status_bar").gameObject.SetActive(true);
		}

		// The shared boss UI shows this card's buffs and bars, so the per-character ones are
		// hidden.
		if (battleCharacterInfo.battle_info.is_boss && m_battleGlobalData.is_show_boss_ui) {
			statusView.transform.Find("container/buff_root").gameObject.SetActive(false);
			statusView.transform.Find("container/status_bar").gameObject.SetActive(false);
		}
	}

	private void InitHudTextCtl()
	{
		// Same pooling pattern as InitInfoContainer, except the HUD text follows the stomach
		// socket.
		Transform hud_root = battle_ui_ctl.GetFreeHudTextRoot();
		if (hud_root == null) {
			//Load UI Info
			Camera uiCamera = BattleSceneUtil.uiCamera;
			Transform parent = Util.GetTrans(BattleSceneUtil.GetSceneRoot().Find("UI Root"), "hud_text_root");
			Camera gameCamera = BattleSceneUtil.sceneCamera;
			
			Transform uiContainer = parent;
			ResMgr.LoadObject (HUD_PREFAB_PATH, (obj)=>{	
				GameObject root = BattleSceneUtil.AddChild (uiContainer.gameObject, UnityEngine.GameObject.Instantiate((GameObject)obj));
				UIFollowTarget uft = root.AddComponent<UIFollowTarget>();
				uft.uiCamera = uiCamera;
				uft.gameCamera = gameCamera;
				uft.target = this.stomach;
				hud_text_ctl = root.GetComponent<HudTextController>();
			});
		}
		else{
			UIFollowTarget uft = hud_root.GetComponent<UIFollowTarget>();
			uft.target = this.stomach;
			uft.enabled = true;
			
			hud_text_ctl = hud_root.GetComponent<HudTextController>();
		}
	}

	public void UpdateHP(bool need_tween)
	{
		// Multiplying by 1f forces float division, so 300 of 1200 HP gives 0.25.
		float percent = battleCharacterInfo.battle_info.current_hp * 1f / battleCharacterInfo.battle_info.hp;
		m_hp_progress_bar_percent = percent;
		if(battleCharacterInfo.battle_info.is_boss && m_battleGlobalData.is_show_boss_ui)
		{
			BattleSceneUtil.SetBossHPProgressBar(percent, need_tween, false);
		}
		else
		{
			if(need_tween)
			{
				statusView.TweenBloodProgressBar(percent, WarriorBattleSceneConst.BLOOD_PROGRESS_BAR_TWEEN_TIME, Ease.OutQuart);
			}
			else
			{
				statusView.hpPercent = percent;
			}
		}
	}

	public void SetHP(float value)
	{
		// Sets the bar to an absolute fraction with no tween, and keeps ChangeHP's running value
		// in step.
		m_hp_progress_bar_percent = value;
		if(battleCharacterInfo.battle_info.is_boss && m_battleGlobalData.is_show_boss_ui)
		{
			BattleSceneUtil.SetBossHPProgressBar(value, false, false);
		}
		else
		{
			statusView.hpPercent = value;
		}
	}

	public void ChangeHP(int hp)
	{
		// The running value is capped at 1 before the delta is added. For example, a bar at 0.8
		// plus a change of -200 on 1000 max HP gives 0.6.
		if (m_hp_progress_bar_percent > 1) {
			m_hp_progress_bar_percent = 1f;
		}

		float percent = hp * 1f / battleCharacterInfo.battle_info.hp;
		m_hp_progress_bar_percent += percent;
		if(battleCharacterInfo.battle_info.is_boss && m_battleGlobalData.is_show_boss_ui)
		{
			// The last argument tells the boss bar whether this change is a loss.
			BattleSceneUtil.SetBossHPProgressBar(m_hp_progress_bar_percent, true, hp < 0);
		}
		else
		{
			statusView.TweenBloodProgressBar (m_hp_progress_bar_percent, WarriorBattleSceneConst.BLOOD_PROGRESS_BAR_TWEEN_TIME, Ease.OutQuart);	
		}
	}

	public void UpdateLevel()
	{
		if (statusView)
		{
			statusView.level = battleCharacterInfo.base_info.lv;
		}
	}

	public void UpdateNature()
	{
		if (statusView)
		{
			statusView.SetNature(battleCharacterInfo.base_info.property_id);
		}
	}

	public void SetUIDepth(int index)
	{
		// Depth steps of 50 per index; index 3 gives 150.
		if (statusView)
			statusView.SetDepth (index * 50);
	}

	public void UpdateAttackSpeedProgress(bool need_tween = false)
	{
		int attack_distance = BattleStateManager.GetInstance().DungeonInfo.static_info.attack_bar_length;
		// Not clamped here; 750 progress on a bar length of 1000 gives 0.75.
		// UpdateSpeedBarWithAnimation caps it at 1.
		float percent = battleCharacterInfo.battle_info.current_speed_progress * 1f / attack_distance;
		if (battleCharacterInfo.battle_info.is_boss && m_battleGlobalData.is_show_boss_ui) {
			BattleSceneUtil.SetBossSpeedProgressBar(percent, need_tween);
		} else {
			if (need_tween) {
				statusView.TweenSpeedProgressBar (percent, WarriorBattleSceneConst.SPEED_PROGRESS_BAR_TWEEN_TIME, Ease.OutQuart);
			} else {
				statusView.speedProgressPercent = percent;
			}
		}
	}

	public void SetSpeedProgress(float value)
	{
		if (battleCharacterInfo.battle_info.is_boss && m_battleGlobalData.is_show_boss_ui) {
			BattleSceneUtil.SetBossSpeedProgressBar (value, false);
		} else {
			statusView.speedProgressPercent = value;
		}
	}
	
	public void ShowSkillName(BSMSkill skill)
	{
		// These HUD methods forward straight to hud_text_ctl, which InitHudTextCtl may only assign
		// inside a load callback.
		hud_text_ctl.ShowSkillName(skill);
	}
	
	public void ShowCuredValue(string text)
	{
		hud_text_ctl.ShowCuredValue(text);
	}

	public void ShowBuffName(string text)
	{
		hud_text_ctl.ShowBuffName(text);
	}

	public void ShowDamageValue(string text)
	{
		hud_text_ctl.ShowDamageValue(text);
	}
	
	public void ShowDebuffName(string text)
	{
		hud_text_ctl.ShowDebuffName(text);
	}

	public void ShowDamageType(string text)
	{
		hud_text_ctl.ShowDamageType(text);
	}

	void OnDestroy()
	{
		// Returns the status widget and HUD root to the pool for the next character. The selection
		// halo is not a child of this object, so it has to be destroyed here.
		if(statusView)
		{
			battle_ui_ctl.FreeSummonerStatusWidget(statusView);
		}
		battle_ui_ctl.FreeHudTextRoot(hud_text_ctl);

		Destroy (m_plane);
	}
    
    #region 用于special script时可替换
    /// <summary>
    /// 替代Destroy
    /// </summary>
    public void Hide()
    {
		// Immediate, so the object is deactivated in the same call.
		SetTransparency (SummonerTranparency.Transparent);
    }
	
    /// <summary>
    /// 用于死亡召唤师，弹入
    /// </summary>
    public void Show()
    {
		// A dead character stays hidden.
		if (!is_die) {
			SetTransparency (SummonerTranparency.Opacity);
		}
    }
	
	private void DropTreasure()
	{
		// The same config index picks both the random drop count and the display entry in
		// ManaStonePickDisplayNum; the drop lands on the ground under the character.
		int manastone_drop_config_index = m_battleGlobalData.static_info.mana_stone_drop_config_index;
		int manastone_drop_num = BattleSceneUtil.RandomManaStoneDropNum(manastone_drop_config_index);
		Vector3 contrl_location = transform.position;
		contrl_location.y = 0;
		BattleSceneUtil.GetDropManager().Drop(manastone_drop_num, WarriorBattleSceneConst.ManaStonePickDisplayNum[manastone_drop_config_index], contrl_location);
	}
    #endregion
    #region 召唤师移动
    /// <summary>
    /// 角色移动
    /// </summary>
    public void Walk()
    {
		m_ani.Play("Walk");
    }

    /// <summary>
    /// 角色静止
    /// </summary>
    public void Idle()
    {
		m_ani.Play (WarriorBattleSceneConst.ANIMATOR_STATE_IDLE);
    }
    #endregion

	public void AddBuff(BSMBuffBase buff)
	{
		if(battleCharacterInfo.battle_info.is_boss && m_battleGlobalData.is_show_boss_ui)
		{
			BattleSceneUtil.AddBossBuff(buff);
		}
		else
		{
			statusView.AddBuff(buff);
		}

		PlayAddBuffEffect (buff);
	}

	/// <summary>
	/// Effect ids 111, 110 and 108 set the dizzy, frozen and sleep flags. Their effects are named
	/// "effect_" plus the buff id so RemoveBuff can find them by name. Every other listed id is
	/// only queued, and appears after PlayBuffEffectList runs. Ids not listed do nothing.
	/// </summary>
	private void PlayAddBuffEffect(BSMBuffBase buff){
		switch (buff.effect_id) {
		case 111:
			is_dizzy = true;
			Transform dizzy_effect_trans = PlayGeneralEffect(BDGeneralEffectId.BuffDizzy, false, 1f, "effect_" + buff.buff_id);
			if (dizzy_effect_trans) {
				control_effect_trans_list.Add (dizzy_effect_trans);
			}
			// Dizzy and sleep share a pose played from the start and turn the model grey; frozen
			// plays its pose from normalized time 0.5 and stays in colour.
			m_ani.Play (WarriorBattleSceneConst.ANIMATOR_STATE_DIZZY_OR_SLEEP, 0, 0f);
			SetGrey(true);
			break;
		case 110:
			is_frozen = true;
			Transform freeze_effect_trans = PlayGeneralEffect(BDGeneralEffectId.BuffFrozen, false, 1f, "effect_" + buff.buff_id);
			if (freeze_effect_trans) {
				control_effect_trans_list.Add (freeze_effect_trans);
			}
			m_ani.Play (WarriorBattleSceneConst.ANIMATOR_STATE_FROZEN, 0, 0.5f);
			break;
		case 108:
			is_sleep = true;
			Transform sleep_effect_trans = PlayGeneralEffect(BDGeneralEffectId.BuffSleep, false, 1f, "effect_" + buff.buff_id);
			if (sleep_effect_trans) {
				control_effect_trans_list.Add (sleep_effect_trans);
			}
			m_ani.Play (WarriorBattleSceneConst.ANIMATOR_STATE_DIZZY_OR_SLEEP, 0, 0f);
			SetGrey (true);
			break;
		case 2:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffAddDefense);
			break;
		case 1:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffAddAttack);
			break;
		case 103:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffDecreaseDefense);
			break;
		case 5:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffAddSpeed);
			break;
		case 10:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffUnbeatable);
			break;
		case 107:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffTaunt);
			break;
		case 7:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffHitBack);
			break;
		case 3:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffAddCriticalRate);
			break;
		case 102:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffDecreaseAtk);
			break;
		case 104:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffDecreaseSpeed);
			break;
		case 123:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffForbidHeal);
			break;
		case 9:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffImmune);
			break;
		case 101:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffNoHit);
			break;
		case 14:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffShareDamage);
			break;
		// These five ids all share the shield effect.
		case 12:
		case 16:
		case 217:
		case 225:
		case 250:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffShield);
			break;
		case 23:
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffBless);
			break;
		default:
			break;
		}
	}

	public void RemoveAllBuff()
	{
		is_dizzy = false;
		is_frozen = false;
		is_sleep = false;
		SetGrey (false);
		if (battleCharacterInfo.battle_info.is_boss && m_battleGlobalData.is_show_boss_ui) {
			BattleSceneUtil.RemoveAllBossBuff();
		} else {
			statusView.ClearAllBuff();
		}
		// Destroys every control effect still tracked, and empties the list so no destroyed
		// transform stays in it.
		foreach (Transform t in control_effect_trans_list) {
			Destroy(t.gameObject);
		}
		control_effect_trans_list.Clear ();
	}


	public void RemoveBuff(BSMBuffBase buff, bool is_play_effect = true)
	{
		if(battleCharacterInfo.battle_info.is_boss && m_battleGlobalData.is_show_boss_ui)
		{
			BattleSceneUtil.RemoveBossBuff(buff);	
		}
		else
		{
			statusView.RemoveBuff(buff);
		}
		
		// Only control buffs have a lasting effect to remove. It is looked up by name under the
		// scene root; when none is found the method logs and returns before clearing the flag.
		if (buff.effect_id == 111 || buff.effect_id == 110 || buff.effect_id == 108)
		{
			Transform effect = Util.GetTrans(BattleSceneUtil.GetSceneRoot (), "effect_" + buff.buff_id);
			if (effect == null)
			{
				Debug.LogError("buff effect is null");
				return;
			}
			
			if (buff.effect_id == 111)
			{
				is_dizzy = false;
				SetGrey (false);
			}
			if (buff.effect_id == 110)
			{
				is_frozen = false;
			}
			if (buff.effect_id == 108)
			{
				is_sleep = false;
				SetGrey (false);
			}

			// With animation, the effect is destroyed after a 0.6-second delay; otherwise at once.
			if (is_play_effect) {
				StartCoroutine (RemoveControlEffectWithAnimation (effect));
			} else {
				RemoveControlEffectImmediately(effect);
			}
		}
	}

	public void TakeEffectBuff(EnumBSMBuffType buff_type, int value)
	{
		// The display text comes from the buff type's integer id. Damage-like cases show the
		// value, lower the bar and flash red; heal-like cases raise the bar.
		string text = DocmData.GetSkillEffectNameById((int)buff_type);
		switch (buff_type)
		{
			case EnumBSMBuffType.BSMBuffTypeContinueHurt:
				ShowDebuffName(text + " " + value);
				ChangeHP(-value);
				SetRed ();
				break;
			case EnumBSMBuffType.BSMBuffTypeForget:
				//文字
				ShowDebuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeForbidHeal:
				//文字
				ShowDebuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeSuckBlood:
				ShowCuredValue(text + " " + value);
				ChangeHP(value);
				break;
			case EnumBSMBuffType.BSMBuffTypeAddAttackBar://atk_add_bar
			case EnumBSMBuffType.BSMBuffTypeAddEnergy://ene_add_num
			// No text for these two, only a queued effect.
			m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffAddSpeedBar);
				break;
			case EnumBSMBuffType.BSMBuffTypeDecreaseEnergy:
				ShowDebuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeSuckEnergy:
				//文字
				if (!m_merged_hud_content_dict.ContainsKey (text)) {
					m_merged_hud_content_dict.Add (text, BDHudType.Buff);
				}
				break;
			case EnumBSMBuffType.BSMBuffTypeImmune:
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeUnbeatable:
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeRemoveDebuff:
				ShowBuffName(text);
				m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffRemoveDebuff);
				break;
			case EnumBSMBuffType.BSMBuffTypeBlessing:
				ShowBuffName(text);
				ChangeHP(value);
				break;
			case EnumBSMBuffType.BSMBuffTypeAddPassiveCriticalRate:
				ShowBuffName(text);
				m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffAddCriticalResist);
				break;
            
			case EnumBSMBuffType.BSMBuffTypeContinueRound:
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeImmuneControlled:
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeSkillNoCD:
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeBomb:
				m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffBomb);
				ShowDebuffName(text + " " + value);
				ChangeHP(-value);
				SetRed ();
				break;
			case EnumBSMBuffType.BSMBuffTypeForbidAddBuff:
				ShowDebuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeCardLevelShield:
			case EnumBSMBuffType.BSMBuffTypeCurrentHPShield:
			case EnumBSMBuffType.BSMBuffTypeExtraCureShield:
			case EnumBSMBuffType.BSMBuffTypeShield:
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeRuneShield:
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeShareDamage:
				ShowBuffName(text);
				if (value > 0) {
					ShowDamageValue (value.ToString ());
					ChangeHP(-value);
					SetRed ();
				}
				break;
			case EnumBSMBuffType.BSMBuffTypeReflectDamage:
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeBalanceHP:
				ShowBuffName(text);
				ChangeHP(value);
				break;
			case EnumBSMBuffType.BSMBuffTypeEqualHPPercent:
				ShowBuffName(text);
				ChangeHP(value);
				break;
			case EnumBSMBuffType.BSMBuffTypeEqualAttackBar:
				ShowBuffName(text);
				// Sets the speed bar to an absolute fraction; 500 on a bar length of 1000 gives
				// 0.5.
				SetSpeedProgress(value * 1f / BattleStateManager.GetInstance().DungeonInfo.static_info.attack_bar_length);
				break;
			case EnumBSMBuffType.BSMBuffTypeSpeedNotGreaterThanGiver:
				//文字
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeAddAttackWhenAttacked:
				//文字
				ShowBuffName(text + " x " + value);
				break;
			case EnumBSMBuffType.BSMBuffTypeTransferDebuff:
				//文字
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeAddAttackBarByDizzyCount:
				ShowBuffName(text);
				SetSpeedProgress(value * 1f / BattleStateManager.GetInstance().DungeonInfo.static_info.attack_bar_length);
				break;
			case EnumBSMBuffType.BSMBuffTypeSufferDamageButLessThanCurHP:
				ShowBuffName(text);
				ShowDamageValue(value.ToString());
				ChangeHP(-value);
				SetRed ();
				break;
			case EnumBSMBuffType.BSMBuffTypeRemoveDebuffExcludeControlled:
				ShowBuffName(text);
				m_to_play_buff_effect_list.Add(BDGeneralEffectId.BuffRemoveDebuff);
				break;
			case EnumBSMBuffType.BSMBuffTypeImmuneDecreaseSpeed:
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeRemoveBuffAndRecoverHP:
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeRandomAddOneBuff:
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeMustAddCDTime:
			case EnumBSMBuffType.BSMBuffTypeAddCDTime:
				ShowBuffName(text);
				break;
			case EnumBSMBuffType.BSMBuffTypeAddBuffDuration:
			case EnumBSMBuffType.BSMBuffTypeDecreaseDebuffDuration:
				ShowBuffName(text);
				// Refreshes the display of every buff on the card, because durations changed.
				foreach (BSMBuffBase b in battleCharacterInfo.battle_info.buff_list) {
					if (battleCharacterInfo.battle_info.is_boss && m_battleGlobalData.is_show_boss_ui) {
						BattleSceneUtil.UpdateBossBuff (b);
					} else {
						statusView.UpdateBuff (b);
					}
				}
				break;
			case EnumBSMBuffType.BSMBuffTypeSufferDamageByBuffGiver:
				ShowBuffName(text);
				ShowDamageValue(value.ToString());
				ChangeHP(-value);
				SetRed ();
				break;
			case EnumBSMBuffType.BSMBuffTypeSetTargetHPPercent:
				ShowBuffName(text);
				// The number is shown without its sign, but the signed value goes to ChangeHP, so
				// a negative value lowers the bar.
				ShowDamageValue(Mathf.Abs(value).ToString());
				ChangeHP(value);
				SetRed ();
				break;
			default:
				break;

		}
	}

	public void ResistEffect()
	{
		ShowBuffName(BattleSceneUtil.GetLabelById(EnumLabelId.Resist));
	}

	public void DamageDisplay(int damage_value)
	{
		// A value of zero or less shows no number, but the bar change and red flash still happen.
		if (damage_value > 0) {
			ShowDamageValue(damage_value.ToString());
		}
		ChangeHP (-damage_value);
		SetRed ();
	}

	private IEnumerator RemoveControlEffectWithAnimation(Transform effect)
	{
		PlayGeneralEffectAsync(BDGeneralEffectId.BuffControlRemoved);
		yield return new WaitForSeconds(0.6f);
		control_effect_trans_list.Remove (effect);
		Destroy(effect.gameObject);
		
		// The hit trigger is cleared so a hit received during the control pose does not play once
		// the pose ends.
		m_ani.ResetTrigger(WarriorBattleSceneConst.ANIMATOR_STATE_HITTED_TRIGGER);
		UpdateAnimatorState ();
	}

	private void RemoveControlEffectImmediately(Transform effect){
		control_effect_trans_list.Remove (effect);
		Destroy(effect.gameObject);

		m_ani.ResetTrigger(WarriorBattleSceneConst.ANIMATOR_STATE_HITTED_TRIGGER);
		UpdateAnimatorState ();
	}

	/// <summary>
	/// Frozen wins over dizzy and sleep. With no control flag left, Idle is played only if a
	/// control pose is still showing, so other animations are not cut off.
	/// </summary>
	private void UpdateAnimatorState()
	{
		if (is_frozen) {
			m_ani.Play(WarriorBattleSceneConst.ANIMATOR_STATE_FROZEN, 0, 0.5f);
		}
		else if (is_dizzy || is_sleep) {
			m_ani.Play(WarriorBattleSceneConst.ANIMATOR_STATE_DIZZY_OR_SLEEP);
		}
		else {
			AnimatorStateInfo current_state = m_ani.GetCurrentAnimatorStateInfo(0);
			if (current_state.IsName(WarriorBattleSceneConst.ANIMATOR_STATE_FROZEN) || 
				current_state.IsName(WarriorBattleSceneConst.ANIMATOR_STATE_DIZZY_OR_SLEEP)){
				Idle ();
			}
		}
	}

	public void SetBrightness(float model_brightness)
	{
		foreach(Renderer r in renders)
		{
			if(r != null && !r.Equals(null))
			{

				Material mat = r.material;
				mat.SetFloat(WarriorBattleSceneConst.SHADER_BRIGHTNESS_PROPERTY, model_brightness);
			}
		}
	}
	
	public void SetRed()
	{
		// Restarts the short red flash on every cached renderer.
		StopCoroutine (SetRedCoroutine ());
		StartCoroutine (SetRedCoroutine ());
	}

	private IEnumerator SetRedCoroutine()
	{
		foreach(Renderer r in renders)
		{
			if(r != null && !r.Equals(null))
			{
				
				Material mat = r.material;
				if(mat != null)
				{
					// Red tint of 0.3, held for 0.2 seconds, then cleared.
					mat.SetFloat("_SJ_red", 0.3f);
				}
			}
		}
		
		yield return new WaitForSeconds(0.2f);
		
		foreach(Renderer r in renders)
		{
			if(r != null && !r.Equals(null))
			{
				
				Material mat = r.material;
				if(mat != null)
				{					
					mat.SetFloat("_SJ_red", 0);
				}
			}
		}
	}

	public void SetNoRed()
	{
		foreach(Renderer r in renders)
		{
			if(r != null && !r.Equals(null))
			{
				
				Material mat = r.material;
				mat.SetFloat("_SJ_red", 0);
			}
		}
	}
    
	public void PlayAppearEffect()
	{
		PlayGeneralEffectAsync(BDGeneralEffectId.MonsterAppear);
	}

	public void PlayRecoverHPEffect()
	{
		PlayGeneralEffectAsync(BDGeneralEffectId.PassLevelCure);
	}

	public void UpdateSpeedBarWithAnimation(float duration)
	{
		int attack_distance = BattleStateManager.GetInstance().DungeonInfo.static_info.attack_bar_length;
		float percent = battleCharacterInfo.battle_info.current_speed_progress * 1f / attack_distance;
		percent = Mathf.Min (percent, 1);
		if (battleCharacterInfo.battle_info.is_boss && m_battleGlobalData.is_show_boss_ui) {
			BattleSceneUtil.SetBossSpeedProgressBar(percent, true);
		} else {
			statusView.SetSpeedBarWithAnimation(percent, duration);	
		}	
	}

	public float Win()
	{
		// Plays the victory clip now and again after one clip length, and returns the total for
		// the caller to wait on; a 1.5-second clip returns 3.
		PlayWinActionOnce ();
		Invoke ("PlayWinActionOnce", victory_animation_clip_length);
		return victory_animation_clip_length * 2;
	}

	private void PlayWinActionOnce()
	{
		m_ani.Play (WarriorBattleSceneConst.ANIMATOR_STATE_VICTORY, 0, 0f);
	}

	public void BossEnter()
	{
		m_ani.Play(WarriorBattleSceneConst.ANIMATOR_STATE_BOSS_ENTER);
	}

	public void ShowMergedHud()
	{
		foreach (var pair in m_merged_hud_content_dict) {
			switch (pair.Value) {
			case BDHudType.Damage:
				ShowDamageValue(pair.Key);
				break;
			case BDHudType.Cure:
				ShowCuredValue(pair.Key);
				break;
			case BDHudType.Buff:
				ShowBuffName(pair.Key);
				break;
			case BDHudType.Debuff:
				ShowDebuffName(pair.Key);
				break;
			default:
				break;
			}
		}
		m_merged_hud_content_dict.Clear ();
	}

	public void Converged()
	{
		m_is_converged = true;
		GameObject halo = GetConvergedHalo();
		halo.SetActive (true);
		halo.transform.position = new Vector3 (initialPosition.x, 0, initialPosition.z);
		// Card scale 5 or more doubles the halo; any smaller scale keeps it at 1.
		float scale_factor = GetConvergedHaloScaleByCardScale(battleCharacterInfo.base_info.scale);
		BattleSceneUtil.ScaleParticle(halo.transform, scale_factor);
	}

	private static float GetConvergedHaloScaleByCardScale (float card_scale)
	{
		if (card_scale >= 5f) {
			return 2f;
		}
		return 1f;
	}

	public void CancelConverged()
	{
		m_is_converged = false;
		GameObject halo = GetConvergedHalo();
		halo.SetActive (false);
	}

	/// <summary>
	/// One halo is shared by all characters. It is created the first time it is needed and is
	/// always the first child of the converged halo root.
	/// </summary>
	private GameObject GetConvergedHalo()
	{
		Transform converged_halo_root = BattleSceneUtil.GetConvergedHaloRoot();
		if (converged_halo_root.childCount == 0) {
			GameObject go_effect = ResMgr.GetEffect("Eff_jihuo_xuanzhong");
			JALVERIO.SetChild (converged_halo_root.gameObject, go_effect);
		}

		GameObject halo = converged_halo_root.GetChild (0).gameObject;
		return halo;
	}

	public void PositionMoved()
	{
		m_plane.transform.position = new Vector3 (transform.position.x, 0, transform.position.z);
		if (m_is_converged) {
			GameObject halo = GetConvergedHalo();
			halo.transform.position = new Vector3 (transform.position.x, 0, transform.position.z);
		}
	}

	public void Pause()
	{
		// The unscaled-time components are turned off and the animator set to Normal update mode,
		// so a zero time scale freezes this character.
		GetComponent<ParticleSystemUnscaledTime>().enabled = false;
		GetComponent<AnimatorActionIgnoreTimeScale>().enabled = false;
		GetComponent<FeatureCameraParticleSystem>().enabled = false;
		m_ani.updateMode = AnimatorUpdateMode.Normal;
		m_plane.GetComponent<ParticleSystemUnscaledTime>().enabled = false;
		if (m_is_converged) {
			GetConvergedHalo().GetComponent<ParticleSystemUnscaledTime>().enabled = false;
		}
		if (IsInFeatureCamera) {
			hud_text_ctl.IgnoreTimeScale(false);
		}
	}

	public void Resume()
	{
		// Turns the unscaled-time components back on; the animator update mode is not changed
		// here.
		GetComponent<ParticleSystemUnscaledTime>().enabled = true;
		GetComponent<AnimatorActionIgnoreTimeScale>().enabled = true;
		GetComponent<FeatureCameraParticleSystem>().enabled = true;
		m_plane.GetComponent<ParticleSystemUnscaledTime>().enabled = true;
		if (m_is_converged) {
			GetConvergedHalo().GetComponent<ParticleSystemUnscaledTime>().enabled = true;
		}
		if (IsInFeatureCamera) {
			hud_text_ctl.IgnoreTimeScale(true);
		}
	}
    
	private Shader GetRealtimeShadowShader()
	{
		if(m_realtime_shader == null)
		{
			m_realtime_shader = Shader.Find("NewP/Character_S1_wangzhe");
		}
		return m_realtime_shader;
	}
	
	private void SetRealtimeShadow()
	{
		// Only on high-profile devices with realtime shadows enabled. Materials using one named
		// shader are switched to the cached shader, and objects using the named shadow shader are
		// destroyed at once.
		if (ResMgr.IsHighProfileDevice() && BattleDisplayManager.instance.GlobalData.static_info.is_enable_realtime_shadow)
		{
			Shader realtime_shader = GetRealtimeShadowShader();
			Renderer[] renders = GetComponentsInChildren<Renderer>();
			for (int i = 0, maxi = renders.Length; i < maxi;i++)
			{
				Renderer render = renders[i];
				if (render.sharedMaterial != null && render.sharedMaterial.shader.name == "NewP/Character_S")
				{
					Material mat = render.material;
					mat.shader = realtime_shader;
				}
				if (render.sharedMaterial != null && render.sharedMaterial.shader.name == "NewP/Character_Shadow")
				{
					DestroyImmediate(render.gameObject);
				}
			}
		}
	}
	
	public void IgnoreTimeScale(bool ignore)
	{	
		AnimatorActionIgnoreTimeScale aits = GetComponent<AnimatorActionIgnoreTimeScale>();
		if (ignore) {
			// Applies the choice to both the animator actions and the HUD text.
			aits.ApplyToAllAction = true;
			hud_text_ctl.IgnoreTimeScale(true);
		}
		else {
			aits.ApplyToAllAction = false;
			hud_text_ctl.IgnoreTimeScale(false);
		}
	}
	
	public void SetAnimatorSpeed(float speed)
	{
		// Keeps the animator, close-up particles and HUD text at the same speed.
		m_ani.speed = speed;
		FeatureCameraParticleSystem fc_ps = GetComponent<FeatureCameraParticleSystem>();
		fc_ps.Speed = speed;
		hud_text_ctl.SetSpeed(speed);
	}

	public void SetColor(Vector4 color)
	{
		foreach(Renderer r in renders)
		{
			if(r != null && !r.Equals(null))
			{

				Material mat = r.material;
				if(mat != null && !mat.Equals(null))
				{
					// Reading r.material gives each renderer its own copy, so only this character
					// changes colour.
					mat.SetVector("_color1", color);
				}
			}
		}
	}

	private void PlayHitSound()
	{
		// Plays only when a hit sound is set and the new sound setting is on.
		if(!string.IsNullOrEmpty(HitSound) && m_battleGlobalData.static_info.is_use_new_sound){
			SoundManager.Play(HitSound, true);
		}
	}

	private void SetGrey(bool grey)
	{
		foreach(Renderer r in renders)
		{
			if(r != null && !r.Equals(null))
			{
				
				Material mat = r.material;
				if(mat != null && !mat.Equals(null))
				{	
					// 0.5 darkens the model; 1 restores it.
					mat.SetFloat(WarriorBattleSceneConst.SHADER_DARK_PROPERTY, grey ? 0.5f : 1);
				}
			}
		}
	}

	// 召唤物，怪物被召唤
	public void Conjured()
	{
		PlayHitSound();
	}

	public void AdjustBloodBar()
	{
		// The bar position is reset first so earlier shifts do not add up. Only enemy bars are
		// adjusted after that.
		statusView.ResetBloodBarPosition ();

		if (!battleCharacterInfo.battle_info.is_player) {
			Camera gcam = BattleSceneUtil.sceneCamera;
			Camera ncam = BattleSceneUtil.uiCamera;

			// A point above the head anchor is projected from the scene camera to the UI camera
			// and into the status widget's local space, then compared with the top edge of the
			// screen.
			float max_height = IdleRangeY * battleCharacterInfo.base_info.scale;
			Vector3 max_height_v = m_top.position + new Vector3 (0, max_height, 0);
			Vector3 vp_max_height_v = gcam.WorldToViewportPoint (max_height_v);
			Vector3 ugui_w_v = ncam.ViewportToWorldPoint (vp_max_height_v);
			Vector3 uit_trans_w_v = statusView.transform.InverseTransformPoint (ugui_w_v);
			Vector3 ugui_blood_tran = uit_trans_w_v;

			Vector3 ugui_v = ncam.ViewportToWorldPoint (new Vector3 (0, 1, 0));
			Transform buff_root_tran = statusView.transform.Find ("container/buff_root");
			Transform green_bar_tran = statusView.transform.Find ("container/status_bar");
			Vector3 buff_root_v = buff_root_tran.InverseTransformPoint (ugui_v);
			
			// For example, with the bar top at 520, a screen top of 500 and 15 added for half an
			// icon, 535 is over by 35, so the buff row and status bar both move down 35.
			float vi_blood_height = ugui_blood_tran.y + BuffIconHalfPixel;
			if (vi_blood_height > buff_root_v.y) {
				float up_dis = vi_blood_height - buff_root_v.y;
				buff_root_tran.localPosition += new Vector3 (0, -up_dis, 0);
				green_bar_tran.localPosition += new Vector3 (0, -up_dis, 0);
			}
	        // 一箭头高度调整
			Transform arrow_root = statusView.transform.Find("container/arrow_root");
			Transform green_arrow = arrow_root.Find ("green_arrow");
			buff_root_v = arrow_root.InverseTransformPoint (ugui_v);
			// The arrow check adds the arrow's tween end height and half its sprite height, minus
			// 10, and the arrow moves down by any overflow.
			float vi_height = ugui_blood_tran.y + green_arrow.GetComponent<TweenPosition>().to.y + green_arrow.GetComponent<UISprite>().height/2f - 10;
			if (vi_height > buff_root_v.y) {
				float up_dis = vi_height - buff_root_v.y;
				arrow_root.localPosition += new Vector3 (0, -up_dis, 0); 
			}
		}
	}
}
