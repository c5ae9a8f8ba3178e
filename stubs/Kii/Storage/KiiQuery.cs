// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiQuery, a bucket query by clause (null = every object).
namespace KiiCorp.Cloud.Storage
{
    public class KiiQuery
    {
        internal KiiClause m_clause;

        public KiiQuery(KiiClause clause)
        {
            m_clause = clause;
        }
    }
}
