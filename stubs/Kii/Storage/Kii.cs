// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): Kii, the entry point to buckets, groups and server code.
using System.Collections.Generic;

namespace KiiCorp.Cloud.Storage
{
    public class Kii
    {
        public enum Site
        {
            US,
            JP,
            CN,
            CN3
        }

        static bool s_initialized;

        // Starts the stand-in server's REST server code once.
        public static void Initialize(string appId, string appKey, Site site)
        {
            if (s_initialized)
                return;
            s_initialized = true;
            KiiRestServer.Start();
        }

        public static KiiBucket Bucket(string bucketName)
        {
            return new KiiBucket(bucketName, null);
        }

        public static KiiGroup Group(string groupName, IList<KiiUser> members)
        {
            return new KiiGroup(groupName, members);
        }

        public static KiiServerCodeEntry ServerCodeEntry(string entryName)
        {
            return new KiiServerCodeEntry(entryName);
        }
    }
}
