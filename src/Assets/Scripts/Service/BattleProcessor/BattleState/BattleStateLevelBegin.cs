/*
 * Sets up one level of a dungeon. It loads the enemy wave for the current level index and fires
 * level-begin effects for both sides. For every level after the first, it also restores part of
 * each survivor's HP, runs the on-cure buff handling and shortens skill cooldowns. The player list
 * carries over unchanged from the previous level. A display param goes to the manager, and Resume
 * then chooses between level_end and round_begin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleStateLevelBegin : BattleStateBase
{
    private BattleStateManager manager;
    private BSMDungeonInfo m_dungeon_info;
    public BattleStateLevelBegin(BattleStateManager manager)
    {
        this.manager = manager;
    }
    public override void Run(BSMDungeonInfo dungeon_info)
    {
        m_dungeon_info = dungeon_info;

        int level_index = dungeon_info.cur_level_info.level_index;

        dungeon_info.cur_level_info.enemy_list.Clear();
        // all_enemy_list is indexed by level, and the current enemy list is replaced rather than
        // appended to.
        dungeon_info.cur_level_info.enemy_list.AddRange(dungeon_info.static_info.all_enemy_list[level_index]);

        // Triggers run before HP recovery, so the HP limit used there is read after any changes
        // these effects make.
        TriggerLevelBegin(dungeon_info.cur_level_info.player_list, dungeon_info.cur_level_info.enemy_list);

        if (level_index > 0 /*不是第一关，走人物状态初始化*/)
        {
            RecoverPlayerHP(dungeon_info.cur_level_info.player_list);
            HandleBuffOnCure(dungeon_info.cur_level_info.player_list);
            UpdatePlayerSkillCD(dungeon_info.cur_level_info.player_list);
        }

        Hashtable param = CreateDisplayParam(dungeon_info);
        manager.NotifyHandleWaitEvent(param);
    }

    public override void Resume(Hashtable param)
    {
        // A level can open with one side already empty. It then skips the rounds and goes straight
        // to level_end.
        if (m_dungeon_info.cur_level_info.player_list.Count <= 0 || m_dungeon_info.cur_level_info.enemy_list.Count <= 0)
        {
            manager.SetState("level_end", m_dungeon_info);
            return;
        }

        manager.SetState("round_begin", m_dungeon_info);
    }

    private void UpdatePlayerSkillCD(List<BSMCard> player_list)
    {
        for (int i = 0; i < player_list.Count; i++)
        {
            BSMCard player = player_list[i];
            for (int j = 0; j < player.base_info.skill_list.Count; j++)
            {
                if (player.base_info.skill_list[j].cur_cd > 0)
                {
                    int level_index = m_dungeon_info.cur_level_info.level_index;
                    // cd_list is indexed by the level just finished, so entering index 1 uses
                    // cd_list[0]. A cooldown of 3 reduced by 5 becomes -2 and is clamped to 0.
                    // Skills already at 0 are left alone.
                    player.base_info.skill_list[j].cur_cd -= m_dungeon_info.static_info.cd_list[level_index - 1];
                    player.base_info.skill_list[j].cur_cd = Mathf.Max(0, player.base_info.skill_list[j].cur_cd);
                }
            }
        }
    }

    private void RecoverPlayerHP(List<BSMCard> player_list)
    {
        for (int i = 0, len = player_list.Count; i < len; i++)
        {
            BSMCard player = player_list[i];
            int hpLimit = BSMUtil.TotalHP(player);
            // The gain is the HP limit times BSMBattleConst.HPRecoveryWhenPassLevel, truncated by
            // the int cast, then capped at the limit. For example, with a limit of 1000, current
            // HP 900 and a gain of 200, the sum of 1100 is capped to 1000.
            player.battle_info.current_hp += (int)( hpLimit * BSMBattleConst.HPRecoveryWhenPassLevel );
            player.battle_info.current_hp = Mathf.Min(player.battle_info.current_hp, hpLimit);
        }
    }

    private void TriggerLevelBegin(List<BSMCard> player_list, List<BSMCard> enemy_list)
    {
        for (int i = 0, cnt = player_list.Count; i < cnt; ++i)
        {
            BSMCard player = player_list[i];
            BSMUtil.TriggerPassiveSkillAndRuneSultEffect(player, BSMEffectTriggerCondition.LevelBegin, BSMEffectDurationType.All, manager.Random, m_dungeon_info);
        }

        for (int i = 0, cnt = enemy_list.Count; i < cnt; ++i)
        {
            BSMCard enemy = enemy_list[i];
            BSMUtil.TriggerPassiveSkillAndRuneSultEffect(enemy, BSMEffectTriggerCondition.LevelBegin, BSMEffectDurationType.All, manager.Random, m_dungeon_info);
        }
    }

    private void HandleBuffOnCure(List<BSMCard> player_list)
    {
        for (int i = 0, len = player_list.Count; i < len; i++)
        {
            BSMCard player = player_list[i];
            BSMUtil.HandleBuffOnCure(player, 0);
        }
    }

    private Hashtable CreateDisplayParam(BSMDungeonInfo dungeon_info)
    {
        Hashtable param = new Hashtable();
        param.Add("state", EnumBDState.LevelBegin);
        // Sent 1-based: level_index 0 is shown as level 1.
        param.Add("current_level", dungeon_info.cur_level_info.level_index + 1);
        param.Add("level_count", dungeon_info.static_info.level_count);
        param.Add("player_list", dungeon_info.cur_level_info.player_list);
        param.Add("enemy_list", dungeon_info.cur_level_info.enemy_list);
        param.Add("buff_display", dungeon_info.buff_display);
        // The boss UI is shown only when the level has exactly one boss.
        param.Add("is_show_boss_ui", BSMUtil.GetCurLevelBossCount(dungeon_info.cur_level_info.level_index, dungeon_info) == 1);
        BSMUtil.ClearTempBuffDisplay(ref dungeon_info.buff_display);

        return param;
    }
}
