/*
 * Covers BattleSceneUtil's standalone helpers, its messages to Lua, SkillShow's json parsing,
 * writing and cloning, and HudTextControl. The constructor resets PlayerLoop so that frames from
 * earlier classes do not carry over. Placed builds bare summoners that have only a position and a
 * camp, which is enough for the move math.
 */
using System.Collections.Generic;
using Game.Tests.BSM;
using UnityEngine;
using Xunit;

namespace Game.Tests.Battle
{
    // The battle display's helpers, its Lua bridge, its skill show data and the lone HudTextControl.
    [Collection("BSM")]
    public class BattleSceneUtilTests
    {
        public BattleSceneUtilTests()
        {
            // Each test starts with a fresh frame loop.
            PlayerLoop.Reset();
        }

        // A summoner that never woke (its object is inactive): only its place and card count.
        private static Summoner Placed(string name, Vector3 position, Transform parent, bool is_player)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent);
            go.transform.position = position;
            Summoner s = go.AddComponent<Summoner>();
            s.battleCharacterInfo = new BSMCard();
            s.battleCharacterInfo.battle_info.is_player = is_player;
            return s;
        }

        [Fact]
        public void Names_of_effect_models_and_icons_and_the_close_up_places()
        {
            // A trailing _1 suffix is dropped; a name without one comes back unchanged.
            Assert.Equal("SkillEff_1", BattleSceneUtil.GetEffectModelNameByEffectName("SkillEff_1_1"));
            Assert.Equal("Eff_hit", BattleSceneUtil.GetEffectModelNameByEffectName("Eff_hit"));
            // Buff icons are named by the prefix 1002 and the effect id.
            Assert.Equal("1002-12", BattleSceneUtil.GetIconName(EnumIconType.CardBattleBuff, 12));
            Assert.Equal(new Vector3(0f, 0f, -9f), BattleSceneUtil.GetFeatureCameraPositionList(3, true)[1]);
            Assert.Equal(new Vector3(-1f, 0f, 9f), BattleSceneUtil.GetFeatureCameraPositionList(2, false)[0]);

            // Labels come from the dictionary by id; an absent id yields "not exist: " followed by
            // its number.
            BattleSceneUtil.InitDocLabelDict(new Dictionary<string, string> { { "1", "Crit!" } });
            Assert.Equal("Crit!", BattleSceneUtil.GetLabelById(EnumLabelId.CriticalStrike));
            Assert.Equal("not exist: 4", BattleSceneUtil.GetLabelById(EnumLabelId.Heal));
        }

        [Fact]
        public void A_move_ends_its_distance_short_of_the_target_at_the_camp_height()
        {
            Transform camp = new GameObject("camp").transform;
            // The camp sits at height 1, and the move destinations take that height.
            camp.position = new Vector3(0, 1, 0);
            Summoner attacker = Placed("attacker", new Vector3(0, 1, -4), camp, true);
            Summoner middle = Placed("middle", new Vector3(0, 0, 4), camp, false);
            List<Summoner> enemies = new List<Summoner> { Placed("left", new Vector3(-2, 0, 4), camp, false), middle,
                Placed("right", new Vector3(2, 0, 6), camp, false) };
            MoveInfo move = new MoveInfo();
            move.destFrontDistance = 2;
            move.dest = Destination.CARD;

            // Stopping 2 short of the middle enemy at z 4 gives z 2.
            Assert.Equal(new Vector3(0, 1, 2), BattleSceneUtil.GetMoveDest(move, attacker, middle, null, enemies));
            move.dest = Destination.ENEMY_CAMP_CENTER;
            // Stopping 2 short of z 5, halfway between the enemies' z of 4 and 6, gives z 3; x
            // stays at 0.
            Assert.Equal(new Vector3(0, 1, 3), BattleSceneUtil.GetMoveDest(move, attacker, middle, null, enemies));
        }

        [Fact]
        public void The_Lua_bridge_sends_the_battle_window_its_json()
        {
            List<string> sent = new List<string>();
            // Messages are captured as "name json" strings, in call order.
            MsgManager.SetMsgToLuaCbk((msg, json) => sent.Add(msg + " " + json));
            try
            {
                BsmHarness h = new BsmHarness();
                BSMCard boss = h.Card(21, false);
                BSMBuffBase buff = h.Add(boss, boss, EnumBSMBuffType.BSMBuffTypeShield, 100, 2, true);
                BattleSceneUtil.SetMaskAlpha(0.5f);
                BattleSceneUtil.SetBossHPProgressBar(0.25f, true, false);
                BattleSceneUtil.AddBossBuff(buff);
                BattleSceneUtil.SaveHaveSeenBossFloor(10101);
                BattleSceneUtil.HideCardBattleMain();
            }
            finally
            {
                // Cleared in finally so that a failing call does not leave the callback behind for
                // later tests.
                MsgManager.SetMsgToLuaCbk(null);
            }

            Assert.Equal("CardBattleMain:action_set_mask_alpha {\"alpha\":0.5}", sent[0]);
            Assert.Equal("CardBattleMain:action_set_blood_progress_bar {\"value\":0.25,\"need_tween\":true,\"need_shake\":false}", sent[1]);
            Assert.StartsWith("CardBattleMain:action_add_boss_buff {\"buff\":{\"buff_id\":", sent[2]);
            Assert.Contains("\"effect_id\":" + (int)EnumBSMBuffType.BSMBuffTypeShield + ",\"duration\":2,", sent[2]);
            Assert.Equal("CardBattleMain:action_save_have_seen_boss_floor {\"floor_id\":10101}", sent[3]);
            // A message with no data sends empty json, which leaves only the trailing space.
            Assert.Equal("CardBattleMain:action_hide_ui ", sent[4]);
        }

        /// <summary>
        /// One show with a move, a bullet step, a damage step and sounds, so every parsed section
        /// is exercised.
        /// </summary>
        private const string ShowJson = "{\"move\":{\"move_dest\":1,\"distance_from_dest\":1.5,\"move_curve\":2}," +
            "\"bullet_sequence\":[{\"interval_time\":0.1,\"bullet\":{\"effect\":{\"name\":\"Eff_ball\",\"duration\":0.3," +
            "\"round_end_time\":0,\"feature_camera_round_end_time\":0,\"mount_point_name\":\"hand\",\"original_length\":0},\"move_dest\":2}}]," +
            "\"cast_effect\":null,\"move_effect\":null,\"attack_effect\":null,\"damage_sequence\":[{\"interval_time\":0.2," +
            "\"damage\":{\"effect\":null,\"target\":1,\"damage_interval\":[0.1,0.2]}}],\"cast_sound_effect\":\"cast\"," +
            "\"cast_maximum_sound\":\"max\",\"hit_sound\":\"hit\",\"feature_camera\":\"fc\",\"feature_camera_time\":[0.5]," +
            "\"close_action_complete_delay\":0.25,\"before_play_skill_delay\":0,\"is_focus\":true}";

        [Fact]
        public void A_skill_show_reads_its_json_writes_it_back_and_clones_deeply()
        {
            SkillShow show = new SkillShow();
            Assert.True(show.TryParse(new JSONObject(ShowJson)));
            // move_dest 1 reads as ENEMY_CAMP_CENTER, and move_curve 2 as InCubic.
            Assert.Equal(Destination.ENEMY_CAMP_CENTER, show.move.dest);
            Assert.Equal(EnumMoveCurve.InCubic, show.move.move_curve);
            Assert.Equal(BulletMoveDest.ENEMY_CAMP_CENTER, show.bulletList[0][0].bullet.move_dest);
            Assert.Equal("hand", show.bulletList[0][0].bullet.effect.mount_point_name);
            Assert.Equal(new List<float> { 0.1f, 0.2f }, show.play_attack_effect_info_list[0].attack_effect_info.damage_interval_list);
            Assert.Equal("hit", show.hit_sound);

            SkillShow again = new SkillShow();
            // The written text parses back into identical text.
            Assert.True(again.TryParse(new JSONObject(show.ToString())));
            Assert.Equal(show.ToString(), again.ToString());

            // The clone must not share the bullet effect, the interval list or the move with the
            // original.
            SkillShow copy = show.Clone();
            copy.bulletList[0][0].bullet.effect.fileName = "Eff_other";
            copy.play_attack_effect_info_list[0].attack_effect_info.damage_interval_list.Add(1f);
            copy.move.destFrontDistance = 9;
            // The copy differs only by the three edits, and the original is then checked as
            // untouched.
            Assert.Equal(show.ToString().Replace("Eff_ball", "Eff_other").Replace("1.5", "9").Replace("[0.1,0.2]", "[0.1,0.2,1]"), copy.ToString());
            Assert.Equal("Eff_ball", show.bulletList[0][0].bullet.effect.fileName);
            Assert.Equal(2, show.play_attack_effect_info_list[0].attack_effect_info.damage_interval_list.Count);
        }

        [Fact]
        public void HudTextControl_floats_a_text_over_its_parent_once_set_up()
        {
            Transform parent = new GameObject("head").transform;
            HudTextControl.InitHudText(parent, new Vector2(3, 4));
            // A second setup on the same parent adds no second child.
            HudTextControl.InitHudText(parent, new Vector2(3, 4));
            Assert.Equal(1, parent.childCount);
            // The offset becomes the local position of the target child.
            Assert.Equal(new Vector3(3, 4, 0), Util.GetTrans(parent, "target").localPosition);

            // Shows the text on the parent set up above.
            HudTextControl.ShowHudTest("+50", Color.green, null, 18);
            UILabel label = Util.GetTrans(parent, "hudtext").GetComponentInChildren<UILabel>();
            Assert.Equal("+50", label.text);
            Assert.Equal(Color.green, label.color);
            Assert.Equal(18, label.fontSize);
        }
    }
}
