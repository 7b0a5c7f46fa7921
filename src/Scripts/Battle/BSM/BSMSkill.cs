/*
 * Plain data for the battle state machine's skills. A skill holds its cooldown, its level bonuses,
 * its type and the camp it targets, plus two lists of segments. Each segment pairs a list of
 * effects with one damage description. That description's info list gives a calculate mode and
 * factor per entry.
 */
using System.Collections.Generic;

// A card's skill: normal segments (used actively) and passive segments (triggered effects).
public class BSMSkill
{
    public int skill_id;
    public int skill_index;
    public int skill_level;
    public int cur_cd;
    public int max_cd;
    public int levelup_cure_up;
    public int levelup_shield_up;
    public int levelup_damage_up;
    public int display_num;
    public string skill_name;
    public EnumBSMSkillType skill_type;
    public EnumSkillAvailableArea available_area;
    public EnumBSMTargetCamp target_camp;
    /// <summary>
    /// Both segment lists start empty rather than null, so a loop over them needs no null check.
    /// </summary>
    public List<BSMSkillSegment> normal_skill = new List<BSMSkillSegment>();
    public List<BSMSkillSegment> passive_skill = new List<BSMSkillSegment>();
}

public class BSMSkillSegment
{
    public List<BSMEffect> effect_list = new List<BSMEffect>();
    /// <summary>
    /// Every new segment gets its own damage record, so skill_damage is not null unless something
    /// assigns null to it.
    /// </summary>
    public BSMSkillDamage skill_damage = new BSMSkillDamage();
}

public class BSMSkillDamage
{
    public EnumBSMDamageType damage_type;
    public EnumBSMTargetType target_type;
    /// <summary>
    /// One damage description can hold several entries, each with its own calculate mode and
    /// factor.
    /// </summary>
    public List<BSMDamageInfo> damage_info_list = new List<BSMDamageInfo>();
}

public class BSMDamageInfo
{
    public EnumBSMDamageCalculateMode damage_calculate_mode;
    public int damage_factor;
}

// One effect of a skill segment or rune set; AddBuffToTarget turns it into a buff. A class: merged in place.
public class BSMEffect
{
    public int effect_id;
    public int effect_value;
    public int round_duration;
    public int duration_type;
    public int rate;
    public int order;
    public bool is_buff;
    public bool is_accumulation;
    public bool is_trigger_in_controlled;
    public bool ignore_resist;
    public BSMBuffFrom effect_from;
    /// <summary>
    /// A reference back to a skill, so several effects can point at the same BSMSkill object.
    /// </summary>
    public BSMSkill source_skill;
    public EnumBSMTargetType target_type;
    public BSMEffectTriggerCondition trigger_condition;
}

public class DamageResult
{
    public bool is_cause_damage;
    public int received_damage;
    public int final_damage;
}
