using System.Collections;
using System.Collections.Generic;

// A round begins: the attack bars of the living cards fill by their speed until one is full; that card attacks.
// Nothing to show (EnumBDState has no round begin), so it goes on to battle_prepare at once.
public class BattleStateRoundBegin : BattleStateBase
{
    private BattleStateManager manager;
    private BSMDungeonInfo m_dungeon_info;

    public BattleStateRoundBegin(BattleStateManager manager)
    {
        this.manager = manager;
    }

    public override void Run(BSMDungeonInfo dungeon_info)
    {
        m_dungeon_info = dungeon_info;
        BSMLevelInfo level_info = dungeon_info.cur_level_info;
        BSMCard attacker = FillAttackBars(level_info);

        int level_index = level_info.level_index;
        dungeon_info.cur_round_num++;
        dungeon_info.round_num_in_level_list[level_index]++;
        if (attacker.battle_info.is_player)
        {
            dungeon_info.player_round_num_in_level_list[level_index]++;
        }
        else
        {
            dungeon_info.enemy_round_num_in_level_list[level_index]++;
        }

        level_info.cur_round_info = new BSMRoundInfo();
        level_info.cur_round_info.attacker = attacker;
        level_info.cur_round_info.cur_attacker = attacker;

        Resume(new Hashtable());
    }

    public override void Resume(Hashtable param)
    {
        manager.SetState("battle_prepare", m_dungeon_info);
    }

    // All bars move the same number of ticks, each by its card's speed, until the first is full. The fullest bar
    // wins; on a tie the faster card, then the first in players-then-enemies order (a plain choice). A bar that
    // cannot move (speed 0 for everyone) leaves the fullest card as it is.
    private BSMCard FillAttackBars(BSMLevelInfo level_info)
    {
        List<BSMCard> card_list = new List<BSMCard>(level_info.player_list);
        card_list.AddRange(level_info.enemy_list);
        int bar_length = m_dungeon_info.static_info.attack_bar_length;

        int ticks = int.MaxValue;
        for (int i = 0; i < card_list.Count; i++)
        {
            int left = bar_length - card_list[i].battle_info.current_speed_progress;
            int speed = BSMUtil.TotalSpeed(card_list[i]);
            if (left <= 0)
            {
                ticks = 0;
                break;
            }
            if (speed > 0)
            {
                ticks = System.Math.Min(ticks, (left + speed - 1) / speed);
            }
        }
        if (ticks == int.MaxValue)
        {
            ticks = 0;
        }

        BSMCard attacker = null;
        for (int i = 0; i < card_list.Count; i++)
        {
            BSMCard card = card_list[i];
            card.battle_info.current_speed_progress += ticks * BSMUtil.TotalSpeed(card);
            if (attacker == null
                || card.battle_info.current_speed_progress > attacker.battle_info.current_speed_progress
                || (card.battle_info.current_speed_progress == attacker.battle_info.current_speed_progress
                    && BSMUtil.TotalSpeed(card) > BSMUtil.TotalSpeed(attacker)))
            {
                attacker = card;
            }
        }
        return attacker;
    }
}
