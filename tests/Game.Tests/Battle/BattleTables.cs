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
        public const int Strike = 101;   // 100% attack on the target
        public const int Blast = 102;    // 500% attack on the enemy camp, cd 2
        public const int Hush = 103;     // 100% attack and a 2-round silence that ignores resistance, cd 9
        public const int Knight = 1001;  // Strike, Blast
        public const int Goblin = 2001;  // Strike
        public const int Shaman = 2002;  // Strike, Hush

        public static void Load()
        {
            BinDatabase.Init();
            Database.Init();
            GameData.Init();
            DocmData.Init();

            game_card_skill skills = new game_card_skill();
            skills.list.Add(Skill(Strike, 0, Segment(0, 10000)));
            skills.list.Add(Skill(Blast, 2, Segment(1, 50000)));
            game_card_skill.CardSkill.Effect hush = Segment(0, 10000);
            hush.e.Add(Nums((int)EnumBSMBuffType.BSMBuffTypeSilence, 0, 2, 10000, (int)EnumBSMTargetType.Target,
                (int)BSMEffectTriggerCondition.SkillUsed, 0, 0, 0, 1));
            skills.list.Add(Skill(Hush, 9, hush));

            game_card_dob cards = new game_card_dob();
            cards.list.Add(Card(Knight, Strike, Blast));
            cards.list.Add(Card(Goblin, Strike));
            cards.list.Add(Card(Shaman, Strike, Hush));

            Add("game_card_skill", skills);
            Add("game_card_dob", cards);
            Add("doc_skill_effect", new doc_main.doc_skill_effect());
            GameData.GetCardByID(Knight);
            GameData.GetCardSkillByID(Strike);
            DocmData.GetSkillEffectNameById(0);
        }

        private static void Add<T>(string name, T table)
        {
            MemoryStream ms = new MemoryStream();
            ProtoBuf.Serializer.Serialize(ms, table);
            BinDatabase.AddTable(name, 0, ms.ToArray());
        }

        private static game_card_skill.CardSkill Skill(int id, int max_cd, game_card_skill.CardSkill.Effect segment)
        {
            game_card_skill.CardSkill skill = new game_card_skill.CardSkill();
            skill.id = id;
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
            card.a.AddRange(new int[] { id, id, 0 });
            foreach (int skill in skills)
            {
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
        public bool skip_show = true;
        public string players = "";
        public List<string> levels = new List<string>();
        public string extra = "";

        // "a": [id, type, rank, _, scale%, boss, hp, atk, def, speed, crit, crit hurt, hit, resist, star]
        public static string Card(int id, int type, int hp, int atk, int speed, string newhand_cd = null)
        {
            string card = "{\"a\":[" + id + "," + type + ",1,0,100,0," + hp + "," + atk + ",0," + speed + ",0,0,0,0,1]";
            return newhand_cd == null ? card + "}" : card + ",\"newhand\":{\"cd\":[" + newhand_cd + "]}}";
        }

        public override string ToString()
        {
            return "{\"dungeon_id\":1,\"floor_id\":10101,\"floor_index\":1,\"battle_type\":0,\"monster_nest_id\":0," +
                "\"monster_nest_lv\":0,\"monster_nest_type\":0,\"is_simulate\":false,\"level_count\":" + levels.Count +
                ",\"is_skip_show\":" + (skip_show ? "true" : "false") + ",\"random_seed\":" + seed +
                ",\"is_floor_need_protect\":false,\"is_video\":false,\"is_win_in_video\":false,\"player_max_num\":5," +
                "\"display_setting\":null,\"challenge_task\":[],\"players_enemies\":{\"players\":[" + players +
                "],\"enemies\":[[" + string.Join("],[", levels) + "]]}" + extra + "}";
        }

        public BSMDungeonInfo Run()
        {
            BattleTables.Load();
            BattleStateManager.GetInstance().StartCopy(ToString());
            return BattleStateManager.GetInstance().DungeonInfo;
        }
    }

    // The card battle scene that a displayed battle (no skip-show) loads into: CardBattle_scene with its camera,
    // scene root and script container, and the level scene "scene_1" waiting in the pool.
    public static class BattleScene
    {
        public static void Build()
        {
            PlayerLoop.Reset();
            GameObject root = new GameObject("CardBattle_scene");
            GameObject cam = new GameObject("UICamera");
            cam.transform.SetParent(root.transform);
            cam.AddComponent<Camera>();
            cam.AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
            cam.AddComponent<Animator>();
            cam.AddComponent<BattleCamAnimatorCtl>();
            new GameObject("scene_root").transform.SetParent(root.transform);
            GameObject scripts = new GameObject("ScriptContainer");
            scripts.transform.SetParent(root.transform);
            scripts.AddComponent<BattleDisplayManager>();
            scripts.AddComponent<DropManager>();

            GameObject scene = new GameObject("scene_1");
            new GameObject("rotate_root").transform.SetParent(scene.transform);
            SimpleObjectPool.instance.AddToPool(scene);
            BattleStateManager.GetInstance().SceneNameList = new List<string> { "scene_1" };
        }
    }
}
