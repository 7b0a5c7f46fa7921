/*
 * Defines the model types of a skill show, each of which parses from JSON, writes back to JSON and
 * clones. TryParse reads the table key names into fields. Nested objects go through
 * EffectInfo.TryParseField, which treats a missing or null key as success and leaves the field
 * null. ToString writes the same keys, using EffectInfo.ToJson so null nested objects become JSON
 * null and read back as null. Clone starts with a memberwise copy and then replaces each nested
 * object or list with its own copy.
 */
using System.Collections.Generic;

// Parts of a skill show (SkillShow), read from JSON with the key names of their tables (op_skill_show and its
// game_main.EffectInfo): ToString writes every key back, Clone copies deeply.
public class EffectInfo : BaseData
{
    public string fileName;
    public float duration;
    public float round_end_time_point;
    public float feature_camera_round_end_time_point;
    public string mount_point_name;
    public float original_length;

    /// <summary>
    /// Returns true in every case; a malformed value is never reported here.
    /// </summary>
    public bool TryParse(JSONObject json)
    {
        fileName = json["name"].AsString();
        duration = json["duration"].AsFloat();
        round_end_time_point = json["round_end_time"].AsFloat();
        feature_camera_round_end_time_point = json["feature_camera_round_end_time"].AsFloat();
        mount_point_name = json["mount_point_name"].AsString();
        original_length = json["original_length"].AsFloat();
        return true;
    }

    public override string ToString()
    {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        // A null string is written as an empty one, so a round trip turns a null name into "".
        j.AddField("name", JSONObject.StringJson(fileName ?? ""));
        j.AddField("duration", duration);
        j.AddField("round_end_time", round_end_time_point);
        j.AddField("feature_camera_round_end_time", feature_camera_round_end_time_point);
        j.AddField("mount_point_name", JSONObject.StringJson(mount_point_name ?? ""));
        j.AddField("original_length", original_length);
        return j.ToString();
    }

    public EffectInfo Clone()
    {
        // A memberwise copy is a full copy here, since the fields are only numbers and strings.
        return (EffectInfo)MemberwiseClone();
    }

    public static JSONObject ToJson(BaseData data)
    {
        // A null object becomes JSON null, which TryParseField reads back as a null field.
        return data == null ? new JSONObject(JSONObject.Type.NULL) : BaseDataUtil.ToJson(data);
    }

    public static bool TryParseField<T>(JSONObject json, string key, out T t) where T : BaseData, new()
    {
        t = default(T);
        // A missing or null key returns true with t left at null; otherwise the result of
        // BaseDataUtil.TryParse decides.
        return json[key] == null || json[key].IsNull() || BaseDataUtil.TryParse(json[key], out t);
    }
}

public class MoveInfo : BaseData
{
    public Destination dest;
    public float destFrontDistance;
    public EnumMoveCurve move_curve;

    public bool TryParse(JSONObject json)
    {
        // The stored ints are cast to the enums with no range check.
        dest = (Destination)json["move_dest"].AsInt();
        destFrontDistance = json["distance_from_dest"].AsFloat();
        move_curve = (EnumMoveCurve)json["move_curve"].AsInt();
        return true;
    }

    public override string ToString()
    {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("move_dest", (int)dest);
        j.AddField("distance_from_dest", destFrontDistance);
        j.AddField("move_curve", (int)move_curve);
        return j.ToString();
    }

    public MoveInfo Clone()
    {
        return (MoveInfo)MemberwiseClone();
    }
}

// A bullet shot interval_time after the one before.
public class ShootBulletInfo : BaseData
{
    public float shootTime;
    public Bullet bullet;

    public bool TryParse(JSONObject json)
    {
        shootTime = json["interval_time"].AsFloat();
        // shootTime is set even when the bullet fails to parse.
        return EffectInfo.TryParseField(json, "bullet", out bullet);
    }

    public override string ToString()
    {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("interval_time", shootTime);
        j.AddField("bullet", EffectInfo.ToJson(bullet));
        return j.ToString();
    }

    public ShootBulletInfo Clone()
    {
        ShootBulletInfo result = (ShootBulletInfo)MemberwiseClone();
        // The bullet is cloned so the copy shares no Bullet or EffectInfo with the source.
        result.bullet = bullet == null ? null : bullet.Clone();
        return result;
    }
}

public class Bullet : BaseData
{
    public EffectInfo effect;
    public BulletMoveDest move_dest;

    public bool TryParse(JSONObject json)
    {
        move_dest = (BulletMoveDest)json["move_dest"].AsInt();
        return EffectInfo.TryParseField(json, "effect", out effect);
    }

    public override string ToString()
    {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("effect", EffectInfo.ToJson(effect));
        j.AddField("move_dest", (int)move_dest);
        return j.ToString();
    }

    public Bullet Clone()
    {
        Bullet result = (Bullet)MemberwiseClone();
        // The effect is copied so edits to the clone leave the source untouched.
        result.effect = effect == null ? null : effect.Clone();
        return result;
    }
}

// A hit shown play_time after the one before.
public class PlayAttackEffectInfo : BaseData
{
    public float play_time;
    public AttackEffectInfo attack_effect_info;

    public bool TryParse(JSONObject json)
    {
        play_time = json["interval_time"].AsFloat();
        // A missing damage key leaves attack_effect_info null.
        return EffectInfo.TryParseField(json, "damage", out attack_effect_info);
    }

    public override string ToString()
    {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("interval_time", play_time);
        j.AddField("damage", EffectInfo.ToJson(attack_effect_info));
        return j.ToString();
    }

    public PlayAttackEffectInfo Clone()
    {
        PlayAttackEffectInfo result = (PlayAttackEffectInfo)MemberwiseClone();
        result.attack_effect_info = attack_effect_info == null ? null : attack_effect_info.Clone();
        return result;
    }
}

// target: 0 the defender, 1 the target camp, 2 the camp's center, 3 the segment's targets. Each damage interval
// shows the next attack segment.
public class AttackEffectInfo : BaseData
{
    public EffectInfo effect;
    public int target;
    public List<float> damage_interval_list;

    public bool TryParse(JSONObject json)
    {
        target = json["target"].AsInt();
        // If the interval list fails to parse, the effect key is never read and false is returned.
        return BaseDataUtil.TryParse(json["damage_interval"], out damage_interval_list)
            && EffectInfo.TryParseField(json, "effect", out effect);
    }

    public override string ToString()
    {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("effect", EffectInfo.ToJson(effect));
        j.AddField("target", target);
        j.AddField("damage_interval", BaseDataUtil.ToJson(damage_interval_list));
        return j.ToString();
    }

    public AttackEffectInfo Clone()
    {
        AttackEffectInfo result = (AttackEffectInfo)MemberwiseClone();
        result.effect = effect == null ? null : effect.Clone();
        // A new list, so changing the clone's intervals does not touch the source.
        result.damage_interval_list = damage_interval_list == null ? null : new List<float>(damage_interval_list);
        return result;
    }
}
