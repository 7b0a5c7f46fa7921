/*
 * Tests the card battle state machine through BattleInput, which builds Lua's JSON for a battle.
 * Skip-show tests call Run, which loads the tables and calls StartCopy, and then read the returned
 * BSMDungeonInfo: end and win flags, per-level round counts and the latest round's attacker, skill
 * and target. Displayed tests go through StartDisplayed, which opens the scene, starts the copy
 * and advances the player loop until the first round waits for a choice. They then drive the
 * battle with Resume or Lua broadcasts, and RunToEnd steps frames until is_end. Dispose closes the
 * scene via BattleScene.Close after every test, skip-show ones included.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Battle
{
    // The card battle's state machine from BattleStateManager.StartCopy to dungeon_end.
    [Collection("BSM")]
    public class BattleStateTests : System.IDisposable
    {
        /// <summary>
        /// The tests read this as the current level's current round, so after the battle ends it
        /// holds the skill and target of the last action taken.
        /// </summary>
        private static BSMRoundInfo LastRound(BSMDungeonInfo di)
        {
            return di.cur_level_info.cur_round_info;
        }

        /// <summary>
        /// Players arrive as an already joined card string; the enemies are joined here into the
        /// single level that ToString wraps as one inner array.
        /// </summary>
        private static BattleInput OneLevel(string players, params string[] enemies)
        {
            BattleInput input = new BattleInput();
            input.players = players;
            input.levels.Add(string.Join(",", enemies));
            return input;
        }

        /// <summary>
        /// Two knights against one goblin with the given seed; after asserting a win, returns a
        /// fingerprint of the verify JSON, each player's current hp and the round count, so two
        /// runs can be compared as strings.
        /// </summary>
        private static string Outcome(int seed)
        {
            BattleInput input = OneLevel(BattleInput.Card(11, BattleTables.Knight, 3000, 400, 120) + "," +
                BattleInput.Card(12, BattleTables.Knight, 3000, 400, 110), BattleInput.Card(21, BattleTables.Goblin, 2500, 300, 100));
            input.seed = seed;
            BSMDungeonInfo di = input.Run();
            Assert.True(di.is_end);
            Assert.Equal(1, di.is_win);
            return di.verify_json + " " + string.Join(",", di.static_info.player_list.Select(c => c.battle_info.current_hp)) + " " + di.cur_round_num;
        }

        [Fact]
        public void A_skip_show_battle_runs_to_its_end_and_its_seed_replays_it()
        {
            // The same seed must replay to the identical fingerprint.
            string first = Outcome(7);
            Assert.Equal(first, Outcome(7));
            // An auto battle records no moves, so "m" is empty, and "s" lists each player id with
            // its starting hp of 3000.
            Assert.StartsWith("{\"m\":[],\"s\":[[11,3000],[12,3000]]", first);
            // At least one seed from 1 to 5 must differ from seed 7, so the seed really feeds the
            // battle's randomness.
            Assert.Contains(Enumerable.Range(1, 5), seed => Outcome(seed) != first);
        }

        [Fact]
        public void When_a_level_is_cleared_the_next_begins_and_the_last_one_wins()
        {
            // Two levels, each with one 300-hp goblin against a knight with 1000 attack; each
            // level is expected to take one round.
            BattleInput input = new BattleInput();
            input.players = BattleInput.Card(11, BattleTables.Knight, 3000, 1000, 120);
            input.levels.Add(BattleInput.Card(21, BattleTables.Goblin, 300, 10, 100));
            input.levels.Add(BattleInput.Card(22, BattleTables.Goblin, 300, 10, 100));
            BSMDungeonInfo di = input.Run();

            Assert.True(di.is_end);
            Assert.Equal(1, di.is_win);
            // level_index is zero-based, so 1 means the second and last level is the one where the
            // battle ended.
            Assert.Equal(1, di.cur_level_info.level_index);
            Assert.Equal(new List<int> { 0, 1 }, di.dead_at_level_list);
            Assert.Equal(new List<int> { 1, 1 }, di.round_num_in_level_list);
        }

        [Fact]
        public void When_the_players_are_all_dead_the_battle_is_lost()
        {
            // The goblin is faster (200 against 100) and hits for 1000 against the knight's 100
            // hp.
            BSMDungeonInfo di = OneLevel(BattleInput.Card(11, BattleTables.Knight, 100, 10, 100),
                BattleInput.Card(21, BattleTables.Goblin, 3000, 1000, 200)).Run();

            Assert.True(di.is_end);
            Assert.Equal(0, di.is_win);
            // The dead knight is gone from the level's player list and is the only entry in
            // dead_list.
            Assert.Empty(di.cur_level_info.player_list);
            Assert.Equal(11, Assert.Single(di.dead_list).base_info.id);
        }

        // Bars fill by speed: at twice the speed a card acts twice as often (on a tie the faster acts first).
        [Fact]
        public void A_card_twice_as_fast_gets_twice_the_rounds()
        {
            // Speed 200 against 100; the knight's 100000 hp and the goblin's 1 attack keep the
            // knight alive, and its 110 attack against 1500 hp makes the fight last at least ten
            // knight rounds.
            BSMDungeonInfo di = OneLevel(BattleInput.Card(11, BattleTables.Knight, 100000, 110, 200),
                BattleInput.Card(21, BattleTables.Goblin, 1500, 1, 100)).Run();

            int player_rounds = di.player_round_num_in_level_list[0];
            int enemy_rounds = di.enemy_round_num_in_level_list[0];
            Assert.True(player_rounds >= 10);
            // A slack of 0 to 2 allows for the faster card acting first on a tie and for the
            // battle ending partway through a cycle.
            Assert.InRange(player_rounds - 2 * enemy_rounds, 0, 2);
            // Each round is one card's action, so the two counts add up to the total.
            Assert.Equal(player_rounds + enemy_rounds, di.cur_round_num);
        }

        // Senior skills by senior_skill_use_rate (a newhand card always uses them) unless on cooldown.
        [Theory]
        [InlineData("0,0", BattleTables.Blast)]
        [InlineData("0,3", BattleTables.Strike)]
        public void Auto_battle_picks_a_usable_skill_on_a_living_enemy(string newhand_cd, int skill_id)
        {
            // The newhand cd list is given per skill in the card's order: with 0,0 the knight uses
            // Blast, with 0,3 Blast is held back and Strike is used.
            BSMDungeonInfo di = OneLevel(BattleInput.Card(11, BattleTables.Knight, 3000, 1000, 200, newhand_cd),
                BattleInput.Card(21, BattleTables.Goblin, 300, 10, 100)).Run();

            Assert.Equal(1, di.cur_round_num);
            Assert.Equal(skill_id, LastRound(di).selected_skill.skill_id);
            Assert.Equal(21, LastRound(di).selected_target.base_info.id);
        }

        // The fast shaman silences the knight for two of the knight's own rounds: it strikes twice, then blasts.
        [Fact]
        public void A_silenced_attacker_uses_its_normal_attack_until_the_silence_counts_down()
        {
            // Hush's silence lasts two knight rounds; then the knight's third round, a Blast, ends
            // the fight.
            BSMDungeonInfo di = OneLevel(BattleInput.Card(11, BattleTables.Knight, 100000, 1000, 100, "0,0"),
                BattleInput.Card(21, BattleTables.Shaman, 5000, 10, 300, "0,0")).Run();

            Assert.Equal(1, di.is_win);
            Assert.Equal(3, di.player_round_num_in_level_list[0]);
            Assert.Equal(BattleTables.Blast, LastRound(di).selected_skill.skill_id);
        }

        [Fact]
        public void A_verify_sequence_forces_the_recorded_skill_and_target()
        {
            BattleInput input = OneLevel(BattleInput.Card(11, BattleTables.Knight, 3000, 1000, 200),
                BattleInput.Card(21, BattleTables.Goblin, 300, 10, 100), BattleInput.Card(22, BattleTables.Goblin, 300, 10, 100));
            // extra is spliced into the input JSON: a verify object whose single "m" entry holds
            // 1, Blast and target 22, and whose "s" lists the knight with 3000 hp.
            input.extra = ",\"verify\":{\"m\":[[1," + BattleTables.Blast + ",22]],\"s\":[[11,3000]],\"e\":[]}";
            BSMDungeonInfo di = input.Run();

            Assert.Equal(1, di.cur_round_num);
            Assert.Equal(BattleTables.Blast, LastRound(di).selected_skill.skill_id);
            Assert.Equal(22, LastRound(di).selected_target.base_info.id);
            // The "s" pairs land in start_player_info, keyed by card id.
            Assert.Equal(3000, di.static_info.verify_info.start_player_info[11]);
        }

        public void Dispose()
        {
            BattleScene.Close();
        }

        // A displayed battle (BattleDisplayTests) that waits for the player's choice in its first round.
        public static BSMDungeonInfo StartDisplayed(BattleInput input, System.Action<string, string> to_lua = null)
        {
            // skip_show must be false and display settings must be present for the battle to be
            // shown frame by frame.
            input.skip_show = false;
            input.display = BattleInput.Display;
            BattleScene.Open(input, to_lua);
            BattleStateManager.GetInstance().StartCopy(input.ToString());
            BSMDungeonInfo di = BattleStateManager.GetInstance().DungeonInfo;
            // Two seconds of game time bring the battle to the knight's first round, where it
            // waits for a choice.
            PlayerLoop.Advance(2f);
            return di;
        }

        // Frames until the battle ends (at most a minute of game time).
        public static void RunToEnd(BSMDungeonInfo di)
        {
            for (int i = 0; i < 120 && !di.is_end; i++)
            {
                PlayerLoop.Advance(0.5f);
            }
        }

        /// <summary>
        /// The knight (speed 200) acts before the goblin (100), so the battle must be paused on the
        /// knight's round with no skill chosen yet.
        /// </summary>
        private static BSMDungeonInfo StartDisplayed()
        {
            BSMDungeonInfo di = StartDisplayed(OneLevel(BattleInput.Card(11, BattleTables.Knight, 3000, 1000, 200),
                BattleInput.Card(21, BattleTables.Goblin, 300, 10, 100)));
            Assert.False(di.is_end);
            Assert.Equal(11, LastRound(di).attacker.base_info.id);
            Assert.Null(LastRound(di).selected_skill);
            return di;
        }

        [Fact]
        public void A_floor_without_a_display_config_is_shown_with_the_default_one()
        {
            BattleInput input = OneLevel(BattleInput.Card(11, BattleTables.Knight, 3000, 1000, 200), BattleInput.Card(21, BattleTables.Goblin, 300, 10, 100));
            // Floor 10102 has a scene but no display config of its own.
            input.floor_id = 10102;
            StartDisplayed(input);
            // The display manager must hold the very same config object as floor 10101, the
            // default.
            Assert.Same(DungeonConfigModel.GetFloorConfigById(10101), BattleDisplayManager.instance.GlobalData.static_info.level_config_list);
        }

        [Fact]
        public void Without_auto_battle_the_choice_waits_for_the_player_and_is_recorded()
        {
            BSMDungeonInfo di = StartDisplayed();
            BSMCard knight = di.static_info.player_list[0];
            Hashtable choice = new Hashtable();
            // Knight's skill list is Strike then Blast, so index 1 is Blast.
            choice.Add("selected_skill", knight.base_info.skill_list[1]);
            choice.Add("selected_target", di.cur_level_info.enemy_list[0]);
            choice.Add("is_player_select_skill", true);
            // Resume hands the choice to the waiting state machine; with is_player_select_skill
            // set, the choice is recorded in verify "m" as checked below.
            BattleStateManager.GetInstance().Resume(choice);
            RunToEnd(di);

            Assert.True(di.is_end);
            Assert.Equal(1, di.is_win);
            Assert.False(di.is_auto_pass);
            Assert.Equal("[[1," + BattleTables.Blast + ",21]]", di.verify_json["m"].ToString());
        }

        [Fact]
        public void Lua_switches_auto_battle_on_and_the_waiting_choice_is_made()
        {
            BSMDungeonInfo di = StartDisplayed();
            Hashtable param = new Hashtable();
            param.Add("str", "{\"is_fight_auto\":true}");
            // The Lua message carries its payload as a JSON string under "str".
            MsgManager.Broadcast("CardBattle:action_fight_mode_change", param);
            RunToEnd(di);

            Assert.True(di.is_auto_battle);
            Assert.True(di.is_end);
            Assert.Equal(1, di.is_win);
            // Choices made by auto battle are not recorded as moves.
            Assert.Equal("[]", di.verify_json["m"].ToString());
        }

        [Fact]
        public void Lua_finishes_the_battle_at_once()
        {
            BSMDungeonInfo di = StartDisplayed();
            // Finishing ends the battle as a loss while the goblin is still alive.
            MsgManager.Broadcast("CardBattle:action_finish_battle", new Hashtable());
            RunToEnd(di);

            Assert.True(di.is_end);
            Assert.Equal(0, di.is_win);
            Assert.Single(di.cur_level_info.enemy_list);
        }
    }
}
