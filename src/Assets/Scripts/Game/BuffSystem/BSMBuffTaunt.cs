/*
 * Puts the holder under the giver's taunt. OnAdded records the taunt flag and the giver as
 * taunter, and OnRemoved clears both. OnRoundEnd counts rounds at the holder's own round end, and
 * OnDead lifts the taunt at once if the giver dies.
 */
using System.Collections;
using UnityEngine;


public class BSMBuffTaunt : BSMBuffBase
{
    #region Init

    public BSMBuffTaunt()
        : base()
    {

    }
    #endregion

    #region Event Handler

    public override void OnAdded(Hashtable param)
    {
        //被嘲讽之后
        target_card.battle_info.round_buff_impact.has_been_taunt = true;//是否被嘲讽
        target_card.battle_info.round_buff_impact.taunter = giver_card;//如果被嘲讽，那么嘲讽来自谁
    }

    public override void OnRemoved(Hashtable param)
    {
        target_card.battle_info.round_buff_impact.has_been_taunt = false;
        target_card.battle_info.round_buff_impact.taunter = null;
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
        //嘲讽者不存活嘲讽自动结束
        if (dead_card.base_info.id == giver_card.base_info.id)
        {
            // The flags are cleared here as well as round_duration being set to 0, so the taunt
            // stops applying immediately rather than at removal.
            target_card.battle_info.round_buff_impact.has_been_taunt = false;
            target_card.battle_info.round_buff_impact.taunter = null;
            round_duration = 0;
        }
    }

    #endregion
}
