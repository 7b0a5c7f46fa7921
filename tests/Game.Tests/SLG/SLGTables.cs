/*
 * Load prepares both databases and registers the op_slg_config bytes under that name, where
 * SLGBattleUtil.ReadConfig finds them; Input assembles a battle input JSON string by
 * concatenation, with the wall and the card lists as its only switches.
 */
using UnityEngine;

namespace Game.Tests.SLG
{
    // op_slg_config as the server sends it (the shipped Resources "Config/op_slg_config"), and a battle input as Lua sends it.
    public static class SLGTables
    {
        public static void Load()
        {
            // Both databases are initialised before the table is added, so each Load starts from a
            // fresh store.
            BinDatabase.Init();
            Database.Init();
            BinDatabase.AddTable("op_slg_config", 0, Resources.Load<TextAsset>("Config/op_slg_config").bytes);
        }

        // Infantry (category 0) and archers (1) on each side; the attacker wins; one general (card 10142) a side.
        public static string Input(bool has_wall, bool with_cards)
        {
            // When cards are used, both sides get the same one-card list; otherwise both lists are
            // empty arrays.
            string cards = with_cards ? "[{\"type_id\":10142,\"form_stage\":1}]" : "[]";
            // Attacker 1000 + 1000 drops to 400 + 400 = 800; defender 1000 + 1000 drops to 300 +
            // 300 = 600, or to 100 + 100 = 200 once the skills have been released.
            return "{\"attacker_card_type\":10142,\"defender_card_type\":10142,\"has_wall\":" + (has_wall ? "true" : "false") +
                ",\"is_real_battle\":true,\"attacker_attack\":1000,\"attacker_life\":1000,\"defender_attack\":1000,\"defender_life\":1000," +
                "\"attacker_general_captured\":false,\"defender_general_captured\":false,\"player_is_attacker\":true," +
                "\"is_user_can_release_skill\":true,\"low_level_slg_battle_character\":false,\"is_attacker_win\":true," +
                "\"attacker_troop_begin\":[" + Troop(0, 1, 1000) + "," + Troop(1, 2, 1000) + "]," +
                "\"attacker_troop_end\":[" + Troop(0, 1, 400) + "," + Troop(1, 2, 400) + "]," +
                "\"defender_troop_begin\":[" + Troop(0, 3, 1000) + "," + Troop(1, 4, 1000) + "]," +
                "\"defender_troop_end\":[" + Troop(0, 3, 300) + "," + Troop(1, 4, 300) + "]," +
                "\"defender_troop_end_skill_released\":[" + Troop(0, 3, 100) + "," + Troop(1, 4, 100) + "]," +
                "\"attacker_card_list\":" + cards + ",\"defender_card_list\":" + cards + "}";
        }

        static string Troop(int category, int id, int num)
        {
            // Every group gets tier 1; the ids 1 to 4 keep the four groups apart.
            return "{\"m_category\":" + category + ",\"m_id\":" + id + ",\"m_num\":" + num + ",\"m_tier\":1}";
        }
    }
}
