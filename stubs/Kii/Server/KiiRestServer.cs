// Stand-in for Kii Cloud REST server code (the game's server): POST .../server-code/versions/current/<entry> on http://<GAME_SERVER>/.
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
        static readonly Regex s_path = new Regex("^/api/apps/[^/]+/server-code/versions/current/(CheckEmailAddress|CheckMacAddress|CreateNewId)$");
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
                if (match.Success && context.Request.HttpMethod == "POST")
                {
                    try
                    {
                        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                        string returned = KiiServerCode.Run(match.Groups[1].Value, JsonObject.Parse(body));
                        text = new JsonObject().Put("returnedValue", returned).ToString();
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
    }
}
