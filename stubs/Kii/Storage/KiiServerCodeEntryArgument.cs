// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiServerCodeEntryArgument, the JSON request of a server-code call.
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
    public class KiiServerCodeEntryArgument
    {
        internal JsonObject m_args;

        public static KiiServerCodeEntryArgument NewArgument(JsonObject args)
        {
            KiiServerCodeEntryArgument argument = new KiiServerCodeEntryArgument();
            argument.m_args = args;
            return argument;
        }
    }
}
