/*
 * Reflects part of the damage the holder takes back onto the attacker. OnHurtAfter adds a
 * ten-thousandths share of each attack hit to the attacker's passive_reflect_damage, and
 * OnRoundEnd counts the buff's rounds down.
 */
using System.Collections;

public class BSMBuffReflectDamage : BSMBuffBase
{
	public BSMBuffReflectDamage()
		: base()
	{

	}


    /// <summary>
    /// 受到伤害后
    /// </summary>
    /// <param name="param">Parameter.</param>
    //混乱后普通攻击，攻击者为null  听风者被动 是充能攻击 但是攻击者是多腺
    public override void OnHurtAfter(Hashtable param)
    {
        int damage = (int)param["damage"];
        bool is_attack_damage = (bool)param["is_attack_damage"];
        BSMCard attacker = (BSMCard)param["attacker"];
        // Only positive attack damage from a known attacker counts, so zero-damage hits neither
        // reflect nor show the effect.
        if (is_attack_damage && attacker != null && damage > 0)
        {
            // effect_value is in ten-thousandths: 3000 damage at effect_value 2000 gives 3000 /
            // 10000 * 2000 = 600 reflected.
            int add_damage = BSMUtil.FloorToInt(damage / 10000.0d * effect_value);
            attacker.battle_info.seg_buff_impact.passive_reflect_damage += add_damage;
            BSMUtil.AddTakeEffectBuffDisplay(BattleStateManager.GetInstance().DungeonInfo.buff_display, target_card, EnumBSMBuffType.BSMBuffTypeReflectDamage);
        }

    }

    /// <summary>
    /// 回合结束后
    /// </summary>
    /// <param name="param">Parameter.</param>
    public override void OnRoundEnd(Hashtable param)
    {
        BSMCard attacker = (BSMCard)param["attacker"];
        int cur_round_num = BattleStateManager.GetInstance().DungeonInfo.cur_round_num;
        // Rounds tick down only at the holder's own round end, and never in the round the buff was
        // added. A 2-round buff added in round 5 drops to 1 at the holder's first round end in a
        // later round.
        if (attacker.base_info.id == target_card.base_info.id && round_duration > 0 && cur_round_num != added_round)
        {
            round_duration--;
        }
    }
}
