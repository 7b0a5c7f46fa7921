/*
 * Each test drives the siege battle the way Lua does, by broadcasting "SLGBattle:" messages, then
 * steps frames through PlayerLoop and checks the scene's AI components, troop counts and the
 * messages sent back to Lua. The constructor resets the loop, managers, random seed and a static
 * timestamp, loads the tables, routes every outgoing Lua message into m_lua and instantiates the
 * scene. Helpers only read state: AIs searches below the scene root, SideCount sums one side's
 * current numbers, and LuaGot and LastLua search the captured messages. RunUntil advances frames
 * until a condition holds or a time budget runs out, and Dispose quits the battle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests.SLG
{
    // The siege battle scene (Resources "SLG/slg_battle_scene", config table op_slg_config) driven by the messages Lua sends.
    // Each side: infantry and archers, 1000 each, 400 of each left (defender: 300; 100 after the player's skills);
    // op_slg_config scales the ends by 0.8: 640 and 480 (160) troops are shown left.
    [Collection("Engine")]
    public class SLGBattleTests : IDisposable
    {
        /// <summary>
        /// Captured Lua messages in arrival order; LastLua depends on that order to pick the newest
        /// one of a name.
        /// </summary>
        readonly List<KeyValuePair<string, string>> m_lua = new List<KeyValuePair<string, string>>();
        readonly GameObject m_scene;

        public SLGBattleTests()
        {
            PlayerLoop.Reset();
            Manager.Init();      // the loaders start with the game
            // A fixed seed makes any random choice in the battle repeat from run to run, so the
            // exact counts and timings asserted below stay stable.
            UnityEngine.Random.InitState(7);
            // game time starts again at 0 in each test; the troops' last UI update time is a static of the process
            typeof(SLGBattleAITroop).GetField("m_last_ui_update_time", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
            SLGTables.Load();
            // Set before the scene is instantiated, so messages sent while the scene starts up are
            // captured as well.
            MsgManager.SetMsgToLuaCbk((msg, json) => m_lua.Add(new KeyValuePair<string, string>(msg, json)));
            m_scene = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("SLG/slg_battle_scene"));
        }

        public void Dispose()
        {
            // Quitting tears down the running battle first; the callback is cleared afterwards so
            // messages from later tests never land in this instance's list.
            Send("action_quit_battle");
            MsgManager.SetMsgToLuaCbk(null);
            TestSupport.StopGame();
        }

        static void Send(string action, Hashtable param = null)
        {
            // A missing param becomes an empty Hashtable, so handlers always receive a table.
            MsgManager.Broadcast("SLGBattle:" + action, param ?? new Hashtable());
        }

        void Start(bool has_wall, bool with_cards)
        {
            // The JSON from SLGTables.Input goes under the key "battle_input".
            Send("action_start_battle", new Hashtable { { "battle_input", SLGTables.Input(has_wall, with_cards) } });
        }

        // Frames of 1/30 s of real time until done; false when max_seconds pass first.
        static bool RunUntil(Func<bool> done, float max_seconds)
        {
            // At 1/30 s a frame, a 60 s budget allows about 1800 frames.
            for (float t = 0f; t < max_seconds; t += PlayerLoop.DefaultDeltaTime)
            {
                if (done())
                {
                    return true;
                }
                PlayerLoop.Frame();
            }
            // One last check after the final frame, so a condition reached on the very last step
            // still counts as success.
            return done();
        }

        bool LuaGot(string msg)
        {
            return m_lua.Any(p => p.Key == msg);
        }

        JSONObject LastLua(string msg)
        {
            // LINQ's Last throws when no message of that name was captured, which fails the test
            // instead of returning stale data.
            return new JSONObject(m_lua.Last(p => p.Key == msg).Value);
        }

        T[] AIs<T>() where T : Component
        {
            return m_scene.GetComponentsInChildren<T>();
        }

        SLGBattleAITroop Troop(bool attacker, TroopType type)
        {
            // First throws if the scene has no troop of that side and type.
            return AIs<SLGBattleAITroop>().First(ai => ai.IsAttacker == attacker && ai.Group.m_type == type);
        }

        int SideCount(bool attacker)
        {
            // Sums the shown numbers, which op_slg_config scales, not the numbers reported to Lua.
            return AIs<SLGBattleAITroop>().Where(ai => ai.IsAttacker == attacker).Sum(ai => ai.Group.m_current_num);
        }

        Transform Find(string path)
        {
            return m_scene.transform.Find(path);
        }

        [Fact]
        public void BattlePlaysFromReadyOverTheWallToOverAndEndsAtTheScaledNumbers()
        {
            Start(true, false);
            // Single also asserts that a battle with a wall has exactly one wall AI.
            SLGBattleAIWall wall = AIs<SLGBattleAIWall>().Single();
            List<SLGBattleSceneState> states = new List<SLGBattleSceneState> { wall.State };

            // The delegate appends a state only when it differs from the last one recorded, so the
            // list holds each transition once; a state that lasts less than one frame would not
            // appear.
            Assert.True(RunUntil(delegate ()
            {
                if (states.Last() != wall.State)
                {
                    states.Add(wall.State);
                }
                return LuaGot("SlgBattleMain:action_battle_end");
            }, 60f));

            Assert.Equal(new[] { SLGBattleSceneState.Ready, SLGBattleSceneState.BeforeWallFall, SLGBattleSceneState.AfterWallFall,
                SLGBattleSceneState.Retreat, SLGBattleSceneState.Over }, states);
            // Attacker end 400 + 400 = 800, times 0.8 = 640 shown; defender end 300 + 300 = 600,
            // times 0.8 = 480 shown.
            Assert.Equal(640, SideCount(true));
            Assert.Equal(480, SideCount(false));
            // Lua is told the real numbers
            JSONObject data = LastLua("SlgBattleMain:action_troop_num")["data"];
            // Unscaled totals: 800 for the attacker, 600 for the defender.
            Assert.Equal(800, data[0]["current_troop_num"].AsInt());
            Assert.Equal(600, data[1]["current_troop_num"].AsInt());
            Assert.Equal(2, LastLua("SlgBattleMain:action_battle_info")["troop_type"].AsInt());
            // Once the wall has fallen its object stays inactive.
            Assert.False(Find("scene_root/terrain_root/XG1/slg/wall_root").gameObject.activeSelf);
        }

        [Fact]
        public void PauseResumeReplayAndQuit()
        {
            Start(false, false);
            // Waits until the attacker has lost someone (below its starting 2000), so the pause
            // lands in the middle of the fight.
            Assert.True(RunUntil(() => SideCount(true) < 2000, 20f));

            Send("action_pause_battle");
            int attackers = SideCount(true);
            // Two seconds pass while paused: time scale stays 0 and not one attacker dies.
            PlayerLoop.Advance(2f);
            Assert.Equal(0f, Time.timeScale);
            Assert.All(AIs<SLGBattleAI>(), ai => Assert.True(ai.Pause));
            Assert.Equal(attackers, SideCount(true));

            Send("action_resume_battle");
            Assert.Equal(1f, Time.timeScale);
            Assert.All(AIs<SLGBattleAI>(), ai => Assert.False(ai.Pause));

            // Replay puts every AI back to Ready, restores the 2000 troops and moves each model
            // back to its original position.
            Send("action_replay_battle");
            Assert.All(AIs<SLGBattleAI>(), ai => Assert.Equal(SLGBattleSceneState.Ready, ai.State));
            Assert.Equal(2000, SideCount(true));
            SLGBattleGroup group = Troop(true, TroopType.Infantry).Group;
            Assert.Equal(group.m_original_pos_list, group.m_trans_list.Select(t => t.position));
            // The replayed battle runs again: every AI reaches AfterWallFall within 2 s.
            Assert.True(RunUntil(() => AIs<SLGBattleAI>().All(ai => ai.State == SLGBattleSceneState.AfterWallFall), 2f));

            Send("action_quit_battle");
            // One frame lets the destroyed components go away before the scene is searched.
            PlayerLoop.Frame();
            Assert.Empty(AIs<SLGBattleAI>());
            // With no battle left, a pause request no longer changes the time scale.
            Send("action_pause_battle");
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void GeneralsBigMovePausesTheBattleKillsDefendersAndResumes()
        {
            Start(false, true);
            // The cast is sent only after every card AI has reached AfterWallFall.
            Assert.True(RunUntil(() => AIs<SLGBattleAICard>().All(ai => ai.State == SLGBattleSceneState.AfterWallFall), 2f));
            // Switches the defender's end to the skill-released list: 100 + 100 = 200 real, 160
            // shown.
            Send("action_change_to_skill_released_result");
            int defenders = SideCount(false);

            // The skill request is a JSON string under "str".
            Send("action_release_card_skill", new Hashtable { { "str", "{\"card_type_id\":10142,\"is_attacker\":true,\"is_user_operation\":true}" } });
            // One second after the cast the battle is frozen and no defender has died yet; the
            // kill waits for the animation event.
            PlayerLoop.Advance(1f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(defenders, SideCount(false));

            // the cast's "Attack" animation event: the skills' share of defenders (480 - 160 shown) dies at once
            Find("scene_root/troop_root/attacker_general").GetComponent<SLGAnimationEvent>().Attack();
            // 320 = 480 shown at the normal end minus 160 shown at the skill-released end.
            Assert.Equal(defenders - 320, SideCount(false));
            Assert.Equal(1f, Time.timeScale);

            Assert.True(RunUntil(() => LuaGot("SlgBattleMain:action_battle_end"), 60f));
            Assert.Equal(160, SideCount(false));
            // Lua gets the unscaled skill-released total, 100 + 100.
            Assert.Equal(200, LastLua("SlgBattleMain:action_troop_num")["data"][1]["current_troop_num"].AsInt());
        }

        [Fact]
        public void BigMoveWithoutItsAnimationEventEndsAfterFiveSecondsOfRealTime()
        {
            Start(false, true);
            Assert.True(RunUntil(() => AIs<SLGBattleAICard>().All(ai => ai.State == SLGBattleSceneState.AfterWallFall), 2f));
            Send("action_release_card_skill", new Hashtable { { "str", "{\"card_type_id\":10142,\"is_attacker\":true,\"is_user_operation\":true}" } });

            // Time scale is 0 during the big move, so Advance has to count real time; at 4.9 s the
            // freeze holds, and past 5 s it lifts.
            PlayerLoop.Advance(4.9f);
            Assert.Equal(0f, Time.timeScale);
            PlayerLoop.Advance(0.2f);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void WallArchersHitTheNearestGroupThenTheWallFallsAndTheBattleGoesOn()
        {
            Start(true, false);
            // The wall falls within 10 s of the start.
            Assert.True(RunUntil(() => LuaGot("SLGBattle:action_wall_fall"), 10f));

            // Only the attacker's infantry has taken losses by then; its archers are still at
            // 1000.
            Assert.True(Troop(true, TroopType.Infantry).Group.m_current_num < 1000);
            Assert.Equal(1000, Troop(true, TroopType.Archer).Group.m_current_num);
            // nobody dies behind a standing wall, though the attacker's archers shoot
            Assert.Equal(2000, SideCount(false));
            Assert.False(Find("scene_root/terrain_root/XG1/slg/wall_root").gameObject.activeSelf);
            Assert.False(Find("scene_root/terrain_root/XG1/slg/wall_gate_root").gameObject.activeSelf);
            // The wall's fall freezes the battle.
            Assert.Equal(0f, Time.timeScale);

            // Play resumes within 3 s, and only then has Lua been told of the fall and the wall AI
            // moved on.
            Assert.True(RunUntil(() => Time.timeScale == 1f, 3f));
            Assert.True(LuaGot("SlgBattleMain:action_wall_fall"));
            Assert.True(RunUntil(() => AIs<SLGBattleAIWall>().Single().State == SLGBattleSceneState.AfterWallFall, 1f));
        }

        [Fact]
        public void TroopsFightDieNoFasterThanTheirDieSpeedAndTheDeadLeaveTheField()
        {
            Start(false, false);
            // Largest number of projectiles alive in any single frame.
            int projectiles = 0;
            Assert.True(RunUntil(delegate ()
            {
                SLGBattleAITroop troop = AIs<SLGBattleAITroop>()[0];
                // StartBattleTime stays 0 until the fight begins, so the bound is checked only
                // from then on.
                if (troop.StartBattleTime > 0f)
                {
                    // Fraction of the fight window already elapsed, capped at 1 once EndBattleTime
                    // has passed.
                    float part = Mathf.Min(1f, (Time.time - troop.StartBattleTime) / (troop.EndBattleTime - troop.StartBattleTime));
                    // Losses may not run ahead of that fraction: the attacker loses 2000 − 640 =
                    // 1360 shown troops in all, the defender 2000 − 480 = 1520; the − 1 allows for
                    // rounding.
                    Assert.True(SideCount(true) >= 2000 - 1360 * part - 1);
                    Assert.True(SideCount(false) >= 2000 - 1520 * part - 1);
                }
                projectiles = Math.Max(projectiles, AIs<SLGBattleProjectile>().Length);
                return LuaGot("SlgBattleMain:action_battle_end");
            }, 60f));
            // Three more seconds give the dead models time to leave the field.
            PlayerLoop.Advance(3f);

            Assert.True(projectiles > 0);
            Assert.True(LuaGot("SLGBattle:action_play_melee_effect"));
            List<Transform> dead = new List<Transform>();
            foreach (SLGBattleAITroop ai in AIs<SLGBattleAITroop>())
            {
                for (int i = 0; i < ai.Group.m_trans_list.Count; i++)
                {
                    // m_trans_alive_list runs parallel to m_trans_list, one flag per model.
                    if (!ai.Group.m_trans_alive_list[i])
                    {
                        dead.Add(ai.Group.m_trans_list[i]);
                    }
                }
            }
            Assert.NotEmpty(dead);
            // Dead models are parked at y = −1000.
            Assert.All(dead, t => Assert.Equal(new Vector3(0, -1000, 0), t.position));
        }

        [Fact]
        public void MeleeEffectsCloseToAPlayingOneAreDroppedAndTheCameraShakes()
        {
            Start(false, false);
            Transform effects = Find("scene_root/effect_root");
            // Counts active children of effect_root whose names start with slg_melee_explode.
            Func<int> playing = () => effects.Cast<Transform>().Count(t => t.gameObject.activeSelf && t.name.StartsWith("slg_melee_explode"));
            // The second position is 0.5 from the first and is dropped; the third is 10 away and
            // plays, so two play.
            foreach (Vector3 pos in new[] { new Vector3(0, 0, 20), new Vector3(0.5f, 0, 20), new Vector3(10, 0, 20) })
            {
                Send("action_play_melee_effect", new Hashtable { { "position", pos } });
            }
            Assert.Equal(2, playing());

            // After 1.1 s both effects have finished, so the same spot that was dropped before now
            // plays.
            PlayerLoop.Advance(1.1f);
            Assert.Equal(0, playing());
            Send("action_play_melee_effect", new Hashtable { { "position", new Vector3(0.5f, 0, 20) } });
            Assert.Equal(1, playing());

            Transform shaken = Find("camera_root");
            Send("action_play_camera_shake");
            PlayerLoop.Advance(0.1f);
            // 0.1 s into the shake the camera root has moved off zero, and 0.6 s in it is back.
            Assert.NotEqual(Vector3.zero, shaken.position);
            PlayerLoop.Advance(0.5f);
            Assert.Equal(Vector3.zero, shaken.position);
        }

        [Fact]
        public void MalformedBattleInputIsReportedAndTheNextInputStillStarts()
        {
            // Errors collects messages logged inside the using block.
            using (Errors errors = new Errors())
            {
                // An input holding only one field is rejected with a logged error.
                Send("action_start_battle", new Hashtable { { "battle_input", "{\"attacker_card_type\":1}" } });
                Assert.Contains(errors.Got, e => e.StartsWith("SLGBattle: bad battle input"));
            }
            // The rejected input creates no AI, and the next valid start still builds the battle.
            Assert.Empty(AIs<SLGBattleAI>());

            Start(false, false);
            Assert.NotEmpty(AIs<SLGBattleAI>());
        }
    }
}
