/*
 * Checks that challenge tasks complete when a buff lands on a card of the right dungeon, and that
 * battle rolls come from the harness's seeded generator. Each task here is an int list led by 18
 * and ending in a buff type. Once completed, a task shows up in the completed list and leaves the
 * uncompleted one.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests.BSM
{
    [Collection("BSM")]
    public class TaskAndRandomTests
    {
        [Theory]
        [InlineData(EnumBSMDungeonType.UndergroundCity, true, true)]   // a buff on the boss
        [InlineData(EnumBSMDungeonType.UndergroundCity, false, true)]  // an ally's buff on a boss level
        [InlineData(EnumBSMDungeonType.Normal, true, false)]
        public void Challenge_task_18_completes_with_its_effect_in_the_underground_city(EnumBSMDungeonType type, bool on_boss, bool done)
        {
            BsmHarness h = new BsmHarness();
            h.di.static_info.dungeon_type = type;
            BSMCard p = h.Card(1, true), ally = h.Card(2, true), boss = h.Card(3, false);
            boss.battle_info.is_boss = true;
            List<int> task = new List<int> { 18, 0, (int)EnumBSMBuffType.BSMBuffTypeSilence };
            h.di.task_checker.uncompleted_challenge_task_list.Add(task);
            // The Taunt task never matches, so the count shows that only the Silence task moved.
            h.di.task_checker.uncompleted_challenge_task_list.Add(new List<int> { 18, 0, (int)EnumBSMBuffType.BSMBuffTypeTaunt });

            // The last argument is true only for the ally case.
            h.Add(p, on_boss ? boss : ally, EnumBSMBuffType.BSMBuffTypeSilence, 0, 2, !on_boss);

            Assert.Equal(done, h.di.task_checker.completed_challenge_task_list.Contains(task));
            Assert.Equal(done ? 1 : 2, h.di.task_checker.uncompleted_challenge_task_list.Count);
        }

        [Fact]
        public void RandomGeneraotr_follows_its_lcg()
        {
            // Pins the first three draws for seed 1, so any change to the generator's sequence
            // shows up.
            RandomGeneraotr r = new RandomGeneraotr(1);
            Assert.Equal(new[] { 5138, 1757, 3086 }, new[] { r.RandRangeInt(0, 10000), r.RandRangeInt(0, 10000), r.RandRangeInt(0, 10000) });
        }

        [Fact]
        public void One_seed_gives_the_same_battle_rolls_twice()
        {
            Assert.Equal(Battle(77), Battle(77));
            // A different seed must give a different string, so the rolls really come from
            // h.Random.
            Assert.NotEqual(Battle(77), Battle(78));
        }

        // Twenty half-chance debuffs and random target picks; the outcome as a string.
        private static string Battle(int seed)
        {
            BsmHarness h = new BsmHarness(seed);
            BSMCard g = h.Card(1, true), t1 = h.Card(2, false), t2 = h.Card(3, false);
            string s = "";
            for (int i = 0; i < 20; i++)
            {
                // The random target pick draws from the same seeded stream as the rate rolls.
                BSMCard t = BSMUtil.GetTargetCardList(g, h.di, EnumBSMTargetType.EnemyRandom, h.Random)[0];
                BSMEffect e = BsmHarness.Effect(EnumBSMBuffType.BSMBuffTypeSilence, 0, 2);
                e.rate = 5000;
                e.is_accumulation = true;
                int before = t.battle_info.buff_list.Count;
                BSMUtil.AddEffectToTarget(g, t, e, h.Random, h.di, false);
                // Each step records the target's id and whether its buff count grew.
                s += t.base_info.id + (t.battle_info.buff_list.Count > before ? "+" : "-");
            }
            return s;
        }
    }
}
