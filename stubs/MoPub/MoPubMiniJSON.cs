// Stands in for MoPubMiniJSON, the small JSON reader that ships with the MoPub ads SDK: the text
// is parsed by Newtonsoft.Json and handed back in MiniJSON's shapes.

using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MoPubMiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Objects come back as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, strings
        /// as string, whole numbers as long, other numbers as double, true/false as bool and null
        /// as null. Text that is not JSON gives null.
        /// </summary>
        public static object Deserialize(string json)
        {
            // Date-like strings stay strings, as MiniJSON leaves them.
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                try
                {
                    return ToObject(JToken.ReadFrom(reader));
                }
                catch (JsonReaderException)
                {
                    return null;
                }
            }
        }

        private static object ToObject(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dictionary[property.Name] = ToObject(property.Value);
                    }
                    return dictionary;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.String:
                    return token.Value<string>();
                default:
                    return null;
            }
        }
    }
}
