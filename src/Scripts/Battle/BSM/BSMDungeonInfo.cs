using System.Collections.Generic;

// The state of one BSM dungeon run; every member exists from the constructor on.
public class BSMDungeonInfo
{
    public BDBuffDisplay buff_display = new BDBuffDisplay();
    public BSMStaticInfo static_info = new BSMStaticInfo();
    public BSMLevelInfo cur_level_info = new BSMLevelInfo();
    public int cur_round_num;
    public int cur_buff_id;
    public List<BSMCard> dead_list = new List<BSMCard>();
    public List<int> dead_at_level_list = new List<int>();
    public BattleTaskChecker task_checker = new BattleTaskChecker();
    public bool is_auto_battle;
    public bool is_boss_auto_battle;
    public string log_time = "";
}

public class BSMStaticInfo
{
    public List<BSMCard> player_list = new List<BSMCard>();
    public List<List<BSMCard>> all_enemy_list = new List<List<BSMCard>>();
    public EnumBSMDungeonType dungeon_type;
    public bool is_floor_need_protect;
    public bool is_newhand;
    public int attack_bar_length;
}

public class BSMLevelInfo
{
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
    public List<BSMCard> dead_list = new List<BSMCard>();
}
