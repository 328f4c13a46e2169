// Stand-in for Org.Json (Mono.Android binding of org.json): the JSON object a Graph request answers with.
using System.Collections.Generic;
using System.Text.Json;

namespace Org.Json
{
    /// <summary>A JSON object: names mapped to values.</summary>
    public class JSONObject : Java.Lang.Object
    {
        readonly Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

        public JSONObject()
        {
        }

        /// <summary>Parses a JSON object text; throws JSONException when it is not one.</summary>
        public JSONObject(string json)
        {
            try
            {
                using var document = JsonDocument.Parse(json);
                if (document.RootElement.ValueKind != JsonValueKind.Object)
                    throw new JSONException("Value " + json + " cannot be converted to JSONObject");
                foreach (var property in document.RootElement.EnumerateObject())
                    values[property.Name] = property.Value.Clone();
            }
            catch (JsonException exception)
            {
                throw new JSONException(exception.Message);
            }
        }

        public bool Has(string name) => values.ContainsKey(name);

        /// <summary>The value as a string (numbers and booleans as written); throws JSONException when missing.</summary>
        public string GetString(string name)
        {
            if (!values.TryGetValue(name, out var value))
                throw new JSONException("No value for " + name);
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        }

        public override string ToString() => JsonSerializer.Serialize(values);
    }

    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message) : base(message)
        {
        }
    }
}
