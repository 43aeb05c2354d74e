/*
 * Holds state shared across the game in static fields, plus one scene instance, set in Awake, that
 * owns the pop-up, progress and purchase components. Platform drives ISWEB and ISTV, which other
 * code reads; FGUI, for example, draws its focus frame only on TV. The helpers build sound URLs
 * under LibRemote, shuffle index lists, hash strings and test digit strings. Every native request
 * goes through Native with MainActivity; SetCameraPermission shows how an answer comes back as a
 * call on this object.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using LitJson;

namespace dorronor
{
    /// <summary>
    /// 全局数据：场景中的常驻对象（Instance），服务器地址、账号、用户信息、学习进度、开关、平台，
    /// 以及与原生端（微信、支付宝、相机、录音权限、应用商店）的接口。
    /// 原生端的结果通过UnitySendMessage回到本对象上的方法（CheckUnityMessege、SetRecodePermission等）。
    /// </summary>
    public class GlobalData : MonoBehaviour
    {
        /// <summary>
        /// It is null until a GlobalData wakes, a case Print checks for. If several wake, the last
        /// one is kept.
        /// </summary>
        public static GlobalData Instance;

        #region 服务器
        /// <summary>
        /// 接口服务器（后面拼接"/api/..."）
        /// </summary>
        public static string PostServer = "https://api.kidsapp.example";
        /// <summary>
        /// 资源服务器（音频、图片）
        /// </summary>
        public static string LibRemote = "https://lib.kidsapp.example/";
        /// <summary>
        /// UI资源包服务器
        /// </summary>
        public static string WebServer = "https://lib.kidsapp.example/unity/web/";
        public static string WebAndroidServer = "https://lib.kidsapp.example/unity/android/";
        public static string WebIosServer = "https://lib.kidsapp.example/unity/ios/";
        /// <summary>
        /// 电视扫码登录的socket地址
        /// </summary>
        public static string SocketServer = "ws://203.0.113.28:8181";
        #endregion

        #region 版本和平台
        public static string Version = "1.0.0";
        public static string Comefrom = "app";
        /// <summary>
        /// 渠道平台：android、ios、web、bbk，电视以tv结尾（dbtv、hwtv、mitv）
        /// </summary>
        public static string Platform = "android";
        public static bool ISWEB
        {
            // This is an exact, case-sensitive match against "web".
            get { return Platform == "web"; }
        }
        public static bool ISTV
        {
            // "hwtv" and "dbtv" count as TV, while "web" and "android" do not. The match is
            // case-sensitive, so "TV" does not count.
            get { return Platform.EndsWith("tv"); }
        }
        public static bool ISDebug = false;
        public static string MainActivity = "com.dorronor.app.MainActivity";
        public static string ZFBPayActivity = "com.dorronor.app.ZFBPayActivity";
        public static string MiMainActivity = "com.dorronor.app.MiMainActivity";
        public static string HWMainActivity = "com.dorronor.app.HWMainActivity";
        public static string HWTVPayActivity = "com.dorronor.app.HWTVPayActivity";
        public static string DBPayActivity = "com.dorronor.app.DBPayActivity";
        #endregion

        #region 启动配置
        public static bool ISServerOpen = true;
        public static int HuoDongCount = 0;
        public static bool ISShowGuangGao = false;
        public static bool ISHandClose = false;
        public static int GuangGaoTime = 5;
        public static int SZGuanKa = 0;
        public static bool ISLocalLoad = false;
        public static bool ISUpdate = false;
        public static bool IsStartLoadDone = false;
        public static bool IsWeiXinInstall = false;
        public static bool IsZFBXinInstall = false;
        #endregion

        #region 账号和用户信息
        public static string Uid = "";
        public static string Token = "";
        public static string UserAccount = "";
        public static string PhoneNum = "";
        public static bool IsPhoneNumberConfirmed = false;
        public static bool IsUpdatePassword = false;
        public static bool ISFirstLogin = false;
        public static bool isBuildWeiXin = false;
        public static string UserBbName = "";
        public static int Age = 0;
        public static string Birthday = "";
        public static string UserSex = "";
        public static string UserProvince = "";
        public static string UserCity = "";
        public static string UserTown = "";
        public static string Face = "";
        public static bool IsVIP = false;
        public static string VipEndTime = "";
        public static int Zan = 0;
        public static int WXZan = 0;
        public static int HuaNum = 0;
        public static int ZPCount = 0;
        #endregion

        #region 学习进度和设置
        /// <summary>
        /// 当前学习的组（天）
        /// </summary>
        public static int LearnZuId = 1;
        /// <summary>
        /// 正在加载的组
        /// </summary>
        public static int LoadZuId = 1;
        /// <summary>
        /// This is a LitJson value and is null until something assigns it.
        /// </summary>
        public static JsonData LearnJson;
        public static int LearnZiCount = 0;
        public static bool IsReview = false;
        public static bool IsTodayTaskDone = false;
        public static bool ZiAllLearnDone = false;
        public static bool IsReserveStart = false;
        public static bool IsMainEnterResrve = false;
        public static string ReviewWrongZi = "";
        /// <summary>
        /// 测试用的学习天数，0为不使用
        /// </summary>
        public static int TestLearnay = 0;
        /// <summary>
        /// 季（每季30组）
        /// </summary>
        public static int Session = 1;
        public static string TiaoZi = "";
        public static bool ISTangShi = true;
        public static bool PinYinSwitch = true;
        public static bool PinDuSwitch = true;
        public static bool IsPlayBackMusic = true;
        public static int LearnTime = 20;
        public static bool DayGroup1 = true;
        public static bool DayGroup2 = false;
        public static bool DayGroup3 = false;
        #endregion

        #region 场景对象
        public PopTip popTip;
        public LoaderProgress loaderProgress;
        public AudioManager audioManager;
        public PurchaseManager purchaseManager;
        /// <summary>
        /// These are assigned from outside; Scene.Build sets all three right after adding
        /// GlobalData.
        /// </summary>
        public GameObject StartLogoCanvas;
        public GameObject CameraCanvas;
        public GameObject QRCodeCanvas;
        #endregion

        void Awake()
        {
            // Instance is set first, so the components added below can already read it during
            // their own Awake.
            Instance = this;
            // AudioManager must already be on this object, or audioManager stays null.
            audioManager = GetComponent<AudioManager>();
            popTip = gameObject.AddComponent<PopTip>();
            loaderProgress = gameObject.AddComponent<LoaderProgress>();
            purchaseManager = gameObject.AddComponent<PurchaseManager>();
        }

        #region 工具
        /// <summary>
        /// 字(1)、词(2)、句(3)的读音地址
        /// </summary>
        public static string Zi(int id, int type)
        {
            // Any type other than 1 or 2, including 0, gives "ju". Zi(12, 2) yields LibRemote +
            // "ziciju/ci/mp3/12.mp3".
            string kind = type == 1 ? "zi" : type == 2 ? "ci" : "ju";
            return LibRemote + "ziciju/" + kind + "/mp3/" + id + ".mp3";
        }

        /// <summary>
        /// 拼音读音地址
        /// </summary>
        public static string PinYin(string py)
        {
            // py is inserted as it is, with no escaping.
            return LibRemote + "pinyin/" + py + ".mp3";
        }

        /// <summary>
        /// 0到count-1的随机排列
        /// </summary>
        public static List<int> RandonList(int count)
        {
            // A count of zero or less leaves the list empty and returns it unshuffled.
            List<int> list = new List<int>();
            for (int i = 0; i < count; i++)
            {
                list.Add(i);
            }
            System.Random random = new System.Random();
            for (int i = count - 1; i > 0; i--)
            {
                // j ranges over 0..i inclusive, which makes this a Fisher-Yates shuffle where
                // every order is equally likely.
                int j = random.Next(i + 1);
                int temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
            return list;
        }

        /// <summary>
        /// 32位小写MD5
        /// </summary>
        public static string BuildMd5(string str)
        {
            using (MD5 md5 = MD5.Create())
            {
                // MD5 gives 16 bytes of the UTF-8 text; "x2" writes each byte as two lowercase hex
                // digits, for 32 characters.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 时间戳（秒）
        /// </summary>
        public static long ConvertDateTimeToInt(DateTime time)
        {
            // Utc times convert directly, while Local and Unspecified times use the local offset.
            // Fractions of a second are dropped.
            return new DateTimeOffset(time).ToUnixTimeSeconds();
        }

        /// <summary>
        /// 是否全是数字
        /// </summary>
        public static bool isInterger(string str)
        {
            // At least one ASCII digit is required, so "" and "12a" give false.
            return Regex.IsMatch(str, @"^[0-9]+$");
        }
        #endregion

        #region 原生接口
        static AndroidJavaObject Native(string activity)
        {
            // Each call looks up the Java class and its GetInstance result afresh.
            return new AndroidJavaClass(activity).CallStatic<AndroidJavaObject>("GetInstance");
        }

        /// <summary>
        /// 检查微信是否安装，结果回调CheckUnityMessege
        /// </summary>
        public static void OnWeiInstall()
        {
            Native(MainActivity).Call("OnWeiXinInstall");
        }

        /// <summary>
        /// 检查支付宝是否安装，结果回调CheckZFBInstallMessege
        /// </summary>
        public static void OnZFBInstall()
        {
            Native(MainActivity).Call("OnZFBInstall");
        }

        /// <summary>
        /// iOS检查微信是否安装，结果回调CheckUnityMessege
        /// </summary>
        public static void WeiXinInstall()
        {
            Native(MainActivity).Call("WeiXinInstall");
        }

        /// <summary>
        /// 微信登录（iOS），code回调GetWXToken
        /// </summary>
        public static void WeiXinLogin()
        {
            Native(MainActivity).Call("WeiXinLogin");
        }

        /// <summary>
        /// 微信登录（Android），code回调GetWXToken
        /// </summary>
        public static void OnWeiXinLoginClick()
        {
            Native(MainActivity).Call("OnWeiXinLoginClick");
        }

        /// <summary>
        /// 微信分享网络图片（iOS）
        /// </summary>
        public static void WeiXinShareWeChat(int type, string url, string title, string description, string imgurl)
        {
            // The arguments are passed in this order; the Android share below takes iconname third
            // instead.
            Native(MainActivity).Call("WeiXinShareWeChat", type, url, title, description, imgurl);
        }

        /// <summary>
        /// 微信分享（Android）
        /// </summary>
        public static void OnWeiXinShareClick(int type, string url, string iconname, string title, string description)
        {
            Native(MainActivity).Call("OnWeiXinShareClick", type, url, iconname, title, description);
        }

        /// <summary>
        /// 相机权限，结果回调SetCameraPermission
        /// </summary>
        public static void SendCameraPremissionsRequest()
        {
            Native(MainActivity).Call("SendCameraPremissionsRequest");
        }

        /// <summary>
        /// iOS相机权限，结果回调OnIosComfirmCamera/OnIosCancelCamera
        /// </summary>
        public static void CallIosCamera()
        {
            Native(MainActivity).Call("CallIosCamera");
        }

        /// <summary>
        /// 录音权限，结果回调SetRecodePermission
        /// </summary>
        public static void SendRecodePremissisonsRequset()
        {
            Native(MainActivity).Call("SendRecodePremissisonsRequset");
        }

        /// <summary>
        /// iOS录音权限，结果回调SetRecodePermission
        /// </summary>
        public static void CallIosLuYin()
        {
            Native(MainActivity).Call("CallIosLuYin");
        }

        /// <summary>
        /// 打开应用商店更新
        /// </summary>
        public static void GotoAppStore()
        {
            Native(MainActivity).Call("GotoAppStore");
        }

        /// <summary>
        /// 打开系统相册
        /// </summary>
        public static void PhotoClick()
        {
            Native(MainActivity).Call("PhotoClick");
        }

        /// <summary>
        /// 打开本应用的权限设置
        /// </summary>
        public void GoToDetailIntent()
        {
            Native(MainActivity).Call("GoToDetailIntent");
        }

        /// <summary>
        /// 相机权限结果，"0"为同意
        /// </summary>
        public void SetCameraPermission(string isopencamerapermission)
        {
            // Only the exact string "0" opens CameraUI on this object. Any other value shows the
            // pop-up.
            if (isopencamerapermission == "0")
            {
                gameObject.AddComponent<CameraUI>();
            }
            else
            {
                popTip.Show("请先同意权限后，才能使用相机功能！", PopType.POPTYPE_RIGTH_CLOSE);
            }
        }
        #endregion
    }
}
