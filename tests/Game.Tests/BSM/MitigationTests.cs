/*
 * Checks what stands between a hit and a card's hp: shields that absorb damage and expire when
 * spent, the rune shield absorbing before the plain shield, soul protect reviving a card once, and
 * unbeatable blocking damage entirely. Each test gives the buffs through BsmHarness.Add with the
 * card as its own giver, then calls DoDamage and reads hp, round_duration and the damage result.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests.BSM
{
    [Collection("BSM")]
    public class MitigationTests
    {
        [Fact]
        public void A_2000_shield_takes_a_1500_hit_whole_and_500_of_the_next()
        {
            BsmHarness h = new BsmHarness();
            BSMCard a = h.Card(1, false), t = h.Card(2, true, 10000);
            BSMBuffBase shield = h.Add(t, t, EnumBSMBuffType.BSMBuffTypeShield, 2000, 2, true);

            DamageResult r1 = BSMUtil.DoDamage(a, t, 1500, true);
            Assert.Equal(0, r1.received_damage);
            Assert.Equal(10000, t.battle_info.current_hp);
            // The shield still has 500 left, so it keeps its rounds.
            Assert.Equal(2, shield.round_duration);

            DamageResult r2 = BSMUtil.DoDamage(a, t, 1500, true);
            // The remaining 500 absorbs part of the 1500 and 1000 gets through; the spent shield
            // then drops to 0 rounds.
            Assert.Equal(1000, r2.received_damage);
            Assert.Equal(1000, r2.final_damage);
            Assert.Equal(9000, t.battle_info.current_hp);
            Assert.Equal(0, shield.round_duration);
        }

        [Fact]
        public void The_rune_shield_16_absorbs_before_the_shield_12()
        {
            BsmHarness h = new BsmHarness();
            BSMCard a = h.Card(1, false), t = h.Card(2, true, 10000);
            BSMBuffBase shield = h.Add(t, t, EnumBSMBuffType.BSMBuffTypeShield, 1000, 2, true);
            // The rune shield is added after the plain shield but still absorbs first.
            BSMBuffBase rune = h.Add(t, t, EnumBSMBuffType.BSMBuffTypeRuneShield, 1000, 2, true);

            // The rune shield takes 1000 of the 1200 and is spent; the plain shield takes the
            // other 200.
            BSMUtil.DoDamage(a, t, 1200, true);

            Assert.Equal(0, rune.round_duration);
            Assert.Equal(2, shield.round_duration);
            Assert.Equal(10000, t.battle_info.current_hp);
            BSMUtil.DoDamage(a, t, 1000, true);
            // The plain shield has 800 left, so 200 of this 1000 hit reaches hp.
            Assert.Equal(9800, t.battle_info.current_hp);
        }

        [Fact]
        public void Soul_protect_revives_once_unless_resurrection_is_barred()
        {
            BsmHarness h = new BsmHarness();
            BSMCard a = h.Card(1, false), t = h.Card(2, true, 10000);
            h.Add(t, t, EnumBSMBuffType.BSMBuffTypeSoulProtect, 3000, 2, true);
            List<BSMCard> saved = new List<BSMCard>();

            BSMUtil.DoDamage(a, t, 20000, true);
            // The second callback receives the revived card, which comes back at the buff's 3000
            // hp; the buff is used up, so the next lethal hit kills.
            BSMUtil.JudgeCharacterDead(t, a, null, saved.Add);
            Assert.False(t.battle_info.is_dead);
            Assert.Equal(3000, t.battle_info.current_hp);
            Assert.Equal(new[] { t }, saved);
            Assert.Empty(t.battle_info.buff_list);

            BSMUtil.DoDamage(a, t, 20000, true);
            BSMUtil.JudgeCharacterDead(t, a, null, saved.Add);
            Assert.True(t.battle_info.is_dead);

            BSMCard u = h.Card(3, true, 10000);
            h.Add(u, u, EnumBSMBuffType.BSMBuffTypeSoulProtect, 3000, 2, true);
            // The attacker's UnableToResurrect debuff stops soul protect from reviving u.
            h.Add(a, u, EnumBSMBuffType.BSMBuffTypeUnableToResurrect, 0, 2);
            BSMUtil.DoDamage(a, u, 20000, true);
            BSMUtil.JudgeCharacterDead(u, a, null, saved.Add);
            Assert.True(u.battle_info.is_dead);
        }

        [Fact]
        public void An_unbeatable_card_takes_no_damage()
        {
            BsmHarness h = new BsmHarness();
            BSMCard a = h.Card(1, false), t = h.Card(2, true, 10000);
            h.Add(t, t, EnumBSMBuffType.BSMBuffTypeUnbeatable, 0, 2, true);

            DamageResult r = BSMUtil.DoDamage(a, t, 5000, true);

            Assert.False(r.is_cause_damage);
            Assert.Equal(10000, t.battle_info.current_hp);
            // Index 0 is the Added entry for the unbeatable buff, and index 1 is the entry for the
            // blocked hit.
            Assert.Equal(EnumBSMBuffType.BSMBuffTypeUnbeatable, h.di.buff_display.display_buff_list[1].take_effect_info.buff_type);
        }
    }
}
