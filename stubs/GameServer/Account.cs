// Stands in for the game server's account part: data file loading, sign-in, SMS codes, profile, settings, notices, medals, QR sign-in socket.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public partial class Server
    {
        readonly Dictionary<string, string> smsCodes = new Dictionary<string, string>();
        readonly Dictionary<string, WebSocket> qrKeys = new Dictionary<string, WebSocket>();
        readonly Random random = new Random();

        /// <summary>
        /// 读数据文件，建立本次运行的内存状态
        /// </summary>
        void Load()
        {
            lock (Gate)
            {
                Data = JsonNode.Parse(File.ReadAllText(DataPath), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).AsObject();
                FillDayGroups();
                Users.Clear();
                Works.Clear();
                Messages.Clear();
                nextId = 1;
                int maxId = 1000;
                foreach (JsonNode n in Arr("users"))
                {
                    User u = new User
                    {
                        Id = n["Id"].GetValue<int>(),
                        PassPort = S(n, "PassPort"),
                        Password = S(n, "Password"),
                        Tel = S(n, "PassPort"),
                        NickName = S(n, "NickName"),
                        Sex = S(n, "Sex", "男"),
                        Birthday = S(n, "Birthday", "2018-01-01 00:00:00"),
                        Province = S(n, "Province"),
                        City = S(n, "City"),
                        Area = S(n, "Area"),
                        Zan = I(n, "Zan"),
                        WeixinZan = I(n, "WeixinZan"),
                        HasLoggedIn = n["HasLoggedIn"]?.GetValue<bool>() ?? true,
                        Setting = DefaultSetting(),
                    };
                    // 种子用户一律不是 VIP；WeiXin 是绑定的微信账号
                    if (S(n, "WeiXin") != "") u.Logins.Add("wx:" + S(n, "WeiXin"));
                    foreach (JsonNode z in n["Finished"]?.AsArray() ?? new JsonArray()) u.Finished.Add(z.GetValue<int>());
                    // 种子奖章在最近一次学完的那天（昨天）获得
                    foreach (JsonNode z in n["JiangZhang"]?.AsArray() ?? new JsonArray()) u.JiangZhang[z.GetValue<int>()] = DateTime.Today.AddDays(-1);
                    foreach (JsonNode z in n["Follows"]?.AsArray() ?? new JsonArray()) u.Follows.Add(z.GetValue<int>());
                    if (u.Finished.Count > 0) u.LastFinish = DateTime.Today.AddDays(-1);
                    Users[u.Id] = u;
                    maxId = Math.Max(maxId, u.Id);
                }
                foreach (JsonNode n in Arr("works"))
                {
                    Work w = new Work
                    {
                        Id = n["Id"].GetValue<int>(),
                        UserId = n["UserId"].GetValue<int>(),
                        ZuId = n["ZuId"].GetValue<int>(),
                        Type = I(n, "Type"),
                        GoodRate = I(n, "GoodRate"),
                        IsLingDu = n["IsLingDu"]?.GetValue<bool>() ?? false,
                        IsSelf = n["IsSelf"]?.GetValue<bool>() ?? false,
                        AddTime = DateTime.Now.AddHours(-I(n, "HoursAgo", 1)),
                        SelfStatus = I(n, "SelfStatus", 1),
                        Review = S(n, "Review"),
                        AuditTime = DateTime.Now.AddHours(-I(n, "AuditHoursAgo")),
                    };
                    w.biaoti = S(n, "biaoti", GroupTitle(w.ZuId));
                    w.FileUrl = Url + "/works/" + w.Id + ".mp3";
                    foreach (JsonNode z in n["Zans"]?.AsArray() ?? new JsonArray()) w.Zans.Add(z.GetValue<int>());
                    foreach (JsonNode f in n["Flowers"]?.AsArray() ?? new JsonArray())
                    {
                        w.Flowers.Add(new Flower { UserId = I(f, "UserId"), Stars = I(f, "Stars", 1), AddTime = w.AddTime.AddMinutes(10) });
                    }
                    Works.Add(w);
                    maxId = Math.Max(maxId, w.Id);
                    if (Users.TryGetValue(w.UserId, out User owner))
                    {
                        owner.DongTai.Add(new Activity { UserId = owner.Id, Zuopin = w.biaoti, AddTime = w.AddTime });
                    }
                }
                nextId = maxId + 1;
                // 批量作品：{"ZuIds":[...],"Type","Count","Users":[...]}，每件作品 Count 个，一个小朋友一个：先给 Users 里
                // 在这件作品上还没有作品的，不够的给生成的小朋友（宝贝1、宝贝2…，各条共用）；时间依次更早
                List<int> children = new List<int>();
                int GeneratedChild(int j)
                {
                    if (j == children.Count)
                    {
                        User c = new User { Id = NewId(), NickName = "宝贝" + (j + 1), HasLoggedIn = true, Setting = DefaultSetting() };
                        Users[c.Id] = c;
                        children.Add(c.Id);
                    }
                    return children[j];
                }
                int made = 0;
                foreach (JsonNode g in Arr("generatedWorks"))
                {
                    foreach (JsonNode zu in g["ZuIds"].AsArray())
                    {
                        int zuid = zu.GetValue<int>();
                        IEnumerable<int> owners = g["Users"].AsArray().Select(x => x.GetValue<int>()).Concat(Enumerable.Range(0, int.MaxValue).Select(GeneratedChild));
                        foreach (int owner in owners.Where(id => !Works.Any(x => x.UserId == id && x.ZuId == zuid)).Take(I(g, "Count")).ToList())
                        {
                            Work w = new Work { Id = NewId(), UserId = owner, ZuId = zuid, Type = I(g, "Type"), GoodRate = made % 5 + 1, AddTime = DateTime.Now.AddHours(-2 - made) };
                            w.biaoti = GroupTitle(w.ZuId);
                            w.FileUrl = Url + "/works/" + w.Id + ".mp3";
                            Works.Add(w);
                            made++;
                        }
                    }
                }
                foreach (JsonNode n in Arr("messages"))
                {
                    Messages.Add(new Message
                    {
                        Id = NewId(),
                        FromUserId = I(n, "FromUserId"),
                        ToUserId = I(n, "ToUserId"),
                        WorkId = I(n, "WorkId"),
                        Text = S(n, "Message"),
                        AddTime = DateTime.Now.AddMinutes(-I(n, "MinutesAgo", 30)),
                    });
                }
            }
        }

        JsonArray Arr(string key)
        {
            return Data[key] as JsonArray ?? new JsonArray();
        }

        static string S(JsonNode n, string key, string def = "")
        {
            JsonNode v = n?[key];
            return v == null ? def : v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
        }

        static int I(JsonNode n, string key, int def = 0)
        {
            JsonNode v = n?[key];
            if (v == null) return def;
            return v.GetValueKind() == JsonValueKind.Number ? (int)v.GetValue<double>() : int.TryParse(v.ToString(), out int i) ? i : def;
        }

        JsonObject DefaultSetting()
        {
            JsonObject s = (Data["defaultSetting"] as JsonObject)?.DeepClone().AsObject() ?? new JsonObject();
            foreach (string k in new[] { "DayGroup", "Model", "TimeManage" }) if (s[k] == null) s[k] = k == "Model" ? 1 : 0;
            foreach (string k in new[] { "PinDu", "PinYin", "DianDu", "DaoDu", "FuXi", "YingYue", "IsTangShi" }) if (s[k] == null) s[k] = true;
            return s;
        }

        User NewUser(string tel, string password)
        {
            User u = new User { Id = NewId(), PassPort = tel, Tel = tel, Password = password, NickName = "宝贝" + tel.Substring(Math.Max(0, tel.Length - 4)), Setting = DefaultSetting() };
            Users[u.Id] = u;
            return u;
        }

        /// <summary>
        /// 登录成功：发新 Token；首次登录 IsFirstLogin 为 true
        /// </summary>
        JsonObject SignedIn(User u, bool newToken)
        {
            if (newToken || u.Token == "")
            {
                u.Token = Guid.NewGuid().ToString("N");
            }
            bool first = !u.HasLoggedIn;
            u.HasLoggedIn = true;
            return Ok(new JsonObject
            {
                ["Uid"] = u.Id.ToString(),
                ["Token"] = u.Token,
                ["IsFirstLogin"] = first,
            }, "登录成功");
        }

        bool CheckSms(string tel, string code)
        {
            return !string.IsNullOrEmpty(code) && smsCodes.TryGetValue(tel, out string c) && c == code;
        }

        void RegisterAccount()
        {
            // 手机号 + 密码，或手机号 + 短信验证码（新号码用验证码登录即注册）
            Route("/api/Account/Login", r =>
            {
                string tel = r.Str("passport").Trim();
                string pwd = r.Str("password");
                if (tel == "" || pwd == "") return Fail(1, "请输入手机号和密码！");
                User u = Users.Values.FirstOrDefault(x => x.PassPort == tel);
                if (CheckSms(tel, pwd))
                {
                    smsCodes.Remove(tel);
                    if (u == null) u = NewUser(tel, "");
                    return SignedIn(u, true);
                }
                if (u == null) return Fail(1, "该账号不存在，请先用验证码登录注册！");
                if (u.Password == "" || u.Password != pwd) return Fail(1, "账号或密码错误！");
                return SignedIn(u, true);
            }, true);
            Route("/api/Account/TokenLogin", r =>
            {
                int uid = r.Int("Uid");
                string token = r.Str("Token");
                if (!Users.TryGetValue(uid, out User u) || u.Token == "" || u.Token != token) return Fail(1, "登录已过期，请重新登录！");
                return SignedIn(u, false);
            }, true);
            Route("/api/Account/GetUnLoginSmsCode", r => SendSms(r.Str("Tel")), true);
            Route("/api/Account/GetSmsCode", r => SendSms(r.Str("Tel")));
            Route("/api/Account/UpdatePassword", r =>
            {
                string tel = r.Str("Tel").Trim();
                User u = Users.Values.FirstOrDefault(x => x.PassPort == tel);
                if (u == null) return Fail(1, "该手机号没有注册！");
                if (!CheckSms(tel, r.Str("Code"))) return Fail(1, "验证码错误！");
                if (r.Str("Password").Length < 6) return Fail(1, "密码至少6位！");
                smsCodes.Remove(tel);
                u.Password = r.Str("Password");
                u.IsUpdatePassword = true;
                u.Token = "";
                return Ok(null, "修改成功");
            }, true);
            Route("/api/Account/ChangePassword", r =>
            {
                if (r.User.Password != "" && r.User.Password != r.Str("OldPassword")) return Fail(1, "原密码错误！");
                if (r.Str("NewPassword").Length < 6) return Fail(1, "密码至少6位！");
                r.User.Password = r.Str("NewPassword");
                r.User.IsUpdatePassword = true;
                return Ok(null, "修改成功");
            });
            Route("/api/Account/GetUserInfo", r => Ok(UserInfo(r.User)));
            Route("/api/Account/UpdateUserName", r =>
            {
                if (r.Str("NickName").Trim() == "") return Fail(1, "昵称不能为空！");
                r.User.NickName = r.Str("NickName").Trim();
                return Ok(null, "修改成功");
            });
            Route("/api/Account/UpdateUserInfo", r =>
            {
                User u = r.User;
                if (r.Body["NickName"] != null && r.Str("NickName").Trim() != "") u.NickName = r.Str("NickName").Trim();
                if (r.Body["Birthday"] != null) u.Birthday = r.Str("Birthday").Contains(' ') ? r.Str("Birthday") : r.Str("Birthday") + " 00:00:00";
                if (r.Body["Sex"] != null) u.Sex = r.Str("Sex");
                if (r.Body["Province"] != null) u.Province = r.Str("Province");
                if (r.Body["City"] != null) u.City = r.Str("City");
                if (r.Body["Area"] != null) u.Area = r.Str("Area");
                return Ok(null, "保存成功");
            });
            Route("/api/Account/BindTel", r =>
            {
                string tel = r.Str("Tel").Trim();
                if (!CheckSms(tel, r.Str("Code"))) return Fail(1, "验证码错误！");
                if (Users.Values.Any(x => x != r.User && (x.PassPort == tel || x.Tel == tel))) return Fail(1, "该手机号已被绑定！");
                smsCodes.Remove(tel);
                r.User.Tel = tel;
                if (r.User.PassPort == "") r.User.PassPort = tel;
                return Ok(null, "绑定成功");
            });
            Route("/api/Account/RelieveTel", r =>
            {
                string tel = r.Str("Tel").Trim();
                if (r.User.Tel != tel) return Fail(1, "手机号不是当前绑定的手机号！");
                if (!CheckSms(tel, r.Str("Code"))) return Fail(1, "验证码错误！");
                smsCodes.Remove(tel);
                r.User.Tel = "";
                return Ok(null, "解除绑定成功");
            });
            Route("/api/Account/Feedback", r =>
            {
                if (r.Str("Message").Trim() == "") return Fail(1, "请输入您的建议！");
                r.User.Feedback.Add(r.Str("Message"));
                return Ok(null, "感谢您的建议！");
            });
            Route("/api/Account/UpdateStudy", r =>
            {
                r.User.Setting["IsTangShi"] = r.Bool("IsTangShi");
                return Ok(null, "修改成功");
            });
            Route("/api/Home/GetSetting", r =>
            {
                JsonObject s = r.User.Setting.DeepClone().AsObject();
                s["TiaoZi"] = string.Join("|", r.User.TiaoZi);
                return Ok(s);
            });
            Route("/api/Home/UpdateSetting", r =>
            {
                foreach (string k in new[] { "DayGroup", "Model", "TimeManage", "PinDu", "PinYin", "DianDu", "DaoDu", "FuXi", "YingYue", "IsTangShi" })
                {
                    if (r.Body[k] != null) r.User.Setting[k] = r.Body[k].DeepClone();
                }
                return Ok(null, "保存成功");
            });
            Route("/api/Home/GetNotice", r => Ok(Arr("notices").DeepClone()));
            Route("/api/Home/MyJiangZhang", r => Ok(JiangZhang(r.User, true)));
            Route("/api/Home/GetUserJiangZhang", r => Users.TryGetValue(r.Int("UserId"), out User u) ? Ok(JiangZhang(u, false)) : Fail(1, "用户不存在！"));
            // 微信绑定：授权码所代表的微信账号绑到当前用户
            Route("/api/WeiXin/Bind", r =>
            {
                string wx = WeiXinAccount(r.Str("code"));
                if (wx == "") return Fail(1, "授权失败，请重试！");
                if (Users.Values.Any(x => x != r.User && x.Logins.Contains(wx))) return Fail(1, "该微信已绑定其他账号！");
                r.User.Logins.RemoveWhere(l => l.StartsWith("wx:"));
                r.User.Logins.Add(wx);
                return Ok(null, "绑定成功");
            });
            Route("/api/WeiXin/BindUsers", r =>
            {
                if (!r.User.IsWeixin) return Fail(1, "请先绑定微信！");
                return Ok(null, "绑定成功");
            });
            // 第三方登录：微信的授权码、OPPO 的 token、苹果的授权码由各自的替身按账号给出
            Route("/api/WeiXin/Login", r => SignInBy(WeiXinAccount(r.Str("code"))), true);
            Route("/OPPO/Login", r => SignInBy(r.Str("ssoid") != "" && r.Str("token") == "oppotoken-" + r.Str("ssoid") ? "oppo:" + r.Str("ssoid") : ""), true);
            Route("/api/Apple/Login", r => SignInBy(r.Str("userid") != "" && r.Str("code") == "applecode-" + r.Str("userid") ? "apple:" + r.Str("userid") : ""), true);
            foreach (string p in new[] { "/api/Account/HuaWeiLogin", "/XiaoMi/LianYunLogin" })
            {
                Route(p, r => Fail(1, "授权登录失败，请使用手机号登录！"), true);
            }
        }

        static string WeiXinAccount(string code)
        {
            return code.StartsWith("wxcode-") && code.Length > 7 ? "wx:" + code.Substring(7) : "";
        }

        /// <summary>
        /// 按第三方账号登录：登录绑定了它的用户，没有就注册一个新用户（如同新手机号用验证码登录）
        /// </summary>
        JsonObject SignInBy(string login)
        {
            if (login == "") return Fail(1, "授权失败，请重试！");
            User u = Users.Values.FirstOrDefault(x => x.Logins.Contains(login));
            if (u == null)
            {
                u = NewUser("", "");
                u.Logins.Add(login);
            }
            return SignedIn(u, true);
        }

        JsonObject SendSms(string tel)
        {
            tel = tel.Trim();
            if (tel.Length != 11 || !tel.All(char.IsDigit)) return Fail(1, "请输入正确的手机号！");
            string fixedCode = S(Data, "smsCode");
            string code = fixedCode != "" ? fixedCode : random.Next(100000, 999999).ToString();
            smsCodes[tel] = code;
            Log("SMS to " + tel + ": " + code);
            return Ok(null, "验证码已发送");
        }

        JsonObject UserInfo(User u)
        {
            return new JsonObject
            {
                ["UserId"] = u.Id,
                ["PassPort"] = u.PassPort,
                ["Tel"] = u.Tel,
                ["NickName"] = u.NickName,
                ["Sex"] = u.Sex,
                ["Birthday"] = u.Birthday,
                ["Province"] = u.Province,
                ["City"] = u.City,
                ["Area"] = u.Area,
                ["Face"] = u.Face,
                ["IsFace"] = u.Face != "" ? 1 : 0,
                ["IsVIP"] = u.IsVIP,
                ["VipEndTime"] = u.VipEndTime,
                ["IsWeixin"] = u.IsWeixin,
                ["IsUpdatePassword"] = u.IsUpdatePassword || u.Password != "",
                ["Zan"] = u.Zan + Works.Where(w => w.UserId == u.Id && !w.Deleted).Sum(w => w.Zans.Count),
                ["WeixinZan"] = u.WeixinZan,
                ["zuopin"] = Works.Count(w => w.UserId == u.Id && !w.Deleted),
            };
        }

        /// <summary>
        /// 奖章：数据文件 badges 中的全部奖章，IsGet 表示该用户是否获得
        /// </summary>
        JsonArray JiangZhang(User u, bool markRead)
        {
            JsonArray list = new JsonArray();
            foreach (JsonNode b in Arr("badges"))
            {
                int id = I(b, "Id");
                bool got = u.JiangZhang.TryGetValue(id, out DateTime time);
                list.Add(new JsonObject
                {
                    ["Id"] = id,
                    ["Name"] = S(b, "Name"),
                    ["Message"] = S(b, "Message"),
                    ["BeiZhu"] = S(b, "BeiZhu"),
                    ["IsGet"] = got,
                    ["GetTime"] = got ? time.ToString("yyyy-MM-dd") : "",
                    ["IsRead"] = !got || u.ReadJiangZhang.Contains(id),
                });
            }
            if (markRead)
            {
                foreach (int id in u.JiangZhang.Keys) u.ReadJiangZhang.Add(id);
            }
            return list;
        }

        #region 扫码登录 WebSocket

        /// <summary>
        /// 电视发 {"Type":"getimg"} 得到 {"Type":"getimg","Data":密钥}（显示为二维码）；
        /// 手机扫码后发 {"Type":"postkey","Data":{"Uid","Token","Key"}}，服务器向电视发 {"Type":"Ewmlogin","Data":{"Uid","Token"}}
        /// </summary>
        async Task ServeSocket(Microsoft.AspNetCore.Http.HttpContext ctx)
        {
            // 服务器停止时结束等待，不让还开着的连接拖住停止
            WebSocket ws = await ctx.WebSockets.AcceptWebSocketAsync();
            byte[] buffer = new byte[4096];
            try
            {
                while (ws.State == WebSocketState.Open)
                {
                    MemoryStream msg = new MemoryStream();
                    WebSocketReceiveResult res;
                    do
                    {
                        res = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), app.Lifetime.ApplicationStopping);
                        msg.Write(buffer, 0, res.Count);
                    } while (!res.EndOfMessage && res.MessageType != WebSocketMessageType.Close);
                    if (res.MessageType == WebSocketMessageType.Close) break;
                    string text = Encoding.UTF8.GetString(msg.ToArray());
                    Log("socket: " + text);
                    lock (Gate)
                    {
                        Requests.Add(new Received { Method = "WS", Path = "/", Body = text });
                    }
                    OnSocketMessage(ws, text);
                }
            }
            catch (Exception)
            {
            }
            lock (Gate)
            {
                foreach (string k in qrKeys.Where(kv => kv.Value == ws).Select(kv => kv.Key).ToList()) qrKeys.Remove(k);
            }
        }

        void OnSocketMessage(WebSocket ws, string text)
        {
            JsonNode jd;
            try
            {
                jd = JsonNode.Parse(text);
            }
            catch (JsonException)
            {
                return;
            }
            string type = S(jd, "Type");
            lock (Gate)
            {
                if (type == "getimg")
                {
                    string key = "SZLOGIN" + Guid.NewGuid().ToString("N").Substring(0, 16);
                    qrKeys[key] = ws;
                    Log("QR key: " + key);
                    SendSocket(ws, new JsonObject { ["Id"] = "", ["Type"] = "getimg", ["Data"] = key });
                }
                else if (type == "postkey")
                {
                    JsonNode d = jd["Data"];
                    int uid = int.TryParse(S(d, "Uid"), out int i) ? i : 0;
                    string key = S(d, "Key");
                    if (Users.TryGetValue(uid, out User u) && u.Token != "" && u.Token == S(d, "Token") && qrKeys.TryGetValue(key, out WebSocket tv))
                    {
                        qrKeys.Remove(key);
                        SendEwmLogin(tv, u);
                    }
                }
            }
        }

        void SendEwmLogin(WebSocket tv, User u)
        {
            u.HasLoggedIn = true;
            SendSocket(tv, new JsonObject { ["Id"] = "", ["Type"] = "Ewmlogin", ["Data"] = new JsonObject { ["Uid"] = u.Id.ToString(), ["Token"] = u.Token } });
        }

        static void SendSocket(WebSocket ws, JsonNode msg)
        {
            byte[] b = Encoding.UTF8.GetBytes(msg.ToJsonString(JsonOut));
            try
            {
                ws.SendAsync(new ArraySegment<byte>(b), WebSocketMessageType.Text, true, CancellationToken.None).Wait(5000);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
