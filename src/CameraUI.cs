/*
 * Shows a live device camera feed in a RawImage on the shared camera canvas held by GlobalData,
 * and lets the user switch cameras, capture a head photo, pick a photo another way, or close the
 * screen. Awake fits the canvas Panel to the screen, shows the canvas and blocks FairyGUI touch
 * input. Start then finds the RawImage and four buttons by name and wires their click handlers.
 * currentWebCam and index are shared by the handlers and coroutines: index chooses which coroutine
 * opens a new WebCamTexture, and StaetOrCloseCamer stops or restarts it. Captures are saved as a
 * JPG named by GlobalData.Uid under persistentDataPath/Head, after which PhotoUp is added.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using FairyGUI;
using UnityEngine;
using UnityEngine.UI;

namespace dorronor
{
    public class CameraUI : FGUI
    {
        /// <summary>
        /// Null until a camera coroutine runs, and set back to null by the close paths; each camera
        /// start stops the previous texture before replacing it.
        /// </summary>
        WebCamTexture currentWebCam;//调用系统相机需要的

        /// <summary>
        /// 0 means devices[0] through CallCameraBehind and 1 means devices[1] through
        /// CallCameraFront; Btn_Change cycles it and StaetOrCloseCamer reads it on restart.
        /// </summary>
        private int index = 0;

        private RawImage rawImage;

        /// <summary>
        /// Overwritten in Awake with the "Unlit/Texture" shader; used only as the Blit material in
        /// the non-iPhone capture path.
        /// </summary>
        public Shader outShader;//着色器
        CanvasScaler canvasScaler;

        Button Btn_Photo, Btn_Change, Btn_Camera, Btn_Close;
        bool isClick = false;

        public void Awake()
        {
            outShader = Shader.Find("Unlit/Texture");
            canvasScaler = GlobalData.Instance.CameraCanvas.GetComponent<CanvasScaler>();
            // The reference resolution follows the real screen, and the Panel's own uniform scale
            // below fits the 1280x720 layout.
            canvasScaler.referenceResolution = new Vector2(Screen.width, Screen.height);
            // A 1024x768 screen (1.33) is narrower than 16:9 (1.78), so the scale is 1024/1280 =
            // 0.8; a 2400x1080 screen (2.22) is wider, so the scale is 1080/720 = 1.5.
            if ((float)Screen.width / Screen.height < 1280f / 720f)              //判断屏幕适配模式
            {
                GlobalData.Instance.CameraCanvas.gameObject.transform.Find("Panel").GetComponent<Transform>().localScale = new Vector3((float)Screen.width / 1280, (float)Screen.width / 1280, 1);         //根据屏幕分辨率调节比例因子，保证按钮不会变形且位置相对正确 

            }
            else
            {
                GlobalData.Instance.CameraCanvas.gameObject.transform.Find("Panel").GetComponent<Transform>().localScale = new Vector3((float)Screen.height / 720, (float)Screen.height / 720, 1);         //根据屏幕分辨率调节比例因子，保证按钮不会变形且位置相对正确 

            }
            GlobalData.Instance.CameraCanvas.SetActive(true);
            // Blocks input to the FairyGUI UI behind the camera canvas while it is open; Btn_Close
            // and the permission-denied path turn it back on.
            GRoot.inst.touchable = false;
        }
        public void Start()
        {
            // The RawImage and buttons are looked up by name under the canvas's first child, so
            // renaming or reordering those objects breaks these lookups.
            rawImage = GlobalData.Instance.CameraCanvas.transform.GetChild(0).transform.Find("RawImage").GetComponent<RawImage>();
            // On other platforms no camera starts here, so capture depends on whatever texture the
            // RawImage already holds.
            if (Application.platform == RuntimePlatform.Android || (Application.platform == RuntimePlatform.IPhonePlayer && WebCamTexture.devices.Length > 0))
            {
                StartCoroutine(CallCameraBehind());
            }
            Btn_Photo = GlobalData.Instance.CameraCanvas.transform.GetChild(0).transform.Find("Btn_Photo").GetComponent<Button>();
            Btn_Change = GlobalData.Instance.CameraCanvas.transform.GetChild(0).transform.Find("Btn_Change").GetComponent<Button>();
            Btn_Camera = GlobalData.Instance.CameraCanvas.transform.GetChild(0).transform.Find("Btn_Camera").GetComponent<Button>();
            Btn_Close = GlobalData.Instance.CameraCanvas.transform.GetChild(0).transform.Find("Btn_Close").GetComponent<Button>();
            Btn_Change.onClick.AddListener(() =>
            {
                PlayClickSound();
                if (WebCamTexture.devices.Length >= 0)
                {
                    // With two devices index goes 0, 1, 0; with one device it stays 0 and the rear
                    // camera restarts. Only index 0 and 1 start a camera.
                    if (index < WebCamTexture.devices.Length - 1)
                    {
                        index++; ;
                    }
                    else
                        index = 0;

                    if (index == 0)
                    {
                        StartCoroutine(CallCameraBehind());
                    }
                    if (index == 1)
                    {
                        StartCoroutine(CallCameraFront());
                    }

                }
            }
            );
            Btn_Camera.onClick.AddListener(() =>
            {
                // An empty RawImage means there is no feed to capture.
                if (rawImage.texture == null)
                {
                    return;
                }
                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
                {
                    Vector3 vector = rawImage.transform.position;
                    Debug.Log(vector);
                    // Reads a 380x380 square centred on the RawImage, scaled by its parent. With
                    // parent scale 0.8 and position (640, 360): x = 640 - 152 = 488, y = 360 - 152
                    // = 208, and the size is 304x304.
                    StartCoroutine(CaptureScreenshot2(new Rect((int)(vector.x - 190 * rawImage.transform.parent.localScale.x), (int)(vector.y - 190 * rawImage.transform.parent.localScale.y), 380 * rawImage.transform.parent.localScale.x, 380 * rawImage.transform.parent.localScale.y)));
                }
                else
                {
                    if (rawImage.texture == null)
                    {
                        return;
                    }
                    // Writes the photo, then StaetOrCloseCamer stops the playing feed, then
                    // PhotoUp is added. This is the same ending as CaptureScreenshot2.
                    SaveRenderTextureToPNG(rawImage.texture, outShader, Application.persistentDataPath + "/Head/", GlobalData.Uid);
                    StaetOrCloseCamer();
                    GlobalData.Instance.gameObject.AddComponent<PhotoUp>();
                }
            }
            );
            Btn_Photo.onClick.AddListener(() =>
            {
                PlayClickSound();
                // IsTv comes from the base class. The click sound still plays before the early
                // return.
                if (IsTv)
                {
                    return;
                }
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                {
                    GlobalData.Instance.gameObject.AddComponent<UploadHead>();
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    GlobalData.PhotoClick();
                }
                else if(Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    // Only the iPhone path disposes audio before adding UploadHead.
                    AudioManager.AudioManagerDispose();
                    GlobalData.Instance.gameObject.AddComponent<UploadHead>();
                }else
                    GlobalData.Instance.popTip.Show("请在移动设备上进行！", PopType.POPTYPE_RIGTH_CLOSE);
            }
            );
            Btn_Close.onClick.AddListener(() =>
            {
   
                if (currentWebCam != null)
                {
                    currentWebCam.Stop();
                    currentWebCam = null;
                }
                GlobalData.Instance.CameraCanvas.SetActive(false);
                GRoot.inst.touchable = true;
                Dispose(false);
                // If any of these four screens is present, close ends here. Otherwise the MainUI
                // background plays only when no SettingView is present.
                if (GlobalData.Instance.GetComponent<TangShi>() != null || GlobalData.Instance.GetComponent<ErGeUI>() != null ||
                    GlobalData.Instance.GetComponent<TongYaoUI>() != null || GlobalData.Instance.GetComponent<RaoKouLingUI>() != null)
                {
                    return;
                }

                if (GlobalData.Instance.GetComponent<SettingView>() == null)
                {
                    GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                }
            }
            );
        }
        /// <summary>
        /// Tears down like Btn_Close but leaves GRoot touch and the background music alone.
        /// </summary>
        public void ExitCmaera()
        {
            if (currentWebCam != null)
            {
                currentWebCam.Stop();
                currentWebCam = null;
            }
            GlobalData.Instance.CameraCanvas.SetActive(false);

            Dispose(false);
        }
        /// <summary>
        /// Stops a playing feed. A stopped feed is replaced by a new texture chosen by index. Does
        /// nothing when no camera has been opened.
        /// </summary>
        public void StaetOrCloseCamer()
        {
            if (currentWebCam != null)
            {
                if (currentWebCam.isPlaying)
                {
                    currentWebCam.Stop();
                }
                else
                {
                    if (index == 0)
                    {
                        StartCoroutine(CallCameraBehind());
                    }
                    if (index == 1)
                    {
                        StartCoroutine(CallCameraFront());
                    }
                }


            }

        }

        public IEnumerator CaptureScreenshot2(Rect rect)
        {
            // ReadPixels reads the current render target, so it waits until this frame has
            // finished rendering.
            yield return new WaitForEndOfFrame();
            // Sized to the rect so the whole region fits when copied in at (0, 0).
            Texture2D texture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);
            // texture reads from current render target  
            texture.ReadPixels(rect, 0, 0);
            texture.Apply();
            Debug.Log(Application.persistentDataPath);
            Debug.Log("截屏了一张图片");
            // encode to jpg  
            byte[] bytes = texture.EncodeToJPG();
            if (!System.IO.Directory.Exists(Application.persistentDataPath + "/Head/"))
            {
                System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Head/");
            }
            //写入文件
            Stream s = File.Open(Application.persistentDataPath + "/Head/" + "/" + GlobalData.Uid + ".jpg", FileMode.Create);
            BinaryWriter bw = new BinaryWriter(s);
            bw.Write(bytes);
            s.Close();
            // Textures hold native memory that is not garbage-collected, so it is freed right
            // away.
            Object.DestroyImmediate(texture);
            StaetOrCloseCamer();
            GlobalData.Instance.gameObject.AddComponent<PhotoUp>();
        }

        /// <summary>
        /// 实例截图
        /// </summary>
        public bool SaveRenderTextureToPNG(Texture inputTex, Shader outputShader,
        string contents, string pngName)
        {
            // ReadPixels only reads from the active render target, so the camera texture is first
            // drawn into a temporary ARGB32 RenderTexture.
            RenderTexture temp = RenderTexture.GetTemporary(inputTex.width, inputTex.height, 0,
                RenderTextureFormat.ARGB32);
            Debug.Log(outputShader);
            Material mat = new Material(outputShader);
            Graphics.Blit(inputTex, temp, mat);

            // Resolves to the RenderTexture overload because temp is a RenderTexture.
            bool ret = SaveRenderTextureToPNG(temp, contents, pngName);
            RenderTexture.ReleaseTemporary(temp);
            return ret;
        }
        /// <summary>
        /// 像素转图片
        /// </summary>
        /// <param name="rt"></param>
        /// <param name="contents"></param>
        /// <param name="pngName"></param>
        /// <returns></returns>
        public bool SaveRenderTextureToPNG(RenderTexture rt, string contents, string pngName)
        {
            // The previous active target is restored at the end so later rendering is unaffected.
            RenderTexture prev = RenderTexture.active;
            RenderTexture.active = rt;
            Texture2D png = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
            png.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
            // Always 400x400 whatever the source aspect, so an 800x600 feed is stretched. Encoding
            // is JPG and the file extension matches.
            png = ScaleTexture(png,400,400);
            byte[] bytes = png.EncodeToJPG();
            if (!System.IO.Directory.Exists(contents))
            {
                System.IO.Directory.CreateDirectory(contents);
            }
            //写入文件
            Stream s = File.Open(contents + "/" + pngName + ".jpg", FileMode.Create);
            BinaryWriter bw = new BinaryWriter(s);
            bw.Write(bytes);
            s.Close();
            Object.DestroyImmediate(png);
            png = null;
            RenderTexture.active = prev;
            // Returns true whenever it completes; file errors are thrown rather than returned as
            // false.
            return true;
        }

        /// <summary>
        /// 压缩图片
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetWidth"></param>
        /// <param name="targetHeight"></param>
        /// <returns></returns>
        private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
        {
            // For each target pixel the source is sampled bilinearly at normalized coordinates.
            // With width 400, j = 200 gives u = 0.5, the source's horizontal middle.
            Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
            float incX = 1.0f / targetWidth;
            float incY = 1.0f / targetHeight;
            for (int i = 0; i < result.height; ++i)
            {
                for (int j = 0; j < result.width; ++j)
                {
                    Color newColor = source.GetPixelBilinear((float)j / result.width, (float)i / result.height);
                    result.SetPixel(j, i, newColor);
                }
            }

            // Uploads the SetPixel changes so the texture can be encoded.
            result.Apply();
            return result;
        }

        /// <summary>
        /// 转换后置摄像头
        /// </summary>
        /// <returns></returns>
        public IEnumerator CallCameraBehind()
        {
            // Yields until the permission prompt is answered.
            yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
            if (Application.HasUserAuthorization(UserAuthorization.WebCam))
            {
                if (WebCamTexture.devices.Length != 0)
                {
                    if (currentWebCam != null)
                        currentWebCam.Stop();
                    // 800x800 at 60 fps is a request; the device picks the nearest size it
                    // supports.
                    currentWebCam = new WebCamTexture(WebCamTexture.devices[0].name, 800, 800, 60);
                    rawImage.texture = currentWebCam;
                    currentWebCam.Play();
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        // On Android the image is counter-rotated by the feed's reported rotation;
                        // other platforms get a fixed rotation.
                        rawImage.rectTransform.localEulerAngles = new Vector3(0, 0, -currentWebCam.videoRotationAngle);
                    }
                    else
                        rawImage.rectTransform.localEulerAngles = new Vector3(0, 180, 180);
                }
            }
            else
            {
                // On denial it hides the canvas, restores touch, shows a tip and disposes this
                // screen.
                GRoot.inst.touchable = true;
                GlobalData.Instance.CameraCanvas.SetActive(false);
                GlobalData.Instance.popTip.Show("请先同意权限后，才能使用相机功能！", PopType.POPTYPE_RIGTH_CLOSE);
                Dispose(false);
                yield break;
            }

        }
        /// <summary>
        /// 转换前置相机
        /// </summary>
        /// <returns></returns>
        public IEnumerator CallCameraFront()
        {
            yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
            // Unlike the rear camera, a denial here shows nothing and leaves the screen open.
            if (Application.HasUserAuthorization(UserAuthorization.WebCam) && WebCamTexture.devices.Length != 0)
            {
                if (currentWebCam != null)
                    currentWebCam.Stop();
                // Uses the second device in the list.
                currentWebCam = new WebCamTexture(WebCamTexture.devices[1].name, 800, 800, 60);
                rawImage.texture = currentWebCam;
                currentWebCam.Play();
                if (Application.platform == RuntimePlatform.Android)
                {
                    rawImage.rectTransform.localEulerAngles = new Vector3(0, 0, -currentWebCam.videoRotationAngle);
                }
                else
                    rawImage.rectTransform.localEulerAngles = new Vector3(180f, 0, 180);
            }
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // The canvas buttons outlive this screen; the next CameraUI adds its own listeners.
            Btn_Photo.onClick.RemoveAllListeners();
            Btn_Change.onClick.RemoveAllListeners();
            Btn_Camera.onClick.RemoveAllListeners();
            Btn_Close.onClick.RemoveAllListeners();
        }
    }
}
