/*
 * Drains attack-bar energy from the holder to the giver each time the holder is the target of an
 * attack segment. The amount is a ten-thousandths share of the full bar length, capped by the
 * holder's current progress.
 */
using System.Collections;
using UnityEngine;

public class BSMBuffSuckEnergy : BSMBuffBase
{

    public BSMBuffSuckEnergy()
		: base()
    {

    }

    #region Event Handler

    /// <summary>
    /// 4.发动攻击事件
    /// </summary>
    public override void OnAttack(Hashtable param)
    {
        BSMCard seg_target = (BSMCard)param["seg_target"];
        //被攻击目标是自己，才吸取能量
        if (seg_target.base_info.id == target_card.base_info.id)
        {
            int attack_bar_length = BattleStateManager.GetInstance().DungeonInfo.static_info.attack_bar_length;//攻击条满时的长度
            // A bar length of 1000 with effect_value 2000 gives 200 energy.
            int add_energy_int = Mathf.FloorToInt(attack_bar_length * effect_value / 10000.0f);
            //被攻击目标的能量足够吸取，吸取多少给多少，吸完后被攻击目标不能再出现负值
            if (add_energy_int > target_card.battle_info.current_speed_progress)
            {
                // Capped at the holder's current progress, so with 150 progress only 150 moves.
                add_energy_int = target_card.battle_info.current_speed_progress;
            }
            // Both sides change through seg_buff_impact.energy, so the giver gains exactly what
            // the holder loses.
            giver_card.battle_info.seg_buff_impact.energy += add_energy_int;
            target_card.battle_info.seg_buff_impact.energy -= add_energy_int;
            BSMUtil.AddTakeEffectBuffDisplay(BattleStateManager.GetInstance().DungeonInfo.buff_display, giver_card, EnumBSMBuffType.BSMBuffTypeSuckEnergy, add_energy_int);
        }
    }

    #endregion
}
