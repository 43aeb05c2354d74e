// Stand-in for the game's native phone side (the Java activities behind AndroidJavaClass): a phone on
// which WeChat and the payment apps are not installed. It answers through UnitySendMessage to the
// scene's GlobalData object, as the phone does; permissions are granted, shares are only logged, and
// no pay or store call ever reports a payment.
namespace UnityEngine
{
    public static class AndroidPhone
    {
        /// <summary>The object the native side sends its answers to.</summary>
        public const string Receiver = "AudioMananger";

        public static object Answer(string className, string method, object[] args)
        {
            Debug.Log("[Android] " + className + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ")");
            switch (method)
            {
                case "OnWeiXinInstall":
                case "WeiXinInstall":
                    AndroidJavaObject.UnitySendMessage(Receiver, "CheckUnityMessege", "1");
                    break;
                case "OnZFBInstall":
                    AndroidJavaObject.UnitySendMessage(Receiver, "CheckZFBInstallMessege", "1");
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
            return null;
        }
    }
}
