/*
 * Makes the giver deal extra damage to the holder each time the holder suffers damage. OnAdded
 * raises the suffer_damage_by_buff_giver flag, and OnSufferDamage deals a ten-thousandths share of
 * each amount.
 */
using System.Collections;
using UnityEngine;

public class BSMBuffSufferDamageByBuffGiver : BSMBuffBase
{

    public BSMBuffSufferDamageByBuffGiver()
		: base()
    {

    }

    #region Event Handler

    /**  ************************* 受到伤害 ***************************/
    public override void OnAdded(Hashtable param)
    {
        target_card.battle_info.seg_buff_impact.suffer_damage_by_buff_giver = true;
    }

    public override void OnSufferDamage(Hashtable param)
    {
        if (target_card.battle_info.seg_buff_impact.suffer_damage_by_buff_giver)
        {
            int damage = (int)param["damage"];
            // 2000 damage at effect_value 5000 adds 1000 dealt by the giver. The display shows the
            // damage actually received.
            int add_damage = BSMUtil.FloorToInt(damage / 10000.0 * effect_value);
            DamageResult result = BSMUtil.DoDamage(giver_card, target_card, add_damage, false);
            BSMUtil.AddTakeEffectBuffDisplay(BattleStateManager.GetInstance().DungeonInfo.buff_display, target_card, EnumBSMBuffType.BSMBuffTypeSufferDamageByBuffGiver, result.received_damage);
        }
    }

    #endregion
}
