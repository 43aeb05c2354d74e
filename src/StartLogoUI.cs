/*
 * Runs the start-up splash: Awake loads an audio clip and a remote config text, then LoadAd copies
 * config values into GlobalData, plays the start sound and either shows an ad image for a
 * configured time or waits for the sound to end. Every ending path hides StartLogoCanvas, sets
 * IsGuangGaoEnd and makes GRoot touchable again, and the static flags let other code see when the
 * splash is done. A 15 s TimeOver call forces that end if the canvas is still active.
 */
using FairyGUI;
using LitJson;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
namespace dorronor
{
    public class StartLogoUI : FGUI
    {
        CanvasScaler StartLogoCanvas;
        Image image;
        Text text_time;
        Button closeBtn;
        /// <summary>
        /// Set once the ad image is shown; Update runs the countdown only while it is true.
        /// </summary>
        bool isPlayGuangGao;
        public static bool isStartMp3PlayDone;
        public static bool IsGuangGaoEnd;
        /// <summary>
        /// Seconds since the ad was shown, used for the countdown text.
        /// </summary>
        float time;
        public void Awake()
        {
            ShowLogo();
          
        }
        void ShowGuangGao()
        {
            image = GlobalData.Instance.StartLogoCanvas.transform.GetChild(0).GetComponent<Image>();
            // The close button appears only when the config allows it; clicking it cancels the
            // pending ad-end and timeout calls and ends through Init, which still waits for the
            // start sound.
            if (GlobalData.ISHandClose)
            {
                closeBtn.gameObject.SetActive(true);
                closeBtn.onClick.AddListener(() =>
                {
                    CancelInvoke();
                    StartCoroutine(Init());
                });
            }
            Texture2D texture2D = (Texture2D)loader.GetTextureData("ad");
            // The sprite covers the whole texture with its pivot at the bottom-left corner.
            Sprite sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero);
            image.sprite = sprite;
            isPlayGuangGao = true;
            // Ends the ad one second after the configured time, e.g. 5 gives 6 s.
            Invoke("GuangGaoEnd", GlobalData.GuangGaoTime + 1);
        }
        void ShowLogo()
        {
            Debug.Log(Application.persistentDataPath);
            // The close button is the canvas's second child and its first child holds the
            // countdown text; it stays hidden until ShowGuangGao decides.
            closeBtn = GlobalData.Instance.StartLogoCanvas.transform.GetChild(1).GetComponent<Button>();
            text_time = closeBtn.transform.GetChild(0).GetComponent<Text>();
            closeBtn.gameObject.SetActive(false);
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/xbmsz.mp3", "", false);
            loader.AddList(LoadFileType.String, "https://config.example/info/szconfig.txt", "AppConfig", false);
            loader.StartLoad(() =>
            {
                LoadAd();
            }, () =>
            {
                // If loading fails, every splash flag is set, the splash is hidden and the login
                // view opens directly.
                isStartMp3PlayDone = true;
                GlobalData.IsStartLoadDone = true;
                GlobalData.Instance.StartLogoCanvas.SetActive(false);
                IsGuangGaoEnd = true;
                GRoot.inst.touchable = true;
                GlobalData.Instance.gameObject.AddComponent<LoginView>();

            }, false, false);

        }

      public void LoadAd()
        {
            JsonData jd = null;
            // The login view is added right away so it is ready under the splash.
            GlobalData.Instance.gameObject.AddComponent<LoginView>();
            AudioManager.AddAudioEffectBAudio(Resources.Load<AudioClip>("xbmsz"), 0, null);
            AudioManager.Play_AudioEffectBDic(() =>
            {
                isStartMp3PlayDone = true;
            });
            // Blocks UI input until one of the ending paths turns it back on.
            GRoot.inst.touchable = false;
            // A missing key or bad JSON jumps to the empty catch; values assigned before the
            // failing line keep their new values and the rest keep their old ones.
            try
            {
                jd = JsonMapper.ToObject(loader.GetString("AppConfig", false));
                GlobalData.ISServerOpen = jd["Data"]["server"].ValueAsBoolean();
                GlobalData.HuoDongCount = jd["Data"]["huodong"].ValueAsInt();
                GlobalData.ISShowGuangGao = jd["Data"]["guanggao"].ValueAsBoolean();
                GlobalData.ISHandClose = jd["Data"]["ishandclose"].ValueAsBoolean();
                GlobalData.GuangGaoTime = jd["Data"]["guanggaotime"].ValueAsInt();
                GlobalData.SZGuanKa = jd["Data"]["szguanka"].ValueAsInt();
                GlobalData.ISLocalLoad = jd["Data"]["ziciju"].ValueAsBoolean();
                if (jd["Data"]["isupdate"].ValueAsBoolean())
                {

                    // Versions are compared by stripping non-digits and comparing the integers,
                    // e.g. "1.2.3" gives 123 and "1.3.0" gives 130, which marks an update.
                    if (int.Parse(System.Text.RegularExpressions.Regex.Replace(GlobalData.Version, @"[^0-9]+", "")) < int.Parse(System.Text.RegularExpressions.Regex.Replace(jd["Data"]["appversion"].ValueAsString(), @"[^0-9]+", "")))
                    {
                        GlobalData.ISUpdate = true;
                    }
                }
            }
            catch
            {
             
            }
            text_time.text = GlobalData.GuangGaoTime + "秒";
            if (GlobalData.ISShowGuangGao)
            {
                // A failed ad load ends the splash at once without waiting for the start sound.
                loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "info/szinfo1.png", "ad", false);
                loader.StartLoad(() =>
                {
                    ShowGuangGao();
                }, () =>
                {
                    isStartMp3PlayDone = true;
                    GlobalData.IsStartLoadDone = true;
                    GlobalData.Instance.StartLogoCanvas.SetActive(false);
                    IsGuangGaoEnd = true;
                    GRoot.inst.touchable = true;

                }, false, false);
            }
            else
            {
                // Without an ad, the splash waits for GlobalData.IsStartLoadDone and then for the
                // start sound.
                StartCoroutine(OnStartLoadDone());
            }
            // Scheduled on every path, so the splash cannot stay up past 15 s.
            Invoke("TimeOver", 15);
         
        }
        IEnumerator OnStartLoadDone()
        {
            yield return new WaitUntil(() => GlobalData.IsStartLoadDone == true);
            StartCoroutine(Init());
        }
        IEnumerator Init()
        {
            // The start-sound flag is set by the play callback in LoadAd or by a failure or
            // timeout path.
            yield return new WaitUntil(() => isStartMp3PlayDone == true);
            GlobalData.Instance.StartLogoCanvas.SetActive(false);
            IsGuangGaoEnd = true;
            GRoot.inst.touchable = true;
            try
            {
                // `image` is only assigned in ShowGuangGao, so on the no-ad path it is null and
                // the catch absorbs the exception.
                Destroy(image.sprite);
            }
            catch
            {

            }
        }
        public void GuangGaoEnd()
        {
            // Ends the splash on the ad timer without waiting for the start sound.
            GlobalData.Instance.StartLogoCanvas.SetActive(false);
            IsGuangGaoEnd = true;
            GRoot.inst.touchable = true;
            try
            {
                Destroy(image.sprite);
            }
            catch
            {

            }
        }
        void TimeOver()
        {
            // Acts only if the canvas is still active, so a splash that already ended is left
            // alone.
            if (GlobalData.Instance.StartLogoCanvas.activeSelf)
            {
                isStartMp3PlayDone = true;
                GlobalData.IsStartLoadDone = true;
                GlobalData.Instance.StartLogoCanvas.SetActive(false);
                IsGuangGaoEnd = true;
                GRoot.inst.touchable = true;
            }
        }
        public override void Update()
        {
            if (time < GlobalData.GuangGaoTime && isPlayGuangGao)
            {
                time = time + Time.deltaTime;
                // Counts down from one above the configured time: with 5 s the label shows 6
                // during the first second and 5 after it.
                text_time.text = (GlobalData.GuangGaoTime - ((int)time - 1)) + "";
            }
        }
    }
}
