/*
 * Puts the holder to sleep through the round_buff_impact.is_sleeping flag, which is set on add and
 * cleared on removal. Any hit wakes the holder early through OnHurt. Otherwise OnRoundEnd counts
 * the sleep down at the holder's own round end.
 */
using System.Collections;

public class BSMBuffSleep : BSMBuffBase
{

    public BSMBuffSleep()
        : base()
    {

    }

    #region Event Handler


    public override void OnAdded(Hashtable param)
    {
        target_card.battle_info.round_buff_impact.is_sleeping = true;
    }

    public override void OnRemoved(Hashtable param)
    {
        target_card.battle_info.round_buff_impact.is_sleeping = false;
    }

    public override void OnHurt(Hashtable param)
    {
        target_card.battle_info.round_buff_impact.is_sleeping = false;//如果角色再次睡眠那么持续时间会重置，那么被打醒的时候就需要设置该属性为false
        round_duration = 0;//被攻击时需要设置回合数为0，这样冬音才可以被打醒，如果不减会回合结束时走到OnRoundEnd事件会继续减少睡眠回合数
        // The removal display is queued here because this method does not take the buff out of the
        // list itself.
        BSMUtil.AddRemovedBuffDisplay(BattleStateManager.GetInstance().DungeonInfo.buff_display, this);//加入成功移除预览队列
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
