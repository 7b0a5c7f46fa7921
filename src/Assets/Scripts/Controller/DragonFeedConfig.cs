/*
 * Plain serializable data classes for dragon-feeding settings: an effect entry with a name,
 * duration and reuse flag, a named list of offset floats, and one config object. The config object
 * holds scalar tuning values, lists of both entry kinds and several float lists.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// [Serializable] marks each class for Unity's serializer, which handles public fields like these.
/// </summary>
[Serializable]
public class DragonFeedEffectInfo
{
	public string name;
	public float duration;
	public bool reusable;
}

[Serializable]
public class DragonHeadCenterOffset
{
	public string name;
	public List<float> offset;
}

[Serializable]
public class DragonFeedConfig
{
	public float uneatable_width;
	public float basket_distance;
	public float dragon_init_distance;
	public float food_create_offset_y;
	public int food_release_speed_divisor;
	public int food_release_speed_limit;
	public int wait_fed_interval_floor;
	public int wait_fed_interval_ceil;
	public float walk_speed;
	public float dragon_head_half_size;
	public float dragon_eat_food_distance;
	public float top_border_viewport_y;
	public float food_silience_distance;
	public int food_silience_frame_count;
	public List<DragonFeedEffectInfo> effects;
    public List<float> dragon_right_rotation;
	public List<float> dragon_left_rotation;
	public float food_eaten_duration;
	public List<float> food_eaten_scale;
	public float angular_drag;
	public float dragon_target_position_offset;
	public List<DragonHeadCenterOffset> dragon_head_center_offset;
	public float dragon_rotation_duration;
	public float food_broken_delay;
	public float eatable_area_offset;
}
