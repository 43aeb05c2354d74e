// Stands in for the game server's learning part: daily lessons, groups, character library, review tests, wrong characters, check-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>
        /// 第 day 天（1..360）对应的组号：181–270 天为 501–590，271 天起为 901 起
        /// </summary>
        public static int DayToZuId(int day)
        {
            return day <= 180 ? day : day <= 270 ? day + 320 : day + 630;
        }

        JsonObject Group(int zuid)
        {
            return (Data["groups"] as JsonObject)?[zuid.ToString()] as JsonObject;
        }

        string GroupTitle(int zuid)
        {
            JsonObject g = Group(zuid);
            if (g == null) return "";
            foreach (string k in new[] { "biaoti", "ShiCiName", "Title", "StoryName" })
            {
                if (g[k] != null) return S(g, k);
            }
            return "";
        }

        /// <summary>组的全部字段 + ZuId</summary>
        JsonObject GroupData(int zuid)
        {
            JsonObject g = Group(zuid)?.DeepClone().AsObject();
            if (g == null) return null;
            g["ZuId"] = zuid;
            return g;
        }

        /// <summary>字所在的第一个组（数据文件 groups 的顺序），没有则为 null</summary>
        string ZuOfWord(int wordId)
        {
            return (Data["groups"] as JsonObject)?.FirstOrDefault(g => S(g.Value, "WordId").Split('|').Contains(wordId.ToString())).Key;
        }

        /// <summary>
        /// 数据文件只给了开头几天的字：列出的每个组（第 1–360 天）缺的 Word/WordId、XWord/XWordId 用 GB2312 一级字
        /// （3755 个常用字，码表按拼音排）补成六个字，同一种顺序里不重字：Word 按码表逐区取，XWord 按位取（各区的同一位）。
        /// 一个字在整个数据里只有一个 Id：数据里有的沿用，没有的从数据里最大的 Id 往后编
        /// </summary>
        void FillDayGroups()
        {
            JsonObject groups = Data["groups"].AsObject();
            Dictionary<string, int> ids = new Dictionary<string, int>();
            IEnumerable<JsonNode> units = (Data["units"] as JsonObject)?.SelectMany(s => s.Value.AsArray()) ?? new JsonArray();
            IEnumerable<(string, string)> pairs = groups.SelectMany(g => g.Value.AsObject().Where(p => g.Value[p.Key + "Id"] != null).Select(p => (S(g.Value, p.Key), S(g.Value, p.Key + "Id"))))
                .Concat(units.Select(u => (S(u, "ZiName"), S(u, "ZiId"))));
            foreach ((string zi, string id) in pairs)
            {
                string[] z = zi.Split('|'), n = id.Split('|');
                for (int i = 0; i < Math.Min(z.Length, n.Length); i++) if (int.TryParse(n[i], out int k)) ids.TryAdd(z[i], k);
            }
            int next = ids.Values.DefaultIfEmpty(0).Max() + 1;
            // 一级字：0xB0–0xD7 区的 0xA1–0xFE 位，0xD7 区到 0xF9 为止
            Encoding gb2312 = CodePagesEncodingProvider.Instance.GetEncoding(936);
            Func<int, int, string> zi1 = (qu, wei) => qu == 0xD7 && wei > 0xF9 ? null : gb2312.GetString(new[] { (byte)qu, (byte)wei });
            List<string> byQu = Enumerable.Range(0xB0, 40).SelectMany(qu => Enumerable.Range(0xA1, 94).Select(wei => zi1(qu, wei))).Where(z => z != null).ToList();
            List<string> byWei = Enumerable.Range(0xA1, 94).SelectMany(wei => Enumerable.Range(0xB0, 40).Select(qu => zi1(qu, wei))).Where(z => z != null).ToList();
            List<JsonObject> days = new List<JsonObject>();
            for (int day = 1; day <= 360; day++)
            {
                string zuid = DayToZuId(day).ToString();
                if (groups[zuid] == null) groups[zuid] = new JsonObject();
                days.Add(groups[zuid].AsObject());
            }
            foreach ((string word, List<string> pool) in new[] { ("Word", byQu), ("XWord", byWei) })
            {
                HashSet<string> used = new HashSet<string>(days.SelectMany(g => S(g, word).Split('|')));
                IEnumerator<string> free = pool.Where(z => !used.Contains(z)).GetEnumerator();
                foreach (JsonObject g in days.Where(g => g[word + "Id"] == null))
                {
                    List<string> six = new List<string>();
                    while (six.Count < 6 && free.MoveNext()) six.Add(free.Current);
                    g[word] = string.Join("|", six);
                    g[word + "Id"] = string.Join("|", six.Select(z => ids.TryGetValue(z, out int k) ? k : ids[z] = next++));
                }
            }
        }

        List<int> Days()
        {
            return Arr("days").Select(n => n.GetValue<int>()).ToList();
        }

        // 课里去掉设置为跳过的字（字、字的词、句、拼音一一对应）；全跳过时照常学
        static void SkipTiaoZi(JsonObject d, List<int> tiaoZi)
        {
            string[] ids = d["WordId"]?.GetValue<string>().Split('|');
            if (ids == null) return;
            List<int> keep = Enumerable.Range(0, ids.Length).Where(i => !tiaoZi.Contains(int.Parse(ids[i]))).ToList();
            if (keep.Count == 0 || keep.Count == ids.Length) return;
            foreach (string key in new[] { "Word", "WordId", "Ciyu", "Zipingyin", "Juzi", "Zipingyinc", "Zipingyint" })
            {
                if (d[key] == null) continue;
                char sep = key == "Juzi" || key == "Zipingyinc" || key == "Zipingyint" ? '$' : '|';
                string[] parts = d[key].GetValue<string>().Split(sep);
                d[key] = string.Join(sep.ToString(), keep.Where(i => i < parts.Length).Select(i => parts[i]));
            }
        }

        void RegisterLearn()
        {
            // 今天的学习组：今天已学完则为刚学完的组（IsTodayTask 为 true），否则为下一组；全部学完 Data 为 null
            Route("/api/Home/LearnWords", r =>
            {
                User u = r.User;
                int zuid;
                bool today = u.Finished.Count > 0 && u.LastFinish.Date == DateTime.Today;
                if (today)
                {
                    zuid = u.Finished[u.Finished.Count - 1];
                }
                else
                {
                    List<int> next = Days().Where(d => !u.Finished.Contains(d)).ToList();
                    if (next.Count == 0) return Ok(null, "全部学完");
                    zuid = next[0];
                }
                JsonObject d = GroupData(zuid) ?? new JsonObject { ["ZuId"] = zuid };
                SkipTiaoZi(d, u.TiaoZi);
                d["IsTodayTask"] = today;
                d["IsFuXi"] = u.Setting["FuXi"]?.GetValue<bool>() == true && u.CuoZi.Count > 0;
                return Ok(d);
            });
            Route("/api/Home/GetZuWordInfo", r =>
            {
                JsonObject d = GroupData(r.Int("ZuId"));
                if (d == null) return Fail(1, "没有找到该组内容！");
                // 课的内容只有开头几天：复习的三步逐字读的词、句、拼音，数据文件里没有的每个字给空值，配衬字为组里的字
                int n = S(d, "WordId").Split('|').Length;
                foreach ((string key, char sep) in new[] { ("Ciyu", '|'), ("Juzi", '$'), ("Zipingyinc", '$'), ("Zipingyint", '$') }) d[key] ??= new string(sep, n - 1);
                d["Peichenzi"] ??= S(d, "Word");
                d["PeichenziId"] ??= S(d, "WordId");
                SkipTiaoZi(d, r.User.TiaoZi);
                return Ok(d);
            });
            Route("/api/Home/FinishWords", r =>
            {
                User u = r.User;
                int zuid = r.Int("ZuId");
                if (Group(zuid) == null) return Fail(1, "没有找到该组内容！");
                if (!u.Finished.Contains(zuid))
                {
                    u.Finished.Add(zuid);
                    u.LastFinish = DateTime.Now;
                }
                // 学完的组数达到 FinishCount 的奖章
                foreach (JsonNode b in Arr("badges"))
                {
                    int need = I(b, "FinishCount");
                    if (need > 0 && u.Finished.Count >= need && !u.JiangZhang.ContainsKey(I(b, "Id")))
                    {
                        u.JiangZhang[I(b, "Id")] = DateTime.Now;
                        u.DongTai.Add(new Activity { UserId = u.Id, JiangZhang = S(b, "Name"), AddTime = DateTime.Now });
                    }
                }
                return Ok(null, "学习完成");
            });
            Route("/api/Home/PunchClock", r =>
            {
                if (!r.User.Finished.Contains(r.Int("ZuId"))) return Fail(1, "完成今天的学习后才能打卡！");
                if (!r.User.PunchClock.Contains(r.Int("ZuId"))) r.User.PunchClock.Add(r.Int("ZuId"));
                return Ok(null, "打卡成功");
            });
            // 字库：一张地图 90 组（season 为地图号 1..4；0 按 1 处理）
            Route("/api/Home/WordList", r =>
            {
                int season = Math.Clamp(r.Int("season"), 1, 4);
                JsonArray list = new JsonArray();
                for (int day = (season - 1) * 90 + 1; day <= season * 90; day++)
                {
                    int zuid = DayToZuId(day);
                    JsonObject g = GroupData(zuid) ?? new JsonObject { ["ZuId"] = zuid };
                    // 字库读的字段，数据文件里没有的给空值
                    foreach (string k in new[] { "Word", "WordId", "XWord", "XWordId", "ShiCiName", "Zuozhe" }) if (g[k] == null) g[k] = "";
                    if (g["content"] == null) g["content"] = "$";
                    list.Add(g);
                }
                return Ok(list);
            });
            Route("/api/Home/UpdateTiaoZi", r =>
            {
                int id = r.Int("WordId");
                if (!r.User.TiaoZi.Remove(id)) r.User.TiaoZi.Add(id);
                return Ok(null, "设置成功");
            });
            // 学过的组（该地图）
            Route("/api/Home/GetHistoryWordList", r =>
            {
                int season = Math.Clamp(r.Int("season"), 1, 4);
                JsonArray list = new JsonArray();
                foreach (int zuid in r.User.Finished)
                {
                    int day = zuid <= 180 ? zuid : zuid <= 590 ? zuid - 320 : zuid - 630;
                    if ((day - 1) / 90 + 1 == season) list.Add(GroupData(zuid) ?? new JsonObject { ["ZuId"] = zuid });
                }
                return Ok(list);
            });
            // 今天学完后的四组：group1、group2 为前两次学的组（复习前天、复习昨天），group3 为刚学完的组（再学一遍），
            // group4 为下一组（预习）；没有的组为 null
            Route("/api/Home/GetZuiJingWordList", r =>
            {
                JsonObject d = new JsonObject();
                List<int> done = r.User.Finished;
                for (int i = 1; i <= 3; i++)
                {
                    int k = done.Count - 4 + i;
                    d["group" + i] = k >= 0 ? GroupData(done[k]) ?? new JsonObject { ["ZuId"] = done[k] } : null;
                }
                int next = Days().FirstOrDefault(day => !done.Contains(day));
                d["group4"] = next > 0 ? GroupData(next) : null;
                return Ok(d);
            });

            // 复习：单元列表，一张地图 30 个单元（每单元 3 组，Id 从 (season-1)*30+1 起）；
            // 数据文件 units 里没有的单元由它那三组的字组成；附上最近一次成绩
            Route("/api/Review/GetUnitList", r =>
            {
                int season = Math.Clamp(r.Int("season"), 1, 4);
                JsonArray given = (Data["units"]?[season.ToString()] as JsonArray) ?? new JsonArray();
                JsonArray list = new JsonArray();
                for (int id = (season - 1) * 30 + 1; id <= season * 30; id++)
                {
                    JsonObject unit = given.FirstOrDefault(n => I(n, "Id") == id)?.DeepClone().AsObject();
                    if (unit == null)
                    {
                        List<JsonObject> groups = Enumerable.Range(id * 3 - 2, 3).Select(day => Group(DayToZuId(day))).Where(g => g?["WordId"] != null).ToList();
                        unit = new JsonObject { ["Id"] = id, ["ZiId"] = string.Join("|", groups.Select(g => S(g, "WordId"))), ["ZiName"] = string.Join("|", groups.Select(g => S(g, "Word"))) };
                    }
                    // 没考过的单元 AddTime、YTime 为 null（客户端显示“没有数据”）
                    ReviewRecord last = r.User.Reviews.LastOrDefault(x => x.UnitId == id);
                    unit["AddTime"] = last == null ? null : Time(last.AddTime);
                    unit["YTime"] = last == null ? null : last.YTime;
                    list.Add(unit);
                }
                return Ok(list);
            });
            // 复习完成：客户端发送的 Id 为单元序号减一（ReserveStartUI.Num = Id - 1）
            Route("/api/Review/CompleteReview", r =>
            {
                User u = r.User;
                u.Reviews.Add(new ReviewRecord { UnitId = r.Int("Id") + 1, Score = r.Int("Score"), YTime = (int)(r.Body["YTime"]?.GetValue<double>() ?? 0), AddTime = DateTime.Now });
                string[] words = r.Str("CuoZi").Split('|', StringSplitOptions.RemoveEmptyEntries);
                string[] ids = r.Str("CuoZiId").Split('|', StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < ids.Length; i++)
                {
                    if (int.TryParse(ids[i], out int wid) && !u.CuoZi.Any(c => c.WordId == wid))
                    {
                        u.CuoZi.Add(new CuoZi { WordId = wid, Word = i < words.Length ? words[i] : "", AddTime = DateTime.Now });
                    }
                }
                return Ok(null, "提交成功");
            });
            Route("/api/Review/GetMyHistory", r =>
            {
                JsonArray list = new JsonArray();
                foreach (ReviewRecord h in r.User.Reviews.Where(x => x.UnitId == r.Int("Id")).Reverse())
                {
                    list.Add(new JsonObject { ["AddTime"] = Time(h.AddTime), ["YTime"] = h.YTime });
                }
                return Ok(list);
            });
            // 排行：每人该单元的最好成绩，分高在前，同分用时短在前
            Route("/api/Review/GetRankingList", r =>
            {
                int unit = r.Int("Id");
                JsonArray list = new JsonArray();
                var best = Users.Values.Select(u => new { u, h = u.Reviews.Where(x => x.UnitId == unit).OrderByDescending(x => x.Score).ThenBy(x => x.YTime).FirstOrDefault() })
                    .Where(x => x.h != null).OrderByDescending(x => x.h.Score).ThenBy(x => x.h.YTime);
                foreach (var b in best)
                {
                    list.Add(new JsonObject { ["NickName"] = b.u.NickName, ["Birthday"] = b.u.Birthday, ["YTime"] = b.h.YTime, ["AddTime"] = Time(b.h.AddTime) });
                }
                return Ok(list);
            });
            // 我的错字：按字所在的组归为一项；一项是该组的内容，逐字的字段只留这几个错字（与 WordId 同序），
            // 练习错字时客户端把它当作学习内容（LearnJson）
            Route("/api/Review/GetMyCuoZi", r =>
            {
                JsonArray items = new JsonArray();
                foreach (IGrouping<string, CuoZi> zu in r.User.CuoZi.GroupBy(c => ZuOfWord(c.WordId)))
                {
                    List<CuoZi> cs = zu.ToList();
                    JsonObject item = (zu.Key == null ? null : GroupData(int.Parse(zu.Key))) ?? new JsonObject();
                    string[] ids = S(item, "WordId").Split('|');
                    foreach ((string key, char sep) in new[] { ("Zipingyin", '|'), ("Zipingyint", '$'), ("Zipingyinc", '$'), ("Ciyu", '|'), ("Juzi", '$') })
                    {
                        string[] parts = S(item, key).Split(sep);
                        item[key] = string.Join(sep, cs.Select(c => Array.IndexOf(ids, c.WordId.ToString())).Select(k => k >= 0 && k < parts.Length ? parts[k] : ""));
                    }
                    item["WordId"] = string.Join("|", cs.Select(c => c.WordId));
                    item["Word"] = string.Join("|", cs.Select(c => c.Word));
                    item["AddTime"] = string.Join("|", cs.Select(c => Time(c.AddTime)));
                    items.Add(item);
                }
                return Ok(new JsonObject { ["total"] = r.User.CuoZi.Count, ["item"] = items });
            });
            Route("/api/Review/RemoveCuoZi", r =>
            {
                HashSet<string> ids = new HashSet<string>(r.Str("CuoZiId").Split('|', StringSplitOptions.RemoveEmptyEntries));
                int removed = r.User.CuoZi.RemoveAll(c => ids.Contains(c.WordId.ToString()));
                return Ok(removed, "已清除");
            });
        }
    }
}
