/*
 * Gives the holder one stat boost picked at random. When the buff is added, OnAdded draws an index
 * into AlternativeEffectId from the battle's shared random generator. CreateEffect then builds a
 * one-round effect of that type with a fixed value. The effect is added to the holder, and a
 * take-effect entry is queued for display.
 */
using System.Collections;
using System;
using UnityEngine;

public class BSMBuffRandomAddOneBuff : BSMBuffBase
{
	public BSMBuffRandomAddOneBuff()
		: base()
	{

	}

    public override void OnAdded(Hashtable param)
    {
        BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;
        RandomGeneraotr random = BattleStateManager.GetInstance().Random;

        //随机选出AlternativeEffectId中的一个id
        EnumBSMBuffType select_effect_id = AlternativeEffectId[BSMUtil.RandRangeIntByEnlarge(0, AlternativeEffectId.Length, random)];

        // The effect is added with the holder's own card as both giver and target, so the boost
        // lands on the card that carries this buff.
        BSMEffect effect = CreateEffect(select_effect_id);
        BSMUtil.AddBuffToTarget(target_card, target_card, effect, dungeon_info);
        BSMUtil.AddTakeEffectBuffDisplay(dungeon_info.buff_display, target_card, EnumBSMBuffType.BSMBuffTypeRandomAddOneBuff);
    }

    private BSMEffect CreateEffect(EnumBSMBuffType select_effect_id)
    {
        BSMEffect effect = new BSMEffect();

        effect.effect_id = (int)select_effect_id;
        effect.round_duration = 1;//持续一回合
        // The duration type is derived from the round count instead of being set directly, so it
        // stays consistent with round_duration.
        effect.duration_type = (int)BSMUtil.GetEffectDurationType(effect.round_duration);
        effect.effect_from = EnumBSMEffectFrom.Buff;
        effect.is_buff = true;
        effect.is_accumulation = false;
        effect.is_trigger_in_controlled = true;

        //给effect_value赋值
        if (select_effect_id == EnumBSMBuffType.BSMBuffTypeAddAttack)
        {
            effect.effect_value = 5000;//增加攻击力5000，相当对原本攻击力增加50%
        }
        else if (select_effect_id == EnumBSMBuffType.BSMBuffTypeAddDefense)
        {
            effect.effect_value = 7000;//增加防御力7000，相当对原本防御力增加70%
        }
        else if (select_effect_id == EnumBSMBuffType.BSMBuffTypeAddCriticalRate)
        {
            effect.effect_value = 3000;//增加暴击率3000
        }

        // Each entry in AlternativeEffectId matches one of the three branches above, so every type
        // that can be drawn gets an explicit effect_value.
        return effect;
    }

    /// <summary>
    /// 随机出可交替出现的效果ID
    /// </summary>
    private static EnumBSMBuffType[] AlternativeEffectId = new EnumBSMBuffType[]
    {
        EnumBSMBuffType.BSMBuffTypeAddAttack,
        EnumBSMBuffType.BSMBuffTypeAddDefense,
        EnumBSMBuffType.BSMBuffTypeAddCriticalRate
    };
}
