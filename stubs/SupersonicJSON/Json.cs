// Replacement for the small JSON reader shipped in the ad SDK (SupersonicJSON.Json): Deserialize hands
// the text on to System.Text.Json and gives Dictionary<string, object>, List<object>, string, long,
// double, bool or null, as its callers cast them; text that is not JSON gives null.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SupersonicJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var document = JsonDocument.Parse(json)) return Value(document.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Value(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Value(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Value).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
