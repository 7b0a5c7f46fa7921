/*
 * Checks how BSMUtil puts an effect on a card: the buff class and id, the round it was added, the
 * flag it sets in round_buff_impact, and the display entries it queues. Cases cover immunity, a
 * resisted roll, the hit-chance cap and counter bonus, replacement of a same-type buff by
 * duration, the debuff limit, and effects that add no buff. Each test builds its own harness,
 * which resets the shared manager first.
 */
using Xunit;

namespace Game.Tests.BSM
{
    [Collection("BSM")]
    public class BuffApplyTests
    {
        [Fact]
        public void Silence_goes_on_the_target_with_its_flag_and_an_added_display()
        {
            BsmHarness h = new BsmHarness();
            BSMCard g = h.Card(1, true), t = h.Card(2, false);

            BSMUtil.AddBuffToTarget(g, t, BsmHarness.Effect(EnumBSMBuffType.BSMBuffTypeSilence, 0, 2), h.di);

            BSMBuffBase buff = Assert.Single(t.battle_info.buff_list);
            Assert.IsType<BSMBuffSilence>(buff);
            // The first buff on the card gets id 1, and its round comes from the harness's
            // cur_round_num.
            Assert.Equal(1, buff.buff_id);
            Assert.Equal(1, buff.added_round);
            Assert.True(t.battle_info.round_buff_impact.is_silence);
            BDBuffDisplayInfo d = Assert.Single(h.di.buff_display.display_buff_list);
            Assert.Equal(EnumBDBuffDisplayType.Added, d.display_type);
            // The display entry holds the very buff object that was added, not a copy.
            Assert.Same(buff, d.buff);
        }

        [Fact]
        public void An_immune_target_refuses_debuffs_except_buff_removal()
        {
            BsmHarness h = new BsmHarness();
            BSMCard g = h.Card(1, true), t = h.Card(2, false);
            // Immunity is set directly as a flag, with no Immune buff in the list.
            t.battle_info.round_buff_impact.is_immune = true;

            h.Add(g, t, EnumBSMBuffType.BSMBuffTypeSilence);
            Assert.Empty(t.battle_info.buff_list);
            BDBuffDisplayInfo d = Assert.Single(h.di.buff_display.display_buff_list);
            // The refusal is still shown as one entry whose take_effect_info names Immune.
            Assert.Equal(EnumBSMBuffType.BSMBuffTypeImmune, d.take_effect_info.buff_type);

            // The list was empty after the refusal, so Add's last-element result here can only be
            // the removal buff, which gets through the immunity.
            Assert.IsType<BSMBuffRemoveBuff>(h.Add(g, t, EnumBSMBuffType.BSMBuffTypeRemoveBuff, 0, 0));
        }

        [Fact]
        public void A_resisted_roll_adds_nothing_and_queues_a_resisted_display()
        {
            BsmHarness h = new BsmHarness(1); // rolls 5138 (rate) then 1757 (hit)
            BSMCard g = h.Card(1, true), t = h.Card(2, false);
            t.battle_info.effect_resist = 10000; // hit chance 10000 + 0 - 10000 = 0

            // The seeded harness generator is passed in explicitly, so the rolls named above are
            // the ones this call draws.
            BSMUtil.AddEffectToTarget(g, t, BsmHarness.Effect(EnumBSMBuffType.BSMBuffTypeSilence), h.Random, h.di, false);

            Assert.Empty(t.battle_info.buff_list);
            BDBuffDisplayInfo d = Assert.Single(h.di.buff_display.display_buff_list);
            Assert.Equal(EnumBDBuffDisplayType.Resisted, d.display_type);
            // The resisted entry names the target as the card that resisted.
            Assert.Same(t, d.resist_card);
        }

        [Theory]
        [InlineData(0, false, false)]     // no resist: 10000 capped at AddDebuffMaxRate (8500), roll 9000 misses
        [InlineData(3000, false, false)]  // 7000, roll 7500 misses
        [InlineData(3000, true, true)]    // Water counters Fire: 7000 + CounterAddEffectHit = 8500, roll 7500 hits
        public void Effect_hit_is_capped_and_raised_by_counter(int resist, bool counter, bool hit)
        {
            BsmHarness h = new BsmHarness();
            BSMCard g = h.Card(1, true), t = h.Card(2, false);
            t.battle_info.effect_resist = resist;
            if (counter)
            {
                g.base_info.property_id = BSMCardProperty.Water;
                t.base_info.property_id = BSMCardProperty.Fire;
            }
            // Each band is chosen so the case depends on one rule only: a roll of 9000 to 9099
            // misses only because of the 8500 cap, and a roll of 7500 to 7599 misses at 7000 but
            // hits at 8500.
            int seed = resist == 0 ? BsmHarness.SeedWithFirstRoll(9000, 9100) : BsmHarness.SeedWithFirstRoll(7500, 7600);

            // A fresh generator is used so that its first draw is the roll SeedWithFirstRoll
            // searched for.
            bool result = BSMUtil.IsEffectHit(g, t, BsmHarness.Effect(EnumBSMBuffType.BSMBuffTypeSilence), h.di, new RandomGeneraotr(seed));

            Assert.Equal(hit, result);
        }

        [Fact]
        public void A_same_effect_replaces_only_a_buff_that_lasts_no_longer()
        {
            BsmHarness h = new BsmHarness();
            BSMCard g = h.Card(1, true), t = h.Card(2, false);
            BSMBuffBase first = h.Add(g, t, EnumBSMBuffType.BSMBuffTypeSilence, 0, 3);

            // A shorter silence does not replace the 3-round one and queues no display.
            h.Add(g, t, EnumBSMBuffType.BSMBuffTypeSilence, 0, 2);
            Assert.Same(first, Assert.Single(t.battle_info.buff_list));

            BSMBuffBase longer = h.Add(g, t, EnumBSMBuffType.BSMBuffTypeSilence, 0, 4);
            Assert.Same(longer, Assert.Single(t.battle_info.buff_list));
            Assert.True(t.battle_info.round_buff_impact.is_silence);
            // The refused 2-round silence adds nothing to the queue; replacement shows as a
            // Removed entry followed by an Added entry.
            Assert.Equal(new[] { EnumBDBuffDisplayType.Added, EnumBDBuffDisplayType.Removed, EnumBDBuffDisplayType.Added }, h.DisplayTypes());
        }

        [Fact]
        public void A_card_holds_at_most_MaxOwnedDebuffNum_debuffs()
        {
            BsmHarness h = new BsmHarness();
            BSMCard g = h.Card(1, true), t = h.Card(2, false);
            for (int i = 0; i < BSMBattleConst.MaxOwnedDebuffNum + 2; i++)
            {
                BSMEffect e = BsmHarness.Effect(EnumBSMBuffType.BSMBuffTypeSilence);
                // Accumulation lets same-type silences stack instead of replacing each other, so
                // only the debuff limit stops the count.
                e.is_accumulation = true;
                BSMUtil.AddBuffToTarget(g, t, e, h.di);
            }

            Assert.Equal(BSMBattleConst.MaxOwnedDebuffNum, t.battle_info.buff_list.Count);
        }

        [Fact]
        public void Effects_without_a_buff_class_and_simulator_mode_add_nothing()
        {
            BsmHarness h = new BsmHarness();
            BSMCard g = h.Card(1, true), t = h.Card(2, false);

            // AddAttack has no buff class, so the list stays empty and Add returns null.
            Assert.Null(h.Add(g, t, EnumBSMBuffType.BSMBuffTypeAddAttack, 5000, 1, true));

            BattleDisplayManager.IS_SIMULATOR = true;
            try
            {
                Assert.Null(h.Add(g, t, EnumBSMBuffType.BSMBuffTypeSilence));
            }
            finally
            {
                BattleDisplayManager.IS_SIMULATOR = false;
            }
        }
    }
}
