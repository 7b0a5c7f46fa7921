/*
 * Flags the holder for cooperate hits and stores effect_value as the cooperate hit count.
 */
using System.Collections;


public class BSMBuffTeamAtk : BSMBuffBase
{
    public BSMBuffTeamAtk()
        : base()
    {

    }

    #region Event Handler

    public override void OnAdded(Hashtable param)
    {
        target_card.battle_info.seg_buff_impact.need_cooperate_hit = true;
        target_card.battle_info.seg_buff_impact.cooperate_hit_num = effect_value;
    }
    #endregion
}
