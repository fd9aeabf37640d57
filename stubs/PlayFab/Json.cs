// Stand-in for the PlayFab SDK's JSON helpers (PlayFab.Json): objects parse to JsonObject (a dictionary),
// arrays to JsonArray (a list), whole numbers to long and other numbers to double, as the SDK's parser
// does. Parsing is done by Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object>
    {
    }

    public class JsonArray : List<object>
    {
        /// <summary>The array as JSON text.</summary>
        public override string ToString() { return JsonConvert.SerializeObject(this); }
    }

    public static class JsonWrapper
    {
        public static object DeserializeObject(string json)
        {
            var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return ToPlain(JToken.ReadFrom(reader));
        }

        public static T DeserializeObject<T>(string json)
        {
            var value = DeserializeObject(json);
            return value is T ? (T)value : JsonConvert.DeserializeObject<T>(json);
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new JsonObject();
                    foreach (var property in ((JObject)token).Properties()) obj[property.Name] = ToPlain(property.Value);
                    return obj;
                case JTokenType.Array:
                    var array = new JsonArray();
                    array.AddRange(token.Children().Select(ToPlain));
                    return array;
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Null:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
