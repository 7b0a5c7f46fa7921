/*
 * Holds the NPC tuning values for dragons and humans as one lazily built shared instance.
 * SetNpcConfiguration stores an op configuration and a local configuration in static fields. The
 * first GetConfiguration call copies their values into the instance's fields, converting the walk
 * speed from a 1/10000 fixed-point value. Later SetNpcConfiguration calls do not rebuild the
 * instance. The getters turn [min, max] pairs into random durations and counts and map state enums
 * to animation clip names.
 */
using UnityEngine;
using System.Collections.Generic;

public class NpcConfiguration {

	/// <summary>
	/// Fixed-point scale: configured integers are divided by it, so 15000 means 1.5. The human
	/// state draw also uses it as the range of its random integer.
	/// </summary>
	public const int WAN = 10000;

	//  配置
	private static NpcConfiguration s_instance;
	/// <summary>
	/// Sources read by the constructor, which dereferences both, so they must be set through
	/// SetNpcConfiguration before the first GetConfiguration call.
	/// </summary>
	private static NpcOpConfiguration s_op_config;
	private static NpcLocalConfiguration s_local_config;

	/// <summary>
	/// Human NPCs share the dragon walk speed, in world units per second.
	/// </summary>
	public  float		HumanWalkSpeed;
	
	public  float		DragonWalkSpeed;
	/// <summary>
	/// The dragon [min,max] pairs are read by the random getters below.
	/// </summary>
	public  List<float>	DragonStateRate;
	public  List<float>	DragonWalkTimeScale;
	public  List<float>	DragonStandTimeScale;
	public  List<int>	DragonSpecialRepeatTimes;
	public  List<float>	DragonSleepTimeScale;
	public  List<int>	DragonFlyNum;
	public 	int			MaxLoginCastleDragonFlyNum;
	
	/// <summary>
	/// Per-state weights in the order walk, idle, special; HumanNpcCtl turns them into running
	/// totals.
	/// </summary>
	public List<float> 	HumanStateRate;
	public List<float> 	HumanWalkTimeScale;
	public List<float> 	HumanStandTimeScale;
	public List<int> 	HumanSpecialRepeatTimes;
	/// <summary>
	/// Caps how many clicks show tips; the two time scales below are fixed click durations in
	/// seconds, with and without tips.
	/// </summary>
	public int 			HumanTipsMaxTimes;
	public float 		HumanTipsLastTimeScale;
	public float 		HumanNoTipsLastTimeScale;

	public float		DragonFlySpeed;
	public List<float> 	DragonFlySpeedList;
	public int			FlyHeight;
	public int			DragonFlyBezierPoint;
	public int			DragonNeedWavePoint;
	public int			DragonNeedTurnSlowPoint;
	public int			DragonFlyAreaX;
	public int			DragonFlyAreaZ;
	
	public int			DragonFlyControlAreaX;
	public int			DragonFlyControlAreaZ;
	
	public bool			DragonCanFlyToLockBlock;

	public Vector3		DragonFlyAriseOffset;
	public Vector3		DragonFlyLandOffset;
	public Vector3		DragonMarchReturnFlyOffset;
	
	
	public float		DragonAriseLandHigh;
	public float		DragonTurnSlowFlyAnimSpeed;
	public float		DragonNormalFlyAnimSpeed;
	public List<int>	DragonFlyAnimPoint;
	
	
	/*
	 * 龙飞行间隔
	 */
	public float		DragonFlyGapTime;
	
	/*
	 * 龙的动作名字
	 */
	public string		DragonNpcIdleAnimName;
	public string		DragonNpcWalkAnimName;
	public string		DragonNpcFlyAnimName;
	public string		DragonNpcFlyUpAnimName;
	public string		DragonNpcFlyDownAnimName;
	public string		DragonNpcSleepAnimName;
	public string		DragonNpcClickShowAnimName;
	public string		DragonNpcSpecialAnimName;
	
	/*
	 * 声音名字
	 */
	public string 		DragonClickSoundName;
	public string 		HumanClickSoundName;
	public float		DragonClickSoundPlayDelay;
	
	
	/*
	 * 人类动作名字
	 */
	public string HumanNpcIdleAnimName;
	public string HumanNpcWalkAnimName;
	public string HumanNpcClickAnimName;
	public string HumanNpcSpecial1AnimName;
	public string HumanNpcSpecial2AnimName;
	
	
	/*
	 * 巡航时间
	 */
	public float DragonTurnAroundFlySpeed;
	public float DragonTurnAroundFlyTime;

	
	NpcConfiguration() {
		// A dragon_walk_speed of 5000 gives 0.5; the 1.0f factor makes the division floating
		// point.
		DragonWalkSpeed = 1.0f * NpcConfiguration.s_op_config.dragon_walk_speed / NpcConfiguration.WAN;
		HumanWalkSpeed = DragonWalkSpeed;
		
		// List fields share the same list objects as the source configs, so later changes to those
		// lists show through here.
		DragonStateRate = s_op_config.dragon_state_rate;
		DragonWalkTimeScale = s_op_config.dragon_walk_time_scale;
		DragonStandTimeScale = s_op_config.dragon_stand_time_scale;
		DragonSpecialRepeatTimes = s_op_config.dragon_special_repeat_times;
		DragonSleepTimeScale = s_op_config.dragon_sleep_time_scale;
		DragonFlyNum = s_op_config.dragon_fly_num;
		MaxLoginCastleDragonFlyNum = s_op_config.max_login_castle_dragon_fly_num;
		

		HumanStateRate = s_op_config.human_state_rate; 
		HumanWalkTimeScale = s_op_config.human_walk_time_scale;
		HumanStandTimeScale = s_op_config.human_stand_time_scale;
		HumanSpecialRepeatTimes = s_op_config.human_special_repeat_times;
		HumanTipsLastTimeScale = s_op_config.human_tips_last_time_scale;
		HumanTipsMaxTimes = s_op_config.human_tips_max_times;
		HumanNoTipsLastTimeScale = s_op_config.human_no_tips_last_time_scale;
		


		// Values from the local configuration are taken as they are, with no scaling.
		DragonFlySpeed = s_local_config.DragonFlySpeed;
		DragonFlySpeedList = s_local_config.DragonFlySpeedList;
		FlyHeight = s_local_config.FlyHeight;
		DragonFlyBezierPoint = s_local_config.DragonFlyBezierPoint;
		DragonNeedWavePoint = s_local_config.DragonNeedWavePoint;
		DragonNeedTurnSlowPoint = s_local_config.DragonNeedTurnSlowPoint;
		DragonFlyAreaX = s_local_config.DragonFlyAreaX;
		DragonFlyAreaZ = s_local_config.DragonFlyAreaZ;
		
		DragonFlyControlAreaX = s_local_config.DragonFlyControlAreaX;
		DragonFlyControlAreaZ = s_local_config.DragonFlyControlAreaZ;
		
		DragonCanFlyToLockBlock = s_local_config.DragonCanFlyToLockBlock;

		DragonFlyAriseOffset = s_local_config.DragonFlyAriseOffset;
		DragonFlyLandOffset = s_local_config.DragonFlyLandOffset;
		DragonMarchReturnFlyOffset = s_local_config.DragonMarchReturnFlyOffset;
		
		DragonAriseLandHigh = s_local_config.DragonAriseLandHigh;
		DragonTurnSlowFlyAnimSpeed = s_local_config.DragonTurnSlowFlyAnimSpeed;
		DragonNormalFlyAnimSpeed = s_local_config.DragonNormalFlyAnimSpeed;
		DragonFlyAnimPoint = s_local_config.DragonFlyAnimPoint;
		
		DragonFlyGapTime = s_local_config.DragonFlyGapTime;

		DragonNpcIdleAnimName = s_local_config.DragonNpcIdleAnimName;
		DragonNpcWalkAnimName = s_local_config.DragonNpcWalkAnimName;
		DragonNpcFlyAnimName = s_local_config.DragonNpcFlyAnimName;
		
		DragonNpcFlyUpAnimName = s_local_config.DragonNpcFlyUpAnimName;
		DragonNpcFlyDownAnimName = s_local_config.DragonNpcFlyDownAnimName;
		
		DragonNpcSleepAnimName = s_local_config.DragonNpcSleepAnimName;
		DragonNpcClickShowAnimName = s_local_config.DragonNpcClickShowAnimName;
		
		DragonNpcSpecialAnimName  = s_local_config.DragonNpcSpecialAnimName;
		
		DragonClickSoundName = s_local_config.DragonClickSoundName;
		HumanClickSoundName = s_local_config.HumanClickSoundName;
		DragonClickSoundPlayDelay = s_local_config.DragonClickSoundPlayDelay;
		
		HumanNpcIdleAnimName = s_local_config.HumanNpcIdleAnimName;
		HumanNpcWalkAnimName = s_local_config.HumanNpcWalkAnimName;
		HumanNpcClickAnimName = s_local_config.HumanNpcClickAnimName;
		HumanNpcSpecial1AnimName = s_local_config.HumanNpcSpecial1AnimName;
		HumanNpcSpecial2AnimName = s_local_config.HumanNpcSpecial2AnimName;
		
		DragonTurnAroundFlySpeed = s_local_config.DragonTurnAroundFlySpeed;
		DragonTurnAroundFlyTime = s_local_config.DragonTurnAroundFlyTime;
	}
	
	
	public static void SetNpcConfiguration(NpcOpConfiguration op_config, NpcLocalConfiguration local_config) {
		NpcConfiguration.s_op_config = op_config;
		NpcConfiguration.s_local_config = local_config;
	}

	public static NpcConfiguration GetConfiguration() {
		// Built on first use and cached, so it is not rebuilt when the sources are replaced later.
		if (s_instance == null) {
			s_instance = new NpcConfiguration();
		}
		
		return s_instance;
	}
	
	public int GetFlyTimes() {
		// The int overload of Random.Range excludes its maximum, so the +1 makes the configured
		// maximum reachable: [1,3] yields 1, 2 or 3.
		return UnityEngine.Random.Range(DragonFlyNum[0], DragonFlyNum[1] + 1);
	}
	
	public float GetDragonNpcWalkStateDuration() {
		// These lists hold floats, so the float overload is used, which includes its maximum. The
		// +1 then widens the range: [3,5] gives any duration from 3 to 6 seconds.
		return UnityEngine.Random.Range(DragonWalkTimeScale[0], DragonWalkTimeScale[1] + 1);
	}
	
	public float GetDragonNpcIdleStateDuration() {
		return UnityEngine.Random.Range(DragonStandTimeScale[0], DragonStandTimeScale[1] + 1);
	}
	
	public float GetDragonNpcSleepStateDuration() {
		// Float range with the same +1 widening: [10,20] gives 10 to 21 seconds.
		return UnityEngine.Random.Range(DragonSleepTimeScale[0], DragonSleepTimeScale[1] + 1);
	}
	
	// Special1 == Special2
	public int GetDragonSpecialRepeatTimes() {
		return UnityEngine.Random.Range(DragonSpecialRepeatTimes[0], DragonSpecialRepeatTimes[1] + 1);
	}
	
	public float GetHumanNpcIdleStateDuration() {
		// Float range, so [2,4] gives 2 to 5 s of standing.
		return UnityEngine.Random.Range(HumanStandTimeScale[0], HumanStandTimeScale[1] + 1);
	}
	
	public float GetHumanNpcClickStateDuration(bool have_tip) {
		// Click duration is fixed, not random; the tip flag only picks which value is used.
		if (have_tip) {
			return HumanTipsLastTimeScale;
		} else {
			return HumanNoTipsLastTimeScale;
		}
	}
	
	public int GetHumanSpecial1RepeatTimes() {
		// Both specials draw from the same int range, so [2,4] gives 2, 3 or 4 plays.
		return UnityEngine.Random.Range(HumanSpecialRepeatTimes[0], HumanSpecialRepeatTimes[1] + 1);
	}
	
	public int GetHumanSpecial2RepeatTimes() {
		return UnityEngine.Random.Range(HumanSpecialRepeatTimes[0], HumanSpecialRepeatTimes[1] + 1);
	}
	
	public float GetHumanNpcWalkStateDuration() {
		// Float range with the same +1 widening as the idle duration.
		return UnityEngine.Random.Range(HumanWalkTimeScale[0], HumanWalkTimeScale[1] + 1);
	}
	
	public string GetDragonNpcStateAnimName(DragonNpcState state) {
		// Idle is the default, so any state without a case maps to the idle clip.
		string anim_name = DragonNpcIdleAnimName;
		
		switch(state) {
		case DragonNpcState.Idle:
			anim_name = DragonNpcIdleAnimName;
			break;
		case DragonNpcState.Walk:
			anim_name = DragonNpcWalkAnimName;
			break;
		case DragonNpcState.Fly:
			anim_name = DragonNpcFlyAnimName;
			break;
		case DragonNpcState.Sleep:
			anim_name = DragonNpcSleepAnimName;
			break;
		case DragonNpcState.Special:
			anim_name = DragonNpcSpecialAnimName;
			break;
		case DragonNpcState.Click:
			anim_name = DragonNpcClickShowAnimName;
			break;
		}
		
		return anim_name;
	}
	
	public string GetDragonNpcFlyStateAnimName(FlyState state) {
		// Any fly state without a case gets the fly clip.
		string anim_name = DragonNpcFlyAnimName;
		
		switch (state) {
		case FlyState.Arising:
			anim_name = DragonNpcFlyUpAnimName;
			break;
		case FlyState.Landing:
			anim_name = DragonNpcFlyDownAnimName;
			break;
		case FlyState.Flying:
			anim_name = DragonNpcFlyAnimName;
			break;
		}
		
		return anim_name;
	}
	
	public string GetHumanNpcStateAnimName(HumanNpcState state) {
		// Edit and None have no case, so they map to the idle clip.
		string anim_name = HumanNpcIdleAnimName;
		
		switch(state) {
		case HumanNpcState.Idle:
			anim_name = HumanNpcIdleAnimName;
			break;
		case HumanNpcState.Walk:
			anim_name = HumanNpcWalkAnimName;
			break;
		case HumanNpcState.Click:
			anim_name = HumanNpcClickAnimName;
			break;
		case HumanNpcState.Special1:
			anim_name = HumanNpcSpecial1AnimName;
			break;
		case HumanNpcState.Special2:
			anim_name = HumanNpcSpecial2AnimName;
			break;
		}
		
		return anim_name;
	}
}
