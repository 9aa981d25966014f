// Replacement for LitJson's JsonData: a JSON value (object, array, string, int, long, double, bool)
// with LitJson's indexers, key view, IDictionary/IList views, casts and ToJson.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    public enum JsonType
    {
        None,
        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean
    }

    public class JsonData : IList, IDictionary
    {
        private JsonType type;
        private object value;
        private OrderedDictionary<string, JsonData> obj;
        private List<JsonData> arr;

        public JsonData() { }
        public JsonData(bool v) { type = JsonType.Boolean; value = v; }
        public JsonData(int v) { type = JsonType.Int; value = v; }
        public JsonData(long v) { type = JsonType.Long; value = v; }
        public JsonData(double v) { type = JsonType.Double; value = v; }
        public JsonData(string v) { type = JsonType.String; value = v; }

        // Wraps a plain value; dictionaries and lists (as MiniJSON gives them) become objects and arrays.
        public JsonData(object v)
        {
            if (v is bool) { type = JsonType.Boolean; value = v; }
            else if (v is int) { type = JsonType.Int; value = v; }
            else if (v is long) { type = JsonType.Long; value = v; }
            else if (v is double) { type = JsonType.Double; value = v; }
            else if (v is float) { type = JsonType.Double; value = (double)(float)v; }
            else if (v is string) { type = JsonType.String; value = v; }
            else if (v is IDictionary)
            {
                SetJsonType(JsonType.Object);
                foreach (DictionaryEntry e in (IDictionary)v) obj[Convert.ToString(e.Key, CultureInfo.InvariantCulture)] = Wrap(e.Value);
            }
            else if (v is IEnumerable)
            {
                SetJsonType(JsonType.Array);
                foreach (object item in (IEnumerable)v) arr.Add(Wrap(item));
            }
            else throw new ArgumentException("Unable to wrap " + (v == null ? "null" : v.GetType().Name) + " with JsonData");
        }

        internal static JsonData Wrap(object v)
        {
            if (v == null) return null;
            JsonData d = v as JsonData;
            return d ?? new JsonData(v);
        }

        public bool IsArray { get { return type == JsonType.Array; } }
        public bool IsObject { get { return type == JsonType.Object; } }
        public bool IsString { get { return type == JsonType.String; } }
        public bool IsInt { get { return type == JsonType.Int; } }
        public bool IsLong { get { return type == JsonType.Long; } }
        public bool IsDouble { get { return type == JsonType.Double; } }
        public bool IsBoolean { get { return type == JsonType.Boolean; } }

        public JsonType GetJsonType() { return type; }

        public void SetJsonType(JsonType t)
        {
            if (type == t) return;
            type = t;
            value = null;
            obj = t == JsonType.Object ? new OrderedDictionary<string, JsonData>() : null;
            arr = t == JsonType.Array ? new List<JsonData>() : null;
            if (t == JsonType.String) value = string.Empty;
            else if (t == JsonType.Int) value = 0;
            else if (t == JsonType.Long) value = 0L;
            else if (t == JsonType.Double) value = 0.0;
            else if (t == JsonType.Boolean) value = false;
        }

        private OrderedDictionary<string, JsonData> EnsureObject()
        {
            if (type == JsonType.None) SetJsonType(JsonType.Object);
            if (type != JsonType.Object) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            return obj;
        }

        private List<JsonData> EnsureArray()
        {
            if (type == JsonType.None) SetJsonType(JsonType.Array);
            if (type != JsonType.Array) throw new InvalidOperationException("Instance of JsonData is not a list");
            return arr;
        }

        public int Count
        {
            get
            {
                if (type == JsonType.Array) return arr.Count;
                if (type == JsonType.Object) return obj.Count;
                if (type == JsonType.None) return 0;
                throw new InvalidOperationException("Instance of JsonData is not a collection");
            }
        }

        public ICollection<string> Keys { get { return EnsureObject().Keys; } }

        public JsonData this[string key]
        {
            get { return EnsureObject()[key]; }
            set { EnsureObject()[key] = value; }
        }

        public JsonData this[int index]
        {
            get { return type == JsonType.Object ? obj.GetAt(index).Value : EnsureArray()[index]; }
            set
            {
                if (type == JsonType.Object) obj.SetAt(index, value);
                else EnsureArray()[index] = value;
            }
        }

        public int Add(object v)
        {
            List<JsonData> list = EnsureArray();
            list.Add(Wrap(v));
            return list.Count - 1;
        }

        public static implicit operator JsonData(bool v) { return new JsonData(v); }
        public static implicit operator JsonData(int v) { return new JsonData(v); }
        public static implicit operator JsonData(long v) { return new JsonData(v); }
        public static implicit operator JsonData(double v) { return new JsonData(v); }
        public static implicit operator JsonData(string v) { return new JsonData(v); }

        private static Exception CastError(JsonData d, string what)
        {
            return new InvalidCastException("Instance of JsonData doesn't hold " + what + (d == null ? " (null)" : " (" + d.type + ")"));
        }

        private static bool IsNumber(JsonData d)
        {
            return d != null && (d.type == JsonType.Int || d.type == JsonType.Long || d.type == JsonType.Double);
        }

        // Numbers read back as int, long or double by their size and form; a cast takes any kind whose value fits.
        public static explicit operator int(JsonData d)
        {
            if (!IsNumber(d)) throw CastError(d, "an int");
            if (d.type == JsonType.Int) return (int)d.value;
            double v = Convert.ToDouble(d.value, CultureInfo.InvariantCulture);
            if (v < int.MinValue || v > int.MaxValue || v != Math.Floor(v)) throw CastError(d, "an int");
            return Convert.ToInt32(d.value, CultureInfo.InvariantCulture);
        }

        public static explicit operator long(JsonData d)
        {
            if (!IsNumber(d)) throw CastError(d, "a long");
            if (d.type == JsonType.Double)
            {
                double v = (double)d.value;
                if (v < long.MinValue || v > long.MaxValue || v != Math.Floor(v)) throw CastError(d, "a long");
            }
            return Convert.ToInt64(d.value, CultureInfo.InvariantCulture);
        }

        public static explicit operator double(JsonData d)
        {
            if (!IsNumber(d)) throw CastError(d, "a double");
            return Convert.ToDouble(d.value, CultureInfo.InvariantCulture);
        }

        public static explicit operator float(JsonData d)
        {
            return (float)(double)d;
        }

        public static explicit operator bool(JsonData d)
        {
            if (d == null || d.type != JsonType.Boolean) throw CastError(d, "a boolean");
            return (bool)d.value;
        }

        public static explicit operator string(JsonData d)
        {
            if (d == null) return null;
            if (d.type != JsonType.String) throw CastError(d, "a string");
            return (string)d.value;
        }

        public string ToJson()
        {
            StringBuilder sb = new StringBuilder();
            Write(this, sb);
            return sb.ToString();
        }

        public override string ToString()
        {
            switch (type)
            {
                case JsonType.Object: return "JsonData object";
                case JsonType.Array: return "JsonData array";
                case JsonType.None: return "Uninitialized JsonData";
                case JsonType.Double: return ((double)value).ToString("R", CultureInfo.InvariantCulture);
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        internal static void Write(JsonData d, StringBuilder sb)
        {
            if (d == null) { sb.Append("null"); return; }
            switch (d.type)
            {
                case JsonType.None:
                    sb.Append("{}");
                    break;
                case JsonType.Object:
                    sb.Append('{');
                    bool first = true;
                    foreach (KeyValuePair<string, JsonData> kv in d.obj)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteString(kv.Key, sb);
                        sb.Append(':');
                        Write(kv.Value, sb);
                    }
                    sb.Append('}');
                    break;
                case JsonType.Array:
                    sb.Append('[');
                    for (int i = 0; i < d.arr.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Write(d.arr[i], sb);
                    }
                    sb.Append(']');
                    break;
                case JsonType.String:
                    if (d.value == null) sb.Append("null");
                    else WriteString((string)d.value, sb);
                    break;
                case JsonType.Boolean:
                    sb.Append((bool)d.value ? "true" : "false");
                    break;
                case JsonType.Double:
                    string s = ((double)d.value).ToString("R", CultureInfo.InvariantCulture);
                    sb.Append(s);
                    if (s.IndexOf('.') < 0 && s.IndexOf('E') < 0) sb.Append(".0");
                    break;
                default:
                    sb.Append(Convert.ToString(d.value, CultureInfo.InvariantCulture));
                    break;
            }
        }

        private static void WriteString(string s, StringBuilder sb)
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

        // ICollection
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }
        void ICollection.CopyTo(Array array, int index)
        {
            if (type == JsonType.Object) ((ICollection)obj).CopyTo(array, index);
            else ((ICollection)EnsureArray()).CopyTo(array, index);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (type == JsonType.Object) return ((IDictionary)obj).GetEnumerator();
            return EnsureArray().GetEnumerator();
        }

        // IDictionary view (objects)
        bool IDictionary.IsFixedSize { get { return false; } }
        bool IDictionary.IsReadOnly { get { return false; } }
        ICollection IDictionary.Keys { get { return ((IDictionary)EnsureObject()).Keys; } }
        ICollection IDictionary.Values { get { return ((IDictionary)EnsureObject()).Values; } }
        object IDictionary.this[object key]
        {
            get { return EnsureObject()[(string)key]; }
            set { EnsureObject()[(string)key] = Wrap(value); }
        }
        void IDictionary.Add(object key, object v) { EnsureObject().Add((string)key, Wrap(v)); }
        void IDictionary.Clear() { EnsureObject().Clear(); }
        bool IDictionary.Contains(object key) { return EnsureObject().ContainsKey((string)key); }
        IDictionaryEnumerator IDictionary.GetEnumerator() { return ((IDictionary)EnsureObject()).GetEnumerator(); }
        void IDictionary.Remove(object key) { EnsureObject().Remove((string)key); }

        // IList view (arrays)
        bool IList.IsFixedSize { get { return false; } }
        bool IList.IsReadOnly { get { return false; } }
        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = Wrap(value); }
        }
        int IList.Add(object v) { return Add(v); }
        void IList.Clear() { EnsureArray().Clear(); }
        bool IList.Contains(object v) { return EnsureArray().Contains(Wrap(v)); }
        int IList.IndexOf(object v) { return EnsureArray().IndexOf(Wrap(v)); }
        void IList.Insert(int index, object v) { EnsureArray().Insert(index, Wrap(v)); }
        void IList.Remove(object v) { EnsureArray().Remove(Wrap(v)); }
        void IList.RemoveAt(int index) { EnsureArray().RemoveAt(index); }
    }
}
