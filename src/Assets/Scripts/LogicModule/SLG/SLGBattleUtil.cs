/*
 * Turns a battle's JSON description into an SLGBattleInput, and lazily loads the "op_slg_config"
 * table into one cached SLGBattleConst holding timings, speeds, formations, templates, resources
 * and card data. The config path runs ReadConfig, then InitBaseData, which decodes the table
 * bytes, then ReadConfigCallback, which hands sub-sections to the smaller Parse helpers; the
 * result lives in the static s_slg_const. GetSLGCardSkillEffectAssetList reads that cache to
 * collect the effect asset paths a set of cards needs. The remaining static helpers drive Animator
 * components and do small vector math. WallNotFallDefenderCheerCenterPos and
 * GetDragonRelativeCheerPosOffset read s_slg_const directly, so ReadConfig must have succeeded
 * before they are called.
 */
using Assets.Scripts.Logic.Audio;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SLGBattleUtil
{
    public static string shadowName = "Plane_shadow_Skin";
    /// <summary>
    /// Cache shared by ReadConfig and the two cheer-position helpers; it stays null until a load
    /// succeeds.
    /// </summary>
    static SLGBattleConst s_slg_const;

    //{"attacker_card_type":201511,
    //"defender_card_type":201511,
    //"slg_enter_count":1,
    //"has_wall":true,
    //"is_real_battle":true,
    //"attacker_attack":1000,"attacker_life":1000,
    //"defender_attack":1000,"defender_life":1000,
    //"attacker_general_captured":false,"defender_general_captured":false,
    //"player_is_attacker":true,
    //"attacker_troop_begin":[{"m_category":1,"m_id":1028,"m_num":3788,"m_tier":1},{"m_category":2,"m_id":1031,"m_num":8039,"m_tier":1}],
    //"attacker_troop_end":[{"m_category":1,"m_id":1028,"m_num":1810,"m_tier":1},{"m_category":2,"m_id":1031,"m_num":1811,"m_tier":1}],
    //"defender_troop_begin":[{"m_category":0,"m_id":1128,"m_num":6827,"m_tier":1},{"m_category":1,"m_id":1129,"m_num":1876,"m_tier":1}],
    //"defender_troop_end":[{"m_category":0,"m_id":1128,"m_num":5009,"m_tier":1},{"m_category":3,"m_id":1136,"m_num":1275,"m_tier":1}],
    //"is_attacker_win":true,"wait_show_battle_result":2.000000,"wait_end_battle_after_show_result":0.500000}
    public static SLGBattleInput ParseSLGBattleInput(string input_json)
    {
        // Keys guarded by HasField are optional and keep the SLGBattleInput default when absent;
        // every other key is read without a presence check.
        JSONObject json = new JSONObject(input_json);
        SLGBattleInput input = new SLGBattleInput();

        input.attacker_card_type = json["attacker_card_type"].AsInt();
        input.defender_card_type = json["defender_card_type"].AsInt();
        if (json.HasField("slg_enter_count"))
        {
            input.slg_enter_count = json["slg_enter_count"].AsInt();
        }
        input.has_wall = json["has_wall"].AsBool();
        input.is_real_battle = json["is_real_battle"].AsBool();

        input.attacker_attack = json["attacker_attack"].AsLong();
        input.attacker_life = json["attacker_life"].AsLong();
        input.defender_attack = json["defender_attack"].AsLong();
        input.defender_life = json["defender_life"].AsLong();
        input.attacker_general_captured = json["attacker_general_captured"].AsBool();
        input.defender_general_captured = json["defender_general_captured"].AsBool();

        input.player_is_attacker = json["player_is_attacker"].AsBool();

        input.is_user_can_release_skill = json["is_user_can_release_skill"].AsBool();

        // !!may no exsit for test
        if (json.HasField("template_index"))
        {
            input.template_index = json["template_index"].AsInt();
        }

        // add attacker troops
        int troop_count = 0;
        // Each entry is appended to attacker_begin through FillTroop and its m_num is summed; the
        // sample above gives 3788+8039=11827 for attacker_begin_total_num.
        for (int i = 0, count = json["attacker_troop_begin"].AsArray().Count; i < count; ++i)
        {
            JSONObject data = json["attacker_troop_begin"][i];
            SLGBattleInputTroop new_data = FillTroop(input.attacker_begin, data);
            troop_count += new_data.m_num;
        }
        input.attacker_begin_total_num = troop_count;

        troop_count = 0;
        // Same pass for the attacker's end state; the sample's 1810+1811=3621 is written both to
        // attacker_end_total_num and to its original_ copy.
        for (int i = 0, count = json["attacker_troop_end"].AsArray().Count; i < count; ++i)
        {
            JSONObject data = json["attacker_troop_end"][i];
            SLGBattleInputTroop new_data = FillTroop(input.attacker_end, data);
            troop_count += new_data.m_num;
        }
        input.attacker_end_total_num = troop_count;
        input.original_attacker_end_total_num = troop_count;

        // add dedfender troops
        troop_count = 0;
        // Defender starting troops; the sample gives 6827+1876=8703.
        for (int i = 0, count = json["defender_troop_begin"].AsArray().Count; i < count; ++i)
        {
            JSONObject data = json["defender_troop_begin"][i];
            SLGBattleInputTroop new_data = FillTroop(input.defender_begin, data);
            troop_count += new_data.m_num;
        }
        input.defender_begin_total_num = troop_count;

        troop_count = 0;
        // Defender end entries go to defender_default_end, the outcome without a skill release;
        // the sample gives 5009+1275=6284, stored in both the working total and its original_
        // copy.
        for (int i = 0, count = json["defender_troop_end"].AsArray().Count; i < count; ++i)
        {
            JSONObject data = json["defender_troop_end"][i];
            SLGBattleInputTroop new_data = FillTroop(input.defender_default_end, data);
            troop_count += new_data.m_num;
        }
        input.defender_end_default_total_num = troop_count;
        input.original_defender_end_default_total_num = troop_count;

        // The skill-released end state is optional: when the key yields null, neither its list nor
        // its two totals are touched, so they keep whatever SLGBattleInput starts them with.
        troop_count = 0;
        JSONObject defenderSkillTroop = json["defender_troop_end_skill_released"];
        if (defenderSkillTroop != null)
        {
            for (int i = 0, count = defenderSkillTroop.AsArray().Count; i < count; ++i)
            {
                JSONObject data = defenderSkillTroop[i];
                SLGBattleInputTroop new_data = FillTroop(input.defender_end_skill_released, data);
                troop_count += new_data.m_num;
            }
            input.defender_end_skill_released_total_num = troop_count;
            input.original_defender_end_skill_released_total_num = troop_count;
        }

        input.is_attacker_win_default = json["is_attacker_win"].AsBool();
        // Without a separate skill-released outcome, that outcome copies the default one, so both
        // cases name the same winner.
        if (json.HasField("is_attacker_win_skill_released"))
        {
            input.is_attacker_win_skill_released = json["is_attacker_win_skill_released"].AsBool();
        }
        else
        {
            input.is_attacker_win_skill_released = input.is_attacker_win_default;
        }
        // Wait times default to 2 and 0.5 seconds and are overwritten only by keys that are
        // present; the sample above sets the same values explicitly.
        input.wait_show_battle_result = 2f;
        input.wait_end_battle_after_show_result = 0.5f;

        if (json.HasField("wait_show_battle_result"))
        {
            input.wait_show_battle_result = json["wait_show_battle_result"].AsFloat();
        }
        if (json.HasField("wait_end_battle_after_show_result"))
        {
            input.wait_end_battle_after_show_result = json["wait_end_battle_after_show_result"].AsFloat();
        }
        input.low_level_slg_battle_character = json["low_level_slg_battle_character"].AsBool();

        // Card lists keep only type id and form stage per card, in JSON order.
        for (int i = 0, count = json["attacker_card_list"].AsArray().Count; i < count; ++i)
        {
            JSONObject data = json["attacker_card_list"][i];
            int type_id = data.GetField("type_id").AsInt();
            int form_stage = data.GetField("form_stage").AsInt();
            input.attaker_card_list.Add(new SLGBattleInputCard(type_id, form_stage));
        }

        for (int i = 0, count = json["defender_card_list"].AsArray().Count; i < count; ++i)
        {
            JSONObject data = json["defender_card_list"][i];
            int type_id = data.GetField("type_id").AsInt();
            int form_stage = data.GetField("form_stage").AsInt();
            input.defender_card_list.Add(new SLGBattleInputCard(type_id, form_stage));
        }

        // new_hand_guide is parsed only when present; otherwise newHandGuide keeps its default.
        if (json.HasField("new_hand_guide"))
        {
            input.newHandGuide = SLGBattleInputNewHandGuide.ParseData(json["new_hand_guide"]);
        }

        return input;
    }

    /// <summary>
    /// Builds one troop from an m_id/m_num/m_tier/m_category object, appends it to the given list
    /// and also returns it, so callers can add its m_num to a running total without looking it up
    /// again.
    /// </summary>
    public static SLGBattleInputTroop FillTroop(List<SLGBattleInputTroop> troops, JSONObject troopJsonObj)
    {
        int id = troopJsonObj["m_id"].AsInt();
        int num = troopJsonObj["m_num"].AsInt();
        int tier = troopJsonObj["m_tier"].AsInt();
        TroopType type = ParseTroopType(troopJsonObj["m_category"].AsInt()); //eArmyCategory
        SLGBattleInputTroop data = new SLGBattleInputTroop(id, num, type, tier);
        troops.Add(data);

        return data;
    }

    /// <summary>
    /// Maps category 0, 1, 2, 3 to Infantry, Archer, Calvary, Siege; any other value, such as 7 or
    /// -1, also becomes Infantry, so unknown categories never fail but merge with infantry in every
    /// per-type dictionary.
    /// </summary>
    public static TroopType ParseTroopType(int type)
    {
        switch (type)
        {
            case 0:
                return TroopType.Infantry;
            case 1:
                return TroopType.Archer;
            case 2:
                return TroopType.Calvary;
            case 3:
                return TroopType.Siege;
        }
        return TroopType.Infantry;
    }

    /// <summary>
    /// Loads once and caches; if InitBaseData returns null, the cache stays null and the next call
    /// tries the load again.
    /// </summary>
    public static SLGBattleConst ReadConfig()
    {
        if (s_slg_const == null)
        {
            s_slg_const = InitBaseData("op_slg_config");
        }

        return s_slg_const;
    }

    /// <summary>
    /// Returns null after logging when the table is missing, has no bytes, or does not decode as
    /// valid JSON; in each failure case m_data is left as it was.
    /// </summary>
    public static SLGBattleConst InitBaseData(string table_name)//初始化基础数据
    {
        TableItem table = Database.GetTable(table_name);
        if (table == null)
        {
            Debug.LogError(table_name + " no exist");
            return null;
        }

        byte[] json_data = table.m_data;
        if (json_data == null)
        {
            Debug.LogError(table_name + " bytes no exist");
            return null;
        }
        JSONObject json = new JSONObject(json_data, false);
        if (!JSONObject.IsValid(json))
        {
            Debug.LogError(table_name + "json invalid");
            return null;
        }
        table.m_data = null;    // 不会被卸载，所以干脆重置掉，防止吃内存

        // Because m_data is cleared above, a later InitBaseData on the same TableItem would hit
        // the "bytes no exist" branch; ReadConfig's cache is what keeps the parsed result
        // reachable.
        return ReadConfigCallback(json);
    }

    /// <summary>
    /// Looks up a resource type and yields its m_name only when the class is Effect; a missing type
    /// or a Prefab or SLGBattleModel resource returns null and adds nothing. A found path is
    /// appended to assetPathList only once, so types repeated across cards do not duplicate
    /// entries.
    /// </summary>
    static string GetAndAddAssetPath(int resourceType, ref Dictionary<int, SLGBattleResourceConfig> resourceConfigDict, ref List<string> assetPathList)
    {
        SLGBattleResourceConfig rescoureConfig;
        string path = null;
        if (resourceConfigDict.TryGetValue(resourceType, out rescoureConfig))
        {
            if (rescoureConfig.m_class == SLGBattleResourceClass.Effect)
            {
                path = rescoureConfig.m_name;
            }
        }

        if (path != null && !assetPathList.Contains(path))
        {
            assetPathList.Add(path);
        }

        return path;
    }

    /// <summary>
    /// Walks each card's big move (skill, release and hint effects) and each of its skills (skill,
    /// release and trajectory effects), turning every effect's m_type into an asset path through
    /// GetAndAddAssetPath. Each path appears once, in the order first met; an empty id array gives
    /// an empty result. It calls ReadConfig itself, so the config is loaded on demand.
    /// </summary>
    public static string[] GetSLGCardSkillEffectAssetList(int[] cardTypeIdList)
    {
        List<string> assestList = new List<string>();

        SLGBattleConst slgConst = SLGBattleUtil.ReadConfig();
        SLGBattleCardConfig cardConfig = slgConst.slg_card_config;
        Dictionary<int, SLGBattleResourceConfig> resourceConfigDict = slgConst.resource_config;

        for (int i = 0; i < cardTypeIdList.Length; ++i)
        {
            int cardId = cardTypeIdList[i];
            CardAIInfo cardAIInfo = cardConfig.GetCardAIInfo(cardId);

            if (cardAIInfo.BigMove != null)
            {
                CardAIBigMove bigMove = cardAIInfo.BigMove;
                if (bigMove.SkillEffect != null)
                {
                    int resourceId = bigMove.SkillEffect.m_type;
                    GetAndAddAssetPath(resourceId, ref resourceConfigDict, ref assestList);
                }
                if (bigMove.ReleaseEffect != null)
                {
                    int resourceId = bigMove.ReleaseEffect.m_type;
                    GetAndAddAssetPath(resourceId, ref resourceConfigDict, ref assestList);
                }
                if (bigMove.HintEffect != null)
                {
                    int resourceId = bigMove.HintEffect.m_type;
                    GetAndAddAssetPath(resourceId, ref resourceConfigDict, ref assestList);
                }
            }

            for (int j = 0; j < cardAIInfo.CardAISkills.Count; ++j)
            {
                CardAISkill cardSkill = cardAIInfo.CardAISkills[j];
                if (cardSkill.SkillEffect != null)
                {
                    int resourceId = cardSkill.SkillEffect.m_type;
                    GetAndAddAssetPath(resourceId, ref resourceConfigDict, ref assestList);
                }
                if (cardSkill.ReleaseEffect != null)
                {
                    int resourceId = cardSkill.ReleaseEffect.m_type;
                    GetAndAddAssetPath(resourceId, ref resourceConfigDict, ref assestList);
                }
                if (cardSkill.TrajectoryEffect != null)
                {
                    int resourceId = cardSkill.TrajectoryEffect.m_type;
                    GetAndAddAssetPath(resourceId, ref resourceConfigDict, ref assestList);
                }
            }
        }

        return assestList.ToArray();
    }

    /// <summary>
    /// Fills SLGBattleConst field by field; add_buff_zone_radius is read from the
    /// "buff_zone_radius" key, while the other scalar fields use keys matching their own names.
    /// </summary>
    static SLGBattleConst ReadConfigCallback(JSONObject json)
    {
        SLGBattleConst slg_const = new SLGBattleConst();
        slg_const.min_end_time = json["min_end_time"].AsInt();
        slg_const.max_end_time = json["max_end_time"].AsInt();
        slg_const.min_wall_fall_time = json["min_wall_fall_time"].AsInt();
        slg_const.max_wall_fall_time = json["max_wall_fall_time"].AsInt();
        slg_const.infantry_attack_range = json["infantry_attack_range"].AsFloat();
        slg_const.calvary_attack_range = json["calvary_attack_range"].AsFloat();
        slg_const.range_attack_range = json["range_attack_range"].AsFloat();
        slg_const.siege_attack_range = json["siege_attack_range"].AsFloat();
        slg_const.wall_attack_interval = json["wall_attack_interval"].AsFloat();
        slg_const.wall_attack_range = json["wall_attack_range"].AsFloat();
        slg_const.symmetric_center = ParseJsonVector(json["symmetric_center"]);
        slg_const.attacker_cheer_pos = ParseJsonVector(json["attacker_cheer_pos"]);
        slg_const.defender_cheer_pos = ParseJsonVector(json["defender_cheer_pos"]);
        slg_const.add_buff_zone_radius = json["buff_zone_radius"].AsFloat();
        slg_const.troop_blood_tween_time = json["troop_blood_tween_time"].AsFloat();
        slg_const.wall_blood_tween_time = json["wall_blood_tween_time"].AsFloat();
        slg_const.moral_tween_time = json["moral_tween_time"].AsFloat();
        slg_const.wall_blood_change_count_min = json["wall_blood_change_count_min"].AsInt();
        slg_const.wall_blood_change_count_max = json["wall_blood_change_count_max"].AsInt();
        slg_const.one_ace_wall_blood_change_count_min = json["one_ace_wall_blood_change_count_min"].AsInt();
        slg_const.one_ace_wall_blood_change_count_max = json["one_ace_wall_blood_change_count_max"].AsInt();
        slg_const.wall_blood_lose_per_time_min = json["wall_blood_lose_per_time_min"].AsFloat();
        slg_const.wall_blood_lose_per_time_max = json["wall_blood_lose_per_time_max"].AsFloat();
        slg_const.one_ace_wall_blood_lose_per_time_min = json["one_ace_wall_blood_lose_per_time_min"].AsFloat();
        slg_const.one_ace_wall_blood_lose_per_time_max = json["one_ace_wall_blood_lose_per_time_max"].AsFloat();
        slg_const.one_ace_min_time = json["one_ace_min_time"].AsFloat();
        slg_const.one_ace_basic_time = json["one_ace_basic_time"].AsFloat();
        slg_const.troop_die_ratio = json["troop_die_ratio"].AsFloat();
        slg_const.troop_distance_of_wall = json["troop_distance_of_wall"].AsFloat();
        slg_const.health_bar_offset_y = json["health_bar_offset_y"].AsFloat();
        slg_const.wall_health_bar_offset_y = json["wall_health_bar_offset_y"].AsFloat();
        slg_const.troop_cheer_pos_realtive_radius_min = json["troop_cheer_pos_realtive_radius_min"].AsFloat();
        slg_const.troop_cheer_pos_realtive_radius_max = json["troop_cheer_pos_realtive_radius_max"].AsFloat();
        slg_const.dragon_cheer_pos_realtive_radius = json["dragon_cheer_pos_realtive_radius"].AsFloat(); // 翅膀不能离得太远
        slg_const.wall_not_fall_defender_cheer_center_pos = ParseJsonVector(json["wall_not_fall_defender_cheer_center_pos"]);

        // walk_speed
        JSONObject walkSpeed = json["walk_speed"];
        // Per-type tables use Dictionary.Add, so two entries resolving to the same TroopType throw
        // ArgumentException. Because unknown type codes fall back to Infantry, an unknown code
        // next to a real infantry entry counts as a duplicate too. The same holds for the charge,
        // retreat, range-shoot, scale and attack-interval tables below.
        for (int i = 0, count = walkSpeed.AsArray().Count; i < count; ++i)
        {
            JSONObject walkSpeedItem = walkSpeed[i];
            int type = walkSpeedItem["type"].AsInt();
            float speed = walkSpeedItem["speed"].AsFloat();
            slg_const.walk_speed_dict.Add(ParseTroopType(type), speed);
        }
        // Plain integer list, kept in JSON order.
        JSONObject temp = json["mul_enter_slg_wall_blood_change_cout"];
        for (int i = 0, count = temp.AsArray().Count; i < count; ++i)
        {
            slg_const.mul_enter_slg_wall_blood_change_cout.Add(temp[i].AsInt());
        }

        // charge_speed
        walkSpeed = json["charge_speed"];
        for (int i = 0, count = walkSpeed.AsArray().Count; i < count; ++i)
        {
            JSONObject walkSpeedItem = walkSpeed[i];
            int type = walkSpeedItem["type"].AsInt();
            float speed = walkSpeedItem["speed"].AsFloat();
            slg_const.charge_speed_dict.Add(ParseTroopType(type), speed);
        }

        // retreat_speed
        walkSpeed = json["retreat_speed"];
        for (int i = 0, count = walkSpeed.AsArray().Count; i < count; ++i)
        {
            JSONObject walkSpeedItem = walkSpeed[i];
            int type = walkSpeedItem["type"].AsInt();
            float speed = walkSpeedItem["speed"].AsFloat();
            slg_const.retreat_speed_dict.Add(ParseTroopType(type), speed);
        }

        // range_shoot_anim_param
        JSONObject range_shoot_anim_param = json["range_shoot_anim_param"];
        for (int i = 0, count = range_shoot_anim_param.AsArray().Count; i < count; ++i)
        {
            JSONObject range_shoot_anim_param_item = range_shoot_anim_param[i];
            TroopType type = ParseTroopType(range_shoot_anim_param_item["type"].AsInt());
            float time = range_shoot_anim_param_item["time"].AsFloat();
            float fly_time = range_shoot_anim_param_item["fly_time"].AsFloat();
            float max_height = range_shoot_anim_param_item["max_height"].AsFloat(); ;
            float spawn_height = range_shoot_anim_param_item["spawn_height"].AsFloat();

            slg_const.range_shoot_anim_param_dict.Add(type, new RangeConfig(type, time, fly_time, max_height, spawn_height));
        }

        // Iterates by keys_count rather than AsArray().Count; each entry must have at least two
        // elements, and only the first two are kept, as a two-item list.
        for (int i = 0, count = json["general_enhance_troop_morale_time"].keys_count; i < count; ++i)
        {
            JSONObject enhanceInfos = json["general_enhance_troop_morale_time"][i];
            List<int> enhanceInfosList = new List<int>()
            {
                enhanceInfos[0].AsInt(), enhanceInfos[1].AsInt()
            };
            slg_const.general_enhance_troop_morale_time.Add(enhanceInfosList);
        }

        // This dictionary is what GetSLGCardSkillEffectAssetList later resolves effect types
        // against.
        slg_const.resource_config = ParseResourceConfig(json["resource"]);
        // ParseTemplateConfig replaces template_list entirely, while ParseFormationConfig adds
        // into the existing formation_config_dict.
        ParseTemplateConfig(json["template"], ref slg_const);
        ParseFormationConfig(json["formation"], ref slg_const);
        slg_const.slg_editor_data = SLGEditorData.ParseData(json["edit_data"]);
        slg_const.slg_card_config = SLGBattleCardConfig.ParseData(json["card_config"]);
        slg_const.card_skill_config = SLGBattleSkillConfig.ParseData(json["card_skill_config"]);


        for (int i = 0, count = json["troop_scale"].AsArray().Count; i < count; ++i)
        {
            JSONObject troop_scale_item = json["troop_scale"][i];
            int type = troop_scale_item["type"].AsInt();
            float scaleVale = troop_scale_item["scale_vale"].AsFloat();
            slg_const.troop_scale_dict.Add(ParseTroopType(type), scaleVale);
        }

        for (int i = 0, count = json["troop_attaker_interval"].AsArray().Count; i < count; ++i)
        {
            JSONObject troop_scale_item = json["troop_attaker_interval"][i];
            int type = troop_scale_item["type"].AsInt();
            float interval = troop_scale_item["interval"].AsFloat();
            slg_const.troop_attaker_interval_dict.Add(ParseTroopType(type), interval);
        }
        // Each list element is a three-number array parsed by ParseJsonVector; the ipad variants
        // are read from their own keys.
        slg_const.attacker_general_position = ParseVectorList(json["attacker_general_postion"]);
        slg_const.attacker_general_ipad_position = ParseVectorList(json["attacker_general_ipad_postion"]);
        slg_const.defender_general_position = ParseVectorList(json["defender_general_postion"]);
        slg_const.defender_general_ipad_position = ParseVectorList(json["defender_general_ipad_postion"]);

        // slg camera config
        slg_const.slg_camera_config = SLGBattleCameraConfig.ParseData(json["camera_config"]);

        slg_const.slg_troop_die_animation = SLGBattleTroopDieAniamtion.ParseData(json["troop_die_animation"]);
        return slg_const;
    }

    /// <summary>
    /// Counts elements with keys_count and turns each [x, y, z] array into a Vector3, keeping
    /// order.
    /// </summary>
    static List<Vector3> ParseVectorList(JSONObject json)
    {
        List<Vector3> temp = new List<Vector3>();

        for (int i = 0, count = json.keys_count; i < count; ++i)
        {
            JSONObject posjson = json[i];
            temp.Add(ParseJsonVector(posjson));
        }

        return temp;
    }

    /// <summary>
    /// Builds one list per top-level entry; each inner item is a min/max pair with a per-type model
    /// count. If two model entries map to the same TroopType, Dictionary.Add throws, the empty
    /// catch swallows it and the first count is kept: types 0 and 9 both become Infantry, so only
    /// the type 0 count survives.
    /// </summary>
    static void ParseTemplateConfig(JSONObject json, ref SLGBattleConst slg_const)
    {
        slg_const.template_list = new List<List<SLGBattleTemplate>>();
        for (int cfg_index = 0, count = json.AsArray().Count; cfg_index < count; ++cfg_index)
        {
            List<SLGBattleTemplate> template = new List<SLGBattleTemplate>();
            slg_const.template_list.Add(template);

            JSONObject json_template = json[cfg_index];
            for (int i = 0, count1 = json_template.AsArray().Count; i < count1; ++i)
            {
                int min = json_template[i]["min"].AsInt();
                int max = json_template[i]["max"].AsInt();
                SLGBattleTemplate new_template = new SLGBattleTemplate(min, max);
                JSONObject model_json = json_template[i]["model_num"];
                for (int j = 0, model_count = model_json.AsArray().Count; j < model_count; ++j)
                {
                    JSONObject model_item = model_json[j];
                    TroopType type = ParseTroopType(model_item["type"].AsInt());
                    int model_num = model_item["num"].AsInt();
                    try
                    {
                        new_template.m_model_num_dict.Add(type, model_num);
                    }
                    catch (Exception)
                    {
                    }
                }

                template.Add(new_template);
            }
        }
    }

    /// <summary>
    /// One SLGBattleFormation per troop type, holding center points and relative positions written
    /// as {"x","y","z"} objects. Unlike the template parser, a duplicate type here is not caught
    /// and makes Dictionary.Add throw.
    /// </summary>
    static void ParseFormationConfig(JSONObject json, ref SLGBattleConst slg_const)
    {
        for (int i = 0, count = json.AsArray().Count; i < count; ++i)
        {
            JSONObject formation = json[i];
            TroopType type = ParseTroopType(formation["type"].AsInt());
            SLGBattleFormation slgFormation = new SLGBattleFormation();
            for (int j = 0, j_count = formation["center"].AsArray().Count; j < j_count; ++j)
            {
                slgFormation.m_center_list.Add(ParseJsonRealVector(formation["center"][j]));
            }

            for (int j = 0, j_count = formation["relative_pos"].AsArray().Count; j < j_count; ++j)
            {
                slgFormation.m_relative_pos_list.Add(ParseJsonRealVector(formation["relative_pos"][j]));
            }

            slg_const.formation_config_dict.Add(type, slgFormation);
        }
    }

    /// <summary>
    /// Keys each resource by its type id, so a repeated id throws from Dictionary.Add. Double-quote
    /// characters are stripped from the name, so a name stored with surrounding quote marks comes
    /// out bare.
    /// </summary>
    static Dictionary<int, SLGBattleResourceConfig> ParseResourceConfig(JSONObject json)
    {
        Dictionary<int, SLGBattleResourceConfig> dictionary = new Dictionary<int, SLGBattleResourceConfig>();

        for (int i = 0, count = json.AsArray().Count; i < count; ++i)
        {
            JSONObject resourceConfig = json[i];

            string name = resourceConfig["name"].AsString().Replace("\"", string.Empty);
            int type = resourceConfig["type"].AsInt();
            SLGBattleResourceClass resClass = ParseResourceClass(resourceConfig["class"].AsInt());
            float duration = resourceConfig["duration"].AsFloat();

            SLGBattleResourceConfig config = new SLGBattleResourceConfig(name, type, resClass, duration);
            dictionary.Add(type, config);
        }

        return dictionary;
    }

    /// <summary>
    /// Codes 0, 1, 2 map to Effect, Prefab, SLGBattleModel; any other code is treated as Effect,
    /// which makes it eligible for the card asset list.
    /// </summary>
    public static SLGBattleResourceClass ParseResourceClass(int inClass)
    {
        switch (inClass)
        {
            case 0:
                return SLGBattleResourceClass.Effect;
            case 1:
                return SLGBattleResourceClass.Prefab;
            case 2:
                return SLGBattleResourceClass.SLGBattleModel;
        }

        return SLGBattleResourceClass.Effect;
    }

    /// <summary>
    /// Reads a positional array: [1, 0, 2] becomes (1, 0, 2).
    /// </summary>
    internal static Vector3 ParseJsonVector(JSONObject json)
    {
        return new Vector3(json[0].AsFloat(), json[1].AsFloat(), json[2].AsFloat());
    }

    /// <summary>
    /// Reads a keyed object instead: {"x":1,"y":0,"z":2} becomes (1, 0, 2); formations use this
    /// form, the other config vectors use ParseJsonVector.
    /// </summary>
    internal static Vector3 ParseJsonRealVector(JSONObject json)
    {
        return new Vector3(json["x"].AsFloat(), json["y"].AsFloat(), json["z"].AsFloat());
    }

    /// <summary>
    /// Halves a movement speed, e.g. 4 becomes an animator speed of 2.
    /// </summary>
    public static float ToAnimSpeed(float speed)
    {
        return speed * 0.5f;
    }

    /// <summary>
    /// Only Infantry and Calvary count as melee; Archer and Siege do not.
    /// </summary>
    public static bool IsMelee(TroopType type)
    {
        return (type == TroopType.Infantry || type == TroopType.Calvary);
    }

    /// <summary>
    /// Fires the trigger, then applies playback speed and update mode; UnscaledTime keeps the
    /// animation moving when Time.timeScale changes, for example to 0.
    /// </summary>
    public static void PlayAnimTrigger(Animator animator, string state_name, float speed = 1f, bool ignoreTimeScale = false)
    {
        animator.SetTrigger(state_name);
        animator.speed = speed;
        if (ignoreTimeScale)
        {
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
        else
        {
            animator.updateMode = AnimatorUpdateMode.Normal;
        }

        animator.speed = speed;
    }

    /// <summary>
    /// Works on layer 0 only. With restart false and the named state already at normalizedTime 0.5,
    /// nothing is replayed; at 0.97 it restarts from time 0. Speed and update mode are applied in
    /// every case, so a call can change them without restarting the state.
    /// </summary>
    public static void PlayAnimState(Animator animator, string state_name, bool restart, float speed = 1f, bool ignoreTimeScale = false)
    {
        //如果要求重新播动画，或者不是当前正在播的动画，或者当前动画已播放到0.95以后，才切换
        if (restart || !animator.GetCurrentAnimatorStateInfo(0).IsName(state_name) || animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
        {
            // Animator.Play 是同步函数，可能会比较耗。。。
            animator.Play(state_name, 0, 0);
        }
        if (ignoreTimeScale)
        {
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
        else
        {
            animator.updateMode = AnimatorUpdateMode.Normal;
        }

        animator.speed = speed;
    }

    /// <summary>
    /// Comparing squared distance with 1 equals comparing true distance with 1 unit: (0,0,0) to
    /// (0.6,0,0.7) gives 0.36+0.49=0.85, so it counts as arrived.
    /// </summary>
    public static bool ArriveAt(Vector3 trans_pos, Vector3 target)
    {
        float dist = SqrDistance(trans_pos, target);
        return (dist < 1f);
    }

    /// <summary>
    /// Squared Euclidean distance with no square root; compare it only against squared thresholds.
    /// </summary>
    public static float SqrDistance(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x;
        float dy = a.y - b.y;
        float dz = a.z - b.z;

        return dx * dx + dy * dy + dz * dz;
    }

    /// <summary>
    /// Returns a point on the circle's edge, not inside it, in the XZ plane with y = 0; an angle of
    /// 90 degrees with radius 2 gives (2, 0, 0).
    /// </summary>
    public static Vector3 GenerateRandomCircle(float radius)
    {
        float angle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
        float x = Mathf.Sin(angle) * radius;
        float y = Mathf.Cos(angle) * radius;
        Vector3 pos = new Vector3(x, 0, y);

        return pos;
    }

    /// <summary>
    /// Includes inactive children. Every ParticleIgnoreTimeScale in the subtree is destroyed first,
    /// then at most one is added on the root, so repeated calls do not stack components; Destroy
    /// takes effect at the end of the frame, so the old ones still exist until then.
    /// </summary>
    public static void SetAnimationIgnoreTimeScale(GameObject root, bool ignore)
    {
        Animator[] animators = root.GetComponentsInChildren<Animator>(true);
        for (int i = 0; i < animators.Length; ++i)
        {
            animators[i].updateMode = ignore ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
        }

        ParticleIgnoreTimeScale[] ptis = root.GetComponentsInChildren<ParticleIgnoreTimeScale>(true);
        for (int i = 0; i < ptis.Length; ++i)
        {
            UnityEngine.Object.Destroy(ptis[i]);
        }
        if (ignore)
        {
            root.AddComponent<ParticleIgnoreTimeScale>();
        }
    }

    /// <summary>
    /// Midpoint of the two world positions.
    /// </summary>
    public static Vector3 CenterOfTwoTransform(Transform t1, Transform t2)
    {
        Vector3 pos = t1.position + t2.position;

        return (pos * 0.5f);
    }

    /// <summary>
    /// Reads the cache directly; ReadConfig must have loaded it first.
    /// </summary>
    public static Vector3 WallNotFallDefenderCheerCenterPos()
    {
        return s_slg_const.wall_not_fall_defender_cheer_center_pos;
    }

    /// <summary>
    /// Random point on the edge of a circle whose radius comes from
    /// dragon_cheer_pos_realtive_radius; the cache must already be loaded.
    /// </summary>
    public static Vector3 GetDragonRelativeCheerPosOffset()
    {
        return SLGBattleUtil.GenerateRandomCircle(s_slg_const.dragon_cheer_pos_realtive_radius);
    }

    /// <summary>
    /// Linear, case-sensitive scan of parameter names; returns false when none match.
    /// </summary>
    public static bool IsAniamtorHasParameter(string paramName, Animator animator)
    {
        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.name == paramName)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Matches the string against each Ease name exactly and case-sensitively: "InQuad" gives
    /// Ease.InQuad, while "inquad" or any unmatched string falls back to Ease.Linear.
    /// </summary>
    public static Ease GetEnumValue(string val)
    {
        System.Array easeValues = Enum.GetValues(typeof(Ease));
        foreach (Ease easeVlaue in easeValues)
        {
            if (val.Equals(easeVlaue.ToString()))
            {
                return easeVlaue;
            }
        }
        return Ease.Linear;
    }
}
