/*
 * Caps a non-boss holder's speed just below the giver's total speed while active, and clears the
 * cap on removal.
 */
using System.Collections;

public class BSMBuffSpeedNotGreaterThanGiver : BSMBuffBase
{

    public BSMBuffSpeedNotGreaterThanGiver()
		: base()
    {

    }

    #region Event Handler

    public override void OnAdded(Hashtable param)
    {
        //如果是BOSS无法设置
        if (target_card.battle_info.is_boss)
        {
            return;
        }
        // A giver speed of 120 gives a ceiling of 119. A giver speed of 1 or less still gives 1,
        // never 0.
        target_card.battle_info.round_buff_impact.speed_ceiling = System.Math.Max(1, (BSMUtil.TotalSpeed(giver_card) - 1));
        BSMUtil.AddTakeEffectBuffDisplay(BattleStateManager.GetInstance().DungeonInfo.buff_display, target_card, EnumBSMBuffType.BSMBuffTypeSpeedNotGreaterThanGiver);
    }

    public override void OnRemoved(Hashtable param)
    {
        target_card.battle_info.round_buff_impact.speed_ceiling = 0;
    }

    #endregion
}
