/*
 * Converts between JSONObject trees and data containers: lists and int-, long- or string-keyed
 * dictionaries of primitives or BaseData subclasses. Every TryParse overload passes the node to
 * one private walker that calls back once per array element with a null key or once per table
 * field with its key, and each overload only converts and stores. The out collection is always a
 * new one, holding whatever parsed, even when the method returns false. ToJson goes the other way
 * and writes int and long keys as decimal strings, so {5: 7} becomes a field "5" that the
 * int-keyed TryParse reads back as 5.
 */
using System;
using System.Collections.Generic;

public class BaseDataUtil
{
	#region TryParse
	/// <summary>
	/// T's own TryParse decides success; t is created even when it fails, so the out value is never
	/// null.
	/// </summary>
	public static bool TryParse<T>(JSONObject json, out T t) where T : BaseData, new()
	{
		t = new T();
		return t.TryParse(json);
	}
	/// <summary>
	/// A table input is accepted too: its keys are ignored and values are added in key order. A
	/// null node or any other node type gives an empty list and false.
	/// </summary>
	public static bool TryParse(JSONObject json, out List<int> list)
	{
		List<int> tmp_list = new List<int>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_list.Add(json_node.AsInt());
			}
		);
		list = tmp_list;
		return b;
	}
	public static bool TryParse(JSONObject json, out List<long> list)
	{
		List<long> tmp_list = new List<long>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_list.Add(json_node.AsLong());
			}
		);
		list = tmp_list;
		return b;
	}
	public static bool TryParse(JSONObject json, out List<float> list)
	{
		List<float> tmp_list = new List<float>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_list.Add(json_node.AsFloat());
			}
		);
		list = tmp_list;
		return b;
	}
	public static bool TryParse(JSONObject json, out List<string> list)
	{
		List<string> tmp_list = new List<string>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_list.Add(json_node.AsString());
			}
		);
		list = tmp_list;
		return b;
	}
	/// <summary>
	/// An element that fails to parse is skipped and makes the result false, while the rest are
	/// kept; e.g. three elements with a bad middle one give a list of two and false.
	/// </summary>
	public static bool TryParse<T>(JSONObject json, out List<T> list) where T : BaseData, new()
	{
		List<T> tmp_list = new List<T>();
		bool in_rst = true;
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				T t = new T();
				if (t.TryParse(json_node))
				{
					tmp_list.Add(t);
				}
				else
				{
					in_rst = false;
				}
			}
		);
		list = tmp_list;
		return b && in_rst;
	}
	/// <summary>
	/// Keys go through int.Parse: a non-numeric key throws FormatException, and two keys that parse
	/// to the same number, such as "1" and "01", make Dictionary.Add throw. An array input passes
	/// null keys, so int.Parse throws as well.
	/// </summary>
	public static bool TryParse(JSONObject json, out Dictionary<int, int> list)
	{
		Dictionary<int, int> tmp_dic = new Dictionary<int, int>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_dic.Add(int.Parse(key), json_node.AsInt());
			}
		);
		list = tmp_dic;
		return b;
	}
	public static bool TryParse(JSONObject json, out Dictionary<int, long> list)
	{
		Dictionary<int, long> tmp_dic = new Dictionary<int, long>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_dic.Add(int.Parse(key), json_node.AsLong());
			}
		);
		list = tmp_dic;
		return b;
	}
	public static bool TryParse(JSONObject json, out Dictionary<int, string> list)
	{
		Dictionary<int, string> tmp_dic = new Dictionary<int, string>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_dic.Add(int.Parse(key), json_node.AsString());
			}
		);
		list = tmp_dic;
		return b;
	}
	/// <summary>
	/// Same rule as the BaseData list: failing values are skipped, the others stored, and the
	/// result becomes false.
	/// </summary>
	public static bool TryParse<T>(JSONObject json, out Dictionary<int, T> list) where T : BaseData, new()
	{
		Dictionary<int, T> tmp_dic = new Dictionary<int, T>();
		bool in_rst = true;
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				T t = new T();
				if (t.TryParse(json_node))
				{
					tmp_dic.Add(int.Parse(key), t);
				}
				else
				{
					in_rst = false;
				}
			}
		);
		list = tmp_dic;
		return b && in_rst;
	}
	/// <summary>
	/// Keys go through long.Parse, with the same throwing cases as the int-keyed overloads.
	/// </summary>
	public static bool TryParse(JSONObject json, out Dictionary<long, int> list)
	{
		Dictionary<long, int> tmp_dic = new Dictionary<long, int>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_dic.Add(long.Parse(key), json_node.AsInt());
			}
		);
		list = tmp_dic;
		return b;
	}
	public static bool TryParse(JSONObject json, out Dictionary<long, long> list)
	{
		Dictionary<long, long> tmp_dic = new Dictionary<long, long>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_dic.Add(long.Parse(key), json_node.AsLong());
			}
		);
		list = tmp_dic;
		return b;
	}
	public static bool TryParse(JSONObject json, out Dictionary<long, string> list)
	{
		Dictionary<long, string> tmp_dic = new Dictionary<long, string>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_dic.Add(long.Parse(key), json_node.AsString());
			}
		);
		list = tmp_dic;
		return b;
	}
	public static bool TryParse<T>(JSONObject json, out Dictionary<long, T> list) where T : BaseData, new()
	{
		Dictionary<long, T> tmp_dic = new Dictionary<long, T>();
		bool in_rst = true;
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				T t = new T();
				if (t.TryParse(json_node))
				{
					tmp_dic.Add(long.Parse(key), t);
				}
				else
				{
					in_rst = false;
				}
			}
		);
		list = tmp_dic;
		return b && in_rst;
	}
	/// <summary>
	/// Keys are stored as given; an array input's null keys make Dictionary.Add throw
	/// ArgumentNullException, and duplicate keys throw too.
	/// </summary>
	public static bool TryParse(JSONObject json, out Dictionary<string, int> list)
	{
		Dictionary<string, int> tmp_dic = new Dictionary<string, int>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_dic.Add(key, json_node.AsInt());
			}
		);
		list = tmp_dic;
		return b;
	}
	public static bool TryParse(JSONObject json, out Dictionary<string, long> list)
	{
		Dictionary<string, long> tmp_dic = new Dictionary<string, long>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_dic.Add(key, json_node.AsLong());
			}
		);
		list = tmp_dic;
		return b;
	}
	public static bool TryParse(JSONObject json, out Dictionary<string, float> list)
	{
		Dictionary<string, float> tmp_dic = new Dictionary<string, float>();
		var b = TryParse(json, delegate (string key, JSONObject json_node)
		{
			tmp_dic.Add(key, json_node.AsFloat());
		}
		);
		list = tmp_dic;
		return b;
	}

	public static bool TryParse(JSONObject json, out Dictionary<string, double> list)
	{
		Dictionary<string, double> tmp_dic = new Dictionary<string, double>();
		var b = TryParse(json, delegate (string key, JSONObject json_node)
		{
			tmp_dic.Add(key, json_node.AsDouble());
		}
		);
		list = tmp_dic;
		return b;
	}
	public static bool TryParse(JSONObject json, out Dictionary<string, string> list)
	{
		Dictionary<string, string> tmp_dic = new Dictionary<string, string>();
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				tmp_dic.Add(key, json_node.AsString());
			}
		);
		list = tmp_dic;
		return b;
	}
	public static bool TryParse<T>(JSONObject json, out Dictionary<string, T> list) where T : BaseData, new()
	{
		Dictionary<string, T> tmp_dic = new Dictionary<string, T>();
		bool in_rst = true;
		var b = TryParse(json, delegate(string key, JSONObject json_node)
			{
				T t = new T();
				if (t.TryParse(json_node))
				{
					tmp_dic.Add(key, t);
				}
				else
				{
					in_rst = false;
				}
			}
		);
		list = tmp_dic;
		return b && in_rst;
	}
	#endregion

	#region ToJson
	/// <summary>
	/// A null dictionary gives an empty object.
	/// </summary>
	public static JSONObject ToJson(Dictionary<int, int> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		if (list != null)
		{
			foreach (var item in list)
			{
				json.AddField(item.Key.ToString(), item.Value);
			}
		}
		return json;
	}
	public static JSONObject ToJson(Dictionary<long, int> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		if (list != null)
		{
			foreach (var item in list)
			{
				json.AddField(item.Key.ToString(), item.Value);
			}
		}
		return json;
	}
	public static JSONObject ToJson(Dictionary<string, int> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		if (list != null)
		{
			foreach (var item in list)
			{
				json.AddField(item.Key, item.Value);
			}
		}
		return json;
	}
	public static JSONObject ToJson(Dictionary<int, long> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		if (list != null)
		{
			foreach (var item in list)
			{
				json.AddField(item.Key.ToString(), item.Value);
			}
		}
		return json;
	}
	/// <summary>
	/// Without a null check, a null dictionary throws NullReferenceException as soon as the foreach
	/// starts.
	/// </summary>
	public static JSONObject ToJson(Dictionary<long, long> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		foreach (var item in list)
		{
			json.AddField(item.Key.ToString(), item.Value);
		}
		return json;
	}
	public static JSONObject ToJson(Dictionary<string, long> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		foreach (var item in list)
		{
			json.AddField(item.Key, item.Value);
		}
		return json;
	}
	public static JSONObject ToJson(Dictionary<int, string> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		if (list != null)
		{
			foreach (var item in list)
			{
				json.AddField(item.Key.ToString(), item.Value);
			}
		}
		return json;
	}
	public static JSONObject ToJson(Dictionary<long, string> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		foreach (var item in list)
		{
			json.AddField(item.Key.ToString(), item.Value);
		}
		return json;
	}
	public static JSONObject ToJson(Dictionary<string, string> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		foreach (var item in list)
		{
			json.AddField(item.Key, item.Value);
		}
		return json;
	}
	/// <summary>
	/// Each BaseData value is written as its ToString text; a null dictionary gives an empty
	/// object.
	/// </summary>
	public static JSONObject ToJson<T>(Dictionary<int, T> list) where T : BaseData, new()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		if (list != null)
		{
			foreach (var item in list)
			{
				json.AddField(item.Key.ToString(), item.Value.ToString());
			}
		}
		return json;
	}
	public static JSONObject ToJson<T>(Dictionary<long, T> list) where T : BaseData, new()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		foreach (var item in list)
		{
			json.AddField(item.Key.ToString(), item.Value.ToString());
		}
		return json;
	}
	public static JSONObject ToJson<T>(Dictionary<string, T> list) where T : BaseData, new()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		foreach (var item in list)
		{
			json.AddField(item.Key, item.Value.ToString());
		}
		return json;
	}
	/// <summary>
	/// A null list gives an empty array; items are appended in list order.
	/// </summary>
	public static JSONObject ToJson(List<int> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
		if (list != null)
		{
			foreach (var item in list)
			{
				json.AddField(item);
			}
		}
		return json;
	}
	public static JSONObject ToJson(List<long> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
		if (list != null)
		{
			foreach (var item in list)
			{
				json.AddField(item);
			}
		}
		return json;
	}
	public static JSONObject ToJson(List<float> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
		if (list != null)
		{
			foreach (var item in list)
			{
				json.AddField(item);
			}
		}
		return json;
	}
	public static JSONObject ToJson(List<string> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
		if (list != null)
		{
			foreach (var item in list)
			{
				json.AddField(item);
			}
		}
		return json;
	}
	public static JSONObject ToJson<T>(List<T> list) where T : BaseData
	{
		JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
		if (list != null)
		{
			foreach (var item in list)
			{
				json.AddField(item.ToString());
			}
		}
		return json;
	}
	/// <summary>
	/// Builds a node from the object's ToString text; a null argument throws on the ToString call.
	/// </summary>
	public static JSONObject ToJson<T>(T list) where T : BaseData
	{
		return new JSONObject(list.ToString());
	}
	#endregion
	private delegate void Callback<T, U>(T arg1, U arg2);
	/// <summary>
	/// Only arrays and tables are walked; null or any other node type returns false without calling
	/// the callback. Table values are looked up by name for each key in json.keys.
	/// </summary>
	private static bool TryParse(JSONObject json, Callback<string, JSONObject> callback)
	{
		if (json != null)
		{
			if (json.IsArray())
			{
				for (int ti = 0, tc = json.list_count; ti < tc; ++ti)
				{
					callback(null, json[ti]);
				}
				return true;
			}
			else if (json.IsTable())
			{
				JSONObject.JsonBetterList<string> keys = json.keys;
				for (int ti = 0, tc = keys.Count; ti < tc; ++ti)
				{
					callback(keys[ti], json[keys[ti]]);
				}
				return true;
			}
		}
		return false;
	}
}
