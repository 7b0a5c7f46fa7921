/*
 * Runs the start-of-turn step for the current round's attacker. Each of its buffs reacts first,
 * then the net HP change those buffs accumulated is applied, and then the code decides whether the
 * attacker can still act. Run stores the dungeon and two flags, sends display parameters through
 * the manager and waits. Resume, called afterwards, reads the flags and moves the manager to
 * "battle_end" when the attacker died or is controlled, and to "battle_select" otherwise.
 */
using System.Collections;
using UnityEngine;

public class BattleStateBattlePrepare : BattleStateBase
{
	private BattleStateManager manager;

	private BSMDungeonInfo m_dungeon_info;

	/// <summary>
	/// Set by Run and read by Resume, so Resume relies on Run having run for the same round.
	/// </summary>
	private bool is_attacker_dead = false;

	private bool is_attacker_controlled = false;

	public BattleStateBattlePrepare(BattleStateManager manager)
	{
		this.manager = manager;
	}

	public override void Run(BSMDungeonInfo dungeon_info)
	{
		m_dungeon_info = dungeon_info;
		is_attacker_dead = false;
		is_attacker_controlled = false;
		BSMLevelInfo cur_level_info = dungeon_info.cur_level_info;
		BSMCard attacker = cur_level_info.cur_round_info.attacker;
		HandleBuffOnBattlePrepare(attacker);
		// A positive total heals and a negative one is dealt as damage with no source card; zero
		// changes nothing.
		int buff_impact_hp = attacker.battle_info.round_buff_impact.hp;
		if (buff_impact_hp > 0)
		{
			TakeCure(attacker, buff_impact_hp);
			BSMUtil.HandleBuffOnCure(attacker, 0);
		}
		else if (buff_impact_hp < 0)
		{
			BSMUtil.DoDamage(null, attacker, -buff_impact_hp, false);
		}
		// Cleared after being applied so the same accumulated change is not applied again later.
		attacker.battle_info.round_buff_impact.hp = 0;
		if (cur_level_info.cur_round_info.attacker.battle_info.current_hp <= 0)
		{
			is_attacker_dead = true;
		}
		else
		{
			is_attacker_controlled = BSMUtil.JudgeCardControlled(cur_level_info.cur_round_info.attacker);
			if (is_attacker_controlled)
			{
				// A controlled attacker loses all its speed progress and, through Resume, skips
				// straight to "battle_end".
				cur_level_info.cur_round_info.attacker.battle_info.current_speed_progress = 0;
			}
		}
		Hashtable param = CreateDisplayParam(dungeon_info);
		manager.NotifyHandleWaitEvent(param);
	}

	public override void Resume(Hashtable param)
	{
		if (is_attacker_dead || is_attacker_controlled)
		{
			manager.SetState("battle_end", m_dungeon_info);
		}
		else
		{
			manager.SetState("battle_select", m_dungeon_info);
		}
	}

	private void HandleBuffOnBattlePrepare(BSMCard attacker)
	{
		for (int i = 0; i < attacker.battle_info.buff_list.Count; i++)
		{
			BSMBuffBase buff = attacker.battle_info.buff_list[i];
			Hashtable param = new Hashtable();
			param.Add("dungeon_info", m_dungeon_info);
			buff.OnBattlePrepare(param);
		}
	}

	private void TakeCure(BSMCard attacker, int buff_hp)
	{
		int total_hp = BSMUtil.TotalHP(attacker);
		// Adds the heal, then caps at total HP. With total 1000, current 900 and a heal of 300, HP
		// becomes 1200 and is then clamped to 1000.
		attacker.battle_info.current_hp += buff_hp;
		attacker.battle_info.current_hp = Mathf.Min(total_hp, attacker.battle_info.current_hp);
	}

	private static void LogFightingCard(BSMDungeonInfo dungeon_info)
	{
		BattleLog.Log("一、参战魔灵");
		string logStr = "玩家：";
		BattleLog.Log(logStr);
		foreach (BSMCard card in dungeon_info.cur_level_info.player_list)
		{
			LogCardInfo(card);
		}
		logStr = "\n怪物：";
		BattleLog.Log(logStr);
		foreach (BSMCard card2 in dungeon_info.cur_level_info.enemy_list)
		{
			LogCardInfo(card2);
		}
	}

	private static void LogCardInfo(BSMCard card)
	{
		string buffStr = ((card.battle_info.buff_list.Count != 0) ? "buff:" : "无buff");
		for (int i = 0; i < card.battle_info.buff_list.Count; i++)
		{
			BSMBuffBase buff = card.battle_info.buff_list[i];
			buffStr += (EnumBSMBuffType)buff.effect_id;
			buffStr = buffStr + "<" + buff.round_duration + "回合>";
			buffStr += ";";
		}
		string logStr = card.base_info.card_name + "(" + BSMCardModel.DebugGetPropertyName(card.base_info.property_id) + ")(等级:" + card.base_info.lv + ",体力:" + card.battle_info.current_hp + "/" + BSMUtil.TotalHP(card) + ",攻击:" + BSMUtil.TotalAtk(card) + ",防御:" + BSMUtil.TotalDefense(card) + ",速度:" + BSMUtil.TotalSpeed(card) + ")(速度进度：" + card.battle_info.current_speed_progress + ")(" + buffStr + ")";
		BattleLog.Log(logStr);
	}

	private Hashtable CreateDisplayParam(BSMDungeonInfo dungeon_info)
	{
		Hashtable param = new Hashtable();
		param.Add("state", EnumBDState.BattlePrepare);
		param.Add("is_attacker_controlled", is_attacker_controlled);
		// The pending buff display is placed in the parameters before ClearTempBuffDisplay is
		// called on the dungeon's field.
		param.Add("buff_display", dungeon_info.buff_display);
		BSMUtil.ClearTempBuffDisplay(ref dungeon_info.buff_display);
		return param;
	}
}
