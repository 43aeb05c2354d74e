/*
 * Shows the result page for one poem from jd, which a caller has to set before Start, because
 * ShowUI reads it straight away. After the UI package is loaded, ShowUI fills a list with the
 * '|'-separated characters of TWord and shows the poem's image, number and title. It then adds
 * focus frames after the end of the frame. The navigation buttons hand control back to the
 * TSLearnUI or TangShi components on GlobalData.Instance. A flag records which button was used, so
 * OnDestroy restores TangShi only when none of them was. The recording button goes through
 * platform and permission checks via EnterLuYin, the camera flow or SetRecodePermission, and ends
 * in a LuYin component that gets the same jd.
 */
using FairyGUI;
using LitJson;
using System.Collections;
using UnityEngine;

namespace dorronor
{
    /// <summary>
    /// 学习页面
    /// </summary>
    public class TSLearnStep4 : FGUI
    {

        /// <summary>
        /// Must be assigned before Start runs, since ShowUI dereferences it without a null check.
        /// </summary>
        public JsonData jd;

        GList List_Zi;

       public void Start()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "tslearnstep4.unity3d");
                loader.StartLoad(() => {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "tslearnstep4.unity3d"));
                    ShowUI();
                }, () => { Dispose(false); }, true);
            }
            else
            {
                AddGuiResByLocal("tslearnstep4");
                // The local path has no asynchronous step, so ShowUI runs in the same call as
                // Start.
                ShowUI();
            }
        }
        

        void ShowUI()
        {
            AddGuiToScreen("TSLearnStep4", "TSLearnStep4");
            List_Zi = contentPane.GetChild("List_Zi").asList;
            List_Zi.RemoveChildrenToPool();
            // TWord is split on every pass. For example, "a|b|c" gives three rows, while an empty
            // TWord gives one row with empty text, because Split returns one element.
            for (int i = 0; i < jd["Data"]["TWord"].ValueAsString().Split('|').Length; i++)
            {
                List_Zi.AddItemFromPool().asCom.GetChild("Text_Zi").asTextField.text = jd["Data"]["TWord"].ValueAsString().Split('|')[i];
            }

            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Last").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Next").onClick.Add(OnClick);
            contentPane.GetChild("Btn_LearnAgain").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Share").onClick.Add(OnClick);
            contentPane.GetChild("Btn_PostLY").onClick.Add(OnClick);

            // The poem image path comes from ZuId: a ZuId of 12 loads tangshi/pic/12_1.png under
            // LibRemote.
            GLoader loader_shi = contentPane.GetChild("Com_Loader").asCom.GetChild("Loader_Shi").asLoader;
            Debug.Log(GlobalData.LibRemote + "tangshi/pic/ " + jd["Data"]["ZuId"].ValueAsInt() + "_1.png");
            (loader_shi as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["ZuId"].ValueAsInt() + "_1.png", false);
            contentPane.GetChild("Text_Num").asTextField.text = jd["Data"]["ZuId"].ValueAsInt().ToString();
            contentPane.GetChild("Text_ShiName").asTextField.text = jd["Data"]["biaoti"].ValueAsString();

            // The coroutine defers adding the frames until the end of the current frame, after the
            // UI has been added to the screen.
            StartCoroutine(AddTVFarme());
        }

        IEnumerator AddTVFarme()
        {
            yield return new WaitForEndOfFrame();

            AddFarme(contentPane.GetChild("Btn_Next"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Last"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_LearnAgain"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_PostLY"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
        }

        void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            switch (name)
            {
                // isReturnClick tells OnDestroy to skip its own restoration of TangShi. This
                // branch performs that restoration itself and also disposes TSLearnUI.
                case "Btn_Return":
                    Dispose(false);
                    isReturnClick = true;
                    GlobalData.Instance.gameObject.GetComponent<TSLearnUI>().Dispose(false);
                    GlobalData.Instance.GetComponent<TangShi>().StartCoroutine(GlobalData.Instance.GetComponent<TangShi>().TangShiLingDu());
                    GlobalData.Instance.GetComponent<TangShi>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<TangShi>().contentPane.visible = true;
                    break;
                case "Btn_Last":
                    // Keeps TSLearnUI alive, replays its audio and shows it again instead of
                    // returning to TangShi.
                    Dispose(false);
                    isLastClick = true;
                    GlobalData.Instance.gameObject.GetComponent<TSLearnUI>().PlayMp3();
                    GlobalData.Instance.gameObject.GetComponent<TSLearnUI>().ShowAllFarme();
                    GlobalData.Instance.gameObject.GetComponent<TSLearnUI>().contentPane.visible = true;
                    break;
                case "Btn_Next":
                    // Same path as Btn_Return, but it records isNextClick.
                    Dispose(false);
                    isNextClick = true;
                    GlobalData.Instance.gameObject.GetComponent<TSLearnUI>().Dispose(false);
                    GlobalData.Instance.GetComponent<TangShi>().StartCoroutine(GlobalData.Instance.GetComponent<TangShi>().TangShiLingDu());
                    GlobalData.Instance.GetComponent<TangShi>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<TangShi>().contentPane.visible = true;
                    break;
                // Uses the isLastClick flag, like Btn_Last, but calls TSLearnUI.Init instead of
                // PlayMp3.
                case "Btn_LearnAgain":
                    Dispose(false);
                    isLastClick = true;
                    GlobalData.Instance.gameObject.GetComponent<TSLearnUI>().Init();
                    GlobalData.Instance.gameObject.GetComponent<TSLearnUI>().ShowAllFarme();
                    GlobalData.Instance.gameObject.GetComponent<TSLearnUI>().contentPane.visible = true;
                    break;
                case "Btn_PostLY":
                    // TV only shows a prompt and restores the frames on confirm. iPhone makes a
                    // native recording call. Every other platform sends a record-permission
                    // request.
                    if (IsTv)
                    {
                        HideAllFarme();
                        GlobalData.Instance.popTip.Show("请到移动设备上进行！", PopType.POPTYPE_CONFIRM, () => { ShowAllFarme(); });
                        return;
                    }
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        GlobalData.CallIosLuYin();
                        return;
                    }
                    GlobalData.SendRecodePremissisonsRequset();
                    break;
                case "Btn_Share":
                    break;
                default:
                    break;
            }
        }

        public void OnIosComfirmLuYin()
        {
            EnterLuYin();
        }
        public void OnIosCancelLuYin()
        {
            GlobalData.Instance.popTip.Show("同意权限后才能开启录音！", PopType.POPTYPE_RIGTH_CLOSE, null, () => { });
        }

        public void EnterLuYin()
        {
            // Web and TV are refused again here, and the frames come back when the prompt closes.
            if(IsWeb || IsTv)
            {
                HideAllFarme();
                GlobalData.Instance.popTip.Show("请到移动设备上进行！", PopType.POPTYPE_RIGTH_CLOSE, null, () => { ShowAllFarme(); });
                return;
            }
            // Recording needs an uploaded face. Without one, confirming the prompt starts the
            // native camera on iPhone and EnterCameraUI elsewhere; recording does not open in
            // either case.
            if (string.IsNullOrEmpty(GlobalData.Face))
            {
                GlobalData.Instance.popTip.Show("为了给小朋友们一个干净和真实的交流空间，只有上传真实头像的小朋友才可以录音上传，感谢您的理解和支持！", PopType.POPTYPE_CONFIRM_CANCEL, () => {
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        GlobalData.CallIosCamera();
                    }
                    else
                    {
                        EnterCameraUI();
                    }                  
                });
                return;
            }
            EnterLuYinUI();
        }

        public void SetRecodePermission(string isopenrecodepermission)
        {
            // Only "0" opens recording. Any other value, including null, offers to open the
            // permission settings.
            if (isopenrecodepermission == "0")
            {
                EnterLuYinUI();
            }
            else
            {
                GlobalData.Instance.popTip.Show("需要开启麦克风权限才能进行录音，是否前往权限设置！", PopType.POPTYPE_CONFIRM_CANCEL, () => { GlobalData.Instance.GoToDetailIntent(); });
            }
        }



        public void EnterLuYinUI()
        {
            // The recording screen is a new component on GlobalData.Instance and gets this page's
            // jd, so it works on the same poem.
            GlobalData.Instance.gameObject.AddComponent<LuYin>().jd = jd;
        }

        public void OnIosComfirmCamera()
        {
            EnterCameraUI();           
        }
        public void OnIosCancelCamera()
        {
            GlobalData.Instance.popTip.Show("同意权限后才能开启相机页面！", PopType.POPTYPE_RIGTH_CLOSE, null, null);
        }



        void EnterCameraUI()
        {
            // Audio stops and the click sound plays before the platform checks, so refused
            // platforms hear the click too.
            AudioManager.AudioManagerDispose();
            PlayClickSound();
            // TV, web and the "bbk" platform get a prompt only.
            if (IsTv || IsWeb || GlobalData.Platform == "bbk")
            {
                GlobalData.Instance.popTip.Show("请在移动设备上进行！", PopType.POPTYPE_CONFIRM, null, () => { });
                return;
            }
            // Editors open CameraUI directly. Android and iPhone first add JiaZhangQueRen: its
            // ConfirmAction requests camera permission on Android and opens CameraUI on iPhone.
            // Other platforms do nothing.
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                GlobalData.Instance.gameObject.AddComponent<CameraUI>();
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>().ConfirmAction = () => { GlobalData.SendCameraPremissionsRequest(); };
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>().ConfirmAction = () => { GlobalData.Instance.gameObject.AddComponent<CameraUI>(); };
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // When no navigation button closed the page, OnDestroy brings TangShi back: it
            // restarts its TangShiLingDu coroutine, shows its frames and makes its pane visible.
            if (!isNextClick && !isLastClick &&!isReturnClick)
            {
                GlobalData.Instance.GetComponent<TangShi>().StartCoroutine(GlobalData.Instance.GetComponent<TangShi>().TangShiLingDu());
                GlobalData.Instance.GetComponent<TangShi>().ShowAllFarme();
                GlobalData.Instance.GetComponent<TangShi>().contentPane.visible = true;
            }
        }
    }

}
