/*
 * Turns on soul protection for the holder with effect_value as its ratio, and clears both on
 * removal. Rounds are counted down at the holder's own round end, except in the round the buff was
 * added.
 */
using System.Collections;


//此BUFF用于镜妆晓 杏归和青衣沁 技能中
public class BSMBuffSoulProtect : BSMBuffBase
{
    public BSMBuffSoulProtect()
        : base()
    {

    }

    #region Event Handler

    public override void OnAdded(Hashtable param)
    {
        target_card.battle_info.round_buff_impact.is_soul_protect = true;
        // Plain assignment, so the ratio is whatever effect_value was written last.
        target_card.battle_info.round_buff_impact.soul_protect_ratio = effect_value;
    }

    public override void OnRemoved(Hashtable param)
    {
        target_card.battle_info.round_buff_impact.is_soul_protect = false;
        target_card.battle_info.round_buff_impact.soul_protect_ratio = 0;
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
    #endregion
}
