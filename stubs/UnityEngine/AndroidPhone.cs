// Stand-in for the game's native phone side (the Java activities behind AndroidJavaClass) and the sign-in and
// billing services on it. WeChat is on the phone when WEIXIN_ACCOUNT names the WeChat account signed in there,
// the payment app when ZFB_APP is set, and OPPO's SDK signs in as OPPO_ACCOUNT; unset, they are not there. It
// answers through UnitySendMessage to the scene's GlobalData object, as the phone does: a WeChat login gives an
// authorization code for the account, a share leaves for WeChat and comes back (the app pauses and resumes).
// Permissions are granted, and no pay or store call ever reports a payment.
using System;

namespace UnityEngine
{
    public static class AndroidPhone
    {
        /// <summary>The object the native side sends its answers to.</summary>
        public const string Receiver = "AudioMananger";

        static string Setting(string name)
        {
            string s = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(s) ? null : s;
        }

        public static object Answer(string className, string method, object[] args)
        {
            Debug.Log("[Android] " + className + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ")");
            string weiXin = Setting("WEIXIN_ACCOUNT");
            switch (method)
            {
                case "OnWeiXinInstall":
                case "WeiXinInstall":
                    AndroidJavaObject.UnitySendMessage(Receiver, "CheckUnityMessege", weiXin != null ? "0" : "1");
                    break;
                case "OnZFBInstall":
                    AndroidJavaObject.UnitySendMessage(Receiver, "CheckZFBInstallMessege", Setting("ZFB_APP") != null ? "0" : "1");
                    break;
                case "WeiXinLogin":
                case "OnWeiXinLoginClick":
                    if (weiXin != null)
                    {
                        AndroidJavaObject.UnitySendMessage(Receiver, "GetWXToken", "wxcode-" + weiXin);
                    }
                    break;
                case "WeiXinShareWeChat":
                case "OnWeiXinShareClick":
                    // 分享时切到微信，分享完回到本应用
                    PlayerLoop.NextFrame(() => PlayerLoop.Broadcast("OnApplicationPause", true));
                    PlayerLoop.NextFrame(() => PlayerLoop.Broadcast("OnApplicationPause", false));
                    break;
                case "OppoLogin":
                    if (Setting("OPPO_ACCOUNT") != null)
                    {
                        AndroidJavaObject.UnitySendMessage(Receiver, "OppoLogin", "oppotoken-" + Setting("OPPO_ACCOUNT") + "|" + Setting("OPPO_ACCOUNT"));
                    }
                    break;
                case "SendCameraPremissionsRequest":
                    AndroidJavaObject.UnitySendMessage(Receiver, "SetCameraPermission", "0");
                    break;
                case "CallIosCamera":
                    AndroidJavaObject.UnitySendMessage(Receiver, "OnIosComfirmCamera", "");
                    break;
                case "SendRecodePremissisonsRequset":
                case "CallIosLuYin":
                    AndroidJavaObject.UnitySendMessage(Receiver, "SetRecodePermission", "0");
                    break;
                case "pay":
                    // The TV store's payment dialog closed without paying.
                    AndroidJavaObject.UnitySendMessage(Receiver, "HuaWeiPayRequest", args[3] + "|cancel");
                    break;
            }
            // payV2 (the payment app) and OnWeiXinPayClick (WeChat's pay) close without paying and answer nothing.
            return null;
        }
    }
}
