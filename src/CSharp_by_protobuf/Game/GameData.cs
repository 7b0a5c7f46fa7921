/*
 * Gives runtime access to game data. Five protobuf tables load lazily from Database into static
 * caches, with id-keyed dictionaries for skill effects, cards and card skills and a star-keyed
 * ability dictionary. Battle timing comes from a JSON TextAsset in Resources, parsed into a
 * BattleTime the first time any timing getter runs. PreLoad fills the protobuf caches and
 * dictionaries but not the battle time, and Init clears everything so later calls reload. Lookup
 * methods fetch the table before building the index, so they work without PreLoad.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using game_main;

public class GameData
{
    private static game_skill_effect m_game_skill_effect = null;
	private static game_card_dob m_game_card = null;
	private static game_card_skill m_game_card_skill = null;
	private static game_battle_const m_game_battle_const = null;
	private static game_card_ability_new m_game_card_abillity = null;

    /// <summary>
    /// Parsed from a JSON resource rather than Database. Init resets it, but PreLoad leaves it to
    /// load on the first timing query.
    /// </summary>
    private static BattleTime m_battle_time = null;

    private static Dictionary<int, game_skill_effect.SkillEffect> m_game_skill_effect_dic = null;
    private static Dictionary<int, game_card_dob.Card> m_game_card_dic = null;
    private static Dictionary<int, game_card_skill.CardSkill> m_game_card_skill_dic = null;
    /// <summary>
    /// Keyed by each row's id, which GetCardAbilityByStarLevel treats as a star value.
    /// </summary>
    private static Dictionary<int, game_card_ability_new.CardAbilityNew> m_game_card_ability_dic = null;

	public GameData()
	{
		
	}

    public static void Init()
    {
        GameData.m_game_skill_effect = null;
        GameData.m_game_card = null;
        GameData.m_game_card_skill = null;
        GameData.m_game_battle_const = null;
        GameData.m_game_card_abillity = null;
        
        GameData.m_game_skill_effect_dic = null;
        GameData.m_game_card_dic = null;
        GameData.m_game_card_skill_dic = null;
        GameData.m_game_card_ability_dic = null;

        GameData.m_battle_time = null;
    }

    public static void PreLoad()
    {
        // Tables are deserialized first so the dictionary builds below reuse the cached tables.
        GameData.InitPBTable<game_skill_effect>("game_skill_effect", ref GameData.m_game_skill_effect);
        GameData.InitPBTable<game_card_dob>("game_card_dob", ref GameData.m_game_card);
        GameData.InitPBTable<game_card_skill>("game_card_skill", ref GameData.m_game_card_skill);
        GameData.InitPBTable<game_battle_const>("game_battle_const", ref GameData.m_game_battle_const);
        GameData.InitPBTable<game_card_ability_new>("game_card_ability_new", ref GameData.m_game_card_abillity);

        GameData.InitDictionary<game_skill_effect.SkillEffect>(ref GameData.m_game_skill_effect_dic, GameData.GetSkillEffect().list);
        GameData.InitDictionary<game_card_dob.Card>(ref GameData.m_game_card_dic, GameData.GetCard().list);
        GameData.InitDictionary<game_card_skill.CardSkill>(ref GameData.m_game_card_skill_dic, GameData.GetCardSkill().list);
        GameData.InitDictionary<game_card_ability_new.CardAbilityNew>(ref GameData.m_game_card_ability_dic, GameData.GetCardAbilityNew().list);
    }

    /// <summary>
    /// Walks skill id, then card id, then picks the player or enemy slot: is_player true reads
    /// list[0] and false reads list[1]. Both ids must exist in the JSON, since the dictionary
    /// indexers throw KeyNotFoundException on a missing key.
    /// </summary>
    public static int GetCardSkillTime(int card_id, int skill_id, bool is_player)
    {
        if (GameData.m_battle_time == null)
        {
            GameData.InitBattleTimeJSON("skill_time_0914", out GameData.m_battle_time);
        }
        return GameData.m_battle_time.skill_time_dict[skill_id].card_time_dict[card_id].list[is_player ? 0 : 1];
    }

    /// <summary>
    /// Each timing getter below loads the JSON on first use the same way, then returns one field of
    /// BattleOtherTime.
    /// </summary>
    public static int GetEnterLevel1Time()
    {
        if (GameData.m_battle_time == null)
        {
            GameData.InitBattleTimeJSON("skill_time_0914", out GameData.m_battle_time);
        }
        return GameData.m_battle_time.other_time.enter_level_1_time;
    }

    public static int GetEnterOtherLevelTime()
    {
        if (GameData.m_battle_time == null)
        {
            GameData.InitBattleTimeJSON("skill_time_0914", out GameData.m_battle_time);
        }
        return GameData.m_battle_time.other_time.enter_other_level_time;
    }

    public static int GetLeaveLevelTime()
    {
        if (GameData.m_battle_time == null)
        {
            GameData.InitBattleTimeJSON("skill_time_0914", out GameData.m_battle_time);
        }
        return GameData.m_battle_time.other_time.leave_level_time;
    }

    public static int GetSkipRoundTime()
    {
        if (GameData.m_battle_time == null)
        {
            GameData.InitBattleTimeJSON("skill_time_0914", out GameData.m_battle_time);
        }
        return GameData.m_battle_time.other_time.skip_round_time;
    }

    public static int GetControlRemovedTime()
    {
        if (GameData.m_battle_time == null)
        {
            GameData.InitBattleTimeJSON("skill_time_0914", out GameData.m_battle_time);
        }
        return GameData.m_battle_time.other_time.control_removed_time;
    }

    public static int GetSoulProtectedTime()
    {
        if (GameData.m_battle_time == null)
        {
            GameData.InitBattleTimeJSON("skill_time_0914", out GameData.m_battle_time);
        }
        return GameData.m_battle_time.other_time.soul_protected_time;
    }

	public static game_skill_effect GetSkillEffect()
	{
		if (GameData.m_game_skill_effect == null)
		{
			GameData.InitPBTable<game_skill_effect>("game_skill_effect", ref GameData.m_game_skill_effect);
		}
		return GameData.m_game_skill_effect;
	}

    /// <summary>
    /// Returns null on a missing id, unlike the timing getters.
    /// </summary>
    public static game_skill_effect.SkillEffect GetSkillEffectByID(int id)
    {
        GameData.InitDictionary<game_skill_effect.SkillEffect>(ref GameData.m_game_skill_effect_dic, GameData.GetSkillEffect().list);
        if(GameData.m_game_skill_effect_dic.ContainsKey(id))
            return GameData.m_game_skill_effect_dic[id];
        else
            return null;
    }

	public static game_card_dob GetCard()
	{
		if (GameData.m_game_card == null)
		{
			GameData.InitPBTable<game_card_dob>("game_card_dob", ref GameData.m_game_card);
		}
        return GameData.m_game_card;
	}

    public static game_card_dob.Card GetCardByID(int id)
    {
        GameData.InitDictionary<game_card_dob.Card>(ref GameData.m_game_card_dic, GameData.GetCard().list);
        if(GameData.m_game_card_dic.ContainsKey(id))
            return GameData.m_game_card_dic[id];
        return null;
    }

	public static game_card_skill GetCardSkill()
	{
		if (GameData.m_game_card_skill == null)
		{
			GameData.InitPBTable<game_card_skill>("game_card_skill", ref GameData.m_game_card_skill);
		}
		return GameData.m_game_card_skill;
	}

    public static game_card_skill.CardSkill GetCardSkillByID(int id)
    {
        GameData.InitDictionary<game_card_skill.CardSkill>(ref GameData.m_game_card_skill_dic, GameData.GetCardSkill().list);
        if(GameData.m_game_card_skill_dic.ContainsKey(id))
            return GameData.m_game_card_skill_dic[id];
        return null;
    }

	/// <summary>
	/// No index is kept for this table; it is returned as deserialized.
	/// </summary>
	public static game_battle_const GetBattleConst()
	{
		if (GameData.m_game_battle_const == null)
		{
			GameData.InitPBTable<game_battle_const>("game_battle_const", ref GameData.m_game_battle_const);
		}
		return GameData.m_game_battle_const;
	}

	public static game_card_ability_new GetCardAbilityNew()
	{
		if (GameData.m_game_card_abillity == null)
		{
			GameData.InitPBTable<game_card_ability_new>("game_card_ability_new", ref GameData.m_game_card_abillity);
		}
		return GameData.m_game_card_abillity;
	}

	/// <summary>
	/// Looks up the row for a star and returns the entry for a level counted from 1, clamping
	/// levels above the row's length to its last entry. For example, with a 10-entry row, level 12
	/// becomes 10 and reads list[9]. An unknown star returns 10000.
	/// </summary>
	public static int GetCardAbilityByStarLevel(int star, int level)
	{
        GameData.InitDictionary<game_card_ability_new.CardAbilityNew>(ref GameData.m_game_card_ability_dic, GameData.GetCardAbilityNew().list);
        if(GameData.m_game_card_ability_dic.ContainsKey(star))
        {
            if (level > GameData.m_game_card_ability_dic[star].list.Count)
            {
                level = GameData.m_game_card_ability_dic[star].list.Count;
            }
            return GameData.m_game_card_ability_dic[star].list[level - 1];
        }
        return 10000;
	}

	/// <summary>
	/// Same loading steps as in DocmData: a cached table is left alone, a parse error is logged and
	/// leaves the field null, and the raw bytes are dropped afterwards.
	/// </summary>
	private static void InitPBTable<T>(string tbl_name, ref T t) where T : ProtoBuf.IExtensible
	{
		if (t != null) {return;};

        TableItem tbl = Database.GetTable(tbl_name);
        using (MemoryStream ms = new MemoryStream())
        {
            ms.Write(tbl.m_data, 0, tbl.m_data.Length);
            ms.Position = 0;
            try
            {
                t = ProtoBuf.Serializer.Deserialize<T>(ms);
            }
            catch (Exception ex)
            {
                Debug.LogError("parse game card data failed:" + ex.Message);
            }
        }
        tbl.m_data = null;
	}

    /// <summary>
    /// Resources.Load reads the TextAsset named json_name, and its bytes feed a JSONObject for
    /// BattleTime parsing. The parse result is ignored, so battle_time holds whatever the parser
    /// produced.
    /// </summary>
    private static void InitBattleTimeJSON(string json_name, out BattleTime battle_time)
    {
        TextAsset ta = Resources.Load<TextAsset>(json_name);
        JSONObject json = new JSONObject(ta.bytes, false);
        BaseDataUtil.TryParse<BattleTime>(json, out battle_time);
    }

    //create dictionary from list
    private static void InitDictionary<T>(ref Dictionary<int, T> dic, List<T> list) where T : ProtoBuf.IExtensible
    {
        // An index, once built, is not rebuilt until Init clears it.
        if (dic != null){ return;}

        dic = new Dictionary<int, T>();

        for (int i = 0, count = list.Count; i < count; i++)
        {
            // The row's runtime "id" property is read by reflection. Dictionary.Add throws on a
            // repeated id, so each row's id must be unique.
            int id = GetIntProperty<T>(list[i], "id");
            dic.Add(id, list[i]);
        }
    }

    /// <summary>
    /// Works on any row type with a public property of the given name. The boxed value is unboxed
    /// straight to int, so the property must be exactly int.
    /// </summary>
    private static int GetIntProperty<T>(T t, string property_name) where T : ProtoBuf.IExtensible
    {
        Type type = t.GetType();
        System.Reflection.PropertyInfo p = type.GetProperty(property_name);
        return (int)p.GetValue(t, null);
    }
}
