/*
 * Chooses the skill and target for the current round's attacker, then moves the manager to
 * "battle_play". Run takes one of four paths. A taunted attacker is forced onto the taunter. A
 * recorded verification entry replays this round's stored skill and target. In auto battle, or for
 * an enemy attacker, the AI picks. Otherwise the player is sent the selectable skills and targets
 * and the state waits. Resume applies the player's choice, records it into the verify JSON, lets
 * the AI fill gaps in auto battle, and continues to play. The AI always picks the skill before the
 * target, because target selection reads the selected skill.
 */
using System.Collections;
using System.Collections.Generic;

public class BattleStateBattleSelect : BattleStateBase
{
	private BattleStateManager manager;

	private BSMDungeonInfo m_dungeon_info;

	public BattleStateBattleSelect(BattleStateManager manager)
	{
		this.manager = manager;
	}

	public override void Run(BSMDungeonInfo dungeon_info)
	{
		m_dungeon_info = dungeon_info;
		BSMLevelInfo level_info = dungeon_info.cur_level_info;
		BSMCard attacker = level_info.cur_round_info.attacker;
		// Taunt overrides every other path, including verification replay and AI selection.
		bool has_been_taunt = attacker.battle_info.round_buff_impact.has_been_taunt;
		if (has_been_taunt)
		{
			BSMCard taunper = attacker.battle_info.round_buff_impact.taunter;
			level_info.cur_round_info.selected_target = taunper;
			level_info.cur_round_info.cur_target = taunper;
			// A taunted attacker always uses the first skill in its list.
			level_info.cur_round_info.selected_skill = attacker.base_info.skill_list[0];
			level_info.cur_round_info.cur_used_skill = level_info.cur_round_info.selected_skill;
			if (level_info.cur_round_info.selected_skill != null && level_info.cur_round_info.selected_target != null)
			{
				manager.SetState("battle_play", dungeon_info);
			}
		}
		else
		{
			// A replay entry with a non-zero skill id fixes both the skill and the target for this
			// round number.
			if (IsVerifyManualSequence())
			{
				BSMVerifyManualSequence item = m_dungeon_info.static_info.verify_info.manual_sequence_dict[m_dungeon_info.cur_round_num];
				BSMSkill skill = null;
				int i = 0;
				for (int count = attacker.base_info.skill_list.Count; i < count; i++)
				{
					BSMSkill tmpSkill = attacker.base_info.skill_list[i];
					if (tmpSkill.skill_id == item.skill_id)
					{
						skill = tmpSkill;
						break;
					}
				}
				bool isResurgenceSkill = false;
				if (skill != null && skill.skill_type == EnumBSMSkillType.NormalResurgence)
				{
					isResurgenceSkill = true;
				}
				int level_index = dungeon_info.cur_level_info.level_index;
				// For a resurrection skill the recorded card is dead, so it is searched in
				// static_info.player_list and this level's all_enemy_list instead of the current
				// level lists.
				List<BSMCard> myTeam = (isResurgenceSkill ? dungeon_info.static_info.player_list : dungeon_info.cur_level_info.player_list);
				List<BSMCard> enemyTeam = (isResurgenceSkill ? dungeon_info.static_info.all_enemy_list[level_index] : dungeon_info.cur_level_info.enemy_list);
				BSMCard card = null;
				int j = 0;
				for (int count = myTeam.Count; j < count; j++)
				{
					BSMCard tmpCard = myTeam[j];
					if (tmpCard.base_info.id == item.selected_card_id)
					{
						card = tmpCard;
						break;
					}
				}
				// The recorded id is looked up in the attacker's team first, then in the opposing
				// team.
				if (card == null)
				{
					int k = 0;
					for (int count2 = enemyTeam.Count; k < count2; k++)
					{
						BSMCard tmpCard = enemyTeam[k];
						if (tmpCard.base_info.id == item.selected_card_id)
						{
							card = tmpCard;
							break;
						}
					}
				}
				// If either the skill or the card is not found, Run makes no state change on this
				// path.
				if (skill != null && card != null)
				{
					dungeon_info.cur_level_info.cur_round_info.selected_skill = skill;
					dungeon_info.cur_level_info.cur_round_info.cur_used_skill = skill;
					dungeon_info.cur_level_info.cur_round_info.selected_target = card;
					dungeon_info.cur_level_info.cur_round_info.cur_target = card;
					manager.SetState("battle_play", dungeon_info);
				}
			}
			else if (BSMUtil.IsAutoBattle(dungeon_info) || !level_info.cur_round_info.attacker.battle_info.is_player)
			{
				// Skill first, because AISelectAttackedCharacter reads selected_skill to choose
				// the target.
				AISelectAttackSkill(dungeon_info);
				AISelectAttackedCharacter(dungeon_info);
				manager.SetState("battle_play", dungeon_info);
			}
			else
			{
				// Only a player-controlled attacker outside auto battle reaches this branch; the
				// state then waits until Resume brings the choice back.
				Hashtable param = CreateDisplayParam(dungeon_info);
				manager.NotifyHandleWaitEvent(param);
			}
		}
	}

	public override void Resume(Hashtable param)
	{
		// Either key may be missing. Whatever is present overwrites both the selected and the
		// current value.
		if (param.ContainsKey("selected_target"))
		{
			BSMCard target = (BSMCard)param["selected_target"];
			m_dungeon_info.cur_level_info.cur_round_info.selected_target = target;
			m_dungeon_info.cur_level_info.cur_round_info.cur_target = target;
		}
		if (param.ContainsKey("selected_skill"))
		{
			BSMSkill skill = (BSMSkill)param["selected_skill"];
			m_dungeon_info.cur_level_info.cur_round_info.selected_skill = skill;
			m_dungeon_info.cur_level_info.cur_round_info.cur_used_skill = skill;
		}
		if (param.ContainsKey("is_player_select_skill") && (bool)param["is_player_select_skill"])
		{
			// A manual skill pick by the player clears is_auto_pass.
			m_dungeon_info.is_auto_pass = false;
		}
		// Only rounds up to 100 are recorded, and only when both a target and a skill arrived.
		// Each entry is an array of round number, skill id and target card id appended under "m";
		// round 7, skill 3001 and card 12 give [7, 3001, 12].
		if (m_dungeon_info.cur_round_num <= 100 && param.ContainsKey("selected_target") && param.ContainsKey("selected_skill"))
		{
			JSONObject item1 = new JSONObject(JSONObject.Type.ARRAY);
			item1.AddField(m_dungeon_info.cur_round_num);
			item1.AddField(m_dungeon_info.cur_level_info.cur_round_info.selected_skill.skill_id);
			item1.AddField(m_dungeon_info.cur_level_info.cur_round_info.selected_target.base_info.id);
			m_dungeon_info.verify_json["m"].AddField(item1);
		}
		// In auto battle anything still unset after applying the parameters is filled by the AI,
		// skill before target.
		if (BSMUtil.IsAutoBattle(m_dungeon_info))
		{
			BSMLevelInfo levelInfo = m_dungeon_info.cur_level_info;
			if (levelInfo.cur_round_info.selected_skill == null)
			{
				AISelectAttackSkill(m_dungeon_info);
			}
			if (levelInfo.cur_round_info.selected_target == null)
			{
				AISelectAttackedCharacter(m_dungeon_info);
			}
		}
		manager.SetState("battle_play", m_dungeon_info);
	}

	private void AISelectAttackedCharacter(BSMDungeonInfo dungeon_info)
	{
		BSMLevelInfo level_info = dungeon_info.cur_level_info;
		BSMSkill skill = level_info.cur_round_info.selected_skill;
		// Starts as an empty card, so a target is still assigned when no branch finds one, for
		// example when no dead ally can be revived.
		BSMCard target = new BSMCard();
		// Skills that only modify speed bars go to the friend with the lowest speed bar, or to the
		// attacker itself when the friend list is empty.
		if (IsSkillAddSpeedBar(skill))
		{
			List<BSMCard> friend_card_list = BSMUtil.GetFriendCardList(level_info.cur_round_info.attacker, m_dungeon_info);
			if (friend_card_list.Count == 0)
			{
				target = level_info.cur_round_info.attacker;
			}
			else
			{
				target = BSMUtil.GetMinSpeedBarCard(friend_card_list, BattleStateManager.GetInstance().Random);
			}
		}
		else if (skill.skill_type == EnumBSMSkillType.NormalCure)
		{
			List<BSMCard> candidate_list = new List<BSMCard>();
			if (level_info.cur_round_info.attacker.battle_info.is_player)
			{
				candidate_list = level_info.player_list;
			}
			else
			{
				candidate_list = level_info.enemy_list;
			}
			int index = 0;
			// Heals target the card on the attacker's side with the lowest current-to-total HP
			// ratio, and ties keep the earlier card. Index 0 is read before any count check, so
			// this list must not be empty.
			float hp_percent = candidate_list[0].battle_info.current_hp * 1f / BSMUtil.TotalHP(candidate_list[0]);
			int i = 1;
			for (int count = candidate_list.Count; i < count; i++)
			{
				float tmp_hp_percent = candidate_list[i].battle_info.current_hp * 1f / BSMUtil.TotalHP(candidate_list[i]);
				if (tmp_hp_percent < hp_percent)
				{
					index = i;
					hp_percent = tmp_hp_percent;
				}
			}
			target = candidate_list[index];
		}
		else if (skill.skill_type != EnumBSMSkillType.NormalResurgence)
		{
			List<BSMCard> candidate_list2 = new List<BSMCard>();
			// Only the Enemy and Oneself camps fill the list. Any other camp leaves it empty, and
			// the helper then returns an empty card.
			switch (skill.target_camp)
			{
			case EnumBSMTargetCamp.Enemy:
				if (level_info.cur_round_info.attacker.battle_info.is_player)
				{
					candidate_list2 = level_info.enemy_list;
				}
				else
				{
					candidate_list2 = level_info.player_list;
				}
				break;
			case EnumBSMTargetCamp.Oneself:
				if (level_info.cur_round_info.attacker.battle_info.is_player)
				{
					candidate_list2 = level_info.player_list;
				}
				else
				{
					candidate_list2 = level_info.enemy_list;
				}
				break;
			}
			target = AISelectAttackedCharacterForLevelInfo(level_info.cur_round_info.attacker, candidate_list2);
		}
		else
		{
			List<BSMCard> dead_list = dungeon_info.dead_list;
			List<int> dead_at_level_list = dungeon_info.dead_at_level_list;
			// Walks the dead list from its end, so the most recently added eligible card wins.
			// Dead enemies from another level index are skipped, while dead player cards count
			// from any level. dead_list and dead_at_level_list are read with the same index.
			for (int dead_index = dead_list.Count - 1; dead_index >= 0; dead_index--)
			{
				if (!dead_list[dead_index].battle_info.is_player && dead_at_level_list[dead_index] != dungeon_info.cur_level_info.level_index)
				{
					continue;
				}
				if (dead_list[dead_index].battle_info.is_player == level_info.cur_round_info.attacker.battle_info.is_player && !dead_list[dead_index].battle_info.round_buff_impact.unable_to_resurrect)
				{
					target = dead_list[dead_index];
					break;
				}
			}
		}
		level_info.cur_round_info.selected_target = target;
		level_info.cur_round_info.cur_target = target;
	}

	/// <summary>
	/// Narrows the candidates through a fixed chain and returns as soon as one card remains: replay
	/// entry, converged card, boss order, buff removal, bomb detonation, lowered defense, low HP,
	/// counter relation, very low HP, then most HP or a random pick. A filter that leaves no card
	/// is ignored and the previous list carries on.
	/// </summary>
	private BSMCard AISelectAttackedCharacterForLevelInfo(BSMCard attackerCharacter, List<BSMCard> characterList)
	{
		if (characterList.Count == 0)
		{
			return new BSMCard();
		}
		if (characterList.Count == 1)
		{
			return characterList[0];
		}
		// A replay entry with skill id 0 records only a target. If the recorded id is in neither
		// current list, the rules below apply instead.
		if (IsVerifyConvergeSequence())
		{
			BSMVerifyManualSequence item = m_dungeon_info.static_info.verify_info.manual_sequence_dict[m_dungeon_info.cur_round_num];
			BSMCard card = null;
			int i = 0;
			for (int count = m_dungeon_info.cur_level_info.player_list.Count; i < count; i++)
			{
				BSMCard tmpCard = m_dungeon_info.cur_level_info.player_list[i];
				if (tmpCard.base_info.id == item.selected_card_id)
				{
					card = tmpCard;
					break;
				}
			}
			if (card == null)
			{
				int j = 0;
				for (int count2 = m_dungeon_info.cur_level_info.enemy_list.Count; j < count2; j++)
				{
					BSMCard tmpCard = m_dungeon_info.cur_level_info.enemy_list[j];
					if (tmpCard.base_info.id == item.selected_card_id)
					{
						card = tmpCard;
						break;
					}
				}
			}
			if (card != null)
			{
				return card;
			}
		}
		else if (m_dungeon_info.selected_converged_card != null)
		{
			// The player's converged card is used only while it is still among the candidates. The
			// choice is logged with skill id 0 for rounds up to 100.
			bool is_selected_card_alive = false;
			int k = 0;
			for (int count3 = characterList.Count; k < count3; k++)
			{
				if (characterList[k].base_info.id == m_dungeon_info.selected_converged_card.base_info.id)
				{
					is_selected_card_alive = true;
					break;
				}
			}
			if (is_selected_card_alive)
			{
				if (m_dungeon_info.cur_round_num <= 100)
				{
					JSONObject item2 = new JSONObject(JSONObject.Type.ARRAY);
					item2.AddField(m_dungeon_info.cur_round_num);
					item2.AddField(0);
					item2.AddField(m_dungeon_info.selected_converged_card.base_info.id);
					m_dungeon_info.verify_json["m"].AddField(item2);
				}
				return m_dungeon_info.selected_converged_card;
			}
		}
		int level_index = m_dungeon_info.cur_level_info.level_index;
		// On a boss level a player attacker walks boss_fight_order and returns the first boss card
		// that is found and not dead, without checking characterList.
		if (BSMUtil.IsBossLevel(level_index, m_dungeon_info) && attackerCharacter.battle_info.is_player)
		{
			int l = 0;
			for (int count4 = m_dungeon_info.static_info.boss_fight_order.Count; l < count4; l++)
			{
				BSMBossFightOrderType type = m_dungeon_info.static_info.boss_fight_order[l].type;
				BSMCard boss_card = BSMUtil.GetCardByBossFightOrderType(type, m_dungeon_info.static_info.all_enemy_list[level_index]);
				if (boss_card != null && !boss_card.battle_info.is_dead)
				{
					return boss_card;
				}
			}
		}
		List<BSMCard> candidate_list = characterList;
		bool is_remove_buff_skill = IsRemoveBuffSkill(m_dungeon_info.cur_level_info.cur_round_info.selected_skill);
		// Buff-removal skills prefer cards holding an infinite-duration buff with is_enbuff set.
		if (is_remove_buff_skill)
		{
			List<BSMCard> haveBuffCardList = GetHaveBuffCardList(characterList);
			if (haveBuffCardList.Count == 1)
			{
				return haveBuffCardList[0];
			}
			if (haveBuffCardList.Count > 1)
			{
				candidate_list = haveBuffCardList;
			}
		}
		// Bomb detonation filters the list already narrowed by the buff-removal step, not the
		// original characterList.
		if (IsDetonateBombSkill(m_dungeon_info.cur_level_info.cur_round_info.selected_skill))
		{
			List<BSMCard> haveBombCardList = GetHaveBombCardList(candidate_list);
			if (haveBombCardList.Count == 1)
			{
				return haveBombCardList[0];
			}
			if (haveBombCardList.Count > 1)
			{
				candidate_list = haveBombCardList;
			}
		}
		List<BSMCard> defenseDecreasedCardList = GetDefenseDecreasedCardList(candidate_list);
		if (defenseDecreasedCardList.Count == 1)
		{
			return defenseDecreasedCardList[0];
		}
		if (defenseDecreasedCardList.Count > 1)
		{
			candidate_list = defenseDecreasedCardList;
		}
		List<BSMCard> low_hp_list = new List<BSMCard>();
		List<BSMCard> other_hp_list = new List<BSMCard>();
		for (int m = 0; m < candidate_list.Count; m++)
		{
			BSMCard card = candidate_list[m];
			int total_hp = BSMUtil.TotalHP(card);
			double hp_percent = card.battle_info.current_hp * 1.0 / total_hp;
			// Cards below HPPercentConvergeIgnoreProperty are preferred. When none are below it,
			// all remaining cards carry on.
			if (hp_percent < BSMBattleConst.HPPercentConvergeIgnoreProperty)
			{
				low_hp_list.Add(card);
			}
			else
			{
				other_hp_list.Add(card);
			}
		}
		List<BSMCard> hp_candidate_list = new List<BSMCard>();
		if (low_hp_list.Count > 0)
		{
			hp_candidate_list = low_hp_list;
		}
		else
		{
			hp_candidate_list = other_hp_list;
		}
		if (hp_candidate_list.Count == 1)
		{
			return hp_candidate_list[0];
		}
		List<BSMCard> be_countered_list = new List<BSMCard>();
		List<BSMCard> no_counter_list = new List<BSMCard>();
		List<BSMCard> counter_list = new List<BSMCard>();
		for (int n = 0; n < hp_candidate_list.Count; n++)
		{
			BSMCard card = hp_candidate_list[n];
			// Preference is BeCountered first, then NoCounter, then every other relation.
			switch (BSMUtil.CompareCounterRelation(attackerCharacter, card))
			{
			case EnumBSMCounterRelation.BeCountered:
				be_countered_list.Add(card);
				break;
			case EnumBSMCounterRelation.NoCounter:
				no_counter_list.Add(card);
				break;
			default:
				counter_list.Add(card);
				break;
			}
		}
		List<BSMCard> relation_candidate_list = new List<BSMCard>();
		if (be_countered_list.Count > 0)
		{
			relation_candidate_list = be_countered_list;
		}
		else if (no_counter_list.Count > 0)
		{
			relation_candidate_list = no_counter_list;
		}
		else
		{
			relation_candidate_list = counter_list;
		}
		if (relation_candidate_list.Count == 1)
		{
			return relation_candidate_list[0];
		}
		List<BSMCard> low_hp_same_property_list = new List<BSMCard>();
		List<BSMCard> remaining_list = new List<BSMCard>();
		for (int p = 0; p < relation_candidate_list.Count; p++)
		{
			BSMCard card = relation_candidate_list[p];
			int total_hp = BSMUtil.TotalHP(card);
			double hp_percent = card.battle_info.current_hp * 1.0 / total_hp;
			if (hp_percent < BSMBattleConst.HPPercentConvergeWhenPropertySame)
			{
				low_hp_same_property_list.Add(card);
			}
			else
			{
				remaining_list.Add(card);
			}
		}
		// Among cards below HPPercentConvergeWhenPropertySame the lowest HP ratio wins. Ratios
		// 0.4, 0.2 and 0.2 pick the second card, since only a strictly lower ratio replaces the
		// current best.
		if (low_hp_same_property_list.Count > 0)
		{
			int index = 0;
			float hp_percent = low_hp_same_property_list[0].battle_info.current_hp * 1f / BSMUtil.TotalHP(low_hp_same_property_list[0]);
			int i2 = 1;
			for (int count5 = low_hp_same_property_list.Count; i2 < count5; i2++)
			{
				float tmp_hp_percent = low_hp_same_property_list[i2].battle_info.current_hp * 1f / BSMUtil.TotalHP(low_hp_same_property_list[i2]);
				if (tmp_hp_percent < hp_percent)
				{
					index = i2;
					hp_percent = tmp_hp_percent;
				}
			}
			return low_hp_same_property_list[index];
		}
		// On floors flagged is_floor_need_protect, an enemy attacker takes the card with the most
		// HP among those left above the last threshold.
		if (m_dungeon_info.static_info.is_floor_need_protect && !attackerCharacter.battle_info.is_player)
		{
			BSMCard maxHPCard = BSMUtil.GetMaxHPCard(remaining_list, BattleStateManager.GetInstance().Random);
			return maxHPCard;
		}
		// Otherwise an index is drawn by RandRangeIntByEnlarge with bounds 0 and Count from the
		// manager's random source.
		return remaining_list[BSMUtil.RandRangeIntByEnlarge(0, remaining_list.Count, manager.Random)];
	}

	private void AISelectAttackSkill(BSMDungeonInfo dungeon_info)
	{
		BSMSkill skill = AISelectAttackSkillForLevelInfo(dungeon_info);
		dungeon_info.cur_level_info.cur_round_info.selected_skill = skill;
		dungeon_info.cur_level_info.cur_round_info.cur_used_skill = skill;
	}

	/// <summary>
	/// Picks a skill by priority. A silenced attacker takes its last normal skill with zero max
	/// cooldown. Otherwise it takes a ready resurrection skill when a dead ally can be revived,
	/// then a ready heal when some ally has lost at least as much HP as it restores, then other
	/// skills from last to first, and finally the first skill.
	/// </summary>
	private BSMSkill AISelectAttackSkillForLevelInfo(BSMDungeonInfo dungeon_info)
	{
		BSMLevelInfo level_info = dungeon_info.cur_level_info;
		BSMCard attacker = level_info.cur_round_info.attacker;
		List<BSMSkill> skill_list = attacker.base_info.skill_list;
		bool is_silence = attacker.battle_info.round_buff_impact.is_silence;
		if (is_silence)
		{
			for (int idx = skill_list.Count - 1; idx >= 0; idx--)
			{
				bool is_normal = BSMUtil.IsNormalSkill(skill_list[idx]);
				if (skill_list[idx].max_cd == 0 && is_normal)
				{
					return skill_list[idx];
				}
			}
		}
		int l = 0;
		for (int count2 = skill_list.Count; l < count2; l++)
		{
			if (skill_list[l].cur_cd > 0 || skill_list[l].skill_type != EnumBSMSkillType.NormalResurgence)
			{
				continue;
			}
			List<BSMCard> dead_list = dungeon_info.dead_list;
			List<int> dead_at_level_list = dungeon_info.dead_at_level_list;
			bool can_resurrect = false;
			// Scans dead cards from newest to oldest and stops at the first card on the attacker's
			// side that can be revived. Enemies that died on another level are not considered.
			for (int dead_index = dead_list.Count - 1; dead_index >= 0; dead_index--)
			{
				if (!dead_list[dead_index].battle_info.is_player && dead_at_level_list[dead_index] != dungeon_info.cur_level_info.level_index)
				{
					can_resurrect = false;
				}
				else if (dead_list[dead_index].battle_info.is_player == level_info.cur_round_info.attacker.battle_info.is_player)
				{
					if (dead_list[dead_index].battle_info.round_buff_impact.unable_to_resurrect)
					{
						can_resurrect = false;
						continue;
					}
					can_resurrect = true;
					break;
				}
			}
			if (can_resurrect)
			{
				return skill_list[l];
			}
		}
		int j = 0;
		for (int count3 = skill_list.Count; j < count3; j++)
		{
			if (skill_list[j].cur_cd > 0 || skill_list[j].skill_type != EnumBSMSkillType.NormalCure)
			{
				continue;
			}
			BSMSkill cure_skill = skill_list[j];
			List<BSMCard> candidate_list = new List<BSMCard>();
			if (attacker.battle_info.is_player)
			{
				candidate_list = level_info.player_list;
			}
			else
			{
				candidate_list = level_info.enemy_list;
			}
			int k = 0;
			for (int count4 = candidate_list.Count; k < count4; k++)
			{
				BSMCard card = candidate_list[k];
				int total_hp = BSMUtil.TotalHP(card);
				int lostHP = total_hp - card.battle_info.current_hp;
				int cure = CalculateSkillCure(cure_skill, attacker, card);
				// A heal is chosen only if it would not overflow. With total 1000, current 600 and
				// cure 350, lost HP is 400, which is at least 350, so the skill is used. A cure of
				// 0 is never chosen.
				if (lostHP >= cure && cure > 0)
				{
					return skill_list[j];
				}
			}
		}
		// Higher-index skills are tried first. Heals, resurrection, leadership, passive and
		// cooling-down skills are skipped.
		for (int m = skill_list.Count - 1; m >= 0; m--)
		{
			if (IsCureSkill(skill_list[m]) || skill_list[m].skill_type == EnumBSMSkillType.NormalResurgence || skill_list[m].skill_type == EnumBSMSkillType.Leadership || skill_list[m].skill_type == EnumBSMSkillType.Passive || skill_list[m].cur_cd > 0)
			{
				continue;
			}
			if (IsDetonateBombSkill(skill_list[m]))
			{
				EnumBSMTargetCamp target_camp = skill_list[m].target_camp;
				List<BSMCard> candidate_list2 = new List<BSMCard>();
				if (target_camp == EnumBSMTargetCamp.Oneself)
				{
					candidate_list2 = BSMUtil.GetOneselfCampList(attacker, dungeon_info.cur_level_info.player_list, dungeon_info.cur_level_info.enemy_list);
				}
				else
				{
					candidate_list2 = BSMUtil.GetEnemyCampList(attacker, dungeon_info.cur_level_info.player_list, dungeon_info.cur_level_info.enemy_list);
				}
				// A detonation skill is taken only if some card in its target camp passes
				// GetHaveBombCardList.
				if (GetHaveBombCardList(candidate_list2).Count > 0)
				{
					return skill_list[m];
				}
			}
			else
			{
				int senior_use_rate = attacker.base_info.senior_skill_use_rate;
				int tmp_rand = manager.Random.RandRangeInt(0, 10000);
				// Other skills must pass a roll: the rate is compared with RandRangeInt(0, 10000),
				// so a rate of 2500 passes only when the roll is 2500 or lower.
				if (senior_use_rate >= tmp_rand)
				{
					return skill_list[m];
				}
			}
		}
		// Fallback when no earlier rule returned a skill.
		return skill_list[0];
	}

	private Hashtable CreateDisplayParam(BSMDungeonInfo dungeon_info)
	{
		Hashtable param = new Hashtable();
		param.Add("state", EnumBDState.BattleSelect);
		param.Add("skill_select", CreateSkillSelectParam(dungeon_info));
		param.Add("is_attacker_silence", dungeon_info.cur_level_info.cur_round_info.attacker.battle_info.round_buff_impact.is_silence);
		param.Add("buff_display", dungeon_info.buff_display);
		// The pending buff display is added to the parameters before ClearTempBuffDisplay is
		// called on the field.
		BSMUtil.ClearTempBuffDisplay(ref dungeon_info.buff_display);
		return param;
	}

	/// <summary>
	/// Builds one entry per non-leadership skill. Each entry holds its possible targets and, at the
	/// same index, the attacker's counter relation to each target.
	/// </summary>
	private List<BDSkillSelect> CreateSkillSelectParam(BSMDungeonInfo dungeon_info)
	{
		List<BDSkillSelect> skill_select_info_list = new List<BDSkillSelect>();
		BSMCard attacker = dungeon_info.cur_level_info.cur_round_info.attacker;
		for (int i = 0; i < attacker.base_info.skill_list.Count; i++)
		{
			BSMSkill skill = attacker.base_info.skill_list[i];
			if (skill.skill_type != EnumBSMSkillType.Leadership)
			{
				BDSkillSelect skill_select = new BDSkillSelect();
				skill_select.skill = skill;
				List<BSMCard> target_list = new List<BSMCard>();
				if (skill.skill_type == EnumBSMSkillType.NormalResurgence)
				{
					List<BSMCard> dead_list = dungeon_info.dead_list;
					List<int> dead_at_level_list = dungeon_info.dead_at_level_list;
					for (int dead_index = dead_list.Count - 1; dead_index >= 0; dead_index--)
					{
						if (!dead_list[dead_index].battle_info.is_player && dead_at_level_list[dead_index] != dungeon_info.cur_level_info.level_index)
						{
							continue;
						}
						if (dead_list[dead_index].battle_info.is_player == attacker.battle_info.is_player)
						{
							target_list.Add(dead_list[dead_index]);
						}
					}
					// Cards that cannot be resurrected are removed afterwards, iterating backwards
					// so RemoveAt does not shift cards not yet visited.
					for (int k = target_list.Count - 1; k >= 0; k--)
					{
						if (target_list[k].battle_info.round_buff_impact.unable_to_resurrect)
						{
							target_list.RemoveAt(k);
						}
					}
				}
				else
				{
					switch (skill.target_camp)
					{
					case EnumBSMTargetCamp.Enemy:
						if (attacker.battle_info.is_player)
						{
							// For other skills the target list is the level's own list object,
							// assigned by reference.
							target_list = dungeon_info.cur_level_info.enemy_list;
						}
						else
						{
							target_list = dungeon_info.cur_level_info.player_list;
						}
						break;
					case EnumBSMTargetCamp.Oneself:
						if (attacker.battle_info.is_player)
						{
							target_list = dungeon_info.cur_level_info.player_list;
						}
						else
						{
							target_list = dungeon_info.cur_level_info.enemy_list;
						}
						break;
					}
				}
				skill_select.target_list = target_list;
				List<EnumBSMCounterRelation> counter_relation_list = new List<EnumBSMCounterRelation>();
				for (int j = 0; j < target_list.Count; j++)
				{
					counter_relation_list.Add(BSMUtil.CompareCounterRelation(attacker, target_list[j]));
				}
				skill_select.counter_relation_list = counter_relation_list;
				skill_select_info_list.Add(skill_select);
			}
		}
		return skill_select_info_list;
	}

	/// <summary>
	/// Sums BSMUtil.CalculateCure over every segment of the skill; a skill with no segments yields
	/// 0.
	/// </summary>
	private int CalculateSkillCure(BSMSkill skill, BSMCard attacker, BSMCard target)
	{
		int cure = 0;
		int i = 0;
		for (int count = skill.normal_skill.Count; i < count; i++)
		{
			BSMSkillSegment seg = skill.normal_skill[i];
			cure += BSMUtil.CalculateCure(attacker, target, skill, seg);
		}
		return cure;
	}

	/// <summary>
	/// True only when every segment has damage type None and at least one segment carries effect
	/// 17.
	/// </summary>
	private bool IsSkillAddSpeedBar(BSMSkill skill)
	{
		bool is_all_power_up = true;
		bool is_speed_modify = false;
		int i = 0;
		for (int count = skill.normal_skill.Count; i < count; i++)
		{
			BSMSkillSegment tmp_seg = skill.normal_skill[i];
			if (tmp_seg.skill_damage.damage_type != EnumBSMDamageType.None)
			{
				is_all_power_up = false;
				break;
			}
			int j = 0;
			for (int count2 = tmp_seg.effect_list.Count; j < count2; j++)
			{
				if (tmp_seg.effect_list[j].effect_id == 17)
				{
					is_speed_modify = true;
					break;
				}
			}
		}
		if (is_all_power_up && is_speed_modify)
		{
			return true;
		}
		return false;
	}

	private List<BSMCard> GetDefenseDecreasedCardList(List<BSMCard> card_list)
	{
		List<BSMCard> res_list = new List<BSMCard>();
		int i = 0;
		for (int count = card_list.Count; i < count; i++)
		{
			BSMCard card = card_list[i];
			// Any negative defense change in the round buff impact counts as lowered defense.
			if (card.battle_info.round_buff_impact.defense < 0)
			{
				res_list.Add(card);
			}
		}
		return res_list;
	}

	/// <summary>
	/// True when any segment of the skill carries effect 122.
	/// </summary>
	private bool IsRemoveBuffSkill(BSMSkill skill)
	{
		bool result = false;
		int i = 0;
		for (int count = skill.normal_skill.Count; i < count; i++)
		{
			int j = 0;
			for (int count2 = skill.normal_skill[i].effect_list.Count; j < count2; j++)
			{
				if (skill.normal_skill[i].effect_list[j].effect_id == 122)
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	private bool IsRemoveDebuffSkill(BSMSkill skill, ref BSMEffect remove_debuff_effect)
	{
		bool result = false;
		int i = 0;
		for (int count = skill.normal_skill.Count; i < count; i++)
		{
			if (skill.normal_skill[i].skill_damage.damage_type != EnumBSMDamageType.None)
			{
				return false;
			}
			for (int j = 0; j < skill.normal_skill[i].effect_list.Count; j++)
			{
				if (skill.normal_skill[i].effect_list[j].effect_id == 19)
				{
					result = true;
					remove_debuff_effect = skill.normal_skill[i].effect_list[j];
					break;
				}
			}
		}
		return result;
	}

	private List<BSMCard> GetHaveBuffCardList(List<BSMCard> card_list)
	{
		List<BSMCard> res_list = new List<BSMCard>();
		int i = 0;
		for (int count = card_list.Count; i < count; i++)
		{
			BSMCard card = card_list[i];
			bool have_buff = false;
			int j = 0;
			for (int count2 = card.battle_info.buff_list.Count; j < count2; j++)
			{
				BSMBuffBase tmp_buff = card.battle_info.buff_list[j];
				if (tmp_buff.duration_type == (int)EnumBSMEffectDurationType.BSMEffectDurationTypeInfinity && tmp_buff.is_enbuff)
				{
					have_buff = true;
					break;
				}
			}
			if (have_buff)
			{
				res_list.Add(card);
			}
		}
		return res_list;
	}

	private List<BSMCard> GetHaveDeBuffCardList(List<BSMCard> card_list)
	{
		List<BSMCard> res_list = new List<BSMCard>();
		int i = 0;
		for (int count = card_list.Count; i < count; i++)
		{
			BSMCard card = card_list[i];
			bool have_buff = false;
			int j = 0;
			for (int count2 = card.battle_info.buff_list.Count; j < count2; j++)
			{
				BSMBuffBase tmp_buff = card.battle_info.buff_list[j];
				if (tmp_buff.duration_type == (int)EnumBSMEffectDurationType.BSMEffectDurationTypeInfinity && !tmp_buff.is_enbuff)
				{
					have_buff = true;
					break;
				}
			}
			if (have_buff)
			{
				res_list.Add(card);
			}
		}
		return res_list;
	}

	/// <summary>
	/// Counts as a heal only when typed NormalCure and at least one segment deals Cure damage.
	/// </summary>
	private bool IsCureSkill(BSMSkill skill)
	{
		if (skill.skill_type == EnumBSMSkillType.NormalCure)
		{
			int i = 0;
			for (int count = skill.normal_skill.Count; i < count; i++)
			{
				if (skill.normal_skill[i].skill_damage.damage_type == EnumBSMDamageType.Cure)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True when any segment of the skill carries effect 121.
	/// </summary>
	private bool IsDetonateBombSkill(BSMSkill skill)
	{
		bool result = false;
		int i = 0;
		for (int count = skill.normal_skill.Count; i < count; i++)
		{
			for (int j = 0; j < skill.normal_skill[i].effect_list.Count; j++)
			{
				if (skill.normal_skill[i].effect_list[j].effect_id == 121)
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	private List<BSMCard> GetHaveBombCardList(List<BSMCard> card_list)
	{
		List<BSMCard> res_list = new List<BSMCard>();
		int i = 0;
		for (int count = card_list.Count; i < count; i++)
		{
			BSMCard card = card_list[i];
			if (BSMUtil.IsCardHaveThisBuff(card, 106))
			{
				res_list.Add(card);
			}
		}
		return res_list;
	}

	/// <summary>
	/// A replay entry for this round with a non-zero skill id means a full skill-and-target replay.
	/// Zero means a target only and is handled by IsVerifyConvergeSequence. Without verify_info,
	/// neither applies.
	/// </summary>
	private bool IsVerifyManualSequence()
	{
		if (m_dungeon_info.static_info.verify_info != null && m_dungeon_info.static_info.verify_info.manual_sequence_dict.ContainsKey(m_dungeon_info.cur_round_num) && m_dungeon_info.static_info.verify_info.manual_sequence_dict[m_dungeon_info.cur_round_num].skill_id != 0)
		{
			return true;
		}
		return false;
	}

	private bool IsVerifyConvergeSequence()
	{
		if (m_dungeon_info.static_info.verify_info != null && m_dungeon_info.static_info.verify_info.manual_sequence_dict.ContainsKey(m_dungeon_info.cur_round_num) && m_dungeon_info.static_info.verify_info.manual_sequence_dict[m_dungeon_info.cur_round_num].skill_id == 0)
		{
			return true;
		}
		return false;
	}
}
