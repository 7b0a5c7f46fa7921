/*
 * Exercises effects that strip or move buffs: RemoveDebuff with a count, TransferDebuff from giver
 * to target, and RemoveBuffAndRecoverHP, which heals the card that removes the buffs. Each test
 * stacks buffs through BsmHarness, applies the removal effect with zero rounds, then checks which
 * buffs remain, which flags dropped and what was queued for display.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests.BSM
{
    [Collection("BSM")]
    public class DispelTests
    {
        [Theory]
        [InlineData(2, 1)]  // the two oldest dispellable debuffs go
        [InlineData(0, 0)]  // 0 removes them all
        public void RemoveDebuff_strips_the_oldest_round_limited_debuffs(int count, int left)
        {
            BsmHarness h = new BsmHarness();
            BSMCard enemy = h.Card(1, false), t = h.Card(2, true);
            List<BSMBuffBase> debuffs = new List<BSMBuffBase>();
            for (int i = 0; i < 3; i++)
            {
                // The durations are 2, 3 and 4 in the order added, and accumulation lets all three
                // silences stay on the card.
                BSMEffect e = BsmHarness.Effect(EnumBSMBuffType.BSMBuffTypeSilence, 0, 2 + i);
                e.is_accumulation = true;
                BSMUtil.AddBuffToTarget(enemy, t, e, h.di);
                debuffs.Add(t.battle_info.buff_list[i]);
            }
            BSMBuffBase enbuff = h.Add(t, t, EnumBSMBuffType.BSMBuffTypeSoulProtect, 3000, 2, true);
            // The test expects this -1-round taunt and the self-given enbuff to survive, since
            // neither is a round-limited debuff.
            BSMBuffBase lasting = h.Add(enemy, t, EnumBSMBuffType.BSMBuffTypeTaunt, 0, -1);
            // Cleared so that the display indexes checked below count only what the removal
            // queued.
            h.di.buff_display.display_buff_list.Clear();

            h.Add(t, t, EnumBSMBuffType.BSMBuffTypeRemoveDebuff, count, 0, true);

            List<BSMBuffBase> buffs = t.battle_info.buff_list;
            Assert.Equal(left, buffs.FindAll(b => debuffs.Contains(b)).Count);
            if (left == 1)
            {
                // With count 2, only the newest silence, the 4-round one, is left.
                Assert.Contains(debuffs[2], buffs);
            }
            Assert.Contains(enbuff, buffs);
            Assert.Contains(lasting, buffs);
            List<EnumBDBuffDisplayType> shown = h.DisplayTypes();
            Assert.Equal(3 - left, shown.FindAll(d => d == EnumBDBuffDisplayType.Removed).Count);
            // The Removed entries come first and the RemoveDebuff entry follows them; for count 2
            // these are indexes 0 and 1, then 2.
            Assert.Equal(EnumBSMBuffType.BSMBuffTypeRemoveDebuff, h.di.buff_display.display_buff_list[3 - left].take_effect_info.buff_type);
        }

        [Fact]
        public void TransferDebuff_moves_the_givers_debuffs_to_the_target()
        {
            BsmHarness h = new BsmHarness();
            BSMCard enemy = h.Card(1, false), g = h.Card(2, true), t = h.Card(3, false);
            BSMEffect e = BsmHarness.Effect(EnumBSMBuffType.BSMBuffTypeSilence, 0, 2);
            e.ignore_resist = true;
            BSMUtil.AddBuffToTarget(enemy, g, e, h.di);

            h.Add(g, t, EnumBSMBuffType.BSMBuffTypeTransferDebuff, 0, 0);

            Assert.Empty(g.battle_info.buff_list);
            Assert.False(g.battle_info.round_buff_impact.is_silence);
            // The moved debuff keeps its 2 rounds and now names g as its giver.
            Assert.Contains(t.battle_info.buff_list, b => b is BSMBuffSilence && b.giver_card == g && b.round_duration == 2);
            Assert.True(t.battle_info.round_buff_impact.is_silence);
        }

        [Fact]
        public void RemoveBuffAndRecoverHP_strips_buffs_and_heals_the_giver_per_buff()
        {
            BsmHarness h = new BsmHarness();
            BSMCard g = h.Card(1, true, 8000), t = h.Card(2, false);
            h.Add(t, t, EnumBSMBuffType.BSMBuffTypeSoulProtect, 3000, 2, true);
            h.Add(t, t, EnumBSMBuffType.BSMBuffTypeUnbeatable, 0, 2, true);

            h.Add(g, t, EnumBSMBuffType.BSMBuffTypeRemoveBuffAndRecoverHP, 1000, 0);

            Assert.DoesNotContain(t.battle_info.buff_list, b => b.is_enbuff);
            Assert.False(t.battle_info.round_buff_impact.is_unbeatable);
            // Each removed buff gives 1000 per 10000 of g's 8000 max hp, which is 800; two buffs
            // give 1600. The heal goes into seg_buff_impact, not current_hp.
            Assert.Equal(8000 / 10 * 2, g.battle_info.seg_buff_impact.hp);
        }
    }
}
