/*
 * Holds the presentation data for one skill, such as bullet and damage sequences, effects, sounds,
 * camera points and delays. TryParse fills the fields from a JSON object, ToString writes the same
 * keys back, and Clone builds an independent copy. JSON carries a single bullet sequence: TryParse
 * stores it as bulletList[0], and ToString writes only bulletList[0], so extra inner lists are
 * lost on a round trip.
 */
using System.Collections.Generic;

/// <summary>
/// 技能演出数据
/// </summary>
public class SkillShow : BaseData
{
	/// <summary>技能ID</summary>
	public string skillId;
	/// <summary>技能发动时机</summary>
	public string trigger;
	/// <summary>[废弃]移动相关数据</summary>
	public MoveInfo move;
	/// <summary>攻击连串数据</summary>
	public List<List<ShootBulletInfo>> bulletList;
	/// <summary>
	/// [废弃] 攻击特效 使用attack_effect
	/// </summary>
	public EffectInfo cast_effect;
	/// <summary>[废弃]移动特效</summary>
	public EffectInfo move_effect;
	/// <summary>攻击特效</summary>
	public EffectInfo attack_effect;
	/// <summary>播放单发攻击数据连串</summary>
	public List<PlayAttackEffectInfo> play_attack_effect_info_list;
	/// <summary>
	/// [废弃]技能音效 使用attack_effect.sound_data
	/// </summary>
	public string cast_sound_effect;
	/// <summary>技能正确发动音效</summary>
	public string cast_maximum_sound;
	/// <summary>击中音效</summary>
	public string hit_sound;
	/// <summary>镜头摄像头特征点</summary>
	public string feature_camera;
	/// <summary>镜头摄像头时间点比列</summary>
  	public List<float> feature_camera_time;
	/// <summary>位移结束延迟时间</summary>
	public float close_action_complete_delay;
	/// <summary>技能发动延迟时间</summary>
	public float before_play_skill_delay;
	/// <summary>镜头是否要跟随</summary>
	public bool is_focus;

	public SkillShow() { }

	/// <summary>数据复制</summary>
	public SkillShow Clone()
	{
		// Deep copy: nested objects are cloned through their own Clone and lists are rebuilt. Null
		// objects, null items and null inner lists stay null at the same positions, so every index
		// in the copy matches the source.
		SkillShow result = new SkillShow();
		result.skillId = skillId;
		result.trigger = trigger;
		if (move != null)
		{
			result.move = move.Clone();
		}
		if (bulletList != null)
		{
			result.bulletList = new List<List<ShootBulletInfo>>();
			for (int i = 0, j = bulletList.Count; i < j; i++)
			{
				// Each outer index adds exactly one entry, either a new list or the null one. That
				// keeps result.bulletList[i] below pointing at the list built for this same i.
				if (bulletList[i] != null)
				{
					result.bulletList.Add(new List<ShootBulletInfo>());
					for (int k = 0, l = bulletList[i].Count; k < l; k++)
					{
						if (bulletList[i][k] != null)
						{
							result.bulletList[i].Add(bulletList[i][k].Clone());
						}
						else
						{
							result.bulletList[i].Add(bulletList[i][k]);
						}
					}
				}
				else
				{
					result.bulletList.Add(bulletList[i]);
				}
			}
		}
		if (cast_effect != null)
		{
			result.cast_effect = cast_effect.Clone();
		}
		if (move_effect != null)
		{
			result.move_effect = move_effect.Clone();
		}
		if (attack_effect != null)
		{
			result.attack_effect = attack_effect.Clone();
		}
		if (play_attack_effect_info_list != null)
		{
			result.play_attack_effect_info_list = new List<PlayAttackEffectInfo>();
			for (int i = 0, j = play_attack_effect_info_list.Count; i < j; i++)
			{
				if (play_attack_effect_info_list[i] != null)
				{
					result.play_attack_effect_info_list.Add(play_attack_effect_info_list[i].Clone());
				}
				else
				{
					result.play_attack_effect_info_list.Add(play_attack_effect_info_list[i]);
				}
			}
		}
		// Strings are immutable, so sharing them with the source is enough.
		result.cast_sound_effect = cast_sound_effect;
		result.cast_maximum_sound = cast_maximum_sound;
		result.hit_sound = hit_sound;
		result.feature_camera = feature_camera;
		if (feature_camera_time != null)
		{
			// A new list with the same float values, so later edits to one list don't reach the
			// other.
			result.feature_camera_time = new List<float>();
			result.feature_camera_time.AddRange(feature_camera_time);
		}
		result.close_action_complete_delay = close_action_complete_delay;
		result.before_play_skill_delay = before_play_skill_delay;
		result.is_focus = is_focus;
		return result;
	}

	/// <summary>解析json数据</summary>
	public bool TryParse(JSONObject json)
	{
		// Optional objects are parsed only when the key is not JSON null; otherwise the field
		// keeps its earlier value. Any failed parse returns false at once and leaves the fields
		// already filled in this call as they are.
		if (!json["move"].IsNull() && !BaseDataUtil.TryParse(json["move"], out move))
		{
			return false;
		}

		List<ShootBulletInfo> sequenceBullet;
		// bullet_sequence, damage_sequence and feature_camera_time have no null guard, so their
		// TryParse result alone decides whether the whole parse fails.
		if (!BaseDataUtil.TryParse(json["bullet_sequence"], out sequenceBullet)) return false;
		// The single sequence becomes the only outer entry; for example, a JSON array [a, b] ends
		// up as [[a, b]].
		bulletList = new List<List<ShootBulletInfo>>();
		bulletList.Add(sequenceBullet);

		if (!json["cast_effect"].IsNull() && !BaseDataUtil.TryParse(json["cast_effect"], out cast_effect))
		{
			return false;
		}
		if (!json["move_effect"].IsNull() && !BaseDataUtil.TryParse(json["move_effect"], out move_effect))
		{
			return false;
		}
		if (!json["attack_effect"].IsNull() && !BaseDataUtil.TryParse(json["attack_effect"], out attack_effect))
		{
			return false;
		}
		if (!BaseDataUtil.TryParse(json["damage_sequence"], out play_attack_effect_info_list))
		{
			return false;
		}
		if (!json["cast_sound_effect"].IsNull())
		{
			cast_sound_effect = json["cast_sound_effect"].AsString();
		}
		// These two keys are also checked with HasField, so a record without them still parses and
		// leaves the fields unchanged.
		if (json.HasField("cast_maximum_sound") && !json["cast_maximum_sound"].IsNull())
		{
			cast_maximum_sound = json["cast_maximum_sound"].AsString();
		}
		if (json.HasField("hit_sound") && !json["hit_sound"].IsNull())
		{
			hit_sound = json["hit_sound"].AsString();
		}
		if (!json["feature_camera"].IsNull())
		{
			feature_camera = json["feature_camera"].AsString();
		}
	    if (!BaseDataUtil.TryParse(json["feature_camera_time"], out feature_camera_time))
	    {
		    return false;
	    }
		close_action_complete_delay = json["close_action_complete_delay"].AsFloat();
		before_play_skill_delay = json["before_play_skill_delay"].AsFloat();
		is_focus = json["is_focus"].AsBool();
		return true;
	}

	/// <summary>数据序列化</summary>
	public override string ToString()
	{
		// Every key is written. Absent objects go out as JSON null, which the IsNull checks in
		// TryParse then skip.
		var objAlg = new JSONObject(JSONObject.Type.OBJECT);
		if (move != null)
		{
			objAlg.AddField("move", BaseDataUtil.ToJson(move));
		}
		else
		{
			objAlg.AddField("move", new JSONObject(JSONObject.Type.NULL));
		}
		// Only the first sequence is written. A null or empty bulletList writes an empty array
		// rather than null.
		if (bulletList != null && bulletList.Count > 0)
		{
			objAlg.AddField("bullet_sequence", BaseDataUtil.ToJson(bulletList[0]));
		}
		else
		{
			objAlg.AddField("bullet_sequence", new JSONObject(JSONObject.Type.ARRAY));
		}
		if (cast_effect != null)
		{
			objAlg.AddField("cast_effect", BaseDataUtil.ToJson(cast_effect));
		}
		else
		{
			objAlg.AddField("cast_effect", new JSONObject(JSONObject.Type.NULL));
		}
		if (move_effect != null)
		{
			objAlg.AddField("move_effect", BaseDataUtil.ToJson(move_effect));
		}
		else
		{
			objAlg.AddField("move_effect", new JSONObject(JSONObject.Type.NULL));
		}
		if (attack_effect != null)
		{
			objAlg.AddField("attack_effect", BaseDataUtil.ToJson(attack_effect));
		}
		else
		{
			objAlg.AddField("attack_effect", new JSONObject(JSONObject.Type.NULL));
		}
		objAlg.AddField("damage_sequence", BaseDataUtil.ToJson(play_attack_effect_info_list));
		objAlg.AddField("cast_sound_effect", cast_sound_effect);
		objAlg.AddField("cast_maximum_sound", cast_maximum_sound);
		objAlg.AddField("hit_sound", hit_sound);
		objAlg.AddField("feature_camera", feature_camera);
		objAlg.AddField("feature_camera_time", BaseDataUtil.ToJson(feature_camera_time));
		objAlg.AddField("close_action_complete_delay", close_action_complete_delay);
		objAlg.AddField("before_play_skill_delay", before_play_skill_delay);
		objAlg.AddField("is_focus", is_focus);
		return objAlg.ToString();
	}
}
