/*
 * Resets the holder's skill cooldowns when added, setting cur_cd to 0 for every skill that has a
 * positive max_cd and is still cooling down.
 */
using System.Collections.Generic;
using System.Collections;

public class BSMBuffSkillNoCD : BSMBuffBase
{

    public BSMBuffSkillNoCD()
		: base()
    {

    }

    #region Event Handler


    public override void OnAdded(Hashtable param)
    {
        List<BSMSkill> skill_list = target_card.base_info.skill_list;
        bool show_effect = false;
        for (int i = 0, max = skill_list.Count; i < max; i++)
        {
            BSMSkill skill = skill_list[i];
            // Skills with no cooldown, or already ready, are left alone. If no skill changed, no
            // effect is displayed.
            if (skill.max_cd > 0 && skill.cur_cd > 0)
            {
                skill.cur_cd = 0;
                show_effect = true;
            }
            
        }
        if (show_effect)
        {
            BSMUtil.AddTakeEffectBuffDisplay(BattleStateManager.GetInstance().DungeonInfo.buff_display, target_card, EnumBSMBuffType.BSMBuffTypeSkillNoCD);
        }
    }

    #endregion
}
