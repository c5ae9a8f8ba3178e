// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiServerCodeExecResult, {"returnedValue": ...} of a server-code call.
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
    public class KiiServerCodeExecResult
    {
        public JsonObject ReturnedValue { get; private set; }

        internal KiiServerCodeExecResult(JsonObject returnedValue)
        {
            ReturnedValue = returnedValue;
        }
    }
}
