// Stand-in for Unity Analytics: a custom event is recorded, not sent, as a line of JSON ({"name":...,"data":{...}})
// appended to Analytics.log in the data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Directory.CreateDirectory(Engine.dataPath);
            string line = JsonSerializer.Serialize(new Dictionary<string, object> { { "name", customEventName }, { "data", eventData } }, s_options);
            File.AppendAllText(Path.Combine(Engine.dataPath, "Analytics.log"), line + "\n");
            return AnalyticsResult.Ok;
        }
    }
}
