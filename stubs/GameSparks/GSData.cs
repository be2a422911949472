// Stand-in for the GameSparks SDK's data classes (GSData, GSObject, GSRequestData): JSON-backed dictionaries.
// Values are held as JSON reads them: Dictionary<string,object>, List<object>, double, string, bool, null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GameSparks.Core
{
    public class GSData
    {
        public IDictionary<string, object> BaseData;

        public GSData() : this(new Dictionary<string, object>()) { }
        public GSData(IDictionary<string, object> data) { BaseData = data ?? new Dictionary<string, object>(); }

        public string JSON { get { return GSJson.To(BaseData); } }
        public bool ContainsKey(string key) { return BaseData.ContainsKey(key); }
        public object Get(string key) { object v; return BaseData.TryGetValue(key, out v) ? v : null; }

        public string GetString(string key) { return Get(key) as string; }
        public double? GetDouble(string key) { return Get(key) as double?; }
        public long? GetNumber(string key) { return (long?)GetDouble(key); }
        public int? GetInt(string key) { return (int?)GetDouble(key); }
        public float? GetFloat(string key) { return (float?)GetDouble(key); }
        public bool? GetBoolean(string key) { return Get(key) as bool?; }
        public GSData GetObject(string key) { var d = Get(key) as IDictionary<string, object>; return d == null ? null : new GSData(d); }
        public List<object> GetObjectList(string key) { return Get(key) as List<object>; }
        public List<GSData> GetGSDataList(string key) { return GetObjectList(key)?.OfType<IDictionary<string, object>>().Select(d => new GSData(d)).ToList(); }

        public GSData Add(string key, object value) { BaseData[key] = GSJson.Normalize(value); return this; }
        public GSData AddString(string key, string value) { return Add(key, value); }
        public GSData AddNumber(string key, double? value) { return Add(key, value); }
        public GSData AddBoolean(string key, bool? value) { return Add(key, value); }
        public GSData AddObject(string key, GSData value) { return Add(key, value); }
        public GSData AddNumberList(string key, IEnumerable<int> value) { return Add(key, value?.Cast<object>().ToList()); }
        public GSData AddDate(string key, DateTime? value) { return Add(key, value?.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ")); }
        public GSData Remove(string key) { BaseData.Remove(key); return this; }
    }

    public class GSObject : GSData
    {
        public GSObject(IDictionary<string, object> data) : base(data) { }
    }

    public class GSRequestData : GSData { }

    // JSON text <-> plain values (numbers as double, as the SDK hands them to the game).
    public static class GSJson
    {
        static readonly JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string To(object value)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                using (var w = new Utf8JsonWriter(ms, options)) Write(w, value);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object v)
        {
            v = Normalize(v);
            if (v == null) w.WriteNullValue();
            else if (v is string s) w.WriteStringValue(s);
            else if (v is bool b) w.WriteBooleanValue(b);
            else if (v is double d) w.WriteNumberValue(d);
            else if (v is IDictionary<string, object> map)
            {
                w.WriteStartObject();
                foreach (var kv in map) { w.WritePropertyName(kv.Key); Write(w, kv.Value); }
                w.WriteEndObject();
            }
            else { w.WriteStartArray(); foreach (var e in (List<object>)v) Write(w, e); w.WriteEndArray(); }
        }

        public static object From(string json)
        {
            using (var doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var map = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) map[p.Name] = Read(p.Value);
                    return map;
                case JsonValueKind.Array: return e.EnumerateArray().Select(Read).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        // Brings any value the game adds to the plain JSON form.
        public static object Normalize(object v)
        {
            if (v == null || v is string || v is bool || v is double || v is List<object> || v is Dictionary<string, object>) return v;
            if (v is GSData g) return g.BaseData;
            if (v is IDictionary<string, object> m) return m;
            if (v is System.Collections.IEnumerable list) return list.Cast<object>().Select(Normalize).ToList();
            if (v is IConvertible) return Convert.ToDouble(v);
            return v.ToString();
        }
    }
}
