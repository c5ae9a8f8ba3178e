// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiServerCodeEntry, runs an entry of the stand-in server code.
using System;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
    public class KiiServerCodeEntry
    {
        string m_name;

        internal KiiServerCodeEntry(string name)
        {
            m_name = name;
        }

        public KiiServerCodeExecResult Execute(KiiServerCodeEntryArgument argument)
        {
            // Runs the entry in process through KiiServerCode.Run instead of calling Kii Cloud.
            string returned = KiiServerCode.Run(m_name, argument.m_args);
            return new KiiServerCodeExecResult(new JsonObject().Put("returnedValue", returned));
        }

        public void Execute(KiiServerCodeEntryArgument argument, KiiServerCodeEntryCallback callback)
        {
            KiiServerCodeExecResult result = null;
            KiiAsync.Post(delegate()
            {
                result = Execute(argument);
            }, delegate(Exception e)
            {
                if (callback != null)
                    callback(this, argument, result, e);
            });
        }
    }
}
