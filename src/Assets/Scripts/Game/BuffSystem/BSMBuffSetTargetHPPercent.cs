/*
 * Sets a non-boss holder's current HP from the lowest HP percentage on the giver's side. That
 * percentage is scaled by effect_value in ten-thousandths, and the resulting HP change is
 * displayed.
 */
using System.Collections.Generic;
using System.Collections;

public class BSMBuffSetTargetHPPercent : BSMBuffBase
{
	public BSMBuffSetTargetHPPercent()
		: base()
	{

	}

    public override void OnAdded(Hashtable param)
    {
        //如果是BOSS无法设置
        if (target_card.battle_info.is_boss)
        {
            return;
        }

        BSMLevelInfo cur_level_info = BattleStateManager.GetInstance().DungeonInfo.cur_level_info;
        List<BSMCard> oneself_camp_list = BSMUtil.GetOneselfCampList(giver_card, cur_level_info.player_list, cur_level_info.enemy_list);

        //当血量一样的时候随机挑选一个出来
        BSMCard min_percent_card = BSMUtil.GetMinHPPercentCard(oneself_camp_list, BattleStateManager.GetInstance().Random);//己方血量百分比最低的人

        int min_percent_card_total_hp = BSMUtil.TotalHP(min_percent_card);
        int min_percent_card_current_hp = BSMUtil.TotalCurrentHP(min_percent_card);

        // Floating-point ratio: a card on 3000 of 10000 HP gives 0.3.
        double min_percent_value = min_percent_card_current_hp * 1.0d /  min_percent_card_total_hp;

        // 0.3 with effect_value 10000 stays 0.3, and with 5000 it becomes 0.15.
        double want_hp_percent = min_percent_value * (effect_value) / 10000;

        int old_hp = BSMUtil.TotalCurrentHP(target_card);
        // Overwrites current_hp directly. A ratio of 0.3 on a total of 8000 gives 2400, whether
        // that is above or below the old value.
        target_card.battle_info.current_hp = BSMUtil.FloorToInt(want_hp_percent * BSMUtil.TotalHP(target_card));

        // Negative when HP was lowered. It is passed to the display as the change amount.
        int delta = (target_card.battle_info.current_hp - old_hp);
        BSMUtil.AddTakeEffectBuffDisplay(BattleStateManager.GetInstance().DungeonInfo.buff_display, target_card, EnumBSMBuffType.BSMBuffTypeSetTargetHPPercent, delta);
    }
}
