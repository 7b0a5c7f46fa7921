/*
 * Gives the battle code lookups into CardBattleConfigData for skill presentation records and
 * effect entries. PreLoad warms the skill-show, general-effect and default-effect tables. Skill
 * lookups take an awaken flag and write the skill id and trigger index onto the record they
 * return.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillShowModel
{
    private static bool loaded = false;

    public static void LoadData(bool force = false)
    {
    }

    public static void PreLoad()
    {
        CardBattleConfigData.PreLoadSkillShow();
        CardBattleConfigData.PreLoadGeneralEffect();
        CardBattleConfigData.PreLoadDefaultEffect();
    }

    public static SkillShow GetSkillShowByBSMSkill(BSMSkill skill, bool is_awaken)
    {
        SkillShow show;
        // On a hit, the skill id and skill index are written onto the found record as strings. On
        // a miss, null is returned and nothing is written.
        if (CardBattleConfigData.TryGetSkillShowById(skill.skill_id, is_awaken, out show))
        {
            show.skillId = skill.skill_id.ToString();
            show.trigger = skill.skill_index.ToString();
            return show;
        }
        return null;
    }

    public static SkillShow GetSkillShowBySkillId(int skill_id, int skill_index, bool is_awaken)
    {
        SkillShow show;
        if (CardBattleConfigData.TryGetSkillShowById(skill_id, is_awaken, out show))
        {
            show.skillId = skill_id.ToString();
            show.trigger = skill_index.ToString();
            return show;
        }
        return null;
    }

    public static EffectInfo GetGeneralEffectInfoById(int id)
    {
        return CardBattleConfigData.GetGeneralEffectById(id);
    }

    public static EffectInfo GetDefaultEffectInfoById(EnumDefaultSkillEffectId id)
    {
        return CardBattleConfigData.GetDefaultEffectById((int)id);
    }

    public static List<EffectInfo> GetDefaultEffectInfoList()
    {
        List<EffectInfo> result = new List<EffectInfo>();

        // Builds the list in id order from 1 through 7, so index 0 holds id 1. Each entry is
        // whatever the config lookup returns.
        for (int i = 1; i <= 7; i++)
        {
            result.Add(GetDefaultEffectInfoById((EnumDefaultSkillEffectId)i));
        }

        return result;
    }
}
