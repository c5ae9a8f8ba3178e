// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiBaseObject, the JSON fields of an object or user.
using System.Collections.Generic;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
    public abstract class KiiBaseObject
    {
        internal JsonObject m_fields = new JsonObject();

        public object this[string key]
        {
            get { return m_fields.Get(key); }
            set { m_fields.Put(key, value); }
        }

        // Custom keys only; "_"-prefixed keys belong to the server.
        public IEnumerable<string> Keys()
        {
            List<string> keys = new List<string>();
            foreach (string key in m_fields.m_keys)
            {
                if (!key.StartsWith("_"))
                    keys.Add(key);
            }
            return keys;
        }
    }
}
