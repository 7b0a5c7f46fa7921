/*
 * Loads three protobuf documentation tables (cards, card skills and skill effects) from Database
 * on first use, caches each deserialized table in a static field, and builds a dictionary per
 * table keyed by each row's id. Every getter deserializes its table when the cached field is null.
 * Every by-id lookup first makes sure both the table and its dictionary exist, so callers may skip
 * PreLoad. Init clears all six caches so the next access reloads from Database.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using doc_main;

public class DocmData
{
	/// <summary>
	/// Deserialized tables. Null means not loaded yet or a failed load, and any accessor will try
	/// loading again.
	/// </summary>
	private static doc_card m_doc_card = null;
	private static doc_card_skill m_doc_card_skill = null;
	private static doc_skill_effect m_doc_skill_effect = null;

	/// <summary>
	/// Id-to-row indexes built from the tables' lists; each entry holds the same row object as the
	/// list, so both views share rows.
	/// </summary>
	private static Dictionary<int, doc_card.CommonStruct> m_doc_card_dic = null;
	private static Dictionary<int, doc_card_skill.CommonStruct> m_doc_card_skill_dic = null;
	private static Dictionary<int, doc_skill_effect.NameDescStruct> m_doc_skill_effect_dic = null;

	public DocmData()
	{
		
	}

    /// <summary>
    /// Only drops references; nothing is reloaded until PreLoad or a getter runs.
    /// </summary>
    public static void Init()
    {
        DocmData.m_doc_card = null;
        DocmData.m_doc_card_skill = null;
        DocmData.m_doc_skill_effect = null;

        DocmData.m_doc_card_dic = null;
        DocmData.m_doc_card_skill_dic = null;
        DocmData.m_doc_skill_effect_dic = null;
    }

    public static void PreLoad()
    {
        // Tables load before the dictionaries below, so their Get calls find the cached tables
        // instead of loading again.
        DocmData.InitPBTable<doc_card>("doc_card", ref DocmData.m_doc_card);
        DocmData.InitPBTable<doc_card_skill>("doc_card_skill", ref DocmData.m_doc_card_skill);
        DocmData.InitPBTable<doc_skill_effect>("doc_skill_effect", ref DocmData.m_doc_skill_effect);

        DocmData.InitDictionary<doc_card.CommonStruct>(ref DocmData.m_doc_card_dic, DocmData.GetCard().list);
        DocmData.InitDictionary<doc_card_skill.CommonStruct>(ref DocmData.m_doc_card_skill_dic, DocmData.GetCardSkill().list);
        DocmData.InitDictionary<doc_skill_effect.NameDescStruct>(ref DocmData.m_doc_skill_effect_dic, DocmData.GetSkillEffect().list);
    }

	public static doc_card GetCard()
	{
		if (DocmData.m_doc_card == null)
		{
			DocmData.InitPBTable<doc_card>("doc_card", ref DocmData.m_doc_card);
		}
        return DocmData.m_doc_card;
	}

    public static doc_card.CommonStruct GetCardByID(int id)
    {
        // Builds the index on the first lookup only; later calls return at once, so rows added to
        // the list afterwards are not seen.
        DocmData.InitDictionary<doc_card.CommonStruct>(ref DocmData.m_doc_card_dic, DocmData.GetCard().list);
        if(DocmData.m_doc_card_dic.ContainsKey(id))
            return DocmData.m_doc_card_dic[id];
        // A missing id yields null rather than throwing.
        return null;
    }

	public static doc_card_skill GetCardSkill()
	{
		if (DocmData.m_doc_card_skill == null)
		{
			DocmData.InitPBTable<doc_card_skill>("doc_card_skill", ref DocmData.m_doc_card_skill);
		}
		return DocmData.m_doc_card_skill;
	}

    public static doc_card_skill.CommonStruct GetCardSkillByID(int id)
    {
        DocmData.InitDictionary<doc_card_skill.CommonStruct>(ref DocmData.m_doc_card_skill_dic, DocmData.GetCardSkill().list);
        if(DocmData.m_doc_card_skill_dic.ContainsKey(id))
            return DocmData.m_doc_card_skill_dic[id];
        return null;
    }

	public static doc_skill_effect GetSkillEffect()
	{
		if (DocmData.m_doc_skill_effect == null)
		{
			DocmData.InitPBTable<doc_skill_effect>("doc_skill_effect", ref DocmData.m_doc_skill_effect);
		}
		return DocmData.m_doc_skill_effect;
	}

    public static string GetSkillEffectNameById(int id)
    {
        DocmData.InitDictionary<doc_skill_effect.NameDescStruct>(ref DocmData.m_doc_skill_effect_dic, DocmData.GetSkillEffect().list);
        if (DocmData.m_doc_skill_effect_dic.ContainsKey(id))
        {
            return DocmData.m_doc_skill_effect_dic[id].name;
        }
        // An unknown id returns a readable marker instead of null; for example, id 42 gives "not
        // exist: 42".
        return "not exist: " + id;
    }

	/// <summary>
	/// Skips all work when the table is cached. Otherwise it copies the table's raw bytes into a
	/// memory stream, rewinds it and deserializes; a parse failure is logged and leaves t
	/// unchanged.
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
        // The raw bytes are released after the attempt, whether parsing succeeded or not.
        tbl.m_data = null;
	}

    //create dictionary from list
    private static void InitDictionary<T>(ref Dictionary<int, T> dic, List<T> list) where T : ProtoBuf.IExtensible
    {
        // An index that already exists is kept as it is.
        if (dic != null){ return;}

        dic = new Dictionary<int, T>();

        for (int i = 0, count = list.Count; i < count; i++)
        {
            // The id comes from the row's runtime "id" property by reflection. Dictionary.Add
            // throws on a repeated id, so every id in a table must be distinct.
            int id = GetIntProperty<T>(list[i], "id");
            dic.Add(id, list[i]);
        }
    }

    private static int GetIntProperty<T>(T t, string property_name) where T : ProtoBuf.IExtensible
    {
        Type type = t.GetType();
        System.Reflection.PropertyInfo p = type.GetProperty(property_name);
        return (int)p.GetValue(t, null);
    }
}
