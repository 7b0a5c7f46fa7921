/*
 * Battle states implement Run, which starts a state, and Resume, which continues after a wait. The
 * battle-end state judges deaths on both sides and gathers soul-protected cards through a
 * callback. It then updates the attacker's skill cooldown and sends a display Hashtable to the
 * manager's wait event. Resume moves to "round_end" with the dungeon info stored by Run, so Run
 * must come first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class BattleStateBase
{
	public abstract void Run(BSMDungeonInfo dungeon_info);
    public abstract void Resume(Hashtable param);
}

public class BattleStateBattleEnd : BattleStateBase
{
	private BattleStateManager manager;
	private BSMDungeonInfo m_dungeon_info;
	private List<BSMCard> soul_protected_card_list = new List<BSMCard>();

	public BattleStateBattleEnd(BattleStateManager manager) {
		this.manager = manager;
	}

	public override void Run(BSMDungeonInfo dungeon_info) 
	{
		m_dungeon_info = dungeon_info;
		// The same list object goes into each display param, so clearing it also empties the list
		// an earlier param refers to.
		soul_protected_card_list.Clear ();
		JudgeDead(m_dungeon_info.cur_level_info.player_list, m_dungeon_info.cur_level_info.enemy_list);
        bool attacker_controlled = BSMUtil.JudgeCardControlled(dungeon_info.cur_level_info.cur_round_info.attacker);
        // The second argument is true only when the attacker is not controlled.
        BSMUtil.UpdateAttackerCharacterSkillCD(dungeon_info.cur_level_info.cur_round_info.attacker, attacker_controlled == false);
        Hashtable param = CreateDisplayParam(dungeon_info);
        
		manager.NotifyHandleWaitEvent(param);
	}

    public override void Resume(Hashtable param)
    {
        manager.SetState("round_end", m_dungeon_info);
    }

    private void JudgeDead(List<BSMCard> player_list, List<BSMCard> enemy_list) 
	{
		// The loop counts down, so indices stay valid if a call removes an entry. It reads the
		// dungeon's lists, which Run passes in as these arguments.
		for (int i = player_list.Count-1; i >= 0; i--) 
		{
			BSMUtil.JudgeCharacterDead(m_dungeon_info.cur_level_info.player_list[i], null, null, HandleOnSoulProtected);
		}
		for (int i = enemy_list.Count-1; i >= 0;  i--) 
		{
			BSMUtil.JudgeCharacterDead(m_dungeon_info.cur_level_info.enemy_list[i], null, null, HandleOnSoulProtected);
		}
		// Once the boss is dead, every remaining enemy is set dead as well.
		if (BSMUtil.IsCurLevelBossDead(m_dungeon_info)) 
		{
			for (int i = m_dungeon_info.cur_level_info.enemy_list.Count - 1; i >= 0; i--) 
			{
				BSMUtil.SetCharacterDead(m_dungeon_info.cur_level_info.enemy_list[i], null);
			}
		}
	} 

	private Hashtable CreateDisplayParam(BSMDungeonInfo dungeon_info) 
	{
		Hashtable param = new Hashtable();
		param.Add("state", EnumBDState.BattleEnd);
		param.Add("dead_list", dungeon_info.cur_level_info.cur_round_info.dead_list);
		param.Add("soul_protected_list", soul_protected_card_list);
		param.Add("buff_display", dungeon_info.buff_display);

		// buff_display goes into the param before this clear runs.
		BSMUtil.ClearTempBuffDisplay(ref dungeon_info.buff_display);

		return param;
	}

    private void HandleOnSoulProtected(BSMCard soul_protected_card)
    {
        soul_protected_card_list.Add(soul_protected_card);
    }
}
