/*
 * Holds a BSM battle card in two parts. base_info carries the stats and skills the card brings in;
 * BSMCardModel.CreateCard fills it from the card table. battle_info carries the values the card
 * has during the fight, the buffs on it, and their totals per round and per skill segment.
 * BSMBuffImpact gathers those totals, and its Clear resets one in place by copying each public
 * field from a fresh instance that is never changed.
 */
using System.Collections.Generic;
using System.Reflection;

// A card in the BSM battle: its fixed stats and its state in battle.
public class BSMCard
{
    public BSMCardBaseInfo base_info = new BSMCardBaseInfo();
    public BSMCardBattleInfo battle_info = new BSMCardBattleInfo();
}

/// <summary>
/// CreateCard sets type_id, star and lv (taken from its rank argument). When the table has a row,
/// it also sets property_id and the eight stats, and any column the row lacks reads as 0. With no
/// row, they all stay 0.
/// </summary>
public class BSMCardBaseInfo
{
    public int id;
    public int type_id;
    public int lv;
    public int star;
    public int hp;
    public int atk;
    public int defense;
    public int speed;
    public int critical_rate;
    public int critical_hurt;
    public int effect_hit;
    public int effect_resist;
    public BSMCardProperty property_id;
    public List<BSMSkill> skill_list = new List<BSMSkill>();
    public float scale;
    public int senior_skill_use_rate;
    public string card_name;
    public bool is_awaken;
}

/// <summary>
/// These values are kept apart from base_info; nothing in this class copies them across.
/// </summary>
public class BSMCardBattleInfo
{
    public int hp;
    public int atk;
    public int defense;
    public int speed;
    public int critical_rate;
    public int critical_hurt;
    public int effect_hit;
    public int effect_resist;
    public int current_hp;
    public int current_speed_progress;
    public int dead_at_turn;
    public int continue_round_added_round = -1; // -1: no continue round, as ClearCardBuff resets it
    public int continue_round_rate;
    public bool is_player;
    public bool is_boss;
    public bool is_dead;
    public bool is_dead_before;
    public bool is_leader;
    /// <summary>
    /// Starts true, unlike the other flags.
    /// </summary>
    public bool can_be_controlled = true;
    public int monster_usable_skill_num;
    /// <summary>
    /// Each card owns its own lists and impacts, created along with it.
    /// </summary>
    public List<BSMBuffBase> buff_list = new List<BSMBuffBase>();
    public List<BSMEffect> rune_sult_effect_list = new List<BSMEffect>();
    /// <summary>
    /// BSMBuffImpact.Clear resets an impact in place, so a reference held to it stays valid.
    /// </summary>
    public BSMBuffImpact round_buff_impact = new BSMBuffImpact();
    public BSMBuffImpact seg_buff_impact = new BSMBuffImpact();
}

// What the buffs on a card add up to, for a round (round_buff_impact) or a skill segment (seg_buff_impact).
// Ratios are in ten-thousandths.
public class BSMBuffImpact
{
    public int hp;
    public int energy;
    public int attack;
    public int defense;
    public int speed;
    public int critical_strike_ratio;
    public int hit_ratio;
    public int increase_damage_ratio;
    public int ignore_defense_ratio;
    public int ignore_defense_ratio_by_both_defense;
    public int soul_protect_ratio;
    public int speed_ceiling;
    public int suffer_self_damage;
    public int cooperate_hit_num;
    public int passive_critical_strike_ratio;
    public int passive_reflect_damage;
    public int passive_decrease_damage;
    public int passive_increase_damage;
    public int passive_decrease_damage_ratio;
    public int passive_increase_damage_ratio;
    public int damage_not_greater_than_hp_percent;
    public int damage_to_boss_not_greater_than_hp_percent;
    public int base_hp_ratio;
    public int base_attack_ratio;
    public int base_defense_ratio;
    public int base_energy_speed_ratio;
    public int base_critical_strike_ratio;
    public int base_passive_effect_ratio;
    public int base_effect_ratio;
    public int base_critical_strike_damage;
    public int new_added_skill_segments;
    public int extra_damage_by_defense;
    public int add_attack_bar_by_dizzy_count_value;

    public bool is_immune;
    public bool is_immune_controlled;
    public bool immune_speed_decrease;
    public bool is_unbeatable;
    public bool is_soul_protect;
    public bool is_restrain_all;
    public bool is_sleeping;
    public bool is_frozen;
    public bool is_dizzy;
    public bool is_forbidon_recover;
    public bool is_silence;
    public bool is_forbidon_heal;
    public bool is_revenge;
    public bool has_been_taunt;
    public bool cant_revive;
    public bool cant_use_passive_skill;
    public bool cant_add_enbuff;
    public bool buff_must_hit;
    public bool need_fire_boom;
    public bool need_continue_attack;
    public bool need_hit_back;
    public bool need_cooperate_hit;
    public bool unable_to_resurrect;
    public bool ignore_defense_by_both_defense;
    public bool suffer_damage_by_buff_giver;
    public bool need_append_attack;
    public bool need_hit_back_with_skill2;
    public bool need_hit_back_before_dead;
    public bool need_hit_back_after_attacked_multiple;
    public bool need_passive_resurgence;
    public bool is_need_balance_hp;
    public bool add_attack_bar_by_dizzy_count;

    public BSMCard taunter;
    public BSMSkill skill_hit_back_before_dead;
    public BSMSkill hit_back_skill_after_attacked_multiple;
    public BSMSkill passive_resurgence_skill;
    public BSMCard passive_resurgence_target;

    /// <summary>
    /// Built once and never written, so its fields keep the values a new instance has: 0, false and
    /// null.
    /// </summary>
    private static readonly BSMBuffImpact s_empty = new BSMBuffImpact();

    // Back to a fresh impact: every field takes the value a new instance has.
    public void Clear()
    {
        // Covers every public instance field through reflection, so a new public field is reset
        // without editing Clear, but a private field or a property is not. Reference fields such
        // as taunter go back to null.
        foreach (FieldInfo f in typeof(BSMBuffImpact).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            f.SetValue(this, f.GetValue(s_empty));
        }
    }
}
