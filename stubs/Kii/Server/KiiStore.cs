// Stand-in for Kii Cloud (the game's server): the store file <persistentDataPath>/kii_store.json holding users, buckets, players and reward codes, and the price catalog.
using System;
using System.IO;
using JsonOrg;
using UnityEngine;

namespace KiiCorp.Cloud.Storage
{
    internal static class KiiStore
    {
        internal const string FileName = "kii_store.json";
        static readonly object s_lock = new object();

        // Reads the store, runs use on it and writes it back; nothing is written when use throws.
        internal static T Use<T>(Func<JsonObject, T> use)
        {
            lock (s_lock)
            {
                string path = Path.Combine(Application.persistentDataPath, FileName);
                JsonObject root = File.Exists(path) ? JsonObject.Parse(File.ReadAllText(path)) : new JsonObject();
                T result = use(root);
                File.WriteAllText(path, root.ToString());
                return result;
            }
        }

        // The server's prices and rewards, kii_catalog.json beside the stand-in, unless the store has its own
        internal static JsonObject Catalog()
        {
            return JsonObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "kii_catalog.json")));
        }

        internal static JsonObject Section(JsonObject root, string name)
        {
            if (!root.Has(name))
                root.Put(name, new JsonObject());
            return (JsonObject)root.Get(name);
        }

        internal static JsonArray List(JsonObject root, string name)
        {
            if (!root.Has(name))
                root.Put(name, new JsonArray());
            return (JsonArray)root.Get(name);
        }

        internal static JsonArray Bucket(JsonObject root, string scope)
        {
            return List(Section(root, "buckets"), scope);
        }

        internal static int IndexOf(JsonArray list, string id)
        {
            for (int i = 0; i < list.Length; i++)
            {
                if (id == ((JsonObject)list.Get(i)).Opt("_id") as string)
                    return i;
            }
            return -1;
        }

        internal static string NewId(JsonObject root)
        {
            int id = root.Has("lastId") ? Convert.ToInt32(root.Get("lastId")) + 1 : 1;
            root.Put("lastId", id);
            return id.ToString();
        }
    }
}
