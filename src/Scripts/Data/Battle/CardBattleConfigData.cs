using System.Collections.Generic;
using System.IO;

// The card battle's show tables, read from the table store (Database) when first asked: op_skill_show (the skill
// shows, by skill id) and op_dungeon_scene (the scenes of each floor).
public class CardBattleConfigData
{
    private static Dictionary<string, game_main.op_skill_show.SkillShow> m_skill_show_dic;
    private static Dictionary<int, List<string>> m_floor_scene_dic;

    // An awakened card shows its skills as a plain one does (a plain choice: the table has one show per skill).
    public static bool TryGetSkillShowById(int skill_id, bool is_awaken, out SkillShow show)
    {
        show = null;
        if (m_skill_show_dic == null)
        {
            game_main.op_skill_show table = Load<game_main.op_skill_show>("op_skill_show");
            if (table == null)
            {
                return false;
            }
            m_skill_show_dic = new Dictionary<string, game_main.op_skill_show.SkillShow>();
            foreach (game_main.op_skill_show.SkillShow item in table.list)
            {
                m_skill_show_dic[item.id] = item;
            }
        }
        game_main.op_skill_show.SkillShow data;
        if (!m_skill_show_dic.TryGetValue(skill_id.ToString(), out data))
        {
            return false;
        }
        show = new SkillShow();
        show.cast_sound_effect = data.cast_sound_effect;
        show.cast_effect = ToEffectInfo(data.cast_effect);
        show.move_effect = ToEffectInfo(data.move_effect);
        show.attack_effect = ToEffectInfo(data.attack_effect);
        show.play_attack_effect_info_list = new List<PlayAttackEffectInfo>();
        foreach (game_main.op_skill_show.SkillShow.PlayAttackEffectInfo item in data.damage_sequence)
        {
            PlayAttackEffectInfo info = new PlayAttackEffectInfo();
            info.attack_effect_info = new AttackEffectInfo();
            info.attack_effect_info.effect = item.damage == null ? null : ToEffectInfo(item.damage.effect);
            show.play_attack_effect_info_list.Add(info);
        }
        List<ShootBulletInfo> bullet_list = new List<ShootBulletInfo>();
        foreach (game_main.op_skill_show.SkillShow.ShootBulletInfo item in data.bullet_sequence)
        {
            ShootBulletInfo info = new ShootBulletInfo();
            info.bullet = new Bullet();
            info.bullet.effect = item.bullet == null ? null : ToEffectInfo(item.bullet.effect);
            bullet_list.Add(info);
        }
        show.bulletList = new List<List<ShootBulletInfo>>();
        show.bulletList.Add(bullet_list);
        return true;
    }

    // The floor's scene names by level; none for a floor the table lacks.
    public static List<string> GetFloorScenario(int floor_id)
    {
        if (m_floor_scene_dic == null)
        {
            game_main.op_dungeon_scene table = Load<game_main.op_dungeon_scene>("op_dungeon_scene");
            if (table == null)
            {
                return new List<string>();
            }
            m_floor_scene_dic = new Dictionary<int, List<string>>();
            foreach (game_main.op_dungeon_scene.DungeonScene item in table.list)
            {
                m_floor_scene_dic[item.id] = item.scene_list;
            }
        }
        List<string> scene_list;
        return m_floor_scene_dic.TryGetValue(floor_id, out scene_list) ? new List<string>(scene_list) : new List<string>();
    }

    private static EffectInfo ToEffectInfo(game_main.EffectInfo data)
    {
        if (data == null)
        {
            return null;
        }
        EffectInfo info = new EffectInfo();
        info.fileName = data.name;
        return info;
    }

    private static T Load<T>(string table_name) where T : class, ProtoBuf.IExtensible
    {
        TableItem tbl = Database.GetTable(table_name);
        if (tbl.m_data == null)
        {
            return null;
        }
        using (MemoryStream ms = new MemoryStream(tbl.m_data))
        {
            return ProtoBuf.Serializer.Deserialize<T>(ms);
        }
    }
}
