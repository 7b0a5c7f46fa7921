/*
 * Cleanses harmful buffs from the holder when it is added. A buff qualifies when its duration_type
 * is BSMEffectDurationTypeInfinity and is_enbuff is false. effect_value 0 removes every qualifying
 * buff, and a positive value removes up to that many, lowest buff_id first. If a removed buff has
 * the BSMBuffTypeActiveBeforeDie effect, BSMUtil.AddAllPssiveBuffByGiver is called once for the
 * holder after the removal loop. The cleanse display is queued once show_effect has been set by a
 * removal.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BSMBuffRemoveDebuff : BSMBuffBase
{
    /// <summary>
    /// Set by each removal and read at the end of OnAdded to decide whether the cleanse effect is
    /// displayed.
    /// </summary>
    private bool show_effect;

    /// <summary>
    /// Taken from the battle singleton at construction time.
    /// </summary>
    private BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;

    public BSMBuffRemoveDebuff()
		: base()
    {

    }

    /// <summary>
    /// 加入角色
    /// </summary>
    /// <param name="param">Parameter.</param>
    public override void OnAdded(Hashtable param)
    {
        if (effect_value == 0)
        {
            List<BSMBuffBase> buff_list = target_card.battle_info.buff_list;
            // Records whether a BSMBuffTypeActiveBeforeDie buff was among those removed, so the
            // follow-up call happens once however many such buffs there were.
            bool remove_before_die_buff = false;
            // Walking from the end lets RemoveAt run without skipping the next entry.
            for (int i = buff_list.Count - 1; i >= 0; i--)
            {
                if (buff_list[i].duration_type == (int)EnumBSMEffectDurationType.BSMEffectDurationTypeInfinity && !buff_list[i].is_enbuff)
                {
                    // The display entry is queued before OnRemoved runs and before the buff leaves
                    // the list.
                    BSMUtil.AddRemovedBuffDisplay(dungeon_info.buff_display, buff_list[i]);
                    if (!remove_before_die_buff &&
                        buff_list[i].effect_id == (int)EnumBSMBuffType.BSMBuffTypeActiveBeforeDie)
                    {
                        remove_before_die_buff = true;
                    }
                    buff_list[i].OnRemoved(new Hashtable());
                    buff_list.RemoveAt(i);
                    show_effect = true;
                }
            }
            // Runs after the loop, when the list no longer holds the removed buffs.
            if (remove_before_die_buff)
            {
                BSMUtil.AddAllPssiveBuffByGiver(target_card);
            }
        }
        else
        {
            //1.初始化 统计减益类buff一共有几个 除数量超过剩余数量时移除剩余数量
            List<BSMBuffBase> buff_list = target_card.battle_info.buff_list;
            //统计减益类buff一共有几个 驱散数量超过剩余数量时驱散剩余数量
            int remover_can_removed_num = 0;
            for (int i = 0; i < buff_list.Count; i++)
            {
                if (buff_list[i].duration_type == (int)EnumBSMEffectDurationType.BSMEffectDurationTypeInfinity && !buff_list[i].is_enbuff)
                {
                    remover_can_removed_num++;
                }
            }
            // 4 qualifying debuffs with effect_value 2 cleanses two. An effect_value above the
            // count clears every qualifying one.
            remover_can_removed_num = Mathf.Min(remover_can_removed_num, effect_value);
            List<int> index_and_not_by_order = new List<int>();
            for (; remover_can_removed_num > 0; remover_can_removed_num--)//循环沉余自己移除数量次
            {
                int min_buff_id = int.MaxValue;
                int found_the_less_id_index = -1;
                for (int i = 0; i < buff_list.Count; i++)
                {
                    // Each pass takes the lowest unpicked buff_id among qualifying debuffs. On a
                    // tie the earlier index wins, because the comparison is strict.
                    if (buff_list[i].buff_id < min_buff_id &&
                        (!index_and_not_by_order.Contains(i)) &&
                        !buff_list[i].is_enbuff &&
                        buff_list[i].duration_type == (int)EnumBSMEffectDurationType.BSMEffectDurationTypeInfinity)//找出最小的buf_id
                    {
                        min_buff_id = buff_list[i].buff_id;
                        found_the_less_id_index = i;
                    }
                }
                index_and_not_by_order.Add(found_the_less_id_index);
            }

            bool remove_before_die_buff = false;
            // Picked indices are removed back to front, so the other picked indices still point at
            // the same buffs.
            for (int i = buff_list.Count - 1; i >= 0; i--)
            {
                if (index_and_not_by_order.Contains(i))
                {
                    BSMUtil.AddRemovedBuffDisplay(dungeon_info.buff_display, buff_list[i]);
                    if (!remove_before_die_buff &&
                        buff_list[i].effect_id == (int)EnumBSMBuffType.BSMBuffTypeActiveBeforeDie)
                    {
                        remove_before_die_buff = true;
                    }
                    buff_list[i].OnRemoved(new Hashtable());
                    buff_list.RemoveAt(i);
                    show_effect = true;
                }
            }
            if (remove_before_die_buff)
            {
                BSMUtil.AddAllPssiveBuffByGiver(target_card);
            }
        }
        // Shared by both branches, so the effect is shown at most once per add.
        if (show_effect)
        {
            BSMUtil.AddTakeEffectBuffDisplay(dungeon_info.buff_display, target_card, EnumBSMBuffType.BSMBuffTypeRemoveDebuff);
        }
        
    }
}
