// Stand-in engine helper: a small JSON reader/writer used by JsonUtility, PlayerPrefs and the asset loader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace StandIn
{
    internal sealed class JsonNumber { public readonly string Text; public JsonNumber(string t) { Text = t; } public override string ToString() => Text; }

    internal static class Json
    {
        public static object Parse(string s) { int i = 0; return Value(s, ref i); }

        static void Ws(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }
        static object Value(string s, ref int i)
        {
            Ws(s, ref i);
            if (i >= s.Length) throw new ArgumentException("JSON parse error: unexpected end");
            char c = s[i];
            if (c == '{')
            {
                var d = new Dictionary<string, object>(); i++; Ws(s, ref i);
                if (s[i] == '}') { i++; return d; }
                while (true)
                {
                    Ws(s, ref i); var k = Str(s, ref i); Ws(s, ref i);
                    if (s[i++] != ':') throw new ArgumentException("JSON parse error: ':' expected");
                    d[k] = Value(s, ref i); Ws(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    if (s[i++] == '}') return d;
                    throw new ArgumentException("JSON parse error: '}' expected");
                }
            }
            if (c == '[')
            {
                var l = new List<object>(); i++; Ws(s, ref i);
                if (s[i] == ']') { i++; return l; }
                while (true)
                {
                    l.Add(Value(s, ref i)); Ws(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    if (s[i++] == ']') return l;
                    throw new ArgumentException("JSON parse error: ']' expected");
                }
            }
            if (c == '"') return Str(s, ref i);
            if (string.CompareOrdinal(s, i, "true", 0, 4) == 0) { i += 4; return true; }
            if (string.CompareOrdinal(s, i, "false", 0, 5) == 0) { i += 5; return false; }
            if (string.CompareOrdinal(s, i, "null", 0, 4) == 0) { i += 4; return null; }
            int st = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            if (st == i) throw new ArgumentException("JSON parse error at " + i);
            return new JsonNumber(s.Substring(st, i - st));
        }
        static string Str(string s, ref int i)
        {
            if (s[i] != '"') throw new ArgumentException("JSON parse error: string expected at " + i);
            var sb = new StringBuilder(); i++;
            while (s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\') { sb.Append(c); continue; }
                c = s[i++];
                switch (c)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i, 4), 16)); i += 4; break;
                    default: sb.Append(c); break;
                }
            }
            i++;
            return sb.ToString();
        }

        public static string Write(object v, bool pretty = false) { var sb = new StringBuilder(); Write(sb, v, pretty, 0); return sb.ToString(); }
        static void Write(StringBuilder sb, object v, bool pretty, int depth)
        {
            switch (v)
            {
                case null: sb.Append("null"); break;
                case string s: Quote(sb, s); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case JsonNumber n: sb.Append(n.Text); break;
                case IDictionary<string, object> d:
                {
                    sb.Append('{'); bool first = true;
                    foreach (var kv in d)
                    {
                        if (!first) sb.Append(','); first = false;
                        if (pretty) sb.Append('\n').Append(' ', (depth + 1) * 4);
                        Quote(sb, kv.Key); sb.Append(pretty ? ": " : ":"); Write(sb, kv.Value, pretty, depth + 1);
                    }
                    if (pretty && !first) sb.Append('\n').Append(' ', depth * 4);
                    sb.Append('}'); break;
                }
                case IList<object> l:
                {
                    sb.Append('['); bool first = true;
                    foreach (var e in l)
                    {
                        if (!first) sb.Append(','); first = false;
                        if (pretty) sb.Append('\n').Append(' ', (depth + 1) * 4);
                        Write(sb, e, pretty, depth + 1);
                    }
                    if (pretty && !first) sb.Append('\n').Append(' ', depth * 4);
                    sb.Append(']'); break;
                }
                case IFormattable f: sb.Append(f.ToString(null, CultureInfo.InvariantCulture)); break;
                default: Quote(sb, v.ToString()); break;
            }
        }
        static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default: if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c); break;
                }
            }
            sb.Append('"');
        }
    }
}
