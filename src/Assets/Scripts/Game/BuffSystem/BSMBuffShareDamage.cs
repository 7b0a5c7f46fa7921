/*
 * Diverts part of each hit on the holder to the giver. OnHurtBefore takes effect_value
 * ten-thousandths of the damage off the holder through passive_decrease_damage and deals it to the
 * giver with BSMUtil.DoDamage. OnRoundEnd counts the buff down, and OnDead sets round_duration to
 * 0 when the giver dies.
 */
using System.Collections;
using UnityEngine;


public class BSMBuffShareDamage : BSMBuffBase
{

    public BSMBuffShareDamage()
        : base()
    {

    }

    #region Event Handler

    public override void OnHurtBefore(Hashtable param)
    {
        int damage = (int)param["damage"];
        BSMCard target = (BSMCard)param["target"];
        if (target.base_info.id == target_card.base_info.id)
        {
            // 4000 damage at effect_value 3000 moves 1200.
            int actual_minus_damage = BSMUtil.FloorToInt(damage / 10000.0 * effect_value);
            // Once the giver is dead nothing is diverted, and the holder takes the full hit.
            if (!giver_card.battle_info.is_dead)
            {
                target_card.battle_info.round_buff_impact.passive_decrease_damage += actual_minus_damage;

                int old_hp = giver_card.battle_info.current_hp;
                // Called with a null attacker. The display shows result.received_damage rather
                // than the requested amount.
                DamageResult result = BSMUtil.DoDamage(null, giver_card, actual_minus_damage, false);
                BSMUtil.AddTakeEffectBuffDisplay(BattleStateManager.GetInstance().DungeonInfo.buff_display, giver_card, EnumBSMBuffType.BSMBuffTypeShareDamage, result.received_damage);
            }
        }
    }

    public override void OnRoundEnd(Hashtable param)
    {
        BSMCard attacker = (BSMCard)param["attacker"];
        int cur_round_num = BattleStateManager.GetInstance().DungeonInfo.cur_round_num;
        if (attacker.base_info.id == target_card.base_info.id && round_duration > 0 && cur_round_num != added_round)
        {
            round_duration--;
        }
    }

    public override void OnDead(Hashtable param)
    {
        BSMCard dead_card = (BSMCard)param["dead_card"];
        // Only the giver's death ends the share; other deaths are ignored.
        if (dead_card.base_info.id == giver_card.base_info.id)
        {
            round_duration = 0;
        }
    }
    #endregion
}
