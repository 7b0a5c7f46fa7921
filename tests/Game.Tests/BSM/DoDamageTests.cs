/*
 * Calls BSMUtil.DoDamage and JudgeCharacterDead directly on harness cards, then reads
 * received_damage, hp and the display queue. The tests cover the three damage caps, reflection
 * back to the attacker, and the bookkeeping when a card dies. Every call passes true as the fourth
 * argument except the one that checks reflection is skipped.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests.BSM
{
    [Collection("BSM")]
    public class DoDamageTests
    {
        [Fact]
        public void Damage_is_capped_by_hp_percent_by_boss_cap_and_by_self_damage()
        {
            BsmHarness h = new BsmHarness();
            BSMCard a = h.Card(1, true, 10000), t = h.Card(2, false, 10000);

            t.battle_info.round_buff_impact.damage_not_greater_than_hp_percent = 1000;
            // 1000 per 10000 of a 10000 max hp caps the 5000 hit at 1000.
            Assert.Equal(1000, BSMUtil.DoDamage(a, t, 5000, true).received_damage);
            t.battle_info.round_buff_impact.damage_not_greater_than_hp_percent = 0;

            a.battle_info.round_buff_impact.damage_to_boss_not_greater_than_hp_percent = 2000;
            // The boss cap does not apply while the target is not a boss, so the full 5000 lands
            // and hp must be restored before the next case.
            Assert.Equal(5000, BSMUtil.DoDamage(a, t, 5000, true).received_damage);
            t.battle_info.current_hp = 10000;
            t.battle_info.is_boss = true;
            // 2000 per 10000 of 10000 hp gives 2000.
            Assert.Equal(2000, BSMUtil.DoDamage(a, t, 5000, true).received_damage);
            a.battle_info.round_buff_impact.damage_to_boss_not_greater_than_hp_percent = 0;

            h.Add(a, a, EnumBSMBuffType.BSMBuffTypeSufferDamageButLessThanCurHP, 1, 0, true);
            a.battle_info.current_hp = 300;
            // With this buff, damage stays one below the attacker's own current hp: 300 gives 299.
            Assert.Equal(299, BSMUtil.DoDamage(a, t, 5000, true).received_damage);
        }

        [Fact]
        public void A_reflect_buff_sends_part_of_an_attack_back_to_the_attacker()
        {
            BsmHarness h = new BsmHarness();
            BSMCard a = h.Card(1, true, 10000), t = h.Card(2, false, 10000);
            h.Add(t, t, EnumBSMBuffType.BSMBuffTypeReflectDamage, 3000, 2, true);

            BSMUtil.DoDamage(a, t, 1000, true);
            Assert.Equal(9000, t.battle_info.current_hp);
            // The target takes the whole 1000, and 3000 per 10000 of it, 300, goes back to the
            // attacker.
            Assert.Equal(9700, a.battle_info.current_hp);
            BDBuffDisplayInfo last = h.di.buff_display.display_buff_list[h.di.buff_display.display_buff_list.Count - 1];
            Assert.Equal(EnumBDBuffDisplayType.Damage, last.display_type);
            Assert.Equal(300, last.damage_value);

            BSMUtil.DoDamage(a, t, 1000, false);
            // With false as the fourth argument no reflection happens, so the attacker stays at
            // 9700.
            Assert.Equal(9700, a.battle_info.current_hp);
        }

        [Fact]
        public void A_killed_card_joins_the_dead_lists_and_every_card_hears_OnDead()
        {
            BsmHarness h = new BsmHarness();
            BSMCard a = h.Card(1, true), ally = h.Card(2, true), t = h.Card(3, false);
            // The dying ally taunts t, so its death must clear the taunt on t.
            h.Add(ally, t, EnumBSMBuffType.BSMBuffTypeTaunt, 0, 2);
            List<BSMCard> killed = new List<BSMCard>();

            BSMUtil.DoDamage(a, ally, 20000, true);
            // The first callback receives the dead card and its killer; the second callback is not
            // needed here.
            BSMUtil.JudgeCharacterDead(ally, a, (dead, killer) => killed.Add(dead), null);

            Assert.True(ally.battle_info.is_dead);
            Assert.Equal(new[] { ally }, killed);
            Assert.Equal(new[] { ally }, h.di.dead_list);
            Assert.Equal(new[] { ally }, h.di.cur_level_info.cur_round_info.dead_list);
            Assert.Equal(new[] { 0 }, h.di.dead_at_level_list);
            Assert.DoesNotContain(ally, h.di.cur_level_info.player_list);
            Assert.False(t.battle_info.round_buff_impact.has_been_taunt);
            Assert.Null(t.battle_info.round_buff_impact.taunter);
            // The taunt buff stays in the list, but its rounds are set to 0.
            Assert.Equal(0, t.battle_info.buff_list[0].round_duration);
        }
    }
}
