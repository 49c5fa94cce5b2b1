// Stand-in for the game's server: the HTTP account and game-data endpoints on 127.0.0.1:3000.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer
{
    static class Http
    {
        const string Bom = "\uFEFF";

        internal static void Start()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://" + Program.Host + ":3000/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    string body;
                    int status = 200;
                    lock (Program.Sync)
                        body = Answer(ctx.Request.Url.AbsolutePath, Query(ctx.Request.Url.Query), ref status);
                    Console.WriteLine($"http {ctx.Request.Url.PathAndQuery} -> {status} {(body.Length > 60 ? body.Substring(0, 60) + "..." : body)}");
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    ctx.Response.StatusCode = status;
                    ctx.Response.ContentType = "text/xml; charset=utf-8";
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        // Some callers escape the parameters and some don't, so a '+' is kept as it is.
        static Dictionary<string, string> Query(string query)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    ret[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return ret;
        }

        static string Answer(string path, Dictionary<string, string> q, ref int status)
        {
            q.TryGetValue("username", out string username);
            q.TryGetValue("password", out string password);
            switch (path)
            {
                case "/app/getGameData":
                    return Bom + Data.GameDataXml;

                case "/account/register":
                    if (string.IsNullOrWhiteSpace(username) || string.IsNullOrEmpty(password))
                        return "<Error>Username and password are required</Error>";
                    if (Account.All.ContainsKey(username))
                        return "<Error>Username is already taken</Error>";
                    Account.Register(username, password);
                    return "<Success />";

                case "/account/verify":
                    {
                        Account acc = Account.Verify(username, password);
                        return acc == null ? "<Error>Incorrect username or password</Error>" : Bom + acc.Xml();
                    }

                case "/account/purchaseCharSlot":
                    {
                        Account acc = Account.Verify(username, password);
                        if (acc == null)
                            return "<Error>Incorrect username or password</Error>";
                        if (acc.Silver < Account.SlotPrice)
                            return "<Error>Not enough silver</Error>";
                        acc.Silver -= Account.SlotPrice;
                        acc.MaxChars++;
                        return "<Success />";
                    }
            }
            status = 404;
            return "<Error>Unknown request</Error>";
        }
    }
}
