/*
 * Runs battles with the display layer attached and checks what the player would see and what Lua
 * is told. Battles start through BattleStateTests.StartDisplayed and advance with PlayerLoop.
 * Results are read back through summoners, found by Of, and floating texts, found by Hud. Lua
 * messages are captured into m_lua by a callback, and Dispose clears that callback and closes the
 * scene after each test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Tests.BSM;
using UnityEngine;
using Xunit;

namespace Game.Tests.Battle
{
    // A displayed battle: BattleDisplayManager shows each state through the summoners and the skill shows.
    [Collection("BSM")]
    public class BattleDisplayTests : IDisposable
    {
        /// <summary>
        /// Every message sent to Lua, in order, as a name and its json.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> m_lua = new List<KeyValuePair<string, string>>();

        public void Dispose()
        {
            // Both are set up by the tests, so both are cleared after each one.
            MsgManager.SetMsgToLuaCbk(null);
            BattleScene.Close();
        }

        private static Summoner Of(BSMCard card)
        {
            // Returns null once a card's summoner has been taken away, as with a finished level.
            return BattleDisplayManager.instance.GlobalData.GetSummonerByBattleCharacter(card);
        }

        // The floating texts of one kind over a summoner (its hud root follows its stomach).
        private static List<string> Hud(Summoner s, string kind)
        {
            Transform stomach = Util.GetTrans(s.transform, "stomach_socket");
            // First throws if no hud root follows this stomach socket.
            UIFollowTarget root = BattleSceneUtil.UIRoot.GetComponentsInChildren<UIFollowTarget>(true).First(f => f.target == stomach);
            return root.transform.Find(kind).GetComponentsInChildren<UILabel>(true).Select(l => l.text).ToList();
        }

        private static BSMDungeonInfo Start(string enemies, bool feature_camera = true)
        {
            BattleInput input = new BattleInput();
            // The knight player, with 3000 hp and 1000 attack.
            input.players = BattleInput.Card(11, BattleTables.Knight, 3000, 1000, 200);
            input.levels.Add(enemies);
            BSMDungeonInfo di = BattleStateTests.StartDisplayed(input);
            // Switched off after the start, on the dungeon data the display holds.
            if (!feature_camera)
            {
                BattleDisplayManager.instance.GlobalData.static_info.no_feature_camera = true;
            }
            return di;
        }

        private static BDOneCardAttack Attack(BSMCard attacker, BSMSkill skill, params BSMCard[] targets)
        {
            // Builds one segment with a 100-point hit on each target; attack.target is only the
            // first of them.
            BDOneCardAttack attack = new BDOneCardAttack();
            attack.attacker = attacker;
            attack.target = targets[0];
            attack.used_skill = skill;
            attack.attack_type = EnumBSMAttackType.NormalAtk;
            attack.buff_display = new BDBuffDisplay();
            BDAttackSegment segment = new BDAttackSegment();
            segment.buff_display = new BDBuffDisplay();
            foreach (BSMCard target in targets)
            {
                BDAttack1v1 hit = new BDAttack1v1();
                hit.target = target;
                hit.attack_effect = EnumBSMAttackEffect.Normal;
                hit.damage_type = EnumBSMDamageType.Attack;
                // Negative means hp lost; the huds show it as 100.
                hit.damage = -100;
                segment.one2one_attack_list.Add(hit);
            }
            attack.attack_segment_list.Add(segment);
            return attack;
        }

        [Theory]
        [InlineData(10, true, 2, 0)]
        [InlineData(5000, false, 1, 1)]
        public void A_displayed_battle_plays_its_rounds_and_tells_Lua_how_it_ended(int last_goblin_atk, bool win, int dead_monsters, int dead_players)
        {
            // With an attack of 10, both goblins die; with 5000, the second goblin kills the
            // 3000-hp knight, so only the first goblin dies.
            BattleInput input = new BattleInput();
            input.players = BattleInput.Card(11, BattleTables.Knight, 3000, 1000, 200);
            input.levels.Add(BattleInput.Card(21, BattleTables.Goblin, 300, 10, 100));
            input.levels.Add(BattleInput.Card(22, BattleTables.Goblin, 300, last_goblin_atk, 300));
            BSMDungeonInfo di = BattleStateTests.StartDisplayed(input, (msg, json) => m_lua.Add(new KeyValuePair<string, string>(msg, json)));
            Assert.False(di.is_end);
            Summoner knight = Of(di.static_info.player_list[0]);
            Assert.NotNull(knight);

            Hashtable auto = new Hashtable();
            auto.Add("str", "{\"is_fight_auto\":true}");
            // Auto mode lets the battle choose its own skills, so RunToEnd needs no answers from
            // Lua.
            MsgManager.Broadcast("CardBattle:action_fight_mode_change", auto);
            BattleStateTests.RunToEnd(di);

            Assert.True(di.is_end);
            // One level introduction is shown for each of the two levels.
            Assert.Equal(2, m_lua.Count(p => p.Key == "CardBattleMain:show_level_introduce"));
            JSONObject end = new JSONObject(m_lua.Single(p => p.Key == "CardBattle:action_dungeon_end").Value);
            Assert.Equal(win, end["is_win"].AsBool());
            Assert.Equal(dead_monsters, end["dead_monster_num"].AsInt());
            Assert.Equal(dead_players, end["dead_player_num"].AsInt());
            // Enemy centre coordinates are sent only on a win.
            Assert.Equal(win, end.HasField("enemy_center_pos_x"));     // where the dead enemies stood
            Summoner last_goblin = Of(di.static_info.all_enemy_list[1][0]);
            Assert.Equal(win, last_goblin.is_die);
            Assert.Equal(!win, knight.is_die);
            Assert.Null(Of(di.static_info.all_enemy_list[0][0]));      // the first level's summoners went with it
        }

        // Without auto battle Lua's battle window answers each offer with the player's choice (a target not offered
        // is ignored): Strike, then Blast; 2 rounds, as Strike alone would need 3 and Blast alone 1.
        [Fact]
        public void Without_auto_battle_Lua_chooses_each_skill_and_target()
        {
            BattleInput input = new BattleInput();
            input.players = BattleInput.Card(11, BattleTables.Knight, 3000, 1000, 200);
            input.levels.Add(BattleInput.Card(21, BattleTables.Goblin, 2500, 10, 100));
            BSMDungeonInfo di = BattleStateTests.StartDisplayed(input, (msg, json) => m_lua.Add(new KeyValuePair<string, string>(msg, json)));
            Transform arrows = Of(di.cur_level_info.enemy_list[0]).statusView.transform.Find("container/arrow_root");
            // The names of the active arrows over the goblin, joined by commas.
            Func<string> shown = () => string.Join(",", arrows.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
            string[] answers = { "101,99", "101,21", "102,21" };     // the first offer is answered twice
            int answered = 0;
            List<string> offers = new List<string>();
            for (int i = 0; i < 120 && !di.is_end; i++)
            {
                offers = m_lua.Where(p => p.Key == "CardBattleMain:action_skill_select").Select(p => p.Value).ToList();
                // Math.Max(answered - 1, 0) lets the first offer be answered twice: answers 0 and
                // 1 need one offer, and answer 2 needs a second.
                if (answered < answers.Length && offers.Count > Math.Max(answered - 1, 0))
                {
                    // The arrow shows while the choice is open.
                    Assert.Equal("yellow_arrow", shown());       // no counter between them
                    string[] answer = answers[answered++].Split(',');
                    Hashtable param = new Hashtable();
                    param.Add("str", "{\"skill_id\":" + answer[0] + ",\"target_id\":" + answer[1] + "}");
                    MsgManager.Broadcast("CardBattle:action_select_skill", param);
                    // After the ignored first answer the arrow stays; an accepted answer hides it.
                    Assert.Equal(answered == 1 ? "yellow_arrow" : "", shown());
                }
                // 120 steps of 0.5 s cap the run at 60 seconds of play.
                PlayerLoop.Advance(0.5f);
            }

            Assert.True(new JSONObject(m_lua.Single(p => p.Key == "CardBattle:action_dungeon_end").Value)["is_win"].AsBool());
            Assert.Equal(2, offers.Count);
            // The first offer lists both skills, each with the goblin as its only target.
            Assert.Equal("{\"card_id\":11,\"skill_list\":[{\"skill_id\":101,\"target_list\":[21]},{\"skill_id\":102,\"target_list\":[21]}]}", offers[0]);
            // verify_json records the skill id of each move, here Strike and then Blast.
            Assert.Equal(new[] { 101, 102 }, di.verify_json["m"].list.Select(m => m[1].AsInt()));
            Assert.Equal(2, di.player_round_num_in_level_list[0]);
        }

        [Fact]
        public void A_skill_show_plays_its_hits_or_bullets_and_finishes_once()
        {
            BSMDungeonInfo di = Start(BattleInput.Card(21, BattleTables.Goblin, 3000, 10, 100) + "," +
                BattleInput.Card(22, BattleTables.Goblin, 3000, 10, 100), false);
            BSMCard knight = di.static_info.player_list[0];
            BSMCard left = di.cur_level_info.enemy_list[0];
            BSMCard right = di.cur_level_info.enemy_list[1];
            SkillPlayer player = BattleDisplayManager.instance.GetComponent<SkillPlayer>();
            Animator ani = Of(knight).GetComponent<Animator>();
            Transform effect_root = BattleSceneUtil.GetEffectRoot();

            BSMSkill hush = new BSMSkill();
            hush.skill_id = BattleTables.Hush;          // no show: the default one plays
            hush.skill_index = 1;
            // Strike at one target, Blast at two, and Hush, which has no show, at one.
            foreach (BDOneCardAttack attack in new[] { Attack(knight, knight.base_info.skill_list[0], left),
                Attack(knight, knight.base_info.skill_list[1], left, right), Attack(knight, hush, right) })
            {
                int finished = 0;
                bool triggered = false;
                int most_bullets = 0;
                // The callback counts finishes, and the loop stops at the first.
                player.StartCoroutine(player.PlaySkill(attack, () => finished++, false));
                for (int i = 0; i < 100 && finished == 0; i++)
                {
                    PlayerLoop.Frame();
                    // The attacker's animator state is named after the skill index.
                    triggered |= ani.GetCurrentAnimatorStateInfo(0).IsName(attack.used_skill.skill_index.ToString());
                    // Bullets are counted as children of the effect root.
                    most_bullets = Math.Max(most_bullets, effect_root.childCount);
                }
                // Extra frames give a second finish a chance to show up.
                PlayerLoop.Frames(30);

                Assert.Equal(1, finished);
                Assert.True(triggered);
                // The animator is back at Idle once the show ends.
                Assert.True(ani.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
                Assert.Equal(attack.used_skill.skill_index == 2 ? 2 : 0, most_bullets);     // Blast: a bullet at each
                foreach (BDAttack1v1 hit in attack.attack_segment_list[0].one2one_attack_list)
                {
                    Assert.Contains("100", Hud(Of(hit.target), "hud_shanghaizhi"));
                }
            }
            // Every effect is gone once all the shows have played.
            Assert.Equal(0, effect_root.childCount);
            Assert.Equal(1 - 200f / 3000, Of(right).statusView.hpPercent, 3);     // Blast and Hush
        }

        [Fact]
        public void A_summoner_shows_hits_cures_buffs_and_its_death()
        {
            BSMDungeonInfo di = Start(BattleInput.Card(21, BattleTables.Goblin, 3000, 10, 100));
            BSMCard goblin = di.cur_level_info.enemy_list[0];
            Summoner s = Of(goblin);

            HittedInfo hit;
            // A critical 600-point hit on a 3000-hp goblin.
            hit.damageType = EnumBSMDamageType.Attack;
            hit.attackType = EnumBSMAttackEffect.Critical;
            hit.hurt = -600;
            hit.attacker_property = BSMCardProperty.Fire;
            s.Hitted(hit);
            Assert.Contains("600", Hud(s, "hud_shanghaizhi"));
            Assert.Contains("Crit", Hud(s, "hud_shanghaileixing"));
            PlayerLoop.Advance(1f);
            // Once the bar settles: 2400 / 3000 = 0.8.
            Assert.Equal(0.8f, s.statusView.hpPercent, 3);

            HittedInfo cure = hit;
            cure.damageType = EnumBSMDamageType.Cure;
            cure.attackType = EnumBSMAttackEffect.Normal;
            cure.hurt = 300;
            s.Cured(cure);
            Assert.Contains("Heal 300", Hud(s, "hud_huifuzhi"));
            PlayerLoop.Advance(1f);
            // 2700 / 3000 = 0.9.
            Assert.Equal(0.9f, s.statusView.hpPercent, 3);

            Transform grid = s.statusView.transform.Find("container/buff_root/Grid");
            BSMUtil.AddBuffToTarget(di.static_info.player_list[0], goblin, BsmHarness.Effect(EnumBSMBuffType.BSMBuffTypeShield, 100, 2, true), di);
            BSMBuffBase shield = goblin.battle_info.buff_list.Last();
            // The display is handled and then cleared, so the next HandleBuffDisplay does not
            // replay the add.
            BattleSceneUtil.HandleBuffDisplay(di.buff_display, BattleDisplayManager.instance.GlobalData);
            BSMUtil.ClearTempBuffDisplay(ref di.buff_display);
            Transform icon = grid.Find("Buff[" + shield.buff_id + "]");
            // remain_round shows the shield's 2 rounds.
            Assert.Equal("2", icon.Find("remain_round").GetComponent<UILabel>().text);
            Assert.Equal(BattleSceneUtil.GetIconName(EnumIconType.CardBattleBuff, shield.effect_id), icon.Find("have_icon_buff").GetComponent<UISprite>().spriteName);

            // With no rounds left, the sweep removes the shield and its icon.
            shield.round_duration = 0;
            BSMUtil.ClearNoRoundCardBuff(goblin, di);
            BattleSceneUtil.HandleBuffDisplay(di.buff_display, BattleDisplayManager.instance.GlobalData);
            Assert.Equal(0, grid.childCount);

            s.Die();
            PlayerLoop.Advance(0.5f);
            Assert.True(s.is_die);
            Assert.False(s.gameObject.activeSelf);
            // Death drops between 1 and 3 items.
            Assert.InRange(BattleSceneUtil.GetDropManager().drop_num, 1, 3);
            Assert.Equal(WarriorBattleSceneConst.ManaStonePickDisplayNum[0], BattleSceneUtil.GetDropRoot().childCount);
        }
    }
}
