// Stands in for the game server's works and community part: works lists, flowers, messages, follows, activity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        IEnumerable<Work> Live()
        {
            return Works.Where(w => !w.Deleted);
        }

        JsonObject UserBrief(User u)
        {
            return new JsonObject
            {
                ["UserId"] = u.Id,
                ["NickName"] = u.NickName,
                ["Birthday"] = u.Birthday,
                ["Sex"] = u.Sex,
                ["Province"] = u.Province,
                ["City"] = u.City,
                ["Face"] = u.Face,
                ["IsFace"] = u.Face != "" ? 1 : 0,
            };
        }

        JsonObject WorkItem(Work w)
        {
            JsonObject o = Users.TryGetValue(w.UserId, out User u) ? UserBrief(u) : new JsonObject { ["UserId"] = w.UserId };
            o["Id"] = w.Id;
            o["ZuId"] = w.ZuId;
            o["Type"] = w.Type;
            o["biaoti"] = w.biaoti;
            o["FileUrl"] = w.FileUrl;
            o["AddTime"] = Time(w.AddTime);
            o["GoodRate"] = w.GoodRate;
            o["IsLingDu"] = w.IsLingDu;
            o["IsSelf"] = w.IsSelf;
            o["Zan"] = w.Zans.Count;
            o["Flower"] = w.Flowers.Sum(f => f.Stars);
            return o;
        }

        /// <summary>分页：pageindex 从 1 起</summary>
        static List<T> Page<T>(IEnumerable<T> all, int pageindex, int size)
        {
            return all.Skip((Math.Max(1, pageindex) - 1) * size).Take(size).ToList();
        }

        /// <summary>作品列表一次取一块（5 页 × 12 = 60 个）；size 为 12 时一次一页</summary>
        JsonObject WorkBlock(IEnumerable<Work> works, int pageindex, User owner, int size = 60)
        {
            List<Work> all = works.ToList();
            JsonArray items = new JsonArray();
            foreach (Work w in Page(all, pageindex, size)) items.Add(WorkItem(w));
            JsonObject d = new JsonObject { ["total"] = all.Count, ["item"] = items };
            if (owner != null)
            {
                d["zan"] = Live().Where(w => w.UserId == owner.Id).Sum(w => w.Zans.Count) + owner.Zan;
                d["wxzan"] = owner.WeixinZan;
            }
            else
            {
                d["zan"] = all.Sum(w => w.Zans.Count);
            }
            return d;
        }

        /// <summary>Type：0 排行（点赞多在前），1 最新，2 精选</summary>
        static IEnumerable<Work> Sorted(IEnumerable<Work> works, int type)
        {
            if (type == 0) return works.OrderByDescending(w => w.Zans.Count + w.Flowers.Sum(f => f.Stars)).ThenByDescending(w => w.AddTime);
            if (type == 2) return works.Where(w => w.IsSelf || w.IsLingDu).OrderByDescending(w => w.AddTime);
            return works.OrderByDescending(w => w.AddTime);
        }

        JsonObject MessageItem(Message m)
        {
            User from = Users.TryGetValue(m.FromUserId, out User u) ? u : new User { Id = m.FromUserId };
            JsonObject o = UserBrief(from);
            o["lid"] = m.Id;
            o["ZId"] = m.WorkId;
            o["UserName"] = from.NickName;
            o["Message"] = m.Text;
            o["AddTime"] = Time(m.AddTime);
            return o;
        }

        JsonArray Feed(IEnumerable<int> userIds)
        {
            JsonArray list = new JsonArray();
            HashSet<int> ids = new HashSet<int>(userIds);
            foreach (Activity a in Users.Values.Where(u => ids.Contains(u.Id)).SelectMany(u => u.DongTai).OrderByDescending(a => a.AddTime).Take(30))
            {
                list.Add(new JsonObject { ["UserId"] = a.UserId, ["NickName"] = Users[a.UserId].NickName, ["Zuopin"] = a.Zuopin, ["JiangZhang"] = a.JiangZhang, ["AddTime"] = Time(a.AddTime) });
            }
            return list;
        }

        void RegisterWorks()
        {
            // Type 4：全部作品（MyLeYuanWork 的“我的作品”，OtherLeYuanWork 打开时）；OtherLeYuanWork 每页 12 个
            // Type 5 声律启蒙、6 笠翁对韵（MYSLQMWork、MYLWDYWork 每页 12 个，一次取一页）
            Route("/api/Works/GetMyWorks", r => Ok(WorkBlock(Live().Where(w => w.UserId == r.User.Id && (r.Int("Type") == 4 || w.Type == r.Int("Type"))).OrderByDescending(w => w.AddTime), r.Int("pageindex"), r.User, r.Int("Type") >= 5 ? 12 : 60)));
            Route("/api/Works/GetUserAllWorks", r =>
            {
                if (!Users.TryGetValue(r.Int("UserId"), out User u)) return Fail(1, "用户不存在！");
                return Ok(WorkBlock(Live().Where(w => w.UserId == u.Id && (r.Int("Type") == 4 || w.Type == r.Int("Type"))).OrderByDescending(w => w.AddTime), r.Int("pageindex"), u, 12));
            });
            Route("/api/Works/GetUserWorks", r => Ok(WorkBlock(Live().Where(w => w.UserId == r.Int("UserId")).OrderByDescending(w => w.AddTime), r.Int("pageindex"), null)));
            Route("/api/Works/GetZuWorks", r => Ok(WorkBlock(Sorted(Live().Where(w => w.ZuId == r.Int("ZuId")), r.Int("Type")), r.Int("pageindex"), null)));
            // 全部作品；imgsrc 为作者头像在服务器上的路径（TSShow 读取，没有头像为 null）
            Route("/api/Works/GetAllWorks", r =>
            {
                JsonObject d = WorkBlock(Sorted(Live(), r.Int("Type")), r.Int("pageindex"), null);
                foreach (JsonNode item in d["item"].AsArray())
                {
                    string face = Users.TryGetValue(item["UserId"].GetValue<int>(), out User u) ? u.Face : "";
                    item["imgsrc"] = face.StartsWith(Url + "/") ? face.Substring(Url.Length + 1) : null;
                }
                return Ok(d);
            });
            // 最近朗读的小朋友（每页 12 人）
            Route("/api/Works/GetNewLingDu", r =>
            {
                List<User> readers = Live().OrderByDescending(w => w.AddTime).Select(w => w.UserId).Distinct().Where(Users.ContainsKey).Select(id => Users[id]).ToList();
                JsonArray items = new JsonArray();
                foreach (User u in Page(readers, r.Int("pageindex"), 12)) items.Add(UserBrief(u));
                return Ok(new JsonObject { ["total"] = readers.Count, ["zuopin"] = Live().Count(), ["item"] = items });
            });
            // 最新留言（每页 8 条）
            Route("/api/Home/AllDongTai", r =>
            {
                JsonArray list = new JsonArray();
                foreach (Message m in Page(Messages.Where(m => m.WorkId != 0).OrderByDescending(m => m.AddTime), r.Int("pageindex"), 8)) list.Add(MessageItem(m));
                return Ok(list);
            });
            Route("/api/Works/GetWorkUserInfo", r =>
            {
                if (!Users.TryGetValue(r.Int("UserId"), out User u)) return Fail(1, "用户不存在！");
                JsonObject d = UserBrief(u);
                Work w = r.Int("ZId") > 0 ? Live().FirstOrDefault(x => x.Id == r.Int("ZId"))
                    : r.Int("SId") > 0 ? Live().Where(x => x.UserId == u.Id && x.ZuId == r.Int("SId")).OrderByDescending(x => x.AddTime).FirstOrDefault() : null;
                d["IsGuanZhu"] = r.User.Follows.Contains(u.Id);
                d["Flower"] = w != null ? w.Flowers.Sum(f => f.Stars) : Live().Where(x => x.UserId == u.Id).Sum(x => x.Flowers.Sum(f => f.Stars));
                d["GoodRate"] = w?.GoodRate ?? 0;
                d["IsLingDu"] = w?.IsLingDu ?? false;
                d["IsZan"] = w != null && w.Zans.Contains(r.User.Id);
                d["IsUpload"] = w != null;
                d["SelfStatus"] = w?.SelfStatus ?? 3;
                d["Message"] = w?.Review ?? "";
                d["AddTime"] = w != null ? Time(w.AddTime) : "";
                d["AuditTime"] = w != null && w.SelfStatus == 0 ? Time(w.AuditTime) : "";
                if (w != null)
                {
                    d["Id"] = w.Id;
                    d["ZuId"] = w.ZuId;
                    d["FileUrl"] = w.FileUrl;
                    d["biaoti"] = w.biaoti;
                }
                return Ok(d);
            });
            Route("/api/Works/SelfZuoPin", r =>
            {
                Work w = Live().FirstOrDefault(x => x.Id == r.Int("ZuoPinId"));
                if (w == null || w.UserId != r.User.Id) return Fail(1, "作品不存在！");
                if (w.SelfStatus > 1) return Fail(1, w.SelfStatus == 2 ? "作品正在审核中！" : "该作品不能自荐！");
                w.SelfStatus = 2;
                return Ok(null, "自荐成功，等待老师点评");
            });
            Route("/api/Upload/DeleteSound", r =>
            {
                Work w = Live().FirstOrDefault(x => x.Id == r.Int("Id"));
                if (w == null || w.UserId != r.User.Id) return Fail(1, "作品不存在！");
                w.Deleted = true;
                return Ok(null, "删除成功");
            });
            Route("/api/Works/SendFlowers", r =>
            {
                Work w = Live().FirstOrDefault(x => x.Id == r.Int("ZuoPinId"));
                if (w == null) return Fail(1, "作品不存在！");
                if (w.UserId == r.User.Id) return Fail(1, "不能给自己的作品送花！");
                int stars = Math.Clamp(r.Int("Stars"), 1, 5);
                w.Flowers.Add(new Flower { UserId = r.User.Id, Stars = stars, AddTime = DateTime.Now });
                w.Zans.Add(r.User.Id);
                return Ok(null, "送花成功");
            });
            Route("/api/Works/GetWorkAllFlowers", r =>
            {
                JsonArray list = new JsonArray();
                Work w = Live().FirstOrDefault(x => x.Id == r.Int("ZId"));
                foreach (Flower f in w?.Flowers.OrderByDescending(f => f.AddTime) ?? Enumerable.Empty<Flower>())
                {
                    JsonObject o = Users.TryGetValue(f.UserId, out User u) ? UserBrief(u) : new JsonObject { ["UserId"] = f.UserId, ["NickName"] = "", ["Face"] = "", ["IsFace"] = 0 };
                    o["Stars"] = f.Stars;
                    o["AddTime"] = Time(f.AddTime);
                    list.Add(o);
                }
                return Ok(list);
            });
            Route("/api/Works/GetUserAllFlowers", r =>
            {
                JsonArray list = new JsonArray();
                var all = Live().Where(w => w.UserId == r.Int("UserId")).SelectMany(w => w.Flowers.Select(f => new { w, f })).OrderByDescending(x => x.f.AddTime);
                foreach (var x in Page(all, r.Int("pageindex"), 60))
                {
                    JsonObject o = Users.TryGetValue(x.f.UserId, out User u) ? UserBrief(u) : new JsonObject { ["UserId"] = x.f.UserId };
                    o["Stars"] = x.f.Stars;
                    o["ZId"] = x.w.Id;
                    o["biaoti"] = x.w.biaoti;
                    o["AddTime"] = Time(x.f.AddTime);
                    list.Add(o);
                }
                return Ok(list);
            });
            // 微信点赞：没有微信，列表为空
            Route("/api/WeiXin/GetWeixinZan", r => Ok(new JsonArray()));
            // 作品留言
            Route("/api/Works/SendWorkMessage", r =>
            {
                Work w = Live().FirstOrDefault(x => x.Id == r.Int("ZId"));
                if (w == null) return Fail(1, "作品不存在！");
                if (r.Str("Message").Trim() == "") return Fail(1, "请输入留言内容！");
                Messages.Add(new Message { Id = NewId(), FromUserId = r.User.Id, WorkId = w.Id, Text = r.Str("Message").Trim(), AddTime = DateTime.Now });
                return Ok(null, "留言成功");
            });
            // 作品留言的删除：ZId 为留言的 lid；作品主人或留言人可删
            Route("/api/Works/DeleteWorkMessage", r =>
            {
                Message m = Messages.FirstOrDefault(x => x.Id == r.Int("ZId") && x.WorkId != 0);
                if (m == null) return Fail(1, "留言不存在！");
                Work w = Works.FirstOrDefault(x => x.Id == m.WorkId);
                if (m.FromUserId != r.User.Id && (w == null || w.UserId != r.User.Id)) return Fail(1, "不能删除别人的留言！");
                Messages.Remove(m);
                return Ok(null, "删除成功");
            });
            // 一个作品的留言（MyWork、MyWorkTwo、OtherWork、OtherWorkTwo）；Data 为数组，新的在前
            Route("/api/Works/GetWorkMessage", r =>
            {
                JsonArray list = new JsonArray();
                foreach (Message m in Messages.Where(m => m.WorkId != 0 && m.WorkId == r.Int("ZId")).OrderByDescending(m => m.AddTime)) list.Add(MessageItem(m));
                return Ok(list);
            });

            // 关注
            Route("/api/Friends/FollowUser", r =>
            {
                int id = r.Int("UserId");
                if (!Users.ContainsKey(id) || id == r.User.Id) return Fail(1, "不能关注该用户！");
                r.User.Follows.Add(id);
                return Ok(null, "关注成功");
            });
            Route("/api/Friends/UnFollowUser", r =>
            {
                r.User.Follows.Remove(r.Int("UserId"));
                return Ok(null, "已取消关注");
            });
            Route("/api/Friends/MyFriends", r => Ok(UserPage(r.User.Follows.Where(Users.ContainsKey).Select(id => Users[id]), r.Int("pageindex"))));
            Route("/api/Friends/MyFans", r => Ok(UserPage(Users.Values.Where(u => u.Follows.Contains(r.User.Id)), r.Int("pageindex"))));
            Route("/api/Friends/MyFriendsDongTai", r => Ok(Feed(r.User.Follows)));
            Route("/api/Home/DongTai", r => Ok(Feed(new[] { r.Int("UserId") })));
            // 给用户的留言
            Route("/api/Friends/GetUserMessage", r =>
            {
                List<Message> all = Messages.Where(m => m.WorkId == 0 && m.ToUserId == r.Int("UserId")).OrderByDescending(m => m.AddTime).ToList();
                JsonArray items = new JsonArray();
                foreach (Message m in Page(all, r.Int("pageindex"), 60)) items.Add(MessageItem(m));
                return Ok(new JsonObject { ["total"] = all.Count, ["item"] = items });
            });
            Route("/api/Friends/SendMessage", r =>
            {
                if (!Users.ContainsKey(r.Int("UserId"))) return Fail(1, "用户不存在！");
                if (r.Str("Message").Trim() == "") return Fail(1, "请输入留言内容！");
                Messages.Add(new Message { Id = NewId(), FromUserId = r.User.Id, ToUserId = r.Int("UserId"), Text = r.Str("Message").Trim(), AddTime = DateTime.Now });
                return Ok(null, "留言成功");
            });
            Route("/api/Friends/DeleteMessage", r =>
            {
                Message m = Messages.FirstOrDefault(x => x.Id == r.Int("lid"));
                if (m == null) return Fail(1, "留言不存在！");
                if (m.FromUserId != r.User.Id && m.ToUserId != r.User.Id && !Works.Any(w => w.Id == m.WorkId && w.UserId == r.User.Id)) return Fail(1, "不能删除别人的留言！");
                Messages.Remove(m);
                return Ok(null, "删除成功");
            });
        }

        JsonObject UserPage(IEnumerable<User> users, int pageindex)
        {
            List<User> all = users.ToList();
            JsonArray items = new JsonArray();
            foreach (User u in Page(all, pageindex, 8)) items.Add(UserBrief(u));
            return new JsonObject { ["total"] = all.Count, ["item"] = items };
        }
    }
}
