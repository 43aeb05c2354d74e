/*
 * Builds in code the objects a Unity scene would hold, and reads run settings from environment
 * variables. Build puts four AudioSources, AudioManager, GlobalData and CheckUpdateVersion on one
 * GameObject, then creates three uGUI canvases and stores them in GlobalData's fields. Only
 * StartLogoCanvas starts active. The order of adding matters, because GlobalData's Awake looks up
 * AudioManager on the same object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using dorronor;

namespace Player
{
    /// <summary>
    /// What the Unity scene holds: the GlobalData object (AudioManager with its four AudioSources,
    /// GlobalData, CheckUpdateVersion) and the uGUI canvases that the code reaches.
    /// </summary>
    public static class Scene
    {
        /// <summary>Settings the build would carry: the channel platform and the socket address.</summary>
        public static void ApplySettings()
        {
            // With no variable set the platform is "android", which is neither web nor TV, so FGUI
            // never draws a focus frame. A value such as "mitv" turns the frame on.
            GlobalData.Platform = Environment.GetEnvironmentVariable("GAME_PLATFORM") ?? "android";
            // Only the host and port of this URL are kept for the socket address; the scheme and
            // path are dropped. A relative string makes the Uri constructor throw.
            Uri server = new Uri(Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:5080");
            GlobalData.SocketServer = "ws://" + server.Authority;
        }

        public static void Build()
        {
            GameObject main = new GameObject("AudioMananger");
            for (int i = 0; i < 4; i++)
            {
                main.AddComponent<AudioSource>();
            }
            // An empty array is set rather than leaving the field null.
            main.AddComponent<AudioManager>().AudioClipArray = new AudioClip[0];
            // Adding GlobalData runs its Awake at once. That Awake reads the AudioManager added
            // just above and adds PopTip, LoaderProgress and PurchaseManager.
            GlobalData globalData = main.AddComponent<GlobalData>();
            globalData.StartLogoCanvas = Canvas("StartLogoCanvas", true);
            Child(globalData.StartLogoCanvas, "Image").AddComponent<Image>();
            Child(Button("Btn_Close", globalData.StartLogoCanvas), "Text").AddComponent<Text>();

            globalData.CameraCanvas = Canvas("CameraCanvas", false);
            GameObject panel = Child(globalData.CameraCanvas, "Panel");
            Child(panel, "RawImage").AddComponent<RawImage>();
            Button("Btn_Photo", panel);
            Button("Btn_Change", panel);
            Button("Btn_Camera", panel);
            Button("Btn_Close", panel);

            globalData.QRCodeCanvas = Canvas("QRCodeCanvas", false);
            panel = Child(globalData.QRCodeCanvas, "Panel");
            Child(panel, "QRBG").AddComponent<Image>();
            //二维码、摄像画面和"其它方式登录"由SaoMaLogin/SaoMaTangShi打开时才显示; 焦点框先在关闭按钮上
            Child(panel, "QRCode").AddComponent<Image>().gameObject.SetActive(false);
            Child(panel, "SaoSao").AddComponent<RawImage>().gameObject.SetActive(false);
            Child(panel, "Text").AddComponent<Text>();
            Child(Button("Btn_Close", panel), "Farme");
            GameObject other = Button("Btn_OtherLogin", panel);
            Child(other, "Farme").SetActive(false);
            // The button is deactivated after its child is made, so Click and Screen skip it until
            // something activates it.
            other.SetActive(false);

            // It is added last, so the canvases are already stored on GlobalData when it starts.
            main.AddComponent<CheckUpdateVersion>();
        }

        static GameObject Canvas(string name, bool active)
        {
            GameObject canvas = new GameObject(name);
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            // The active state is set after the components are added, so an inactive canvas still
            // has its Canvas and CanvasScaler.
            canvas.SetActive(active);
            return canvas;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            // Adding a RectTransform replaces the plain Transform, so each child is a UI object
            // before it is parented.
            child.AddComponent<RectTransform>();
            child.transform.SetParent(parent.transform);
            return child;
        }

        static GameObject Button(string name, GameObject parent)
        {
            // Every button is a Child with an Image and a Button. It is returned so callers can
            // nest their own children under it.
            GameObject button = Child(parent, name);
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            return button;
        }
    }
}
