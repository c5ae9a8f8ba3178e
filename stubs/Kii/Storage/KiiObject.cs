// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiObject, an object kept in a bucket of the store file.
using System;
using System.IO;
using System.Text;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
    public class KiiObject : KiiBaseObject
    {
        KiiBucket m_bucket;

        internal KiiObject(KiiBucket bucket)
        {
            m_bucket = bucket;
        }

        internal KiiObject(KiiBucket bucket, JsonObject data)
        {
            m_bucket = bucket;
            m_fields = JsonObject.Parse(data.ToString());
        }

        // Index of this object in its bucket, -1 when it is not saved there.
        int Find(JsonArray list)
        {
            return m_fields.Has("_id") ? KiiStore.IndexOf(list, (string)m_fields.Get("_id")) : -1;
        }

        public void Save(KiiObjectCallback callback)
        {
            KiiAsync.Post(delegate()
            {
                KiiStore.Use(delegate(JsonObject root)
                {
                    JsonArray list = KiiStore.Bucket(root, m_bucket.Scope);
                    if (!m_fields.Has("_id"))
                        m_fields.Put("_id", KiiStore.NewId(root));
                    int index = Find(list);
                    JsonObject copy = JsonObject.Parse(m_fields.ToString());
                    if (index < 0)
                        list.Put(copy);
                    else
                        list.m_values[index] = copy;
                    return 0;
                });
            }, delegate(Exception e)
            {
                callback(this, e);
            });
        }

        public void Delete(KiiObjectCallback callback)
        {
            KiiAsync.Post(delegate()
            {
                KiiStore.Use(delegate(JsonObject root)
                {
                    JsonArray list = KiiStore.Bucket(root, m_bucket.Scope);
                    int index = Find(list);
                    if (index < 0)
                        throw new CloudException(404, "OBJECT_NOT_FOUND");
                    list.m_values.RemoveAt(index);
                    return 0;
                });
                m_fields.Remove("_id");
            }, delegate(Exception e)
            {
                callback(this, e);
            });
        }

        // The body is the object's "_body" text in the store.
        public void DownloadBody(Stream outputStream, KiiObjectBodyDownloadCallback callback)
        {
            KiiAsync.Post(delegate()
            {
                string body = KiiStore.Use(delegate(JsonObject root)
                {
                    JsonArray list = KiiStore.Bucket(root, m_bucket.Scope);
                    int index = Find(list);
                    object text = index < 0 ? null : ((JsonObject)list.Get(index)).Opt("_body");
                    if (text == null)
                        throw new CloudException(404, "OBJECT_BODY_NOT_FOUND");
                    return (string)text;
                });
                // The stub writes the stored text as UTF-8 bytes, whereas the real SDK streams the
                // binary body that was uploaded to the object.
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                outputStream.Write(bytes, 0, bytes.Length);
            }, delegate(Exception e)
            {
                callback(this, outputStream, e);
            });
        }
    }
}
