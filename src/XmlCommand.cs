/*
 * Builds and queues JSON POST requests for a set of server actions. Each public method takes the
 * caller's WebRequestDownloadItem and gets a new empty object from GetJsonData. It fills in its
 * own parameters, serializes the object with LitJson's ToJson, and queues it through AddList with
 * PostType.Json and its own method name as the tag. The sign-in calls and GetUnLoginSmsCode also
 * add version, comefrom and platform from GlobalData. Nothing here sends or waits for a response;
 * the passed item does the rest. The only state the methods share is the static webRequest field,
 * which every call overwrites.
 */
using System;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Security.Cryptography;

namespace dorronor
{
    /// <summary>
    /// Every member is static, so callers invoke XmlCommand.Method(...) without creating an
    /// instance. No method returns a value except GetJsonData, so outcomes can only be observed
    /// through the WebRequestDownloadItem the caller passes in.
    /// </summary>
    public class XmlCommand
    {

        public static string URL;
        /// <summary>
        /// 请求管理
        /// </summary>
        public static WebRequestDownloadItem webRequest;

        public static WWWForm form;

        /// <summary>
        /// 获取帐户
        /// </summary>
        public static void GetAccounts(WebRequestDownloadItem webrequest)
        {
            // GetAccounts sends only the three client fields, with no user value. Two calls made
            // while GlobalData holds the same values therefore produce identical bodies.
            string url = GlobalData.PostServer + "/api/Account/GetAccounts";
            JsonData jsonData = GetJsonData();
            jsonData["version"] = GlobalData.Version;
            jsonData["comefrom"] = GlobalData.Comefrom;
            jsonData["platform"] = GlobalData.Platform;
            string Json = jsonData.ToJson();
            // Each request method first stores the caller's item in the shared static webRequest,
            // then calls AddList through that field. A later call with a different item replaces
            // the reference, so the field names only the item from the most recent call.
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetAccounts");
        }


        /// <summary>
        /// 微信登录
        /// </summary>
        /// <param name="code"></param>
        /// <param name="webrequest"></param>
        public static void WeiXinLogin(string code, WebRequestDownloadItem webrequest)
        {
            // The code string is forwarded unchanged next to the three client fields. HuaWeiLogin
            // builds the same four-key body under a different path and tag.
            string url = GlobalData.PostServer + "/api/WeiXin/Login";
            JsonData jsonData = GetJsonData();
            jsonData["code"] = code;
            jsonData["version"] = GlobalData.Version;
            jsonData["comefrom"] = GlobalData.Comefrom;
            jsonData["platform"] = GlobalData.Platform;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "WeiXinLogin");
        }

        /// <summary>
        /// 绑定微信
        /// </summary>
        /// <param name="webrequest"></param>
        public static void BindUsers(WebRequestDownloadItem webrequest)
        {
            // No key is added, so the body is the empty object {}. The endpoint path and tag alone
            // distinguish this request from the other empty-body calls in this class.
            string url = GlobalData.PostServer + "/api/WeiXin/BindUsers";
            JsonData jsonData = GetJsonData();
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "BindUsers");
        }

        /// <summary>
        /// 用户登录(自动登录时使用)
        /// </summary>
        public static void TokenLogin(int Uid, string Token, WebRequestDownloadItem webrequest)
        {
            // Uid is written as a JSON number and Token as a JSON string, beside the client
            // fields. Nothing here reads either value from storage, so the caller must supply
            // both.
            string url = GlobalData.PostServer + "/api/Account/TokenLogin";
            JsonData jsonData = GetJsonData();
            jsonData["Uid"] = Uid;
            jsonData["Token"] = Token;
            jsonData["version"] = GlobalData.Version;
            jsonData["comefrom"] = GlobalData.Comefrom;
            jsonData["platform"] = GlobalData.Platform;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "TokenLogin");
        }

        /// <summary>
        /// 服务器验证
        /// </summary>
        public static void Bind(string code, string comefrom, WebRequestDownloadItem webrequest)
        {
            // The comefrom key here holds the fixed text below rather than GlobalData.Comefrom,
            // and no version or platform key is added.
            string url = GlobalData.PostServer + "/api/WeiXin/Bind";
            JsonData jsonData = GetJsonData();
            jsonData["code"] = code;
            jsonData["comefrom"] = "appsz";
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "Bind");
        }

        /// <summary>
        /// 修改昵称
        /// </summary>
        /// <param name="NickName"></param>
        /// <param name="webrequest"></param>
        public static void UpdateUserName(string NickName, WebRequestDownloadItem webrequest)
        {
            // The body carries only NickName, with no user id. An empty string is sent as ""
            // rather than the key being left out.
            string url = GlobalData.PostServer + "/api/Account/UpdateUserName";
            JsonData jsonData = GetJsonData();
            jsonData["NickName"] = NickName;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "UpdateUserName");
        }

        /// <summary>
        /// 测试打卡
        /// </summary>
        /// <param name="ZuId"></param>
        /// <param name="webrequest"></param>
        public static void PunchClock(int ZuId, WebRequestDownloadItem webrequest)
        {
            // ZuId is serialized as a JSON number; for example, ZuId 42 gives the body
            // {"ZuId":42}.
            string url = GlobalData.PostServer + "/api/Home/PunchClock";
            JsonData jsonData = GetJsonData();
            jsonData["ZuId"] = ZuId;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "PunchClock");
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        public static void Login(string passport, string password, WebRequestDownloadItem webrequest)
        {
            // passport and password are serialized as plain JSON strings next to the client
            // fields. The only change ToJson makes is escaping quotes, backslashes and control
            // characters; no hashing or other encoding happens in this method.
            string url = GlobalData.PostServer + "/api/Account/Login";
            JsonData jsonData = GetJsonData();
            jsonData["passport"] = passport;
            jsonData["password"] = password;
            jsonData["version"] = GlobalData.Version;
            jsonData["comefrom"] = GlobalData.Comefrom;
            jsonData["platform"] = GlobalData.Platform;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "Login");
        }

        /// <summary>
        /// 密码重置
        /// </summary>
        public static void UpdatePassword(string Code, string Tel, string Password, WebRequestDownloadItem webrequest)
        {
            // Code, Tel and Password are sent together without the client fields. This path
            // differs from UpdatePwd, which posts OldPassword and NewPassword to ChangePassword.
            string url = GlobalData.PostServer + "/api/Account/UpdatePassword";
            JsonData jsonData = GetJsonData();
            jsonData["Code"] = Code;
            jsonData["Tel"] = Tel;
            jsonData["Password"] = Password;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "UpdatePassword");
        }

        /// <summary>
        /// 获取没有登陆的验证码
        /// </summary>
        public static void GetUnLoginSmsCode(string Tel, int SmsType, WebRequestDownloadItem webrequest)
        {
            // This is the only SMS-code request that adds version, comefrom and platform.
            // GetSmsCode posts the same Tel and SmsType keys to a different path without them.
            string url = GlobalData.PostServer + "/api/Account/GetUnLoginSmsCode";
            JsonData jsonData = GetJsonData();
            jsonData["Tel"] = Tel;
            jsonData["SmsType"] = SmsType;
            jsonData["version"] = GlobalData.Version;
            jsonData["comefrom"] = GlobalData.Comefrom;
            jsonData["platform"] = GlobalData.Platform;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetUnLoginSmsCode");
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        public static void GetUserInfo(WebRequestDownloadItem webrequest)
        {
            // The body is the empty object. Nothing about the user is in it, only the fixed path.
            string url = GlobalData.PostServer + "/api/Account/GetUserInfo";
            JsonData jsonData = GetJsonData();
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetUserInfo");
        }

        /// <summary>
        /// 获取二维码支付状态
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="webrequest"></param>
        public static void QrCodePayStatus(string pid, WebRequestDownloadItem webrequest)
        {
            // The address is a fixed absolute host, not GlobalData.PostServer, so changing
            // PostServer does not redirect this request. pid is forwarded as a string.
            string url = "https://pay.service.example/Alipay/QrCodePayStatus";
            JsonData jsonData = GetJsonData();
            jsonData["pid"] = pid;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "QrCodePayStatus");
        }

        /// <summary>
        /// 获取公告
        /// </summary>
        public static void GetNotice(WebRequestDownloadItem webrequest)
        {
            // The body is again {}, and the fixed path chooses the action.
            string url = GlobalData.PostServer + "/api/Home/GetNotice";
            JsonData jsonData = GetJsonData();
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetNotice");
        }

        /// <summary>
        /// 支付宝支付
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="webrequest"></param>
        public static void ZFBAppPay(string pid, WebRequestDownloadItem webrequest)
        {
            // The body shape {"pid":...} is shared with WXAppPay, MiPay, DBAppPay, HuaWeiPay and
            // OppoPay. Only the fixed address and the tag differ among them.
            string url = "https://pay.service.example/Alipay/AppPay";
            JsonData jsonData = GetJsonData();
            jsonData["pid"] = pid;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "ZFBAppPay");
        }

        /// <summary>
        /// 微信支付
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="webrequest"></param>
        public static void WXAppPay(string pid, WebRequestDownloadItem webrequest)
        {
            // This request follows the same pid-only pattern on its own fixed address. A null or
            // empty pid is forwarded as given, since nothing here checks it.
            string url = "https://pay.service.example/WeChatPay/AppPay";
            JsonData jsonData = GetJsonData();
            jsonData["pid"] = pid;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "WXAppPay");
        }

        /// <summary>
        /// 获取我的奖章
        /// </summary>
        public static void MyJiangZhang(WebRequestDownloadItem webrequest)
        {
            // No user id is sent. GetUserJiangZhang is the variant of this Home path that names a
            // user.
            string url = GlobalData.PostServer + "/api/Home/MyJiangZhang";
            JsonData jsonData = GetJsonData();
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "MyJiangZhang");
        }

        /// <summary>
        /// 获取用户的奖章
        /// </summary>
        public static void GetUserJiangZhang(string UserId, WebRequestDownloadItem webrequest)
        {
            // UserId arrives as text and int.Parse converts it before anything is queued. For
            // example, "57" is sent as the number 57, and leading or trailing spaces are accepted.
            // Null, "", "5a" or a value outside the Int32 range throws instead, leaving webRequest
            // untouched and nothing added.
            string url = GlobalData.PostServer + "/api/Home/GetUserJiangZhang";
            JsonData jsonData = GetJsonData();
            jsonData["UserId"] = int.Parse(UserId);
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetUserJiangZhang");
        }

        /// <summary>
        /// 查询各种设定
        /// </summary>
        public static void GetSetting(WebRequestDownloadItem webrequest)
        {
            // The body is empty, and unlike UpdateSetting this path carries no api-version query.
            string url = GlobalData.PostServer + "/api/Home/GetSetting";
            JsonData jsonData = GetJsonData();
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetSetting");
        }

        /// <summary>
        /// 判断是否见过字
        /// </summary>
        public static void LearnWords(WebRequestDownloadItem webrequest)
        {
            // The fixed path alone selects the action, since the body is {}.
            string url = GlobalData.PostServer + "/api/Home/LearnWords";
            JsonData jsonData = GetJsonData();
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "LearnWords");
        }

        /// <summary>
        /// &#20174;&#26381;&#21153;&#22120;&#33719;&#21462;&#27493;&#39588;
        /// </summary>
        public static void WordList(int season, WebRequestDownloadItem webrequest)
        {
            // The api-version=2.0 query lives in the URL string, while season travels in the JSON
            // body. Only some Home and Review paths carry this query, so copy the exact path when
            // adding a similar call.
            string url = GlobalData.PostServer + "/api/Home/WordList?api-version=2.0";
            JsonData jsonData = GetJsonData();
            jsonData["season"] = season;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "WordList");
        }

        /// <summary>
        /// &#19978;&#20256;&#25968;&#25454;
        /// </summary>
        public static void FinishWords(int ZuId, int TeachTime, int Train, int RightRate, int Power, WebRequestDownloadItem webrequest)
        {
            // All five values are ints and are written as JSON numbers. Any fractional rate must
            // already have been turned into an int by the caller before this method sees it.
            string url = GlobalData.PostServer + "/api/Home/FinishWords";
            JsonData jsonData = GetJsonData();
            jsonData["ZuId"] = ZuId;
            jsonData["TeachTime"] = TeachTime;
            jsonData["Train"] = Train;
            jsonData["RightRate"] = RightRate;
            jsonData["Power"] = Power;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "FinishWords");
        }

        /// <summary>
        /// 获取最近一次的字单列表
        /// </summary>
        /// <param name="webrequest"></param>
        public static void GetZuiJingWordList(WebRequestDownloadItem webrequest)
        {
            // Another empty-body call; the server chooses what to return from the path alone.
            string url = GlobalData.PostServer + "/api/Home/GetZuiJingWordList";
            JsonData jsonData = GetJsonData();
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetZuiJingWordList");
        }

        /// <summary>
        /// 获取单个字的所有组词
        /// </summary>
        public static void GetZuWordInfo(int ZuId, WebRequestDownloadItem webrequest)
        {
            // ZuId is the single key and is written as a number.
            string url = GlobalData.PostServer + "/api/Home/GetZuWordInfo";
            JsonData jsonData = GetJsonData();
            jsonData["ZuId"] = ZuId;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetZuWordInfo");
        }

        /// <summary>
        /// 获取课间儿歌列表
        /// </summary>
        public static void GetLeYuanList(int sclass, WebRequestDownloadItem webrequest)
        {
            // sclass is forwarded as a number. GetChengyuList sends the same key to a Story path,
            // so the path decides which list comes back.
            string url = GlobalData.PostServer + "/api/Home/GetLeYuanList";
            JsonData jsonData = GetJsonData();
            jsonData["sclass"] = sclass;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetLeYuanList");
        }

        /// <summary>
        /// 获取唐诗列表
        /// </summary>
        /// <param name="webrequest"></param>
        public static void GetTangshiWordList(WebRequestDownloadItem webrequest)
        {
            // The body is empty, and this path has no version query.
            string url = GlobalData.PostServer + "/api/Home/GetTangshiWordList";
            JsonData jsonData = GetJsonData();
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetTangshiWordList");
        }

        /// <summary>
        /// 复习模块
        /// </summary>
        public static void GetUnitList(int season, WebRequestDownloadItem webrequest)
        {
            // The body has the same {"season":n} shape as WordList but goes to the Review
            // controller. The two share a key but not an action.
            string url = GlobalData.PostServer + "/api/Review/GetUnitList?api-version=2.0";
            JsonData jsonData = GetJsonData();
            jsonData["season"] = season;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetUnitList");
        }

        /// <summary>
        /// 回顾栏目-回顾单元通关
        /// </summary>
        public static void CompleteReview(int Id, float YTime, int Score, string CuoZi, string CuoZiId, WebRequestDownloadItem webrequest)
        {
            // CuoZi and CuoZiId are forwarded as strings exactly as the caller built them. This
            // method does no splitting, joining or validation.
            string url = GlobalData.PostServer + "/api/Review/CompleteReview?api-version=2.0";
            JsonData jsonData = GetJsonData();
            jsonData["Id"] = Id;
            // The cast is needed because LitJson's JsonData converts implicitly from int, long,
            // double, bool and string but not from float. Widening keeps the float's exact binary
            // value: 2.5f is written as 2.5, but 0.1f becomes a double slightly above 0.1 and
            // shows those extra digits in the JSON.
            jsonData["YTime"] = (double)YTime;
            jsonData["Score"] = Score;
            jsonData["CuoZi"] = CuoZi;
            jsonData["CuoZiId"] = CuoZiId;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "CompleteReview");
        }

        /// <summary>
        /// 我的错字
        /// </summary>
        public static void GetMyCuoZi(WebRequestDownloadItem webrequest)
        {
            // The body is empty, and the versioned Review path identifies the request.
            string url = GlobalData.PostServer + "/api/Review/GetMyCuoZi?api-version=2.0";
            JsonData jsonData = GetJsonData();
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetMyCuoZi");
        }

        /// <summary>
        /// 移除错字本
        /// </summary>
        public static void RemoveCuoZi(string CuoZiId, WebRequestDownloadItem webrequest)
        {
            // CuoZiId is kept as text, matching the CuoZiId string field in CompleteReview. It is
            // not parsed the way UserId is elsewhere.
            string url = GlobalData.PostServer + "/api/Review/RemoveCuoZi?api-version=2.0";
            JsonData jsonData = GetJsonData();
            jsonData["CuoZiId"] = CuoZiId;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "RemoveCuoZi");
        }

        /// <summary>
        /// 更新密码
        /// </summary>
        public static void UpdatePwd(string NewPassword, WebRequestDownloadItem webrequest, string OldPassword = "")
        {
            // OldPassword defaults to "" and is always written. A call that omits it still sends
            // an OldPassword key holding an empty string rather than dropping the key. The
            // optional parameter sits after webrequest, so a positional caller must pass it last.
            string url = GlobalData.PostServer + "/api/Account/ChangePassword";
            JsonData jsonData = GetJsonData();
            jsonData["OldPassword"] = OldPassword;
            jsonData["NewPassword"] = NewPassword;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "UpdatePwd");
        }

        /// <summary>
        /// All ten settings are forwarded one to one under keys spelled like the parameters, ints
        /// as JSON numbers and bools as true or false. Every key is written on each call, so this
        /// method cannot send only the setting that changed.
        /// </summary>
        public static void UpdateSetting(int DayGroup, int Model, int TimeManage, bool PinDu, bool PinYin,
        bool DianDu, int DaoDu, bool FuXi, bool YingYue, bool IsTangShi, WebRequestDownloadItem webrequest)
        {
            // This path carries the api-version=2.0 query; GetSetting's does not.
            string url = GlobalData.PostServer + "/api/Home/UpdateSetting?api-version=2.0";
            JsonData jsonData = GetJsonData();
            jsonData["DayGroup"] = DayGroup;
            jsonData["Model"] = Model;
            jsonData["TimeManage"] = TimeManage;
            jsonData["PinDu"] = PinDu;
            jsonData["PinYin"] = PinYin;
            jsonData["DianDu"] = DianDu;
            jsonData["DaoDu"] = DaoDu;
            jsonData["FuXi"] = FuXi;
            jsonData["YingYue"] = YingYue;
            jsonData["IsTangShi"] = IsTangShi;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "UpdateSetting");
        }

        /// <summary>
        /// &#26356;&#26032;&#35843;&#23383;
        /// </summary>
        public static void UpdateTiaoZi(int WordId, WebRequestDownloadItem webrequest)
        {
            // WordId is written as a number and is the only key.
            string url = GlobalData.PostServer + "/api/Home/UpdateTiaoZi";
            JsonData jsonData = GetJsonData();
            jsonData["WordId"] = WordId;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "UpdateTiaoZi");
        }
        #region 作品模块

        /// <summary>
        /// 获取我的作品
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="webrequest"></param>
        public static void GetMyWorks(int pageindex, int Type, WebRequestDownloadItem webrequest)
        {
            // pageindex and Type are forwarded without a range check, so a zero or negative page
            // is sent as is.
            string url = GlobalData.PostServer + "/api/Works/GetMyWorks?api-version=2.0";
            JsonData jsonData = GetJsonData();
            jsonData["pageindex"] = pageindex;
            jsonData["Type"] = Type;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetMyWorks");
        }

        /// <summary>
        /// 获取用户作品
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="webrequest"></param>
        public static void GetUserAllWorks(int pageindex, int Type, string UserId, WebRequestDownloadItem webrequest)
        {
            // GetMyWorks implies the current user, while this call names one, and UserId goes
            // through int.Parse, so a non-numeric id throws before queuing. This path has no
            // api-version query, unlike GetMyWorks.
            string url = GlobalData.PostServer + "/api/Works/GetUserAllWorks";
            JsonData jsonData = GetJsonData();
            jsonData["pageindex"] = pageindex;
            jsonData["Type"] = Type;
            jsonData["UserId"] = int.Parse(UserId);
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetUserAllWorks");
        }

        /// <summary>
        /// 获取领读栏目作品
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="webrequest"></param>
        public static void GetNewLingDu(int pageindex, WebRequestDownloadItem webrequest)
        {
            // The only key is pageindex, and no Type or user is sent.
            string url = GlobalData.PostServer + "/api/Works/GetNewLingDu";
            JsonData jsonData = GetJsonData();
            jsonData["pageindex"] = pageindex;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetNewLingDu");
        }

        /// <summary>
        /// 获取作品
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="webrequest"></param>
        public static void GetAllWorks(int pageindex, int Type, WebRequestDownloadItem webrequest)
        {
            // This is GetMyWorks's pageindex and Type body without a user or version query, posted
            // to the all-works path.
            string url = GlobalData.PostServer + "/api/Works/GetAllWorks";
            JsonData jsonData = GetJsonData();
            jsonData["pageindex"] = pageindex;
            jsonData["Type"] = Type;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetAllWorks");
        }

        /// <summary>
        /// 获取动态
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="webrequest"></param>
        public static void AllDongTai(int pageindex, WebRequestDownloadItem webrequest)
        {
            // The list is paged with pageindex. DongTai below fetches one user's entries and takes
            // no page number.
            string url = GlobalData.PostServer + "/api/Home/AllDongTai";
            JsonData jsonData = GetJsonData();
            jsonData["pageindex"] = pageindex;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "AllDongTai");
        }

        /// <summary>
        /// 获取该用户的荣誉排行
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="UserId"></param>
        /// <param name="webrequest"></param>
        public static void GetUserAllFlowers(int pageindex, string UserId, WebRequestDownloadItem webrequest)
        {
            // UserId is parsed with int.Parse before pageindex is queued. An invalid id throws at
            // that line, and nothing reaches AddList.
            string url = GlobalData.PostServer + "/api/Works/GetUserAllFlowers";
            JsonData jsonData = GetJsonData();
            jsonData["pageindex"] = pageindex;
            jsonData["UserId"] = int.Parse(UserId);
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetUserAllFlowers");
        }

        /// <summary>
        /// 获取用户留言
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="UserId"></param>
        /// <param name="webrequest"></param>
        public static void GetUserMessage(int pageindex, string UserId, WebRequestDownloadItem webrequest)
        {
            // This posts to the Friends controller. GetUserWorkAllMessage sends the same two keys
            // to Works/GetUserMessage, so the two requests differ only by path and tag.
            string url = GlobalData.PostServer + "/api/Friends/GetUserMessage";
            JsonData jsonData = GetJsonData();
            jsonData["UserId"] = int.Parse(UserId);
            jsonData["pageindex"] = pageindex;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetUserMessage");
        }

        /// <summary>
        /// 获取自己的留言
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="webrequest"></param>
        public static void GetMyWorkAllMessage(int pageindex, WebRequestDownloadItem webrequest)
        {
            // Only pageindex is sent, and the path implies the current user rather than a named
            // one.
            string url = GlobalData.PostServer + "/api/Works/GetMyWorkAllMessage";
            JsonData jsonData = GetJsonData();
            jsonData["pageindex"] = pageindex;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetMyWorkAllMessage");
        }

        /// <summary>
        /// 获取他人的留言
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="webrequest"></param>
        public static void GetUserWorkAllMessage(int pageindex, string UserId, WebRequestDownloadItem webrequest)
        {
            // The tag is this method's name, not the last path segment, so it stays distinct from
            // the tag used by GetUserMessage.
            string url = GlobalData.PostServer + "/api/Works/GetUserMessage";
            JsonData jsonData = GetJsonData();
            jsonData["pageindex"] = pageindex;
            jsonData["UserId"] = int.Parse(UserId);
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetUserWorkAllMessage");
        }

        /// <summary>
        /// 删除留言
        /// </summary>
        /// <param name="lid"></param>
        /// <param name="webrequest"></param>
        public static void DeleteMessage(int lid, WebRequestDownloadItem webrequest)
        {
            // lid is the only key, written as a number.
            string url = GlobalData.PostServer + "/api/Friends/DeleteMessage";
            JsonData jsonData = GetJsonData();
            jsonData["lid"] = lid;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "DeleteMessage");
        }

        /// <summary>
        /// 获取用户作品
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="webrequest"></param>
        /// <param name="ZId"></param>
        /// <param name="SId"></param>
        public static void GetWorkUserInfo(string UserId, WebRequestDownloadItem webrequest, int ZId = 0, int SId = 0)
        {
            // ZId and SId default to 0 and are always written, so omitting them sends explicit
            // zeros instead of absent keys. They are set before int.Parse runs, but a parse
            // failure still queues nothing.
            string url = GlobalData.PostServer + "/api/Works/GetWorkUserInfo";
            JsonData jsonData = GetJsonData();
            jsonData["ZId"] = ZId;
            jsonData["SId"] = SId;
            jsonData["UserId"] = int.Parse(UserId);
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetWorkUserInfo");
        }

        /// <summary>
        /// 分享微信获取点赞数
        /// </summary>
        /// <param name="zuopinid"></param>
        /// <param name="webrequest"></param>
        public static void GetWeixinZan(int zuopinid, WebRequestDownloadItem webrequest)
        {
            // Keys are sent with their exact casing: zuopinid here, ZuoPinId in SendFlowers and
            // SelfZuoPin. JSON keys are case-sensitive, so keep each spelling as it is.
            string url = GlobalData.PostServer + "/api/WeiXin/GetWeixinZan";
            JsonData jsonData = GetJsonData();
            jsonData["zuopinid"] = zuopinid;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetWeixinZan");
        }

        /// <summary>
        /// 获取作品荣誉
        /// </summary>
        /// <param name="ZId"></param>
        /// <param name="webrequest"></param>
        public static void GetWorkAllFlowers(int ZId, WebRequestDownloadItem webrequest)
        {
            // The body is {"ZId":n}, and no page index is sent.
            string url = GlobalData.PostServer + "/api/Works/GetWorkAllFlowers";
            JsonData jsonData = GetJsonData();
            jsonData["ZId"] = ZId;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetWorkAllFlowers");
        }

        /// <summary>
        /// 获取作品留言
        /// </summary>
        /// <param name="ZId"></param>
        /// <param name="webrequest"></param>
        public static void GetWorkMessage(int ZId, WebRequestDownloadItem webrequest)
        {
            // This call has the same body as GetWorkAllFlowers and DeleteWorkMessage. Only the
            // path decides which action runs on that ZId.
            string url = GlobalData.PostServer + "/api/Works/GetWorkMessage";
            JsonData jsonData = GetJsonData();
            jsonData["ZId"] = ZId;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetWorkMessage");
        }

        /// <summary>
        /// 删除作品全部留言
        /// </summary>
        /// <param name="ZId"></param>
        /// <param name="webrequest"></param>
        public static void DeleteWorkMessage(int ZId, WebRequestDownloadItem webrequest)
        {
            // The body matches GetWorkMessage exactly, so sending to this path instead changes a
            // read into a delete.
            string url = GlobalData.PostServer + "/api/Works/DeleteWorkMessage";
            JsonData jsonData = GetJsonData();
            jsonData["ZId"] = ZId;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "DeleteWorkMessage");
        }

        /// <summary>
        /// 获取组作品
        /// </summary>
        /// <param name="webrequest"></param>
        public static void GetZuWorks(int pageindex, int ZuId, int Type, WebRequestDownloadItem webrequest)
        {
            // Three ints are written as numbers, and the path carries the api-version query.
            string url = GlobalData.PostServer + "/api/Works/GetZuWorks?api-version=2.0";
            JsonData jsonData = GetJsonData();
            jsonData["pageindex"] = pageindex;
            jsonData["ZuId"] = ZuId;
            jsonData["Type"] = Type;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetZuWorks");
        }

        #endregion

        #region 留言评论模块

        /// <summary>
        /// 发送作品留言
        /// </summary>
        public static void SendWorkMessage(int ZId, string Message, WebRequestDownloadItem webrequest)
        {
            // Message is serialized as a JSON string, and ToJson escapes any quotes, backslashes
            // or control characters in it.
            string url = GlobalData.PostServer + "/api/Works/SendWorkMessage";
            JsonData jsonData = GetJsonData();
            jsonData["ZId"] = ZId;
            jsonData["Message"] = Message;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "SendWorkMessage");
        }

        #endregion

        #region 作品模块

        /// <summary>
        /// 关注
        /// </summary>
        /// <param name="webrequest"></param>
        public static void FollowUser(string UserId, WebRequestDownloadItem webrequest)
        {
            // The numeric user id produced by int.Parse is the only key.
            string url = GlobalData.PostServer + "/api/Friends/FollowUser";
            JsonData jsonData = GetJsonData();
            jsonData["UserId"] = int.Parse(UserId);
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "FollowUser");
        }

        /// <summary>
        /// 取消关注
        /// </summary>
        /// <param name="webrequest"></param>
        public static void UnFollowUser(string UserId, WebRequestDownloadItem webrequest)
        {
            // The body is identical to FollowUser's; only the path differs.
            string url = GlobalData.PostServer + "/api/Friends/UnFollowUser";
            JsonData jsonData = GetJsonData();
            jsonData["UserId"] = int.Parse(UserId);
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "UnFollowUser");
        }

        /// <summary>
        /// 送荣誉
        /// </summary>
        /// <param name="ZuoPinId"></param>
        /// <param name="webrequest"></param>
        public static void SendFlowers(int ZuoPinId, int Stars, WebRequestDownloadItem webrequest)
        {
            // Stars is forwarded as given, with no bounds check on its value.
            string url = GlobalData.PostServer + "/api/Works/SendFlowers";
            JsonData jsonData = GetJsonData();
            jsonData["ZuoPinId"] = ZuoPinId;
            jsonData["Stars"] = Stars;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "SendFlowers");
        }

        /// <summary>
        /// 获取用户动态
        /// </summary>
        /// <param name="webrequest"></param>
        public static void DongTai(string UserId, WebRequestDownloadItem webrequest)
        {
            // The body is one parsed UserId with no paging.
            string url = GlobalData.PostServer + "/api/Home/DongTai";
            JsonData jsonData = GetJsonData();
            jsonData["UserId"] = int.Parse(UserId);
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "DongTai");
        }

        /// <summary>
        /// 获取用户作品
        /// </summary>
        /// <param name="webrequest"></param>
        public static void GetUserWorks(string UserId, int pageindex, WebRequestDownloadItem webrequest)
        {
            // This fetches one page of a user's works without Type and without a version query,
            // unlike GetUserAllWorks.
            string url = GlobalData.PostServer + "/api/Works/GetUserWorks";
            JsonData jsonData = GetJsonData();
            jsonData["pageindex"] = pageindex;
            jsonData["UserId"] = int.Parse(UserId);
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetUserWorks");
        }

        /// <summary>
        /// 留言
        /// </summary>
        public static void SendMessage(string UserId, string Message, WebRequestDownloadItem webrequest)
        {
            // UserId is parsed before Message is set, so a bad id throws before the Message line
            // runs.
            string url = GlobalData.PostServer + "/api/Friends/SendMessage";
            JsonData jsonData = GetJsonData();
            jsonData["UserId"] = int.Parse(UserId);
            jsonData["Message"] = Message;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "SendMessage");
        }
        #endregion  

        #region 故事栏目

        /// <summary>
        /// 获取故事列表
        /// </summary>
        /// <param name="webrequest"></param>
        public static void GetStoryList(WebRequestDownloadItem webrequest)
        {
            // The body is empty, and the path under the Story controller selects the list.
            string url = GlobalData.PostServer + "/api/Story/GetStoryList";
            JsonData jsonData = GetJsonData();
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetStoryList");
        }

        #endregion

        /// <summary>
        /// 排位赛第几名
        /// </summary>
        /// <param name="webrequest"></param>
        public static void GetRankingList(int Id, WebRequestDownloadItem webrequest)
        {
            // Id is written as a number on a versioned Review path.
            string url = GlobalData.PostServer + "/api/Review/GetRankingList?api-version=2.0";
            JsonData jsonData = GetJsonData();
            jsonData["Id"] = Id;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetRankingList");
        }

        /// <summary>
        /// 获取见过的字
        /// </summary>
        /// <param name="season"></param>
        /// <param name="webrequest"></param>
        public static void GetHistoryWordList(int season, WebRequestDownloadItem webrequest)
        {
            // The body is the same {"season":n} as WordList and GetUnitList, with a third path.
            string url = GlobalData.PostServer + "/api/Home/GetHistoryWordList?api-version=2.0";
            JsonData jsonData = GetJsonData();
            jsonData["season"] = season;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetHistoryWordList");
        }

        /// <summary>
        /// 更新用户信息
        /// </summary>
        public static void UpdateUserInfo(string Birthday, string Province, string City, string Area, string NickName, string Sex,
        WebRequestDownloadItem webrequest)
        {
            // All six values, Birthday and Sex included, are strings passed through without
            // formatting. The caller decides their text form, and an empty string is sent as "".
            string url = GlobalData.PostServer + "/api/Account/UpdateUserInfo";
            JsonData jsonData = GetJsonData();
            jsonData["Birthday"] = Birthday;
            jsonData["Province"] = Province;
            jsonData["City"] = City;
            jsonData["Area"] = Area;
            jsonData["NickName"] = NickName;
            jsonData["Sex"] = Sex;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "UpdateUserInfo");
        }

        #region 好友信息模块

        /// <summary>
        /// 获取好友信息
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="webrequest"></param>
        public static void MyFriends(int pageindex, WebRequestDownloadItem webrequest)
        {
            // pageindex is the only key.
            string url = GlobalData.PostServer + "/api/Friends/MyFriends";
            JsonData jsonData = GetJsonData();
            jsonData["pageindex"] = pageindex;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "MyFriends");
        }

        /// <summary>
        /// 关注好友动态
        /// </summary>
        /// <param name="webrequest"></param>
        public static void MyFriendsDongTai(WebRequestDownloadItem webrequest)
        {
            // The body is empty, so no paging is possible through this method.
            string url = GlobalData.PostServer + "/api/Friends/MyFriendsDongTai";
            JsonData jsonData = GetJsonData();
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "MyFriendsDongTai");
        }

        /// <summary>
        /// 粉丝数
        /// </summary>
        /// <param name="webrequest"></param>
        public static void MyFans(int pageindex, WebRequestDownloadItem webrequest)
        {
            // The body is paged with pageindex alone, like MyFriends, but on a different path.
            string url = GlobalData.PostServer + "/api/Friends/MyFans";
            JsonData jsonData = GetJsonData();
            jsonData["pageindex"] = pageindex;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "MyFans");
        }

        /// <summary>
        /// 历史记录
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="webrequest"></param>
        public static void GetMyHistory(int Id, WebRequestDownloadItem webrequest)
        {
            // Id is written as a number on a versioned Review path.
            string url = GlobalData.PostServer + "/api/Review/GetMyHistory?api-version=2.0";
            JsonData jsonData = GetJsonData();
            jsonData["Id"] = Id;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetMyHistory");
        }

        #endregion

        /// <summary>
        /// 获取验证码
        /// </summary>
        public static void GetSmsCode(string Tel, int SmsType, WebRequestDownloadItem webrequest)
        {
            // Tel and SmsType are sent without the client fields. GetUnLoginSmsCode is the variant
            // that adds them.
            string url = GlobalData.PostServer + "/api/Account/GetSmsCode";
            JsonData jsonData = GetJsonData();
            jsonData["Tel"] = Tel;
            jsonData["SmsType"] = SmsType;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetSmsCode");
        }

        /// <summary>
        /// 解除绑定
        /// </summary>
        public static void RelieveTel(string Code, string Tel, WebRequestDownloadItem webrequest)
        {
            // Code and Tel are both strings. BindTel sends the same two keys to a different path.
            string url = GlobalData.PostServer + "/api/Account/RelieveTel";
            JsonData jsonData = GetJsonData();
            jsonData["Code"] = Code;
            jsonData["Tel"] = Tel;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "RelieveTel");
        }

        /// <summary>
        /// 绑定
        /// </summary>
        public static void BindTel(string Code, string Tel, WebRequestDownloadItem webrequest)
        {
            // The body is identical to RelieveTel's, so the path alone separates binding from
            // unbinding.
            string url = GlobalData.PostServer + "/api/Account/BindTel";
            JsonData jsonData = GetJsonData();
            jsonData["Code"] = Code;
            jsonData["Tel"] = Tel;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "BindTel");
        }

        #region  个人中心

        /// <summary>
        /// 反馈
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="webrequest"></param>
        public static void Feedback(string Message, WebRequestDownloadItem webrequest)
        {
            // Message is the only key and is forwarded unchanged.
            string url = GlobalData.PostServer + "/api/Account/Feedback";
            JsonData jsonData = GetJsonData();
            jsonData["Message"] = Message;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "Feedback");
        }

        /// <summary>
        /// 删除语音
        /// </summary>
        public static void DeleteSound(int id, WebRequestDownloadItem webrequest)
        {
            // The address is a fixed host rather than PostServer. The parameter id is written
            // under the capitalized key Id.
            string url = "https://mp3.service.example/api/Upload/DeleteSound";
            JsonData jsonData = GetJsonData();
            jsonData["Id"] = id;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "DeleteSound");
        }

        /// <summary>
        /// 操作自己发布的作品
        /// </summary>
        /// <param name="ZuoPinId"></param>
        /// <param name="webrequest"></param>
        public static void SelfZuoPin(int ZuoPinId, WebRequestDownloadItem webrequest)
        {
            // ZuoPinId is forwarded as a number, using the same casing as SendFlowers.
            string url = GlobalData.PostServer + "/api/Works/SelfZuoPin";
            JsonData jsonData = GetJsonData();
            jsonData["ZuoPinId"] = ZuoPinId;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "SelfZuoPin");
        }

        /// <summary>
        /// 切换诗词/小古文
        /// </summary>
        public static void UpdateStudy(bool IsTangShi, WebRequestDownloadItem webrequest)
        {
            // The if/else writes the same value that assigning IsTangShi directly would: true
            // gives {"IsTangShi":true} and false gives {"IsTangShi":false}.
            string url = GlobalData.PostServer + "/api/Account/UpdateStudy";
            JsonData jsonData = GetJsonData();
            if (IsTangShi)
                jsonData["IsTangShi"] = true;
            else
                jsonData["IsTangShi"] = false;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "UpdateStudy");
        }

        /// <summary>
        /// userid and code are strings, and the three client fields bring the body to five keys.
        /// This posts under PostServer, while AppPay goes to the fixed payment host.
        /// </summary>
        public static void AppleLogin(string userid, string code, WebRequestDownloadItem webrequest)
        {
            string url = GlobalData.PostServer + "/api/Apple/Login";
            JsonData jsonData = GetJsonData();
            jsonData["userid"] = userid;
            jsonData["code"] = code;
            jsonData["version"] = GlobalData.Version;
            jsonData["comefrom"] = GlobalData.Comefrom;
            jsonData["platform"] = GlobalData.Platform;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "AppleLogin");
        }

        /// <summary>
        /// 华为登录
        /// </summary>
        /// <param name="code"></param>
        /// <param name="webrequest"></param>
        public static void HuaWeiLogin(string code, WebRequestDownloadItem webrequest)
        {
            // code plus the three client fields gives the same shape as WeiXinLogin, on an Account
            // path.
            string url = GlobalData.PostServer + "/api/Account/HuaWeiLogin";
            JsonData jsonData = GetJsonData();
            jsonData["code"] = code;
            jsonData["version"] = GlobalData.Version;
            jsonData["comefrom"] = GlobalData.Comefrom;
            jsonData["platform"] = GlobalData.Platform;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "HuaWeiLogin");
        }

        /// <summary>
        /// session and uid are both forwarded as strings together with the client fields, to a
        /// fixed host rather than PostServer.
        /// </summary>
        public static void XMLianYunLogin(string session, string uid, WebRequestDownloadItem webrequest)
        {
            string url = "https://pay.service.example/XiaoMi/LianYunLogin";
            JsonData jsonData = GetJsonData();
            jsonData["session"] = session;
            jsonData["uid"] = uid;
            jsonData["version"] = GlobalData.Version;
            jsonData["comefrom"] = GlobalData.Comefrom;
            jsonData["platform"] = GlobalData.Platform;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "XMLianYunLogin");
        }

        /// <summary>
        /// The body is pid only, posted to a fixed host, like the other pid-only payment calls.
        /// </summary>
        public static void MiPay(string pid, WebRequestDownloadItem webrequest)
        {
            string url = "https://pay.service.example/XiaoMi/AppPay";
            JsonData jsonData = GetJsonData();
            jsonData["pid"] = pid;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "MiPay");
        }

        /// <summary>
        /// The pid and ReceiptData keys are written with these exact spellings. receiptData is not
        /// re-encoded here, so any encoding must already be applied by the caller.
        /// </summary>
        public static void AppPay(string pid, string receiptData, WebRequestDownloadItem webrequest)
        {
            string url = "https://pay.service.example/Apple/AppPay";
            JsonData jsonData = GetJsonData();
            jsonData["pid"] = pid;
            jsonData["ReceiptData"] = receiptData;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "AppPay");
        }

        /// <summary>
        /// The body is {"sclass":n}, the same as GetLeYuanList, but the request goes to a Story
        /// path.
        /// </summary>
        public static void GetChengyuList(int sclass, WebRequestDownloadItem webrequest)
        {
            string url = GlobalData.PostServer + "/api/Story/GetChengyuList";
            JsonData jsonData = GetJsonData();
            jsonData["sclass"] = sclass;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "GetChengyuList");
        }

        /// <summary>
        /// 当贝支付
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="webrequest"></param>
        public static void DBAppPay(string pid, WebRequestDownloadItem webrequest)
        {
            // Like the other pid-only payment requests, this one posts to its own fixed address.
            string url = "https://pay.service.example/DangBei/AppPay";
            JsonData jsonData = GetJsonData();
            jsonData["pid"] = pid;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "DBAppPay");
        }

        /// <summary>
        /// 华为支付
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="webrequest"></param>
        public static void HuaWeiPay(string pid, WebRequestDownloadItem webrequest)
        {
            // pid is the only key; ConfirmPurchase below posts to the same fixed host with a
            // different body.
            string url = "https://pay.service.example/HuaWei/AppPay";
            JsonData jsonData = GetJsonData();
            jsonData["pid"] = pid;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "HuaWeiPay");
        }

        /// <summary>
        /// 华为支付确认购买
        /// </summary>
        /// <param name="purchaseToken"></param>
        /// <param name="productId"></param>
        /// <param name="webrequest"></param>
        public static void ConfirmPurchase(string purchaseToken, string productId, WebRequestDownloadItem webrequest)
        {
            // purchaseToken and productId are forwarded as strings without any check. No pid is
            // sent, unlike the other requests on this host.
            string url = "https://pay.service.example/HuaWei/ConfirmPurchase";
            JsonData jsonData = GetJsonData();
            jsonData["purchaseToken"] = purchaseToken;
            jsonData["productId"] = productId;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "ConfirmPurchase");
        }

        /// <summary>
        /// OPPO登录
        /// </summary>
        /// <param name="token"></param>
        /// <param name="ssoid"></param>
        /// <param name="webrequest"></param>
        public static void OppoLogin(string token, string ssoid, WebRequestDownloadItem webrequest)
        {
            // token and ssoid go to a fixed host with the three client fields added, so the body
            // has five keys.
            string url = "https://pay.service.example/OPPO/Login";
            JsonData jsonData = GetJsonData();
            jsonData["token"] = token;
            jsonData["ssoid"] = ssoid;
            jsonData["version"] = GlobalData.Version;
            jsonData["comefrom"] = GlobalData.Comefrom;
            jsonData["platform"] = GlobalData.Platform;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "OppoLogin");
        }

        /// <summary>
        /// OPPO支付
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="webrequest"></param>
        public static void OppoPay(string pid, WebRequestDownloadItem webrequest)
        {
            // The body is pid only, and this is the last of the fixed-host payment requests.
            string url = "https://pay.service.example/OPPO/AppPay";
            JsonData jsonData = GetJsonData();
            jsonData["pid"] = pid;
            string Json = jsonData.ToJson();
            webRequest = webrequest;
            //向webrequest添加post请求
            webRequest.AddList(url, Json, PostType.Json, "OppoPay");
        }

        #endregion

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public static JsonData GetJsonData()
        {
            // A new object on every call, so keys set for one request never appear in the body of
            // another. No key is added here; it is an object from the start, so a request with no
            // fields sends "{}".
            JsonData jsonData = new JsonData();
            jsonData.SetJsonType(JsonType.Object);
            // Every request method calls ToJson right after filling this object, so the body text
            // is fixed at that point. Later changes to the same JsonData would not reach the
            // queued request.
            return jsonData;
        }

    }

}
