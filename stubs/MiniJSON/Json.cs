// Stand-in for the MiniJSON parser: Json.Deserialize on System.Text.Json (objects, lists, long/double, strings, bools, null).
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON {
    public static class Json {
        // Invalid text gives null.
        public static object Deserialize(string json) {
            if (json == null) return null;
            try {
                using (JsonDocument doc = JsonDocument.Parse(json)) return convert(doc.RootElement);
            } catch (JsonException) {
                return null;
            }
        }

        private static object convert(JsonElement e) {
            switch (e.ValueKind) {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = convert(p.Value);
                    return d;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray()) l.Add(convert(x));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long n;
                    // An integer too big for a long comes back as a double here; MiniJSON's own
                    // parser gives 0 for it.
                    if (e.TryGetInt64(out n)) return n;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
