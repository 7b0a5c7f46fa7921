/*
 * Sets up the shared BattleStateManager singleton for a single test. The constructor loads tables,
 * writes a fresh dungeon and a seeded random generator into the manager's private fields by
 * reflection, and resets the simulator flag and the effect-name table. Card then puts cards into
 * both the level lists and the static lists. Effect and Add build an effect and apply it through
 * BSMUtil.AddBuffToTarget. DisplayTypes reads back the display queue. Because all of this lives on
 * the singleton, each new harness replaces whatever the previous test left.
 */
using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace Game.Tests.BSM
{
    // The BSM tests share BattleStateManager's singleton, so they run alone, one at a time.
    [CollectionDefinition("BSM", DisableParallelization = true)]
    public class BsmCollection
    {
    }

    // A dungeon held by BattleStateManager (as StartCopy would leave it) and cards placed in its first level.
    public class BsmHarness
    {
        /// <summary>
        /// The constructor stores this same instance in the manager, so tests can read here what
        /// calls with no dungeon argument, such as DoDamage, record.
        /// </summary>
        public readonly BSMDungeonInfo di = new BSMDungeonInfo();

        /// <summary>
        /// The seed matters only to tests that depend on particular rolls; the rest take the
        /// default.
        /// </summary>
        public BsmHarness(int seed = 1)
        {
            Game.Tests.Battle.BattleTables.Load();
            BattleStateManager m = BattleStateManager.GetInstance();
            BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
            // GetField returns null if the private field is renamed, and SetValue then throws, so
            // these names must match BattleStateManager.
            typeof(BattleStateManager).GetField("m_dungeon_info", f).SetValue(m, di);
            typeof(BattleStateManager).GetField("m_battle_random_generator", f).SetValue(m, new RandomGeneraotr(seed));
            // The flag is static and one test sets it to true; while it is true, Add returns null,
            // so every harness resets it.
            BattleDisplayManager.IS_SIMULATOR = false;
            // Card adds enemies to index 0 of this list, so the slot must exist before any card is
            // made.
            di.static_info.all_enemy_list.Add(new List<BSMCard>());
            // Round 1 is the value the tests expect in a new buff's added_round.
            di.cur_round_num = 1;
            // AddBuffToTarget names effects from doc_skill_effect: an empty table, so each name is "not exist: id"
            Database.Init();
            DocmData.Init();
            BinDatabase.AddTable("doc_skill_effect", 0, new byte[0]);
        }

        public RandomGeneraotr Random
        {
            // Reads the manager's generator, which is the one seeded above, so each draw through
            // it advances the state that later rolls use.
            get { return BattleStateManager.GetInstance().Random; }
        }

        /// <summary>
        /// Max and current hp are set to the same value, so a card starts at full health; defense
        /// and speed are fixed for every card.
        /// </summary>
        public BSMCard Card(int id, bool player, int hp = 10000, int atk = 1000)
        {
            BSMCard c = new BSMCard();
            c.base_info.id = id;
            c.base_info.hp = c.battle_info.hp = c.battle_info.current_hp = hp;
            c.base_info.atk = c.battle_info.atk = atk;
            c.battle_info.defense = 500;
            c.battle_info.speed = 100;
            c.battle_info.is_player = player;
            (player ? di.cur_level_info.player_list : di.cur_level_info.enemy_list).Add(c);
            (player ? di.static_info.player_list : di.static_info.all_enemy_list[0]).Add(c);
            return c;
        }

        /// <summary>
        /// Static and does not touch the singleton; duration_type is derived from the round count
        /// by BSMUtil.
        /// </summary>
        public static BSMEffect Effect(EnumBSMBuffType type, int value = 0, int rounds = 2, bool is_buff = false)
        {
            BSMEffect e = new BSMEffect();
            e.effect_id = (int)type;
            e.effect_value = value;
            e.round_duration = rounds;
            e.duration_type = (int)BSMUtil.GetEffectDurationType(rounds);
            e.is_buff = is_buff;
            e.rate = 10000;
            e.effect_from = EnumBSMEffectFrom.Buff;
            return e;
        }

        public BSMBuffBase Add(BSMCard giver, BSMCard target, EnumBSMBuffType type, int value = 0, int rounds = 2, bool is_buff = false)
        {
            BSMUtil.AddBuffToTarget(giver, target, Effect(type, value, rounds, is_buff), di);
            // Returns the last buff in the list, so a refused effect still returns an older buff
            // when the list is not empty; tests that need to see a refusal check the list itself.
            return target.battle_info.buff_list.Count > 0 ? target.battle_info.buff_list[target.battle_info.buff_list.Count - 1] : null;
        }

        public List<EnumBDBuffDisplayType> DisplayTypes()
        {
            List<EnumBDBuffDisplayType> list = new List<EnumBDBuffDisplayType>();
            // Keeps queue order, so tests can compare whole sequences.
            foreach (BDBuffDisplayInfo d in di.buff_display.display_buff_list)
            {
                list.Add(d.display_type);
            }
            return list;
        }

        // A seed whose first RandRangeInt(0, 10000) falls in [lo, hi).
        public static int SeedWithFirstRoll(int lo, int hi)
        {
            // Searches without an upper bound, using a fresh generator for each candidate so the
            // harness's own generator is never consumed.
            for (int seed = 1; ; seed++)
            {
                int r = new RandomGeneraotr(seed).RandRangeInt(0, 10000);
                if (r >= lo && r < hi)
                {
                    return seed;
                }
            }
        }
    }
}
