// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiQueryResult, the objects a query found.
using System.Collections.Generic;

namespace KiiCorp.Cloud.Storage
{
    public class KiiQueryResult<T> : List<T>
    {
    }
}
