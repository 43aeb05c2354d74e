/*
 * Opens a QR-code scanning overlay on a shared Unity canvas and turns a scanned code into a poem
 * selection. ShowSaoSao lays out the overlay and, only on iOS or Android, starts the ShowQRcODE
 * coroutine, which asks for camera permission and starts a camera feed. CheckQRCode then runs once
 * per second, decoding the current frame with ZXing and reducing the text to a number from 1 to
 * 180. A valid number selects list 1 or list 2 in TangShiList and adds a TangShi component.
 * OnDestroy hides the overlay, stops the camera and turns FairyGUI touch back on.
 */
using FairyGUI;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZXing;

namespace dorronor
{
    public class SaoMaTangShi : FGUI
    {
        /// <summary>
        /// Created only in ShowQRcODE once permission and a device exist; CheckQRCode reads its
        /// frames.
        /// </summary>
        private WebCamTexture m_webCameraTexture = null;
        /// <summary>
        /// One reader is reused for every decode call.
        /// </summary>
        private BarcodeReader m_barcodeRender = new BarcodeReader();
        public Image Bg;
        public RawImage SaoSao;
        public Text Text_Introduce;
        public Button Btn_Close;
        public Button Btn_OtherLogin;
        private BarcodeWriter m_barcodeWriter;

        /// <summary>
        /// Seconds between CheckQRCode calls, passed to InvokeRepeating.
        /// </summary>
        private float m_delayTime = 1f;


        /// <summary>
        /// 显示扫唐诗页面
        /// </summary>
        public void ShowSaoSao()
        {
            // FairyGUI input stays blocked while the overlay is up; OnDestroy sets it back to
            // true.
            GRoot.inst.touchable = false;
            GlobalData.Instance.QRCodeCanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width, Screen.height);
            // Scales the panel from a 1280x720 design to the real screen, e.g. 1920x1080 gives a
            // scale of 1.5 on both axes.
            GlobalData.Instance.QRCodeCanvas.gameObject.transform.Find("Panel").GetComponent<Transform>().localScale
                = new Vector3(Screen.width / 1280f, Screen.height / 720f, 1);
            GlobalData.Instance.QRCodeCanvas.gameObject.SetActive(true);

            Bg = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.Find("QRBG").GetComponent<Image>();
            Bg.sprite = Resources.Load<Sprite>("TV1");
            // The camera view is found by child index 2 of the first canvas child, so the panel's
            // child order must stay as it is.
            SaoSao = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.GetChild(2).GetComponent<RawImage>();
            SaoSao.gameObject.SetActive(true);

            Text_Introduce = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.Find("Text").GetComponent<Text>();
            Text_Introduce.text = "请对准唐诗卡片上的二维码扫一扫扫吧！";
            Text_Introduce.gameObject.SetActive(true);
            Debug.LogWarning("Text_Introduce:" + Text_Introduce);
            Btn_Close = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.Find("Btn_Close").GetComponent<Button>();
            Btn_Close.gameObject.transform.Find("Farme").gameObject.SetActive(false);
            Btn_Close.onClick.AddListener(delegate ()
            {
                Dispose(false);
                return;
            });

            // On any other platform the overlay is shown without a camera feed or scanning.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                // The coroutine is started by its name string, so it must match the method name
                // ShowQRcODE exactly.
                StartCoroutine("ShowQRcODE");
            }
        }

        IEnumerator ShowQRcODE()
        {
            // Suspends until the permission request completes, so the checks below see the user's
            // answer.
            yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
            if (Application.HasUserAuthorization(UserAuthorization.WebCam))
            {
                if (WebCamTexture.devices.Length == 0)
                {
                    // With permission granted but no camera listed, the no-camera notice is shown and
                    // this component is disposed.
                    GlobalData.Instance.popTip.Show("该设备没有摄像头功能！", PopType.POPTYPE_RIGTH_CLOSE);
                    Dispose(false);
                    yield break;
                }
            }
            else
            {
                GlobalData.Instance.popTip.Show("请先同意权限后，才能使用相机功能！", PopType.POPTYPE_RIGTH_CLOSE);
                Dispose(false);
                yield break;
            }

            if (Application.HasUserAuthorization(UserAuthorization.WebCam) && WebCamTexture.devices.Length != 0)
            {
                // Requests 1280x720 at 60 fps from the first listed device; CheckQRCode uses the
                // texture's actual width and height.
                m_webCameraTexture = new WebCamTexture(WebCamTexture.devices[0].name, 1280, 720, 60);
                SaoSao.texture = m_webCameraTexture;
                m_webCameraTexture.Play();

                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    // On iOS the view is turned by the negative of the camera's reported rotation;
                    // other platforms use a fixed 180-degree turn about Y and Z.
                    SaoSao.rectTransform.localEulerAngles = new Vector3(0, 0, -m_webCameraTexture.videoRotationAngle);
                }
                else
                {
                    SaoSao.rectTransform.localEulerAngles = new Vector3(0, 180, 180);
                }
                Text_Introduce.gameObject.SetActive(true);
                // The first check runs at once, then every m_delayTime seconds until this
                // component is destroyed.
                InvokeRepeating("CheckQRCode", 0, m_delayTime);
            }
            else
            {
                GlobalData.Instance.popTip.Show("该设备没有摄像头功能！", PopType.POPTYPE_RIGTH_CLOSE);
                Dispose(false);
            }

        }
        private void CheckQRCode()
        {
            Color32[] colors = m_webCameraTexture.GetPixels32();
            // Decode returns null when no code is found in the frame; nothing happens and the next
            // tick tries again.
            ZXing.Result result = m_barcodeRender.Decode(colors, m_webCameraTexture.width, m_webCameraTexture.height);
            Debug.Log("正在扫描二维码");
            if (result != null)
            {
                Debug.Log("二维码信息:" + result.Text);
                // Keeps only digits and dots, e.g. "No.1.2.3" becomes ".1.2.3"; the loop below
                // then drops the dots, giving "123".
                string numberWithPunctuation = Regex.Replace(result.Text, "[^0-9.]+", "");//保留小数点
                string onlyNumber = "";
                for (int i = 0; i < numberWithPunctuation.ToCharArray().Length; i++)
                {
                    if (numberWithPunctuation.ToCharArray()[i] != '.')
                    {
                        onlyNumber = onlyNumber + numberWithPunctuation.ToCharArray()[i];//去除小数点
                    }
                }

                int numberZid = int.Parse(onlyNumber);

                // Numbers outside 1..180 are ignored and scanning continues.
                if (numberZid <= 0 || numberZid > 180)
                {
                    return;
                }

                if (!GlobalData.IsVIP)
                {
                    Dispose(false);
                    GlobalData.Instance.popTip.Show("您还不是VIP用户,暂时无法使用扫一扫唐诗字卡功能!", PopType.POPTYPE_RIGTH_CLOSE);
                    return;
                }
                Dispose(false);//关闭扫一扫界面

                GlobalData.Instance.GetComponent<TangShiList>().HideAllFarme();
                GlobalData.Instance.GetComponent<TangShiList>().contentPane.visible = false;

                // 1..90 select list 1 at that number; 91..180 select list 2 at number minus 90,
                // e.g. 135 gives (2, 45).
                if (numberZid <= 90)
                {
                    GlobalData.Instance.GetComponent<TangShiList>().ChangeTangShiListInfo(1, numberZid);
                }
                else
                {
                    GlobalData.Instance.GetComponent<TangShiList>().ChangeTangShiListInfo(2, numberZid - 90);
                }
                // Stores the full 1..180 number, not the per-list index.
                TangShi.zuid = numberZid;
                GlobalData.Instance.gameObject.AddComponent<TangShi>();
            }
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Hides the shared canvas that ShowSaoSao activated.
            GlobalData.Instance.QRCodeCanvas.gameObject.SetActive(false);
            Text_Introduce.gameObject.SetActive(false);
            if (m_webCameraTexture != null)
                m_webCameraTexture.Stop();
            m_webCameraTexture = null;
            // Restores the touch input disabled in ShowSaoSao.
            GRoot.inst.touchable = true;
        }
    }
}
