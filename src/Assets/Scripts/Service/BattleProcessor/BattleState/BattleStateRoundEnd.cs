using System.Collections;
using System.Collections.Generic;

// A round ends: every living card's buffs count the round down (a buff counts only its holder's own rounds) and
// the spent ones go. Then the level ends when a side is gone or its boss is dead; otherwise the next round begins.
// Nothing to show of its own: the removals go with the next state's buff display.
public class BattleStateRoundEnd : BattleStateBase
{
    private BattleStateManager manager;
    private BSMDungeonInfo m_dungeon_info;

    public BattleStateRoundEnd(BattleStateManager manager)
    {
        this.manager = manager;
    }

    public override void Run(BSMDungeonInfo dungeon_info)
    {
        m_dungeon_info = dungeon_info;
        BSMLevelInfo level_info = dungeon_info.cur_level_info;
        BSMCard attacker = level_info.cur_round_info.attacker;
        HandleBuffOnRoundEnd(level_info.player_list, attacker);
        HandleBuffOnRoundEnd(level_info.enemy_list, attacker);

        Resume(new Hashtable());
    }

    public override void Resume(Hashtable param)
    {
        BSMLevelInfo level_info = m_dungeon_info.cur_level_info;
        if (level_info.player_list.Count <= 0 || level_info.enemy_list.Count <= 0 || BSMUtil.IsCurLevelBossDead(m_dungeon_info))
        {
            manager.SetState("level_end", m_dungeon_info);
        }
        else
        {
            manager.SetState("round_begin", m_dungeon_info);
        }
    }

    private void HandleBuffOnRoundEnd(List<BSMCard> card_list, BSMCard attacker)
    {
        Hashtable param = new Hashtable();
        param.Add("attacker", attacker);
        for (int i = 0; i < card_list.Count; i++)
        {
            BSMCard card = card_list[i];
            foreach (BSMBuffBase buff in card.battle_info.buff_list.ToArray())
            {
                buff.OnRoundEnd(param);
            }
            BSMUtil.ClearNoRoundCardBuff(card, m_dungeon_info);
        }
    }
}
