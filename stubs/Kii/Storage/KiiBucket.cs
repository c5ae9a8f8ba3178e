// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiBucket, an app- or user-scope list of objects in the store file.
using System;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
    public class KiiBucket : KiiSubscribable
    {
        internal string m_name;
        internal KiiUser m_owner;

        internal KiiBucket(string name, KiiUser owner)
        {
            m_name = name;
            m_owner = owner;
        }

        // Key of the bucket in the store: its name, or "<user id>/<name>" for a user's bucket.
        internal string Scope
        {
            get { return m_owner == null ? m_name : m_owner.m_id + "/" + m_name; }
        }

        public KiiObject NewKiiObject()
        {
            return new KiiObject(this);
        }

        public void Query(KiiQuery query, KiiQueryCallback<KiiObject> callback)
        {
            KiiQueryResult<KiiObject> result = new KiiQueryResult<KiiObject>();
            KiiAsync.Post(delegate()
            {
                KiiStore.Use(delegate(JsonObject root)
                {
                    JsonArray list = KiiStore.Bucket(root, Scope);
                    for (int i = 0; i < list.Length; i++)
                    {
                        JsonObject data = (JsonObject)list.Get(i);
                        if (query.m_clause == null || query.m_clause.m_test(data))
                            result.Add(new KiiObject(this, data));
                    }
                    return 0;
                });
            }, delegate(Exception e)
            {
                callback(e == null ? result : null, e);
            });
        }
    }
}
