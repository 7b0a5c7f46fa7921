/*
 * Loads the per-floor level display settings once, on the first lookup. The loaded JSON object is
 * keyed by floor id text. Each value is parsed into a list of FloorLevelConfig through
 * BaseDataUtil.TryParse, which calls FloorLevelConfig.TryParse for the fields. The static
 * dictionary then answers every later lookup.
 */
using System.Collections.Generic;
using UnityEngine;

// The display settings of each dungeon floor's levels, from Resources "Config/dungeon_floor_config":
// { "<floor id>": [ { level config }, ... ] }. Floors 110 (story) and 10101 are the defaults that BattleStateManager
// falls back to.
public class DungeonConfigModel
{
    /// <summary>
    /// Filled once and never cleared, so later lookups reuse the first load for as long as the
    /// static field lives.
    /// </summary>
    private static Dictionary<int, List<FloorLevelConfig>> m_floor_dic;

    // null for a floor the config lacks
    public static List<FloorLevelConfig> GetFloorConfigById(int floor_id)
    {
        if (m_floor_dic == null)
        {
            m_floor_dic = new Dictionary<int, List<FloorLevelConfig>>();
            TextAsset ta = Resources.Load<TextAsset>("Config/dungeon_floor_config");
            // A missing resource gives an empty object, so the cache is still built, empty, and
            // every lookup returns null without reloading.
            JSONObject json = ta == null ? new JSONObject(JSONObject.Type.OBJECT) : new JSONObject(ta.text);
            for (int i = 0; i < json.keys_count; i++)
            {
                List<FloorLevelConfig> level_list;
                BaseDataUtil.TryParse(json[json.keys_at(i)], out level_list);
                // A key such as "110" becomes floor 110. A non-numeric key makes int.Parse throw
                // mid-load, leaving m_floor_dic non-null and only partly filled.
                m_floor_dic[int.Parse(json.keys_at(i))] = level_list;
            }
        }
        List<FloorLevelConfig> list;
        return m_floor_dic.TryGetValue(floor_id, out list) ? list : null;
    }
}

public class FloorLevelConfig : BaseData
{
    public float scene_rotation_y;
    public string animator_enter_camera_name;
    public string boss_enter_camera;
    public float feature_camera_rate;
    public float card_brightness;

    public bool TryParse(JSONObject json)
    {
        scene_rotation_y = json["scene_rotation_y"].AsFloat();
        animator_enter_camera_name = json["animator_enter_camera_name"].AsString();
        // Only boss_enter_camera is optional and stays null when absent; the other fields are read
        // without a HasField check.
        boss_enter_camera = json.HasField("boss_enter_camera") ? json["boss_enter_camera"].AsString() : null;
        feature_camera_rate = json["feature_camera_rate"].AsFloat();
        card_brightness = json["card_brightness"].AsFloat();
        // Always reports success: none of the reads above signals a bad or missing field.
        return true;
    }
}
