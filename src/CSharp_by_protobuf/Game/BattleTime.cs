/*
 * Battle timing data read from a JSON object. BattleTime splits the input into a "skill" section
 * and an "other" section. The "skill" section becomes per-skill BattleSkillTime entries that map
 * card ids to a BattleSkillPlayerEnemyTime list. The "other" section becomes BattleOtherTime's six
 * fixed durations.
 */
using UnityEngine;
using System.Collections.Generic;

//战斗task时间
public class BattleSkillPlayerEnemyTime : BaseData
{
    /// <summary>
    /// Following the shape noted below, index 0 holds the player value and index 1 the enemy value,
    /// which is how GameData reads it.
    /// </summary>
    public List<int> list;

    public BattleSkillPlayerEnemyTime()
    {

    }

    public bool TryParse(JSONObject json)
    {
        return BaseDataUtil.TryParse(json, out list);
    }
}

/*
    skill_id : {
        card_id : { player, enemy }
    }
*/
public class BattleSkillTime : BaseData
{
    public Dictionary<int, BattleSkillPlayerEnemyTime> card_time_dict;

    public bool TryParse(JSONObject json)
    {
        return BaseDataUtil.TryParse<BattleSkillPlayerEnemyTime>(json, out card_time_dict);
    }
}

//战斗技能播放结束后时长
public class BattleOtherTime : BaseData
{
    public int enter_level_1_time;
    public int enter_other_level_time;
    public int leave_level_time;
    public int skip_round_time;
    public int control_removed_time;
    public int soul_protected_time;

    public BattleOtherTime()
    {

    }

    public bool TryParse(JSONObject json)
    {
        // JSON keys differ from field names; for example, "enter_first_level" fills
        // enter_level_1_time. This method always reports success.
        enter_level_1_time = json["enter_first_level"].AsInt();
        enter_other_level_time = json["enter_other_level"].AsInt();
        leave_level_time = json["leave_level"].AsInt();
        skip_round_time = json["skip_round"].AsInt();
        control_removed_time = json["control_removed"].AsInt();
        soul_protected_time = json["soul_protected"].AsInt();
        return true;
    }
}

//添加战斗技能播放时间
public class BattleTime : BaseData
{
    public Dictionary<int, BattleSkillTime> skill_time_dict;//技能播放时间字典
    public BattleOtherTime other_time;//技能播放其他时间

    public bool TryParse(JSONObject json)
    {
        // The "other" section is parsed only when the "skill" section succeeds, and either failure
        // makes the whole parse return false.
        if (!BaseDataUtil.TryParse<BattleSkillTime>(json["skill"], out this.skill_time_dict))
        {
            return false;
        }
        if (!BaseDataUtil.TryParse<BattleOtherTime>(json["other"], out this.other_time))
        {
            return false;
        }
        return true;
    }
}
