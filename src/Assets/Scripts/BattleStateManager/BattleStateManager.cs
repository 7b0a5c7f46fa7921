/*
 * Runs one battle dungeon as a singleton state machine. StartCopy parses the battle JSON, builds
 * the ten named states and a fresh BSMDungeonInfo, and sets up the display scene unless display is
 * skipped. It then records a start snapshot and enters "dungeon_begin", after which states move on
 * through SetState. Display callbacks return through NotifyHandleWaitEvent, which resumes the
 * current state at once when display is skipped and otherwise hands the action to the
 * BattleDisplayManager. A separate preload path (PreLoadDungeonAssets, then
 * PreloadBattleSceneAssets) fills and pools the per-level scene names; ParseInputJson shares that
 * list with the show config, and LoadScene later reads it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.PostProcessing;

using System.Collections.Generic;
using System;
using game_main;
using static game_main.game_card_dob;
using System.Linq;
using System.Text;

public class BattleStateManager
{
    public const bool LOG_CLOSED = true;

    /// <summary>
    /// Created on the first GetInstance call and reused afterwards; each state object built by
    /// InitState holds a reference back to this manager.
    /// </summary>
    private static BattleStateManager m_instance;
    /// <summary>
    /// Set only by LoadScene, which StartCopy does not call when the input asks to skip display;
    /// NotifyHandleWaitEvent checks is_skip_show before handing actions to it.
    /// </summary>
    private BattleDisplayManager m_battleSceneManager;

    /// <summary>
    /// The current state and its key, replaced by every SetState call; Resume and
    /// NotifyHandleWaitEvent forward to whichever state was set last.
    /// </summary>
    private BattleStateBase m_state;
    private string m_state_name;

    /// <summary>
    /// Run data shared by all states: a copy of the input, the current level and round, per-level
    /// round counters, the replay log and the verify JSON. InitBSMDungeonInfo replaces it on every
    /// StartCopy.
    /// </summary>
    private BSMDungeonInfo m_dungeon_info;

    /// <summary>
    /// Maps keys such as "round_begin" to state objects; InitState rebuilds it on each StartCopy,
    /// and GetState falls back to the "dungeon_end" entry for any key not found here.
    /// </summary>
    private Dictionary<string, BattleStateBase> m_state_map;
    private Dictionary<string, AssetInfo> m_pre_download_dic = new Dictionary<string, AssetInfo>();
    /// <summary>
    /// Built by ParseInputJson from the input random_seed, so parsing the same input again restarts
    /// the same sequence; exposed through the Random property.
    /// </summary>
    private RandomGeneraotr m_battle_random_generator;
    /// <summary>
    /// One scene name per level, filled by PreLoadDungeonAssets with padding from the floor's first
    /// scene. ParseInputJson assigns this same list object to the show config, so LoadScene reads
    /// the names gathered during preload.
    /// </summary>
    private List<string> m_scene_name_list = new List<string>();

    /// <summary>
    /// Compared by CheckPreloadFinished; PreLoadDungeonAssets resets both to zero at the start of
    /// each preload.
    /// </summary>
    private int m_preloaded_asset_count;
    private int m_total_asset_count;

    public BattleStateManager()
    {
    }

    /// <summary>
    /// Creates the manager on the first call and returns that same instance on every later call.
    /// </summary>
    public static BattleStateManager GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new BattleStateManager();
        }

        return m_instance;
    }

    /// <summary>
    /// 随机数发生器
    /// </summary>
    public RandomGeneraotr Random
    {
        // Null until ParseInputJson has run at least once.
        get
        {
            return this.m_battle_random_generator;
        }
    }

    /// <summary>
    /// 副本信息
    /// </summary>
    public BSMDungeonInfo DungeonInfo
    {
        // Null until StartCopy has run InitBSMDungeonInfo.
        get
        {
            return this.m_dungeon_info;
        }
    }

    /// <summary>
    /// 开始副本
    /// </summary>
    /// <param name="input_str"></param>
    public void StartCopy(string input_str)
    {
        // Parsing also has side effects: it sets the global IsPvP and EncryptRandom values and
        // replaces the random generator with one seeded from this input.
        BSMWarriorBattleInput input = ParseInputJson(input_str);

        // States must exist before SetState below can look them up; InitState also registers the
        // message listeners that act on m_dungeon_info.
        InitState();                                                    // 初始化战斗状态
        // Must come before the save below, which reads log_time from the dungeon info built here.
        InitBSMDungeonInfo(input);                                       // 初始化副本信息

        BSMUtil.SaveBattleInput(input_str, m_dungeon_info.log_time);   // 保存战斗输入文件
        
        // With display skipped, no scene is loaded and the display manager stays unset; the run
        // then advances only through Resume calls.
        if (!input.skip_show)
        {
            LoadScene(input);                                              // 加载战斗场景
        }

        // replay
        {
            // Records a "start" snapshot at level 0, round 0 into the replay log before any state
            // has run.
            string action = "start";
            int level_num = 0;
            int round_num = 0;
            BSMUtil.RecordDungeonCardInfo(m_dungeon_info, m_dungeon_info.jDungeonLog, action, level_num, round_num);
        }

        // Enters the first state; from here each state drives the next through SetState.
        SetState("dungeon_begin", m_dungeon_info);                 // 设置初始状态并运行，开始副本
    }

    /// <summary>
    /// Builds a BSMWarriorBattleInput from the battle JSON. Required fields are read directly, and
    /// optional ones are guarded by HasField with a default. Besides returning the input, it writes
    /// BSMBattleConst.IsPvP and BSMBattleConst.EncryptRandom, may set
    /// BattleDisplayManager.IS_SKILL_NO_CD, and replaces m_battle_random_generator.
    /// </summary>
    public BSMWarriorBattleInput ParseInputJson(string json_str)
    {
        JSONObject json = new JSONObject(json_str);

        BSMWarriorBattleInput input;
        input = new BSMWarriorBattleInput();

        input.dungeon_id = json["dungeon_id"].AsInt();
        input.floor_id = json["floor_id"].AsInt();
        input.floor_index = json["floor_index"].AsInt();
        // The JSON key is battle_type, but it is stored as dungeon_type by casting the int to
        // EnumBSMDungeonType.
        input.dungeon_type = (EnumBSMDungeonType)json["battle_type"].AsInt();
        // Global flag that is true only when the dungeon type is Arena; every parse overwrites it.
        BSMBattleConst.IsPvP = input.dungeon_type == EnumBSMDungeonType.Arena;
        input.monster_nest_id = json["monster_nest_id"].AsInt();
        input.monster_nest_lv = json["monster_nest_lv"].AsInt();
        input.monster_nest_type = json["monster_nest_type"].AsInt();

        
        input.is_simulate = json["is_simulate"].AsBool();
        input.level_count = json["level_count"].AsInt();
        input.skip_show = json["is_skip_show"].AsBool();
        input.random_seed = json["random_seed"].AsInt();
        // The seed is also stored globally, and a later parse overwrites it.
        BSMBattleConst.EncryptRandom = input.random_seed;
        input.is_floor_need_protect = json["is_floor_need_protect"].AsBool();
        input.is_video = json["is_video"].AsBool();
        input.is_win_in_video = json["is_win_in_video"].AsBool();

        // A missing is_test field counts as false.
        input.is_test = json.HasField("is_test") ? json["is_test"].AsBool() : false;



        // 战斗条长度;
        if (json.HasField("attack_bar_length"))
        {
            input.attack_bar_length = json["attack_bar_length"].AsInt();
        }
        else
        {
            // Without attack_bar_length, the bar length defaults to SpeedCanAttackThreshold cast
            // to int.
            input.attack_bar_length = (int)BSMBattleConst.SpeedCanAttackThreshold;
        }

        //BOSS出战顺序
        BaseDataUtil.TryParse(json["boss_fight_order"], out input.boss_fight_order);
        
        input.player_max_num = json["player_max_num"].AsInt();

        if (json.HasField("cd_list"))
            BaseDataUtil.TryParse(json["cd_list"], out input.cd_list);
        else
        {
            input.cd_list = new List<int>();
            // Without cd_list, every level gets the same SkillCDDecreaseWhenPassLevel value; for
            // example, level_count 3 gives three equal entries. Because level_count is read above,
            // the list length matches the number of levels.
            int default_skill_cd = BSMBattleConst.SkillCDDecreaseWhenPassLevel;
            for (int i = 0, count = input.level_count; i < count; ++i)
            {
                input.cd_list.Add(default_skill_cd);
            }
        }
        

        // The pvp fields and is_newhand keep their default values when absent from the JSON.
        if (json.HasField("pvp_attack_type"))
        {
            input.pvp_attack_type = json["pvp_attack_type"].AsInt();
        }

        if (json.HasField("pvp_winning_streak"))
        {
            input.pvp_winning_streak = json["pvp_winning_streak"].AsInt();
        }

        if (json.HasField("is_newhand"))
        {
            input.is_newhand = json["is_newhand"].AsBool();
        }

        // Kept as the raw JSONObject and copied unchanged into the static info by
        // InitBSMDungeonInfo.
        input.pass_through_param = json["pass_through_param"];

        //巢穴地下城福利
        if (json.HasField("monster_nest_buff"))
        {
            // Expects an array of at least three numbers, read in order as damage up, monster
            // defense decrease and combo.
            input.monster_nest_buff = new MonsterNestBuff();
            input.monster_nest_buff.damage_up_buff = json["monster_nest_buff"][0].AsInt();
            input.monster_nest_buff.monster_defense_decrease_buff = json["monster_nest_buff"][1].AsInt();
            input.monster_nest_buff.combo_buff = json["monster_nest_buff"][2].AsInt();
        }

        #region //BattleShowConfig
        // The show config is created only when display_setting is present and not null; LoadScene
        // and PrepareFont read it afterwards.
        if (!json["display_setting"].IsNull())
        {
            JSONObject display_setting = json["display_setting"];
            {
                input.battle_show_config = new BSMWarriorBattleShowConfig();
                input.battle_show_config.battle_time_scale = display_setting["battle_time_scale"].AsFloat();
                input.battle_show_config.critical_strike_always_trigger_feature_camera = display_setting["critical_strike_trigger_feature_camera"].AsBool();
                input.battle_show_config.enemy_attack_time = display_setting["enemy_attack_time"].AsFloat();
                input.battle_show_config.feature_camera_time_scale = display_setting["feature_camera_time_scale"].AsFloat();
                input.battle_show_config.move_time = display_setting["enemy_move_time"].AsFloat();
                input.battle_show_config.no_feature_camera = display_setting["no_feature_camera"].AsBool();
                input.battle_show_config.round_interval = display_setting["round_interval"].AsFloat();
                input.battle_show_config.camera_shake = display_setting["camera_shake"].AsBool();
                input.battle_show_config.have_seen_boss = display_setting["have_seen_boss"].AsBool();
                input.battle_show_config.mana_stone_drop_config_index = display_setting["mana_stone_drop_config_index"].AsInt();
                input.battle_show_config.silence_time_after_feature_camera = display_setting["silence_time_after_feature_camera"].AsInt();
                input.battle_show_config.max_silence_time_before_feature_camera = display_setting["max_silence_time_before_feature_camera"].AsInt();
                input.battle_show_config.is_has_speed_up_buff = display_setting["is_has_speed_up_buff"].AsBool();
                // doc_label is parsed into a collection whose values PrepareFont later feeds to
                // the font and LoadScene passes to BattleSceneUtil.InitDocLabelDict.
                BaseDataUtil.TryParse(display_setting["doc_label"], out input.battle_show_config.doc_label);
                input.battle_show_config.enable_realtime_shadow = display_setting["enable_realtime_shadow"].AsBool();
                // is_drop_mana_stone defaults to true when absent, whereas most booleans here are
                // read without a HasField check.
                input.battle_show_config.is_drop_mana_stone = display_setting.HasField("is_drop_mana_stone") ? display_setting["is_drop_mana_stone"].AsBool() : true;
                input.battle_show_config.stay_time_before_attack = display_setting["stay_time_before_attack"].AsInt();
                if (display_setting.HasField("skill_no_cd"))
                {
                    // Writes a static flag on BattleDisplayManager, so the setting outlives this
                    // input and applies to the display globally.
                    BattleDisplayManager.IS_SKILL_NO_CD = display_setting["skill_no_cd"].AsBool();
                }
                if (display_setting.HasField("is_vcr"))
                {
                    input.battle_show_config.is_vcr = display_setting["is_vcr"].AsBool();
                }
                if (display_setting.HasField("must_close_up"))
                {
                    input.battle_show_config.must_close_up = display_setting["must_close_up"].AsBool();
                }
                input.battle_show_config.is_use_new_sound = display_setting["is_use_new_sound"].AsBool();
            }
        }
        #endregion

        // 加载副本里的时候赋值一次
        input.battle_show_config.scenario_name_list = this.SceneNameList;

        // Each parse makes a fresh generator. PreLoadDungeonAssets also parses, so the parse
        // inside StartCopy replaces the generator it made.
        m_battle_random_generator = new RandomGeneraotr(input.random_seed);

        // 各层怪物信息
        ConvertJsonToPlayerEnemyList(json["players_enemies"], out input.player_list, out input.each_level_enemy_list);
        // 挑战任务
        input.challenge_task_list = new List<List<int>>();

        // Each entry of challenge_task becomes one list of ints, kept in input order, and the
        // whole list becomes the task checker's uncompleted list.
        int challenge_keys_len = json["challenge_task"].keys_count;
        for (int i = 0; i < challenge_keys_len; i++)
        {
            JSONObject item = json["challenge_task"][i];
            List<int> li;
            BaseDataUtil.TryParse(item, out li);

            input.challenge_task_list.Add(li);
        }
        
            
        //verify
        if (json.HasField("verify"))
        {
            // Verify data comes as three arrays: "m" entries of [round, skill_id,
            // selected_card_id] keyed by round, and "s" and "e" pairs of [key, value] for start
            // and end player info.
            input.verify_info = new BSMVerify();
            for (int i = 0, len = json["verify"]["m"].keys_count; i < len; ++i)
            {
                JSONObject seq_item = json["verify"]["m"][i];
                BSMVerifyManualSequence verify_manual_sequence = new BSMVerifyManualSequence();
                verify_manual_sequence.round = seq_item[0].AsInt();
                verify_manual_sequence.skill_id = seq_item[1].AsInt();
                verify_manual_sequence.selected_card_id = seq_item[2].AsInt();

                // Dictionary.Add throws on a repeated key, so each round may appear only once in
                // "m"; the same holds for the keys in "s" and "e" below.
                input.verify_info.manual_sequence_dict.Add(verify_manual_sequence.round, verify_manual_sequence);
            }

            for (int i = 0, len = json["verify"]["s"].keys_count; i < len; ++i)
            {
                JSONObject info_item = json["verify"]["s"][i];
                input.verify_info.start_player_info.Add(info_item[0].AsInt(), info_item[1].AsInt());
            }
            
            for (int i = 0, len = json["verify"]["e"].keys_count; i < len; ++i)
            {
                JSONObject info_item = json["verify"]["e"][i];
                input.verify_info.end_player_info.Add(info_item[0].AsInt(), info_item[1].AsInt());
            }
        }

        return input;
    }

    /// <summary>
    /// 转换Json为player_list和enemt_list
    /// </summary>
    /// <param name="json"></param>
    /// <param name="player_list"></param>
    /// <param name="each_level_enemy_list"></param>
    private void ConvertJsonToPlayerEnemyList(JSONObject json, out List<BSMCard> player_list, out List<List<BSMCard>> each_level_enemy_list)
    {
        // Both lists are created first, so callers get empty lists rather than null when the
        // fields are missing.
        player_list = new List<BSMCard>();
        each_level_enemy_list = new List<List<BSMCard>>();
        if (json.HasField("players") && json["players"].IsArray())
        {
            JSONObject players_json = json["players"];
            for (int i = 0, count = players_json.keys_count; i < count; ++i)
            {
                JSONObject card_battle_info_json = players_json[i];
                BSMCard card_info;
                ConvertCardJsonToCardInfo(card_battle_info_json, out card_info);
                // Each entry of the players array becomes one card marked as a player, in array
                // order.
                card_info.battle_info.is_player = true;
                player_list.Add(card_info);
            }
        }

        if (json.HasField("enemies") && json["enemies"].IsArray())
        {
            JSONObject enemies_json = json["enemies"];
            
            // enemies is an array of levels, each an array of cards, and the outer index is the
            // level; for example, enemies[1][0] is the first enemy of the second level.
            for (int i = 0, i_count = enemies_json.keys_count; i < i_count; ++i)
            {
                JSONObject each_enemies_json = enemies_json[i];
                List<BSMCard> each_level_enemy_list_item = new List<BSMCard>();
                for (int j = 0, j_count = each_enemies_json.keys_count; j < j_count; ++j)
                {
                    JSONObject enemies_battle_info_json = each_enemies_json[j];
                    BSMCard card_info;
                    ConvertCardJsonToCardInfo(enemies_battle_info_json, out card_info);
                    card_info.battle_info.is_player = false;
                    each_level_enemy_list_item.Add(card_info);
                }
                each_level_enemy_list.Add(each_level_enemy_list_item);
            }
        }
    }

    /// <summary>
    /// 转换卡片数据
    /// </summary>
    /// <param name="json"></param>
    /// <param name="card"></param>
    private void ConvertCardJsonToCardInfo(JSONObject json, out BSMCard card)
    {
        // Card data is positional in the "a" array: 0 id, 1 type, 2 rank, 4 scale percent, 5 boss
        // flag, 6 to 13 combat stats, and 14 star. Indexes 15 to 17 are optional and fall back to
        // defaults when the array is shorter.
        JSONObject card_json = json["a"];
        int type = card_json[1].AsInt();
        int rank = card_json[2].AsInt();
        int star = card_json[14].AsInt();

        // The card is created from type, star and rank first, and the remaining fields are then
        // written into its base and battle info.
        card = BSMCardModel.CreateCard(type, star, rank);
        BSMCardBaseInfo base_info = card.base_info;
        base_info.id = card_json[0].AsInt();
        // Stored as a percentage; for example, 120 becomes 1.2f.
        base_info.scale = card_json[4].AsInt() / 100f;  //远程，近战调整比例
        card.battle_info.is_boss = card_json[5].AsInt() == 1 ? true : false;
        card.battle_info.hp = card_json[6].AsInt();
        card.battle_info.atk = card_json[7].AsInt();
        card.battle_info.defense = card_json[8].AsInt();
        card.battle_info.speed = card_json[9].AsInt();
        card.battle_info.critical_rate = card_json[10].AsInt();
        card.battle_info.critical_hurt = card_json[11].AsInt();
        card.battle_info.effect_hit = card_json[12].AsInt();
        card.battle_info.effect_resist = card_json[13].AsInt();
        // Optional tail fields: 15 is the leader flag (default false), 16 the usable skill count
        // (default 0), and 17 the controllable flag (default true). An array of 16 entries reads
        // the leader flag but defaults the other two.
        card.battle_info.is_leader = card_json.keys_count > 15 ? card_json[15].AsInt() == 1 : false;

        //怪物可用技能个数,0表示不做限制
        card.battle_info.monster_usable_skill_num = card_json.keys_count > 16 ? card_json[16].AsInt() : 0;

        card.battle_info.can_be_controlled = card_json.keys_count > 17 ? card_json[17].AsInt() == 1 : true;
        //sk,技能数组
        Card cha = GameData.GetCardByID(base_info.type_id);
        // Skills come from the game config for the card's type id; when no config is found,
        // skill_list is left as CreateCard made it.
        if (cha != null)
        {
            List<game_main.Game.NumList> skill_list = cha.s;
            //技能Id和星级字典
            Dictionary<int, int> skill_id_stars_dic = new Dictionary<int, int>();

            //只有当技能可被拥有时才加入
            for (int i = 0, count = skill_list.Count; i < count; ++i)
            {
                // With no limit, a skill is kept when index 1 of its entry is at most the card's
                // star. With a limit N, the first N entries are kept whatever their star. For
                // example, star 3 with entries needing 1, 3 and 5 keeps the first two. Every kept
                // skill gets the card's star, and a repeated skill id throws on Add.
                if (card.battle_info.monster_usable_skill_num == 0)
                {
                    if (skill_list[i].list[1] <= star)
                        skill_id_stars_dic.Add(skill_list[i].list[0], star);
                }
                else
                {
                    if (i < card.battle_info.monster_usable_skill_num)
                        skill_id_stars_dic.Add(skill_list[i].list[0], star);
                    else
                        break;
                }
            }
            
            // Builds the card's skill objects from the id-to-star dictionary.
            base_info.skill_list = BSMCardSkillModel.GetSkillListByIdStarDic(skill_id_stars_dic);
        }

        // Newhand cards take a fixed current cooldown for each skill position from newhand.cd, so
        // that array needs an entry for every skill in skill_list.
        if (json.HasField("newhand"))
        {
            // 新手技能cd和使用概率写死
            for (int i = 0, count = base_info.skill_list.Count; i < count; ++i)
            {
                base_info.skill_list[i].cur_cd =  json["newhand"]["cd"][i].AsInt();
            }

            // Senior skill use rate is fixed at 10000 for newhand cards.
            base_info.senior_skill_use_rate = 10000;
        }
        // Every card starts at full health: current_hp copies the final hp value.
        card.battle_info.current_hp = card.battle_info.hp;
    }
    
    /// <summary>
    /// 合并符文效果
    /// </summary>
    /// <param name="eff_list"></param>
    /// <returns></returns>
    private List<BSMEffect> MergeRuneSultEffectList(List<BSMEffect> eff_list)
    {
        // Merges effects that share an effect_id: the first occurrence is kept, and later ones are
        // passed with it to BSMUtil.MergeTwoEffect. The result holds one entry per id, in the
        // dictionary's enumeration order.
        List<BSMEffect> ret = new List<BSMEffect>();
        Dictionary<int, BSMEffect> gen_sult_effect_dic = new Dictionary<int, BSMEffect>();
        for (int i = 0, count = eff_list.Count; i < count; ++i)
        {
            BSMEffect effect = eff_list[i];
            if (gen_sult_effect_dic.ContainsKey(effect.effect_id))
            {
                BSMUtil.MergeTwoEffect(gen_sult_effect_dic[effect.effect_id], effect);
            }
            else
            {
                gen_sult_effect_dic.Add(effect.effect_id, effect);
            }
        }

        foreach(var item in gen_sult_effect_dic)
            ret.Add(item.Value);

        return ret;
    }

    /// <summary>
    /// Records a replay snapshot under the last state name, level and round stamped by SetState,
    /// then resumes the current state with the given parameters.
    /// </summary>
    public void Resume(Hashtable param)
    {
        // replay
        {
            BSMUtil.RecordDungeonCardInfo(m_dungeon_info, m_dungeon_info.jDungeonLog, m_dungeon_info.last_state_name, m_dungeon_info.last_level, m_dungeon_info.last_round);
        }

        m_state.Resume(param);
    }

    /// <summary>
    /// 人物攻击结束或者行动等待结束
    /// </summary>
    /// <param name="param"></param>
    public void NotifyHandleWaitEvent(Hashtable param)
    {
        // 跳过战斗
        if (m_dungeon_info.static_info.is_skip_show)
        {
            // With display skipped, the wait ends at once and the current state resumes directly.
            Resume(param);
        }
        else
        {
            // 战斗结束后，  管理器会发送  action致 战斗管理器处理战斗
            m_battleSceneManager.HandleAction(param);
        }
    }

    /// <summary>
    /// 战斗结束
    /// </summary>
    public void HandleQuit()
    {
        // Goes straight to dungeon_end from whatever state is current.
        SetState("dungeon_end", m_dungeon_info);
    }

    /// <summary>
    /// Switches to a state and runs it at once. Before Run, it stamps last_state_name, last_level
    /// and last_round on the dungeon info, and Resume later uses these for its replay snapshot.
    /// last_round indexes round_num_in_level_list by the current level, so the level index must be
    /// below level_count; level_count 3 allows indexes 0 to 2.
    /// </summary>
    public void SetState(string state_name, BSMDungeonInfo dungeon_info)
    {
        m_state_name = state_name;
        // An unknown name gives the dungeon_end state through GetState, though m_state_name still
        // keeps the requested name.
        m_state = GetState(state_name);
        dungeon_info.last_state_name = state_name;
        dungeon_info.last_level = dungeon_info.cur_level_info.level_index;
        dungeon_info.last_round = dungeon_info.round_num_in_level_list[dungeon_info.last_level];


        m_state.Run(dungeon_info);
    }

    /// <summary>
    /// Unknown keys fall back to dungeon_end rather than throwing KeyNotFoundException.
    /// </summary>
    public BattleStateBase GetState(string stateName)
    {
        if (m_state_map.ContainsKey(stateName))
        {
            return m_state_map[stateName];
        }

        return m_state_map["dungeon_end"];
    }

    /// <summary>
    /// Creates one object of each of the ten state classes, each given this manager, and keys them
    /// by name. The "battle_play" key maps to the BattleStateBattlePlay object held in
    /// battle_start.
    /// </summary>
    private void InitState()
    {
        m_state_map = new Dictionary<string, BattleStateBase>();

        var dungeon_begin = new BattleStateDungeonBegin(this);
        var level_begin = new BattleStateLevelBegin(this);
        var round_begin = new BattleStateRoundBegin(this);
        var battle_prepare = new BattleStateBattlePrepare(this);
        var battle_select = new BattleStateBattleSelect(this);
        var battle_start = new BattleStateBattlePlay(this);
        var battle_end = new BattleStateBattleEnd(this);
        var round_end = new BattleStateRoundEnd(this);
        var level_end = new BattleStateLevelEnd(this);
        var dungeon_end = new BattleStateDungeonEnd(this);

        m_state_map.Add("dungeon_begin", dungeon_begin);
        m_state_map.Add("level_begin", level_begin);
        m_state_map.Add("round_begin", round_begin);
        m_state_map.Add("battle_prepare", battle_prepare);
        m_state_map.Add("battle_select", battle_select);
        m_state_map.Add("battle_play", battle_start);
        m_state_map.Add("battle_end", battle_end);
        m_state_map.Add("round_end", round_end);
        m_state_map.Add("level_end", level_end);
        m_state_map.Add("dungeon_end", dungeon_end);

        // Registers the four message handlers each time the states are rebuilt.
        InitListeners();
    }

    /// <summary>
    /// 初始化副本信息
    /// </summary>
    /// <param name="input"></param>
    private void InitBSMDungeonInfo(BSMWarriorBattleInput input)
    {
        // Copies the parsed input into the static info and sets up per-run counters. StartCopy
        // calls it after InitState and before saving the input, which needs log_time.
        m_dungeon_info = new BSMDungeonInfo();

        BSMStaticInfo static_info = m_dungeon_info.static_info;
        BSMLevelInfo level_info = m_dungeon_info.cur_level_info;
        BSMRoundInfo round_info = level_info.cur_round_info;

        // 静态信息
        static_info.level_count = input.level_count;
        static_info.player_list = input.player_list;
        static_info.all_enemy_list = input.each_level_enemy_list;
        static_info.dungeon_id = input.dungeon_id;
        static_info.floor_id = input.floor_id;
        static_info.floor_index = input.floor_index;
        static_info.dungeon_type = input.dungeon_type;
        static_info.monster_nest_id = input.monster_nest_id;
        static_info.monster_nest_lv = input.monster_nest_lv;
        static_info.monster_nest_type = input.monster_nest_type;
        static_info.is_skip_show = input.skip_show;
        // Skipping display turns on both auto-battle flags, since no card selection takes place.
        if (input.skip_show == true) // 跳过显示，不用选卡片
        {
            m_dungeon_info.is_auto_battle = true;
            m_dungeon_info.is_boss_auto_battle = true;
        }
        static_info.is_simulate = input.is_simulate;
        static_info.is_floor_need_protect = input.is_floor_need_protect;

        static_info.is_video = input.is_video;
        static_info.is_win_in_video = input.is_win_in_video;

        static_info.is_test = input.is_test;
        static_info.attack_bar_length = input.attack_bar_length;
        // The per-type boss order list is turned into entries sorted by order value.
        static_info.boss_fight_order = GetSortedBossFightOrder(input.boss_fight_order);
        static_info.player_max_num = input.player_max_num;
        static_info.cd_list = input.cd_list;
       
        static_info.random_seed = input.random_seed;

        static_info.pvp_attack_type = input.pvp_attack_type;
        static_info.pvp_winning_streak = input.pvp_winning_streak;
        static_info.is_newhand = input.is_newhand;

        // verify_info;
        static_info.verify_info = input.verify_info;

        static_info.pass_through_param = input.pass_through_param;
        static_info.monster_nest_buff = input.monster_nest_buff;

        //record_player_num_in_level_list;
        for (int i = 0, count = input.level_count; i < count; ++i)
        {
            // Adds one zero counter per level for rounds, player rounds and enemy rounds; SetState
            // indexes round_num_in_level_list by level, so its length must cover level_count.
            m_dungeon_info.round_num_in_level_list.Add(0);
            m_dungeon_info.player_round_num_in_level_list.Add(0);
            m_dungeon_info.enemy_round_num_in_level_list.Add(0);
        }

        // Challenge tasks from the input all start out uncompleted.
        m_dungeon_info.task_checker.uncompleted_challenge_task_list = input.challenge_task_list;

        // Auto pass starts on for every run.
        m_dungeon_info.is_auto_pass = true;
        // Second-resolution timestamp string used as the log key; it is also passed to
        // SaveBattleInput, so two runs started in the same second share it.
        m_dungeon_info.log_time = DateTime.Now.ToString("yyyyMMddHHmmss");

        // The verify JSON starts with empty m, s and e arrays, the same layout ParseInputJson
        // reads from "verify".
        m_dungeon_info.verify_json.AddField("m", new JSONObject(JSONObject.Type.ARRAY));
        m_dungeon_info.verify_json.AddField("s", new JSONObject(JSONObject.Type.ARRAY));
        m_dungeon_info.verify_json.AddField("e", new JSONObject(JSONObject.Type.ARRAY));
    }

    /// <summary>
    /// Collects sound asset paths for the given skills: the cast, cast maximum and hit sounds, each
    /// non-empty one prefixed with "music/". Skills without a SkillShow config add nothing.
    /// Duplicates are kept, so two skills with the same hit sound give that path twice.
    /// </summary>
    public string[] GetDungeonMusicAssetById(int[] skill_id_list)
    {
        string high_path = "music";

        List<string> asset_path_list = new List<string>();

        List<string> common_name_list = new List<string>();
        for (int i = 0, count = skill_id_list.Length; i < count; ++i)
        {
            int skill_id = skill_id_list[i];
            SkillShow show;
            bool suc = CardBattleConfigData.TryGetSkillShowById(skill_id, false, out show);
            if (suc)
            {
                if (!string.IsNullOrEmpty(show.cast_sound_effect))
                {
                    common_name_list.Add(show.cast_sound_effect);
                }
                if (!string.IsNullOrEmpty(show.cast_maximum_sound))
                {
                    common_name_list.Add(show.cast_maximum_sound);
                }
                if (!string.IsNullOrEmpty(show.hit_sound))
                {
                    common_name_list.Add(show.hit_sound);
                }
            }
        }

        for (int i = 0, count = common_name_list.Count; i < count; ++i)
        {
            asset_path_list.Add(high_path + "/" + common_name_list[i]);
        }
        
        return asset_path_list.ToArray();
    }

    /// <summary>
    /// 获取预下载的资源list
    /// </summary>
    /// <param name="floor_id"></param>
    /// <param name="card_id_list"></param>
    /// <param name="skill_id_list"></param>
    /// <returns></returns>
    public string[] GetDungeonAssetById(int floor_id, int[] card_id_list, int[] skill_id_list)
    {
        // Builds preload paths under "3dui/<resource level>/" in a fixed order: floor scenes
        // first, then character models, then skill effects.
        string root_path = "3dui";
        string effects_path = "effects/";
        string character_path = "character_hy/";
        string scene_path = "scene/";
        List<string> resource_path_list = new List<string>();

        List<string> skill_asset_list = GetSkillAssetByIdList(skill_id_list);
        for (int i = 0, count = skill_asset_list.Count; i < count; ++i)
        {
            // Effect file names are mapped to model names in place before any path is built.
            skill_asset_list[i] = BattleSceneUtil.GetEffectModelNameByEffectName(skill_asset_list[i]);
        }

        //1，地下城
        List<string> dungeon_scene_list = CardBattleConfigData.GetFloorScenario(floor_id);
        foreach (var item in dungeon_scene_list)
        {
            // Each floor scene name is converted by GetRPGBattleSceneModelNameBySceneName before
            // the scene folder is prefixed.
            resource_path_list.Add(root_path + "/" + ResMgr.GetResourceLevelPath() + "/" + scene_path + ResMgr.GetRPGBattleSceneModelNameBySceneName(item));
        }
        

        //2，卡片
        List<string> character_name_list = GetCharacterAssetByIdList(card_id_list);
        foreach (var item in character_name_list)
        {
            // Character names come already deduplicated from GetCharacterAssetByIdList, but skill
            // effect names below are not deduplicated.
            resource_path_list.Add(root_path + "/" + ResMgr.GetResourceLevelPath() + "/" + character_path + item);
        }
        
        //3，技能特效
        foreach (var item in skill_asset_list)
        {
            resource_path_list.Add(root_path + "/" + ResMgr.GetResourceLevelPath() + "/" + effects_path + item);
        }

        return resource_path_list.ToArray();
    }

    /// <summary>
    /// Gathers effect file names for each skill that has a SkillShow config: the attack, cast and
    /// move effects, the attack effect of each entry in play_attack_effect_info_list, and the
    /// effect of each bullet in bulletList. Null parts are skipped, names may repeat, and unknown
    /// skills add nothing.
    /// </summary>
    public List<string> GetSkillAssetByIdList(int[] skill_id_list)
    {
        List<string> all_skill_list = new List<string>();
        for (int i = 0, count = skill_id_list.Length; i < count; ++i)
        {
            int skill_id = skill_id_list[i];
            SkillShow show;
            bool suc = CardBattleConfigData.TryGetSkillShowById(skill_id, false, out show);
            if (suc)
            {
                if (show.attack_effect != null)
                {
                    all_skill_list.Add(show.attack_effect.fileName);
                }
                if (show.cast_effect != null)
                {
                    all_skill_list.Add(show.cast_effect.fileName);
                }
                if (show.move_effect != null)
                {
                    all_skill_list.Add(show.move_effect.fileName);
                }

                if (show.play_attack_effect_info_list != null)
                {
                    foreach (var info in show.play_attack_effect_info_list)
                    {
                        if (info.attack_effect_info.effect != null)
                        {
                            all_skill_list.Add(info.attack_effect_info.effect.fileName);
                        }
                    }
                }
                if (show.bulletList != null)
                {
                    foreach (var info_list in show.bulletList)
                    {
                        if (info_list != null)
                        {
                            foreach (var info in info_list)
                            {
                                if (info.bullet.effect != null)
                                {
                                    all_skill_list.Add(info.bullet.effect.fileName);
                                }
                            }
                        }
                    }
                }
            }
        }

        return all_skill_list;
    }

    /// <summary>
    /// Reduces names containing "SkillEff_" to "SkillEff_" plus the second underscore-separated
    /// part, so "SkillEff_fire_hit" becomes "SkillEff_fire". Other names pass through unchanged.
    /// </summary>
    private static string GetEffectModelNameByEffectName(string eff_name)
    {
        string effModelName = eff_name;
        if (eff_name.Contains("SkillEff_"))
        {
            string[] eff_name_split = eff_name.Split('_');
            string name = eff_name_split[1];
            effModelName = "SkillEff_" + name;
        }
        return effModelName;
    }

    /// <summary>
    /// For each floor id, reads boss_enter_camera from only the last level config of that floor.
    /// Floors without config or without a camera name add nothing.
    /// </summary>
    public List<string> GetBossEnterAssetByFloorIdList(int[] floor_id_list)
    {
        List<string> ret = new List<string>();
        for (int i = 0, count = floor_id_list.Length; i < count; ++i)
        {
            List<FloorLevelConfig> floor_level_config_list = DungeonConfigModel.GetFloorConfigById(floor_id_list[i]);
            if (floor_level_config_list != null)
            {
                if (floor_level_config_list[floor_level_config_list.Count - 1].boss_enter_camera != null)
                {
                    ret.Add(floor_level_config_list[floor_level_config_list.Count - 1].boss_enter_camera);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Maps card ids to model names, skipping ids without config and names already added. When
    /// element 5 of the card's a array is 6, the name is "m_" plus element 1; otherwise it is
    /// "dragon_" plus element 0. For example, element 0 equal to 42 gives "dragon_42".
    /// </summary>
    public List<string> GetCharacterAssetByIdList(int[] id_list)
    {
        List<string> ret = new List<string>();
        foreach (int id in id_list)
        {
            Card card = GameData.GetCardByID(id);
            if (card != null)
            {

                string modelName = string.Empty;
                bool is_m = card.a[5] == 6;
                if (is_m)
                {
                    modelName = "m_" + card.a[1];
                }
                else
                {
                    modelName = "dragon_" + card.a[0];
                }


                // Keeps the first occurrence only, so several cards sharing a model produce one
                // name.
                if (!ret.Contains(modelName))
                {
                    ret.Add(modelName);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Creates and pools one scene object per level from m_scene_name_list, so PreLoadDungeonAssets
    /// must have filled that list with at least level_count names first. Names already in the pool
    /// are skipped, so a repeated scene, such as the first-scene padding, loads once.
    /// </summary>
    public void PreloadBattleSceneAssets(string msg_param) // 预加载副本各层场景
    {
        JSONObject json = new JSONObject(msg_param);

        int dungeon_id = json["dungeon_id"].AsInt();
        int level_count = json["level_count"].AsInt();
        SimpleObjectPool pool = SimpleObjectPool.instance;
        for (int i = 0; i < level_count; ++i)
        {
            string scene_name = m_scene_name_list[i];
            if (!pool.IsExist(scene_name))
            {
                // Loaded with the global low-level flag, which PreLoadDungeonAssets sets to false.
                GameObject battle_scene_obj = ResMgr.GetRPGBattleScene(scene_name, null, null, WarriorBattleSceneConst.low_level_battle_scene);

                // 设置特效显隐  ///////////
                if (ResMgr.IsLowProfileDevice())
                {
                    // Low-profile devices get the scene object passed to TelnoNex.SetLowProfile
                    // before pooling.
                    TelnoNex.SetLowProfile(battle_scene_obj);
                }

                battle_scene_obj.AddComponent<ParticleSystemUnscaledTime>();

                // Named after its scene, which is the same string LoadScene later passes to
                // AcquireFromPool.
                battle_scene_obj.name = scene_name;
                pool.AddToPool(battle_scene_obj);
            }
        }
    }

    /// <summary>
    /// 副本各层场景名
    /// </summary>
    public List<string> SceneNameList
    {
        get
        {
            return m_scene_name_list;
        }
        // Replacing the list only affects inputs parsed afterwards, since ParseInputJson shares
        // whatever object is current at parse time.
        set
        {
            m_scene_name_list = value;
        }
    }

    /// <summary>
    /// 预加载副本资源
    /// </summary>
    /// <param name="msg_param"></param>
    public void PreLoadDungeonAssets(string msg_param)
    {
        // Starts a new preload by clearing the scene names and counters, then parses the battle
        // JSON to learn the floor, cards and skills.
        m_scene_name_list.Clear();
        m_total_asset_count = 0;
        m_preloaded_asset_count = 0;

        BSMWarriorBattleInput input = ParseInputJson(msg_param);
        int level_count = input.level_count;

        // 各层场景，不足的用第一个场景补齐
        List<string> floor_scene_list = CardBattleConfigData.GetFloorScenario(input.floor_id);
        int floor_scene_count = floor_scene_list.Count;
        // Assigns one scene per level, and levels beyond the floor's list reuse the first scene; 5
        // levels with 3 floor scenes gives s0, s1, s2, s0, s0. The floor needs at least one scene
        // whenever level_count is above zero.
        for (int i = 0; i < level_count; ++i)
        {
            if (i < floor_scene_count)
            {
                m_scene_name_list.Add(floor_scene_list[i]);
            }
            else
            {
                m_scene_name_list.Add(floor_scene_list[0]);
            }
        }

        // Resets the global low-level scene flag that PreloadBattleSceneAssets passes when loading
        // scenes.
        WarriorBattleSceneConst.low_level_battle_scene = false;

        // Game and doc data are preloaded before the skill show and effect name lookups below.
        GameData.PreLoad();
        DocmData.PreLoad();

        // Skill ids from all players and from every enemy of every level; duplicate ids are
        // allowed here because sound names are filtered below.
        List<int> skill_id_list = new List<int>();
        Dictionary<string, bool> sound_name_dic = new Dictionary<string, bool>();

        for (int i = 0, count = input.player_list.Count; i < count; ++i)
        {
            for (int j = 0, j_count = input.player_list[i].base_info.skill_list.Count; j < j_count; ++j)
            {
                skill_id_list.Add(input.player_list[i].base_info.skill_list[j].skill_id);
            }
        }

        for (int i = 0, count = input.each_level_enemy_list.Count; i < count; ++i)
        {
            for (int j = 0, j_count = input.each_level_enemy_list[i].Count; j < j_count; ++j)
            {
                BSMCard enemy = input.each_level_enemy_list[i][j];
                for (int k = 0, k_count = enemy.base_info.skill_list.Count; k < k_count; ++k)
                {
                    skill_id_list.Add(enemy.base_info.skill_list[k].skill_id);
                }
            }
        }

        // 技能音效
        for (int i = 0, count = skill_id_list.Count; i < count; ++i)
        {
            int skill_id = skill_id_list[i];
            SkillShow show;
            bool suc = CardBattleConfigData.TryGetSkillShowById(skill_id, false, out show);
            if (suc)
            {
                // The dictionary acts as a set, so each sound name is loaded only once even when
                // several skills share it.
                if (!string.IsNullOrEmpty(show.cast_sound_effect) && !sound_name_dic.ContainsKey(show.cast_sound_effect))
                {
                    sound_name_dic.Add(show.cast_sound_effect, true);
                }
                if (!string.IsNullOrEmpty(show.cast_maximum_sound) && !sound_name_dic.ContainsKey(show.cast_maximum_sound))
                {
                    sound_name_dic.Add(show.cast_maximum_sound, true);
                }
                if (!string.IsNullOrEmpty(show.hit_sound) && !sound_name_dic.ContainsKey(show.hit_sound))
                {
                    sound_name_dic.Add(show.hit_sound, true);
                }
            }
        }

        foreach (var item in sound_name_dic)
        {
            // Each distinct cast, cast maximum or hit sound is loaded through SoundManager.
            SoundManager.LoadMusic(item.Key);
        }

        // Finishes by preparing font glyphs for all names and labels the battle may show.
        PrepareFont(input);
    }

    /// <summary>
    /// 预加载默认技能特效
    /// </summary>
    /// <param name="need_default_skill_effect"></param>
    private void PreLoadDefaultAssets(bool need_default_skill_effect)
    {
        // Does nothing unless asked; when asked, starts an asynchronous preload for each default
        // effect file, with no callbacks.
        if (need_default_skill_effect)
        {
            List<EffectInfo> default_effect_list = SkillShowModel.GetDefaultEffectInfoList();
            for (int i = 0, count = default_effect_list.Count; i < count; ++i)
            {
                ResMgr.PreLoadEffectAsync(default_effect_list[i].fileName, null, null);
            }
        }
    }

    /// <summary>
    /// 预生成战斗中用到的字体字符
    /// </summary>
    /// <param name="input"></param>
    private void PrepareFont(BSMWarriorBattleInput input)
    {
        // Concatenates every skill name, effect name and doc label value from the input into one
        // string. It then asks the font to rasterize those characters before battle. It reads
        // doc_label from battle_show_config, so that config must exist.
        StringBuilder sb = new StringBuilder();
        for (int i = 0, count = input.player_list.Count; i < count; ++i)
        {
            AppendCardSkillAndEffectName(sb, input.player_list[i]);
        }

        for (int i = 0, count = input.each_level_enemy_list.Count; i < count; ++i)
        {
            for (int j = 0, j_count = input.each_level_enemy_list[i].Count; j < j_count; ++j)
            {
                AppendCardSkillAndEffectName(sb, input.each_level_enemy_list[i][j]);
            }
        }

        foreach (var item in input.battle_show_config.doc_label)
        {
            sb.Append(item.Value);
        }

        string characters = sb.ToString();
        Font font = Resources.Load<Font>("fonts/Lanting_thick_black_GBK");
        // Repeated characters in the string are harmless; the request covers the set of
        // characters.
        font.RequestCharactersInTexture(characters);
    }

    /// <summary>
    /// Appends a skill's name, then the name of every effect in its normal segments and its passive
    /// segments, with each name looked up through DocmData by effect id.
    /// </summary>
    private void AppendCardSkillAndEffectName(StringBuilder sb, BSMCard card)
    {
        for (int i = 0, count = card.base_info.skill_list.Count; i < count; ++i)
        {
            BSMSkill skill = card.base_info.skill_list[i];
            sb.Append(skill.skill_name);

            for (int j = 0, j_count = skill.normal_skill.Count; j < j_count; ++j)
            {
                BSMSkillSegment segment = skill.normal_skill[j];
                for (int k = 0, k_count = segment.effect_list.Count; k < k_count; ++k)
                {
                    BSMEffect effect = segment.effect_list[k];
                    sb.Append(DocmData.GetSkillEffectNameById(effect.effect_id));
                }
            }

            for (int j = 0, j_count = skill.passive_skill.Count; j < j_count; ++j)
            {
                BSMSkillSegment segment = skill.passive_skill[j];
                for (int k = 0, k_count = segment.effect_list.Count; k < k_count; ++k)
                {
                    BSMEffect effect = segment.effect_list[k];
                    sb.Append(DocmData.GetSkillEffectNameById(effect.effect_id));
                }
            }
        }
    }

    private void CheckPreloadFinished()
    {
        // Broadcasts the finished action to Lua only when the two counters are equal.
        if (m_preloaded_asset_count == m_total_asset_count)
        {
            MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.BATTLE_LOADING, "action_preload_finished"), null);
        }
    }


    /// <summary>
    /// 加载战斗场景
    /// </summary>
    /// <param name="battle_input"></param>
    private void LoadScene(BSMWarriorBattleInput battle_input)
    {
        // Sets up the display for a run in this order: doc labels, camera quality, the level 0
        // scene object, floor rotation, display static info, the BattleDisplayManager, then the
        // entrance camera. It needs the battle scene object, a pooled scene from
        // PreloadBattleSceneAssets, and a non-null show config.
        BSMWarriorBattleShowConfig display_config = battle_input.battle_show_config;

        BattleSceneUtil.InitDocLabelDict(display_config.doc_label);

        SimpleObjectPool pool = SimpleObjectPool.instance;

        GameObject warrior_battle_scene = GameObject.Find(WarriorBattleSceneConst.BATTLE_SCENE_GAME_OBJECT_NAME);
        Transform ui_camera_transform = warrior_battle_scene.transform.Find("UICamera");
        Camera ui_camera = ui_camera_transform.GetComponent<Camera>();
        PostProcessingBehaviour post_Process_Behaviour = ui_camera_transform.GetComponent<PostProcessingBehaviour>();
        // HDR and post-processing are switched together: on for the simulator or high-profile
        // devices, off otherwise.
        if (BattleDisplayManager.IS_SIMULATOR || ResMgr.IsHighProfileDevice())
        {
            ui_camera.allowHDR = true;
            post_Process_Behaviour.enabled = true;
        }
        else
        {
            ui_camera.allowHDR = false;
            post_Process_Behaviour.enabled = false;
        }

        // Moves the battle root to x 1000.
        warrior_battle_scene.transform.localPosition = new Vector3(1000, 0, 0); // 把位置放到场景外面
        Transform scene_root = warrior_battle_scene.transform.Find("scene_root");

        // Level 0's scene is taken from the pool by the first name in the shared list filled
        // during preload, then attached under scene_root.
        GameObject scene_obj = pool.AcquireFromPool(battle_input.battle_show_config.scenario_name_list[0]);
        BattleSceneUtil.AddChild(scene_root.gameObject, scene_obj);

        List<FloorLevelConfig> floor_level_config_list = DungeonConfigModel.GetFloorConfigById(battle_input.floor_id);
        // 楼层配置缺失时使用默认楼层配置
        if (floor_level_config_list == null || floor_level_config_list.Count <= 0)
        {
            // Missing or empty floor config falls back to a fixed floor id, chosen by whether the
            // dungeon type is Story.
            if (battle_input.dungeon_type == EnumBSMDungeonType.Story)
            {
                floor_level_config_list = DungeonConfigModel.GetFloorConfigById(110);
            }
            else
            {
                floor_level_config_list = DungeonConfigModel.GetFloorConfigById(10101);
            }
        }
        // Only the first level config sets the scene's y rotation here; the full list goes into
        // the display static info below.
        scene_obj.transform.Find("rotate_root").localEulerAngles = new Vector3(0, floor_level_config_list[0].scene_rotation_y, 0);


        // Base and current time scales both start from the configured values; every other field is
        // copied straight from the show config.
        BDStaticInfo static_info = new BDStaticInfo();
        {
            static_info.battle_time_scale_base = display_config.battle_time_scale;
            static_info.feature_camera_time_scale_base = display_config.feature_camera_time_scale;
            static_info.battle_time_scale = display_config.battle_time_scale;
            static_info.feature_camera_time_scale = display_config.feature_camera_time_scale;
            static_info.round_interval = display_config.round_interval;
            static_info.critical_strike_always_trigger_feature_camera = display_config.critical_strike_always_trigger_feature_camera;
            static_info.no_feature_camera = display_config.no_feature_camera;
            static_info.scenario_name_list = display_config.scenario_name_list;
            static_info.move_time = display_config.move_time;
            static_info.enemy_attack_time = display_config.enemy_attack_time;
            static_info.level_config_list = floor_level_config_list;
            static_info.is_camera_shake = display_config.camera_shake;
            static_info.have_seen_boss = display_config.have_seen_boss;
            static_info.mana_stone_drop_config_index = display_config.mana_stone_drop_config_index;
            static_info.silence_time_after_feature_camera = display_config.silence_time_after_feature_camera;
            static_info.max_silence_time_before_feature_camera = display_config.max_silence_time_before_feature_camera;
            static_info.is_has_speed_up_buff = display_config.is_has_speed_up_buff;
            static_info.is_enable_realtime_shadow = display_config.enable_realtime_shadow;
            static_info.is_drop_mana_stone = display_config.is_drop_mana_stone;
            static_info.stay_time_before_attack = display_config.stay_time_before_attack;
            static_info.is_vcr = display_config.is_vcr;
            static_info.must_close_up = display_config.must_close_up;
            static_info.is_use_new_sound = display_config.is_use_new_sound;
        }

        BattleDisplayManager script = warrior_battle_scene.transform.Find("ScriptContainer").GetComponent<BattleDisplayManager>();
        // The display gets the same seed that ParseInputJson used for the state manager's
        // generator.
        script.Init(static_info, battle_input.random_seed);
        // Stored so that NotifyHandleWaitEvent and the message handlers can reach the display.
        m_battleSceneManager = script;


        BattleCamAnimatorCtl cam_ctrl = BattleSceneUtil.GetBattleCamAnimatorCtl();
        // Plays the entrance camera animation named in the first level config.
        cam_ctrl.Play(floor_level_config_list[0].animator_enter_camera_name);
    }

    /// <summary>
    /// Registers four CARD_BATTLE actions; each handler works on the current m_dungeon_info and
    /// display manager.
    /// </summary>
    private void InitListeners()
    {
        // 战斗加速倍数
        MsgManager.AddListener(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE, "action_fight_mode_change"), new Callback<Hashtable>(action_fight_mode_change));
        // 战斗回合结束
        MsgManager.AddListener(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE, "action_finish_battle"), new Callback<Hashtable>(action_finish_battle));
        // BOSS自动战斗切换
        MsgManager.AddListener(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE, "action_boss_auto_battle_change"), new Callback<Hashtable>(action_boss_auto_battle_change));

        // 关闭场景,清理掉特效物体
        MsgManager.AddListener(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE, "action_close_scene"), new Callback<Hashtable>(action_close_scene));
    }

    private void action_fight_mode_change(Hashtable param)
    {
        string str = (string)param["str"];
        JSONObject json = new JSONObject(str);
        // Reads is_fight_auto from the JSON string in param["str"] and passes the same value to
        // the run data and to the display.
        m_dungeon_info.is_auto_battle = json["is_fight_auto"].AsBool();
        m_battleSceneManager.SetIsAutoBattle(m_dungeon_info.is_auto_battle);
    }

    private void action_finish_battle(Hashtable param)
    {
        // Stops the display's coroutines before moving to dungeon_end.
        m_battleSceneManager.StopAllCoroutines();
        HandleQuit();
    }

    private void action_boss_auto_battle_change(Hashtable param)
    {
        string str = (string)param["str"];
        JSONObject json = new JSONObject(str);
        m_dungeon_info.is_boss_auto_battle = json["is_boss_auto_battle"].AsBool();
        // The boss auto flag is always stored, but the display is told only when the current level
        // is a boss level.
        bool tmp = BSMUtil.IsBossLevel(m_dungeon_info.cur_level_info.level_index, m_dungeon_info);
        if (tmp)
        {
            m_battleSceneManager.SetIsBossAutoBattle(m_dungeon_info.is_boss_auto_battle);
        }
    }
    private void action_close_scene(Hashtable param)
    {
        // Resets the time scale to 1, then destroys the object pool and clears unused buffs, drops
        // and particle effects. It then marks effect, character and scene assets removable and
        // clears each list.
        Time.timeScale = 1.0f;

        SimpleObjectPool.instance.Destroy();

        SummonerBattleStatus.ClearUnusedBuff();

        BattleSceneUtil.GetDropManager().ClearUnusedPick();

        // 特效
        EffectPlayer.Instance.ClearUnUsedParticleEffects();

        // 特效资源
        ResMgr.SetEffectCanRemove(true);
        ResMgr.ClearEffectObjList();

        // 角色 
        ResMgr.SetCharactorCanRemove(true);
        ResMgr.ClearCharactorObjList();

        // 场景
        ResMgr.SetBattleSceneCanRemove(true);
        ResMgr.ClearBattleSceneObjList();

        if (ResMgr.IsHighProfileDevice())
        {
            // High-profile devices get a 30 fps target on scene close.
            Application.targetFrameRate = 30;
        }
    }

    /// <summary>
    /// Turns a list indexed by boss fight order type into entries sorted by order value, dropping
    /// zero entries. For example, [0, 2, 1] yields type 2 with order 1, then type 1 with order 2.
    /// </summary>
    private List<BSMBossFightOrder> GetSortedBossFightOrder(List<int> order_list)
    {
        List<BSMBossFightOrder> tmp_list = new List<BSMBossFightOrder>();
        for (int i = 0, count = order_list.Count; i < count; ++i)
        {
            if (order_list[i] != 0)
            {
                BSMBossFightOrder item;
                item = new BSMBossFightOrder();
                item.type = (BSMBossFightOrderType)i;
                item.order = order_list[i];
                tmp_list.Add(item);
            }
        }
        // List.Sort is not stable, so entries with equal order values may come out in either
        // order.
        tmp_list.Sort((BSMBossFightOrder left, BSMBossFightOrder right) => { return left.order.CompareTo(right.order); });

        return tmp_list;
    }
    /// <summary>
    /// Returns effect bundle names for every skill of a card, deduplicated after mapping to model
    /// names, in the form "3dui%high%effects%&lt;name&gt;.assetbundle". An unknown card id gives an
    /// empty array.
    /// </summary>
    public string[] GetCardSkillEffAssetListById(int id)
    {
        List<string> tmp_list = new List<string>();
        Card card = GameData.GetCardByID(id);
        // 获取技能的id  skill[SkillID]
        if (card != null)
        {
            List<int> skill_id_list = new List<int>();
            List<int> skill_id_stars_list = new List<int>();
            for (int i = 0, count = card.s.Count; i < count; ++i)
            {
                // Index 0 of each skill entry is taken as the skill id.
                skill_id_list.Add(card.s[i].list[0]);
                skill_id_stars_list.Add(0);
            }

            // 根据技能id  获取技能特效 
            List<string> effect_name_list = GetSkillAssetByIdList(skill_id_list.ToArray());
            // 特效去重;
            Dictionary<string, bool> is_special_effect_name_dic = new Dictionary<string, bool>();
            for (int i = 0, count = effect_name_list.Count; i < count; ++i)
            {
                // Deduplication runs on the mapped model name, so effects differing only after the
                // second underscore collapse to one bundle.
                string tmp = BattleSceneUtil.GetEffectModelNameByEffectName(effect_name_list[i]);
                if (is_special_effect_name_dic.ContainsKey(tmp) == false)
                {
                    is_special_effect_name_dic.Add(tmp, true);
                    tmp_list.Add("3dui%high%effects%" + tmp + ".assetbundle" );
                }
            }
        }
        return tmp_list.ToArray();
    }

    /// <summary>
    /// Returns "music%option_music%&lt;name&gt;.assetbundle" for each skill of the card that has a
    /// non-empty cast sound. Hit and maximum sounds are not included, duplicates are kept, and an
    /// unknown card id gives an empty array.
    /// </summary>
    public string[] GetCardSkillMusicAssetListById(int id)
    {
        List<string> tmp_list = new List<string>();
        Card card = GameData.GetCardByID(id);
        // 获取技能的id  skill[SkillID]
        if (card != null)
        {
            bool is_preload_asset = false;
            // 根据技能id  获取技能音效 
            for (int i = 0, count = card.s.Count; i < count; ++i)
            {
                int skill_id = card.s[i].list[0];
                SkillShow show;
                // Looked up with is_preload_asset false, the same flag the other skill show
                // lookups here pass.
                bool suc = CardBattleConfigData.TryGetSkillShowById(skill_id, is_preload_asset, out show);
                if (suc)
                {
                    if (!string.IsNullOrEmpty(show.cast_sound_effect))
                    {
                        tmp_list.Add("music%option_music%" + show.cast_sound_effect + ".assetbundle");
                    }
                }
            }
        }

        return tmp_list.ToArray();
    }
}
