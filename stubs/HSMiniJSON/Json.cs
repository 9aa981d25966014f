// Replacement for Helpshift's bundled MiniJSON (HSMiniJSON.Json): Deserialize turns JSON text into
// Dictionary<string, object>, List<object>, string, long, double, bool or null (through System.Text.Json).
using System.Collections.Generic;
using System.Text.Json;

namespace HSMiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return Read(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> o = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) o[p.Name] = Read(p.Value);
                    return o;
                case JsonValueKind.Array:
                    List<object> a = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) a.Add(Read(item));
                    return a;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Number:
                    long l;
                    if (e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                default:
                    return null;
            }
        }
    }
}
