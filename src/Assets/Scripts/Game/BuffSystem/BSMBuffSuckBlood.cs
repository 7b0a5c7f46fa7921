/*
 * Heals the holder by a share of the attack damage it deals. When healing is forbidden, only the
 * forbid-heal display is queued instead.
 */
using System.Collections;
using UnityEngine;

public class BSMBuffSuckBlood : BSMBuffBase
{

    public BSMBuffSuckBlood()
		: base()
    {

    }

    #region Event Handler

    /**  ************************* 3.受到伤害前 ***************************/
    public override void OnHurtBefore(Hashtable param)
    {
        //使用号令施放时传过来的就是全部友军，而不是单体，所以需要条件过滤是单体的情况下该buff才有效
        BSMCard attacker = (BSMCard)param["attacker"];
        // The dungeon info here comes from the event parameters, not from the battle singleton.
        BSMDungeonInfo dungeon_info = (BSMDungeonInfo)param["dungeon_info"];
        bool is_attack_damage = (bool)param["is_attack_damage"];
        //有单位参加号令施放，且是当前BUFF的持有者（效果只针对角色自己，如果不单独判断单体会受到所有友军的吸血加成而不是自己的那点）,施放者就是自己
        if (attacker != null && attacker.base_info.id == target_card.base_info.id && is_attack_damage)
        {
            // Checked on each hit, so a forbid-heal applied later still blocks the lifesteal.
            if (!target_card.battle_info.round_buff_impact.is_forbidon_heal)
            {
                int damage = (int)param["damage"];
                // Float math in ten-thousandths: 4000 damage at effect_value 1500 gives 4000 /
                // 10000 * 1500 = 600 HP.
                int add_damage = Mathf.FloorToInt(damage / 10000.0f * effect_value);
                target_card.battle_info.seg_buff_impact.hp += add_damage;//自己加血
                BSMUtil.AddTakeEffectBuffDisplay(dungeon_info.buff_display, target_card, EnumBSMBuffType.BSMBuffTypeSuckBlood, add_damage);
            }
            else
            {
                BSMUtil.AddTakeEffectBuffDisplay(dungeon_info.buff_display, target_card, EnumBSMBuffType.BSMBuffTypeForbidHeal);
            }
        }
    }
    #endregion
}
