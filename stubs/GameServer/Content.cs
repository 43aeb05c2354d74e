// Stands in for the game server's content lists: Tang poems, happy square and rhyme lists, idioms and classic texts, stories.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        void RegisterContent()
        {
            // 唐诗列表：数据文件 tangshi 中的组；读过（上传过朗读）的标记 TangshiIsRead
            Route("/api/Home/GetTangshiWordList", r =>
            {
                JsonArray list = new JsonArray();
                foreach (JsonNode n in Arr("tangshi"))
                {
                    int zuid = n.GetValue<int>();
                    JsonObject g = Group(zuid);
                    list.Add(new JsonObject
                    {
                        ["ZuId"] = zuid,
                        ["ShiCiName"] = S(g, "biaoti"),
                        ["Zuozhe"] = S(g, "zuozhe"),
                        ["Word"] = S(g, "TWord"),
                        ["TangshiIsRead"] = Works.Any(w => !w.Deleted && w.UserId == r.User.Id && w.ZuId == zuid),
                    });
                }
                return Ok(list);
            });
            // 乐园（儿歌 1、童谣 2、绕口令 3、声律启蒙 5、笠翁对韵 6 …）：数据文件 leyuan 按 sclass，
            // 一项是组号（groups 里有课），或只有列表字段的 { ZuId, biaoti, ju1 }
            Route("/api/Home/GetLeYuanList", r =>
            {
                JsonArray list = new JsonArray();
                foreach (JsonNode n in (Data["leyuan"]?[r.Int("sclass").ToString()] as JsonArray) ?? new JsonArray())
                {
                    JsonObject g = n as JsonObject ?? Group(n.GetValue<int>());
                    int zuid = n is JsonObject ? I(n, "ZuId") : n.GetValue<int>();
                    list.Add(new JsonObject
                    {
                        ["ZuId"] = zuid,
                        ["ShiCiName"] = S(g, "biaoti"),
                        ["Content"] = S(g, "ju1"),
                        ["IsUpload"] = Works.Any(w => !w.Deleted && w.UserId == r.User.Id && w.ZuId == zuid),
                    });
                }
                return Ok(list);
            });
            // 成语故事 0、三字经 1、弟子规 2：数据文件 chengyu 按 sclass
            Route("/api/Story/GetChengyuList", r => Ok((Data["chengyu"]?[r.Int("sclass").ToString()] ?? new JsonArray()).DeepClone()));
            Route("/api/Story/GetStoryList", r => Ok(Arr("stories").DeepClone()));
        }
    }
}
