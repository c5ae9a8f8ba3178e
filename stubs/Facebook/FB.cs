// Stand-in for Facebook SDK: FB, sign-in and Graph calls answered from the local social graph file (nothing is fetched).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Facebook;
using UnityEngine;

public static class FB
{
    // The Facebook id that signs in on this machine; when null, the graph file's "me".
    public static string TestUser = Environment.GetEnvironmentVariable("FB_USER");

    static string s_userId;
    static string s_token;

    public static bool IsLoggedIn
    {
        get { return s_userId != null; }
    }

    public static string UserId
    {
        get { return s_userId ?? string.Empty; }
    }

    public static string AccessToken
    {
        get { return s_token ?? string.Empty; }
    }

    static string SigningUser(JsonObject graph)
    {
        return TestUser ?? (string)graph["me"];
    }

    // Resumes the session kept in the graph file when it belongs to the user who signs in here.
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        // The SDK's Init sets up its platform with the app id from its settings; this one only
        // reads the graph file, so no app id or network is involved.
        JsonObject graph = FBGraph.Load();
        JsonObject session = graph["session"] as JsonObject;
        if (session != null && (string)session["user"] == SigningUser(graph))
        {
            s_userId = (string)session["user"];
            s_token = (string)session["token"];
        }
        FBDispatch.Post(delegate()
        {
            if (onInitComplete != null)
                onInitComplete();
        });
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        // No login dialog appears as in the SDK: sign-in succeeds without asking whenever the
        // signing user exists in the graph file, and scope is only echoed back as granted_scopes.
        FBDispatch.Post(delegate()
        {
            JsonObject graph = FBGraph.Load();
            string user = SigningUser(graph);
            FBResult result;
            if (FBGraph.User(graph, user) == null)
            {
                result = new FBResult("{\"cancelled\":true}", "no user " + user + " in the social graph");
            }
            else
            {
                s_userId = user;
                // The token is a random GUID in hex, not one issued by Facebook.
                s_token = Guid.NewGuid().ToString("N");
                FBGraph.User(graph, user)["installed"] = true;
                graph["session"] = new JsonObject { ["user"] = s_userId, ["token"] = s_token };
                FBGraph.Save(graph);
                JsonObject text = new JsonObject { ["user_id"] = s_userId, ["access_token"] = s_token, ["granted_scopes"] = scope };
                result = new FBResult(text.ToJsonString(), null);
            }
            if (callback != null)
                callback(result);
        });
    }

    public static void Logout()
    {
        s_userId = null;
        s_token = null;
        JsonObject graph = FBGraph.Load();
        graph.Remove("session");
        FBGraph.Save(graph);
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        // formData is ignored here, while the SDK sends it with the Graph request.
        Call(callback, graph => Graph(graph, query, method));
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
    {
        // The form is ignored here too, while the SDK posts it with the request.
        Call(callback, graph => Graph(graph, query, method));
    }

    // Sends a request from the user to each recipient (all friends when to is null; with the filter
    // "app_non_users", the friends who never signed in to the app).
    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        // No request dialog is shown, and maxRecipients is ignored; in the SDK it caps how many
        // people can be chosen in that dialog.
        Call(callback, delegate(JsonObject graph)
        {
            List<string> recipients = new List<string>();
            if (to != null)
                recipients.AddRange(to);
            else
            {
                foreach (JsonNode friend in FBGraph.User(graph, s_userId)["friends"] as JsonArray ?? new JsonArray())
                {
                    JsonObject user = FBGraph.User(graph, (string)friend);
                    if (filters == null || !filters.Contains("app_non_users") || user == null || (bool?)user["installed"] != true)
                        recipients.Add((string)friend);
                }
            }
            if (excludeIds != null)
                recipients.RemoveAll(id => Array.IndexOf(excludeIds, id) >= 0);
            string requestId = FBGraph.NewId(graph);
            JsonArray sentTo = new JsonArray();
            foreach (string id in recipients)
            {
                FBGraph.List(graph, "requests").Add(new JsonObject { ["id"] = requestId + "_" + id, ["from"] = s_userId, ["to"] = id, ["data"] = data, ["message"] = message, ["title"] = title });
                sentTo.Add(id);
            }
            return new JsonObject { ["request"] = requestId, ["to"] = sentTo };
        });
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
    {
        // No feed dialog opens, and mediaSource, actionName, actionLink, reference and properties
        // are dropped, whereas the SDK hands them to the dialog.
        Call(callback, delegate(JsonObject graph)
        {
            string id = s_userId + "_" + FBGraph.NewId(graph);
            FBGraph.List(graph, "feed").Add(new JsonObject { ["id"] = id, ["from"] = s_userId, ["to"] = string.IsNullOrEmpty(toId) ? s_userId : toId, ["link"] = link, ["name"] = linkName, ["caption"] = linkCaption, ["description"] = linkDescription, ["picture"] = picture });
            return new JsonObject { ["id"] = id };
        });
    }

    // Next frame: answer runs on the graph of the signed-in user (saved afterwards); null answers an error.
    static void Call(FacebookDelegate callback, Func<JsonObject, JsonNode> answer)
    {
        FBDispatch.Post(delegate()
        {
            FBResult result;
            if (s_userId == null)
            {
                result = new FBResult(string.Empty, "not logged in");
            }
            else
            {
                JsonObject graph = FBGraph.Load();
                JsonNode text = answer(graph);
                FBGraph.Save(graph);
                result = text == null ? new FBResult(string.Empty, "the social graph has no answer for this call") : new FBResult(text.ToJsonString(), null);
            }
            if (callback != null)
                callback(result);
        });
    }

    // me, me/friends, me/apprequests; POST me/photos; DELETE <request id>.
    static JsonNode Graph(JsonObject graph, string query, HttpMethod method)
    {
        string path = query.Split('?')[0].Trim('/');
        JsonObject me = FBGraph.User(graph, s_userId);
        JsonArray data = new JsonArray();
        if (me == null)
            return null;
        if (method == HttpMethod.GET && path == "me")
        {
            JsonObject node = (JsonObject)me.DeepClone();
            node.Remove("friends");
            node["id"] = s_userId;
            return node;
        }
        if (method == HttpMethod.GET && path == "me/friends")
        {
            foreach (JsonNode friend in me["friends"] as JsonArray ?? new JsonArray())
            {
                JsonObject user = FBGraph.User(graph, (string)friend);
                data.Add(new JsonObject { ["id"] = (string)friend, ["name"] = user == null ? (string)friend : (string)user["name"] });
            }
            return new JsonObject { ["data"] = data };
        }
        if (method == HttpMethod.GET && path == "me/apprequests")
        {
            foreach (JsonNode request in FBGraph.List(graph, "requests"))
            {
                if ((string)request["to"] != s_userId)
                    continue;
                JsonObject from = FBGraph.User(graph, (string)request["from"]);
                data.Add(new JsonObject { ["id"] = (string)request["id"], ["data"] = (string)request["data"], ["message"] = (string)request["message"], ["from"] = new JsonObject { ["id"] = (string)request["from"], ["name"] = from == null ? null : (string)from["name"] } });
            }
            return new JsonObject { ["data"] = data };
        }
        if (method == HttpMethod.POST && path == "me/photos")
        {
            string id = FBGraph.NewId(graph);
            FBGraph.List(graph, "photos").Add(new JsonObject { ["id"] = id, ["from"] = s_userId });
            return new JsonObject { ["id"] = id, ["post_id"] = s_userId + "_" + id };
        }
        if (method == HttpMethod.DELETE)
        {
            JsonArray requests = FBGraph.List(graph, "requests");
            foreach (JsonNode request in requests)
            {
                if ((string)request["id"] == path && (string)request["to"] == s_userId)
                {
                    requests.Remove(request);
                    return new JsonObject { ["success"] = true };
                }
            }
        }
        return null;
    }
}
