/*
 * Sets up the app's first screen: Awake keeps the screen from sleeping, frees unused assets,
 * registers the Public package, the MyGLoader loader extension and fallback fonts, then picks a
 * path by platform. TV and web builds, and the editors, add StartLogoUI at once, while Android and
 * iOS call GlobalData install checks instead. On Android the results come back as strings through
 * CheckUnityMessege and CheckZFBInstallMessege, which set GlobalData flags; only CheckUnityMessege
 * then adds StartLogoUI. Start sizes the first child of the start-logo canvas to cover the screen
 * at a 1280x720 aspect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using FairyGUI;
using UnityEngine.UI;

namespace dorronor
{
    public class CheckUpdateVersion : FGUI
    {
        Dictionary<string, string> serverUpdateDic = new Dictionary<string, string>();
        Dictionary<string, string> clientUpdateDic = new Dictionary<string, string>();
        List<string>  updateFileList = new List<string>();
        private WebRequestDownloadItem m_item = null;
        UnityWebRequest unityWebRequest;
        string FilePath;
        LoaderProgress loaderProgress;
        
        public void Awake()
        {
            //设置永不休眠
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // Unloading unused assets, then forcing a collection and waiting for finalizers,
            // starts the session from a low memory baseline.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            GlobalData.Instance.gameObject.AddComponent<SZPublicLoader>();
            UIPackage.AddPackage("Public");
            // From here on, loader objects that FairyGUI builds are MyGLoader instances, so they
            // can be given image URLs through MyGLoader.AddUrl.
            UIObjectFactory.SetLoaderExtension(typeof(MyGLoader));
            UIConfig.defaultFont = "Droid Sans Fallback, LTHYSZK, Helvetica-Bold, Microsoft YaHei, SimHei";              
            // Each call maps a font name used by the UI packages to a font loaded from Resources;
            // SIMHEI is registered twice, under two names.
            FontManager.RegisterFont(new DynamicFont("SIMHEI", Resources.Load<Font>("SIMHEI")), "NSimSun");
            FontManager.RegisterFont(new DynamicFont("SIMHEI", Resources.Load<Font>("SIMHEI")), "黑体");
            FontManager.RegisterFont(new DynamicFont("Calibri", Resources.Load<Font>("Calibri")), "SimSun");
            FontManager.RegisterFont(new DynamicFont("SIMKAI", Resources.Load<Font>("SIMKAI")), "楷体");
            
            
            // Only Android, iOS and the two editors are handled in the else branch, so other
            // platforms, such as desktop players, add no StartLogoUI here.
            if (IsTv || IsWeb)
            {
                GlobalData.Instance.gameObject.AddComponent<StartLogoUI>();
            }
            else
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    OnAndroidWeinXinInstall();
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    GlobalData.WeiXinInstall();
                }
                else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                {
                    GlobalData.Instance.gameObject.AddComponent<StartLogoUI>();
                }
            }
        }
        //android 微信登陆安装
        void OnAndroidWeinXinInstall()
        {
            GlobalData.OnWeiInstall();
            GlobalData.OnZFBInstall();
        }

        /// <summary>
        /// "0" sets IsWeiXinInstall true and any other string sets it false; in both cases it then
        /// adds StartLogoUI.
        /// </summary>
        public void CheckUnityMessege(string type)
        {
            if (type == "0")//微信登录
            {
                GlobalData.IsWeiXinInstall = true;
            }
            else//账号登录
            {
                GlobalData.IsWeiXinInstall = false;
            }

            GlobalData.Instance.gameObject.AddComponent<StartLogoUI>(); 
        }

        /// <summary>
        /// Same "0"-or-other rule for IsZFBXinInstall, but this one adds no component.
        /// </summary>
        public void CheckZFBInstallMessege(string type)
        {
            if (type == "0")
            {
                GlobalData.IsZFBXinInstall = true;
            }
            else
            {
                GlobalData.IsZFBXinInstall = false;
            }
        }


        public void LoginInit()
        {
            GlobalData.Instance.gameObject.AddComponent<LoginView>();
        }

        public void Start()
        {
            GlobalData.Instance.StartLogoCanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width, Screen.height);
            // Both ratios are rounded to two decimals before comparing, so 1920x1080 gives 1.78
            // and counts as 16:9, while 2340x1080 gives 2.17 and 1024x768 gives 1.33.
            if (float.Parse((((float)Screen.width / Screen.height)).ToString("F2")) >= float.Parse((16.0f / 9.0f).ToString("F2")))
            {
                // Wide screen: the width fills the screen and the height follows 720/1280, e.g.
                // 2340 wide gives 2340x1316.25, taller than the 1080-pixel screen.
                GlobalData.Instance.StartLogoCanvas.gameObject.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.width / 1280f * 720f);
            }
            else
            {
                // Narrower screen: the height fills the screen and the width is 1280 scaled by
                // height/720, e.g. 1024x768 gives about 1365.33x768.
                GlobalData.Instance.StartLogoCanvas.gameObject.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(1280/(720.0f/Screen.height), Screen.height);
            }
        }

        public override void OnDestroy()
        {
            
        }
    }
}
