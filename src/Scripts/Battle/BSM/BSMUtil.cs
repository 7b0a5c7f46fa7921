/*
 * Static battle helpers that turn a card's battle values and buff impacts into effective stats,
 * pick target cards for effects, and run the buff, damage and death pipelines. Effects gathered
 * from passive skills, leader skills and rune sets go through TriggerEffectList to
 * GetTargetCardList and AddEffectToTarget. AddEffectToTarget rolls rate and hit chance;
 * AddBuffToTarget then applies immunity, conflict and debuff-cap rules before the buff joins the
 * target's buff_list. Damage goes through DoDamage, which caps it, lets buffs shrink it through
 * the shared passive_decrease_damage field, fires before-death triggers, subtracts HP and resolves
 * reflected damage. JudgeCharacterDead then either revives through soul protection or runs the
 * death sequence; many methods read shared dungeon state from BattleStateManager.GetInstance(),
 * and the ratios divided here are scaled so 10000 means 100%.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no fields: all state lives in the BSMCard and BSMDungeonInfo objects that are passed in or
/// fetched from BattleStateManager.GetInstance().
/// </summary>
public class BSMUtil {

    /// <summary>
    /// Callback that JudgeCharacterDead runs after SetCharacterDead has removed the card from its
    /// level list; killer is whatever attacker argument JudgeCharacterDead received.
    /// </summary>
    public delegate void DelegateHandleOnDead(BSMCard dead, BSMCard killer);

    /// <summary>
    /// Optional callback that JudgeCharacterDead runs when the card's current_hp is still above
    /// zero.
    /// </summary>
    public delegate void DelegateHandleOnNotDead(BSMCard not_dead_card);

    /// <summary>
    /// Callback that JudgeCharacterDead runs after soul protection has reset the card and given
    /// back part of its HP.
    /// </summary>
    public delegate void DelegateHandleOnSoulProtected(BSMCard soul_protected_card);

    /// <summary>
    /// Maximum HP comes straight from battle_info.hp with no buff adjustment; every HP-percentage
    /// helper below divides by this value.
    /// </summary>
    public static int TotalHP(BSMCard card) {
        return card.battle_info.hp;
    }

    /// <summary>
    /// Adds flat HP from both the round-level and the segment-level buff impacts, e.g. current_hp
    /// 900 with round hp 100 and seg hp 0 gives 1000.
    /// </summary>
    public static int TotalCurrentHP(BSMCard card) {
        return card.battle_info.current_hp + card.battle_info.round_buff_impact.hp + card.battle_info.seg_buff_impact.hp;
    }

    public static int TotalAtk(BSMCard card) {
        // Attack is scaled by the round buff's attack bonus in ten-thousandths and then floored:
        // atk 1000 with attack 2500 gives 1000 * 12500 / 10000 = 1250, and a bonus of -10000 gives
        // 0. Segment buffs do not affect attack.
        long val = card.battle_info.atk * (10000 + card.battle_info.round_buff_impact.attack);
        return FloorToInt(val / 10000.0);
    }

    public static int TotalDefense(BSMCard card) {
        // Same scaling as TotalAtk: defense 800 with a -2000 round bonus gives 800 * 8000 / 10000
        // = 640.
        long val = card.battle_info.defense * (10000 + card.battle_info.round_buff_impact.defense);
        return FloorToInt(val / 10000.0);
    }

    public static int TotalSpeed(BSMCard card) {
        // Speed is scaled like attack and then limited by the round buff's speed_ceiling.
        long val = card.battle_info.speed * (10000 + card.battle_info.round_buff_impact.speed);
        int ceiling_val = FloorToInt(val / 10000.0);

        // A ceiling of 0 or less means no cap. Example: speed 100 with +5000 gives 150, and a
        // ceiling of 130 lowers that to 130.
        int ceilint = card.battle_info.round_buff_impact.speed_ceiling;
        if (ceilint > 0 && ceiling_val > ceilint) {
            ceiling_val = ceilint;
        }

        return ceiling_val;
    }

    public static int TotalCriticalRate(BSMCard card) {
        // The round and segment critical bonuses are added as they are, with no ten-thousandths
        // scaling.
        return card.battle_info.critical_rate + card.battle_info.round_buff_impact.critical_strike_ratio + card.battle_info.seg_buff_impact.critical_strike_ratio;
    }

    public static int TotalCriticalHurt(BSMCard card) {
        // Critical hurt, effect hit and effect resist come back with no buff adjustment;
        // IsEffectHit clamps hit and resist itself.
        return card.battle_info.critical_hurt;
    }

    public static int TotalEffectHit(BSMCard card) {
        return card.battle_info.effect_hit;
    }

    public static int TotalEffectResist(BSMCard card) {
        return card.battle_info.effect_resist;
    }

    /// <summary>
    /// Removes every buff whose round_duration has reached 0. Each removal is logged to the
    /// dungeon's buff_display and OnRemoved runs before the buff leaves the list. The list is
    /// walked from the end so that RemoveAt does not shift entries not yet visited. If any removed
    /// buff has effect id 120, the card's passive buffs are rebuilt once, after the loop.
    /// </summary>
    public static void ClearNoRoundCardBuff(BSMCard card, BSMDungeonInfo dungeon_info) {
        bool need_add_all_passive_buff = false;
        for (int i = card.battle_info.buff_list.Count - 1; i >= 0; i--) {
            BSMBuffBase buff = card.battle_info.buff_list[i];
            // Buffs with any other round_duration stay, negative values included.
            if (buff.round_duration == 0) {
                //添加Log
                AddRemovedBuffDisplay(dungeon_info.buff_display, buff);

                //队长技要取消所有技能并重新加
                if (!need_add_all_passive_buff && card.battle_info.buff_list[i].effect_id == 120) {
                    need_add_all_passive_buff = true;
                }

                // OnRemoved gets a new, empty Hashtable; no arguments are passed to it.
                Hashtable hs = new Hashtable();
                card.battle_info.buff_list[i].OnRemoved(hs);
                card.battle_info.buff_list.RemoveAt(i);
            }
        }

        if (need_add_all_passive_buff) {
            AddAllPssiveBuffByGiver(card);
        }

    }

    /// <summary>
    /// Removes every buff with round_duration 0 or more and logs nothing to buff_display; buffs at
    /// -1 or lower survive. ResetCardStatus calls this on death and on soul protection. The rebuild
    /// for effect id 120 runs before the continue-round fields are reset.
    /// </summary>
    public static void ClearCardBuff(BSMCard card) {
        bool need_add_all_passive_buff = false;
        for (int i = card.battle_info.buff_list.Count - 1; i >= 0; i--) {
            BSMBuffBase buff = card.battle_info.buff_list[i];
            if (buff.round_duration > -1) {
                //队长技要取消所有技能并重新加
                if (!need_add_all_passive_buff && card.battle_info.buff_list[i].effect_id == 120) {
                    need_add_all_passive_buff = true;
                }

                Hashtable hs = new Hashtable();
                card.battle_info.buff_list[i].OnRemoved(hs);
                card.battle_info.buff_list.RemoveAt(i);
            }
        }

        if (need_add_all_passive_buff) {
            AddAllPssiveBuffByGiver(card);
        }

        // -1 added round and 0 rate are the reset values for the continue-round state.
        card.battle_info.continue_round_added_round = -1;
        card.battle_info.continue_round_rate = 0;
    }


    //======================================================================================================
    //获取目标
    //======================================================================================================
    public static List<BSMCard> GetTargetCardList(BSMCard card, BSMDungeonInfo dungeon_info, EnumBSMTargetType target_type, RandomGeneraotr rand_generator, bool is_alive = true, BSMEffect effect = null) {
        // Targets are resolved relative to card's own side: oneself_list is card's camp and
        // enemy_camp_list is the other camp. With is_alive true the current level's lists are
        // used. With is_alive false the method uses the static player list and the full enemy list
        // of the current level. SetCharacterDead removes dead cards only from the level lists, so
        // the static lists still hold them. AddAllPssiveBuff relies on this.
        List<BSMCard> target_list = new List<BSMCard>();
        BSMCard cur_target = dungeon_info.cur_level_info.cur_round_info.cur_target;
        List<BSMCard> player_list = dungeon_info.cur_level_info.player_list;
        List<BSMCard> enemy_list = dungeon_info.cur_level_info.enemy_list;
        if (!is_alive) {
            player_list = dungeon_info.static_info.player_list;
            enemy_list = dungeon_info.static_info.all_enemy_list[dungeon_info.cur_level_info.level_index];
        }

        List<BSMCard> oneself_list = GetOneselfCampList(card, player_list, enemy_list);
        List<BSMCard> enemy_camp_list = GetEnemyCampList(card, player_list, enemy_list);

        // Types that pick a single card add it only when one is found, so the result can be empty;
        // a type not listed returns the empty list.
        switch (target_type) {
            case EnumBSMTargetType.Target:
                if (cur_target != null) {
                    target_list.Add(cur_target);
                }
                break;
            case EnumBSMTargetType.EnemyCamp:
                // EnemyCamp and OneselfCamp return the level or static list itself, not a copy.
                // Later changes to that list, such as SetCharacterDead removing a card, show
                // through the returned list.
                target_list = enemy_camp_list;
                break;
            case EnumBSMTargetType.OneselfCamp:
                target_list = oneself_list;
                break;
            case EnumBSMTargetType.Oneself:
                target_list.Add(card);
                break;
            case EnumBSMTargetType.FriendMinCurrentHP:
                // Picks by the lowest current_hp / hp ratio, not by absolute HP.
                // GetMinHPPercentCard indexes its tie list directly, so oneself_list needs cards
                // here.
                target_list.Add(GetMinHPPercentCard(oneself_list, rand_generator));
                break;
            case EnumBSMTargetType.FriendMaxCurrentHP:
                target_list.Add(GetMaxHPPercentCard(oneself_list, rand_generator));
                break;
            case EnumBSMTargetType.OneselfCampWater:
                // Filters card's own camp by element via GetSamePropertyCardList; cards with other
                // elements are left out.
                target_list = GetSamePropertyCardList(oneself_list, BSMCardProperty.Water);
                break;
            case EnumBSMTargetType.OneselfCampFire:
                target_list = GetSamePropertyCardList(oneself_list, BSMCardProperty.Fire);
                break;
            case EnumBSMTargetType.OneselfCampWind:
                target_list = GetSamePropertyCardList(oneself_list, BSMCardProperty.Wind);
                break;
            case EnumBSMTargetType.Boss:
                // Searches enemy_list, the monster list, whichever side card is on, and uses only
                // the first card flagged is_boss.
                BSMCard boss_card = GetBossCard(enemy_list);
                if (boss_card != null) {
                    target_list.Add(boss_card);
                }
                break;
            case EnumBSMTargetType.EnemyMinCurrentHP:
                // Uses absolute current_hp here, unlike the friend case, with a random tie-break;
                // an empty camp gives null and so no target.
                BSMCard min_hp_card = GetMinHPCard(enemy_camp_list, rand_generator);
                if (min_hp_card != null) {
                    target_list.Add(min_hp_card);
                }
                break;
            case EnumBSMTargetType.EnemyMaxCurrentHP:
                if (enemy_camp_list.Count > 0) {
                    // Picks the highest HP ratio in the opposing camp, and only when the camp has
                    // cards.
                    target_list.Add(GetMaxHPPercentCard(enemy_camp_list, rand_generator));
                }
                break;
            case EnumBSMTargetType.EnemyRandom:
                if (enemy_camp_list.Count > 0) {
                    // RandRangeIntByEnlarge maps to an index from 0 to Count-1: 4 enemies draw
                    // within 0..399, and dividing by 100 gives 0 to 3.
                    target_list.Add(enemy_camp_list[RandRangeIntByEnlarge(0, enemy_camp_list.Count, rand_generator)]);
                }
                break;
            case EnumBSMTargetType.FriendMinAttackBar:
                // The attack bar is current_speed_progress; the card with the least progress is
                // chosen.
                BSMCard min_attack_bar_card = GetMinAttackBarCard(oneself_list, rand_generator);
                if (min_attack_bar_card != null) {
                    target_list.Add(min_attack_bar_card);
                }
                break;
            case EnumBSMTargetType.FriendsDeadBefore:
                // Only friends currently flagged is_dead_before qualify, which DoDamage sets just
                // while before-death triggers run.
                BSMCard dead_card_before = GetDeadBeforeCard(oneself_list, rand_generator);
                if (dead_card_before != null) {
                    target_list.Add(dead_card_before);
                }
                break;
            case EnumBSMTargetType.EnemyCampExcludeTarget:
                // Leaves out the current target by base id. With no current target the result is
                // empty, not the whole camp.
                target_list = GetEnemyCampExcludeTargetList(enemy_camp_list, cur_target);
                break;
            case EnumBSMTargetType.AllCardsWithoutSameEffect:
                // Both camps pass through GetCardListWithoutSameEffect, which reads
                // effect.effect_id, so this type needs a non-null effect.
                target_list.AddRange(GetCardListWithoutSameEffect(oneself_list, effect));
                target_list.AddRange(GetCardListWithoutSameEffect(enemy_camp_list, effect));
                break;
            case EnumBSMTargetType.All:
                target_list.AddRange(oneself_list);
                target_list.AddRange(enemy_camp_list);
                break;
            case EnumBSMTargetType.FriendSecondLessHPPercent:
                BSMCard second_less_card = GetSecondLessHPPercentCard(oneself_list);
                if (second_less_card != null) {
                    target_list.Add(second_less_card);
                }
                break;
            case EnumBSMTargetType.FriendsOther:
                // FriendsOther and FriendRandom always read the current level lists, whatever
                // is_alive says, and leave out card itself by base id.
                target_list = GetFriendCardList(card, dungeon_info);
                break;
            case EnumBSMTargetType.FriendRandom:
                List<BSMCard> friend_list = GetFriendCardList(card, dungeon_info);
                if (friend_list.Count > 0) {
                    target_list.Add(friend_list[RandRangeIntByEnlarge(0, friend_list.Count, rand_generator)]);
                }
                break;
            case EnumBSMTargetType.CurrentAttacker:
                // Takes the attacker recorded in the current round info, if there is one.
                if (dungeon_info.cur_level_info.cur_round_info.cur_attacker != null) {
                    target_list.Add(dungeon_info.cur_level_info.cur_round_info.cur_attacker);
                }
                break;
        }

        return target_list;
    }

    /// <summary>
    /// Returns the first Leadership skill whose available_area fits the dungeon type. Every dungeon
    /// type except Arena counts as a dungeon, and All fits both. With none matching the result is
    /// null, and GetLeaderSkillEffectList then returns an empty list.
    /// </summary>
    public static BSMSkill GetCardAvailableLeaderSkill(BSMCard card, EnumBSMDungeonType cur_dungeon_type) {
        BSMSkill leader_skill = null;
        bool is_dungeon = cur_dungeon_type != EnumBSMDungeonType.Arena;
        bool is_arena = cur_dungeon_type == EnumBSMDungeonType.Arena;
        for (int i = 0, count = card.base_info.skill_list.Count; i < count; i++) {
            BSMSkill skill = card.base_info.skill_list[i];
            if (skill.skill_type == EnumBSMSkillType.Leadership) {
                if (skill.available_area == EnumSkillAvailableArea.All || (skill.available_area == EnumSkillAvailableArea.Dungeon && is_dungeon) || (skill.available_area == EnumSkillAvailableArea.Arena && is_arena)) {
                    leader_skill = skill;
                    break;
                }
            }
        }
        return leader_skill;
    }

    public static void TriggerLeaderSkillEffect(BSMCard card, BSMEffectTriggerCondition trigger, BSMEffectDurationType eff_dur_type, RandomGeneraotr rand_generator, BSMDungeonInfo dungeon_info) {
        List<BSMEffect> effect_list;
        // Gathers the leader skill effects matching trigger and duration type; TriggerEffectList
        // then resolves targets for each effect separately.
        effect_list = GetLeaderSkillEffectList(card, trigger, eff_dur_type, dungeon_info.static_info.dungeon_type);

        TriggerEffectList(effect_list, card, rand_generator, dungeon_info);
    }

    public static void TriggerPassiveSkillAndRuneSultEffect(BSMCard card, BSMEffectTriggerCondition trigger, BSMEffectDurationType eff_dur_type, RandomGeneraotr rand_generator, BSMDungeonInfo dungeon_info) {
        // Passive skills fire before rune-set effects, so buffs from the passives are already on
        // their targets when the rune effects roll and resolve conflicts.
        TriggerPassiveSkillEffect(card, trigger, eff_dur_type, rand_generator, dungeon_info);
        TriggerRuneSultEffect(card, trigger, eff_dur_type, rand_generator, dungeon_info);
    }

    public static void TriggerRuneSultEffect(BSMCard card, BSMEffectTriggerCondition trigger, BSMEffectDurationType eff_dur_type, RandomGeneraotr rand_generator, BSMDungeonInfo dungeon_info) {
        List<BSMEffect> effect_list;
        effect_list = GetRuneSultEffectList(card, trigger, eff_dur_type);

        TriggerEffectList(effect_list, card, rand_generator, dungeon_info);
    }

    public static void TriggerPassiveSkillEffect(BSMCard card, BSMEffectTriggerCondition trigger, BSMEffectDurationType eff_dur_type, RandomGeneraotr rand_generator, BSMDungeonInfo dungeon_info) {
        List<BSMEffect> effect_list;
        // Passive skills still cooling down give no effects; AddEffectToTarget can start the
        // cooldown of those that fire.
        effect_list = GetAllPassiveSkillEffectListByFilterCondition(card, trigger, eff_dur_type);

        TriggerEffectList(effect_list, card, rand_generator, dungeon_info);
    }

    public static bool JudgeCardControlled(BSMCard card) {
        // True when the frozen, dizzy or sleeping flag of the round buff impact is set.
        BSMBuffImpact impact = card.battle_info.round_buff_impact;
        return impact.is_frozen || impact.is_dizzy || impact.is_sleeping;
    }

    //======================================================================================================
    //内部函数
    //======================================================================================================
    public static List<BSMEffect> GetLeaderSkillEffectList(BSMCard card, BSMEffectTriggerCondition trigger, BSMEffectDurationType eff_dur_type, EnumBSMDungeonType cur_dungeon_type) {
        // Effects come from the passive segments of the leader skill that match trigger. Entries
        // of other duration types are then removed in place.
        List<BSMEffect> list = new List<BSMEffect>();

        BSMSkill leader_skll = GetCardAvailableLeaderSkill(card, cur_dungeon_type);
        if (leader_skll != null) {
            list = GetPassiveSkillEffectListByTriggerCondition(leader_skll, trigger);
        }

        FilterEffectByDurType(list, eff_dur_type);
        return list;
    }

    /// <summary>
    /// Gathers matching effects from every passive skill whose cur_cd is 0 or less; non-passive
    /// skills and passives on cooldown add nothing. The duration filter runs once, on the combined
    /// list.
    /// </summary>
    public static List<BSMEffect> GetAllPassiveSkillEffectListByFilterCondition(BSMCard card, BSMEffectTriggerCondition trigger, BSMEffectDurationType eff_dur_type) {
        List<BSMEffect> list = new List<BSMEffect>();
        for (int i = 0, count = card.base_info.skill_list.Count; i < count; i++) {
            BSMSkill skill = card.base_info.skill_list[i];
            bool skill_cd_not_zero = skill.cur_cd > 0;
            bool skill_is_passive = skill.skill_type == EnumBSMSkillType.Passive;

            if (!skill_is_passive || skill_cd_not_zero) {
                continue;
            }

            list.AddRange(GetPassiveSkillEffectListByTriggerCondition(skill, trigger));
        }

        FilterEffectByDurType(list, eff_dur_type);

        return list;
    }

    /// <summary>
    /// Same skill selection with no trigger or duration filter: every effect of every ready passive
    /// skill.
    /// </summary>
    public static List<BSMEffect> GetAllPassiveSkillEffectList(BSMCard card) {
        List<BSMEffect> list = new List<BSMEffect>();
        for (int i = 0, count = card.base_info.skill_list.Count; i < count; i++) {
            BSMSkill skill = card.base_info.skill_list[i];
            bool skill_cd_not_zero = skill.cur_cd > 0;
            bool skill_is_passive = skill.skill_type == EnumBSMSkillType.Passive;

            if (!skill_is_passive || skill_cd_not_zero) {
                continue;
            }

            list.AddRange(GetPassiveSkillEffectList(skill));
        }
        return list;
    }

    /// <summary>
    /// Rune-set effects sit on battle_info rather than in skills, so there is no cooldown check,
    /// only the trigger and duration filters.
    /// </summary>
    public static List<BSMEffect> GetRuneSultEffectList(BSMCard card, BSMEffectTriggerCondition trigger, BSMEffectDurationType eff_dur_type) {
        List<BSMEffect> list = new List<BSMEffect>();

        for (int i = 0, count = card.battle_info.rune_sult_effect_list.Count; i < count; i++) {
            BSMEffect effect = card.battle_info.rune_sult_effect_list[i];
            if (effect.trigger_condition == trigger) {
                list.Add(effect);
            }
        }

        FilterEffectByDurType(list, eff_dur_type);

        return list;
    }

    /// <summary>
    /// Rolls one effect against one target. An enbuff only needs the rate roll. A debuff is dropped
    /// at once when is_no_hit is set; otherwise it needs the rate roll and then IsEffectHit. A
    /// failed hit logs a resisted entry for the target, while a failed rate roll logs nothing.
    /// </summary>
    public static void AddEffectToTarget(BSMCard giver, BSMCard target, BSMEffect effect, RandomGeneraotr rand_generator, BSMDungeonInfo dungeon_info, bool is_no_hit) {
        // The source skill's cooldown starts before any roll, so it starts even when the effect
        // then fails. A skill already cooling down, or with max_cd 0, is left alone. When several
        // targets are rolled, only the first call changes cur_cd, because it is then positive.
        if (effect.effect_from == BSMBuffFrom.Skill && effect.source_skill != null && effect.source_skill.cur_cd <= 0 && effect.source_skill.max_cd > 0) {
            effect.source_skill.cur_cd = effect.source_skill.max_cd;
        }

        if (effect.is_buff) {
            // rate is in ten-thousandths: with rate 2500, a roll between 0 and 10000 passes only
            // at 2500 or below, and a rate of 10000 or more always passes.
            int buff_rate = rand_generator.RandRangeInt(0, 10000);
            if (buff_rate <= effect.rate) {
                AddBuffToTarget(giver, target, effect, dungeon_info);
            }
        }
        else {
            if (is_no_hit) {
                return;
            }
            int debuff_rate = rand_generator.RandRangeInt(0, 10000);
            if (debuff_rate <= effect.rate) {
                if (IsEffectHit(giver, target, effect, dungeon_info, rand_generator)) {
                    AddBuffToTarget(giver, target, effect, dungeon_info);
                }
                else {
                    AddResistedBuffDisplay(dungeon_info.buff_display, target);
                }
            }
        }
    }

    /// <summary>
    /// Works out in ten-thousandths the chance that a debuff lands, then rolls once against it.
    /// ignore_resist on the effect, or buff_must_hit on the giver, sets the chance to 10000.
    /// Otherwise hit and resist are each clamped to 0..10000, the element relation shifts hit, and
    /// the chance is 10000 + hit - resist, clamped to 0..AddDebuffMaxRate.
    /// </summary>
    public static bool IsEffectHit(BSMCard giver, BSMCard target, BSMEffect effect, BSMDungeonInfo dungeon_info, RandomGeneraotr rand_generator) {
        int end_result_rate = 0;
        if (effect.ignore_resist || giver.battle_info.round_buff_impact.buff_must_hit) {
            end_result_rate = 10000;
        }
        else {
            int resist = TotalEffectResist(target);
            int hit = TotalEffectHit(giver);

            resist = resist > 10000 ? 10000 : resist;
            resist = resist < 0 ? 0 : resist;
            hit = hit > 10000 ? 10000 : hit;
            hit = hit < 0 ? 0 : hit;

            // The element adjustment comes after clamping, so it can push hit above 10000 or below
            // 0 before the subtraction.
            EnumBSMCounterRelation counter = CompareCounterRelation(giver, target);
            if (counter == EnumBSMCounterRelation.Counter) {
                hit += BSMBattleConst.CounterAddEffectHit;
            }
            else if (counter == EnumBSMCounterRelation.Countered) {
                hit -= BSMBattleConst.CounteredDecreaseEffectHit;
            }

            // Example: hit 4000 against resist 6000 with no counter gives 10000 + 4000 - 6000 =
            // 8000, which is then capped at AddDebuffMaxRate.
            end_result_rate = (10000 + hit - resist);
            end_result_rate = end_result_rate < 0 ? 0 : end_result_rate;
            end_result_rate = end_result_rate > BSMBattleConst.AddDebuffMaxRate ? BSMBattleConst.AddDebuffMaxRate : end_result_rate;
        }

        // On a protected floor a non-player giver gets chance 0, which also overrides must-hit and
        // ignore_resist.
        if (dungeon_info.static_info.is_floor_need_protect && !giver.battle_info.is_player) {
            end_result_rate = 0;
        }

        //防止加给自己
        if (!effect.is_buff && giver.battle_info.is_player == target.battle_info.is_player) {
            end_result_rate = 10000;
        }

        // The roll is compared with <=, as in AddEffectToTarget, so a chance of 10000 always
        // passes.
        int rand = rand_generator.RandRangeInt(0, 10000);

        if (rand <= end_result_rate) {
            return true;
        }
        else {
            return false;
        }
    }

    //min包含 max不包含 扩大100倍 支持小数
    public static int RandRangeIntByEnlarge(int min, int max, RandomGeneraotr rand_generator) {
        // Returns an integer from min up to but not including max. It draws at 100 times the
        // resolution and divides back: min 0 and max 3 draw within 0..299 and return 0, 1 or 2.
        // Callers need max greater than min, since otherwise the scaled upper bound falls below
        // the lower one.
        int min_temp = min * 100;
        int max_temp = max * 100 - 1;
        int result_temp = rand_generator.RandRangeInt(min_temp, max_temp);

        return result_temp / 100;
    }

    public static int FloorToInt(double d) {
        // The value is cast to float before flooring, so it passes through single precision.
        return Mathf.FloorToInt((float) d);
    }

    public static bool IsNormalSkill(BSMSkill skill) {
        // Normal cure, normal attack and normal resurgence are the normal skill types; every other
        // skill type gives false.
        return skill.skill_type == EnumBSMSkillType.NormalCure || skill.skill_type == EnumBSMSkillType.NormalAttack || skill.skill_type == EnumBSMSkillType.NormalResurgence;
    }

    /// <summary>
    /// Gives the relation of card1 acting on card2. Water counters Fire, Fire counters Wind and
    /// Wind counters Water; the reverse pairs are Countered. The same element, or None on either
    /// side, is NoCounter. If card1 has is_restrain_all it is Counter against any card, and this is
    /// checked before the elements.
    /// </summary>
    public static EnumBSMCounterRelation CompareCounterRelation(BSMCard card1, BSMCard card2) {
        if (card1.battle_info.round_buff_impact.is_restrain_all) {
            return EnumBSMCounterRelation.Counter;
        }
        switch (card1.base_info.property_id) {
            case BSMCardProperty.None:
                return EnumBSMCounterRelation.NoCounter;
            case BSMCardProperty.Water:
                switch (card2.base_info.property_id) {
                    case BSMCardProperty.Water:
                        return EnumBSMCounterRelation.NoCounter;
                    case BSMCardProperty.Fire:
                        return EnumBSMCounterRelation.Counter;
                    case BSMCardProperty.Wind:
                        return EnumBSMCounterRelation.Countered;
                    case BSMCardProperty.None:
                        return EnumBSMCounterRelation.NoCounter;
                    default:
                        return EnumBSMCounterRelation.NoCounter;
                }

            case BSMCardProperty.Fire:
                switch (card2.base_info.property_id) {
                    case BSMCardProperty.Water:
                        return EnumBSMCounterRelation.Countered;
                    case BSMCardProperty.Fire:
                        return EnumBSMCounterRelation.NoCounter;
                    case BSMCardProperty.Wind:
                        return EnumBSMCounterRelation.Counter;
                    case BSMCardProperty.None:
                        return EnumBSMCounterRelation.NoCounter;
                    default:
                        return EnumBSMCounterRelation.NoCounter;
                }

            case BSMCardProperty.Wind:
                switch (card2.base_info.property_id) {
                    case BSMCardProperty.Water:
                        return EnumBSMCounterRelation.Counter;
                    case BSMCardProperty.Fire:
                        return EnumBSMCounterRelation.Countered;
                    case BSMCardProperty.Wind:
                        return EnumBSMCounterRelation.NoCounter;
                    case BSMCardProperty.None:
                        return EnumBSMCounterRelation.NoCounter;
                    default:
                        return EnumBSMCounterRelation.NoCounter;
                }
            default:
                return EnumBSMCounterRelation.NoCounter;
        }
    }

    public static void ClearTempBuffDisplay(ref BDBuffDisplay buff_display) {
        // Points the caller's variable at a new, empty display; any other holder of the old object
        // keeps its entries.
        buff_display = new BDBuffDisplay();
    }

    public static int GetDeadMonsterNum(List<BSMCard> dead_list) {
        // Counts dead cards that are not player cards, i.e. dead monsters, in the given list.
        int dead_monster_num = 0;
        for (int i = 0, count = dead_list.Count; i < count; i++) {
            BSMCard card = dead_list[i];
            if (!card.battle_info.is_player) {
                dead_monster_num++;
            }
        }

        return dead_monster_num;
    }

    /// <summary>
    /// Maps a cooldown-style number to a duration type: a positive value is Delay, 0 is Immediate
    /// and a negative value is Persistent, so -1 gives Persistent. MergeTwoEffect reuses this with
    /// a round_duration.
    /// </summary>
    public static BSMEffectDurationType GetEffectDurationType(int max_cd) {
        BSMEffectDurationType duration_type = BSMEffectDurationType.Delay;
        if (max_cd > 0) {
            duration_type = BSMEffectDurationType.Delay;
        }
        else if (max_cd == 0) {
            duration_type = BSMEffectDurationType.Immediate;
        }
        else {
            duration_type = BSMEffectDurationType.Persistent;
        }
        return duration_type;
    }

    public static void AddAddedBuffDisplay(BDBuffDisplay buff_display, BSMBuffBase buff) {
        // The Add*Display helpers each append one BDBuffDisplayInfo, built by the matching private
        // Create method, so the display list keeps the order of the calls.
        buff_display.display_buff_list.Add(CreateAddedBuffDisplay(buff));
    }

    public static void AddRemovedBuffDisplay(BDBuffDisplay buff_display, BSMBuffBase buff) {
        buff_display.display_buff_list.Add(CreateRemovedBuffDisplay(buff));
    }

    public static void AddTakeEffectBuffDisplay(BDBuffDisplay buff_display, BSMCard target, EnumBSMBuffType buff_type, int value = 0) {
        // value defaults to 0; the immunity and forbid entries in AddBuffToTarget pass none.
        BDTakeEffectBuff take_effect_info = CreateDisplayTakeEffectBuff(target, buff_type, value);
        buff_display.display_buff_list.Add(CreateTakeEffectBuffDisplay(take_effect_info));
    }

    public static void AddResistedBuffDisplay(BDBuffDisplay buff_display, BSMCard card) {
        buff_display.display_buff_list.Add(CreateResistedBuffDisplay(card));
    }

    public static void AddDamageBuffDisplay(BDBuffDisplay buff_display, BSMCard card, int damage_value) {
        buff_display.display_buff_list.Add(CreateDamageBuffDisplay(card, damage_value));
    }

    public static void AddUpdateSkillBuffDisplay(BDBuffDisplay buff_display, BSMCard card, BSMSkill skill, int value) {
        buff_display.display_buff_list.Add(CreateUpdateSkillBuffDisplay(card, skill, value));
    }

    private static BDBuffDisplayInfo CreateAddedBuffDisplay(BSMBuffBase buff) {
        // Each Create method sets display_type and only the fields its type uses; the other fields
        // keep their defaults.
        BDBuffDisplayInfo dispaly_info = new BDBuffDisplayInfo();
        dispaly_info.display_type = EnumBDBuffDisplayType.Added;
        dispaly_info.buff = buff;
        return dispaly_info;
    }

    private static BDBuffDisplayInfo CreateRemovedBuffDisplay(BSMBuffBase buff) {
        BDBuffDisplayInfo dispaly_info = new BDBuffDisplayInfo();
        dispaly_info.display_type = EnumBDBuffDisplayType.Removed;
        dispaly_info.buff = buff;
        return dispaly_info;
    }

    private static BDBuffDisplayInfo CreateResistedBuffDisplay(BSMCard card) {
        BDBuffDisplayInfo dispaly_info = new BDBuffDisplayInfo();
        dispaly_info.display_type = EnumBDBuffDisplayType.Resisted;
        dispaly_info.resist_card = card;
        return dispaly_info;
    }

    private static BDBuffDisplayInfo CreateDamageBuffDisplay(BSMCard card, int damage_value) {
        BDBuffDisplayInfo dispaly_info = new BDBuffDisplayInfo();
        dispaly_info.display_type = EnumBDBuffDisplayType.Damage;
        dispaly_info.damaged_card = card;
        dispaly_info.damage_value = damage_value;
        return dispaly_info;
    }

    private static BDBuffDisplayInfo CreateTakeEffectBuffDisplay(BDTakeEffectBuff take_effect_info) {
        BDBuffDisplayInfo dispaly_info = new BDBuffDisplayInfo();
        dispaly_info.display_type = EnumBDBuffDisplayType.TakeEffect;
        dispaly_info.take_effect_info = take_effect_info;
        return dispaly_info;
    }

    private static BDTakeEffectBuff CreateDisplayTakeEffectBuff(BSMCard target, EnumBSMBuffType buff_type, int value = 0) {
        // Holds the card, buff type and value that a TakeEffect display entry refers to.
        BDTakeEffectBuff take_effect_info = new BDTakeEffectBuff();
        take_effect_info.target = target;
        take_effect_info.buff_type = buff_type;
        take_effect_info.value = value;
        return take_effect_info;
    }

    private static BDBuffDisplayInfo CreateUpdateSkillBuffDisplay(BSMCard card, BSMSkill skill, int value) {
        BDBuffDisplayInfo dispaly_info = new BDBuffDisplayInfo();
        dispaly_info.display_type = EnumBDBuffDisplayType.UpdateSkill;
        dispaly_info.update_skill_card = card;
        dispaly_info.update_skill_value = value;
        dispaly_info.update_skill = skill;
        return dispaly_info;
    }

    /// <summary>
    /// Folds eff2 into eff1 and returns eff1, so eff1 is changed in place. Rate and value add up;
    /// the duration comes from eff2 when eff2 is Persistent or lasts longer. Example: eff1 with
    /// rate 3000, value 500 and 2 rounds, merged with eff2 at 2000, 200 and 3 rounds, gives 5000,
    /// 700 and 3 rounds, with the type recomputed as Delay.
    /// </summary>
    public static BSMEffect MergeTwoEffect(BSMEffect eff1, BSMEffect eff2) {
        eff1.rate += eff2.rate;
        eff1.effect_value += eff2.effect_value;
        if (eff2.duration_type == (int) BSMEffectDurationType.Persistent || eff2.round_duration > eff1.round_duration) {
            eff1.round_duration = eff2.round_duration;
            eff1.duration_type = (int) GetEffectDurationType(eff1.round_duration);
        }
        return eff1;
    }

    /// <summary>
    /// Two buffs clash when they share an effect id and the new one does not accumulate, so an
    /// accumulating buff can stack on its own id.
    /// </summary>
    private static bool CanTwoBuffExistAtSameTime(BSMBuffBase buff_old, BSMBuffBase buff_new) {
        if (buff_old.effect_id == buff_new.effect_id && !buff_new.is_accumulation) {
            return false;
        }
        // Ids 110 and 111 exclude each other in either order, whether the new buff accumulates or
        // not.
        if (buff_new.effect_id == 110 && buff_old.effect_id == 111) {
            return false;
        }
        if (buff_new.effect_id == 111 && buff_old.effect_id == 110) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the given player list for a player card and the given monster list otherwise;
    /// GetEnemyCampList below does the opposite.
    /// </summary>
    public static List<BSMCard> GetOneselfCampList(BSMCard card, List<BSMCard> player_list, List<BSMCard> monster_list) {
        if (card.battle_info.is_player) {
            return player_list;
        }
        else {
            return monster_list;
        }
    }

    public static List<BSMCard> GetFriendCardList(BSMCard card, BSMDungeonInfo dungeon_info) {
        // Builds a new list from card's current level camp, leaving out every card whose base id
        // equals card's own.
        List<BSMCard> friend_list = new List<BSMCard>();
        List<BSMCard> oneself_list = GetOneselfCampList(card, dungeon_info.cur_level_info.player_list, dungeon_info.cur_level_info.enemy_list);
        for (int i = 0, count = oneself_list.Count; i < count; i++) {
            if (oneself_list[i].base_info.id != card.base_info.id) {
                friend_list.Add(oneself_list[i]);
            }
        }
        return friend_list;
    }

    public static List<BSMCard> GetEnemyCampList(BSMCard card, List<BSMCard> player_list, List<BSMCard> monster_list) {
        if (card.battle_info.is_player) {
            return monster_list;
        }
        else {
            return player_list;
        }
    }

    private static List<BSMCard> GetSamePropertyCardList(List<BSMCard> card_list, BSMCardProperty property) {
        // Returns a new list of the cards whose property_id equals property, keeping their order.
        List<BSMCard> list = new List<BSMCard>();
        for (int i = 0, count = card_list.Count; i < count; i++) {
            BSMCard card = card_list[i];
            if (card.base_info.property_id == property) {
                list.Add(card);
            }
        }
        return list;
    }

    private static BSMCard GetBossCard(List<BSMCard> monster_list) {
        // Returns the first card flagged is_boss, or null when there is none.
        BSMCard boos_card = null;
        for (int i = 0, count = monster_list.Count; i < count; i++) {
            BSMCard card = monster_list[i];
            if (card.battle_info.is_boss) {
                boos_card = card;
                break;
            }
        }
        return boos_card;
    }

    /// <summary>
    /// Finds the lowest current_hp / hp ratio in ten-thousandths and breaks ties at random. The
    /// minimum starts at 10000, so a card at full HP ties rather than wins: two cards both at 3000
    /// stay in the tie list and one is drawn. Only base current_hp counts, not buff HP.
    /// </summary>
    public static BSMCard GetMinHPPercentCard(List<BSMCard> card_list, RandomGeneraotr rand_generator) {
        List<BSMCard> list = new List<BSMCard>();
        int min_hp_percent = 10000;
        for (int i = 0, count = card_list.Count; i < count; i++) {
            BSMCard card = card_list[i];
            int current_hp = card.battle_info.current_hp;
            int total_hp = TotalHP(card);
            // The ratio is computed in float: 450 of 1200 gives 0.375 * 10000 = 3750.
            int cur_hp_percent = Mathf.FloorToInt(current_hp * 1f / total_hp * 10000f);
            if (cur_hp_percent < min_hp_percent) {
                min_hp_percent = cur_hp_percent;
                list.Clear();
                list.Add(card);

            }
            else if (cur_hp_percent == min_hp_percent) {
                list.Add(card);
            }
        }

        return list[RandRangeIntByEnlarge(0, list.Count, rand_generator)];
    }

    public static BSMCard GetMinHPCard(List<BSMCard> card_list, RandomGeneraotr rand_generator) {
        // Uses absolute current_hp with a random tie-break and returns null for an empty list; it
        // starts from the first card, so any non-empty list yields a card.
        if (card_list.Count == 0) {
            return null;
        }

        List<BSMCard> list = new List<BSMCard>();
        int hp_cur = card_list[0].battle_info.current_hp;
        list.Add(card_list[0]);
        for (int i = 1, count = card_list.Count; i < count; i++) {
            BSMCard card = card_list[i];
            int cur_cur = card.battle_info.current_hp;
            if (cur_cur < hp_cur) {
                hp_cur = cur_cur;
                list.Clear();
                list.Add(card);

            }
            else if (cur_cur == hp_cur) {
                list.Add(card);
            }
        }

        return list[RandRangeIntByEnlarge(0, list.Count, rand_generator)];

    }

    /// <summary>
    /// The maximum starts at 0, so when every card is at 0% they all tie through the equality
    /// branch and one is drawn.
    /// </summary>
    private static BSMCard GetMaxHPPercentCard(List<BSMCard> card_list, RandomGeneraotr rand_generator) {
        List<BSMCard> list = new List<BSMCard>();
        int max_hp_percent = 0;
        for (int i = 0, count = card_list.Count; i < count; i++) {
            BSMCard card = card_list[i];
            int current_hp = card.battle_info.current_hp;
            int total_hp = TotalHP(card);
            int cur_hp_percent = Mathf.FloorToInt(current_hp * 1f / total_hp * 10000f);
            if (cur_hp_percent > max_hp_percent) {
                max_hp_percent = cur_hp_percent;
                list.Clear();
                list.Add(card);

            }
            else if (cur_hp_percent == max_hp_percent) {
                list.Add(card);
            }
        }

        return list[RandRangeIntByEnlarge(0, list.Count, rand_generator)];
    }

    private static BSMCard GetMinAttackBarCard(List<BSMCard> card_list, RandomGeneraotr rand_generator) {
        // Lowest current_speed_progress with a random tie-break; returns null for a null or empty
        // list.
        if (card_list == null || card_list.Count == 0) {
            return null;
        }
        List<BSMCard> list = new List<BSMCard>();
        list.Add(card_list[0]);
        int min_speed_progress = card_list[0].battle_info.current_speed_progress;
        for (int i = 1, count = card_list.Count; i < count; i++) {
            BSMCard card = card_list[i];
            if (card.battle_info.current_speed_progress < min_speed_progress) {
                min_speed_progress = card.battle_info.current_speed_progress;
                list.Clear();
                list.Add(card);

            }
            else if (card.battle_info.current_speed_progress == min_speed_progress) {
                list.Add(card);
            }
        }

        return list[RandRangeIntByEnlarge(0, list.Count, rand_generator)];
    }

    private static BSMCard GetDeadBeforeCard(List<BSMCard> card_list, RandomGeneraotr rand_generator) {
        // Picks at random among cards flagged is_dead_before; returns null when none are flagged.
        if (card_list == null || card_list.Count == 0) {
            return null;
        }
        List<BSMCard> list = new List<BSMCard>();
        for (int i = 0, count = card_list.Count; i < count; i++) {
            if (card_list[i].battle_info.is_dead_before) {
                list.Add(card_list[i]);
            }
        }

        if (list.Count > 0) {
            return list[RandRangeIntByEnlarge(0, list.Count, rand_generator)];
        }
        else {
            return null;
        }
    }

    private static List<BSMCard> GetEnemyCampExcludeTargetList(List<BSMCard> enemy_list, BSMCard target) {
        // Compares cards by base id rather than by reference. A null target gives an empty list,
        // which GetTargetCardList passes on for EnemyCampExcludeTarget.
        List<BSMCard> list = new List<BSMCard>();
        if (target == null) {
            return list;
        }
        for (int i = 0, count = enemy_list.Count; i < count; i++) {
            if (enemy_list[i].base_info.id != target.base_info.id) {
                list.Add(enemy_list[i]);
            }
        }

        return list;
    }

    /// <summary>
    /// Keeps only cards none of whose skills contain effect.effect_id in any normal or passive
    /// segment. The check looks at skill definitions, not at buffs the card currently holds.
    /// </summary>
    private static List<BSMCard> GetCardListWithoutSameEffect(List<BSMCard> card_list, BSMEffect effect) {
        List<BSMCard> list = new List<BSMCard>();
        for (int i = 0, count = card_list.Count; i < count; i++) {
            bool not_same = false;
            BSMCard card = card_list[i];
            for (int k = 0, count_skill = card.base_info.skill_list.Count; k < count_skill; k++) {
                BSMSkill skill = card.base_info.skill_list[k];
                if (IsSkillHaveThisEffect(skill, effect.effect_id)) {
                    not_same = true;
                    break;
                }
            }
            if (!not_same) {
                list.Add(card);
            }
        }

        return list;
    }

    public static bool IsSkillHaveThisEffect(BSMSkill skill, int effect_id) {
        // Normal segments are searched first, then passive ones, and the search returns at the
        // first matching effect id.
        for (int a = 0, b = skill.normal_skill.Count; a < b; a++) {
            BSMSkillSegment temp = skill.normal_skill[a];
            for (int i = 0, count = temp.effect_list.Count; i < count; i++) {
                if (temp.effect_list[i].effect_id == effect_id) {
                    return true;
                }
            }
        }
        for (int a = 0, b = skill.passive_skill.Count; a < b; a++) {
            BSMSkillSegment temp = skill.passive_skill[a];
            for (int i = 0, count = temp.effect_list.Count; i < count; i++) {
                if (temp.effect_list[i].effect_id == effect_id) {
                    return true;
                }
            }
        }
        return false;
    }

    private static BSMCard GetSecondLessHPPercentCard(List<BSMCard> card_list) {
        // Sorts a copy so that the camp list keeps its order. Example: ratios 3000 (id 5), 5000
        // (id 7) and 5000 (id 3) sort as id 5, id 3, id 7, so id 3 comes back. With fewer than two
        // cards the result is null.
        List<BSMCard> list = new List<BSMCard>();
        list.AddRange(card_list);

        list.Sort(SortCardByHPPercent);


        if (list.Count >= 2) {
            return list[1];
        }
        else {
            return null;
        }

    }

    /// <summary>
    /// Comparer for sorting: the HP ratio first, in ten-thousandths with buff HP counted through
    /// TotalCurrentHP, then base id to break ties, so equal ratios sort the same way whatever the
    /// input order.
    /// </summary>
    private static int SortCardByHPPercent(BSMCard card1, BSMCard card2) {
        int hpp_1 = FloorToInt(TotalCurrentHP(card1) * 1.0 / TotalHP(card1) * 10000);
        int hpp_2 = FloorToInt(TotalCurrentHP(card2) * 1.0 / TotalHP(card2) * 10000);
        int result = hpp_1 - hpp_2;
        if (result == 0) {
            result = card1.base_info.id - card2.base_info.id;
        }

        return result;
    }

    public static BSMCard GetMaxHPCard(List<BSMCard> card_list, RandomGeneraotr rand_generator) {
        // Highest absolute current_hp with a random tie-break. The maximum starts at 0, so cards
        // at 0 HP are only drawn when every card is at 0.
        List<BSMCard> list = new List<BSMCard>();
        int max_hp = 0;
        for (int i = 0, count = card_list.Count; i < count; i++) {
            BSMCard card = card_list[i];
            int current_hp = card.battle_info.current_hp;
            if (current_hp > max_hp) {
                max_hp = current_hp;
                list.Clear();
                list.Add(card);

            }
            else if (current_hp == max_hp) {
                list.Add(card);
            }
        }

        return list[RandRangeIntByEnlarge(0, list.Count, rand_generator)];

    }

    public static BSMCard GetMinSpeedBarCard(List<BSMCard> card_list, RandomGeneraotr rand_generator) {
        // Same selection as GetMinAttackBarCard: lowest current_speed_progress with a random
        // tie-break, and null for a null or empty list.
        if (card_list == null || card_list.Count == 0) {
            return null;
        }

        List<BSMCard> list = new List<BSMCard>();
        int min_speed_bar = card_list[0].battle_info.current_speed_progress;
        list.Add(card_list[0]);
        for (int i = 1, count = card_list.Count; i < count; i++) {
            BSMCard card = card_list[i];
            int cur_speed_bar = card.battle_info.current_speed_progress;
            if (cur_speed_bar < min_speed_bar) {
                min_speed_bar = cur_speed_bar;
                list.Clear();
                list.Add(card);

            }
            else if (cur_speed_bar == min_speed_bar) {
                list.Add(card);
            }
        }

        return list[RandRangeIntByEnlarge(0, list.Count, rand_generator)];
    }

    //======================================================================================================
    //添加buff
    //======================================================================================================
    public static void AddBuffToTarget(BSMCard giver, BSMCard target, BSMEffect effect, BSMDungeonInfo dungeon_info) {

        // Builds a buff from effect and puts it on target after a chain of gates; any gate that
        // rejects returns without adding anything. In simulator mode nothing is applied at all.
        // After the gates, conflicting old buffs are resolved, the debuff cap is checked, OnAdded
        // runs and the task check follows.
        if (BattleDisplayManager.IS_SIMULATOR) {
            return;
        }

        // An effect id the factory does not know gives no buff and is ignored without a display
        // entry.
        BSMBuffBase buff = BSMBuffFactory.GetBuffByEffectId((EnumBSMBuffType) effect.effect_id);
        if (buff == null) {
            return;
        }

        // 新手本中限制某些buff
        if (BattleStateManager.GetInstance().DungeonInfo.static_info.is_newhand) {
            // 7 削弱HP
            // 104 削弱速度
            // 116 定身
            // 110 麻痹
            // 108 冰冻
            // 111 魅惑
            // 216 封印
            if (effect.effect_id == 7
                || effect.effect_id == 104
                || effect.effect_id == 116
                || effect.effect_id == 110
                || effect.effect_id == 108
                || effect.effect_id == 111
                || effect.effect_id == 216) {
                // The new-player flag is read from BattleStateManager's dungeon, not from
                // dungeon_info. These ids are dropped there before a buff id is handed out.
                return;
            }
        }

        // Increments the dungeon's cur_buff_id and uses the new value, so ids stay unique in the
        // dungeon; a buff rejected by a later gate still uses up its id.
        buff.buff_id = dungeon_info.cur_buff_id += 1;
        buff.effect_value = effect.effect_value;
        buff.effect_id = effect.effect_id;
        buff.round_duration = effect.round_duration;
        buff.giver_card = giver;
        buff.target_card = target;
        buff.is_enbuff = effect.is_buff;
        buff.is_accumulation = effect.is_accumulation;
        // The display name is looked up from the effect id after effect_id has been copied onto
        // the buff.
        buff.buff_name = DocmData.GetSkillEffectNameById(buff.effect_id);
        buff.effect_from = effect.effect_from;
        buff.source_skill = effect.source_skill;
        buff.duration_type = effect.duration_type;

        // Records the round in which the buff was added, taken from the dungeon's current round
        // number.
        buff.added_round = dungeon_info.cur_round_num;
        buff.ignore_resist = effect.ignore_resist;
        buff.rate = effect.rate;

        //免疫
        //和BSMCard.CanBeControlled 语义重复 都是免疫麻痹冰冻魅惑
        if (!target.battle_info.can_be_controlled) {
            // A target that cannot be controlled drops 110, 108 and 111 with no display entry,
            // before the immunity checks run.
            if (buff.effect_id == 110 ||
                buff.effect_id == 108 ||
                buff.effect_id == 111) {
                return;
            }
        }

        // 免疫 必中的时候免疫失效(免疫伤害的技能还是有效)
        if (!buff.is_enbuff && target.battle_info.round_buff_impact.is_immune && buff.effect_id != 122 && !giver.battle_info.round_buff_impact.buff_must_hit && !buff.ignore_resist) {
            // An immune target refuses any debuff except id 122, unless the giver has
            // buff_must_hit or the buff ignores resist. The refusal is logged against the target.
            AddTakeEffectBuffDisplay(dungeon_info.buff_display, target, EnumBSMBuffType.BSMBuffTypeImmune);
            return;
        }

        // 免疫的时候免疫失效(免疫伤害的技能还是有效)
        if (target.battle_info.round_buff_impact.is_immune_controlled) {
            if (buff.effect_id == 110 ||
                buff.effect_id == 111 ||
                buff.effect_id == 108 ||
                buff.effect_id == 120 ||
                buff.effect_id == 113) {
                // A boss with immune_controlled refuses these five ids even against must-hit or
                // ignore_resist; for other targets either of those gets through.
                if (target.battle_info.is_boss || (!giver.battle_info.round_buff_impact.buff_must_hit && !buff.ignore_resist)) {
                    AddTakeEffectBuffDisplay(dungeon_info.buff_display, target, EnumBSMBuffType.BSMBuffTypeImmuneControlled);
                    return;
                }
            }
        }

        // 战甲免疫减速 必中的时候免疫失效
        if (buff.effect_id == 104 && target.battle_info.round_buff_impact.immune_speed_decrease && !giver.battle_info.round_buff_impact.buff_must_hit && !buff.ignore_resist) {
            // The speed-decrease immunity only concerns id 104 and is bypassed the same way, by
            // must-hit or ignore_resist.
            AddTakeEffectBuffDisplay(dungeon_info.buff_display, target, EnumBSMBuffType.BSMBuffTypeImmuneDecreaseSpeed);
            return;
        }

        // 禁enbuff禁换保持状态时无法加enbuff
        if (buff.is_enbuff && buff.duration_type != (int) BSMEffectDurationType.Immediate && target.battle_info.round_buff_impact.cant_add_enbuff) {
            // Only enbuffs that are not Immediate are blocked by cant_add_enbuff, so an Immediate
            // enbuff still goes through.
            AddTakeEffectBuffDisplay(dungeon_info.buff_display, target, EnumBSMBuffType.BSMBuffTypeForbidAddBuff);
            return;
        }

        // 遗忘buff状态下无法使用技能
        if (giver.battle_info.round_buff_impact.cant_use_passive_skill && buff.effect_from == BSMBuffFrom.Skill) {
            // This checks the giver, not the target: a giver with cant_use_passive_skill cannot
            // apply any skill-sourced buff, and the display entry names the giver.
            AddTakeEffectBuffDisplay(dungeon_info.buff_display, giver, EnumBSMBuffType.BSMBuffTypeForget);
            return;
        }

        //Remove buff
        bool need_add_all_passive_buff = false;
        // The conflict scan runs from the end of the list. The first clashing old buff is either
        // replaced, when the new buff is Persistent or lasts at least as long, or it causes the
        // new buff to be dropped. The break means at most one old buff is removed. Old 3 rounds
        // against new 2 keeps the old one; old 2 against new 2 replaces it.
        for (int i = target.battle_info.buff_list.Count - 1; i >= 0; i--) {
            BSMBuffBase buff_old = target.battle_info.buff_list[i];
            if (!CanTwoBuffExistAtSameTime(buff_old, buff)) {
                if (buff.duration_type == (int) BSMEffectDurationType.Persistent || buff_old.round_duration <= buff.round_duration) {
                    //添加Log
                    AddRemovedBuffDisplay(dungeon_info.buff_display, buff_old);

                    //队长技要取消所有技能并重新加
                    if (!need_add_all_passive_buff && buff_old.effect_id == 120) {
                        need_add_all_passive_buff = true;
                    }

                    buff_old.OnRemoved(new Hashtable());
                    target.battle_info.buff_list.RemoveAt(i);
                    break;
                }
                else {
                    return;
                }
            }
        }

        // The rebuild for effect id 120 runs before the new buff is added to the list.
        if (need_add_all_passive_buff) {
            AddAllPssiveBuffByGiver(target);
        }

        //判断debuff上限
        if (!buff.is_enbuff && target.battle_info.buff_list.Count >= BSMBattleConst.MaxOwnedDebuffNum) {
            // The total count is a quick pre-check. Only when it reaches MaxOwnedDebuffNum are
            // debuffs counted, and the new debuff is silently dropped if that many are already
            // held. Enbuffs are never capped.
            int debuff_count = 0;
            for (int i = target.battle_info.buff_list.Count - 1; i >= 0; i--) {
                if (!target.battle_info.buff_list[i].is_enbuff) {
                    debuff_count++;
                }
            }
            if (debuff_count >= BSMBattleConst.MaxOwnedDebuffNum) {
                return;
            }
        }

        // OnAdded runs before the buff is placed in the target's list.
        buff.OnAdded(new Hashtable());
        target.battle_info.buff_list.Add(buff);

        // Only Delay buffs get an Added display entry; Immediate and Persistent buffs are applied
        // without one.
        if (buff.duration_type == (int) BSMEffectDurationType.Delay) {
            AddAddedBuffDisplay(dungeon_info.buff_display, buff);
        }

        //具体任务检查
        CheckTaskCompleted(dungeon_info, giver, target, buff);
    }

    //======================================================================================================
    //触发被动 一次有效
    //======================================================================================================
    public static void TriggerEffectList(List<BSMEffect> effect_list, BSMCard card, RandomGeneraotr rand_generator, BSMDungeonInfo dungeon_info) {
        // Applies each effect from card to the targets its own target_type resolves to, using the
        // live level lists, so random targets are drawn separately for each effect. Debuffs here
        // are never suppressed by is_no_hit.
        for (int a = 0, b = effect_list.Count; a < b; a++) {
            BSMEffect effect = effect_list[a];
            List<BSMCard> target_list = GetTargetCardList(card, dungeon_info, effect.target_type, rand_generator, true, effect);
            for (int i = 0, count = target_list.Count; i < count; i++) {
                BSMCard target = target_list[i];
                AddEffectToTarget(card, target, effect, rand_generator, dungeon_info, false);
            }
        }
    }

    public static void TriggerEffectListToTarget(List<BSMEffect> effect_list, BSMCard giver, BSMCard target, RandomGeneraotr rand_generator, BSMDungeonInfo dungeon_info, bool is_no_hit = false) {
        // Every effect goes to the one given target, skipping target resolution; is_no_hit
        // defaults to false and, when set, drops all debuffs.
        for (int a = 0, b = effect_list.Count; a < b; a++) {
            BSMEffect effect = effect_list[a];
            AddEffectToTarget(giver, target, effect, rand_generator, dungeon_info, is_no_hit);
        }
    }

    //======================================================================================================
    //获取目标
    //======================================================================================================
    private static List<BSMEffect> GetPassiveSkillEffectListByTriggerCondition(BSMSkill skill, BSMEffectTriggerCondition trigger) {
        // Collects, across every passive segment of the skill, the effects whose trigger_condition
        // equals trigger, in segment order.
        List<BSMEffect> list = new List<BSMEffect>();

        for (int a = 0, b = skill.passive_skill.Count; a < b; a++) {
            BSMSkillSegment temp = skill.passive_skill[a];
            for (int i = 0, count = temp.effect_list.Count; i < count; i++) {
                BSMEffect effect = temp.effect_list[i];
                if (effect.trigger_condition == trigger) {
                    list.Add(effect);
                }
            }
        }

        return list;
    }

    private static List<BSMEffect> GetPassiveSkillEffectList(BSMSkill skill) {
        // Same walk without the trigger filter: every effect from every passive segment.
        List<BSMEffect> list = new List<BSMEffect>();

        for (int a = 0, b = skill.passive_skill.Count; a < b; a++) {
            BSMSkillSegment temp = skill.passive_skill[a];
            for (int i = 0, count = temp.effect_list.Count; i < count; i++) {
                BSMEffect effect = temp.effect_list[i];
                list.Add(effect);
            }
        }
        return list;
    }

    public static List<BSMEffect> FilterEffectListByCondition(List<BSMEffect> effect_list, BSMEffectTriggerCondition trigger) {
        // Returns a new list and leaves the input untouched, unlike FilterEffectByDurType.
        List<BSMEffect> list = new List<BSMEffect>();
        for (int i = 0; i < effect_list.Count; i++) {
            if (effect_list[i].trigger_condition == trigger) {
                list.Add(effect_list[i]);
            }
        }
        return list;
    }

    private static List<BSMEffect> FilterEffectByDurType(List<BSMEffect> effect_list, BSMEffectDurationType type) {
        // Filters in place, walking backwards for RemoveAt, and returns the same list.
        // BSMEffectDurationType.All keeps every entry; duration_type is stored as int, so the enum
        // is cast for the comparison.
        for (int i = effect_list.Count - 1; i >= 0; i--) {
            if (type != BSMEffectDurationType.All && (int) type != effect_list[i].duration_type) {
                effect_list.RemoveAt(i);
            }
        }
        return effect_list;
    }

    //======================================================================================================
    //死亡流程
    //======================================================================================================
    public static void ResetCardStatus(BSMCard character) {
        // Puts a card back to a blank state: zero HP and speed progress, buffs with round_duration
        // 0 or more removed through ClearCardBuff, and every skill cooldown set to 0. Both death
        // and soul protection go through here; soul protection then sets HP again.
        character.battle_info.current_hp = 0;
        character.battle_info.current_speed_progress = 0;

        ClearCardBuff(character);
        //重置技能cd
        for (int i = 0; i < character.base_info.skill_list.Count; i++) {
            character.base_info.skill_list[i].cur_cd = 0;
        }
    }

    public static void RemoveAllPassiveBuffByGiver(BSMCard giver_card) {
        // Strips the Persistent skill-sourced buffs this card gave from every card on the static
        // player list and the current level's full enemy list. Using the static lists means cards
        // that are already dead are cleaned too.
        BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;

        RemoveAllPassiveBuff(dungeon_info.static_info.player_list, giver_card);
        RemoveAllPassiveBuff(dungeon_info.static_info.all_enemy_list[dungeon_info.cur_level_info.level_index], giver_card);
    }

    private static void RemoveAllPassiveBuff(List<BSMCard> card_list, BSMCard giver_card) {
        for (int i = 0; i < card_list.Count; i++) {
            bool need_add_all_passive_buff = false;
            for (int j = card_list[i].battle_info.buff_list.Count - 1; j >= 0; j--) {
                BSMBuffBase buff = card_list[i].battle_info.buff_list[j];
                // The giver is matched by base id; AddBuffToTarget and AddAllPssiveBuff both set
                // giver_card on the buffs they create.
                if (buff.effect_from == BSMBuffFrom.Skill && buff.giver_card.base_info.id == giver_card.base_info.id && buff.duration_type == (int) BSMEffectDurationType.Persistent) {
                    //队长技要取消所有技能并重新加
                    if (!need_add_all_passive_buff && buff.effect_id == 120) {
                        need_add_all_passive_buff = true;
                    }

                    buff.OnRemoved(new Hashtable());
                    card_list[i].battle_info.buff_list.RemoveAt(j);
                }
            }

            // The rebuild for effect id 120 runs per affected card, after all its matching buffs
            // are gone.
            if (need_add_all_passive_buff) {
                AddAllPssiveBuffByGiver(card_list[i]);
            }
        }
    }

    public static void AddAllPssiveBuffByGiver(BSMCard giver_card) {
        // Rebuilds the giver's Persistent passive effects that trigger at DungeonBegin and then at
        // LevelBegin.
        AddAllPssiveBuff(BSMEffectTriggerCondition.DungeonBegin, giver_card);
        AddAllPssiveBuff(BSMEffectTriggerCondition.LevelBegin, giver_card);
    }

    private static void AddAllPssiveBuff(BSMEffectTriggerCondition trigger, BSMCard giver_card) {
        // Re-applies a giver's ready Persistent passive effects for one trigger straight onto
        // their targets. Unlike AddBuffToTarget there is no rate roll, hit check, immunity gate,
        // debuff cap or display entry. The only rule is that a non-accumulating buff replaces the
        // first old buff with the same effect id. Targets come from the static lists, since
        // is_alive is false.
        BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;
        List<BSMEffect> effect_list = GetAllPassiveSkillEffectListByFilterCondition(giver_card, trigger, BSMEffectDurationType.Persistent);
        for (int j = 0; j < effect_list.Count; j++) {
            BSMEffect effect = effect_list[j];
            List<BSMCard> target_list = GetTargetCardList(giver_card, dungeon_info, effect.target_type, BattleStateManager.GetInstance().Random, false, effect);
            for (int i = 0, count = target_list.Count; i < count; i++) {
                BSMCard target = target_list[i];
                BSMBuffBase buff = BSMBuffFactory.GetBuffByEffectId((EnumBSMBuffType) effect.effect_id);
                if (buff == null) {
                    // An effect id the factory does not know ends the whole method, so later
                    // targets and effects in this call are not applied.
                    return;
                }
                // Shares the dungeon's buff id counter with AddBuffToTarget.
                buff.buff_id = dungeon_info.cur_buff_id += 1;
                buff.effect_value = effect.effect_value;
                buff.effect_id = effect.effect_id;
                buff.round_duration = effect.round_duration;
                buff.giver_card = giver_card;
                buff.target_card = target;
                buff.is_enbuff = effect.is_buff;
                buff.is_accumulation = effect.is_accumulation;
                buff.buff_name = DocmData.GetSkillEffectNameById(buff.effect_id);
                buff.effect_from = effect.effect_from;
                buff.source_skill = effect.source_skill;
                buff.duration_type = effect.duration_type;
                buff.added_round = dungeon_info.cur_round_num;

                bool need_add_all_passive_buff = false;
                //remove buff
                for (int k = target.battle_info.buff_list.Count - 1; k >= 0; k--) {
                    BSMBuffBase buff_old = target.battle_info.buff_list[k];
                    if (buff_old.effect_id == buff.effect_id && !buff.is_accumulation) {
                        //队长技要取消所有技能并重新加
                        if (!need_add_all_passive_buff && buff_old.effect_id == 120) {
                            need_add_all_passive_buff = true;
                        }

                        buff_old.OnRemoved(new Hashtable());
                        target.battle_info.buff_list.RemoveAt(k);
                        break;
                    }
                }

                if (need_add_all_passive_buff) {
                    // When an old buff with id 120 was replaced, the target's own passive buffs
                    // are rebuilt, recursively, before the new buff is added.
                    AddAllPssiveBuffByGiver(target);
                }

                buff.OnAdded(new Hashtable());
                target.battle_info.buff_list.Add(buff);
            }
        }
    }

    public static void JudgeCharacterDead(BSMCard character, BSMCard attacker, BSMUtil.DelegateHandleOnDead handle_on_dead, BSMUtil.DelegateHandleOnSoulProtected handle_on_soul_protected, BSMUtil.DelegateHandleOnNotDead handle_on_not_dead = null) {
        BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;
        BSMLevelInfo level_info = dungeon_info.cur_level_info;
        // Runs only when current_hp is 0 or less. Soul protection, if set and resurrection is not
        // blocked, revives the card in place; otherwise the Dead triggers fire and the card is
        // removed from play.
        if (character.battle_info.current_hp <= 0) {
            //灵魂守护
            bool is_soul_protect = character.battle_info.round_buff_impact.is_soul_protect;
            if (is_soul_protect && !character.battle_info.round_buff_impact.unable_to_resurrect) {
                // HP and ratio are read before ResetCardStatus removes the card's buffs. Example:
                // hp 8000 and soul_protect_ratio 2500 give 8000 * 0.25 = 2000 HP.
                int max_hp = TotalHP(character);
                double soul_protect_ratio = character.battle_info.round_buff_impact.soul_protect_ratio / 10000.0;
                ResetCardStatus(character);
                character.battle_info.current_hp = FloorToInt(max_hp * soul_protect_ratio);
                // The cure hooks run with extra_cure 0 on whatever buffs are left after the reset.
                HandleBuffOnCure(character);

                if (handle_on_soul_protected != null) {
                    handle_on_soul_protected(character);
                }
            }
            else {
                // Dead-trigger passives fire before SetCharacterDead, while the card is still in
                // its level list and its cooldowns are not yet reset, so a passive still cooling
                // down does not fire.
                TriggerDead(character);

                SetCharacterDead(character, attacker);
                if (handle_on_dead != null) {
                    handle_on_dead(character, attacker);
                }
            }
        }
        else {
            if (handle_on_not_dead != null) {
                handle_on_not_dead(character);
            }
        }
    }
    
    /// <summary>
    /// Passes extra_cure under the key "extra_cure" to every buff's OnCure; the same Hashtable goes
    /// to each buff in list order.
    /// </summary>
    public static void HandleBuffOnCure(BSMCard card,int extra_cure = 0) {
        Hashtable hs = new Hashtable();
        hs.Add("extra_cure",extra_cure);
        for (int j = 0; j < card.battle_info.buff_list.Count; j++) {
            card.battle_info.buff_list[j].OnCure(hs);
        }
    }
    public static void HandleBuffOnHPBalanced(BSMCard card, int hp_change) {
        // Same pattern as HandleBuffOnCure, passing the HP change under "hp_change" to every
        // buff's OnHPBalanced.
        Hashtable hs = new Hashtable();
        hs.Add("hp_change",hp_change);
        for (int j = 0; j < card.battle_info.buff_list.Count; j++) {
            card.battle_info.buff_list[j].OnHPBalanced(hs);
        }
    }

    public static void SetCharacterDead(BSMCard character, BSMCard killer) {
        BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;
        BSMLevelInfo level_info = dungeon_info.cur_level_info;

        // Marks the card dead and records the round it died in before taking it out of the current
        // level's list for its side.
        character.battle_info.is_dead = true;
        character.battle_info.dead_at_turn = dungeon_info.cur_round_num;

        if (character.battle_info.is_player) {
            level_info.player_list.Remove(character);
        }
        else {
            level_info.enemy_list.Remove(character);
        }

        // dead_list and dead_at_level_list grow together, so the same index gives a dead card and
        // the index of the level it died in.
        dungeon_info.dead_list.Add(character);

        dungeon_info.dead_at_level_list.Add(dungeon_info.cur_level_info.level_index);

        level_info.cur_round_info.dead_list.Add(character);

        // The reset comes after the card has left the level list and before the passive buffs it
        // gave are stripped from others.
        ResetCardStatus(character);

        //移除字card上施加的被动技能
        RemoveAllPassiveBuffByGiver(character);

        //处理dead buff
        for (int m = 0, count_buff = level_info.player_list.Count; m < count_buff; m++) {
            HandleBuffOnDead(level_info.player_list[m], character, killer);
        }
        for (int m = 0, count_buff = level_info.enemy_list.Count; m < count_buff; m++) {
            HandleBuffOnDead(level_info.enemy_list[m], character, killer);
        }
    }
    
    public static void TriggerDeadBefore(BSMCard card) {
        // Fires the card's own BeforeDead passive and rune effects of every duration type, using
        // the shared random generator and dungeon.
        TriggerPassiveSkillAndRuneSultEffect(card, BSMEffectTriggerCondition.BeforeDead, BSMEffectDurationType.All, BattleStateManager.GetInstance().Random, BattleStateManager.GetInstance().DungeonInfo);
    }

    public static void TriggerFriendDeadBefore(BSMCard dead_before_card) {
        // Each other card in the dying card's current camp fires its FriendDeadBefore effects;
        // they can reach the dying card through the FriendsDeadBefore target type while
        // is_dead_before is set.
        List<BSMCard> friend_list = GetFriendCardList(dead_before_card, BattleStateManager.GetInstance().DungeonInfo);
        for (int j = 0, count = friend_list.Count; j < count; j++) {
            TriggerPassiveSkillAndRuneSultEffect(friend_list[j], BSMEffectTriggerCondition.FriendDeadBefore, BSMEffectDurationType.All, BattleStateManager.GetInstance().Random, BattleStateManager.GetInstance().DungeonInfo);
        }
    }

    public static void TriggerDead(BSMCard dead_card) {
        // Fires the dying card's own Dead effects; JudgeCharacterDead calls this before
        // SetCharacterDead.
        TriggerPassiveSkillAndRuneSultEffect(dead_card, BSMEffectTriggerCondition.Dead, BSMEffectDurationType.All, BattleStateManager.GetInstance().Random, BattleStateManager.GetInstance().DungeonInfo);
    }

    public static void TriggerFriendDead(BSMCard card) {
        // Fires FriendDead effects for the one card passed in; the caller decides which friends to
        // notify.
        TriggerPassiveSkillAndRuneSultEffect(card, BSMEffectTriggerCondition.FriendDead, BSMEffectDurationType.All, BattleStateManager.GetInstance().Random, BattleStateManager.GetInstance().DungeonInfo);
    }

    //======================================================================================================
    //任务检查
    //======================================================================================================
    public static void CheckTaskCompleted(BSMDungeonInfo dungeon_info, BSMCard giver, BSMCard target, BSMBuffBase buff) {
        // Only player givers in the UndergroundCity dungeon report. An enbuff applied during a
        // level that has a boss, or any buff on a boss target, sends the effect id to
        // task_checker, and both branches make the same call.
        if (giver.battle_info.is_player && dungeon_info.static_info.dungeon_type == EnumBSMDungeonType.UndergroundCity) {
            if (buff.is_enbuff && IsBossLevel(dungeon_info.cur_level_info.level_index, dungeon_info)) {
                dungeon_info.task_checker.CheckChallengeTaskCompleted(18, 0, buff.effect_id);
            }
            else if (target.battle_info.is_boss) {
                dungeon_info.task_checker.CheckChallengeTaskCompleted(18, 0, buff.effect_id);
            }
        }
    }

    //======================================================================================================
    //其他检查
    //======================================================================================================
    public static bool IsBossLevel(int level_index, BSMDungeonInfo dungeon_info) {
        // Scans the level's full static enemy list, so a level still counts as a boss level after
        // its boss has died.
        bool has_boss = false;
        List<BSMCard> list = dungeon_info.static_info.all_enemy_list[level_index];
        for (int i = 0, count = list.Count; i < count; i++) {
            if (list[i].battle_info.is_boss) {
                has_boss = true;
                break;
            }
        }
        return has_boss;
    }

    public static int GetCurLevelBossCount(int level_index, BSMDungeonInfo dungeon_info) {
        // Counts is_boss cards in the level's full static enemy list, dead ones included.
        int count = 0;
        List<BSMCard> list = dungeon_info.static_info.all_enemy_list[level_index];
        for (int i = 0, l = list.Count; i < l; i++) {
            if (list[i].battle_info.is_boss) {
                count++;
            }
        }
        return count;
    }

    public static bool IsAutoBattle(BSMDungeonInfo dungeon_info) {
        // In a boss level, auto battle needs both is_auto_battle and is_boss_auto_battle; in other
        // levels only is_auto_battle counts.
        bool is_boss_level = IsBossLevel(dungeon_info.cur_level_info.level_index, dungeon_info);
        if (dungeon_info.is_auto_battle && is_boss_level) {
            return dungeon_info.is_boss_auto_battle;
        }
        else {
            return dungeon_info.is_auto_battle;
        }
    }


    public static bool IsCurLevelBossDead(BSMDungeonInfo dungeon_info) {
        // True only if the level has at least one boss and every boss has is_dead set. The loop
        // stops at the first living boss, and a level without bosses gives false.
        bool is_boss_dead = false;
        List<BSMCard> list = dungeon_info.static_info.all_enemy_list[dungeon_info.cur_level_info.level_index];
        for (int i = 0, count = list.Count; i < count; i++) {
            BSMCard card = list[i];
            if (card.battle_info.is_boss) {
                if (card.battle_info.is_dead) {
                    is_boss_dead = true;
                }
                else {
                    is_boss_dead = false;
                    break;
                }
            }
        }
        return is_boss_dead;
    }

    //技能计算
    public static int CalculateCure(BSMCard attacker, BSMCard target, BSMSkill skill, BSMSkillSegment skill_segment) {

        // Sums base stat / 10000 * factor over the segment's damage_info_list, then applies the
        // skill's levelup_cure_up bonus and floors the result. Example: atk 2000 with factor 15000
        // adds 3000, and levelup_cure_up 1000 makes that 3000 * 1.1 = 3300. A calculation mode not
        // listed adds 0.
        double damage = 0;

        for (int damage_index = 0; damage_index < skill_segment.skill_damage.damage_info_list.Count; damage_index++) {
            BSMDamageInfo skill_damage_info = skill_segment.skill_damage.damage_info_list[damage_index];
            int damage_attack = 0;
            int damage_factor = 0;

            switch (skill_damage_info.damage_calculate_mode) {
                case EnumBSMDamageCalculateMode.OneselfAttack:
                    damage_attack = TotalAtk(attacker);
                    damage_factor = skill_damage_info.damage_factor;
                    break;
                case EnumBSMDamageCalculateMode.OneselfDefense:
                    damage_attack = TotalDefense(attacker);
                    damage_factor = skill_damage_info.damage_factor;
                    break;
                case EnumBSMDamageCalculateMode.OneselfMax_HP:
                    damage_attack = TotalHP(attacker);
                    damage_factor = skill_damage_info.damage_factor;
                    break;
                case EnumBSMDamageCalculateMode.OneselfSpeed:
                    // The speed modes use attack as the base and build the factor from speed:
                    // speed 120 with factor 50 gives 120 * 50 + 5000 = 11000, so atk 1000 adds
                    // 1100.
                    damage_attack = TotalAtk(attacker);
                    damage_factor = TotalSpeed(attacker) * skill_damage_info.damage_factor + 5000;
                    break;
                case EnumBSMDamageCalculateMode.OneselfCurrent_HP:
                    damage_attack = TotalCurrentHP(attacker);
                    damage_factor = skill_damage_info.damage_factor;
                    break;
                //扣自己
                case EnumBSMDamageCalculateMode.TargetCurrent_HP:
                    damage_attack = TotalCurrentHP(target);
                    damage_factor = skill_damage_info.damage_factor;
                    break;
                case EnumBSMDamageCalculateMode.TargetDefense:
                    damage_attack = TotalDefense(target);
                    damage_factor = skill_damage_info.damage_factor;
                    break;
                case EnumBSMDamageCalculateMode.TargetMaxHP:
                    damage_attack = TotalHP(target);
                    damage_factor = skill_damage_info.damage_factor;
                    break;
                case EnumBSMDamageCalculateMode.OneselfLoseHP:
                    // Missing HP is measured against TotalCurrentHP, so flat buff HP reduces it.
                    damage_attack = TotalHP(attacker) - TotalCurrentHP(attacker);
                    damage_factor = skill_damage_info.damage_factor;
                    break;
                case EnumBSMDamageCalculateMode.OneselfLoseHPPercent:
                    //(攻击方攻击力*（攻击方总血量*攻击方已缺失的血量/攻击方总血量）/10,000）
                    damage_attack = TotalAtk(attacker);
                    // The factor is scaled by the missing-HP fraction: hp 10000 with current 4000
                    // gives 0.6, so factor 20000 becomes 12000, and atk 1500 adds 1800.
                    double cur_lose_hp_percent = (TotalHP(attacker) - TotalCurrentHP(attacker)) * 1.0 / TotalHP(attacker);
                    damage_factor = FloorToInt(cur_lose_hp_percent * skill_damage_info.damage_factor);
                    break;
                //扣敌人
                case EnumBSMDamageCalculateMode.TargetSpeed:
                    damage_attack = TotalAtk(attacker);
                    damage_factor = TotalSpeed(target) * skill_damage_info.damage_factor + 5000;
                    break;
            }

            damage += damage_attack / 10000.0 * damage_factor;
        }

        //技能等级提升后倍率提升
        int damage_int = Mathf.FloorToInt((float) (damage * (1 + skill.levelup_cure_up / 10000.0)));
        return damage_int;
    }

    public static DamageResult DoDamage(BSMCard attacker, BSMCard target, int damage, bool is_attack_damage) {
        // Applies damage to target and reports received_damage, the value after caps and buff
        // reductions, and final_damage, the HP actually lost. attacker may be null, and every use
        // of it is guarded. Damage of 0 or less returns a result with is_cause_damage false and
        // both amounts 0.
        DamageResult result = new DamageResult();
        result.is_cause_damage = false;
        result.received_damage = 0;
        result.final_damage = 0;

        if (damage <= 0) {
            return result;
        }

        // An unbeatable target takes nothing, and CanTakeDamge logs the display entry.
        if (CanTakeDamge(target)) {

            // 伤害不超过生命值%
            if (target.battle_info.round_buff_impact.damage_not_greater_than_hp_percent > 0) {
                // Caps are in ten-thousandths of the target's max HP: hp 50000 with a cap of 1000
                // limits damage to 5000. The attacker's boss cap applies only to boss targets.
                int max_damage = FloorToInt(TotalHP(target) / 10000.0 * target.battle_info.round_buff_impact.damage_not_greater_than_hp_percent);
                if (damage > max_damage) {
                    damage = max_damage;
                }
            }
            if (attacker != null && attacker.battle_info.round_buff_impact.damage_to_boss_not_greater_than_hp_percent > 0 && target.battle_info.is_boss) {
                int max_damage = FloorToInt(TotalHP(target) / 10000.0 * attacker.battle_info.round_buff_impact.damage_to_boss_not_greater_than_hp_percent);
                if (damage > max_damage) {
                    damage = max_damage;
                }
            }

            //减去受到无限加害上限的伤害值，不减超过HP当前值得伤害
            if (attacker != null && attacker.battle_info.seg_buff_impact.suffer_self_damage > 0) {
                // With suffer_self_damage set on the attacker, damage stays below the attacker's
                // own total current HP: 800 HP allows at most 799, and 0 HP allows 0.
                int max_damage_stop = TotalCurrentHP(attacker);
                if (damage >= max_damage_stop) {
                    damage = max_damage_stop - 1;
                }
                if (damage < 0) {
                    damage = 0;
                }
            }

            //受伤害前效果
            int hp_old = target.battle_info.current_hp;
            // hp_old is captured before the hurt-before buffs run, and final_damage is later
            // measured against it.
            damage = HandleBuffOnHurtBefore(attacker, target, damage, is_attack_damage);

            //死亡无效判定
            if (hp_old > 0 && target.battle_info.current_hp - damage <= 0) {
                target.battle_info.is_dead_before = true;
                TriggerDeadBefore(target);
                TriggerFriendDeadBefore(target);
                target.battle_info.is_dead_before = false;
            }

            if (CanTakeDamge(target)) {
                result.received_damage = damage;

                // TakeDamage floors HP at 0, so final_damage can be smaller than received_damage:
                // 300 HP hit for 500 gives received 500 and final 300.
                TakeDamage(target, damage);

                HandleBuffOnHurt(target);

                int hp_new = target.battle_info.current_hp;
                int final_damage = hp_old - hp_new;

                result.final_damage = final_damage;

                HandleBuffOnHurtAfter(attacker, target, final_damage,is_attack_damage);

                result.is_cause_damage = true;
            }
        }
        return result;
    }

    private static bool CanTakeDamge(BSMCard target) {

        // Logs an Unbeatable display entry each time it refuses, so every refused check adds one
        // entry.
        if (target.battle_info.round_buff_impact.is_unbeatable) {
            BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;
            AddTakeEffectBuffDisplay(dungeon_info.buff_display, target, EnumBSMBuffType.BSMBuffTypeUnbeatable);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the damage after the target's buffs reduce it. A buff's OnHurtBefore reports a
    /// reduction through round_buff_impact.passive_decrease_damage, and this method reads it,
    /// zeroes it and subtracts it, clamping at 0. The stages run in order: the attacker's buffs,
    /// then the effect 14 stage for attack damage only, then effect 16, then ids 12, 217, 225 and
    /// 250.
    /// </summary>
    private static int HandleBuffOnHurtBefore(BSMCard attacker, BSMCard target, int damage, bool is_attack_damage) {
        BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;

        if (attacker != null) {
            // Every attacker buff receives the unreduced damage; nothing is read back from these
            // calls here.
            for (int i = 0; i < attacker.battle_info.buff_list.Count; i++) {
                Hashtable hs = new Hashtable();
                hs.Add("damage", damage);
                hs.Add("is_attack_damage", is_attack_damage);
                hs.Add("attacker", attacker);
                hs.Add("dungeon_info", dungeon_info);
                hs.Add("target", target);

                attacker.battle_info.buff_list[i].OnHurtBefore(hs);
            }
        }

        if (damage > 0 && is_attack_damage) {

            //计算反伤
            for (int i = 0, count = target.battle_info.buff_list.Count; i < count; i++) {
                BSMBuffBase buff = target.battle_info.buff_list[i];
                if (buff.effect_id == 14) {
                    Hashtable hs = new Hashtable();
                    hs.Add("damage", damage);
                    hs.Add("is_attack_damage", is_attack_damage);
                    hs.Add("attacker", attacker);
                    hs.Add("dungeon_info", dungeon_info);
                    hs.Add("target", target);

                    buff.OnHurtBefore(hs);
                }
            }

            //计算增减伤
            int decrease_damage = target.battle_info.round_buff_impact.passive_decrease_damage;
            target.battle_info.round_buff_impact.passive_decrease_damage = 0;
            damage -= decrease_damage;
            if (damage < 0) {
                damage = 0;
            }
        }

        if (damage > 0) {

            for (int i = 0, count = target.battle_info.buff_list.Count; i < count; i++) {
                // Each effect 16 buff gets the damage already reduced by earlier ones: 1000 damage
                // with two buffs reducing 300 each goes to 700, then 400, and the loop stops once
                // it reaches 0.
                if (damage <= 0) {
                    break;
                }
                BSMBuffBase buff = target.battle_info.buff_list[i];
                if (buff.effect_id == 16) {
                    Hashtable hs = new Hashtable();
                    hs.Add("damage", damage);
                    hs.Add("is_attack_damage", is_attack_damage);
                    hs.Add("attacker", attacker);
                    hs.Add("dungeon_info", dungeon_info);
                    hs.Add("target", target);

                    buff.OnHurtBefore(hs);

                    int decrease_damage = target.battle_info.round_buff_impact.passive_decrease_damage;
                    target.battle_info.round_buff_impact.passive_decrease_damage = 0;
                    damage -= decrease_damage;
                    if (damage < 0) {
                        damage = 0;
                    }
                }
            }
        }

        if (damage > 0) {

            for (int i = 0, count = target.battle_info.buff_list.Count; i < count; i++) {
                if (damage <= 0) {
                    break;
                }
                BSMBuffBase buff = target.battle_info.buff_list[i];
                // Same per-buff reduction for ids 12, 217, 225 and 250, which always run after
                // every effect 16 buff.
                if (buff.effect_id == 12 ||
                    buff.effect_id == 217 ||
                    buff.effect_id == 225 ||
                    buff.effect_id == 250) {
                    Hashtable hs = new Hashtable();
                    hs.Add("damage", damage);
                    hs.Add("is_attack_damage", is_attack_damage);
                    hs.Add("attacker", attacker);
                    hs.Add("dungeon_info", dungeon_info);
                    hs.Add("target", target);

                    buff.OnHurtBefore(hs);

                    int decrease_damage = target.battle_info.round_buff_impact.passive_decrease_damage;
                    target.battle_info.round_buff_impact.passive_decrease_damage = 0;
                    damage -= decrease_damage;
                    if (damage < 0) {
                        damage = 0;
                    }
                }
            }
        }

        return damage;
    }

    private static void TakeDamage(BSMCard target, int damage) {
        // Subtracts from base current_hp only and floors it at 0; buff HP in the impacts is
        // untouched.
        target.battle_info.current_hp -= damage;
        if (target.battle_info.current_hp < 0) {
            target.battle_info.current_hp = 0;
        }
    }

    private static void HandleBuffOnHurt(BSMCard target) {
        // OnHurt runs for every buff of the target with an empty Hashtable, so no damage amount is
        // passed to it.
        Hashtable hs = new Hashtable();
        for (int i = 0; i < target.battle_info.buff_list.Count; i++) {
            target.battle_info.buff_list[i].OnHurt(hs);
        }
    }
    
    /// <summary>
    /// 场上有加害数字buff的，在受到确定伤害时处理
    /// </summary>
    /// <param name="hurt">受伤量</param>
    public static void HandleBuffOnSufferDamage(int hurt) {
        // Sends hurt under "damage" to every buff of every card in the current level lists, player
        // side first, sharing one Hashtable across all the calls.
        List<BSMCard> my_camp_card_list = BattleStateManager.GetInstance().DungeonInfo.cur_level_info.player_list;
        List<BSMCard> enemy_camp_card_list = BattleStateManager.GetInstance().DungeonInfo.cur_level_info.enemy_list;
        
        Hashtable hs = new Hashtable();
        hs.Add("damage",hurt);

        //我方阵营
        for (int i = 0, count = my_camp_card_list.Count; i < count; i++) {
            BSMCard card = my_camp_card_list[i];
            for (int j = 0; j < card.battle_info.buff_list.Count; j++) {
                card.battle_info.buff_list[j].OnSufferDamage(hs);
            }
        }
        
        //敌方阵营
        for (int i = 0, count = enemy_camp_card_list.Count; i < count; i++) {
            BSMCard card = enemy_camp_card_list[i];
            for (int j = 0; j < card.battle_info.buff_list.Count; j++) {
                card.battle_info.buff_list[j].OnSufferDamage(hs);
            }
        }
    }

    private static void HandleBuffOnHurtAfter(BSMCard attacker, BSMCard target, int damage, bool is_attack_damage) {
        // Notifies the target's buffs with the HP actually lost, then resolves reflected damage.
        Hashtable hs = new Hashtable();
        hs.Add("damage", damage);
        hs.Add("is_attack_damage", is_attack_damage);
        hs.Add("attacker", attacker);
        for (int i = 0; i < target.battle_info.buff_list.Count; i++) {
            target.battle_info.buff_list[i].OnHurtAfter(hs);
        }

        //反击
        if (attacker != null && attacker.battle_info.seg_buff_impact.passive_reflect_damage > 0) {
            // The attacker's passive_reflect_damage is zeroed before the reflect, so the amount is
            // applied once. The reflect calls DoDamage with the roles swapped and is_attack_damage
            // false, which skips the effect 14 stage and the shared attack reduction. The
            // received_damage of the reflect is logged against the attacker.
            int reflect_damage = attacker.battle_info.seg_buff_impact.passive_reflect_damage;
            attacker.battle_info.seg_buff_impact.passive_reflect_damage = 0;

            DamageResult damage_reuslt = DoDamage(target, attacker, reflect_damage, false);

            BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;
            AddDamageBuffDisplay(dungeon_info.buff_display, attacker, damage_reuslt.received_damage);
        }
    }

    private static void HandleBuffOnDead(BSMCard card, BSMCard dead_card, BSMCard killer) {
        // Every buff on card receives the dead card and the killer under "dead_card" and "killer".
        Hashtable hs = new Hashtable();
        hs.Add("dead_card", dead_card);
        hs.Add("killer", killer);

        for (int i = 0, count = card.battle_info.buff_list.Count; i < count; i++) {
            card.battle_info.buff_list[i].OnDead(hs);
        }
    }

    public static void RecordDungeonCardInfo(BSMDungeonInfo dungeon_info, JSONObject rJson, string desc, int level, int round) {
    }

    private static void GenCardListInfo(List<BSMCard> card_list, JSONObject rJson) {
        // Appends one JSON object per card and fills it by index, so rJson must start empty for
        // rJson[i] to match card i.
        for (int i = 0; i < card_list.Count; i++) {
            rJson.AddField(new JSONObject(JSONObject.Type.OBJECT));
            GenCardInfo(card_list[i], rJson[i]);
        }
    }

    private static void GenCardInfo(BSMCard card, JSONObject rJson) {
        // The named arrays are created first and then filled by the Gen helpers. Values inside
        // each array are positional, so their order is the record format.
        rJson.AddField("base", new JSONObject(JSONObject.Type.ARRAY));
        rJson.AddField("battle_info", new JSONObject(JSONObject.Type.ARRAY));
        rJson.AddField("buff_list", new JSONObject(JSONObject.Type.ARRAY));
        rJson.AddField("round_buff_impact", new JSONObject(JSONObject.Type.ARRAY));
        rJson.AddField("rune_sult_effect_list", new JSONObject(JSONObject.Type.ARRAY));
        rJson.AddField("seg_buff_impact", new JSONObject(JSONObject.Type.ARRAY));
        rJson.AddField("skill_list", new JSONObject(JSONObject.Type.ARRAY));

        GenCardBaseInfo(card.base_info, rJson["base"]);
        GenCardBattleInfo(card, rJson["battle_info"]);

        GenSkillInfo(card.base_info.skill_list, rJson["skill_list"]);

        GenBuffImpackInfo(card.battle_info.round_buff_impact, rJson["round_buff_impact"]);
        GenBuffImpackInfo(card.battle_info.seg_buff_impact, rJson["seg_buff_impact"]);

        GenBuffInfo(card.battle_info.buff_list, rJson["buff_list"]);

        GenRuneSultEffectList(card.battle_info.rune_sult_effect_list, rJson["rune_sult_effect_list"]);

    }

    private static void GenCardBaseInfo(BSMCardBaseInfo card_base_info, JSONObject rJson) {
        // Base values come in a fixed order, with type_id written as an int.
        rJson.AddField(card_base_info.id);
        rJson.AddField((int) card_base_info.type_id);
        rJson.AddField(card_base_info.lv);
        rJson.AddField(card_base_info.star);
        rJson.AddField(card_base_info.hp);
        rJson.AddField(card_base_info.atk);
        rJson.AddField(card_base_info.defense);
        rJson.AddField(card_base_info.speed);
        rJson.AddField(card_base_info.critical_rate);
        rJson.AddField(card_base_info.critical_hurt);
        rJson.AddField(card_base_info.effect_hit);
        rJson.AddField(card_base_info.effect_resist);
    }

    private static void GenCardBattleInfo(BSMCard card, JSONObject rJson) {
        // Writes the effective Total values rather than raw battle_info fields, with is_dead as 0
        // or 1.
        rJson.AddField(card.battle_info.current_speed_progress);
        rJson.AddField(Convert.ToInt32(card.battle_info.is_dead));
        rJson.AddField(TotalHP(card));
        rJson.AddField(TotalCurrentHP(card));
        rJson.AddField(TotalAtk(card));
        rJson.AddField(TotalDefense(card));
        rJson.AddField(TotalSpeed(card));
        rJson.AddField(TotalCriticalRate(card));
        rJson.AddField(TotalCriticalHurt(card));
        rJson.AddField(TotalEffectHit(card));
        rJson.AddField(TotalEffectResist(card));
    }

    private static void GenSkillInfo(List<BSMSkill> skill_list, JSONObject rJson) {
        for (int i = 0, count = skill_list.Count; i < count; i++) {
            // Each skill becomes a positional array of index, id, level and current cooldown.
            rJson.AddField(new JSONObject(JSONObject.Type.ARRAY));
            rJson[i].AddField(skill_list[i].skill_index);
            rJson[i].AddField(skill_list[i].skill_id);
            rJson[i].AddField(skill_list[i].skill_level);
            rJson[i].AddField(skill_list[i].cur_cd);
        }
    }

    private static void GenBuffImpackInfo(BSMBuffImpact buff_impact, JSONObject rJson) {
        // Round and segment impacts use the same field order. Booleans become 0 or 1, and taunter
        // is written as its base id, or 0 when there is none.
        rJson.AddField(buff_impact.base_hp_ratio);
        rJson.AddField(buff_impact.base_attack_ratio);
        rJson.AddField(buff_impact.base_defense_ratio);
        rJson.AddField(buff_impact.base_energy_speed_ratio);
        rJson.AddField(buff_impact.base_critical_strike_ratio);
        rJson.AddField(buff_impact.base_passive_effect_ratio);
        rJson.AddField(buff_impact.base_effect_ratio);
        rJson.AddField(buff_impact.base_critical_strike_damage);
        rJson.AddField(buff_impact.attack);
        rJson.AddField(buff_impact.defense);
        rJson.AddField(buff_impact.speed);
        rJson.AddField(buff_impact.critical_strike_ratio);
        rJson.AddField(buff_impact.energy);
        rJson.AddField(buff_impact.hp);
        rJson.AddField(buff_impact.hit_ratio);
        rJson.AddField(buff_impact.increase_damage_ratio);
        rJson.AddField(buff_impact.soul_protect_ratio);
        rJson.AddField(buff_impact.ignore_defense_ratio);
        rJson.AddField(buff_impact.passive_critical_strike_ratio);
        rJson.AddField(buff_impact.passive_reflect_damage);
        rJson.AddField(buff_impact.passive_decrease_damage);
        rJson.AddField(buff_impact.passive_increase_damage);
        rJson.AddField(buff_impact.passive_decrease_damage_ratio);
        rJson.AddField(buff_impact.passive_increase_damage_ratio);
        rJson.AddField(Convert.ToInt32(buff_impact.is_immune));
        rJson.AddField(Convert.ToInt32(buff_impact.is_unbeatable));
        rJson.AddField(Convert.ToInt32(buff_impact.is_soul_protect));
        rJson.AddField(Convert.ToInt32(buff_impact.is_restrain_all));
        rJson.AddField(Convert.ToInt32(buff_impact.is_sleeping));
        rJson.AddField(Convert.ToInt32(buff_impact.is_frozen));
        rJson.AddField(Convert.ToInt32(buff_impact.is_dizzy));
        rJson.AddField(Convert.ToInt32(buff_impact.is_forbidon_recover));
        rJson.AddField(Convert.ToInt32(buff_impact.is_silence));
        rJson.AddField(Convert.ToInt32(buff_impact.is_forbidon_heal));
        rJson.AddField(Convert.ToInt32(buff_impact.is_revenge));
        rJson.AddField(Convert.ToInt32(buff_impact.has_been_taunt));
        if (buff_impact.taunter != null) {
            rJson.AddField(buff_impact.taunter.base_info.id);
        }
        else {
            rJson.AddField(0);
        }
        rJson.AddField(Convert.ToInt32(buff_impact.cant_revive));
        rJson.AddField(Convert.ToInt32(buff_impact.cant_use_passive_skill));
        rJson.AddField(Convert.ToInt32(buff_impact.cant_add_enbuff));
        rJson.AddField(Convert.ToInt32(buff_impact.need_fire_boom));
        rJson.AddField(Convert.ToInt32(buff_impact.need_continue_attack));
        rJson.AddField(Convert.ToInt32(buff_impact.need_hit_back));
        rJson.AddField(Convert.ToInt32(buff_impact.need_cooperate_hit));
        rJson.AddField(Convert.ToInt32(buff_impact.cooperate_hit_num));
        rJson.AddField(Convert.ToInt32(buff_impact.unable_to_resurrect));
    }

    private static void GenBuffInfo(List<BSMBuffBase> buff_list, JSONObject rJson) {
        for (int i = 0, count = buff_list.Count; i < count; i++) {
            // Each buff becomes a positional array of buff id, effect id, value and remaining
            // round_duration.
            rJson.AddField(new JSONObject(JSONObject.Type.ARRAY));
            rJson[i].AddField(buff_list[i].buff_id);
            rJson[i].AddField(buff_list[i].effect_id);
            rJson[i].AddField(buff_list[i].effect_value);
            rJson[i].AddField(buff_list[i].round_duration);
        }
    }

    private static void GenRuneSultEffectList(List<BSMEffect> effect_list, JSONObject rJson) {
        for (int i = 0, count = effect_list.Count; i < count; i++) {
            // Each rune-set effect becomes id, value, round_duration, effect_from as an int, rate
            // and order.
            rJson.AddField(new JSONObject(JSONObject.Type.ARRAY));
            rJson[i].AddField(effect_list[i].effect_id);
            rJson[i].AddField(effect_list[i].effect_value);
            rJson[i].AddField(effect_list[i].round_duration);
            rJson[i].AddField(Convert.ToInt32(effect_list[i].effect_from));
            rJson[i].AddField(effect_list[i].rate);
            rJson[i].AddField(effect_list[i].order);
        }
    }

    public static void SaveSvrLog(JSONObject jDungeonLog, string log_time) {
    }
    
    
    public static void SaveBattleInput(string input, string log_time) {
    }

    public static BSMCard GetCardByBossFightOrderType(BSMBossFightOrderType type, List<BSMCard> monster_list) {
        // Finds the first boss and returns it, the card just before it or the card just after it.
        // With monsters [a, boss, c], Left gives a and Right gives c; with the boss first, Left
        // gives null. With no boss every type gives null.
        int boos_index = -1;
        for (int i = 0, count = monster_list.Count; i < count; i++) {
            if (monster_list[i].battle_info.is_boss) {
                boos_index = i;
                break;
            }
        }

        if (type == BSMBossFightOrderType.BossMonster && boos_index > -1) {
            return monster_list[boos_index];
        }
        else if (type == BSMBossFightOrderType.LeftMonster && boos_index >= 1) {
            return monster_list[boos_index - 1];
        }
        else if (type == BSMBossFightOrderType.RightMonster && boos_index > -1 && boos_index < monster_list.Count - 1) {
            return monster_list[boos_index + 1];
        }
        else {
            return null;
        }
    }

    public static bool IsControlledTypeBuff(BSMBuffBase buff) {
        // The same three ids that AddBuffToTarget drops for cards that cannot be controlled.
        return buff.effect_id == 110 || buff.effect_id == 111 || buff.effect_id == 108;
    }

    public static void UpdateAttackerCharacterSkillCD(BSMCard attacker, bool needUpdate) {
        // Each positive cooldown drops by one and stops at 0; needUpdate false leaves every
        // cooldown unchanged. A passive that reaches 0 becomes eligible again in
        // GetAllPassiveSkillEffectListByFilterCondition.
        if (!needUpdate)
            return;
        for (int i = 0; i < attacker.base_info.skill_list.Count; i++) {
            BSMSkill skill = attacker.base_info.skill_list[i];
            if (skill.cur_cd > 0) {
                skill.cur_cd--;
            }
        }
    }

    public static bool IsCardHaveThisBuff(BSMCard card, int effect_id) {
        // Linear scan that stops at the first buff with the given effect id.
        bool have_buff = false;
        for (int i = 0, count = card.battle_info.buff_list.Count; i < count; i++) {
            BSMBuffBase buff = card.battle_info.buff_list[i];
            if (buff.effect_id == effect_id) {
                have_buff = true;
                break;
            }
        }
        return have_buff;
    }
}
