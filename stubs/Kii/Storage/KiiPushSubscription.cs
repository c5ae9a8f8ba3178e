// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiPushSubscription, a user's bucket subscriptions in the store file.
using System;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
    public class KiiPushSubscription
    {
        KiiUser m_user;

        internal KiiPushSubscription(KiiUser user)
        {
            m_user = user;
        }

        // Index of the user's subscription to target in the store, -1 when there is none.
        int Find(JsonArray list, KiiSubscribable target)
        {
            // Only bucket targets work: a topic fails this cast, though the Kii SDK also
            // subscribes to topics.
            string bucket = ((KiiBucket)target).Scope;
            for (int i = 0; i < list.Length; i++)
            {
                JsonObject s = (JsonObject)list.Get(i);
                if ((string)s.Get("user") == m_user.m_id && (string)s.Get("bucket") == bucket)
                    return i;
            }
            return -1;
        }

        public void IsSubscribed(KiiSubscribable target, KiiCheckSubscriptionCallback callback)
        {
            bool subscribed = false;
            KiiAsync.Post(delegate()
            {
                subscribed = KiiStore.Use(root => Find(KiiStore.List(root, "subscriptions"), target) >= 0);
            }, delegate(Exception e)
            {
                callback(target, subscribed, e);
            });
        }

        public void Subscribe(KiiSubscribable target, KiiSubscriptionCallback callback)
        {
            KiiAsync.Post(delegate()
            {
                KiiStore.Use(delegate(JsonObject root)
                {
                    JsonArray list = KiiStore.List(root, "subscriptions");
                    if (Find(list, target) < 0)
                        list.Put(new JsonObject().Put("user", m_user.m_id).Put("bucket", ((KiiBucket)target).Scope));
                    return 0;
                });
            }, delegate(Exception e)
            {
                callback(target, e);
            });
        }
    }
}
