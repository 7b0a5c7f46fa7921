/*
 * Drives buffs through round ends as the battle loop would, and checks when they count down,
 * expire and wake. The RoundEnd helper stands in for one card's round. It runs each buff's
 * OnRoundEnd with that card as attacker, sweeps out ended buffs and then advances the round
 * number.
 */
using System.Collections;
using Xunit;

namespace Game.Tests.BSM
{
    [Collection("BSM")]
    public class RoundEndTests
    {
        private static void RoundEnd(BsmHarness h, BSMCard attacker, BSMCard card)
        {
            Hashtable hs = new Hashtable();
            hs.Add("attacker", attacker);
            // Iterates over a copy so that a buff can leave buff_list while the loop runs.
            foreach (BSMBuffBase b in card.battle_info.buff_list.ToArray())
            {
                b.OnRoundEnd(hs);
            }
            BSMUtil.ClearNoRoundCardBuff(card, h.di);
            h.di.cur_round_num++;
        }

        // Silence counts down in its own OnRoundEnd; SpeedNotGreaterThanGiver relies on BSMBuffBase's.
        [Theory]
        [InlineData(EnumBSMBuffType.BSMBuffTypeSilence)]
        [InlineData(EnumBSMBuffType.BSMBuffTypeSpeedNotGreaterThanGiver)]
        public void A_two_round_buff_expires_after_two_round_ends_of_its_target(EnumBSMBuffType type)
        {
            BsmHarness h = new BsmHarness();
            BSMCard g = h.Card(1, false), t = h.Card(2, true), other = h.Card(3, true);
            // The giver's speed of 50 sits below the target's 100, so the capped target is
            // expected at 49.
            g.battle_info.speed = 50;
            BSMBuffBase buff = h.Add(g, t, type, 0, 2);

            RoundEnd(h, t, t);      // the round it came in: no count
            RoundEnd(h, other, t);  // another card's round: no count
            RoundEnd(h, t, t);
            Assert.Same(buff, Assert.Single(t.battle_info.buff_list));
            // One check covers both types: silence sets is_silence, and the speed buff holds
            // TotalSpeed at 49.
            Assert.True(t.battle_info.round_buff_impact.is_silence || BSMUtil.TotalSpeed(t) == 49);

            RoundEnd(h, t, t);
            Assert.Empty(t.battle_info.buff_list);
            Assert.False(t.battle_info.round_buff_impact.is_silence);
            Assert.Equal(100, BSMUtil.TotalSpeed(t));
            Assert.Equal(EnumBDBuffDisplayType.Removed, h.DisplayTypes()[h.DisplayTypes().Count - 1]);
        }

        [Fact]
        public void Sleep_ends_when_the_sleeper_is_hurt()
        {
            BsmHarness h = new BsmHarness();
            BSMCard a = h.Card(1, false), t = h.Card(2, true);
            h.Add(a, t, EnumBSMBuffType.BSMBuffTypeSleep, 0, 3);
            Assert.True(BSMUtil.JudgeCardControlled(t));

            // Any damage ends sleep at once, but the buff stays until ClearNoRoundCardBuff sweeps
            // it out.
            BSMUtil.DoDamage(a, t, 100, true);
            Assert.False(BSMUtil.JudgeCardControlled(t));

            BSMUtil.ClearNoRoundCardBuff(t, h.di);
            Assert.Empty(t.battle_info.buff_list);
        }
    }
}
