using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DraroLio.zalbenix.util
{
    /// <summary>
    /// Decodes JSON text into Hashtable (object), ArrayList (array) or the plain value.
    /// </summary>
    class JSON
    {
        /// <summary>
        /// Throws on text that is not one whole JSON value.
        /// </summary>
        public static object JsonDecode(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                JToken token = JToken.ReadFrom(reader);
                if (reader.Read())
                {
                    throw new JsonReaderException("Text after the JSON value");
                }
                return ToObject(token);
            }
        }

        private static object ToObject(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Hashtable hash = new Hashtable();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        hash[property.Name] = ToObject(property.Value);
                    }
                    return hash;
                case JTokenType.Array:
                    ArrayList list = new ArrayList();
                    foreach (JToken item in token)
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
