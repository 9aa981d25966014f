// Replacement for LitJson's JsonMapper: parses JSON text into JsonData (through System.Text.Json)
// and writes values, lists and dictionaries as JSON text.
using System;
using System.Text;
using System.Text.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            if (json == null) throw new ArgumentNullException("json");
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                return Read(doc.RootElement);
            }
        }

        public static string ToJson(object obj)
        {
            StringBuilder sb = new StringBuilder();
            JsonData.Write(JsonData.Wrap(obj), sb);
            return sb.ToString();
        }

        // Whole numbers read as int when they fit, else long; numbers with a fraction or exponent as double.
        private static JsonData Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonData o = new JsonData();
                    o.SetJsonType(JsonType.Object);
                    foreach (JsonProperty p in e.EnumerateObject()) o[p.Name] = Read(p.Value);
                    return o;
                case JsonValueKind.Array:
                    JsonData a = new JsonData();
                    a.SetJsonType(JsonType.Array);
                    foreach (JsonElement item in e.EnumerateArray()) a.Add(Read(item));
                    return a;
                case JsonValueKind.String:
                    return new JsonData(e.GetString());
                case JsonValueKind.True:
                    return new JsonData(true);
                case JsonValueKind.False:
                    return new JsonData(false);
                case JsonValueKind.Number:
                    string raw = e.GetRawText();
                    int i;
                    long l;
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
                    {
                        if (e.TryGetInt32(out i)) return new JsonData(i);
                        if (e.TryGetInt64(out l)) return new JsonData(l);
                    }
                    return new JsonData(e.GetDouble());
                default:
                    return null;
            }
        }
    }
}
