// Stand-in for LitJson (JsonData, JsonMapper), handing the parsing and writing on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public class JsonException : Exception { public JsonException(string message) : base(message) { } }

    // A JSON value; enumerating an object yields its values, as LitJson does.
    public class JsonData : IEnumerable
    {
        readonly JToken token;

        public JsonData() { token = new JObject(); }
        public JsonData(string s) { token = new JValue(s); }
        internal JsonData(JToken t) { token = t ?? JValue.CreateNull(); }

        internal static JsonData Wrap(JToken t) { return t == null || t.Type == JTokenType.Null ? null : new JsonData(t); }

        bool HoldsInt { get { if (token.Type != JTokenType.Integer) return false; long v = token.Value<long>(); return v >= int.MinValue && v <= int.MaxValue; } }

        public int Count
        {
            get
            {
                if (token is JObject o) return o.Count;
                if (token is JArray a) return a.Count;
                throw new InvalidOperationException("Instance of JsonData is not a list or a dictionary");
            }
        }

        // A missing key throws KeyNotFoundException, as in LitJson.
        public JsonData this[string prop]
        {
            get
            {
                if (!(token is JObject o)) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
                if (!o.TryGetValue(prop, out JToken t)) throw new KeyNotFoundException("The given key '" + prop + "' was not present in the dictionary.");
                return Wrap(t);
            }
        }

        public JsonData this[int index]
        {
            get
            {
                if (token is JArray a) return Wrap(a[index]);
                if (token is JObject o) { int i = 0; foreach (JProperty p in o.Properties()) if (i++ == index) return Wrap(p.Value); throw new ArgumentOutOfRangeException(nameof(index)); }
                throw new InvalidOperationException("Instance of JsonData is not a list");
            }
        }

        public IEnumerator GetEnumerator()
        {
            if (token is JArray a) { foreach (JToken t in a) yield return Wrap(t); }
            else if (token is JObject o) { foreach (JProperty p in o.Properties()) yield return Wrap(p.Value); }
            else throw new InvalidOperationException("Instance of JsonData is not a list or a dictionary");
        }

        public static explicit operator string(JsonData d)
        {
            if (d == null || d.token.Type != JTokenType.String) throw new InvalidCastException("Instance of JsonData doesn't hold a string");
            return d.token.Value<string>();
        }

        public static explicit operator int(JsonData d)
        {
            if (d == null || !d.HoldsInt) throw new InvalidCastException("Instance of JsonData doesn't hold an int");
            return d.token.Value<int>();
        }

        public static explicit operator bool(JsonData d)
        {
            if (d == null || d.token.Type != JTokenType.Boolean) throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
            return d.token.Value<bool>();
        }

        public static implicit operator JsonData(string s) { return new JsonData(s); }

        // Same type and value (LitJson's Equals).
        public bool Equals(JsonData x) { return x != null && JToken.DeepEquals(token, x.token) && (token.Type == x.token.Type); }
        public override bool Equals(object obj)
        {
            if (obj is JsonData d) return Equals(d);
            if (obj is string s) return Equals(new JsonData(s));
            return false;
        }
        public override int GetHashCode() { return token.ToString(Formatting.None).GetHashCode(); }

        public string ToJson() { return token.ToString(Formatting.None); }

        public override string ToString()
        {
            switch (token.Type)
            {
                case JTokenType.Object: return "JsonData object";
                case JTokenType.Array: return "JsonData array";
                case JTokenType.String: return token.Value<string>();
                case JTokenType.Boolean: return token.Value<bool>().ToString();
                case JTokenType.Float: return token.Value<double>().ToString();
                case JTokenType.Integer: return token.Value<long>().ToString();
            }
            return string.Empty;
        }
    }

    public class JsonMapper
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };

        public static JsonData ToObject(string json)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            JToken t;
            try { t = JsonConvert.DeserializeObject<JToken>(json, settings); }
            catch (JsonReaderException ex) { throw new JsonException(ex.Message); }
            if (t == null) throw new JsonException("Input doesn't evaluate to proper JSON text");
            return JsonData.Wrap(t);
        }
    }
}
