// Stand-in for Kii Cloud REST server code (the game's server): POST .../server-code/versions/current/<entry>, and a user's sign-up (POST .../users) and sign-in (POST /api/oauth2/token), on http://<GAME_SERVER>/.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using JsonOrg;
using UnityEngine;

namespace KiiCorp.Cloud.Storage
{
    internal static class KiiRestServer
    {
        /// <summary>
        /// The app id segment matches anything and no X-Kii-AppID, X-Kii-AppKey or Authorization
        /// header is read, while Kii Cloud checks the app credentials on every request.
        /// </summary>
        static readonly Regex s_path = new Regex("^/api/apps/[^/]+/server-code/versions/current/(CheckEmailAddress|CheckMacAddress|CreateNewId)$");
        static readonly Regex s_users = new Regex("^(/api/apps/[^/]+/users|/api/oauth2/token)$");
        static HttpListener s_listener;

        // Listens on the GAME_SERVER setting (default 127.0.0.1:8084); every other path answers 404.
        internal static void Start()
        {
            string host = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(host))
                host = "127.0.0.1:8084";
            s_listener = new HttpListener();
            s_listener.Prefixes.Add("http://" + host + "/");
            try
            {
                s_listener.Start();
            }
            catch (Exception e)
            {
                Debug.LogError("[kii server] cannot listen on " + host + ": " + e.Message);
                return;
            }
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        static void Serve()
        {
            while (true)
            {
                HttpListenerContext context = s_listener.GetContext();
                int status = 404;
                string text = "{\"errorCode\":\"NOT_FOUND\"}";
                Match match = s_path.Match(context.Request.Url.AbsolutePath);
                bool user = s_users.IsMatch(context.Request.Url.AbsolutePath);
                if ((match.Success || user) && context.Request.HttpMethod == "POST")
                {
                    try
                    {
                        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                        if (user)
                        {
                            text = User(context.Request.Url.AbsolutePath.EndsWith("/token"), JsonObject.Parse(body)).ToString();
                        }
                        else
                        {
                            string returned = KiiServerCode.Run(match.Groups[1].Value, JsonObject.Parse(body.Length == 0 ? "{}" : body));
                            text = new JsonObject().Put("returnedValue", returned).ToString();
                        }
                        status = 200;
                    }
                    catch (Exception e)
                    {
                        status = 400;
                        text = new JsonObject().Put("errorCode", e.Message).ToString();
                    }
                }
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        // Sign-up ({loginName, password}) keeps a new user in the store; sign-in ({username, password}) answers a token.
        static JsonObject User(bool signIn, JsonObject a)
        {
            return KiiStore.Use(delegate(JsonObject root)
            {
                JsonObject users = KiiStore.Section(root, "users");
                string name = a.Opt(signIn ? "username" : "loginName") as string;
                JsonObject record = name == null ? null : users.Opt(name) as JsonObject;
                if (!signIn)
                {
                    if (name == null || record != null)
                        throw new CloudException(409, "USER_ALREADY_EXISTS");
                    record = new JsonObject().Put("id", KiiStore.NewId(root)).Put("password", a.Opt("password")).Put("fields", new JsonObject());
                    users.Put(name, record);
                    return new JsonObject().Put("userID", record.Get("id")).Put("loginName", name);
                }
                if (record == null || (string)record.Get("password") != a.Opt("password") as string)
                    throw new CloudException(400, "invalid_grant");
                // The access token is a random GUID that no later request here is checked against,
                // and expires_in is always 86400.
                return new JsonObject().Put("id", record.Get("id")).Put("access_token", Guid.NewGuid().ToString("N")).Put("expires_in", 86400);
            });
        }
    }
}
