/*
 * Silences the holder while active. The round_buff_impact.is_silence flag is set on add and
 * cleared on removal, and OnRoundEnd decrements round_duration at the holder's own round end,
 * except in the round the buff was added.
 */
using System.Collections;

public class BSMBuffSilence : BSMBuffBase
{
    public BSMBuffSilence()
        : base()
    {

    }
    #region Event Handler

    public override void OnAdded(Hashtable param)
    {
        target_card.battle_info.round_buff_impact.is_silence = true;
    }

    public override void OnRemoved(Hashtable param)
    {
        target_card.battle_info.round_buff_impact.is_silence = false;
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
