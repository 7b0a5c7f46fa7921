/*
 * Holds one BSM dungeon run. static_info is the input as StartCopy parsed it. cur_level_info is
 * the level in play, with its players, enemies and current round. The remaining fields hold
 * counters, flags, deaths and the logs recorded for checking. The nested classes only hold data.
 */
using System.Collections.Generic;

// The state of one BSM dungeon run; every member exists from the constructor on.
public class BSMDungeonInfo
{
    public BDBuffDisplay buff_display = new BDBuffDisplay();
    public BSMStaticInfo static_info = new BSMStaticInfo();
    public BSMLevelInfo cur_level_info = new BSMLevelInfo();
    public int cur_round_num;
    public int cur_buff_id;
    public List<int> round_num_in_level_list = new List<int>();
    public List<int> player_round_num_in_level_list = new List<int>();
    public List<int> enemy_round_num_in_level_list = new List<int>();
    public List<BSMCard> dead_list = new List<BSMCard>();
    public List<int> dead_at_level_list = new List<int>();
    public BattleTaskChecker task_checker = new BattleTaskChecker();
    public bool is_auto_battle;
    public bool is_boss_auto_battle;
    public bool is_auto_pass;
    public bool is_have_used_resurgence;
    public bool is_end;
    public int is_win;
    public int dizzy_count_at_skill_seg;
    public BSMCard selected_converged_card;
    public string log_time = "";
    public string last_state_name;
    public int last_level;
    public int last_round;
    // verify: "m" manual choices [round, skill_id, target_id], "s"/"e" player HP [id, hp] at start and end
    public JSONObject verify_json = new JSONObject(JSONObject.Type.OBJECT);
    public JSONObject jDungeonLog = new JSONObject(JSONObject.Type.OBJECT);
}

// The input of the dungeon, as StartCopy parsed it.
public class BSMStaticInfo
{
    public List<BSMCard> player_list = new List<BSMCard>();
    public List<List<BSMCard>> all_enemy_list = new List<List<BSMCard>>();
    public EnumBSMDungeonType dungeon_type;
    public int level_count;
    public int dungeon_id;
    public int floor_id;
    public int floor_index;
    public int monster_nest_id;
    public int monster_nest_lv;
    public int monster_nest_type;
    public bool is_skip_show;
    public bool is_simulate;
    public bool is_floor_need_protect;
    public bool is_video;
    public bool is_win_in_video;
    public bool is_test;
    public bool is_newhand;
    /// <summary>
    /// When the input gives no length, StartCopy uses BSMBattleConst.SpeedCanAttackThreshold cast
    /// to int, which is 10000.
    /// </summary>
    public int attack_bar_length;
    public List<BSMBossFightOrder> boss_fight_order = new List<BSMBossFightOrder>();
    public int player_max_num;
    public List<int> cd_list = new List<int>();
    public int random_seed;
    public int pvp_attack_type;
    public int pvp_winning_streak;
    /// <summary>
    /// These three start null, unlike the lists above.
    /// </summary>
    public BSMVerify verify_info;
    public JSONObject pass_through_param;
    public MonsterNestBuff monster_nest_buff;
}

public class BSMLevelInfo
{
    /// <summary>
    /// Created along with the level info. Inside it, the card and skill references start null, and
    /// only dead_list is made up front.
    /// </summary>
    public BSMRoundInfo cur_round_info = new BSMRoundInfo();
    public List<BSMCard> player_list = new List<BSMCard>();
    public List<BSMCard> enemy_list = new List<BSMCard>();
    public int level_index;
}

public class BSMRoundInfo
{
    public BSMCard attacker;
    public BSMCard cur_attacker;
    public BSMCard cur_target;
    public BSMCard selected_target;
    public BSMSkill selected_skill;
    public BSMSkill cur_used_skill;
    /// <summary>
    /// A list of its own, separate from BSMDungeonInfo.dead_list.
    /// </summary>
    public List<BSMCard> dead_list = new List<BSMCard>();
}
