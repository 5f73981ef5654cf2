// Stands in for the game's own server behind Client: a small HTTP server on 127.0.0.1 (a free
// port) that makes accounts and records magatama purchases. POST, form fields; JSON answers
// whose values are all strings:
//   account/create                                                   -> status, user_id
//   purchase/app    (user_id, product_id, receipt)                   -> status, item_type, magatama
//   purchase/google (user_id, sku, order_id, signature, original_json) -> status, item_type, magatama
// A product "<app>_magatama_N" adds N to the user's paid total (magatama is the total after
// it); an unknown user or product answers {"status":"NG"}.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Web;

public static class GameServer
{
    private static readonly object gate = new object();
    private static string baseUrl;
    private static readonly Dictionary<string, int> paidTotals = new Dictionary<string, int>();
    private static int lastUserId;

    /// <summary>Starts the server once and returns its base URL, e.g. "http://127.0.0.1:40123/".</summary>
    public static string Start()
    {
        lock (gate)
        {
            if (baseUrl != null) return baseUrl;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            baseUrl = "http://127.0.0.1:" + port + "/";
            listener.BeginGetContext(OnRequest, listener);
            return baseUrl;
        }
    }

    private static void OnRequest(IAsyncResult ar)
    {
        HttpListener listener = (HttpListener)ar.AsyncState;
        HttpListenerContext ctx = listener.EndGetContext(ar);
        listener.BeginGetContext(OnRequest, listener);
        int code = 200;
        Dictionary<string, string> answer = new Dictionary<string, string> { { "status", "NG" } };
        string route = ctx.Request.Url.AbsolutePath.Trim('/');
        if (ctx.Request.HttpMethod != "POST" || (route != "account/create" && route != "purchase/app" && route != "purchase/google"))
        {
            code = 404;
        }
        else
        {
            try { answer = Handle(route, ReadForm(ctx.Request)); }
            catch (Exception e) { code = 500; Console.Error.WriteLine("GameServer: " + e.Message); }
        }
        byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
        ctx.Response.StatusCode = code;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body, 0, body.Length);
        ctx.Response.Close();
    }

    private static Dictionary<string, string> Handle(string route, NameValueCollection form)
    {
        lock (gate)
        {
            if (route == "account/create")
            {
                string id = (++lastUserId).ToString();
                paidTotals[id] = 0;
                return new Dictionary<string, string> { { "status", "OK" }, { "user_id", id } };
            }
            string user = form["user_id"] ?? string.Empty;
            string product = (route == "purchase/app" ? form["product_id"] : form["sku"]) ?? string.Empty;
            Match m = Regex.Match(product, "^[a-z]+_magatama_([0-9]{1,6})$");
            if (!paidTotals.ContainsKey(user) || !m.Success)
            {
                return new Dictionary<string, string> { { "status", "NG" } };
            }
            paidTotals[user] += int.Parse(m.Groups[1].Value);
            return new Dictionary<string, string> {
                { "status", "OK" }, { "item_type", product }, { "magatama", paidTotals[user].ToString() } };
        }
    }

    // Reads the url-encoded form that the WWW stand-in posts.
    private static NameValueCollection ReadForm(HttpListenerRequest request)
    {
        using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            return HttpUtility.ParseQueryString(reader.ReadToEnd());
    }
}
