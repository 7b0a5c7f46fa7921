// Stand-in for the project's customised JSONObject plug-in: a JSON tree with real parsing and serialisation.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JsonUtils
{
    // Game files write `using JsonUtils;` but use nothing from it; the namespace only has to exist.
    internal static class JsonUtilsNamespace { }
}

namespace TinyJSON
{
    // The element type of JSONObject.AsArray as the game names it: a JSONObject seen through its int indexer.
    public class Node
    {
        public Node this[int index] { get { return ((JSONObject)this)[index]; } }
    }
}

public class JSONObject : TinyJSON.Node
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public class JsonBetterList<T> : BetterList<T>
    {
        public int Count { get { return size; } }
    }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public JsonBetterList<string> keys;
    public string str;
    public double n;
    public bool b;
    private long m_long;
    private bool m_is_long;

    public JSONObject() { }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.ARRAY || t == Type.OBJECT)
        {
            list = new List<JSONObject>();
        }
        if (t == Type.OBJECT)
        {
            keys = new JsonBetterList<string>();
        }
    }

    public JSONObject(bool v)
    {
        type = Type.BOOL;
        b = v;
    }

    public JSONObject(int v) : this((long)v) { }

    public JSONObject(long v)
    {
        type = Type.NUMBER;
        n = v;
        m_long = v;
        m_is_long = true;
    }

    // through the float's shortest text, so 0.1f writes as 0.1
    public JSONObject(float v) : this(double.Parse(v.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)) { }

    public JSONObject(double v)
    {
        type = Type.NUMBER;
        n = v;
    }

    // Parses JSON; text that is not JSON becomes a string value.
    public JSONObject(string s)
    {
        if (s == null)
        {
            return;
        }
        if (!TryParse(s))
        {
            type = Type.STRING;
            str = s;
        }
    }

    public JSONObject(byte[] bytes) : this(bytes, false) { }

    // Bytes that are not JSON give a NULL object (all callers pass false as second argument).
    public JSONObject(byte[] bytes, bool unused)
    {
        if (bytes != null)
        {
            TryParse(Encoding.UTF8.GetString(bytes).TrimEnd('\0'));
        }
    }

    public static JSONObject StringJson(string s)
    {
        JSONObject obj = new JSONObject(Type.STRING);
        obj.str = s;
        return obj;
    }

    public static bool IsValid(JSONObject obj)
    {
        return obj != null && obj.type != Type.NULL;
    }

    public static bool IsObject(JSONObject obj)
    {
        return obj != null && obj.type == Type.OBJECT;
    }

    public int list_count { get { return list == null ? 0 : list.Count; } }
    // the number of children: an array's elements too (the game reads arrays by keys_count)
    public int keys_count { get { return list == null ? 0 : list.Count; } }
    public string keys_at(int i) { return keys[i]; }
    public int n1 { get { return (int)AsLong(); } }
    public long l { get { return AsLong(); } }

    public bool IsNull() { return type == Type.NULL; }
    public bool IsArray() { return type == Type.ARRAY; }
    public bool IsTable() { return type == Type.OBJECT; }

    public new JSONObject this[int index]
    {
        get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
        set { list[index] = value; }
    }

    public JSONObject this[string key]
    {
        get { return GetField(key); }
        set { SetField(key, value); }
    }

    public bool HasField(string name)
    {
        return keys != null && keys.IndexOf(name) != -1;
    }

    public JSONObject GetField(string name)
    {
        int i = keys == null ? -1 : keys.IndexOf(name);
        return i == -1 ? null : list[i];
    }

    public void SetField(string name, JSONObject obj)
    {
        int i = keys == null ? -1 : keys.IndexOf(name);
        if (i == -1)
        {
            AddField(name, obj);
        }
        else
        {
            list[i] = obj;
        }
    }

    // Array element at index; missing elements before it are nulls (the scene fills an array by index).
    public void SetField(int index, JSONObject obj)
    {
        while (list_count <= index)
        {
            AddField(new JSONObject());
        }
        list[index] = obj;
    }

    public void AddField(JSONObject obj)
    {
        if (type == Type.NULL)
        {
            type = Type.ARRAY;
        }
        if (list == null)
        {
            list = new List<JSONObject>();
        }
        list.Add(obj);
    }

    public void AddField(string val) { AddField(new JSONObject(val)); }
    public void AddField(int val) { AddField(new JSONObject(val)); }
    public void AddField(long val) { AddField(new JSONObject(val)); }
    public void AddField(float val) { AddField(new JSONObject(val)); }

    public void AddField(string name, JSONObject obj)
    {
        if (type != Type.OBJECT)
        {
            type = Type.OBJECT;
            list = new List<JSONObject>();
            keys = new JsonBetterList<string>();
        }
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }

    // string values parse like new JSONObject(string) (BaseData lists pass their JSON text)
    public void AddField(string name, string val) { AddField(name, new JSONObject(val)); }
    public void AddField(string name, int val) { AddField(name, new JSONObject(val)); }
    public void AddField(string name, long val) { AddField(name, new JSONObject(val)); }
    public void AddField(string name, float val) { AddField(name, new JSONObject(val)); }
    public void AddField(string name, double val) { AddField(name, new JSONObject(val)); }
    public void AddField(string name, bool val) { AddField(name, new JSONObject(val)); }

    public void Clear()
    {
        if (list != null)
        {
            list.Clear();
        }
        if (keys != null)
        {
            keys.Clear();
        }
    }

    public List<TinyJSON.Node> AsArray() { return list == null ? new List<TinyJSON.Node>() : new List<TinyJSON.Node>(list); }
    public int AsInt() { return (int)AsLong(); }
    public float AsFloat() { return (float)AsDouble(); }
    public string AsString() { return type == Type.STRING ? str : type == Type.NULL ? string.Empty : ToString(); }

    public long AsLong()
    {
        if (type == Type.NUMBER)
        {
            return m_is_long ? m_long : (long)n;
        }
        long v;
        if (type == Type.STRING && long.TryParse(str, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out v))
        {
            return v;
        }
        return (long)AsDouble();
    }

    public double AsDouble()
    {
        double d;
        switch (type)
        {
            case Type.NUMBER: return n;
            case Type.BOOL: return b ? 1 : 0;
            case Type.STRING: return double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            default: return 0;
        }
    }

    public bool AsBool()
    {
        switch (type)
        {
            case Type.BOOL: return b;
            case Type.NUMBER: return n != 0;
            case Type.STRING: return str == "true" || str == "1";
            default: return false;
        }
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    private void Write(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING:
                WriteString(sb, str);
                break;
            case Type.NUMBER:
                if (m_is_long)
                {
                    sb.Append(m_long);
                }
                else if (double.IsNaN(n) || double.IsInfinity(n))
                {
                    sb.Append("null");
                }
                else
                {
                    sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
                }
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.ARRAY:
            case Type.OBJECT:
                bool is_obj = type == Type.OBJECT;
                sb.Append(is_obj ? '{' : '[');
                for (int i = 0; i < list_count; ++i)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    if (is_obj)
                    {
                        WriteString(sb, keys[i]);
                        sb.Append(':');
                    }
                    if (list[i] == null)
                    {
                        sb.Append("null");
                    }
                    else
                    {
                        list[i].Write(sb);
                    }
                }
                sb.Append(is_obj ? '}' : ']');
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    private static void WriteString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s ?? string.Empty)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < ' ')
                    {
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        sb.Append(c);
                    }
                    break;
            }
        }
        sb.Append('"');
    }

    // ---- parsing: fills this object from text, false (and unchanged) when the text is not one JSON value
    private bool TryParse(string text)
    {
        int pos = 0;
        JSONObject val = ParseValue(text, ref pos);
        SkipSpace(text, ref pos);
        if (val == null || pos != text.Length)
        {
            return false;
        }
        type = val.type;
        list = val.list;
        keys = val.keys;
        str = val.str;
        n = val.n;
        b = val.b;
        m_long = val.m_long;
        m_is_long = val.m_is_long;
        return true;
    }

    private static void SkipSpace(string s, ref int pos)
    {
        while (pos < s.Length && char.IsWhiteSpace(s[pos]))
        {
            ++pos;
        }
    }

    private static JSONObject ParseValue(string s, ref int pos)
    {
        SkipSpace(s, ref pos);
        if (pos >= s.Length)
        {
            return null;
        }
        char c = s[pos];
        if (c == '{' || c == '[')
        {
            bool is_obj = c == '{';
            char end = is_obj ? '}' : ']';
            JSONObject obj = new JSONObject(is_obj ? Type.OBJECT : Type.ARRAY);
            ++pos;
            SkipSpace(s, ref pos);
            if (pos < s.Length && s[pos] == end)
            {
                ++pos;
                return obj;
            }
            while (true)
            {
                string key = null;
                if (is_obj)
                {
                    SkipSpace(s, ref pos);
                    key = ParseString(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (key == null || pos >= s.Length || s[pos] != ':')
                    {
                        return null;
                    }
                    ++pos;
                }
                JSONObject val = ParseValue(s, ref pos);
                if (val == null)
                {
                    return null;
                }
                if (is_obj)
                {
                    obj.AddField(key, val);
                }
                else
                {
                    obj.AddField(val);
                }
                SkipSpace(s, ref pos);
                if (pos >= s.Length)
                {
                    return null;
                }
                if (s[pos] == end)
                {
                    ++pos;
                    return obj;
                }
                if (s[pos] != ',')
                {
                    return null;
                }
                ++pos;
            }
        }
        if (c == '"')
        {
            string str = ParseString(s, ref pos);
            return str == null ? null : StringJson(str);
        }
        if (Word(s, ref pos, "true"))
        {
            return new JSONObject(true);
        }
        if (Word(s, ref pos, "false"))
        {
            return new JSONObject(false);
        }
        if (Word(s, ref pos, "null"))
        {
            return new JSONObject();
        }
        int start = pos;
        while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) != -1)
        {
            ++pos;
        }
        string num = s.Substring(start, pos - start);
        long lv;
        double dv;
        if (num.IndexOfAny(new char[] { '.', 'e', 'E' }) == -1 && long.TryParse(num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out lv))
        {
            return new JSONObject(lv);
        }
        if (num.Length > 0 && double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out dv))
        {
            return new JSONObject(dv);
        }
        return null;
    }

    private static bool Word(string s, ref int pos, string word)
    {
        if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0)
        {
            return false;
        }
        pos += word.Length;
        return true;
    }

    private static string ParseString(string s, ref int pos)
    {
        if (pos >= s.Length || s[pos] != '"')
        {
            return null;
        }
        StringBuilder sb = new StringBuilder();
        for (++pos; pos < s.Length; ++pos)
        {
            char c = s[pos];
            if (c == '"')
            {
                ++pos;
                return sb.ToString();
            }
            if (c != '\\')
            {
                sb.Append(c);
                continue;
            }
            if (++pos >= s.Length)
            {
                return null;
            }
            switch (s[pos])
            {
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'u':
                    int code;
                    if (pos + 4 >= s.Length || !int.TryParse(s.Substring(pos + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                    {
                        return null;
                    }
                    sb.Append((char)code);
                    pos += 4;
                    break;
                default: sb.Append(s[pos]); break;
            }
        }
        return null;
    }
}
