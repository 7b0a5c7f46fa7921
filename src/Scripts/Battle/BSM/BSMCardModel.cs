using System.Collections.Generic;
using game_main;

// Builds BSM cards and skills from the static tables (GameData). The tables' column layout is not in the first
// commit, so the columns read here are a plain choice:
//   game_card_dob.Card.a: [2] property (BSMCardProperty), [6..13] base hp, atk, defense, speed, critical rate,
//     critical hurt, effect hit, effect resist ([0], [1] and [5] are the model columns that the asset code reads).
//   game_card_skill.CardSkill.a: [0] skill type (EnumBSMSkillType), [1] max cd, [2] target camp, [3] available area;
//     n: the normal segments, p: the passive segment. A segment (Effect): t damage type; d.a0 damage target type,
//     d.a1 [calculate mode, factor] pairs; e the effects, each [effect id, value, round duration, rate, target type,
//     trigger condition, is buff, is accumulation, triggers when controlled, ignores resist, order] (missing = 0).
public class BSMCardModel
{
    public static BSMCard CreateCard(int type_id, int star, int rank)
    {
        BSMCard card = new BSMCard();
        BSMCardBaseInfo base_info = card.base_info;
        base_info.type_id = type_id;
        base_info.star = star;
        base_info.lv = rank;

        game_card_dob.Card data = GameData.GetCardByID(type_id);
        if (data != null)
        {
            List<int> a = data.a;
            base_info.property_id = (BSMCardProperty)At(a, 2);
            base_info.hp = At(a, 6);
            base_info.atk = At(a, 7);
            base_info.defense = At(a, 8);
            base_info.speed = At(a, 9);
            base_info.critical_rate = At(a, 10);
            base_info.critical_hurt = At(a, 11);
            base_info.effect_hit = At(a, 12);
            base_info.effect_resist = At(a, 13);
        }
        return card;
    }

    public static string DebugGetPropertyName(BSMCardProperty property)
    {
        return property.ToString();
    }

    public static int At(List<int> list, int index)
    {
        return index < list.Count ? list[index] : 0;
    }
}

public class BSMCardSkillModel
{
    // skill id -> the star the card has it at (its level); skill_index counts from 1 in the card's skill order.
    public static List<BSMSkill> GetSkillListByIdStarDic(Dictionary<int, int> skill_id_stars_dic)
    {
        List<BSMSkill> skill_list = new List<BSMSkill>();
        foreach (KeyValuePair<int, int> item in skill_id_stars_dic)
        {
            game_card_skill.CardSkill data = GameData.GetCardSkillByID(item.Key);
            if (data == null)
            {
                continue;
            }
            BSMSkill skill = new BSMSkill();
            skill.skill_id = item.Key;
            skill.skill_level = item.Value;
            skill.skill_index = skill_list.Count + 1;
            skill.skill_type = (EnumBSMSkillType)BSMCardModel.At(data.a, 0);
            skill.max_cd = BSMCardModel.At(data.a, 1);
            skill.target_camp = (EnumBSMTargetCamp)BSMCardModel.At(data.a, 2);
            skill.available_area = (EnumSkillAvailableArea)BSMCardModel.At(data.a, 3);
            for (int i = 0; i < data.n.Count; i++)
            {
                skill.normal_skill.Add(CreateSegment(data.n[i], skill));
            }
            if (data.p != null)
            {
                skill.passive_skill.Add(CreateSegment(data.p, skill));
            }
            skill_list.Add(skill);
        }
        return skill_list;
    }

    private static BSMSkillSegment CreateSegment(game_card_skill.CardSkill.Effect data, BSMSkill skill)
    {
        BSMSkillSegment segment = new BSMSkillSegment();
        segment.skill_damage.damage_type = (EnumBSMDamageType)data.t;
        if (data.d != null)
        {
            segment.skill_damage.target_type = (EnumBSMTargetType)data.d.a0;
            for (int i = 0; i < data.d.a1.Count; i++)
            {
                BSMDamageInfo info = new BSMDamageInfo();
                info.damage_calculate_mode = (EnumBSMDamageCalculateMode)BSMCardModel.At(data.d.a1[i].list, 0);
                info.damage_factor = BSMCardModel.At(data.d.a1[i].list, 1);
                segment.skill_damage.damage_info_list.Add(info);
            }
        }
        for (int i = 0; i < data.e.Count; i++)
        {
            List<int> e = data.e[i].list;
            BSMEffect effect = new BSMEffect();
            effect.effect_id = BSMCardModel.At(e, 0);
            effect.effect_value = BSMCardModel.At(e, 1);
            effect.round_duration = BSMCardModel.At(e, 2);
            effect.duration_type = (int)BSMUtil.GetEffectDurationType(effect.round_duration);
            effect.rate = BSMCardModel.At(e, 3);
            effect.target_type = (EnumBSMTargetType)BSMCardModel.At(e, 4);
            effect.trigger_condition = (BSMEffectTriggerCondition)BSMCardModel.At(e, 5);
            effect.is_buff = BSMCardModel.At(e, 6) == 1;
            effect.is_accumulation = BSMCardModel.At(e, 7) == 1;
            effect.is_trigger_in_controlled = BSMCardModel.At(e, 8) == 1;
            effect.ignore_resist = BSMCardModel.At(e, 9) == 1;
            effect.order = BSMCardModel.At(e, 10);
            effect.effect_from = BSMBuffFrom.Skill;
            effect.source_skill = skill;
            segment.effect_list.Add(effect);
        }
        return segment;
    }
}
