// Stand-in for the JSONObject script library: a JSON value (object, array, string, number, bool, null) with a recursive-descent parser and a compact printer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    internal enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    internal Type type = Type.NULL;
    internal List<string> keys = new List<string>();
    public List<JSONObject> list = new List<JSONObject>();
    public string str;
    internal double n;
    internal bool b;

    /// <summary>An empty object.</summary>
    public JSONObject() { type = Type.OBJECT; }

    /// <summary>An array of the given values.</summary>
    public JSONObject(JSONObject[] values)
    {
        type = Type.ARRAY;
        list.AddRange(values);
    }

    /// <summary>Parses JSON text; empty or malformed text gives a null value.</summary>
    public JSONObject(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return;
        try
        {
            int pos = 0;
            var parsed = Parse(text, ref pos);
            SkipSpace(text, ref pos);
            if (pos != text.Length) throw new FormatException("trailing text at " + pos);
            CopyFrom(parsed);
        }
        catch (FormatException) { }
    }

    private JSONObject(Type t) { type = t; }

    public static JSONObject CreateStringObject(string value) { return new JSONObject(Type.STRING) { str = value }; }

    internal static JSONObject Number(double value) { return new JSONObject(Type.NUMBER) { n = value }; }

    internal static JSONObject Bool(bool value) { return new JSONObject(Type.BOOL) { b = value }; }

    public int Count { get { return list.Count; } }

    public JSONObject this[int index] { get { return list[index]; } }

    public JSONObject this[string name] { get { return GetField(name); } }

    public void AddField(string name, string value) { AddField(name, value == null ? new JSONObject(Type.NULL) : CreateStringObject(value)); }
    public void AddField(string name, int value) { AddField(name, Number(value)); }
    public void AddField(string name, float value) { AddField(name, Number(double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture))); }

    public void AddField(string name, JSONObject value)
    {
        if (type == Type.NULL) type = Type.OBJECT;
        keys.Add(name);
        list.Add(value ?? new JSONObject(Type.NULL));
    }

    /// <summary>The value of the named field of an object, or null.</summary>
    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT) return null;
        int i = keys.IndexOf(name);
        return i < 0 ? null : list[i];
    }

    // The ref overloads set the variable only when the field exists with a matching type.
    public void GetField(ref string value, string name) { var f = GetField(name); if (f != null && f.type == Type.STRING) value = f.str; }
    public void GetField(ref int value, string name) { var f = GetField(name); if (f != null && f.type == Type.NUMBER) value = (int)f.n; }
    public void GetField(ref double value, string name) { var f = GetField(name); if (f != null && f.type == Type.NUMBER) value = f.n; }
    public void GetField(ref bool value, string name) { var f = GetField(name); if (f != null && f.type == Type.BOOL) value = f.b; }

    public override string ToString()
    {
        var sb = new StringBuilder();
        Print(sb);
        return sb.ToString();
    }

    private void CopyFrom(JSONObject o)
    {
        type = o.type; keys = o.keys; list = o.list; str = o.str; n = o.n; b = o.b;
    }

    private void Print(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING: Quote(sb, str); break;
            case Type.NUMBER:
                if (double.IsNaN(n) || double.IsInfinity(n)) sb.Append("null");
                else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.OBJECT:
            case Type.ARRAY:
                bool obj = type == Type.OBJECT;
                sb.Append(obj ? '{' : '[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    if (obj)
                    {
                        Quote(sb, keys[i]);
                        sb.Append(':');
                    }
                    list[i].Print(sb);
                }
                sb.Append(obj ? '}' : ']');
                break;
            default: sb.Append("null"); break;
        }
    }

    private static void Quote(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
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
                    if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }

    private static void SkipSpace(string s, ref int pos)
    {
        while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
    }

    private static JSONObject Parse(string s, ref int pos)
    {
        SkipSpace(s, ref pos);
        if (pos >= s.Length) throw new FormatException("unexpected end");
        char c = s[pos];
        if (c == '{')
        {
            var o = new JSONObject();
            pos++;
            SkipSpace(s, ref pos);
            if (Peek(s, pos) == '}') { pos++; return o; }
            while (true)
            {
                SkipSpace(s, ref pos);
                if (Peek(s, pos) != '"') throw new FormatException("key expected at " + pos);
                string key = ParseString(s, ref pos);
                SkipSpace(s, ref pos);
                Expect(s, ref pos, ':');
                o.AddField(key, Parse(s, ref pos));
                SkipSpace(s, ref pos);
                if (Peek(s, pos) == ',') { pos++; continue; }
                Expect(s, ref pos, '}');
                return o;
            }
        }
        if (c == '[')
        {
            var a = new JSONObject(Type.ARRAY);
            pos++;
            SkipSpace(s, ref pos);
            if (Peek(s, pos) == ']') { pos++; return a; }
            while (true)
            {
                a.list.Add(Parse(s, ref pos));
                SkipSpace(s, ref pos);
                if (Peek(s, pos) == ',') { pos++; continue; }
                Expect(s, ref pos, ']');
                return a;
            }
        }
        if (c == '"') return CreateStringObject(ParseString(s, ref pos));
        if (Word(s, ref pos, "true")) return Bool(true);
        if (Word(s, ref pos, "false")) return Bool(false);
        if (Word(s, ref pos, "null")) return new JSONObject(Type.NULL);
        int start = pos;
        while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0) pos++;
        double value;
        if (pos == start || !double.TryParse(s.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            throw new FormatException("value expected at " + start);
        return Number(value);
    }

    private static char Peek(string s, int pos) { return pos < s.Length ? s[pos] : '\0'; }

    private static void Expect(string s, ref int pos, char c)
    {
        if (Peek(s, pos) != c) throw new FormatException("'" + c + "' expected at " + pos);
        pos++;
    }

    private static bool Word(string s, ref int pos, string word)
    {
        if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0) return false;
        pos += word.Length;
        return true;
    }

    private static string ParseString(string s, ref int pos)
    {
        var sb = new StringBuilder();
        pos++;
        while (true)
        {
            if (pos >= s.Length) throw new FormatException("unterminated string");
            char c = s[pos++];
            if (c == '"') return sb.ToString();
            if (c != '\\')
            {
                sb.Append(c);
                continue;
            }
            char e = Peek(s, pos++);
            switch (e)
            {
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'u':
                    if (pos + 4 > s.Length) throw new FormatException("bad escape");
                    sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    pos += 4;
                    break;
                case '"': case '\\': case '/': sb.Append(e); break;
                default: throw new FormatException("bad escape at " + pos);
            }
        }
    }
}
