/*
 * Moves harmful buffs from the giver onto the holder when added. A giver buff qualifies when its
 * duration_type is BSMEffectDurationTypeInfinity and is_enbuff is false. effect_value 0 moves all
 * qualifying buffs, and a positive value moves up to that many, lowest buff_id first. Each chosen
 * buff is copied by Buff2Effect, removed from the giver, then rolled with BSMUtil.IsEffectHit: a
 * hit lands it on the holder, a miss queues a resisted display. A removed
 * BSMBuffTypeActiveBeforeDie buff leads to one BSMUtil.AddAllPssiveBuffByGiver call for the giver.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BSMBuffTransferDebuff : BSMBuffBase
{
    /// <summary>
    /// Taken from the battle singleton when this buff object is created.
    /// </summary>
    private BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;

    public BSMBuffTransferDebuff()
		: base()
    {

    }

    /// <summary>
    /// 加入角色
    /// </summary>
    /// <param name="param">Parameter.</param>
    public override void OnAdded(Hashtable param)
    {
        // Set as soon as a buff leaves the giver, even if the holder then resists it.
        bool has_transfered = false;
        if (effect_value == 0)
        {
            // The source is the giver's list; the holder's own buffs are not touched.
            List<BSMBuffBase> buff_list = giver_card.battle_info.buff_list;
            bool remove_before_die_buff = false;
            // Reverse walk, so removing entry i does not shift entries not yet visited. Buffs are
            // therefore transferred from the end of the list first.
            for (int i = buff_list.Count - 1; i >= 0; i--)
            {
                if (buff_list[i].duration_type == (int)EnumBSMEffectDurationType.BSMEffectDurationTypeInfinity && !buff_list[i].is_enbuff)
                {
                    has_transfered = true;
                    // The copy is made before OnRemoved and RemoveAt, so it carries the buff's
                    // values at the moment of transfer, including its current round_duration.
                    BSMEffect effect = Buff2Effect(buff_list[i]);

                    BSMUtil.AddRemovedBuffDisplay(dungeon_info.buff_display, buff_list[i]);
                    if (!remove_before_die_buff &&
                        buff_list[i].effect_id == (int)EnumBSMBuffType.BSMBuffTypeActiveBeforeDie)
                    {
                        remove_before_die_buff = true;
                    }
                    buff_list[i].OnRemoved(new Hashtable());
                    buff_list.RemoveAt(i);

                    // The roll uses the giver as source and the shared battle random generator.
                    // The buff has already left the giver either way, so a resisted debuff does
                    // not return to it.
                    if (BSMUtil.IsEffectHit(giver_card, target_card, effect, dungeon_info, BattleStateManager.GetInstance().Random))
                    {
                        // The giver is recorded as the giver of the new buff on the holder.
                        BSMUtil.AddBuffToTarget(giver_card, target_card, effect, dungeon_info);
                    }
                    else
                    {
                        BSMUtil.AddResistedBuffDisplay(dungeon_info.buff_display, target_card);
                    }
                }
            }
            // Runs once for the giver, after every removal in this branch.
            if (remove_before_die_buff)
            {
                BSMUtil.AddAllPssiveBuffByGiver(giver_card);
            }
        }
        else
        {
            //1.初始化 统计减益类buff一共有几个 除数量超过剩余数量时移除剩余数量
            List<BSMBuffBase> buff_list = giver_card.battle_info.buff_list;
            //统计减益类buff一共有几个 驱散数量超过剩余数量时驱散剩余数量
            int remover_can_removed_num = 0;
            for (int i = 0; i < buff_list.Count; i++)
            {
                if (buff_list[i].duration_type == (int)EnumBSMEffectDurationType.BSMEffectDurationTypeInfinity && !buff_list[i].is_enbuff)
                {
                    remover_can_removed_num++;
                }
            }
            // 6 qualifying debuffs with effect_value 2 moves the two with the lowest buff_id,
            // while a value of 10 moves all 6.
            remover_can_removed_num = Mathf.Min(remover_can_removed_num, effect_value);
            List<int> index_and_not_by_order = new List<int>();
            for (; remover_can_removed_num > 0; remover_can_removed_num--)//循环沉余自己移除数量次
            {
                int min_buff_id = int.MaxValue;
                int found_the_less_id_index = -1;
                for (int i = 0; i < buff_list.Count; i++)
                {
                    // Each pass picks the lowest unpicked buff_id among the giver's qualifying
                    // debuffs. Ties keep the earlier index.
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
            // Chosen indices are handled from the back, so RemoveAt does not invalidate indices
            // still waiting in the list.
            for (int i = buff_list.Count - 1; i >= 0; i--)
            {
                if (index_and_not_by_order.Contains(i))
                {
                    has_transfered = true;
                    // Copied before removal, as in the other branch.
                    BSMEffect effect =Buff2Effect(buff_list[i]);

                    BSMUtil.AddRemovedBuffDisplay(dungeon_info.buff_display, buff_list[i]);
                    if (!remove_before_die_buff &&
                        buff_list[i].effect_id == (int)EnumBSMBuffType.BSMBuffTypeActiveBeforeDie)
                    {
                        remove_before_die_buff = true;
                    }
                    buff_list[i].OnRemoved(new Hashtable());
                    buff_list.RemoveAt(i);

                    if (BSMUtil.IsEffectHit(giver_card, target_card, effect, dungeon_info, BattleStateManager.GetInstance().Random))
                    {
                        BSMUtil.AddBuffToTarget(giver_card, target_card, effect, dungeon_info);
                    }
                    else
                    {
                        BSMUtil.AddResistedBuffDisplay(dungeon_info.buff_display, target_card);
                    }
                }
            }
            if (remove_before_die_buff)
            {
                BSMUtil.AddAllPssiveBuffByGiver(giver_card);
            }
        }
        // Displayed on the giver, the side that lost the debuffs.
        if (has_transfered)
        {
            BSMUtil.AddTakeEffectBuffDisplay(BattleStateManager.GetInstance().DungeonInfo.buff_display, giver_card, EnumBSMBuffType.BSMBuffTypeTransferDebuff);
        }
        
    }

    /// <summary>
    /// Builds a BSMEffect from a buff's current fields. is_buff takes the buff's is_enbuff value,
    /// and round_duration is the buff's current value.
    /// </summary>
    private BSMEffect Buff2Effect(BSMBuffBase buff)
    {
        return new BSMEffect
            {
                is_buff = buff.is_enbuff,
                effect_id = buff.effect_id,
                effect_value = buff.effect_value,
                round_duration = buff.round_duration,
                duration_type = buff.duration_type,
                is_accumulation = buff.is_accumulation,
                is_trigger_in_controlled = buff.is_trigger_in_controlled,
                effect_from = buff.effect_from,
                order = buff.order,
                source_skill = buff.source_skill,
                
                ignore_resist = buff.ignore_resist
            };
    }
}
