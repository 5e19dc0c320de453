// Small replacement for the SmartFoxServer 2X client (Sfs2X.Entities.Data): SFSObject, a typed key/value container; numbers convert between int, long, float and double on Get*.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        string[] GetKeys();
        int GetInt(string key);
        long GetLong(string key);
        float GetFloat(string key);
        bool GetBool(string key);
        string GetUtfString(string key);
        ISFSObject GetSFSObject(string key);
        ISFSArray GetSFSArray(string key);
        void PutInt(string key, int value);
        void PutLong(string key, long value);
        void PutFloat(string key, float value);
        void PutBool(string key, bool value);
        void PutUtfString(string key, string value);
        void PutSFSObject(string key, ISFSObject value);
        void PutSFSArray(string key, ISFSArray value);
    }

    public class SFSObject : ISFSObject
    {
        readonly Dictionary<string, object> data = new Dictionary<string, object>();


        /// <summary>
        /// A JSON object as an SFSObject: objects become SFSObjects, arrays SFSArrays, whole numbers int
        /// (long when they do not fit), other numbers double, and strings, bools and null stay as they are.
        /// </summary>
        public static ISFSObject NewFromJsonData(string json)
        {
            using (var doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("The JSON data is not an object");
                return (SFSObject)FromJson(doc.RootElement);
            }
        }

        internal static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new SFSObject();
                    foreach (var p in e.EnumerateObject()) obj.data[p.Name] = FromJson(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    var arr = new SFSArray();
                    foreach (var item in e.EnumerateArray()) arr.Add(FromJson(item));
                    return arr;
                case JsonValueKind.Number:
                    if (e.TryGetInt32(out int i)) return i;
                    if (e.TryGetInt64(out long l)) return l;
                    return e.GetDouble();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public bool ContainsKey(string key) { return data.ContainsKey(key); }
        public string[] GetKeys() { return new List<string>(data.Keys).ToArray(); }

        // A missing key gives null for strings, objects and arrays, and throws for numbers and bools,
        // as the real client does.
        object Value(string key) { data.TryGetValue(key, out object v); return v; }
        object Required(string key)
        {
            if (!data.TryGetValue(key, out object v) || v == null) throw new KeyNotFoundException("SFSObject has no value for '" + key + "'");
            return v;
        }

        /// <summary>
        /// Any stored number converts here: a float or double truncates (3.9 gives 3), and a long
        /// beyond the int range wraps in the default unchecked context (3000000000 gives
        /// -1294967296). The real client's GetInt only unboxes, so a value stored as long or double
        /// fails its cast there instead.
        /// </summary>
        public int GetInt(string key) { return (int)Numbers.ToLong(Required(key), key); }
        public long GetLong(string key) { return Numbers.ToLong(Required(key), key); }
        public float GetFloat(string key) { return (float)Numbers.ToDouble(Required(key), key); }
        public bool GetBool(string key) { return (bool)Required(key); }
        public string GetUtfString(string key) { return (string)Value(key); }
        public ISFSObject GetSFSObject(string key) { return (ISFSObject)Value(key); }
        public ISFSArray GetSFSArray(string key) { return (ISFSArray)Value(key); }

        public void PutInt(string key, int value) { data[key] = value; }
        public void PutLong(string key, long value) { data[key] = value; }
        public void PutFloat(string key, float value) { data[key] = value; }
        public void PutBool(string key, bool value) { data[key] = value; }
        public void PutUtfString(string key, string value) { data[key] = value; }
        public void PutSFSObject(string key, ISFSObject value) { data[key] = value; }
        public void PutSFSArray(string key, ISFSArray value) { data[key] = value; }

        /// <summary>A deep copy, as the object would arrive after crossing the network.</summary>
        internal static ISFSObject Copy(ISFSObject source)
        {
            if (source == null) return null;
            var copy = new SFSObject();
            foreach (var pair in ((SFSObject)source).data) copy.data[pair.Key] = CopyValue(pair.Value);
            return copy;
        }

        internal static object CopyValue(object value)
        {
            if (value is SFSObject o) return Copy(o);
            if (value is SFSArray a) return a.Copy();
            return value;
        }
    }

    static class Numbers
    {
        internal static long ToLong(object v, object where)
        {
            switch (v)
            {
                case int i: return i;
                case long l: return l;
                case short s: return s;
                case byte b: return b;
                case float f: return (long)f;
                case double d: return (long)d;
                default: throw new InvalidCastException("'" + where + "' holds a " + v.GetType().Name + ", not a number");
            }
        }

        internal static double ToDouble(object v, object where)
        {
            switch (v)
            {
                case float f: return f;
                case double d: return d;
                default: return ToLong(v, where);
            }
        }
    }
}
