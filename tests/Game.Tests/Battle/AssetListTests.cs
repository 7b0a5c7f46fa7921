using game_main;
using Xunit;

namespace Game.Tests.Battle
{
    // The asset lists Lua asks TelnoNex for before a battle (to download or preload them).
    [Collection("BSM")]
    public class AssetListTests
    {
        [Fact]
        public void Asset_lists_hold_the_floor_scene_card_models_skill_effects_and_sounds()
        {
            BattleTables.Load();
            // Every expected path below carries the "high" resource level set up here.
            ResMgr.InitResourceLevel();
            // Strike: a pvp-suffixed attack effect (its model drops the suffix), the hit Eff_hit, a cast sound;
            // Blast: a cast effect, Eff_hit, a cast sound; Hush: no show.
            op_skill_show shows = new op_skill_show();
            op_skill_show.SkillShow strike = BattleTables.Show(BattleTables.Strike, BattleTables.Damage(0, 0.1f, 0.1f));
            strike.attack_effect = BattleTables.Effect("SkillEff_101_1", 1f);
            strike.cast_sound_effect = "sfx_strike";
            op_skill_show.SkillShow blast = BattleTables.Show(BattleTables.Blast, BattleTables.Damage(1, 0f, 0.1f));
            blast.cast_effect = BattleTables.Effect("SkillEff_102", 1f);
            blast.cast_sound_effect = "sfx_blast";
            shows.list.Add(strike);
            shows.list.Add(blast);
            // Registered so the skill lookups see the shows of Strike and Blast.
            BattleTables.Add("op_skill_show", shows);
            // Shaman as a card of type 6 (a[5]), shown on its own model m_<a[1]>; the others on dragon_<a[0]>
            // (the next Load reads the cards afresh).
            GameData.GetCardByID(BattleTables.Shaman).a[5] = 6;

            int[] skills = { BattleTables.Strike, BattleTables.Blast, BattleTables.Hush };
            // The order is the floor scene, the card models in the given order, then each skill's
            // effects in skill order. Eff_hit appears once per skill that uses it, and Hush adds
            // nothing.
            Assert.Equal(new[]
            {
                "3dui/high/scene/bt_forest",
                "3dui/high/character_hy/dragon_1001", "3dui/high/character_hy/m_2002",
                "3dui/high/effects/SkillEff_101", "3dui/high/effects/Eff_hit",
                "3dui/high/effects/SkillEff_102", "3dui/high/effects/Eff_hit",
            }, TelnoNex.GetDungeonAssetById(10101, new[] { BattleTables.Knight, BattleTables.Goblin, BattleTables.Shaman }, skills));
            // Only cast sounds, in skill order, under "music/". Hush has no show and so no sound.
            Assert.Equal(new[] { "music/sfx_strike", "music/sfx_blast" }, TelnoNex.GetDungeonMusicAssetById(skills));
            // a card's lists: its skills' effects without repeats; its skills' cast sounds
            Assert.Equal(new[]
            {
                "3dui%high%effects%SkillEff_101.assetbundle", "3dui%high%effects%Eff_hit.assetbundle",
                "3dui%high%effects%SkillEff_102.assetbundle",
            }, TelnoNex.GetCardSkillEffAssetListById(BattleTables.Knight));
            // Bundle names turn "/" into "%" and add ".assetbundle". Sound bundles sit under
            // "music%option_music%".
            Assert.Equal(new[] { "music%option_music%sfx_strike.assetbundle", "music%option_music%sfx_blast.assetbundle" },
                TelnoNex.GetCardSkillMusicAssetListById(BattleTables.Knight));
        }
    }
}
