// Stand-in for JsonOrg (Kii Cloud SDK's org.json port): JsonArray, a list of JSON values.
using System.Collections.Generic;

namespace JsonOrg
{
    public class JsonArray
    {
        internal readonly List<object> m_values = new List<object>();

        public JsonArray Put(object value)
        {
            m_values.Add(value);
            return this;
        }

        internal int Length
        {
            get { return m_values.Count; }
        }

        internal object Get(int index)
        {
            return m_values[index];
        }

        public override string ToString()
        {
            return JsonText.Write(this);
        }
    }
}
