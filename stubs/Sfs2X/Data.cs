// Stand-in for the SmartFoxServer 2X client API: the data containers (ISFSObject/SFSObject, ISFSArray/SFSArray)
// that carry request and response parameters. Values keep their .NET type; a typed Get converts numbers between
// types and answers a missing key with the type's default (0, false, null).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// Unlike the SmartFoxServer 2X ISFSObject, which also has members such as GetKeys, GetShort,
    /// PutNull and RemoveElement, this stub offers only the getters and setters declared here.
    /// </summary>
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        bool IsNull(string key);
        int Size();
        string ToJson();

        bool GetBool(string key);
        int GetInt(string key);
        long GetLong(string key);
        float GetFloat(string key);
        double GetDouble(string key);
        string GetUtfString(string key);
        string GetText(string key);
        ISFSObject GetSFSObject(string key);
        ISFSArray GetSFSArray(string key);

        void PutBool(string key, bool val);
        void PutInt(string key, int val);
        void PutLong(string key, long val);
        void PutFloat(string key, float val);
        void PutDouble(string key, double val);
        void PutUtfString(string key, string val);
        void PutText(string key, string val);
        void PutSFSObject(string key, ISFSObject val);
        void PutSFSArray(string key, ISFSArray val);
    }

    /// <summary>
    /// To add elements this stub offers only AddInt and AddSFSObject, where the library's ISFSArray
    /// also adds strings, booleans, longs, doubles and nulls.
    /// </summary>
    public interface ISFSArray : IEnumerable
    {
        int Size();
        int Count { get; }
        bool Contains(object obj);
        string ToJson();

        bool GetBool(int index);
        int GetInt(int index);
        long GetLong(int index);
        float GetFloat(int index);
        double GetDouble(int index);
        string GetUtfString(int index);
        ISFSObject GetSFSObject(int index);
        ISFSArray GetSFSArray(int index);

        void AddInt(int val);
        void AddSFSObject(ISFSObject val);
    }

    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();


        public bool ContainsKey(string key) { return data.ContainsKey(key); }
        public bool IsNull(string key) { return !data.TryGetValue(key, out object v) || v == null; }
        public int Size() { return data.Count; }
        public string ToJson() { return JsonConvert.SerializeObject(Plain(this)); }
        public override string ToString() { return ToJson(); }

        private object Get(string key) { data.TryGetValue(key, out object v); return v; }
        public bool GetBool(string key) { return ToBool(Get(key)); }
        public int GetInt(string key) { return ToInt(Get(key)); }
        public long GetLong(string key) { return ToLong(Get(key)); }
        public float GetFloat(string key) { return (float)ToDouble(Get(key)); }
        public double GetDouble(string key) { return ToDouble(Get(key)); }
        public string GetUtfString(string key) { return ToStr(Get(key)); }
        public string GetText(string key) { return ToStr(Get(key)); }
        public ISFSObject GetSFSObject(string key) { return Get(key) as ISFSObject; }
        public ISFSArray GetSFSArray(string key) { return Get(key) as ISFSArray; }

        public void PutBool(string key, bool val) { data[key] = val; }
        public void PutInt(string key, int val) { data[key] = val; }
        public void PutLong(string key, long val) { data[key] = val; }
        public void PutFloat(string key, float val) { data[key] = val; }
        public void PutDouble(string key, double val) { data[key] = val; }
        public void PutUtfString(string key, string val) { data[key] = val; }
        public void PutText(string key, string val) { data[key] = val; }
        public void PutSFSObject(string key, ISFSObject val) { data[key] = val; }
        public void PutSFSArray(string key, ISFSArray val) { data[key] = val; }

        // Conversions shared by the array and the variables.
        internal static bool ToBool(object v) { return v != null && Convert.ToBoolean(v, CultureInfo.InvariantCulture); }
        internal static int ToInt(object v) { return v == null ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture); }
        internal static long ToLong(object v) { return v == null ? 0L : Convert.ToInt64(v, CultureInfo.InvariantCulture); }
        internal static double ToDouble(object v) { return v == null ? 0.0 : Convert.ToDouble(v, CultureInfo.InvariantCulture); }
        internal static string ToStr(object v) { return v == null ? null : v as string ?? Convert.ToString(v, CultureInfo.InvariantCulture); }

        /// <summary>A deep copy of a value, as the network would deliver it (objects and arrays are copied).</summary>
        internal static object Copy(object v)
        {
            if (v is SFSObject o)
            {
                SFSObject c = new SFSObject();
                foreach (KeyValuePair<string, object> kv in o.data) c.data[kv.Key] = Copy(kv.Value);
                return c;
            }
            if (v is SFSArray a)
            {
                SFSArray c = new SFSArray();
                foreach (object e in a) c.Add(Copy(e));
                return c;
            }
            return v;
        }

        internal static object Plain(object v)
        {
            if (v is SFSObject o) return o.data.ToDictionary(kv => kv.Key, kv => Plain(kv.Value));
            if (v is SFSArray a) return a.Cast<object>().Select(Plain).ToList();
            return v;
        }
    }

    public class SFSArray : ISFSArray
    {
        private readonly List<object> items = new List<object>();


        public int Size() { return items.Count; }
        public int Count { get { return items.Count; } }
        public bool Contains(object obj) { return items.Contains(obj); }
        public string ToJson() { return JsonConvert.SerializeObject(SFSObject.Plain(this)); }
        public override string ToString() { return ToJson(); }
        /// <summary>Yields the elements themselves: foreach (ISFSObject o in array), foreach (int i in array).</summary>
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        internal void Add(object val) { items.Add(val); }

        public bool GetBool(int index) { return SFSObject.ToBool(items[index]); }
        public int GetInt(int index) { return SFSObject.ToInt(items[index]); }
        public long GetLong(int index) { return SFSObject.ToLong(items[index]); }
        public float GetFloat(int index) { return (float)SFSObject.ToDouble(items[index]); }
        public double GetDouble(int index) { return SFSObject.ToDouble(items[index]); }
        public string GetUtfString(int index) { return SFSObject.ToStr(items[index]); }
        public ISFSObject GetSFSObject(int index) { return items[index] as ISFSObject; }
        public ISFSArray GetSFSArray(int index) { return items[index] as ISFSArray; }

        public void AddInt(int val) { items.Add(val); }
        public void AddSFSObject(ISFSObject val) { items.Add(val); }
    }
}
