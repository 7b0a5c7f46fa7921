/*
 * Turns on ignore_defense_by_both_defense for the holder and adds effect_value to its ratio, so
 * several such buffs add their values together.
 */
using System.Collections;

public class BSMBuffgnoreDefenseByBothDefense : BSMBuffBase
{
    public BSMBuffgnoreDefenseByBothDefense()
		: base()
    {

    }

    /// <summary>
    /// 加入角色
    /// </summary>
    /// <param name="param">Parameter.</param>
    public override void OnAdded(Hashtable param)
    {
        target_card.battle_info.seg_buff_impact.ignore_defense_by_both_defense = true;
        target_card.battle_info.seg_buff_impact.ignore_defense_ratio_by_both_defense += effect_value;
    }



}
