/*
 * Turns the protobuf show tables from Database into battle model objects. Table deserializes a
 * table's bytes and builds a lookup with the given lambda. It caches the result in m_table_dic
 * together with the byte array it came from. A later call rebuilds the lookup only when Database
 * hands back a different array. The PreLoad methods just fill that cache. The public getters read
 * from it and copy or convert entries, so callers never hold the cached protobuf objects.
 */
using System;
using System.Collections.Generic;
using System.IO;

// The card battle's show tables, read from the table store (Database) when first asked, and again when the store
// holds new bytes: op_skill_show (the skill shows, by skill id), op_dungeon_scene (the scenes of each floor),
// op_general_effect and op_default_skill_effect (effects by id).
public class CardBattleConfigData
{
    /// <summary>
    /// Maps a table name to its source bytes and its built lookup, stored as object and cast back
    /// in Table.
    /// </summary>
    private static Dictionary<string, KeyValuePair<byte[], object>> m_table_dic = new Dictionary<string, KeyValuePair<byte[], object>>();

    public static void PreLoadSkillShow()
    {
        SkillShowDic();
    }

    public static void PreLoadGeneralEffect()
    {
        EffectDic("op_general_effect");
    }

    public static void PreLoadDefaultEffect()
    {
        EffectDic("op_default_skill_effect");
    }

    // An awakened card shows its skills as a plain one does (a plain choice: the table has one show per skill).
    // A fresh copy each time: callers set its skillId and trigger.
    public static bool TryGetSkillShowById(int skill_id, bool is_awaken, out SkillShow show)
    {
        // show stays null whenever false is returned.
        show = null;
        Dictionary<string, game_main.op_skill_show.SkillShow> dic = SkillShowDic();
        game_main.op_skill_show.SkillShow data;
        // Ids are keyed as strings, so skill 1001 is looked up as "1001"; a missing table and a
        // missing id both return false.
        if (dic == null || !dic.TryGetValue(skill_id.ToString(), out data))
        {
            return false;
        }
        show = new SkillShow();
        // With no move data, show.move stays null.
        if (data.move != null)
        {
            show.move = new MoveInfo();
            show.move.dest = (Destination)data.move.move_dest;
            show.move.destFrontDistance = data.move.distance_from_dest;
            show.move.move_curve = (EnumMoveCurve)data.move.move_curve;
        }
        List<ShootBulletInfo> bullet_list = new List<ShootBulletInfo>();
        // All bullets go into a single group, so bulletList always has exactly one inner list.
        foreach (game_main.op_skill_show.SkillShow.ShootBulletInfo item in data.bullet_sequence)
        {
            ShootBulletInfo info = new ShootBulletInfo();
            info.shootTime = item.interval_time;
            // An entry without a bullet still adds a ShootBulletInfo, with bullet left null.
            if (item.bullet != null)
            {
                info.bullet = new Bullet();
                info.bullet.effect = ToEffectInfo(item.bullet.effect);
                info.bullet.move_dest = (BulletMoveDest)item.bullet.move_dest;
            }
            bullet_list.Add(info);
        }
        show.bulletList = new List<List<ShootBulletInfo>>();
        show.bulletList.Add(bullet_list);
        show.cast_effect = ToEffectInfo(data.cast_effect);
        show.move_effect = ToEffectInfo(data.move_effect);
        show.attack_effect = ToEffectInfo(data.attack_effect);
        show.play_attack_effect_info_list = new List<PlayAttackEffectInfo>();
        foreach (game_main.op_skill_show.SkillShow.PlayAttackEffectInfo item in data.damage_sequence)
        {
            PlayAttackEffectInfo info = new PlayAttackEffectInfo();
            info.play_time = item.interval_time;
            // attack_effect_info is always created; without damage data its effect and interval
            // list stay null and its target stays 0.
            info.attack_effect_info = new AttackEffectInfo();
            if (item.damage != null)
            {
                info.attack_effect_info.effect = ToEffectInfo(item.damage.effect);
                info.attack_effect_info.target = item.damage.target;
                // Copies the intervals so edits to the show cannot change the cached table data.
                info.attack_effect_info.damage_interval_list = new List<float>(item.damage.damage_interval);
            }
            show.play_attack_effect_info_list.Add(info);
        }
        show.cast_sound_effect = data.cast_sound_effect;
        show.feature_camera = data.feature_camera;
        // Copied for the same reason as the damage intervals.
        show.feature_camera_time = new List<float>(data.feature_camera_time);
        show.close_action_complete_delay = data.close_action_complete_delay;
        show.before_play_skill_delay = data.before_play_skill_delay;
        show.is_focus = data.is_focus;
        return true;
    }

    // The floor's scene names by level; none for a floor the table lacks.
    public static List<string> GetFloorScenario(int floor_id)
    {
        Dictionary<int, List<string>> dic = Table<game_main.op_dungeon_scene, Dictionary<int, List<string>>>("op_dungeon_scene", table =>
        {
            Dictionary<int, List<string>> d = new Dictionary<int, List<string>>();
            foreach (game_main.op_dungeon_scene.DungeonScene item in table.list)
            {
                // When a floor id appears twice, the later entry wins.
                d[item.id] = item.scene_list;
            }
            return d;
        });
        List<string> scene_list;
        // Returns a copy so callers may change it freely; a missing table or floor yields an empty
        // list, never null.
        return dic != null && dic.TryGetValue(floor_id, out scene_list) ? new List<string>(scene_list) : new List<string>();
    }

    // null for an id the table lacks
    public static EffectInfo GetGeneralEffectById(int id)
    {
        return GetEffect("op_general_effect", id);
    }

    public static EffectInfo GetDefaultEffectById(int id)
    {
        return GetEffect("op_default_skill_effect", id);
    }

    private static EffectInfo GetEffect(string table_name, int id)
    {
        Dictionary<int, game_main.EffectInfo> dic = EffectDic(table_name);
        game_main.EffectInfo data;
        // ToEffectInfo builds a new object on each call, so each caller gets its own copy.
        return dic != null && dic.TryGetValue(id, out data) ? ToEffectInfo(data) : null;
    }

    private static Dictionary<int, game_main.EffectInfo> EffectDic(string table_name)
    {
        // Both effect tables are read with op_general_effect's layout, but each is cached under
        // its own name.
        return Table<game_main.op_general_effect, Dictionary<int, game_main.EffectInfo>>(table_name, table =>
        {
            Dictionary<int, game_main.EffectInfo> d = new Dictionary<int, game_main.EffectInfo>();
            foreach (game_main.EffectInfo item in table.list)
            {
                d[item.id] = item;
            }
            return d;
        });
    }

    private static Dictionary<string, game_main.op_skill_show.SkillShow> SkillShowDic()
    {
        return Table<game_main.op_skill_show, Dictionary<string, game_main.op_skill_show.SkillShow>>("op_skill_show", table =>
        {
            Dictionary<string, game_main.op_skill_show.SkillShow> d = new Dictionary<string, game_main.op_skill_show.SkillShow>();
            foreach (game_main.op_skill_show.SkillShow item in table.list)
            {
                // When a skill id appears twice, the later entry wins.
                d[item.id] = item;
            }
            return d;
        });
    }

    /// <summary>
    /// A null input gives null, which leaves that effect of a show unset.
    /// </summary>
    private static EffectInfo ToEffectInfo(game_main.EffectInfo data)
    {
        if (data == null)
        {
            return null;
        }
        EffectInfo info = new EffectInfo();
        info.fileName = data.name;
        info.duration = data.duration;
        info.round_end_time_point = data.round_end_time;
        info.feature_camera_round_end_time_point = data.feature_camera_round_end_time;
        info.mount_point_name = data.mount_point_name;
        info.original_length = data.original_length;
        return info;
    }

    // The table's lookup, built again when the store holds other bytes; null while the store lacks the table.
    private static D Table<T, D>(string table_name, Func<T, D> build) where T : class, ProtoBuf.IExtensible where D : class
    {
        TableItem tbl = Database.GetTable(table_name);
        // A table that Database holds without bytes gets no lookup, and each caller treats the
        // resulting null as not found.
        if (tbl.m_data == null)
        {
            return null;
        }
        KeyValuePair<byte[], object> cached;
        // The check compares array references, not contents: a new array with identical bytes
        // still triggers a rebuild.
        if (!m_table_dic.TryGetValue(table_name, out cached) || cached.Key != tbl.m_data)
        {
            using (MemoryStream ms = new MemoryStream(tbl.m_data))
            {
                // build runs only on a cache miss; its lookup is stored beside the exact array it
                // was built from.
                cached = new KeyValuePair<byte[], object>(tbl.m_data, build(ProtoBuf.Serializer.Deserialize<T>(ms)));
            }
            m_table_dic[table_name] = cached;
        }
        // The cast holds only while each table name is always asked for with the same lookup type,
        // as every caller here does.
        return (D)cached.Value;
    }
}
