/*
 * Shields the holder with a pool sized from the giver's total HP. OnAdded computes the pool once.
 * OnHurtBefore subtracts each incoming hit on the holder from it through
 * round_buff_impact.passive_decrease_damage, and sets round_duration to 0 when the pool runs out.
 * OnRoundEnd otherwise counts rounds down.
 */
using System.Collections;

public class BSMBuffShield : BSMBuffBase
{
    /// <summary>
    /// Remaining absorbable damage; it only decreases after OnAdded sets it.
    /// </summary>
    private int left_shield_value;//剩余的盾数值

    public BSMBuffShield()
		: base()
    {

    }

    #region Event Handler

    /// <summary>
    /// 加入角色
    /// </summary>
    /// <param name="param">Parameter.</param>
    public override void OnAdded(Hashtable param)
    {
        int shield_up = source_skill != null ? source_skill.levelup_shield_up : 0;
        // Total HP 12000, effect_value 2500 and no source skill give 12000 / 10000 * 2500 * 1 =
        // 3000. A levelup_shield_up of 2000 would raise that to 3600.
        left_shield_value = BSMUtil.FloorToInt(BSMUtil.TotalHP(giver_card) / 10000.0d * effect_value * (1 + shield_up / 10000.0d));
    }

    /// <summary>
    /// 回合结束后事件
    /// </summary>
    /// <param name="param">Parameter.</param>
    public override void OnRoundEnd(Hashtable param)
    {
        BSMCard attacker = (BSMCard)param["attacker"];
        int cur_round_num = BattleStateManager.GetInstance().DungeonInfo.cur_round_num;
        // Counts down only at the holder's own round end, and not in the round the buff was added.
        if (attacker.base_info.id == target_card.base_info.id && round_duration > 0 && cur_round_num != added_round)
        {
            round_duration--;
        }
    }

    /// <summary>
    /// 受到伤害前
    /// </summary>
    /// <param name="param">Parameter.</param>
    public override void OnHurtBefore(Hashtable param)
    {
        int damage = (int)param["damage"];
        BSMCard target = (BSMCard)param["target"];
        if (target.base_info.id == target_card.base_info.id)
        {
            // A 1000 hit on a 3000 pool absorbs 1000 and leaves 2000. Hits that absorb nothing
            // show nothing.
            int actual_minus_damage = System.Math.Min(damage, left_shield_value);
            target_card.battle_info.round_buff_impact.passive_decrease_damage += actual_minus_damage;
            left_shield_value -= actual_minus_damage;
            if (left_shield_value <= 0)
            {
                round_duration = 0;
            }
            if (actual_minus_damage > 0)
            {
                BSMUtil.AddTakeEffectBuffDisplay(BattleStateManager.GetInstance().DungeonInfo.buff_display, target_card, EnumBSMBuffType.BSMBuffTypeShield);
            }
        }
    }


    #endregion
}
