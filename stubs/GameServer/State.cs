// Stands in for the game server's database: the in-memory state of one run (accounts, settings, progress, works, follows, messages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class User
    {
        public int Id;
        public string PassPort = "";
        public string Password = "";
        public string Tel = "";
        public string NickName = "";
        public string Sex = "男";
        public string Birthday = "2018-01-01 00:00:00";
        public string Province = "";
        public string City = "";
        public string Area = "";
        public string Token = "";
        public string Face = "";
        public HashSet<string> Logins = new HashSet<string>();   // 第三方账号："wx:"、"oppo:"、"apple:" 加账号
        public bool IsWeixin { get { return Logins.Any(l => l.StartsWith("wx:")); } }
        public bool IsVIP;                 // 只有测试自己的调用（MarkPaid）能设为 true
        public string VipEndTime = "";
        public int Zan;
        public int WeixinZan;
        public bool HasLoggedIn;           // 首次登录时为 false
        public bool IsUpdatePassword;
        public JsonObject Setting;
        public List<int> Finished = new List<int>();     // 已学完的组 ZuId（按顺序）
        public DateTime LastFinish = DateTime.MinValue;
        public List<int> TiaoZi = new List<int>();       // 跳过的字 WordId
        public List<CuoZi> CuoZi = new List<CuoZi>();
        public List<ReviewRecord> Reviews = new List<ReviewRecord>();
        public HashSet<int> Follows = new HashSet<int>();
        public Dictionary<int, DateTime> JiangZhang = new Dictionary<int, DateTime>();   // 获得的奖章 Id 与获得时间
        public HashSet<int> ReadJiangZhang = new HashSet<int>();
        public List<int> PunchClock = new List<int>();
        public List<Activity> DongTai = new List<Activity>();
        public List<string> Feedback = new List<string>();
    }

    public class CuoZi
    {
        public int WordId;
        public string Word = "";
        public DateTime AddTime;
    }

    public class ReviewRecord
    {
        public int UnitId;
        public int Score;
        public int YTime;
        public DateTime AddTime;
    }

    public class Activity
    {
        public int UserId;
        public string Zuopin = "";
        public string JiangZhang = "";
        public DateTime AddTime;
    }

    public class Work
    {
        public int Id;
        public int UserId;
        public int ZuId;
        public int Type;
        public string FileUrl = "";
        public string biaoti = "";
        public DateTime AddTime;
        public int GoodRate;
        public bool IsLingDu;
        public bool IsSelf;                // 精选
        public int SelfStatus = 1;         // 自荐：0 老师已点评，1 可自荐，2 审核中，3 不可自荐
        public string Review = "";         // 老师点评
        public DateTime AuditTime;         // 点评时间
        public bool Deleted;
        public List<Flower> Flowers = new List<Flower>();
        public HashSet<int> Zans = new HashSet<int>();
    }

    public class Flower
    {
        public int UserId;
        public int Stars;
        public DateTime AddTime;
    }

    public class Message
    {
        public int Id;
        public int FromUserId;
        public int ToUserId;               // 留言给用户（GetUserMessage）时使用
        public int WorkId;                 // 作品留言时使用
        public string Text = "";
        public DateTime AddTime;
    }
}
