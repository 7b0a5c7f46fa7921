/*
 * The input parser, the config reader, the animation-event relay and the trial camera's viewport,
 * each tested on its own without the battle scene. The constructor only resets PlayerLoop; the
 * config test loads the tables itself, and the other tests build the objects they need.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.SLG
{
    // The battle input and op_slg_config readers, the animation event relay and the trial battle's viewport.
    [Collection("Engine")]
    public class SLGUtilTests
    {
        public SLGUtilTests()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void BattleInputIsParsedAndSwitchesToTheSkillReleasedEnd()
        {
            // Parses the input that has both a wall and cards.
            SLGBattleInput input = SLGBattleUtil.ParseSLGBattleInput(SLGTables.Input(true, true));

            Assert.True(input.has_wall);
            Assert.Equal(new[] { TroopType.Infantry, TroopType.Archer }, input.defender_begin.Select(t => t.m_type));
            Assert.Equal(2000, input.attacker_begin_total_num);
            Assert.Equal(800, input.attacker_end_total_num);
            // wait_show_battle_result is not in the JSON, so its value of 2 comes from the parser.
            Assert.Equal(2f, input.wait_show_battle_result);
            Assert.Equal(10142, input.attaker_card_list[0].TypeId);
            Assert.True(input.IsAttackerWin);
            Assert.Equal(600, input.DefenderEndTotalNum);
            // Gap 400 = normal defender end 600 minus the skill-released end 200.
            Assert.Equal(400, input.DefenderTwoResultGap);

            // After the switch the defender's end is the skill-released list, and the winner stays
            // the same.
            input.ChangeToSkillReleasedResult();
            Assert.Equal(200, input.DefenderEndTotalNum);
            Assert.Equal(100, input.DefenderEnd[0].m_num);
            Assert.True(input.IsAttackerWin);
        }

        [Fact]
        public void ConfigIsReadFromItsTableAndNamesTheCardSkillEffects()
        {
            SLGTables.Load();
            SLGBattleConst config = SLGBattleUtil.ReadConfig();

            Assert.Equal(0.8f, config.troop_die_ratio);
            Assert.Equal(new Vector3(0, 0, -8), config.formation_config_dict[TroopType.Archer].m_center_list[0]);
            Assert.Equal(4, config.template_list[0][0].m_model_num_dict[TroopType.Archer]);
            Assert.Equal(new List<int> { 3, 5 }, config.general_enhance_troop_morale_time[0]);
            Assert.Equal(new Vector3(-6, 0, -4), config.AttackerGeneralPosition[0]);
            // a card without an entry acts like the default card 10142
            Assert.Equal(1005, config.slg_card_config.GetCardAIInfo(20001).BigMove.SkillEffect.m_type);
            // Card 10142's skill effects need these two assets, in this order.
            Assert.Equal(new[] { "SLG/slg_effect", "SLG/slg_projectile" }, SLGBattleUtil.GetSLGCardSkillEffectAssetList(new[] { 10142 }));
        }

        [Fact]
        public void AnimationEventsGoOutAsTheRegisteredMessageWithTheAnimatorId()
        {
            GameObject model = new GameObject("dragon_10142");
            Animator animator = model.AddComponent<Animator>();
            SLGAnimationEvent relay = model.AddComponent<SLGAnimationEvent>();
            Heard heard = new Heard("SLGAICard:action_anim_event");

            // Sent before RegisterEvent, this Attack reaches no one, so only three events are
            // heard.
            relay.Attack();
            relay.RegisterEvent("SLGAICard", "action_anim_event");
            relay.Attack();
            relay.CastMaximum();
            relay.PlayCastEffect();
            // Stops listening before the assertions run.
            heard.Dispose();

            Assert.Equal(new[] { "Attack", "CastMaximum", "PlayCastEffect" }, heard.Got.Select(p => (string)p["event_name"]));
            // Each message carries the Animator's GetHashCode as animator_id.
            Assert.All(heard.Got, p => Assert.Equal(animator.GetHashCode(), (int)p["animator_id"]));
        }

        [Fact]
        public void TrialBattleCameraTakesItsViewportOnAwake()
        {
            Camera ui = new GameObject("UICamera").AddComponent<Camera>();
            ui.orthographic = true;
            ui.orthographicSize = 1f;
            // An orthographic size of 1 makes the UI camera's view 2 units high and aspect × 2
            // wide, so half_width is a quarter of the full width; with height ±0.5 the corners
            // cover the middle half each way, giving a rect of x 0.25, y 0.25, width 0.5, height
            // 0.5.
            float half_width = (float)Screen.width / Screen.height * 0.5f;
            Transform top_left = new GameObject("top_left").transform;
            top_left.position = new Vector3(-half_width, 0.5f, 1f);
            Transform bottom_right = new GameObject("bottom_right").transform;
            bottom_right.position = new Vector3(half_width, -0.5f, 1f);

            GameObject trial = new GameObject("trial_camera");
            Camera camera = trial.AddComponent<Camera>();
            LYViewport viewport = trial.AddComponent<LYViewport>();
            viewport.sourceCamera = ui;
            viewport.topLeft = top_left;
            viewport.bottomRight = bottom_right;
            // Added last, once the viewport's fields are set; the rect is checked with no frame in
            // between.
            trial.AddComponent<TrialBattleLYViewPortInit>();

            Assert.Equal(0.25f, camera.rect.x, 4);
            Assert.Equal(0.25f, camera.rect.y, 4);
            Assert.Equal(0.5f, camera.rect.width, 4);
            Assert.Equal(0.5f, camera.rect.height, 4);
        }
    }
}
