using System.Collections.Generic;
using System.IO;
using game_main;
using UnityEngine;

namespace Game.Tests.Battle
{
    // The static tables the battle reads (GameData cards and skills, DocmData effect names): a fresh table store
    // holding only them, read at once (GameData and DocmData keep them) before a test of the "BSM" collection runs
    // a rule. Columns as BSMCardModel reads them.
    public static class BattleTables
    {
        /// <summary>
        /// Skill factors are in ten-thousandths of the attacker's attack, so Strike's 10000 is 1x
        /// attack and Blast's 50000 is 5x.
        /// </summary>
        public const int Strike = 101;   // 100% attack on the target
        public const int Blast = 102;    // 500% attack on the enemy camp, cd 2
        public const int Hush = 103;     // 100% attack and a 2-round silence that ignores resistance, cd 9
        public const int Knight = 1001;  // Strike, Blast
        public const int Goblin = 2001;  // Strike
        public const int Shaman = 2002;  // Strike, Hush

        public static void Load()
        {
            // The stores are set up fresh first, so the tables added below are the only ones they
            // hold.
            BinDatabase.Init();
            Database.Init();
            GameData.Init();
            DocmData.Init();

            game_card_skill skills = new game_card_skill();
            skills.list.Add(Skill(Strike, 0, Segment(0, 10000)));
            // Target type 1 hits the enemy camp; 50000 / 10000 = 5, the 500% of Blast's
            // description.
            skills.list.Add(Skill(Blast, 2, Segment(1, 50000)));
            game_card_skill.CardSkill.Effect hush = Segment(0, 10000);
            // The silence sits on Hush's only attack segment, so it comes with the same 100% hit
            // rather than as a second segment.
            hush.e.Add(Nums((int)EnumBSMBuffType.BSMBuffTypeSilence, 0, 2, 10000, (int)EnumBSMTargetType.Target,
                (int)BSMEffectTriggerCondition.SkillUsed, 0, 0, 0, 1));
            skills.list.Add(Skill(Hush, 9, hush));

            game_card_dob cards = new game_card_dob();
            cards.list.Add(Card(Knight, Strike, Blast));
            cards.list.Add(Card(Goblin, Strike));
            cards.list.Add(Card(Shaman, Strike, Hush));

            // Each table is stored under the name GameData or DocmData reads it by, so a misspelt
            // name leaves that table missing.
            Add("game_card_skill", skills);
            Add("game_card_dob", cards);
            Add("doc_skill_effect", new doc_main.doc_skill_effect());
            // the other tables that a displayed battle preloads (GameData/DocmData.PreLoad), empty
            Add("game_skill_effect", new game_skill_effect());
            Add("game_battle_const", new game_battle_const());
            Add("game_card_ability_new", new game_card_ability_new());
            Add("doc_card", new doc_main.doc_card());
            Add("doc_card_skill", new doc_main.doc_card_skill());
            AddShowTables();
            // One read from each table makes GameData and DocmData load and keep it now, while the
            // store holds these rows.
            GameData.GetCardByID(Knight);
            GameData.GetCardSkillByID(Strike);
            DocmData.GetSkillEffectNameById(0);
        }

        /// <summary>
        /// The same value as Knight, but used as the model column of every card, not as a card id.
        /// </summary>
        public const int Model = 1001;           // every card shows on the model dragon_1001
        public const int DefaultShow = 1013;     // the show of a skill without one
        public const string Scene = "bt_forest_01";
        public const string HitEffect = "Eff_hit";

        // Skill shows: Strike hits its target 0.1 s after the attack, its segment 0.1 s later; Blast shoots a bullet
        // at each enemy, which flies 0.2 s, then hits the camp; Hush has no show (the default one plays). Every general and default
        // effect is Eff_hit. Floor 10101 is fought in bt_forest_01.
        private static void AddShowTables()
        {
            op_skill_show shows = new op_skill_show();
            // Strike hits at 0.1 s and its segment lands at 0.1 + 0.1 = 0.2 s.
            shows.list.Add(Show(Strike, Damage(0, 0.1f, 0.1f)));
            // Target 1 is the camp, with no wait before the hit.
            op_skill_show.SkillShow blast = Show(Blast, Damage(1, 0f, 0.1f));
            op_skill_show.SkillShow.ShootBulletInfo shot = new op_skill_show.SkillShow.ShootBulletInfo();
            shot.interval_time = 0.1f;
            shot.bullet = new op_skill_show.SkillShow.ShootBulletInfo.Bullet();
            // The bullet effect's 0.2 s is the flight time before the camp is hit.
            shot.bullet.effect = Effect(HitEffect, 0.2f);
            shot.bullet.move_dest = (int)BulletMoveDest.ENEMY_CAMP_EVERYONE;
            blast.bullet_sequence.Add(shot);
            shows.list.Add(blast);
            // Hush has no show row, so this default row is the one played for it.
            shows.list.Add(Show(DefaultShow, Damage(0, 0.1f, 0.1f)));
            Add("op_skill_show", shows);

            op_general_effect effects = new op_general_effect();
            // One row per BDGeneralEffectId value, so a lookup by any of those ids finds Eff_hit.
            foreach (int id in System.Enum.GetValues(typeof(BDGeneralEffectId)))
            {
                effects.list.Add(Effect(HitEffect, 0.5f, id));
            }
            Add("op_general_effect", effects);
            op_general_effect defaults = new op_general_effect();
            for (int id = 1; id <= 7; id++)
            {
                defaults.list.Add(Effect(HitEffect, 0.5f, id));
            }
            Add("op_default_skill_effect", defaults);

            op_dungeon_scene scenes = new op_dungeon_scene();
            // Floor 10101 is BattleInput's default floor_id.
            scenes.list.Add(new op_dungeon_scene.DungeonScene { id = 10101 });
            scenes.list[0].scene_list.Add(Scene);
            scenes.list.Add(new op_dungeon_scene.DungeonScene { id = 10102 });    // a floor without a display config
            scenes.list[1].scene_list.Add(Scene);
            Add("op_dungeon_scene", scenes);
        }

        internal static op_skill_show.SkillShow Show(int skill_id, op_skill_show.SkillShow.PlayAttackEffectInfo damage)
        {
            op_skill_show.SkillShow show = new op_skill_show.SkillShow();
            // Show ids are strings, so skill 101 is stored as "101".
            show.id = skill_id.ToString();
            show.damage_sequence.Add(damage);
            return show;
        }

        // A hit on the target (0) or its camp (1) after the interval, its segments after the damage intervals.
        internal static op_skill_show.SkillShow.PlayAttackEffectInfo Damage(int target, float interval, params float[] damage_intervals)
        {
            op_skill_show.SkillShow.PlayAttackEffectInfo info = new op_skill_show.SkillShow.PlayAttackEffectInfo();
            info.interval_time = interval;
            info.damage = new op_skill_show.SkillShow.PlayAttackEffectInfo.AttackEffectInfo();
            info.damage.effect = Effect(HitEffect, 0.3f);
            info.damage.target = target;
            info.damage.damage_interval.AddRange(damage_intervals);
            return info;
        }

        internal static game_main.EffectInfo Effect(string name, float duration, int id = 0)
        {
            game_main.EffectInfo effect = new game_main.EffectInfo();
            effect.id = id;
            effect.name = name;
            effect.duration = duration;
            return effect;
        }

        /// <summary>
        /// The table is stored as its protobuf bytes, so it is read the same way as any other
        /// binary table.
        /// </summary>
        internal static void Add<T>(string name, T table)
        {
            MemoryStream ms = new MemoryStream();
            ProtoBuf.Serializer.Serialize(ms, table);
            BinDatabase.AddTable(name, 0, ms.ToArray());
        }

        private static game_card_skill.CardSkill Skill(int id, int max_cd, game_card_skill.CardSkill.Effect segment)
        {
            game_card_skill.CardSkill skill = new game_card_skill.CardSkill();
            skill.id = id;
            // Columns: skill type, max cd, target camp, 0. The cd is the second column, so Blast's
            // 2 and Hush's 9 land there.
            skill.a.AddRange(new int[] { (int)EnumBSMSkillType.NormalAttack, max_cd, (int)EnumBSMTargetCamp.Enemy, 0 });
            skill.n.Add(segment);
            return skill;
        }

        // An attack segment on the target type, by the attacker's attack times factor (ten-thousandths).
        private static game_card_skill.CardSkill.Effect Segment(int target_type, int factor)
        {
            game_card_skill.CardSkill.Effect segment = new game_card_skill.CardSkill.Effect();
            segment.t = (int)EnumBSMDamageType.Attack;
            segment.d = new game_card_skill.CardSkill.Effect.Defend();
            segment.d.a0 = target_type;
            segment.d.a1.Add(Nums((int)EnumBSMDamageCalculateMode.OneselfAttack, factor));
            return segment;
        }

        private static game_card_dob.Card Card(int id, params int[] skills)
        {
            game_card_dob.Card card = new game_card_dob.Card();
            card.id = id;
            // The model column is always Model (1001) and the second column is the card's own id.
            card.a.AddRange(new int[] { Model, id, 0, 0, 0, 0 });
            foreach (int skill in skills)
            {
                // Each skill is listed as a [skill id, 1] pair, in the order given.
                card.s.Add(Nums(skill, 1));
            }
            return card;
        }

        private static game_main.Game.NumList Nums(params int[] values)
        {
            game_main.Game.NumList nums = new game_main.Game.NumList();
            nums.list.AddRange(values);
            return nums;
        }
    }

    // A battle input as Lua sends it to BattleStateManager.StartCopy, one level of enemies per list.
    public class BattleInput
    {
        public int seed = 1;
        public int floor_id = 10101;
        public bool skip_show = true;
        /// <summary>
        /// Card JSON, comma-joined, inserted raw between the players' brackets.
        /// </summary>
        public string players = "";
        /// <summary>
        /// Each level becomes one inner list: levels "A" and "B" give "enemies":[[A],[B]] and
        /// level_count 2; no levels gives [[]] with level_count 0.
        /// </summary>
        public List<string> levels = new List<string>();
        /// <summary>
        /// Appended raw after players_enemies, so a non-empty value has to start with a comma to
        /// keep the JSON valid.
        /// </summary>
        public string extra = "";
        /// <summary>
        /// Inserted raw, so the default gives "display_setting":null; a displayed battle uses
        /// Display.
        /// </summary>
        public string display = "null";

        // Display settings of a displayed battle at normal speed.
        public const string Display = "{\"battle_time_scale\":1,\"critical_strike_trigger_feature_camera\":false," +
            "\"enemy_attack_time\":1,\"feature_camera_time_scale\":1,\"enemy_move_time\":1,\"no_feature_camera\":false," +
            "\"round_interval\":0.2,\"camera_shake\":true,\"have_seen_boss\":false,\"mana_stone_drop_config_index\":0," +
            "\"silence_time_after_feature_camera\":1,\"max_silence_time_before_feature_camera\":3,\"is_has_speed_up_buff\":false," +
            "\"doc_label\":{\"1\":\"Crit\",\"4\":\"Heal\"},\"enable_realtime_shadow\":false,\"is_drop_mana_stone\":true," +
            "\"stay_time_before_attack\":100,\"is_use_new_sound\":false}";

        // "a": [id, type, rank, _, scale%, boss, hp, atk, def, speed, crit, crit hurt, hit, resist, star]
        public static string Card(int id, int type, int hp, int atk, int speed, string newhand_cd = null)
        {
            // Card(1001, 1, 500, 50, 10) gives {"a":[1001,1,1,0,100,0,500,50,0,10,0,0,0,0,1]}: hp
            // sits at index 6, atk at 7 and speed at 9.
            string card = "{\"a\":[" + id + "," + type + ",1,0,100,0," + hp + "," + atk + ",0," + speed + ",0,0,0,0,1]";
            // newhand_cd is inserted raw as the list's contents, so "0,2" gives
            // "newhand":{"cd":[0,2]}.
            return newhand_cd == null ? card + "}" : card + ",\"newhand\":{\"cd\":[" + newhand_cd + "]}}";
        }

        public override string ToString()
        {
            return "{\"dungeon_id\":1,\"floor_id\":" + floor_id + ",\"floor_index\":1,\"battle_type\":0,\"monster_nest_id\":0," +
                "\"monster_nest_lv\":0,\"monster_nest_type\":0,\"is_simulate\":false,\"level_count\":" + levels.Count +
                ",\"is_skip_show\":" + (skip_show ? "true" : "false") + ",\"random_seed\":" + seed +
                ",\"is_floor_need_protect\":false,\"is_video\":false,\"is_win_in_video\":false,\"player_max_num\":5," +
                "\"display_setting\":" + display + ",\"challenge_task\":[],\"players_enemies\":{\"players\":[" + players +
                "],\"enemies\":[[" + string.Join("],[", levels) + "]]}" + extra + "}";
        }

        public BSMDungeonInfo Run()
        {
            // The tables are loaded again on every run, so each battle starts from the same rows.
            BattleTables.Load();
            BattleStateManager.GetInstance().StartCopy(ToString());
            return BattleStateManager.GetInstance().DungeonInfo;
        }
    }

    // Lua's part before a displayed battle: it preloads the dungeon's assets and level scenes (into the pool) and
    // opens CardBattle_scene; ResMgr (Manager.Init) loads the placeholder scenes, models and effects.
    public static class BattleScene
    {
        // to_lua: what Lua is sent from here on (in place of the Lua manager that Manager.Init starts).
        public static void Open(BattleInput input, System.Action<string, string> to_lua = null)
        {
            PlayerLoop.Reset();
            Manager.Init();
            if (to_lua != null)
            {
                // Set after Manager.Init, so it replaces the Lua side that Init starts.
                MsgManager.SetMsgToLuaCbk(to_lua);
            }
            // The tables must be loaded before either preload reads the dungeon and skill data.
            BattleTables.Load();
            BattleStateManager.GetInstance().PreLoadDungeonAssets(input.ToString());
            BattleStateManager.GetInstance().PreloadBattleSceneAssets(input.ToString());
            GameObject scene = Object.Instantiate(Resources.Load<GameObject>("prefab/battle/CardBattle_scene"));
            // Unity appends "(Clone)" to an instantiated object's name; this gives it back the
            // prefab's name.
            scene.name = "CardBattle_scene";
        }

        public static void Close()
        {
            TestSupport.StopGame();
        }
    }
}
