/*
 * Closes a level. It strips buffs and zeroes speed progress for every card left on either side.
 * After the display step, Resume decides whether the dungeon is won, lost, or moves on to the next
 * level.
 */
using System.Collections;
using System.Collections.Generic;

public class BattleStateLevelEnd : BattleStateBase
{
    private BattleStateManager manager;
    private BSMDungeonInfo m_dungeon_info;

    public BattleStateLevelEnd(BattleStateManager manager)
    {
        this.manager = manager;
    }

    public override void Run(BSMDungeonInfo dungeon_info)
    {
        m_dungeon_info = dungeon_info;

        // Enemies are cleared too, and speed progress is reset so no turn progress carries into
        // the next level.
        ClearAllSataus(dungeon_info.cur_level_info.player_list);
        ClearAllSataus(dungeon_info.cur_level_info.enemy_list);

        Hashtable param = CreateDisplayParam(dungeon_info);
        manager.NotifyHandleWaitEvent(param);
    }

    public override void Resume(Hashtable param)
    {
        BSMLevelInfo level_info = m_dungeon_info.cur_level_info;
        // A level counts as cleared when no enemies remain or its boss is dead. With level_count
        // 3, clearing index 2 wins. Clearing index 1 with survivors advances to index 2 and
        // level_begin.
        if (level_info.enemy_list.Count <= 0 || BSMUtil.IsCurLevelBossDead(m_dungeon_info))
        {
            int level_count = m_dungeon_info.static_info.level_count;
            if (m_dungeon_info.cur_level_info.level_index >= level_count - 1)
            {
                m_dungeon_info.is_win = 1;
                manager.SetState("dungeon_end", m_dungeon_info);
                return;
            }
            else
            {
                if (level_info.player_list.Count > 0)
                {
                    m_dungeon_info.cur_level_info.level_index++;
                    manager.SetState("level_begin", m_dungeon_info);
                    return;
                }
            }
        }

        // Reached when the level was not cleared, or was cleared with no survivors. An empty
        // player list here is recorded as a loss.
        if (level_info.player_list.Count <= 0)
        {
            m_dungeon_info.is_win = 0;
            manager.SetState("dungeon_end", m_dungeon_info);
        }
    }

    private void ClearAllSataus(List<BSMCard> characterList)
    {
        for (int i = 0; i < characterList.Count; i++)
        {
            BSMCard character = characterList[i];

            BSMUtil.ClearCardBuff(character);
            character.battle_info.current_speed_progress = 0;
        }
    }

    private Hashtable CreateDisplayParam(BSMDungeonInfo dungeon_info)
    {
        Hashtable param = new Hashtable();
        param.Add("state", EnumBDState.LevelEnd);
        BSMUtil.ClearTempBuffDisplay(ref dungeon_info.buff_display);

        return param;
    }
}
