/*
 * Checks buffs whose effects ride on other battle events: life steal on damage, energy theft on
 * attack, damage sharing, revenge on an ally's death, and taunt. Each fact builds a fresh
 * BsmHarness, places cards with h.Card and attaches a buff with h.Add. It then drives BSMUtil or
 * the buff itself and reads the results off battle_info. The BSM collection keeps xUnit from
 * running these in parallel with the other classes in it.
 */
using System.Collections;
using Xunit;

namespace Game.Tests.BSM
{
    [Collection("BSM")]
    public class RiderTests
    {
        [Fact]
        public void Suck_blood_heals_the_attacker_unless_healing_is_forbidden()
        {
            BsmHarness h = new BsmHarness();
            BSMCard a = h.Card(1, true), t = h.Card(2, false);
            // With 5000 the attacker is expected to heal half of a 1000 hit, which is 500.
            h.Add(a, a, EnumBSMBuffType.BSMBuffTypeSuckBlood, 5000, 2, true);
            // Emptied so the life-steal display lands at index 0 below.
            h.di.buff_display.display_buff_list.Clear();

            BSMUtil.DoDamage(a, t, 1000, true);
            Assert.Equal(500, a.battle_info.seg_buff_impact.hp);
            BDTakeEffectBuff shown = h.di.buff_display.display_buff_list[0].take_effect_info;
            Assert.Equal(EnumBSMBuffType.BSMBuffTypeSuckBlood, shown.buff_type);
            Assert.Equal(500, shown.value);

            // With healing forbidden, the second hit adds nothing to the 500 and records a
            // ForbidHeal display instead.
            a.battle_info.round_buff_impact.is_forbidon_heal = true;
            BSMUtil.DoDamage(a, t, 1000, true);
            Assert.Equal(500, a.battle_info.seg_buff_impact.hp);
            Assert.Equal(EnumBSMBuffType.BSMBuffTypeForbidHeal, h.di.buff_display.display_buff_list[1].take_effect_info.buff_type);
        }

        [Fact]
        public void Suck_energy_moves_attack_bar_from_the_attacked_holder_to_the_giver()
        {
            BsmHarness h = new BsmHarness();
            h.di.static_info.attack_bar_length = 1000;
            BSMCard g = h.Card(1, true), t = h.Card(2, false);
            // The target's 200 of progress, on a 1000-long bar, is what the giver is expected to
            // take.
            t.battle_info.current_speed_progress = 200;
            BSMBuffBase buff = h.Add(g, t, EnumBSMBuffType.BSMBuffTypeSuckEnergy, 3000, 2);

            // OnAttack reads the attacking and attacked cards from these keys.
            Hashtable hs = new Hashtable();
            hs.Add("seg_attacker", g);
            hs.Add("seg_target", t);
            buff.OnAttack(hs);

            Assert.Equal(200, g.battle_info.seg_buff_impact.energy);
            Assert.Equal(-200, t.battle_info.seg_buff_impact.energy);
        }

        [Fact]
        public void Share_damage_passes_part_of_an_attack_to_a_living_giver()
        {
            BsmHarness h = new BsmHarness();
            BSMCard a = h.Card(1, false), g = h.Card(2, true), t = h.Card(3, true);
            // By the expected values, the 1000 hit splits 600 to the target and 400 to the giver,
            // both starting at 10000 hp.
            h.Add(g, t, EnumBSMBuffType.BSMBuffTypeShareDamage, 4000, 2, true);

            BSMUtil.DoDamage(a, t, 1000, true);
            Assert.Equal(9400, t.battle_info.current_hp);
            Assert.Equal(9600, g.battle_info.current_hp);

            // With the last argument false, the whole 1000 stays on the target: 9400 - 1000 =
            // 8400.
            BSMUtil.DoDamage(a, t, 1000, false);
            Assert.Equal(8400, t.battle_info.current_hp);

            // A dead giver takes no share, so the target loses the full 1000.
            g.battle_info.is_dead = true;
            BSMUtil.DoDamage(a, t, 1000, true);
            Assert.Equal(7400, t.battle_info.current_hp);
        }

        [Fact]
        public void Revenge_wakes_when_an_ally_is_killed_by_someone()
        {
            BsmHarness h = new BsmHarness();
            BSMCard a = h.Card(1, false), ally = h.Card(2, true), other = h.Card(3, true), t = h.Card(4, true);
            h.Add(t, t, EnumBSMBuffType.BSMBuffTypeRevenge, 0, -1, true);

            // A death with no killer does not wake revenge; a death with a killer does.
            BSMUtil.SetCharacterDead(other, null);
            Assert.False(t.battle_info.seg_buff_impact.is_revenge);

            BSMUtil.SetCharacterDead(ally, a);
            Assert.True(t.battle_info.seg_buff_impact.is_revenge);
        }

        [Fact]
        public void Taunt_points_the_target_at_the_giver_until_removed()
        {
            BsmHarness h = new BsmHarness();
            BSMCard g = h.Card(1, true), t = h.Card(2, false);

            h.Add(g, t, EnumBSMBuffType.BSMBuffTypeTaunt, 0, 1);
            Assert.True(t.battle_info.round_buff_impact.has_been_taunt);
            Assert.Same(g, t.battle_info.round_buff_impact.taunter);

            // Removing debuffs on itself clears both the taunt flag and the taunter.
            h.Add(t, t, EnumBSMBuffType.BSMBuffTypeRemoveDebuff, 0, 0, true);
            Assert.False(t.battle_info.round_buff_impact.has_been_taunt);
            Assert.Null(t.battle_info.round_buff_impact.taunter);
        }
    }
}
