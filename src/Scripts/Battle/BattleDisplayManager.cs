using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The battle display, on CardBattle_scene/ScriptContainer. IS_SIMULATOR: the battle runs without display, and
// without buffs (AddBuffToTarget). Until the display issue plays the records through summoners and skill shows,
// HandleAction shows nothing and lets each state go on at once; only the skill choice waits, for the player's
// answer through BattleStateManager.Resume (or for auto battle to be switched on).
public class BattleDisplayManager : MonoBehaviour
{
    public static bool IS_SIMULATOR = false;
    public static bool IS_SKILL_NO_CD = false;
    public static BattleDisplayManager instance;

    private BDStaticInfo m_static_info;
    private BattleGlobalData m_global_data = new BattleGlobalData();
    private bool m_is_waiting_select;

    public BattleGlobalData GlobalData
    {
        get { return m_global_data; }
    }

    void Awake()
    {
        instance = this;
    }

    public void Init(BDStaticInfo static_info, int random_seed)
    {
        instance = this;
        m_static_info = static_info;
        m_global_data = new BattleGlobalData();
        m_is_waiting_select = false;
        BattleSceneUtil.Init();
    }

    public void HandleAction(Hashtable param)
    {
        m_is_waiting_select = (EnumBDState)param["state"] == EnumBDState.BattleSelect;
        if (m_is_waiting_select)
        {
            return;
        }
        BattleStateManager.GetInstance().Resume(param);
    }

    // BattleStateManager has set the dungeon's flag already.
    public void SetIsAutoBattle(bool is_auto_battle)
    {
        ResumeSelectIfAuto();
    }

    public void SetIsBossAutoBattle(bool is_boss_auto_battle)
    {
        ResumeSelectIfAuto();
    }

    public void SetTimeScale(float time_scale)
    {
        Time.timeScale = time_scale;
    }

    // A waiting choice that auto battle now covers: the state machine's AI chooses (Select resumes with no choice).
    private void ResumeSelectIfAuto()
    {
        if (m_is_waiting_select && BSMUtil.IsAutoBattle(BattleStateManager.GetInstance().DungeonInfo))
        {
            m_is_waiting_select = false;
            BattleStateManager.GetInstance().Resume(new Hashtable());
        }
    }
}

// What the display knows of the battle: the summoners on each side.
public class BattleGlobalData
{
    public List<Summoner> enemyList = new List<Summoner>();
}

// The display settings of one battle, from the input's display_setting and the floor's level configs.
public class BDStaticInfo
{
    public float battle_time_scale_base;
    public float feature_camera_time_scale_base;
    public float battle_time_scale;
    public float feature_camera_time_scale;
    public float round_interval;
    public bool critical_strike_always_trigger_feature_camera;
    public bool no_feature_camera;
    public List<string> scenario_name_list;
    public float move_time;
    public float enemy_attack_time;
    public List<FloorLevelConfig> level_config_list;
    public bool is_camera_shake;
    public bool have_seen_boss;
    public int mana_stone_drop_config_index;
    public int silence_time_after_feature_camera;
    public int max_silence_time_before_feature_camera;
    public bool is_has_speed_up_buff;
    public bool is_enable_realtime_shadow;
    public bool is_drop_mana_stone;
    public int stay_time_before_attack;
    public bool is_vcr;
    public bool must_close_up;
    public bool is_use_new_sound;
}
