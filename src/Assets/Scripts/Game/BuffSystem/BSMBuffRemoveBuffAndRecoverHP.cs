/*
 * Clears every holder buff that has is_enbuff set and the BSMEffectDurationTypeInfinity duration
 * type. It then heals the giver in proportion to how many buffs were removed.
 */
using System.Collections.Generic;
using System.Collections;

public class BSMBuffRemoveBuffAndRecoverHP : BSMBuffBase
{
    private BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;

    public BSMBuffRemoveBuffAndRecoverHP()
		: base()
    {

    }

    /// <summary>
    /// 加入角色
    /// </summary>
    /// <param name="param">Parameter.</param>
    public override void OnAdded(Hashtable param)
    {
        int recover_buff_count = 0;
        List<BSMBuffBase> buff_list = target_card.battle_info.buff_list;
        // The reverse walk keeps indices valid while entries are removed.
        for (int i = buff_list.Count - 1; i >= 0; i--)
        {
            if (buff_list[i].duration_type == (int)EnumBSMEffectDurationType.BSMEffectDurationTypeInfinity && buff_list[i].is_enbuff)
            {
                //移除buff，加入预览队列
                BSMUtil.AddRemovedBuffDisplay(dungeon_info.buff_display, buff_list[i]);
                buff_list[i].OnRemoved(new Hashtable());
                buff_list.RemoveAt(i);
                recover_buff_count++;
            }
        }
        // When no buff was removed, nothing is healed or displayed.
        if (recover_buff_count > 0)
        {
            // The heal goes to the giver, not the holder. Total HP 10000, effect_value 500 and 3
            // removed buffs give 10000 / 10000 * 500 * 3 = 1500 added to seg_buff_impact.hp.
            giver_card.battle_info.seg_buff_impact.hp += BSMUtil.FloorToInt((BSMUtil.TotalHP(giver_card)) / 10000.0d * effect_value * recover_buff_count);
            BSMUtil.AddTakeEffectBuffDisplay(dungeon_info.buff_display, giver_card, EnumBSMBuffType.BSMBuffTypeRemoveBuffAndRecoverHP);
        }
    }
}
