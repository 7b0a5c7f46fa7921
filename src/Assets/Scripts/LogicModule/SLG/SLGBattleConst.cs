using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

// SLGBattleUtil names this namespace in a using; nothing of it is used.
namespace Assets.Scripts.Logic.Audio
{
}

// op_slg_config as SLGBattleUtil.ReadConfig fills it.
public class SLGBattleConst
{
    public int min_end_time;
    public int max_end_time;
    public int min_wall_fall_time;
    public int max_wall_fall_time;
    public float infantry_attack_range;
    public float calvary_attack_range;
    public float range_attack_range;
    public float siege_attack_range;
    public float wall_attack_interval;
    public float wall_attack_range;
    public Vector3 symmetric_center;
    public Vector3 attacker_cheer_pos;
    public Vector3 defender_cheer_pos;
    public Vector3 wall_not_fall_defender_cheer_center_pos;
    public float add_buff_zone_radius;
    public float troop_blood_tween_time;
    public float wall_blood_tween_time;
    public float moral_tween_time;
    public int wall_blood_change_count_min;
    public int wall_blood_change_count_max;
    public int one_ace_wall_blood_change_count_min;
    public int one_ace_wall_blood_change_count_max;
    public float wall_blood_lose_per_time_min;
    public float wall_blood_lose_per_time_max;
    public float one_ace_wall_blood_lose_per_time_min;
    public float one_ace_wall_blood_lose_per_time_max;
    public float one_ace_min_time;
    public float one_ace_basic_time;
    public float troop_die_ratio;
    public float troop_distance_of_wall;
    public float health_bar_offset_y;
    public float wall_health_bar_offset_y;
    public float troop_cheer_pos_realtive_radius_min;
    public float troop_cheer_pos_realtive_radius_max;
    public float dragon_cheer_pos_realtive_radius;

    public Dictionary<TroopType, float> walk_speed_dict = new Dictionary<TroopType, float>();
    public Dictionary<TroopType, float> charge_speed_dict = new Dictionary<TroopType, float>();
    public Dictionary<TroopType, float> retreat_speed_dict = new Dictionary<TroopType, float>();
    public Dictionary<TroopType, float> troop_scale_dict = new Dictionary<TroopType, float>();
    public Dictionary<TroopType, float> troop_attaker_interval_dict = new Dictionary<TroopType, float>();
    public Dictionary<TroopType, RangeConfig> range_shoot_anim_param_dict = new Dictionary<TroopType, RangeConfig>();
    public List<int> mul_enter_slg_wall_blood_change_cout = new List<int>();
    public List<List<int>> general_enhance_troop_morale_time = new List<List<int>>();
    public Dictionary<int, SLGBattleResourceConfig> resource_config = new Dictionary<int, SLGBattleResourceConfig>();
    public List<List<SLGBattleTemplate>> template_list = new List<List<SLGBattleTemplate>>();
    public Dictionary<TroopType, SLGBattleFormation> formation_config_dict = new Dictionary<TroopType, SLGBattleFormation>();

    public SLGEditorData slg_editor_data;
    public SLGBattleCardConfig slg_card_config;
    public SLGBattleSkillConfig card_skill_config;
    public SLGBattleCameraConfig slg_camera_config;
    public SLGBattleTroopDieAniamtion slg_troop_die_animation;

    public List<Vector3> attacker_general_position = new List<Vector3>();
    public List<Vector3> attacker_general_ipad_position = new List<Vector3>();
    public List<Vector3> defender_general_position = new List<Vector3>();
    public List<Vector3> defender_general_ipad_position = new List<Vector3>();

    /// <summary>
    /// The list is picked on every read from the current screen, so a resolution change switches
    /// lists. DefenderGeneralPosition follows the same rule.
    /// </summary>
    public List<Vector3> AttackerGeneralPosition
    {
        get { return IsIPadScreen(attacker_general_ipad_position) ? attacker_general_ipad_position : attacker_general_position; }
    }

    public List<Vector3> DefenderGeneralPosition
    {
        get { return IsIPadScreen(defender_general_ipad_position) ? defender_general_ipad_position : defender_general_position; }
    }

    // 4:3-like screens (aspect below 1.5) use the iPad positions when the config has them.
    private static bool IsIPadScreen(List<Vector3> ipad_list)
    {
        // The float cast matters, because integer 2048/1536 is 1. A 2048x1536 screen gives 1.33
        // and uses the iPad list; 1920x1080 gives 1.78 and uses the normal list. Any portrait
        // screen is below 1.5 too. An empty iPad list always falls back to the normal one.
        return ipad_list.Count > 0 && (float)Screen.width / Screen.height < 1.5f;
    }
}

public class RangeConfig
{
    public float m_shoot_anim_time;
    public float m_fly_time;
    public float m_max_height;
    public float m_spawn_height;

    public RangeConfig(TroopType type, float time, float fly_time, float max_height, float spawn_height)
    {
        m_shoot_anim_time = time;
        m_fly_time = fly_time;
        m_max_height = max_height;
        m_spawn_height = spawn_height;
    }
}

// Troop numbers from m_min to m_max (-1: no upper end) are shown with m_model_num_dict models per type
// (-1: one model per soldier).
public class SLGBattleTemplate
{
    public int m_min;
    public int m_max;
    public Dictionary<TroopType, int> m_model_num_dict = new Dictionary<TroopType, int>();

    public SLGBattleTemplate(int min, int max)
    {
        m_min = min;
        m_max = max;
    }
}

// Group centres of a troop type on the attacker's side and the model places around a centre.
public class SLGBattleFormation
{
    public List<Vector3> m_center_list = new List<Vector3>();
    public List<Vector3> m_relative_pos_list = new List<Vector3>();
}

public class SLGBattleResourceConfig
{
    public string m_name;
    public int m_type;
    public SLGBattleResourceClass m_class;
    public float m_duration;

    public SLGBattleResourceConfig(string name, int type, SLGBattleResourceClass resClass, float duration)
    {
        m_name = name;
        m_type = type;
        m_class = resClass;
        m_duration = duration;
    }
}

// Optional values of the card sub-configs: 0, false, "" or no effect when a key is missing.
internal static class SLGConfigJson
{
    /// <summary>
    /// These helpers read a key only when it is present. The required keys elsewhere use json[key]
    /// directly.
    /// </summary>
    internal static float F(JSONObject json, string key) { return json.HasField(key) ? json[key].AsFloat() : 0f; }
    internal static bool B(JSONObject json, string key) { return json.HasField(key) && json[key].AsBool(); }
    internal static string S(JSONObject json, string key) { return json.HasField(key) ? json[key].AsString() : string.Empty; }

    // A card skill's effect: the resource type it names in "resource" ({"skill_effect": 1002}); null when 0 or missing.
    internal static SLGBattleResourceConfig Ref(JSONObject json, string key)
    {
        // Zero and negative types both mean no effect.
        int type = json.HasField(key) ? json[key].AsInt() : 0;
        // Only the type is filled: the name is null, the duration is 0 and the class is Effect.
        return type > 0 ? new SLGBattleResourceConfig(null, type, SLGBattleResourceClass.Effect, 0f) : null;
    }
}

// "edit_data" of op_slg_config: nothing in the client reads it.
public class SLGEditorData
{
    /// <summary>
    /// The json is ignored, so every call gives an empty object.
    /// </summary>
    public static SLGEditorData ParseData(JSONObject json)
    {
        return new SLGEditorData();
    }
}

// "card_config": {"scale", "scale_animation_curve" (an Ease name), "skill_default_resource" (resource type of
// a card skill effect that has no resource of its own), "cards": [CardAIInfo...]}.
public class SLGBattleCardConfig
{
    /// <summary>
    /// The entry of this card type stands in for any card without its own entry. If the cards list
    /// has no entry of this type, there is no fallback.
    /// </summary>
    private const int DEFAULT_CARD_TYPE = 10142;

    public float scale = 1f;
    public Ease ScaleAnimationCurve = Ease.Linear;
    public SLGBattleResourceConfig SkillDefaultResource;
    private Dictionary<int, CardAIInfo> m_card_dict = new Dictionary<int, CardAIInfo>();

    public static SLGBattleCardConfig ParseData(JSONObject json)
    {
        SLGBattleCardConfig config = new SLGBattleCardConfig();
        // The top keys are required, so they are read without HasField, unlike the skill keys.
        config.scale = json["scale"].AsFloat();
        config.ScaleAnimationCurve = SLGBattleUtil.GetEnumValue(json["scale_animation_curve"].AsString());
        // Null when the key is missing or not above 0.
        config.SkillDefaultResource = SLGConfigJson.Ref(json, "skill_default_resource");
        List<JSONObject> cards = json["cards"].AsArray().ConvertAll(n => (JSONObject)n);
        for (int i = 0; i < cards.Count; i++)
        {
            // If a card_type is listed twice, the later entry wins.
            config.m_card_dict[cards[i]["card_type"].AsInt()] = CardAIInfo.ParseData(cards[i]);
        }
        return config;
    }

    // A card without its own entry acts like the default card.
    public CardAIInfo GetCardAIInfo(int cardType)
    {
        // Null when neither the card nor the default card has an entry, so callers must handle
        // null.
        CardAIInfo info;
        if (!m_card_dict.TryGetValue(cardType, out info))
        {
            m_card_dict.TryGetValue(DEFAULT_CARD_TYPE, out info);
        }
        return info;
    }
}

// {"move_speed", "model_scale_animation": {...}, "skills": [CardAISkill...] (one at least), "big_move": {...}}
public class CardAIInfo
{
    public float MoveSpeed;
    public CardAIModelScaleAnimation ModelScaleAnimation;
    public List<CardAISkill> CardAISkills = new List<CardAISkill>();
    public CardAIBigMove BigMove;

    public static CardAIInfo ParseData(JSONObject json)
    {
        CardAIInfo info = new CardAIInfo();
        // move_speed, model_scale_animation and skills are required. big_move is the only optional
        // block.
        info.MoveSpeed = json["move_speed"].AsFloat();
        info.ModelScaleAnimation = CardAIModelScaleAnimation.ParseData(json["model_scale_animation"]);
        List<JSONObject> skills = json["skills"].AsArray().ConvertAll(n => (JSONObject)n);
        for (int i = 0; i < skills.Count; i++)
        {
            // Skills keep the order they have in the config.
            info.CardAISkills.Add(CardAISkill.ParseData(skills[i]));
        }
        if (json.HasField("big_move"))
        {
            // Without big_move, BigMove stays null.
            info.BigMove = CardAIBigMove.ParseData(json["big_move"]);
        }
        return info;
    }
}

// {"scale", "scale_time", "back_time", "back_delay"}: the model grows while it casts and shrinks back.
public class CardAIModelScaleAnimation
{
    public float animation_scale;
    public float animation_scale_time;
    public float back_common_scale_time;
    public float back_common_delayTime;

    public static CardAIModelScaleAnimation ParseData(JSONObject json)
    {
        CardAIModelScaleAnimation anim = new CardAIModelScaleAnimation();
        anim.animation_scale = json["scale"].AsFloat();
        anim.animation_scale_time = json["scale_time"].AsFloat();
        anim.back_common_scale_time = json["back_time"].AsFloat();
        anim.back_common_delayTime = json["back_delay"].AsFloat();
        return anim;
    }
}

// A card's normal skill: {"interval", "range", "trajectory_fly_time", "trajectory_max_height",
// "trajectory_spawn_height", "finish_wait_time", "action_trigger", "action_state", "scale_model",
// "camera_shake", "release_effect", "skill_effect", "trajectory_effect"}.
public class CardAISkill
{
    public float Interval;
    public float Range;
    public float TrajectoryFlyTime;
    public float TrajectoryMaxHeight;
    public float TrajectorSpawnHeight;
    public float SkillFinishWaitTime;
    public string ActionTrigger;
    public string ActionAnimationState;
    public bool ModelScaleWhenReleaseSkill;
    public bool IsCameraShake;
    public SLGBattleResourceConfig ReleaseEffect;
    public SLGBattleResourceConfig SkillEffect;
    public SLGBattleResourceConfig TrajectoryEffect;

    public static CardAISkill ParseData(JSONObject json)
    {
        CardAISkill skill = new CardAISkill();
        // Every skill key is optional. A missing float reads as 0, a missing string as empty, a
        // missing flag as false and a missing effect as null.
        skill.Interval = SLGConfigJson.F(json, "interval");
        skill.Range = SLGConfigJson.F(json, "range");
        skill.TrajectoryFlyTime = SLGConfigJson.F(json, "trajectory_fly_time");
        skill.TrajectoryMaxHeight = SLGConfigJson.F(json, "trajectory_max_height");
        skill.TrajectorSpawnHeight = SLGConfigJson.F(json, "trajectory_spawn_height");
        skill.SkillFinishWaitTime = SLGConfigJson.F(json, "finish_wait_time");
        skill.ActionTrigger = SLGConfigJson.S(json, "action_trigger");
        skill.ActionAnimationState = SLGConfigJson.S(json, "action_state");
        skill.ModelScaleWhenReleaseSkill = SLGConfigJson.B(json, "scale_model");
        skill.IsCameraShake = SLGConfigJson.B(json, "camera_shake");
        skill.ReleaseEffect = SLGConfigJson.Ref(json, "release_effect");
        skill.SkillEffect = SLGConfigJson.Ref(json, "skill_effect");
        skill.TrajectoryEffect = SLGConfigJson.Ref(json, "trajectory_effect");
        return skill;
    }
}

// {"action_trigger", "action_state", "sound", "range", "release_effect", "skill_effect", "hint_effect"}
public class CardAIBigMove
{
    public string ActionTrigger;
    public string ActionAnimationState;
    public string SoundName;
    public float Range;
    public SLGBattleResourceConfig ReleaseEffect;
    public SLGBattleResourceConfig SkillEffect;
    public SLGBattleResourceConfig HintEffect;

    public static CardAIBigMove ParseData(JSONObject json)
    {
        CardAIBigMove bigMove = new CardAIBigMove();
        bigMove.ActionTrigger = SLGConfigJson.S(json, "action_trigger");
        bigMove.ActionAnimationState = SLGConfigJson.S(json, "action_state");
        bigMove.SoundName = SLGConfigJson.S(json, "sound");
        bigMove.Range = SLGConfigJson.F(json, "range");
        bigMove.ReleaseEffect = SLGConfigJson.Ref(json, "release_effect");
        bigMove.SkillEffect = SLGConfigJson.Ref(json, "skill_effect");
        bigMove.HintEffect = SLGConfigJson.Ref(json, "hint_effect");
        return bigMove;
    }
}

// "card_skill_config": the same names as the fields.
public class SLGBattleSkillConfig
{
    public float auto_release_skill_deviation;
    public float time_before_end_skill_special_damage;
    public float skill_special_damage_radio;
    /// <summary>
    /// The 1 only holds for an object made without ParseData, which always overwrites it from the
    /// key.
    /// </summary>
    public float release_skill_animation_rate = 1f;

    public static SLGBattleSkillConfig ParseData(JSONObject json)
    {
        SLGBattleSkillConfig config = new SLGBattleSkillConfig();
        config.auto_release_skill_deviation = json["auto_release_skill_deviation"].AsFloat();
        config.time_before_end_skill_special_damage = json["time_before_end_skill_special_damage"].AsFloat();
        config.skill_special_damage_radio = json["skill_special_damage_radio"].AsFloat();
        config.release_skill_animation_rate = json["release_skill_animation_rate"].AsFloat();
        return config;
    }
}

/// <summary>
/// Tween target for a single value: EndValue is reached over Duration.
/// </summary>
public class FloatAnimation
{
    public float EndValue;
    public float Duration;
}

/// <summary>
/// Tween target for a position: EndPosition is reached over Duration with the Curve ease.
/// </summary>
public class MoveAnimation
{
    public Vector3 EndPosition;
    public float Duration;
    public Ease Curve;
}

// "camera_config": {"start_fov", "init_position", "start_animation": {"end_value", "duration"},
// "wall_fall_animation", "attacker_win_animation", "defender_win_animation": {"end_position", "duration", "curve"}}.
public class SLGBattleCameraConfig
{
    public float CameraStartFov;
    public Vector3 InitPosition;
    public FloatAnimation StartAnimation;
    public MoveAnimation WallFallAnimation;
    /// <summary>
    /// Private; these are read by winner through GetBattleEndingAnimation.
    /// </summary>
    private MoveAnimation m_attacker_win_animation;
    private MoveAnimation m_defender_win_animation;

    public static SLGBattleCameraConfig ParseData(JSONObject json)
    {
        SLGBattleCameraConfig config = new SLGBattleCameraConfig();
        config.CameraStartFov = json["start_fov"].AsFloat();
        config.InitPosition = SLGBattleUtil.ParseJsonVector(json["init_position"]);
        JSONObject start = json["start_animation"];
        // start_animation has only end_value and duration. Unlike the move animations, it has no
        // curve.
        config.StartAnimation = new FloatAnimation { EndValue = start["end_value"].AsFloat(), Duration = start["duration"].AsFloat() };
        config.WallFallAnimation = ParseMove(json["wall_fall_animation"]);
        config.m_attacker_win_animation = ParseMove(json["attacker_win_animation"]);
        config.m_defender_win_animation = ParseMove(json["defender_win_animation"]);
        return config;
    }

    /// <summary>
    /// There is no draw case: false always gives the defender's animation.
    /// </summary>
    public MoveAnimation GetBattleEndingAnimation(bool attackerWin)
    {
        return attackerWin ? m_attacker_win_animation : m_defender_win_animation;
    }

    /// <summary>
    /// wall_fall_animation and both win animations share this shape.
    /// </summary>
    private static MoveAnimation ParseMove(JSONObject json)
    {
        MoveAnimation move = new MoveAnimation();
        move.EndPosition = SLGBattleUtil.ParseJsonVector(json["end_position"]);
        move.Duration = json["duration"].AsFloat();
        move.Curve = SLGBattleUtil.GetEnumValue(json["curve"].AsString());
        return move;
    }
}

// "troop_die_animation": a dead model flies to a random point within fly_end_pos_radius over a mid height,
// waits, then sinks to sink_end_pos_y.
public class SLGBattleTroopDieAniamtion
{
    public float FlyEndPosRelativeRadius;
    public float FlyMidPosY;
    public float FlyDuration;
    public float SinkDelayTime;
    public float SinkEndPosY;
    public float SinkDuration;

    public static SLGBattleTroopDieAniamtion ParseData(JSONObject json)
    {
        // Every key here is required.
        SLGBattleTroopDieAniamtion anim = new SLGBattleTroopDieAniamtion();
        anim.FlyEndPosRelativeRadius = json["fly_end_pos_radius"].AsFloat();
        anim.FlyMidPosY = json["fly_mid_pos_y"].AsFloat();
        anim.FlyDuration = json["fly_duration"].AsFloat();
        anim.SinkDelayTime = json["sink_delay_time"].AsFloat();
        anim.SinkEndPosY = json["sink_end_pos_y"].AsFloat();
        anim.SinkDuration = json["sink_duration"].AsFloat();
        return anim;
    }
}
