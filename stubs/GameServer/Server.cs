// Stands in for the game's server: HTTP on 127.0.0.1 (API, config text, media, bundles, uploads) and the QR sign-in WebSocket.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>
    /// 一次请求
    /// </summary>
    public class Req
    {
        public string Path;
        public JsonObject Body;
        public User User;
        public HttpRequest Raw;

        public int Int(string key, int def = 0)
        {
            JsonNode n = Body[key];
            if (n == null) return def;
            if (n.GetValueKind() == JsonValueKind.String) return int.TryParse(n.GetValue<string>(), out int v) ? v : def;
            if (n.GetValueKind() == JsonValueKind.Number) return (int)n.GetValue<double>();
            return def;
        }

        public string Str(string key)
        {
            JsonNode n = Body[key];
            if (n == null) return "";
            return n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
        }

        public bool Bool(string key)
        {
            JsonNode n = Body[key];
            if (n == null) return false;
            if (n.GetValueKind() == JsonValueKind.True) return true;
            if (n.GetValueKind() == JsonValueKind.String) return n.GetValue<string>() == "true" || n.GetValue<string>() == "1";
            if (n.GetValueKind() == JsonValueKind.Number) return n.GetValue<double>() != 0;
            return false;
        }
    }

    /// <summary>
    /// 服务器收到的一次请求记录（测试用来断言）
    /// </summary>
    public class Received
    {
        public string Method;
        public string Path;
        public string Body;
        public string Uid;
    }

    public partial class Server
    {
        public string Url { get; private set; }
        public string DataPath { get; private set; }
        public string ProjectRoot { get; private set; }
        public Action<string> Log = s => { };
        /// <summary>数据文件（data.json）的内容</summary>
        public JsonObject Data { get; private set; }
        public Dictionary<int, User> Users = new Dictionary<int, User>();
        public List<Work> Works = new List<Work>();
        public List<Message> Messages = new List<Message>();
        public List<Received> Requests = new List<Received>();
        /// <summary>上传的文件，按路径（/uploads/...）</summary>
        public Dictionary<string, byte[]> Uploads = new Dictionary<string, byte[]>();
        public readonly object Gate = new object();

        WebApplication app;
        public delegate JsonNode Handler(Req r);
        readonly Dictionary<string, Handler> routes = new Dictionary<string, Handler>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> open = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        int nextId = 1;
        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public Server(string dataPath = null)
        {
            DataPath = dataPath ?? FindDataFile();
            ProjectRoot = FindProjectRoot();
            RegisterAccount();
            RegisterLearn();
            RegisterContent();
            RegisterWorks();
            RegisterPay();
        }

        /// <summary>
        /// 启动：url 如 http://127.0.0.1:5080
        /// </summary>
        public void Start(string url)
        {
            Url = url.TrimEnd('/');
            Load();
            // Kestrel 只听这个回环地址；不看 Host 头（客户端保留原来的主机名）
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(Url);
            app = builder.Build();
            app.UseWebSockets();
            app.Run(Serve);
            app.StartAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// 等到进程收到 Ctrl+C 或 SIGTERM
        /// </summary>
        public void WaitForShutdown()
        {
            app.WaitForShutdown();
        }

        /// <summary>
        /// 在空闲的回环端口上启动，返回地址
        /// </summary>
        public string StartOnFreePort()
        {
            System.Net.Sockets.TcpListener t = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int port = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            Start("http://127.0.0.1:" + port);
            return Url;
        }

        public void Stop()
        {
            try
            {
                app?.StopAsync().GetAwaiter().GetResult();
            }
            catch (Exception)
            {
            }
            app = null;
        }

        /// <summary>
        /// 只有测试进程内的调用能把用户标记为已付费（没有任何请求能到达这里）
        /// </summary>
        public void MarkPaid(int uid, int days = 365)
        {
            lock (Gate)
            {
                User u = Users[uid];
                u.IsVIP = true;
                DateTime from = DateTime.TryParse(u.VipEndTime, out DateTime end) && end > DateTime.Now ? end : DateTime.Now;
                u.VipEndTime = from.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>最近一次发到该手机号的短信验证码</summary>
        public string LastSmsCode(string tel)
        {
            lock (Gate)
            {
                return smsCodes.TryGetValue(tel, out string c) ? c : null;
            }
        }

        async Task Serve(HttpContext ctx)
        {
            if (ctx.WebSockets.IsWebSocketRequest)
            {
                await ServeSocket(ctx);
                return;
            }
            string path = ctx.Request.Path.Value ?? "/";
            string pathAndQuery = path + ctx.Request.QueryString.Value;
            string contentType = ctx.Request.ContentType ?? "";
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                await ctx.Request.Body.CopyToAsync(ms);
                body = ms.ToArray();
            }
            lock (Gate)
            {
                Requests.Add(new Received { Method = ctx.Request.Method, Path = pathAndQuery, Body = contentType.StartsWith("multipart") ? "(multipart " + body.Length + " bytes)" : Encoding.UTF8.GetString(body), Uid = ctx.Request.Headers["Uid"].ToString() });
            }
            Log(ctx.Request.Method + " " + pathAndQuery);
            if (ctx.Request.Method == "POST" && path.StartsWith("/api/Upload/", StringComparison.OrdinalIgnoreCase) && contentType.StartsWith("multipart"))
            {
                await WriteJson(ctx, Upload(ctx.Request, path, body));
            }
            else if (routes.TryGetValue(path, out Handler h))
            {
                await WriteJson(ctx, Call(h, path, ctx.Request, body));
            }
            else if (ctx.Request.Method == "GET")
            {
                await ServeFile(ctx, path);
            }
            else
            {
                await Write(ctx, Encoding.UTF8.GetBytes("not found " + path), "text/plain", 404);
            }
        }

        JsonNode Call(Handler h, string path, HttpRequest raw, byte[] body)
        {
            string text = Encoding.UTF8.GetString(body);
            JsonObject obj;
            try
            {
                obj = string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? new JsonObject();
            }
            catch (JsonException)
            {
                return Fail(1, "请求格式错误");
            }
            lock (Gate)
            {
                Req r = new Req { Path = path, Body = obj, Raw = raw };
                string uid = raw.Headers["Uid"].ToString();
                if (!string.IsNullOrEmpty(uid))
                {
                    // 签名 = MD5(Uid + Timestamp + Token + body)
                    User u = int.TryParse(uid, out int id) && Users.TryGetValue(id, out User found) ? found : null;
                    if (u != null && u.Token != "" && SignOk(uid, raw.Headers["Timestamp"].ToString(), u.Token, text, raw.Headers["Signature"].ToString()))
                    {
                        r.User = u;
                    }
                    else if (!open.Contains(path))
                    {
                        return Fail(401, "登录已过期，请重新登录！");
                    }
                }
                if (r.User == null && !open.Contains(path))
                {
                    return Fail(401, "请先登录！");
                }
                return h(r);
            }
        }

        static bool SignOk(string uid, string timestamp, string token, string body, string signature)
        {
            if (string.IsNullOrEmpty(timestamp) || string.IsNullOrEmpty(signature)) return false;
            return string.Equals(Md5(uid + timestamp + token + body), signature, StringComparison.OrdinalIgnoreCase);
        }

        public static string Md5(string s)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
        }

        public void Route(string path, Handler h, bool isOpen = false)
        {
            routes[path] = h;
            if (isOpen)
            {
                open.Add(path);
            }
        }

        public static JsonObject Ok(JsonNode data, string msg = "成功")
        {
            return new JsonObject { ["Code"] = 0, ["Msg"] = msg, ["Data"] = data };
        }

        public static JsonObject Fail(int code, string msg)
        {
            return new JsonObject { ["Code"] = code, ["Msg"] = msg, ["Data"] = null };
        }

        static Task WriteJson(HttpContext ctx, JsonNode answer)
        {
            return Write(ctx, Encoding.UTF8.GetBytes(answer.ToJsonString(JsonOut)), "application/json; charset=utf-8");
        }

        static Task Write(HttpContext ctx, byte[] data, string type, int status = 200)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength = data.Length;
            return ctx.Response.Body.WriteAsync(data, 0, data.Length);
        }

        public static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        static string Time(DateTime t)
        {
            return t.ToString("yyyy-MM-dd HH:mm:ss");
        }

        int NewId()
        {
            return nextId++;
        }

        #region 文件：配置、音频、图片、资源包、上传

        Task ServeFile(HttpContext ctx, string path)
        {
            string lower = path.ToLowerInvariant();
            byte[] up;
            lock (Gate)
            {
                Uploads.TryGetValue(path, out up);
            }
            if (up != null)
            {
                return Write(ctx, up, lower.EndsWith(".mp3") ? "audio/mpeg" : lower.EndsWith(".png") ? "image/png" : "image/jpeg");
            }
            else if (lower.EndsWith("/info/szconfig.txt"))
            {
                // 启动配置：{"Code":0,"Msg":"","Data":{server, huodong, guanggao, ...}}
                JsonNode cfg;
                lock (Gate)
                {
                    cfg = (Data["config"] ?? new JsonObject()).DeepClone();
                }
                return WriteJson(ctx, Ok(cfg));
            }
            else if (lower.EndsWith(".mp3"))
            {
                // Any .mp3 path that was not uploaded to this process gets digital silence, not
                // the recorded sound a real media host would return. Its length comes from
                // AudioSeconds: the longest key in data.audio that appears in the path wins,
                // otherwise audio.default or 2 seconds.
                return Write(ctx, Media.SilentMp3(AudioSeconds(path)), "audio/mpeg");
            }
            else if (lower.EndsWith(".png") || lower.EndsWith(".jpg") || lower.EndsWith(".jpeg") || lower.Contains("/qrcode/"))
            {
                // Every .png, .jpg or .jpeg path, and anything under /qrcode/, gets the same 4x4
                // white PNG, whatever image or code the path names. A .jpg request is also
                // answered as image/png.
                return Write(ctx, Media.BlankPng(), "image/png");
            }
            else if (lower.EndsWith(".unity3d"))
            {
                string file = FindBundle(path);
                if (file == null)
                {
                    return Write(ctx, Encoding.UTF8.GetBytes("no bundle " + path), "text/plain", 404);
                }
                else
                {
                    // A .unity3d request is answered with the matching XML file from Resources,
                    // sent as text/xml. It is not an asset bundle, although the client hands the
                    // download to GetAssetBundle.
                    return Write(ctx, File.ReadAllBytes(file), "text/xml; charset=utf-8");
                }
            }
            else
            {
                return Write(ctx, Encoding.UTF8.GetBytes("not found " + path), "text/plain", 404);
            }
        }

        /// <summary>
        /// 音频长度：数据文件 audio 中路径片段匹配的秒数，否则 audio.default（缺省 2 秒）
        /// </summary>
        double AudioSeconds(string path)
        {
            lock (Gate)
            {
                JsonObject audio = Data["audio"] as JsonObject;
                double seconds = 2;
                if (audio == null) return seconds;
                int best = -1;
                foreach (KeyValuePair<string, JsonNode> kv in audio)
                {
                    if (kv.Key == "default")
                    {
                        if (best < 0) seconds = kv.Value.GetValue<double>();
                    }
                    else if (path.Contains(kv.Key, StringComparison.OrdinalIgnoreCase) && kv.Key.Length > best)
                    {
                        best = kv.Key.Length;
                        seconds = kv.Value.GetValue<double>();
                    }
                }
                return seconds;
            }
        }

        /// <summary>
        /// .../x.unity3d → Resources/x.xml（先试带子目录的路径，再试文件名）
        /// </summary>
        string FindBundle(string path)
        {
            if (ProjectRoot == null) return null;
            string[] parts = path.Substring(0, path.Length - ".unity3d".Length).Trim('/').Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                string rel = string.Join("/", parts.Skip(i));
                string file = System.IO.Path.Combine(ProjectRoot, "Resources", rel + ".xml");
                if (File.Exists(file)) return file;
            }
            return null;
        }

        /// <summary>
        /// 数据文件：检出目录里的 stubs/GameServer/data.json（测试人员编辑的那份），否则程序旁边的副本
        /// </summary>
        static string FindDataFile()
        {
            string root = FindProjectRoot();
            string f = root == null ? null : System.IO.Path.Combine(root, "stubs", "GameServer", "data.json");
            if (f != null && File.Exists(f)) return f;
            return System.IO.Path.Combine(AppContext.BaseDirectory, "data.json");
        }

        static string FindProjectRoot()
        {
            string env = Environment.GetEnvironmentVariable("PROJECT_ROOT");
            if (!string.IsNullOrEmpty(env) && Directory.Exists(env)) return env;
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                DirectoryInfo d = new DirectoryInfo(start);
                while (d != null)
                {
                    if (Directory.Exists(System.IO.Path.Combine(d.FullName, "Resources")) && Directory.Exists(System.IO.Path.Combine(d.FullName, "src")))
                    {
                        return d.FullName;
                    }
                    d = d.Parent;
                }
            }
            foreach (System.Reflection.AssemblyMetadataAttribute a in typeof(Server).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false))
            {
                if (a.Key == "ProjectRoot" && Directory.Exists(System.IO.Path.Combine(a.Value, "Resources"))) return a.Value;
            }
            return null;
        }

        /// <summary>
        /// 上传：头像（/api/Upload/Face）或录音作品（其它 /api/Upload/...），multipart 表单；
        /// 头像与作品的签名同 PhotoUp：MD5(Uid + Timestamp + Token + form.ToString())
        /// </summary>
        JsonNode Upload(HttpRequest raw, string path, byte[] body)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            byte[] file = null;
            string fileName = "";
            ParseMultipart(raw.ContentType, body, fields, ref file, ref fileName);
            lock (Gate)
            {
                string uid = raw.Headers["Uid"].Count > 0 ? raw.Headers["Uid"].ToString() : fields.TryGetValue("Uid", out string f) ? f : "";
                User u = int.TryParse(uid, out int id) && Users.TryGetValue(id, out User found) ? found : null;
                if (u == null || !SignOk(uid, raw.Headers["Timestamp"].ToString(), u.Token, "UnityEngine.WWWForm", raw.Headers["Signature"].ToString()))
                {
                    return Fail(401, "登录已过期，请重新登录！");
                }
                if (file == null || file.Length == 0)
                {
                    return Fail(1, "没有收到文件");
                }
                if (path.EndsWith("/Face", StringComparison.OrdinalIgnoreCase))
                {
                    string url = "/uploads/face/" + u.Id + "_" + NewId() + ".jpg";
                    Uploads[url] = file;
                    u.Face = Url + url;
                    return Ok(u.Face, "上传成功");
                }
                // 录音作品：字段 ZuId、Type（作品类型）、biaoti（可选）；一个小朋友一件作品上只有一个作品，
                // 已有的由新录音覆盖（录音与时间换新，得到的小红花留下）
                int zuid = fields.TryGetValue("ZuId", out string z) && int.TryParse(z, out int zi) ? zi : 0;
                int type = fields.TryGetValue("Type", out string t) && int.TryParse(t, out int ti) ? ti : 0;
                Work w = Live().FirstOrDefault(x => x.UserId == u.Id && x.ZuId == zuid);
                if (w == null)
                {
                    w = new Work { Id = NewId(), UserId = u.Id, ZuId = zuid, Type = type };
                    w.biaoti = fields.TryGetValue("biaoti", out string b) && b != "" ? b : GroupTitle(zuid);
                    Works.Add(w);
                }
                w.AddTime = DateTime.Now;
                string wurl = "/uploads/sound/" + NewId() + ".mp3";
                Uploads[wurl] = file;
                w.FileUrl = Url + wurl;
                u.DongTai.Add(new Activity { UserId = u.Id, Zuopin = w.biaoti, AddTime = w.AddTime });
                return Ok(new JsonObject { ["Id"] = w.Id, ["FileUrl"] = w.FileUrl }, "上传成功");
            }
        }

        static void ParseMultipart(string contentType, byte[] body, Dictionary<string, string> fields, ref byte[] file, ref string fileName)
        {
            int bi = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (bi < 0) return;
            string boundary = "--" + contentType.Substring(bi + 9).Trim('"', ' ');
            byte[] sep = Encoding.ASCII.GetBytes(boundary);
            int pos = IndexOf(body, sep, 0);
            while (pos >= 0)
            {
                int start = pos + sep.Length;
                if (start + 2 > body.Length || (body[start] == '-' && body[start + 1] == '-')) break;
                start += 2; // CRLF
                int next = IndexOf(body, sep, start);
                if (next < 0) break;
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headEnd < 0 || headEnd > next) break;
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                int dataStart = headEnd + 4;
                int dataLen = Math.Max(0, next - 2 - dataStart);
                string name = Attr(head, "name");
                string fn = Attr(head, "filename");
                if (fn != null)
                {
                    file = new byte[dataLen];
                    Array.Copy(body, dataStart, file, 0, dataLen);
                    fileName = fn;
                }
                else if (name != null)
                {
                    fields[name] = Encoding.UTF8.GetString(body, dataStart, dataLen);
                }
                pos = next;
            }
        }

        static string Attr(string head, string key)
        {
            int i = head.IndexOf(" " + key + "=\"", StringComparison.OrdinalIgnoreCase);
            if (i < 0) i = head.IndexOf(";" + key + "=\"", StringComparison.OrdinalIgnoreCase);
            if (i < 0) return null;
            int s = i + key.Length + 3;
            int e = head.IndexOf('"', s);
            return e < 0 ? null : head.Substring(s, e - s);
        }

        static int IndexOf(byte[] data, byte[] pat, int from)
        {
            for (int i = from; i <= data.Length - pat.Length; i++)
            {
                int k = 0;
                while (k < pat.Length && data[i + k] == pat[k]) k++;
                if (k == pat.Length) return i;
            }
            return -1;
        }

        #endregion
    }
}
