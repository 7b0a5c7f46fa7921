/*
 * Checks BSMUtil's derived stats, its target selection, the element counter cycle and cure
 * amounts. Round impacts act as ten-thousandths of the base stat, as the worked numbers below
 * show, while seg_buff_impact.hp adds flat points. Each target query takes the asking card, the
 * dungeon data and the harness's seeded random.
 */
using Xunit;

namespace Game.Tests.BSM
{
    [Collection("BSM")]
    public class StatsTargetsTests
    {
        [Fact]
        public void Totals_apply_the_round_impact_and_the_speed_ceiling()
        {
            BsmHarness h = new BsmHarness();
            // Base stats of 10000 hp and 1000 attack; as the totals below imply, the defaults give
            // 500 defense and 100 speed.
            BSMCard c = h.Card(1, true, 10000, 1000);
            c.battle_info.round_buff_impact.attack = 2000;
            c.battle_info.round_buff_impact.defense = -3000;
            c.battle_info.round_buff_impact.speed = 5000;
            c.battle_info.seg_buff_impact.hp = -500;

            // 1000 + 20% = 1200; 500 - 30% = 350; 100 + 50% = 150; 10000 - 500 = 9500.
            Assert.Equal(1200, BSMUtil.TotalAtk(c));
            Assert.Equal(350, BSMUtil.TotalDefense(c));
            Assert.Equal(150, BSMUtil.TotalSpeed(c));
            Assert.Equal(9500, BSMUtil.TotalCurrentHP(c));
            // The ceiling cuts the 150 down to 120.
            c.battle_info.round_buff_impact.speed_ceiling = 120;
            Assert.Equal(120, BSMUtil.TotalSpeed(c));
        }

        [Fact]
        public void Targets_enemy_camp_and_the_enemy_with_least_hp()
        {
            BsmHarness h = new BsmHarness();
            BSMCard p = h.Card(1, true), e1 = h.Card(2, false), e2 = h.Card(3, false), e3 = h.Card(4, false);
            e2.battle_info.current_hp = 300;
            e3.battle_info.current_hp = 5000;

            // Enemy lists come back in creation order and hold only the other camp.
            Assert.Equal(new[] { e1, e2, e3 }, BSMUtil.GetTargetCardList(p, h.di, EnumBSMTargetType.EnemyCamp, h.Random));
            Assert.Equal(new[] { p }, BSMUtil.GetTargetCardList(e1, h.di, EnumBSMTargetType.EnemyCamp, h.Random));
            // e2, at 300 hp, is the lowest of the three.
            Assert.Equal(new[] { e2 }, BSMUtil.GetTargetCardList(p, h.di, EnumBSMTargetType.EnemyMinCurrentHP, h.Random));
            // FriendsOther leaves out the asking card.
            Assert.Equal(new[] { e1, e3 }, BSMUtil.GetTargetCardList(e2, h.di, EnumBSMTargetType.FriendsOther, h.Random));
        }

        [Fact]
        public void No_enemy_is_targeted_when_the_enemy_camp_is_empty()
        {
            BsmHarness h = new BsmHarness();
            BSMCard p = h.Card(1, true);

            // With no enemies, both the random pick and the max-hp pick yield an empty list rather
            // than throwing.
            Assert.Empty(BSMUtil.GetTargetCardList(p, h.di, EnumBSMTargetType.EnemyRandom, h.Random));
            Assert.Empty(BSMUtil.GetTargetCardList(p, h.di, EnumBSMTargetType.EnemyMaxCurrentHP, h.Random));
        }

        [Theory]
        [InlineData(BSMCardProperty.Water, BSMCardProperty.Fire, EnumBSMCounterRelation.Counter)]
        [InlineData(BSMCardProperty.Fire, BSMCardProperty.Wind, EnumBSMCounterRelation.Counter)]
        [InlineData(BSMCardProperty.Wind, BSMCardProperty.Water, EnumBSMCounterRelation.Counter)]
        [InlineData(BSMCardProperty.Fire, BSMCardProperty.Water, EnumBSMCounterRelation.Countered)]
        [InlineData(BSMCardProperty.Water, BSMCardProperty.Water, EnumBSMCounterRelation.NoCounter)]
        [InlineData(BSMCardProperty.None, BSMCardProperty.Fire, EnumBSMCounterRelation.NoCounter)]
        public void Water_beats_fire_beats_wind_beats_water(BSMCardProperty a, BSMCardProperty b, EnumBSMCounterRelation expected)
        {
            // Bare cards are enough here, since the relation is checked through property_id and
            // the restrain flag.
            BSMCard c1 = new BSMCard(), c2 = new BSMCard();
            c1.base_info.property_id = a;
            c2.base_info.property_id = b;

            Assert.Equal(expected, BSMUtil.CompareCounterRelation(c1, c2));
            // is_restrain_all makes c1 counter anything, even a matching or None property.
            c1.battle_info.round_buff_impact.is_restrain_all = true;
            Assert.Equal(EnumBSMCounterRelation.Counter, BSMUtil.CompareCounterRelation(c1, c2));
        }

        [Theory]
        [InlineData(EnumBSMDamageCalculateMode.OneselfAttack, 5000, 500)]        // 1000 atk x 50%
        [InlineData(EnumBSMDamageCalculateMode.TargetMaxHP, 1000, 800)]          // 8000 hp x 10%
        [InlineData(EnumBSMDamageCalculateMode.OneselfLoseHP, 5000, 2000)]       // (10000 - 6000) x 50%
        [InlineData(EnumBSMDamageCalculateMode.OneselfLoseHPPercent, 5000, 200)] // 1000 atk x 40% of 50%
        [InlineData(EnumBSMDamageCalculateMode.OneselfSpeed, 10, 600)]           // 1000 atk x (100 x 10 + 5000) / 10000
        public void CalculateCure_by_mode(EnumBSMDamageCalculateMode mode, int factor, int expected)
        {
            BsmHarness h = new BsmHarness();
            BSMCard a = h.Card(1, true, 10000, 1000), t = h.Card(2, true, 8000);
            // 4000 lost from 10000 feeds the lose-hp modes.
            a.battle_info.current_hp = 6000;
            BSMSkill skill = new BSMSkill();
            BSMSkillSegment seg = new BSMSkillSegment();
            BSMDamageInfo info = new BSMDamageInfo();
            info.damage_calculate_mode = mode;
            info.damage_factor = factor;
            seg.skill_damage.damage_info_list.Add(info);

            Assert.Equal(expected, BSMUtil.CalculateCure(a, t, skill, seg));
            // 5000 adds half again, so each expected value grows by 3/2.
            skill.levelup_cure_up = 5000;
            Assert.Equal(expected * 3 / 2, BSMUtil.CalculateCure(a, t, skill, seg));
        }
    }
}
