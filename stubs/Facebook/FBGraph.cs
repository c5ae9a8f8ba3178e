// Stand-in for Facebook (the social network): the local social graph file <persistentDataPath>/facebook_graph.json.
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook
{
    // { "me": id, "session": {user, token}, "users": {id: {name, friends: [id], installed: true once signed in to the app}}, "requests": [...], "photos": [...], "feed": [...] }
    internal static class FBGraph
    {
        internal const string FileName = "facebook_graph.json";

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        internal static JsonObject Load()
        {
            return File.Exists(FilePath) ? (JsonObject)JsonNode.Parse(File.ReadAllText(FilePath)) : new JsonObject();
        }

        internal static void Save(JsonObject graph)
        {
            File.WriteAllText(FilePath, graph.ToJsonString());
        }

        internal static JsonObject User(JsonObject graph, string id)
        {
            JsonObject users = graph["users"] as JsonObject;
            return id == null || users == null ? null : users[id] as JsonObject;
        }

        internal static JsonArray List(JsonObject graph, string name)
        {
            if (!(graph[name] is JsonArray))
                graph[name] = new JsonArray();
            return (JsonArray)graph[name];
        }

        internal static string NewId(JsonObject graph)
        {
            int id = graph["lastId"] == null ? 1 : (int)graph["lastId"] + 1;
            graph["lastId"] = id;
            return id.ToString();
        }
    }
}
