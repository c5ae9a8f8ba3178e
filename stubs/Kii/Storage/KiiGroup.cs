// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiGroup, groups kept in the store file's "groups".
using System;
using System.Collections.Generic;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
    public class KiiGroup
    {
        string m_name;
        IList<KiiUser> m_members;
        string m_id;

        internal KiiGroup(string name, IList<KiiUser> members)
        {
            m_name = name;
            m_members = members;
        }

        public Uri Uri
        {
            get { return new Uri("kiicloud://groups/" + m_id); }
        }

        /// <summary>
        /// Records the group only in the local store file, not on Kii Cloud, and takes its id from
        /// the store's counter on the first save.
        /// </summary>
        public void Save(KiiGroupCallback callback)
        {
            KiiAsync.Post(delegate()
            {
                KiiStore.Use(delegate(JsonObject root)
                {
                    JsonArray members = new JsonArray();
                    if (m_members != null)
                    {
                        foreach (KiiUser user in m_members)
                            members.Put(user.m_id);
                    }
                    if (m_id == null)
                        m_id = KiiStore.NewId(root);
                    KiiStore.List(root, "groups").Put(new JsonObject().Put("_id", m_id).Put("name", m_name).Put("members", members));
                    return 0;
                });
            }, delegate(Exception e)
            {
                callback(this, e);
            });
        }
    }
}
