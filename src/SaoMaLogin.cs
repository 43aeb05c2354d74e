/*
 * Runs both sides of a QR-code login over a WebSocket to GlobalData.SocketServer, on the shared
 * QRCodeCanvas overlay. ShowQRCode asks the server for an image string with a "getimg" message and
 * draws it once Update sees the reply. A later "Ewmlogin" reply stores Uid and Token and loads
 * user info through LoginView, while "EwmReload" asks for a new image. ShowSaoSao instead opens
 * the camera on Android or iOS, decodes frames every m_delayTime seconds with ZXing, and sends the
 * decoded key with the current Uid and Token as "postkey". The async receive loop only stores each
 * message in erweimaInfo; Update parses and clears it every frame and also maps arrow and confirm
 * keys onto the canvas buttons.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using dorronor;
using ZXing;
using LitJson;
using ZXing.QrCode;

namespace dorronor
{
    /// <summary>
    /// 智能电视版扫码界面
    /// </summary>
    public class SaoMaLogin : FGUI
    {
        /// <summary>
        /// Decoder reused by every CheckQRCode call.
        /// </summary>
        BarcodeReader m_barcodeRender = new BarcodeReader();
        WebCamTexture m_webCameraTexture;
        /// <summary>
        /// Seconds between camera scans, passed to InvokeRepeating.
        /// </summary>
        private float m_delayTime = 1.0f;
        public Image m_QRCode;
        public Image Bg;
        public RawImage SaoSao;
        public Text Text_Introduce;
        public Button Btn_Close;
        public Button Btn_OtherLogin;
        private BarcodeWriter m_barcodeWriter;
        /// <summary>
        /// 二维码信息
        /// </summary>
        string erweimaInfo;
        /// <summary>
        /// Connection created by the most recent WebSocket call; the close and login paths dispose
        /// whichever one this holds.
        /// </summary>
        System.Net.WebSockets.ClientWebSocket ws;

        //显示二维码
        public void ShowQRCode()
        {
            Debug.Log("出现二维码");
            // FairyGUI input is switched off while the UGUI overlay is shown; the other-login
            // button and the "Ewmlogin" reply turn it back on.
            FairyGUI.GRoot.inst.touchable = false;
            // Scales the overlay from a 1280x720 layout, so on a 1920x1080 screen the panel gets a
            // scale of 1.5 by 1.5.
            dorronor.GlobalData.Instance.QRCodeCanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width, Screen.height);
            dorronor.GlobalData.Instance.QRCodeCanvas.gameObject.transform.Find("Panel").GetComponent<Transform>().localScale = new Vector3(Screen.width / 1280f, Screen.height / 720f, 1);
            dorronor.GlobalData.Instance.QRCodeCanvas.gameObject.SetActive(true);
            Bg = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.Find("QRBG").GetComponent<Image>();
            Bg.sprite = Resources.Load<Sprite>("TV2");
            m_QRCode = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.Find("QRCode").GetComponent<Image>();
            m_QRCode.gameObject.SetActive(true);
            Text_Introduce = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.Find("Text").GetComponent<Text>();
            Text_Introduce.text = "打开手机上的小笨猫识字，在设置界面里右上方有扫一扫，点击按钮扫描二维码来进行登录吧！";
            Btn_Close = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.Find("Btn_Close").GetComponent<Button>();
            // Close goes through LoginFarmeShow, so the login view is restored before this one is
            // disposed.
            Btn_Close.onClick.AddListener(() => {
                StartCoroutine( LoginFarmeShow());
            });
            Btn_OtherLogin = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.Find("Btn_OtherLogin").GetComponent<Button>();
            Btn_OtherLogin.gameObject.SetActive(true);
            Btn_OtherLogin.onClick.AddListener(() =>
            {
                FairyGUI.GRoot.inst.touchable = true;
                dorronor.GlobalData.Instance.QRCodeCanvas.gameObject.SetActive(false);
                if(ws != null)
                {
                    ws.Dispose();
                }
                Dispose(false);
                GlobalData.Instance.GetComponent<LoginView>().LoginPanelShow();
            });
            // Asks the server for a fresh QR image string; the reply comes back through
            // erweimaInfo with Type "getimg".
            JsonData Jsonlist = new JsonData
            {
                ["Id"] = "",
                ["Type"] = "getimg",
                ["Data"] = ""
            };
            WebSocket(Jsonlist.ToJson());
        }

        IEnumerator LoginFarmeShow() {
            // Hands control back to LoginView first, hides the overlay and waits 0.1 seconds, then
            // disposes the socket and this view; nothing follows the final one-second wait.
            GlobalData.Instance.GetComponent<LoginView>().InvokeGroot();
            dorronor.GlobalData.Instance.QRCodeCanvas.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.1f);
            if (ws != null)
            {
                ws.Dispose();
            }
            Dispose(false);
            yield return new WaitForSeconds(1f);
        }

        public void ShowSaoSao() {
            FairyGUI.GRoot.inst.touchable = false;
            dorronor.GlobalData.Instance.QRCodeCanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width, Screen.height);
            dorronor.GlobalData.Instance.QRCodeCanvas.gameObject.transform.Find("Panel").GetComponent<Transform>().localScale = new Vector3(Screen.width / 1280f, Screen.height / 720f, 1);
            dorronor.GlobalData.Instance.QRCodeCanvas.gameObject.SetActive(true);
            Bg = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.Find("QRBG").GetComponent<Image>();
            Bg.sprite = Resources.Load<Sprite>("TV1");
            // The preview is the panel's child at index 2, found by position rather than by name.
            SaoSao = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.GetChild(2).GetComponent<RawImage>();
            SaoSao.gameObject.SetActive(true);
            Debug.LogWarning("SaoSao:" + SaoSao);
            Text_Introduce = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.Find("Text").GetComponent<Text>();
            Text_Introduce.text =  "用于智能电视版扫码登录,请扫描智能电视上的二维码进行登录！";
            Text_Introduce.gameObject.SetActive(true);
            Debug.LogWarning("Text_Introduce:" + Text_Introduce);
            Btn_Close = GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).transform.Find("Btn_Close").GetComponent<Button>();
            // Hides the close button's frame highlight on entry.
            Btn_Close.gameObject.transform.Find("Farme").gameObject.SetActive(false);
            Btn_Close.onClick.AddListener(() =>
            {
                dorronor.GlobalData.Instance.QRCodeCanvas.gameObject.SetActive(false);
                Text_Introduce.gameObject.SetActive(false);
                if (m_webCameraTexture != null)
                {
                    m_webCameraTexture.Stop();
                }
                m_webCameraTexture = null;
                if(ws != null)
                    ws.Dispose();
                Dispose(false);
                FairyGUI.GRoot.inst.touchable = true;
            });
            // Camera scanning starts only on Android and iPhone; on other platforms the panel
            // shows without a preview.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                StartCoroutine("ShowQRcODE");
            }
        }

        public override void Update()
        {
            //查询二维码信息并展示
            if (!string.IsNullOrEmpty(erweimaInfo)) {
                Debug.Log("服务器返回二维码信息长度:" + erweimaInfo.Length);
                JsonData jd = JsonMapper.ToObject(erweimaInfo);
                //首次显示二维码
                if (jd["Type"].ValueAsString() == "getimg")
                {
                    // The image string is drawn as a 256 by 256 QR code.
                    ShowQRCode(jd["Data"].ValueAsString(), 256, 256);
                }
                else if (jd["Type"].ValueAsString() == "postkey")
                {
                    // A "postkey" message is sent back unchanged through a new WebSocket call.
                    WebSocket(jd.ToJson());
                }
                else if (jd["Type"].ValueAsString() == "Ewmlogin")
                {
                    FairyGUI.GRoot.inst.touchable = true;
                    dorronor.GlobalData.Instance.QRCodeCanvas.gameObject.SetActive(false);
                    Dispose(false);
                    if(ws != null)
                        ws.Dispose();
                    //保存密钥信息
                    PlayerPrefs.SetString("Uid", jd["Data"]["Uid"].ValueAsString());
                    PlayerPrefs.SetString("Token", jd["Data"]["Token"].ValueAsString());
                    GlobalData.Uid = jd["Data"]["Uid"].ValueAsString();
                    GlobalData.Token = jd["Data"]["Token"].ValueAsString();
                    //加载配置文件后登录
                    XmlCommand.GetUserInfo(GlobalData.Instance.gameObject.GetComponent<LoginView>().GetLoader);
                    GlobalData.Instance.gameObject.GetComponent<LoginView>().GetLoader.StartLoad(() => {
                        GlobalData.Instance.gameObject.GetComponent<LoginView>().GetUserInfo();
                    }, null, true, false);
                }
                else if (jd["Type"].ValueAsString() == "EwmReload")
                {
                    JsonData Jsonlist = new JsonData
                    {
                        ["Id"] = "",
                        ["Type"] = "getimg",
                        ["Data"] = ""
                    };
                    WebSocket(Jsonlist.ToJson());
                }
                erweimaInfo = "";
            }

            // Up moves the highlight from Btn_OtherLogin to Btn_Close. Down moves it the other
            // way, but only while Btn_OtherLogin is shown, which ShowQRCode does. Btn_OtherLogin
            // must be assigned before any key reaches here.
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                if (Btn_OtherLogin.gameObject.transform.Find("Farme").gameObject.activeSelf)
                {
                    Btn_Close.gameObject.transform.Find("Farme").gameObject.SetActive(true);
                    Btn_OtherLogin.gameObject.transform.Find("Farme").gameObject.SetActive(false);
                }
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                if (Btn_OtherLogin.gameObject.activeSelf)
                {
                    Btn_Close.gameObject.transform.Find("Farme").gameObject.SetActive(false);
                    Btn_OtherLogin.gameObject.transform.Find("Farme").gameObject.SetActive(true);
                }
            }
            else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown((KeyCode)10) || Input.GetKeyDown(KeyCode.None) || Input.GetKeyDown(KeyCode.JoystickButton0))
            {
                // Confirm keys send a submit event to whichever button shows its frame, and that
                // runs the button's onClick listeners.
                UnityEngine.EventSystems.PointerEventData eventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                if (Btn_Close.gameObject.transform.Find("Farme").gameObject.activeSelf)
                {
                    ExecuteEvents.Execute(Btn_Close.gameObject, eventData, ExecuteEvents.submitHandler);
                }
                else if (Btn_OtherLogin.gameObject.transform.Find("Farme").gameObject.activeSelf)
                {
                    ExecuteEvents.Execute(Btn_OtherLogin.gameObject, eventData, ExecuteEvents.submitHandler);
                }
            }
        }

        //向服务器发送二维码信息
        public async void WebSocket(string content)
        {
            // Opens a new connection, sends content as one text frame, then keeps reading replies
            // into erweimaInfo. Because the method is async void, callers do not wait for it, and
            // any failure is only written to the console.
            try {
                ws = new ClientWebSocket();
                // A default token, so connect and send cannot be cancelled.
                CancellationToken ct = new CancellationToken();
                Uri PostScoreUri = new Uri(GlobalData.SocketServer);
                
                await ws.ConnectAsync(PostScoreUri, ct);
                await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(content)), WebSocketMessageType.Text, true, ct);
                Debug.Log("content length:" + content.Length);
                Debug.Log("开始发送消息！");
                Debug.Log("正在连接socket发送接口信息");
                // The loop has no exit of its own; only an exception from the socket ends it.
                while (true)
                {
                    Debug.Log("连接上了socket");
                    byte[] buffer2 = new byte[2048];
                    // The received byte count is not used: the whole 2048-byte buffer is decoded
                    // and trailing zero characters are trimmed. A 300-byte reply keeps its text
                    // and drops the other 1748 zero bytes, and a reply longer than 2048 bytes is
                    // read across several iterations.
                    await ws.ReceiveAsync(new ArraySegment<byte>(buffer2), default(CancellationToken));
                    erweimaInfo = Encoding.UTF8.GetString(buffer2, 0, buffer2.Length).TrimEnd('\0');
                    Debug.Log("erweimaInfo length:" + erweimaInfo.Length);
                }
            } catch (Exception e) {
                Console.WriteLine(e.Message);
            }
        }

        IEnumerator ShowQRcODE()
        {
            // Waits for the camera permission prompt; a denial, or a device with no camera, shows
            // a tip and disposes this view.
            yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
            if (Application.HasUserAuthorization(UserAuthorization.WebCam))
            {
                if (WebCamTexture.devices.Length == 0)
                {
                    dorronor.GlobalData.Instance.popTip.Show("该设备没有摄像头功能！", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
                    Dispose(false);
                    yield break;
                }
            }
            else
            {
                dorronor.GlobalData.Instance.popTip.Show("请先同意权限后，才能使用相机功能！", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
                Dispose(false);
                yield break; 
            }
            //寻找摄像机
            if (Application.HasUserAuthorization(UserAuthorization.WebCam) && WebCamTexture.devices.Length > 0)
            {
                // Uses the first camera and requests 1280x720 at 60 fps; the device may deliver a
                // different size.
                m_webCameraTexture = new WebCamTexture(WebCamTexture.devices[0].name, 1280, 720, 60);
                SaoSao.texture = m_webCameraTexture;
                m_webCameraTexture.Play();
                if (Application.platform == RuntimePlatform.Android)
                {
                    // On Android the preview is turned back by the camera's reported rotation;
                    // elsewhere it is flipped on two axes.
                    SaoSao.rectTransform.localEulerAngles = new Vector3(0, 0, -m_webCameraTexture.videoRotationAngle);
                }
                else
                {
                    SaoSao.rectTransform.localEulerAngles = new Vector3(0, 180, 180);
                }
                Text_Introduce.gameObject.SetActive(true);
                // Scans start at once and repeat every m_delayTime seconds until CheckQRCode finds
                // a code.
                InvokeRepeating("CheckQRCode", 0, m_delayTime);
            }
            else
            {
                dorronor.GlobalData.Instance.popTip.Show("该设备没有摄像头功能！", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
                Dispose(false);
            }
        }
        //将摄像机获取的texture变量转为getpixel可以获取的texture2d
        Texture2D Texture2Texture2D(Texture texture)
        {
            // Copies any texture into a readable Texture2D. It blits into a temporary render
            // texture, reads the pixels while that texture is active, then restores the previously
            // active texture and releases the temporary one.
            var texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);

            var currentRT = RenderTexture.active;
            var renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 32);
            Graphics.Blit(texture, renderTexture);

            RenderTexture.active = renderTexture;
            texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            texture2D.Apply();

            RenderTexture.active = currentRT;
            RenderTexture.ReleaseTemporary(renderTexture);
            return texture2D;
        }
        //扫二维码
        void CheckQRCode()
        {
            // Reads the current camera frame; Decode returns null when no code is found, and the
            // next tick tries again.
            var wct = m_webCameraTexture.GetPixels32();
            Result qrResult = m_barcodeRender.Decode(wct, m_webCameraTexture.width, m_webCameraTexture.height);
            Debug.Log("正在扫描二维码");
            if (qrResult != null) {
                //获取解析结果
                Debug.Log("二维码信息:" + qrResult.Text);
                // Stops scanning first, so one decoded code sends only one "postkey" message.
                CancelInvoke("CheckQRCode");
                #region 
                //将密钥发给服务器
                JsonData jd = new JsonData
                {
                    ["Id"] = "",
                    ["Type"] = "postkey",
                };
                JsonData Data = new JsonData();
                // The server receives the current session's Uid and Token, with the scanned text
                // as Key.
                Data["Uid"] = GlobalData.Uid;
                Data["Token"] = GlobalData.Token;
                Data["Key"] = qrResult.Text;
                jd["Data"] = Data;
                Debug.Log(jd["Type"]);

                WebSocket(jd.ToJson());
                #endregion
            }
        }
        //根据字符串动态生成二维码
        void ShowQRCode(string s_str, int s_width, int s_height)
        {
            Texture2D texture = new Texture2D(s_width, s_height);
            texture.SetPixels32(GeneQRCode(s_str, s_width, s_height));
            texture.Apply();
            // The sprite's pivot is its bottom-left corner.
            Sprite qrcodeSprite = Sprite.Create(texture, new Rect(0, 0, s_width, s_height), Vector2.zero);
            m_QRCode.sprite = qrcodeSprite;
        }
        //加载二维码密钥
        Color32[] GeneQRCode(string s_formatStr, int s_width, int s_height)
        {
            // Encodes the text as UTF-8 at the requested width and height, with a margin of 3.
            var opts = new QrCodeEncodingOptions
            {
                CharacterSet = "UTF-8",
                Width = s_width,
                Height = s_height,
                Margin = 3
            };
            m_barcodeWriter = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = opts
            };

            // Returns the rendered code as Color32 pixels, which ShowQRCode copies into its
            // texture.
            return m_barcodeWriter.Write(s_formatStr);
        }
    }
}
