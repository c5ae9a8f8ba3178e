// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiClause, a condition on object fields.
using System;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
    public class KiiClause
    {
        internal Func<JsonObject, bool> m_test;

        KiiClause(Func<JsonObject, bool> test)
        {
            m_test = test;
        }

        public static KiiClause Equals(string key, object value)
        {
            // The stub tests each stored object's fields in memory, whereas the real SDK sends the
            // clause to Kii Cloud as part of a query.
            return new KiiClause(delegate(JsonObject data)
            {
                object field = data.Opt(key);
                if (field == null || value == null)
                    return field == value;
                if (field is string || value is string || field is bool || value is bool)
                    return field.Equals(value);
                return Convert.ToDouble(field) == Convert.ToDouble(value);
            });
        }

        public static KiiClause And(params KiiClause[] clauses)
        {
            return new KiiClause(data => Array.TrueForAll(clauses, c => c.m_test(data)));
        }

        public static KiiClause Or(params KiiClause[] clauses)
        {
            return new KiiClause(data => Array.Exists(clauses, c => c.m_test(data)));
        }
    }
}
