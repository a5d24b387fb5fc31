// Stand-in for the game's web API server: plain HTTP on 127.0.0.1 answering each path with the file of that path
// in the folder it is given (the path as is, or with ".json" added); no such file is a 404. A request whose query
// carries `name=value` is answered first by `<path>.<name>=<value>.json` where one ships (the answer for what it
// asks for: `friendList.status=0.json`, the invitations). In the text it sends, "${server}" becomes its own
// address, so that the links a file gives point back at it. Each request is logged (Debug.Log) and kept in
// `requests`. The path of a service behind the web API (`computed`) is answered by that service's stand-in,
// computed from the request's body. A sign-in answer it sends (data with a userid and a token) puts that account
// in the SmartFox stand-in's zone, as the game's two servers read one database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;

public class GameServer : IDisposable
{
    public class Request
    {
        public string method, path, query, body;
        public int status;
    }

    public readonly string folder;
    public readonly int port;
    public string url { get { return "http://127.0.0.1:" + port; } }
    /// <summary>The requests received, in order.</summary>
    public readonly List<Request> requests = new List<Request>();
    /// <summary>Paths answered by computing from the request's body: the stand-ins of the services behind the web API.</summary>
    static readonly Dictionary<string, Func<string, string>> computed = new Dictionary<string, Func<string, string>>
    {
        { EvalService.Path, EvalService.Answer },
    };
    readonly HttpListener listener = new HttpListener();

    public GameServer(string folder, int port = 0)
    {
        this.folder = Path.GetFullPath(folder);
        this.port = port > 0 ? port : FreePort();
        listener.Prefixes.Add(url + "/");
        listener.Start();
        Task.Run(Loop);
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            try { Answer(ctx); }
            catch (Exception ex) { Debug.LogException(ex); }
        }
    }

    void Answer(HttpListenerContext ctx)
    {
        var req = new Request
        {
            method = ctx.Request.HttpMethod,
            path = ctx.Request.Url.AbsolutePath,
            query = ctx.Request.Url.Query,
        };
        using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) req.body = reader.ReadToEnd();
        string file = Path.Combine(folder, Uri.UnescapeDataString(req.path).TrimStart('/'));
        // The answer for a query parameter's value first, where one ships.
        file = Path.GetFullPath(req.query.TrimStart('?').Split('&').Select(p => file + "." + p + ".json").FirstOrDefault(File.Exists) ?? file);
        if (!File.Exists(file)) file += ".json";
        byte[] answer;
        if (computed.TryGetValue(req.path, out Func<string, string> compute))
        {
            req.status = 200;
            answer = Encoding.UTF8.GetBytes(compute(req.body));
        }
        else if (file.StartsWith(folder) && File.Exists(file))
        {
            req.status = 200;
            answer = File.ReadAllBytes(file);
            if (file.EndsWith(".json"))
            {
                string text = Encoding.UTF8.GetString(answer).Replace("${server}", url);
                answer = Encoding.UTF8.GetBytes(text);
                OpenAccount(text);
            }
        }
        else
        {
            req.status = 404;
            answer = Encoding.UTF8.GetBytes("{\"status\":404,\"message\":\"Not found\"}");
        }
        lock (requests) requests.Add(req);
        Debug.Log("GameServer " + req.method + " " + req.path + req.query + " " + req.status);
        ctx.Response.StatusCode = req.status;
        ctx.Response.ContentLength64 = answer.Length;
        ctx.Response.OutputStream.Write(answer, 0, answer.Length);
        ctx.Response.Close();
    }

    static void OpenAccount(string text)
    {
        if (!text.Contains("\"token\"")) return;
        JObject data;
        try { data = JObject.Parse(text)["data"] as JObject; } catch (Exception) { return; }
        if (data == null || data["userid"] == null || data["token"] == null) return;
        var info = new SFSObject();
        info.PutUtfString("userName", (string)data["userid"]);
        info.PutUtfString("displayName", (string)data["display_name"] ?? "");
        info.PutUtfString("avatar", (string)data["avatar"] ?? "");
        info.PutUtfString("border", (string)data["border"] ?? "");
        info.PutLong("money", (long?)data["gold_money"] ?? 0);
        info.PutInt("elo", (int?)data["elo"] ?? 0);
        info.PutInt("eloUp", (int?)data["elo_up"] ?? 0);
        info.PutInt("userVip", (int?)data["user_vip"] ?? 0);
        lock (SmartFoxServer.Accounts) SmartFoxServer.Accounts[info.GetUtfString("userName")] = info;
    }

    public void Dispose()
    {
        if (listener.IsListening) listener.Stop();
        listener.Close();
    }
}
