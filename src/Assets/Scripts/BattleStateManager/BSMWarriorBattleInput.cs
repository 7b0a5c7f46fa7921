using System.Collections.Generic;

// The battle input that BattleStateManager.ParseInputJson reads from Lua's JSON.
public class BSMWarriorBattleInput
{
    public int dungeon_id;
    public int floor_id;
    public int floor_index;
    public EnumBSMDungeonType dungeon_type;
    public int monster_nest_id;
    public int monster_nest_lv;
    public int monster_nest_type;
    public bool is_simulate;
    public int level_count;
    public bool skip_show;
    public int random_seed;
    public bool is_floor_need_protect;
    public bool is_video;
    public bool is_win_in_video;
    public bool is_test;
    public int attack_bar_length;
    public List<int> boss_fight_order;
    public int player_max_num;
    public List<int> cd_list;
    public int pvp_attack_type;
    public int pvp_winning_streak;
    public bool is_newhand;
    public JSONObject pass_through_param;
    public MonsterNestBuff monster_nest_buff;
    // Present without "display_setting" too: ParseInputJson sets its scene list in any case.
    public BSMWarriorBattleShowConfig battle_show_config = new BSMWarriorBattleShowConfig();
    public List<BSMCard> player_list;
    public List<List<BSMCard>> each_level_enemy_list;
    public List<List<int>> challenge_task_list;
    public BSMVerify verify_info;
}

// The input's "display_setting": how the display plays the battle.
public class BSMWarriorBattleShowConfig
{
    public float battle_time_scale;
    public bool critical_strike_always_trigger_feature_camera;
    public float enemy_attack_time;
    public float feature_camera_time_scale;
    public float move_time;
    public bool no_feature_camera;
    public float round_interval;
    public bool camera_shake;
    public bool have_seen_boss;
    public int mana_stone_drop_config_index;
    public int silence_time_after_feature_camera;
    public int max_silence_time_before_feature_camera;
    public bool is_has_speed_up_buff;
    public Dictionary<string, string> doc_label = new Dictionary<string, string>();
    public bool enable_realtime_shadow;
    public bool is_drop_mana_stone = true;
    public int stay_time_before_attack;
    public bool is_vcr;
    public bool must_close_up;
    public bool is_use_new_sound;
    public List<string> scenario_name_list;
}

// The input's "verify": a recorded battle to replay ("m") and the players' HP at its start ("s") and end ("e").
public class BSMVerify
{
    public Dictionary<int, BSMVerifyManualSequence> manual_sequence_dict = new Dictionary<int, BSMVerifyManualSequence>();
    public Dictionary<int, int> start_player_info = new Dictionary<int, int>();
    public Dictionary<int, int> end_player_info = new Dictionary<int, int>();
}

// One manual choice: in this round, this skill on this card (skill_id 0: the card was chosen as the focus target).
public class BSMVerifyManualSequence
{
    public int round;
    public int skill_id;
    public int selected_card_id;
}

// Which monster of a boss level the players attack first (a lower order first).
public class BSMBossFightOrder
{
    public BSMBossFightOrderType type;
    public int order;
}

// Monster-nest bonuses, in ten-thousandths.
public class MonsterNestBuff
{
    public int damage_up_buff;
    public int monster_defense_decrease_buff;
    public int combo_buff;
}
