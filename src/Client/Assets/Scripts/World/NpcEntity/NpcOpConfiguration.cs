/*
 * Holds the NPC settings that come from the game data; NpcMgr.Init passes them with the client's
 * own settings to NpcConfiguration.SetNpcConfiguration, and being Serializable, they can be filled
 * from serialized data.
 */
using System;
using System.Collections.Generic;

// The NPC settings from the game data (speeds in 1/10000, [min, max] ranges, cumulative state rates).
[Serializable]
public class NpcOpConfiguration
{
    public int dragon_walk_speed;
    public List<float> dragon_state_rate;
    public List<float> dragon_walk_time_scale;
    public List<float> dragon_stand_time_scale;
    public List<int> dragon_special_repeat_times;
    public List<float> dragon_sleep_time_scale;
    public List<int> dragon_fly_num;
    public int max_login_castle_dragon_fly_num;

    public List<float> human_state_rate;
    public List<float> human_walk_time_scale;
    public List<float> human_stand_time_scale;
    public List<int> human_special_repeat_times;
    public float human_tips_last_time_scale;
    public int human_tips_max_times;
    public float human_no_tips_last_time_scale;
}
