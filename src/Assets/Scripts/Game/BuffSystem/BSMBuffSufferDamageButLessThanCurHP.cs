/*
 * Stores effect_value as the holder's seg_buff_impact.suffer_self_damage while the buff is on, and
 * resets it to 0 on removal.
 */
using System.Collections;
using UnityEngine;

public class BSMBuffSufferDamageButLessThanCurHP : BSMBuffBase
{
	public BSMBuffSufferDamageButLessThanCurHP()
		: base()
	{

	}

    /**  ************************* 受到伤害 ***************************/
    public override void OnAdded(Hashtable param)
    {
        target_card.battle_info.seg_buff_impact.suffer_self_damage = effect_value;
    }

    public override void OnRemoved(Hashtable param)
    {
        target_card.battle_info.seg_buff_impact.suffer_self_damage = 0;
    }
}
