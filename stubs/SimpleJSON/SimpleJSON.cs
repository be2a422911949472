// Stand-in for SimpleJSON: a small real JSON parser and writer (JSONNode tree: JSONClass objects, JSONArray lists, JSONData leaves).
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }

    public class JSONNode
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Indexing a leaf gives a lazy node that equals null and reads as "" here, where
        /// SimpleJSON's base indexers return plain null, so reading .Value from a missing path does
        /// not throw in this stub.
        /// </summary>
        public virtual JSONNode this[int aIndex] => new JSONLazyCreator(this, null);
        public virtual JSONNode this[string aKey] { get => new JSONLazyCreator(this, aKey); set { } }
        public virtual string Value => "";
        public virtual int Count => 0;
        public virtual void Add(string aKey, JSONNode aItem) { }
        public void Add(JSONNode aItem) => Add(null, aItem);

        public int AsInt { get { double.TryParse(Value, NumberStyles.Float, Inv, out var v); return (int)v; } }
        public float AsFloat { get { float.TryParse(Value, NumberStyles.Float, Inv, out var v); return v; } }
        /// <summary>
        /// Text other than true/false counts as true when non-empty and not "0", so "0" reads false
        /// here, while SimpleJSON's AsBool treats any non-empty text, "0" included, as true.
        /// </summary>
        public bool AsBool { get { var s = Value; return bool.TryParse(s, out var b) ? b : !string.IsNullOrEmpty(s) && s != "0"; } }
        public virtual JSONArray AsArray => this as JSONArray;
        public virtual JSONClass AsObject => this as JSONClass;

        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
        internal virtual void Write(StringBuilder sb) => sb.Append("null");

        public static implicit operator JSONNode(string s) => new JSONData(s);
        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;
        internal virtual bool IsNull => false;
        /// <summary>
        /// A leaf equals a string with the same text, and a parsed JSON null or a lazy node equals
        /// null; SimpleJSON's operator compares references only, apart from a lazy node equalling
        /// null, so a node never equals a string there.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool an = ReferenceEquals(a, null) || a.IsNull, bn = b == null || b is JSONNode n && n.IsNull;
            if (an || bn) return an && bn;
            return b is string s && !(a is JSONClass || a is JSONArray) && a.Value == s;
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => base.GetHashCode();

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s ?? "")
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default: if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c); break;
                }
            sb.Append('"');
        }

        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            int i = 0;
            var n = ParseValue(aJSON, ref i);
            SkipWs(aJSON, ref i);
            if (i < aJSON.Length) throw new System.Exception("JSON Parse: unexpected '" + aJSON[i] + "' at " + i);
            return n;
        }

        static void SkipWs(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static JSONNode ParseValue(string s, ref int i)
        {
            SkipWs(s, ref i);
            if (i >= s.Length) throw new System.Exception("JSON Parse: unexpected end");
            char c = s[i];
            if (c == '{')
            {
                var o = new JSONClass(); i++;
                SkipWs(s, ref i);
                if (i < s.Length && s[i] == '}') { i++; return o; }
                while (true)
                {
                    SkipWs(s, ref i);
                    string key = s[i] == '"' ? ParseString(s, ref i) : ParseToken(s, ref i);
                    SkipWs(s, ref i);
                    Expect(s, ref i, ':');
                    o.Add(key, ParseValue(s, ref i));
                    SkipWs(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    Expect(s, ref i, '}');
                    return o;
                }
            }
            if (c == '[')
            {
                var a = new JSONArray(); i++;
                SkipWs(s, ref i);
                if (i < s.Length && s[i] == ']') { i++; return a; }
                while (true)
                {
                    a.Add(ParseValue(s, ref i));
                    SkipWs(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    Expect(s, ref i, ']');
                    return a;
                }
            }
            if (c == '"') return new JSONData(ParseString(s, ref i));
            string t = ParseToken(s, ref i);
            if (t == "null") return new JSONData(null, JSONData.Kind.Null);
            if (t == "true" || t == "false") return new JSONData(t, JSONData.Kind.Bool);
            if (double.TryParse(t, NumberStyles.Float, Inv, out _)) return new JSONData(t, JSONData.Kind.Number);
            return new JSONData(t);
        }

        static void Expect(string s, ref int i, char c)
        {
            if (i >= s.Length || s[i] != c) throw new System.Exception("JSON Parse: expected '" + c + "' at " + i);
            i++;
        }

        static string ParseToken(string s, ref int i)
        {
            int start = i;
            while (i < s.Length && ",:]}".IndexOf(s[i]) < 0 && !char.IsWhiteSpace(s[i])) i++;
            if (i == start) throw new System.Exception("JSON Parse: unexpected '" + (i < s.Length ? s[i].ToString() : "end") + "' at " + i);
            return s.Substring(start, i - start);
        }

        static string ParseString(string s, ref int i)
        {
            var sb = new StringBuilder(); i++;
            while (true)
            {
                if (i >= s.Length) throw new System.Exception("JSON Parse: unterminated string");
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
                    default: sb.Append(e); break;
                }
            }
        }
    }

    public class JSONData : JSONNode
    {
        internal enum Kind { String, Number, Bool, Null }
        string m_Data;
        Kind kind;

        internal JSONData(string aData, Kind aKind) { m_Data = aData; kind = aKind; }
        public JSONData(string aData) : this(aData, Kind.String) { }
        public JSONData(int aData) : this(aData.ToString(CultureInfo.InvariantCulture), Kind.Number) { }
        public JSONData(float aData) : this(aData.ToString("R", CultureInfo.InvariantCulture), Kind.Number) { }
        public JSONData(double aData) : this(aData.ToString("R", CultureInfo.InvariantCulture), Kind.Number) { }
        public JSONData(bool aData) : this(aData ? "true" : "false", Kind.Bool) { }

        public override string Value => m_Data ?? "";
        internal override bool IsNull => kind == Kind.Null;
        /// <summary>
        /// Numbers, booleans and null are written bare, using the kind recorded by the parser or
        /// the typed constructors, and only strings are quoted; SimpleJSON's JSONData writes every
        /// leaf as a quoted string.
        /// </summary>
        internal override void Write(StringBuilder sb)
        {
            if (kind == Kind.String) Quote(sb, m_Data);
            else sb.Append(kind == Kind.Null ? "null" : m_Data);
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex] => aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONLazyCreator(this, null);
        public override int Count => m_List.Count;
        public override void Add(string aKey, JSONNode aItem) => m_List.Add(aItem);
        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0) sb.Append(',');
                if (m_List[i] is null) sb.Append("null"); else m_List[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONClass : JSONNode
    {
        readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();
        public readonly JSONDict dict;
        public JSONClass() { dict = new JSONDict(m_Dict); }

        public override JSONNode this[string aKey]
        {
            get => aKey != null && m_Dict.TryGetValue(aKey, out var n) ? n : new JSONLazyCreator(this, aKey);
            set => Add(aKey, value);
        }
        /// <summary>
        /// An out-of-range index gives a lazy node here, where SimpleJSON's JSONClass returns null.
        /// </summary>
        public override JSONNode this[int aIndex] { get { int i = 0; foreach (var n in m_Dict.Values) if (i++ == aIndex) return n; return new JSONLazyCreator(this, null); } }
        public override int Count => m_Dict.Count;
        public override void Add(string aKey, JSONNode aItem) => m_Dict[aKey ?? System.Guid.NewGuid().ToString()] = aItem;
        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var kv in m_Dict)
            {
                if (!first) sb.Append(',');
                first = false;
                Quote(sb, kv.Key);
                sb.Append(':');
                if (kv.Value is null) sb.Append("null"); else kv.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    // The game reads an object's members through `dict`: keys, ContainsKey, and leaf values as their text.
    public class JSONDict
    {
        readonly Dictionary<string, JSONNode> d;
        internal JSONDict(Dictionary<string, JSONNode> d) { this.d = d; }
        public Dictionary<string, JSONNode>.KeyCollection Keys => d.Keys;
        public bool ContainsKey(string key) => d.ContainsKey(key);
        public object this[string key] { get { var n = d[key]; return n is JSONData ? n.Value : n; } }
    }

    // What a read of a missing member returns: equals null, reads as empty/0, and attaches itself to its parent when written to.
    internal class JSONLazyCreator : JSONNode
    {
        JSONNode m_Node;
        readonly string m_Key;
        public JSONLazyCreator(JSONNode aNode, string aKey) { m_Node = aNode; m_Key = aKey; }
        internal override bool IsNull => true;

        void Set(JSONNode aVal)
        {
            if (m_Node == null) return;
            m_Node.Add(m_Key, aVal);
            m_Node = null;
        }
        public override JSONArray AsArray { get { var a = new JSONArray(); Set(a); return a; } }
        public override JSONClass AsObject { get { var c = new JSONClass(); Set(c); return c; } }
        public override JSONNode this[int aIndex] => new JSONLazyCreator(this, null);
        public override JSONNode this[string aKey] { get => new JSONLazyCreator(this, aKey); set { var c = new JSONClass(); c.Add(aKey, value); Set(c); } }
        public override void Add(string aKey, JSONNode aItem)
        {
            JSONNode n = aKey == null ? new JSONArray() : new JSONClass();
            n.Add(aKey, aItem);
            Set(n);
        }
    }
}
