/*
 * Two cards are built on dragon models from ResMgr under m_root, each carrying a skill from
 * BattleTables. One card's UseSkill coroutine then runs frame by frame while the test watches for
 * the cast clip, the hit effect and the red tint on the target, and finally checks that the caster
 * returns to Idle and the tint fades.
 */
using System;
using System.Collections;
using Game.Tests.Battle;
using UnityEngine;
using Xunit;

namespace Game.Tests.SLG
{
    // The trial battle's cards on their models (ResMgr's dragons, the placeholder with the skill clips), showing skills
    // from the card battle's show tables (BattleTables).
    [Collection("BSM")]
    public class TrialBattleTests : IDisposable
    {
        readonly GameObject m_root;

        public TrialBattleTests()
        {
            PlayerLoop.Reset();
            Manager.Init();
            BattleTables.Load();
            m_root = new GameObject("trial_battle");
        }

        public void Dispose()
        {
            TestSupport.StopGame();
        }

        TrialBattleCardCtl Card(float x, int skill_id)
        {
            GameObject model = null;
            // model is used on the next line, so the load's callback has to run before LoadDragon
            // returns.
            ResMgr.LoadDragon("dragon_" + BattleTables.Model, (param, trans) => model = trans.gameObject, null, m_root, false);
            model.transform.position = new Vector3(x, 0, 0);
            TrialBattleCardCtl card = model.AddComponent<TrialBattleCardCtl>();
            card.card_info = new TrialBattleCardInfo { skill_1_id = skill_id, property = BSMCardProperty.Fire };
            return card;
        }

        /// <summary>
        /// Runs the nested routine to the end and then calls done, which lets the test see when
        /// UseSkill is over.
        /// </summary>
        static IEnumerator Then(IEnumerator routine, Action done)
        {
            yield return routine;
            done();
        }

        // Strike: the clip "1" fires Attack, the target is hit 0.1 s later (its effect) and its segment 0.1 s after that.
        [Fact]
        public void UseSkill_plays_the_skill_show_on_its_target_and_ends()
        {
            TrialBattleCardCtl knight = Card(0f, BattleTables.Strike);
            TrialBattleCardCtl goblin = Card(5f, BattleTables.Strike);
            PlayerLoop.Frame();
            Animator ani = knight.GetComponent<Animator>();
            Material goblin_skin = goblin.GetComponentInChildren<Renderer>().material;

            bool done = false, cast = false, red = false, hit_effect = false;
            knight.StartCoroutine(Then(knight.UseSkill(goblin), () => done = true));
            // At most 300 frames (10 s at 1/30 s); each flag is ORed in because the clip, tint and
            // effect are each seen only for a moment.
            for (int i = 0; i < 300 && !done; i++)
            {
                PlayerLoop.Frame();
                cast |= ani.GetCurrentAnimatorStateInfo(0).IsName("1");
                red |= goblin_skin.GetFloat("_SJ_red") == 0.3f;
                hit_effect |= goblin.transform.Find(BattleTables.HitEffect) != null;
            }

            Assert.True(done);
            Assert.True(cast);
            Assert.True(hit_effect);
            Assert.True(red);
            Assert.Contains(goblin.GetComponent<Animator>().parameters, p => p.name == "hitted");
            Assert.True(ani.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            // Half a second later the red tint is back at 0.
            PlayerLoop.Advance(0.5f);
            Assert.Equal(0f, goblin_skin.GetFloat("_SJ_red"));
        }
    }
}
