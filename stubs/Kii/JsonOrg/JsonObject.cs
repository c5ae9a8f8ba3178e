// Stand-in for JsonOrg (Kii Cloud SDK's org.json port): JsonObject, an ordered map of JSON values.
using System.Collections.Generic;

namespace JsonOrg
{
    public class JsonObject
    {
        internal readonly List<string> m_keys = new List<string>();
        internal readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public JsonObject()
        {
        }

        internal static JsonObject Parse(string json)
        {
            return (JsonObject)JsonText.Parse(json);
        }

        public JsonObject Put(string key, object value)
        {
            if (!m_values.ContainsKey(key))
            {
                m_keys.Add(key);
            }
            // A null value is stored and the key kept, so Has stays true; org.json instead removes
            // the key when null is put.
            m_values[key] = value;
            return this;
        }

        public bool Has(string key)
        {
            return m_values.ContainsKey(key);
        }

        internal object Get(string key)
        {
            object value;
            if (!m_values.TryGetValue(key, out value))
            {
                throw new KeyNotFoundException("JsonObject[" + key + "] not found.");
            }
            return value;
        }

        internal object Opt(string key)
        {
            object value;
            m_values.TryGetValue(key, out value);
            return value;
        }

        internal void Remove(string key)
        {
            if (m_values.Remove(key))
            {
                m_keys.Remove(key);
            }
        }

        public string GetString(string key)
        {
            object value = Get(key);
            return value as string ?? JsonText.Write(value);
        }

        public JsonObject GetJsonObject(string key)
        {
            JsonObject value = Get(key) as JsonObject;
            if (value == null)
            {
                throw new KeyNotFoundException("JsonObject[" + key + "] is not a JsonObject.");
            }
            return value;
        }

        public override string ToString()
        {
            return JsonText.Write(this);
        }
    }
}
