/*
 * Displays a poem held in the static `jd`, plays its recording and highlights the title and then
 * each line as the audio reaches it. Start queues the full recording, the title clip and one clip
 * per `$`-separated line of `ju1`, loads the UI package and then calls ShowUI, which builds the
 * character lists and starts LingDu. LingDu plays the whole clip through `audioSource` and moves
 * the highlight whenever `playtime`, advanced in Update, passes the next `|`-separated value in
 * `interval`. FollowDu instead queues clips on AudioManager and moves the highlight from clip
 * callbacks. `ShiScrollNum` is shared by both coroutines as the highlighted line index, and `zuid`
 * and `jd` must be set before the component starts.
 */
using FairyGUI;
using LitJson;
using System.Collections;
using UnityEngine;

namespace dorronor
{
    //实录情脉唐诗
    public class SLQMUI : FGUI
    {
        //语录诗ID
        public static int zuid = 0;
        /// <summary>
        /// Full title text from `jd`; ShowUI shows its characters from index 3 on, and the whole
        /// string is passed on to OtherSLQMWork.
        /// </summary>
        string biaoti;
        //接口的内容
        public static JsonData jd;
        GList List_Title;
        GList List_Shi;
        GButton Btn_Play;
        GLoader Sliderbg;
        GLoader Slider;
        GImage ScrollBall;
        AudioSource audioSource;
        GTextField Text_Time;
        /// <summary>
        /// Index of the highlighted line in List_Shi; -1 means the title is still being read.
        /// </summary>
        private int ShiScrollNum = -1;
        /// <summary>
        /// Durations in seconds separated by `|`: entry 0 is the time on the title and entry i+1
        /// the time on line i, so it needs one more entry than there are lines.
        /// </summary>
        string interval;
        /// <summary>
        /// Seconds spent on the current highlight step; Update adds to it only while `audioSource`
        /// is playing, so pausing also holds the highlight.
        /// </summary>
        float playtime = 0;
        /// <summary>
        /// When true, Update skips its reset of the view on stopped audio, because follow mode does
        /// not play through `audioSource`.
        /// </summary>
        public bool isFollow = false;
        bool isFollowStop = false;

        /// <summary>
        /// Name of the last button chosen; AddTVFarme puts the focus frame on it when the screen is
        /// built, and Btn_Return clears it.
        /// </summary>
        public static string TVChoiceBtnName;
        public void Start()
        {
            // Takes the fourth AudioSource on that object, so it needs at least four; clearing the
            // clip makes Update return early until LingDu assigns one.
            audioSource = GameObject.Find("AudioMananger").GetComponents<AudioSource>()[3];
            audioSource.clip = null;
           
            // Keys given here ("TSAll", "TSBT", "TSJu") must match the keys read back in LingDu
            // and FollowDu. Every build queues the full recital, the title clip and the per-line
            // clips.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid, false);
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_bt.mp3", "TSBT" + zuid + "_bt", false);
            }
            else
            {
                if(Application.platform == RuntimePlatform.WindowsEditor|| Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid, false);
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_bt.mp3", "TSBT" + zuid + "_bt", false);
                }
                else
                {
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid, false);
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_bt.mp3", "TSBT" + zuid + "_bt", false);
                }
           
            }
            // One clip per line: "a$b$c" yields three clips keyed TSJu<zuid>_1 to _3, so the key
            // numbers are 1-based while list indices are 0-based.
            for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
            {
                if (IsWeb)
                {
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3", "TSJu" + zuid + "_" + (i + 1), false);
                }
                else
                {
                    if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                    {
                        loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3", "TSJu" + zuid + "_" + (i + 1), false);
                    }
                    else
                    {
                        loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3", "TSJu" + zuid + "_" + (i + 1), false);
                    }
                }
                
            }

            if (IsWeb)
            {
                // On the web the UI package comes as an asset bundle queued with the audio, so a
                // single StartLoad fetches everything and the bundle is registered before ShowUI
                // reads the package.
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "slqmui.unity3d",  "", false );

                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "slqmui.unity3d", false));
                    ShowUI();

                }, () =>
                {
                    // Any load failure closes this screen instead of showing a partly built one.
                    Dispose(false);
                }, true, false);
            }
            else
            {
                // Locally the package is added at once, so ShowUI only has to wait for the audio.
                AddGuiResByLocal("slqmui");
                loader.StartLoad(ShowUI, () =>
                {
                    Dispose(false);
                }, true, false);
            }

        }

        void ShowUI()
        {
            // ShowUI must run after the package is registered because every child lookup below
            // depends on it.
            AddGuiToScreen("SLQMUI", "SLQMUI");
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_MyWork").onClick.Add(OnClick);
            contentPane.GetChild("Btn_MyWork").visible = false;
            contentPane.GetChild("Btn_OtherWork").onClick.Add(OnClick);
            contentPane.GetChild("Btn_OtherWork").visible = false;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Try").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Try").visible = false;
            contentPane.GetChild("Btn_Listen").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Play").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Follow").onClick.Add(OnClick);
            contentPane.GetChild("Btn_ZhuShi").onClick.Add(OnClick);
            List_Title = contentPane.GetChild("List_Title").asList;
            List_Title.RemoveChildrenToPool();
            List_Shi = contentPane.GetChild("List_Shi").asList;
            List_Shi.RemoveChildrenToPool();
            Btn_Play = contentPane.GetChild("Btn_Play").asButton;
            Text_Time = contentPane.GetChild("Text_Time").asTextField;
            Text_Time.text = "00:00/00:00";
            Sliderbg = contentPane.GetChild("Mp3Progress").asCom.GetChild("bg").asLoader;
            ScrollBall = contentPane.GetChild("Mp3Progress").asCom.GetChild("ScrollBall").asImage;
            Slider = contentPane.GetChild("Mp3Progress").asCom.GetChild("Silder").asLoader;
            biaoti = jd["Data"]["biaoti"].ValueAsString();
            interval = jd["Data"]["interval"].ValueAsString();
            // Starting at index 3 hides the first three characters: a seven-character title yields
            // four items.
            for (int i = 3; i < biaoti.Length; i++)
            {
                GTextField textField = List_Title.AddItemFromPool().asCom.GetChild("Text_Zi").asTextField;
                textField.text = biaoti.ToCharArray()[i].ToString();
            }
           
            string szi = jd["Data"]["ju1"].ValueAsString();
            jd["Data"]["ju1_py"].ValueAsString();
            int szynum = -1;
            for (int i = 0; i < szi.Split('$').Length; i++)
            {
                Debug.Log(szi.Split('$')[i]);
                GComponent com = List_Shi.AddItemFromPool().asCom;
                com.GetChild("List_Line").asList.RemoveChildrenToPool();
                string szi_lines = szi.Split('$')[i];
                // Spaces are stripped so each item holds exactly one character, e.g. a
                // five-character line written with a space still yields five cells.
                szi_lines = szi_lines.Replace(" ", "");
                for (int j = 0; j < szi_lines.ToCharArray().Length; j++)
                {
                    if(j< szi_lines.ToCharArray().Length)
                        szynum = szynum + 1;
                    // A negative column gap pulls the character cells closer together than their
                    // own width.
                    com.GetChild("List_Line").asList.columnGap = -20;
                    GComponent com1 = com.GetChild("List_Line").asList.AddItemFromPool().asCom;
                    GTextField textField = com1.GetChild("Text_Zi").asTextField;
                    textField.text = (szi_lines.ToCharArray()[j].ToString());
                }
            }
            // LingDu indexes List_Shi children by line number, so it may only start once the lists
            // are filled.
            StartCoroutine(LingDu());
            AddTVFarme();
        }
        /// <summary>
        /// Registers a focus frame on all eight buttons, then shows it on the remembered button or,
        /// if none, on Btn_OtherWork.
        /// </summary>
        void AddTVFarme()
        {
            AddFarme(contentPane.GetChild("Btn_OtherWork"), false);
            AddFarme(contentPane.GetChild("Btn_Return"), false);
            AddFarme(contentPane.GetChild("Btn_MyWork"), false);
            AddFarme(contentPane.GetChild("Btn_Play"), false);
            AddFarme(contentPane.GetChild("Btn_Try"), false);
            AddFarme(contentPane.GetChild("Btn_Listen"), false);
            AddFarme(contentPane.GetChild("Btn_Follow"), false);
            AddFarme(contentPane.GetChild("Btn_ZhuShi"), false);
            if (!string.IsNullOrEmpty(TVChoiceBtnName))
            {
                ShowFarme(contentPane.GetChild(TVChoiceBtnName));
            }
            else
            {
                ShowFarme(contentPane.GetChild("Btn_OtherWork"));
            }
               
        }
        //正常朗读
        public IEnumerator LingDu()
        {
            // FollowDu grays and locks the play button, so listen mode re-enables it.
            Btn_Play.grayed = false;
            Btn_Play.touchable = true;
            playtime = 0;
            ShiScrollNum = -1;
            audioSource.clip = loader.GetAudio("TSAll" + zuid, false);
            // Clears any clips queued by follow mode so they do not play over the full recording.
            AudioManager.AudioManagerDispose();
            // PlayZuoPin starts the source when it is idle; if it is already playing it pauses it
            // instead.
            PlayZuoPin();
            Btn_Play.selected = true;
            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
            }
            // Hides every line highlight, then shows the title highlight for the first interval.
            for (int i = 0; i < List_Shi.numChildren; i++)
            {
                List_Shi.GetChildAt(i).asCom.GetChild("Panel_Line").visible = false;
            }
            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = true;
            }
            yield return new WaitUntil(() => playtime >= float.Parse(interval.Split('|')[0]));
            for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
            {
                // Resetting per step makes each interval entry a duration rather than a time since
                // the start.
                playtime = 0;
                ShiScrollNum = ShiScrollNum + 1;
                // The first step turns off the title highlight; every later step turns off the
                // previous line.
                if (ShiScrollNum == 0)
                {
                    for (int j = 0; j < List_Title.numChildren; j++)
                    {
                        List_Title.GetChildAt(j).asCom.GetChild("Panel_Zi").visible = false;
                    }
                }
                else if (ShiScrollNum > 0)
                {
                    List_Shi.GetChildAt(ShiScrollNum - 1).asCom.GetChild("Panel_Line").visible = false;
                }
                if (List_Shi.numChildren > ShiScrollNum + 2)
                {
                    List_Shi.ScrollToView(ShiScrollNum + 2);
                }
                else if (List_Shi.numChildren > ShiScrollNum + 1)
                {
                    List_Shi.ScrollToView(ShiScrollNum + 1);
                }
                else
                {
                    List_Shi.ScrollToView(ShiScrollNum);
                }

                List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = true;
                yield return new WaitUntil(() => playtime >= float.Parse(interval.Split('|')[i + 1]));
            }
        }
        public IEnumerator FollowDu()
        {
            // Resets the progress bar and locks the play button, since this mode does not play
            // through `audioSource`.
            Slider.scaleX = 0;
            ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
            Btn_Play.selected = false;
            Btn_Play.grayed = true;
            Btn_Play.touchable = false;
            Text_Time.text = "00:00";
            ShiScrollNum = -1;
            // Clears the AudioManager queue before the title clip is queued so only this sequence
            // plays.
            AudioManager.AudioManagerDispose();
            Btn_Play.selected = true;
            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
            }
            for (int i = 0; i < List_Shi.numChildren; i++)
            {
                List_Shi.GetChildAt(i).asCom.GetChild("Panel_Line").visible = false;
            }
            // The title clip is queued with no delay, and the callback passed with it lights the
            // title.
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("TSBT" + zuid + "_bt", false), 0, () =>
             {
                 for (int i = 0; i < List_Title.numChildren; i++)
                 {
                     List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = true;
                 }
             });
            // The play callback turns the title highlight off and disposes the AudioManager queue.
            AudioManager.Play_AudioEffectBDic(() =>
            {
                for (int i = 0; i < List_Title.numChildren; i++)
                {
                    List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
                }
                AudioManager.AudioManagerDispose();
                Debug.Log(AudioManager._AudioEffectBDic.Count);
           
            });
            // Resumes only once AudioManager._AudioEffectBDic is empty, which keeps the title
            // apart from the first line.
            yield return new WaitUntil(() =>  AudioManager._AudioEffectBDic.Count == 0);
            // The title clip's length becomes the delay given with the first line clip.
            float dealyTime = loader.GetAudio("TSBT" + zuid + "_bt", false).length;
            for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
            {
                Debug.Log(AudioManager._AudioEffectBDic.Count);
                // Each line clip is queued with the current `dealyTime`; the callback updates it
                // before the next loop pass reads it.
                AudioManager.AddAudioEffectBAudio(loader.GetAudio("TSJu" + zuid + "_" + (i + 1), false), dealyTime, () =>
                {
                    ShiScrollNum = ShiScrollNum + 1;
                    // Keys are 1-based, so ShiScrollNum + 1 is the clip of the line now lit; the
                    // next line's delay becomes its length plus one second, e.g. 3.2 s gives 4.2
                    // s.
                    dealyTime = loader.GetAudio("TSJu" + zuid + "_" +(ShiScrollNum + 1), false).length + 1;
                    if (ShiScrollNum == 0)
                    {
                        for (int j = 0; j < List_Title.numChildren; j++)
                        {
                            List_Title.GetChildAt(j).asCom.GetChild("Panel_Zi").visible = false;
                        }
                    }
                    else if (ShiScrollNum > 0)
                    {
                        List_Shi.GetChildAt(ShiScrollNum - 1).asCom.GetChild("Panel_Line").visible = false;
                    }
                    // Lights the current line, then scrolls with the same look-ahead rule as
                    // LingDu.
                    List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = true;
                    if (List_Shi.numChildren > ShiScrollNum + 2)
                    {
                        List_Shi.ScrollToView(ShiScrollNum + 2);
                    }
                    else if (List_Shi.numChildren > ShiScrollNum + 1)
                    {
                        List_Shi.ScrollToView(ShiScrollNum + 1);
                    }
                    else
                    {
                        List_Shi.ScrollToView(ShiScrollNum);
                    }

                });
                // When the line's clip finishes, its highlight is turned off and the queue
                // disposed so the wait below can end.
                AudioManager.Play_AudioEffectBDic(() =>
                {
                    List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = false;
                    AudioManager.AudioManagerDispose();
                });
                yield return new WaitUntil(() => AudioManager._AudioEffectBDic.Count == 0);

            }
        }
        /// <summary>
        /// 播放时按钮状态切换
        /// </summary>
        private void PlayZuoPin()
        {

            // A toggle on `audioSource` alone: play when idle, pause when playing.
            if (audioSource.isPlaying == false)
            {
                audioSource.Play();
            }
            else
            {
                audioSource.Pause(); 
            }
        }

        //切换初始化
        void ShiScrollInit()
        {
            // Stops queued clips, restores full effect volume, deselects play and sends the
            // highlight back to the title before a mode restarts.
            AudioManager.AudioManagerDispose();
            AudioManager.AudioEffectVolumns = 1f;
            Btn_Play.selected = false;
            ShiScrollNum = -1;
        }
        void OnClick(EventContext e)
        {

            // The button's name decides the action, so names here must match the package's child
            // names.
            string ClickButtonName = (e.sender as GObject).name;
            Debug.Log(ClickButtonName);
            // Every click restores full effect volume before acting.
            AudioManager.AudioEffectVolumns = 1.0f;
            switch (ClickButtonName)
            {
              
                case "Btn_Return":
                    // Clearing the remembered name makes the next open focus Btn_OtherWork;
                    // coroutines are stopped before Dispose so none keeps touching the lists.
                    TVChoiceBtnName = "";
                    AudioManager.AudioManagerDispose();
                    StopAllCoroutines();
                    PlayExitSound();
                    Dispose(false);
                    break;
                case "Btn_MyWork":
                    TVChoiceBtnName = "Btn_MyWork";
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    StopAllCoroutines();
                    HideAllFarme();
                    // This screen is only hidden, not disposed, while MYSLQMWork is shown.
                    contentPane.visible = false;
                    MYSLQMWork mySLQMWork = GlobalData.Instance.gameObject.AddComponent<MYSLQMWork>();
                    break;
                case "Btn_OtherWork":
                    TVChoiceBtnName = "Btn_OtherWork";
                    StopAllCoroutines();
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    OtherSLQMWork otherSLQMWork = GlobalData.Instance.gameObject.AddComponent<OtherSLQMWork>();
                    // The other-works view gets the same poem id and the full title.
                    otherSLQMWork.zuid = zuid;
                    otherSLQMWork.BTName = biaoti;
                    break;
                case "Btn_Listen"://暂停播放
                    AudioManager.AudioManagerDispose();
                    // Cancels pending Invoke calls on this component before listen mode restarts
                    // from the title.
                    CancelInvoke();
                    ShiScrollInit();
                    isFollow = false;
                    StopAllCoroutines();
                    StartCoroutine(LingDu());
                    break;
                case "Btn_Follow"://暂停播放
                    AudioManager.AudioManagerDispose();
                    CancelInvoke();
                    ShiScrollInit();
                    // Setting isFollow keeps Update from resetting the view while follow mode has
                    // `audioSource` stopped.
                    isFollow = true;
                    StopAllCoroutines();
                    StartCoroutine(FollowDu());
                    break;
                case "Btn_Play":
                    // Pauses when playing; a paused source keeps its position, so a nonzero time
                    // means resume while a time of 0 restarts LingDu from the title.
                    if (audioSource.isPlaying == true)
                    {
                        audioSource.Pause();
                    }
                    else
                    {
                        if (audioSource.time == 0)
                        {
                            StopAllCoroutines();
                            StartCoroutine(LingDu());
                        }
                        else
                        {
                            if (isFollowStop)
                            {

                            }
                            else
                            {
                                audioSource.Play();
                            }
                        }
                    }
                    break;
                case "Btn_ZhuShi":
                    PlayClickSound();
                    HideAllFarme();
                    contentPane.visible = false;
                    // Clears queued clips and resets the highlight while the notes screen is open;
                    // SLQMZSUI restarts LingDu when it closes.
                    ShiScrollInit();
                    SLQMZSUI sLQMZSUI = GlobalData.Instance.gameObject.AddComponent<SLQMZSUI>();
                    // SLQMZSUI reads title, translation and notes from the same JSON.
                    sLQMZSUI.jd = jd;
                    if (IsWeb)
                    {
                        // On the web the notes package is loaded first, and a failure closes this
                        // screen.
                        loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "slqmzsui.unity3d", "", false);
                        loader.StartLoad(() =>
                        {
                            UIPackage.AddPackage(loader.GetAssetBundle(GlobalData.WebServer + "slqmzsui.unity3d", false));
                            sLQMZSUI.ShowUI();
                        }, () =>
                        {
                            Dispose(false);
                        }, true, false);
                    }
                    else
                    {
                        // Locally SLQMZSUI's Awake has already added its package, so ShowUI can
                        // run at once.
                        sLQMZSUI.ShowUI();
                       
                    }
                    break;

            }
        }
        /// <summary>
        /// Formats seconds as minutes and seconds after whole hours are taken out: 3725 s gives
        /// hours 1, minutes 1, seconds 5 and returns "01:05".
        /// </summary>
        string ChangeTime(float time)
        {
            string f;
            string m;
            string s;
            int  intHours = (int)time / 3600;
            int  intMinutes = (int)(time - (intHours * 3600)) / 60;
            int intSeconds = (int)(time - (intHours * 3600)) % 60;
            if (intHours < 10)
            {
                f = "0" + intHours;
            }
            else
            {
                f = intHours + "";
            }
            if (intMinutes < 10)
            {
                m = "0" + intMinutes;
            }
            else
            {
                m = intMinutes + "";
            }
            if (intSeconds < 10)
            {
                s = "0" + intSeconds;
            }
            else
            {
                s = intSeconds + "";
            }
            return m + ":" + s;
        }
        public override void Update()
        {
            base.Update();
            // Nothing to update until LingDu has assigned a clip.
            if (audioSource.clip == null)
            {
                return;
            }
            if (audioSource.isPlaying == true)
            {
                // While playing, the bar scale is position over length, e.g. 30 s into a 120 s
                // clip gives 0.25, and the ball is centered on the bar's end by subtracting half
                // its width.
                playtime = playtime + Time.deltaTime;
                Slider.scaleX = audioSource.time / audioSource.clip.length;
                ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
                Text_Time.text = ChangeTime(audioSource.time);
            }
            else
            {
                if (!isFollow)
                {
                    // In listen mode a stopped source at time 0 resets the scroll, bar, time text
                    // and line highlights; this runs on each frame the source stays stopped.
                    if (audioSource.time == 0)
                    {
                        // Guards against the content pane having been disposed.
                        if (contentPane == null)
                        {
                            return;
                        }
                        List_Shi.ScrollToView(0);
                        audioSource.time = 0f;
                        Slider.scaleX = 0;
                        ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
                        Btn_Play.selected = false;
                        Text_Time.text = "00:00";
                        for (int i = 0; i < List_Shi.numChildren; i++)
                        {
                            List_Shi.GetChildAt(i).asCom.GetChild("Panel_Line").visible = false;
                        }
                       
                    }
                }
             
            }

        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Brings back the list screen, so an SLQMListUI must be on the GlobalData object.
            GlobalData.Instance.GetComponent<SLQMListUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<SLQMListUI>().contentPane.visible = true;
        }
    }
}
