/*
 * Shows one poem's screen. Start queues the whole-poem, title and per-line audio for the static
 * zuid, taking them from the remote library on web builds and from StreamingAssets otherwise,
 * along with the UI package. On success, ShowUI builds one title item per character and one line
 * item per '$'-separated segment of jd's ju1. LingDu then plays the whole-poem clip on one
 * AudioSource and highlights the title and then each line, timed by the '|'-separated seconds in
 * interval against playtime, which Update advances only while that clip plays. FollowDu instead
 * queues the title and line clips through AudioManager one at a time and highlights each as its
 * callback fires, while OnClick switches modes, pauses or resumes, and hands off to other screens.
 */
using System;
using System.Collections;
using System.Linq;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    public class ErGeUI : FGUI
    {
        /// <summary>
        /// Poem id shared by every instance; it forms both the file names (zuid.mp3, zuid_bt.mp3,
        /// zuid_N.mp3) and the loader keys, so it must be set before Start runs.
        /// </summary>
        public static int zuid;
        /// <summary>
        /// Title text from Data.biaoti; ShowUI gives each character its own List_Title item, and
        /// Btn_OtherWork passes it on as BTName.
        /// </summary>
        private string biaoti;
        /// <summary>
        /// Poem data that must be set before Start: Data.ju1 holds the lines separated by '$',
        /// Data.biaoti the title and Data.interval the timing used by LingDu.
        /// </summary>
        public static JsonData jd;
        /// <summary>
        /// Index into List_Shi of the highlighted line; -1 means the title phase, before any line.
        /// LingDu and FollowDu advance it, and ShiScrollInit resets it.
        /// </summary>
        int ShiScrollNum = -1;

        private GList List_Title;
        private GList List_Shi;
        private GButton Btn_Play;

        private GLoader Sliderbg;
        /// <summary>
        /// Progress fill: Update sets its scaleX to the played fraction of the clip, and ScrollBall
        /// is centred on the fill's right end.
        /// </summary>
        private GLoader Slider;
        private GImage ScrollBall;
        private AudioSource audioSource;

        private GTextField Text_Time;
        /// <summary>
        /// Raw Data.interval, '|'-separated seconds: entry 0 is how long the title stays
        /// highlighted and entry 1+i how long line i does, so it needs at least one more entry than
        /// ju1 has lines.
        /// </summary>
        string interval;
        /// <summary>
        /// Seconds since the current highlight began; Update adds Time.deltaTime only while
        /// audioSource is playing, so pausing freezes LingDu's timing in step with the audio.
        /// </summary>
        float playtime;

        /// <summary>
        /// True in follow mode; it keeps Update from resetting the progress bar and line highlights
        /// while the whole-poem clip is idle.
        /// </summary>
        public bool isFollow = false;

        /// <summary>
        /// Button to put the focus frame on when the screen is shown; being static, it carries over
        /// to the next instance. The work buttons set it, and Btn_Return clears it so AddTVFarme
        /// falls back to Btn_OtherWork.
        /// </summary>
        public static string TVChoiceBtnName;

        public void Start()
        {
            // Input is blocked while files load; both the success and the failure callback of
            // StartLoad turn it back on.
            GRoot.inst.touchable = false;
            // Takes the AudioSource at index 3 on the AudioMananger object, so that object needs
            // at least four of them.
            audioSource = GameObject.Find("AudioMananger").GetComponents<AudioSource>()[3];

            // With no clip, Update returns early, so the progress bar is left alone until LingDu
            // assigns the whole-poem clip.
            audioSource.clip = null;

            if (IsWeb)
            {
                //下载诗歌音频
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + ".mp3",
                       "TSAll" + zuid);
                //下载诗歌标题音频
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_bt.mp3",
                         "TSBT" + zuid + "_bt");
            }
            else
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
                {
                    //下载诗歌音频
                    loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + ".mp3",
                       "TSAll" + zuid);
                    //下载诗歌标题音频
                    loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + "_bt.mp3",
                        "TSBT" + zuid + "_bt");
                }
                else
                {
                    //下载诗歌音频
                    loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + ".mp3",
                       "TSAll" + zuid);
                    //下载诗歌标题音频
                    loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + "_bt.mp3",
                        "TSBT" + zuid + "_bt");
                }
            }
            //下载诗歌每句音频
            int count = jd["Data"]["ju1"].ValueAsString().Split('$').Length;
            // One clip per line of ju1, numbered from 1: two lines give zuid_1.mp3 and zuid_2.mp3
            // under keys TSJu+zuid+_1 and _2, which FollowDu looks up the same way.
            for (int i = 0; i < count; i++)
            {
                if (IsWeb)
                {
                    loader.AddList(LoadFileType.Audio,
                    GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3",
                        "TSJu" + zuid + "_" + (i + 1));
                }
                else
                {
                    if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
                    {
                        loader.AddList(LoadFileType.Audio,
                        "file://" + Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3",
                            "TSJu" + zuid + "_" + (i + 1));
                    }
                    else
                    {
                        loader.AddList(LoadFileType.Audio,
                             Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3"
                            , "TSJu" + zuid + "_" + (i + 1));
                    }
                }
            }
            if (IsWeb)
            {
                // Web builds also fetch the UI package as an asset bundle and register it from the
                // loaded bundle before ShowUI; local builds register the package by name before
                // loading starts.
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "ergeui.unity3d", "");
                loader.StartLoad(() =>
                {
                    GRoot.inst.touchable = true;
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "ergeui.unity3d"));
                    ShowUI();
                }, () =>
                {
                    GRoot.inst.touchable = true;
                    // On load failure the screen disposes itself without ever showing its UI.
                    Dispose(false);
                }, false, false);
            }
            else
            {
                AddGuiResByLocal("ergeui");
                loader.StartLoad(() =>
                {
                    GRoot.inst.touchable = true;
                    ShowUI();
                }, () =>
                {
                    GRoot.inst.touchable = true;
                    Dispose(false);
                }, false, false);
            }
        }

        private void ShowUI()
        {
            AddGuiToScreen("ErGeUI", "ErGeUI");

            // Every button routes to OnClick, which tells them apart by the sender's name.
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_MyWork").onClick.Add(OnClick);
            contentPane.GetChild("Btn_OtherWork").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Try").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Listen").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Play").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Follow").onClick.Add(OnClick);

            List_Title = contentPane.GetChild("List_Title").asList;
            // Both lists are emptied into the pool before being filled from jd.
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
            string ju1 = jd["Data"]["ju1"].ValueAsString();
            string ju1_py = jd["Data"]["ju1_py"].ValueAsString();
            int index = -1;

            // One List_Title item per character, so a five-character title gives five items.
            for (int j = 0; j < biaoti.Length; j++)
            {
                string a = biaoti.ToCharArray()[j].ToString();
                GObject text = List_Title.AddItemFromPool();
                text.asCom.GetChild("Text_Zi").asTextField.text = a;
            }

            // One List_Shi item per '$'-separated line; spaces are removed and each remaining
            // character gets its own item in that line's List_Line. Example: "ab c$de" gives two
            // line items, the first holding a, b and c, the second d and e.
            for (int i = 0; i < ju1.Split('$').Length; i++)
            {
                Debug.Log(ju1.Split('$')[i]);
                GComponent shi = List_Shi.AddItemFromPool().asCom;
                shi.GetChild("List_Line").asList.RemoveChildrenToPool();
                string sj = ju1.Split('$')[i];
                sj = sj.Replace(" ", "");
                for (int j = 0; j < sj.ToCharArray().Length; j++)
                {
                    if (j < sj.ToCharArray().Length)
                    {
                        index++;
                    }

                    shi.GetChild("List_Line").asList.columnGap = -15;
                    GObject text = shi.GetChild("List_Line").asList.AddItemFromPool();
                    text.asCom.GetChild("Text_Zi").asTextField.text = sj.ToCharArray()[j].ToString();
                }
            }

            // Playback starts straight away in LingDu mode while AddTVFarme runs alongside.
            StartCoroutine(LingDu());
            StartCoroutine(AddTVFarme());
        }

        IEnumerator AddTVFarme()
        {
            // Waits until the end of the frame, then adds focus frames to the seven buttons and
            // shows the frame on the remembered button, or on Btn_OtherWork when none is
            // remembered.
            yield return new WaitForEndOfFrame();
            AddFarme(contentPane.GetChild("Btn_OtherWork"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_MyWork"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Play"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Try"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Listen"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Follow"), false, 0, 0);
            if (!string.IsNullOrEmpty(TVChoiceBtnName))
            {
                ShowFarme(contentPane.GetChild(TVChoiceBtnName));
            }
            else
            {
                ShowFarme(contentPane.GetChild("Btn_OtherWork"));
            }
        }

        /// <summary>
        /// 诗词灵读
        /// </summary>
        public IEnumerator LingDu()
        {
            // Re-enables the play button that FollowDu grays out.
            Btn_Play.grayed = false;
            Btn_Play.touchable = true;
            playtime = 0;
            ShiScrollNum = -1;

            // Assigning the clip also lets Update start driving the progress bar. PlayZuoPin
            // toggles, so this starts playback only if the source is not already playing.
            audioSource.clip = loader.GetAudio("TSAll" + zuid);
            AudioManager.AudioManagerDispose();
            PlayZuoPin();
            Btn_Play.selected = true;

            // All highlights are cleared first, then only the title is highlighted for the first
            // interval entry.
            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
            }
            for (int i = 0; i < List_Shi.numChildren; i++)
            {
                List_Shi.GetChildAt(i).asCom.GetChild("Panel_Line").visible = false;
            }

            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = true;
            }

            // playtime grows only while the clip plays; with interval "3|4.5|5" the title stays
            // highlighted for the first 3 seconds of playback.
            yield return new WaitUntil(() =>
            {
                return playtime >= float.Parse(interval.Split('|')[0]);
            });

            for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
            {
                playtime = 0;
                ShiScrollNum++;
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

                // Scrolls two lines ahead when they exist, else one ahead, else to the current
                // line. Example with 6 lines: ShiScrollNum 3 scrolls to item 5, 4 scrolls to item
                // 5 through the second branch, and 5 reaches item 5 through the last.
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
                yield return new WaitUntil(() =>
                {
                    return playtime >= float.Parse(interval.Split('|')[1 + i]);
                });
            }

        }

        /// <summary>
        /// 跟读
        /// </summary>
        public IEnumerator FollowDu()
        {
            // Resets the progress display and locks the play button, since this mode plays through
            // AudioManager rather than audioSource.
            Slider.scaleX = 0;
            ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
            Btn_Play.selected = false;
            Btn_Play.grayed = true;
            Btn_Play.touchable = false;
            Text_Time.text = "00:00";

            ShiScrollNum = -1;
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
            // The title clip is queued with no delay and its callback highlights the title. The
            // completion callback passed to Play_AudioEffectBDic hides the title again and
            // disposes the AudioManager queue.
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("TSBT" + zuid + "_bt"), 0, () =>
            {
                for (int i = 0; i < List_Title.numChildren; i++)
                {
                    List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = true;
                }
            });
            AudioManager.Play_AudioEffectBDic(() =>
            {
                for (int i = 0; i < List_Title.numChildren; i++)
                {
                    List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
                }
                AudioManager.AudioManagerDispose();
                Debug.Log(AudioManager._AudioEffectBDic.Count);
            });

            // Moves on only once AudioManager's _AudioEffectBDic is empty; that is how the end of
            // the title phase is detected.
            yield return new WaitUntil(() =>
            {
                return AudioManager._AudioEffectBDic.Count == 0;
            });
            // The delay for the first line is the title clip's length; each line's callback then
            // stores that line's clip length plus one second for the next. Example: a 2 s title
            // and a 3.5 s first line give delays of 2 and 4.5.
            float dealyTime = loader.GetAudio("TSBT" + zuid + "_bt").length;
            for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
            {
                Debug.Log(AudioManager._AudioEffectBDic.Count);

                AudioManager.AddAudioEffectBAudio(loader.GetAudio("TSJu" + zuid + "_" + (i + 1)), dealyTime, () =>
                 {
                     // ShiScrollNum is advanced here rather than taken from i, so it matches this
                     // clip's line only if each callback runs once, in order. Key
                     // _(ShiScrollNum+1) is that same line's clip because files are numbered from
                     // 1.
                     ShiScrollNum++;
                     dealyTime = loader.GetAudio("TSJu" + zuid + "_" + (ShiScrollNum + 1)).length + 1;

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
                AudioManager.Play_AudioEffectBDic(() =>
                 {
                     // When the line finishes, its highlight is hidden and the AudioManager queue
                     // is disposed.
                     List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = false;
                     AudioManager.AudioManagerDispose();
                 });
                // Each line is queued, played and awaited on its own, so only one line sits in the
                // AudioManager queue at a time.
                yield return new WaitUntil(() =>
                {
                    return AudioManager._AudioEffectBDic.Count == 0;
                });
            }
        }


        private void PlayZuoPin()
        {
            // Toggles audioSource: starts it when idle and pauses it when playing.
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
            else
            {
                audioSource.Pause();
            }
        }

        private void ShiScrollInit()
        {
            // Puts playback state back to the start before Btn_Listen or Btn_Follow restarts a
            // mode: the AudioManager queue is cleared, its volume is restored to 1 and the
            // highlighted line is forgotten.
            AudioManager.AudioManagerDispose();
            AudioManager.AudioEffectVolumns = 1;
            Btn_Play.selected = false;
            ShiScrollNum = -1;
        }

        public void OnIosComfirmLuYin()
        {
            // Goes straight on to EnterLuYin; the cancel counterpart below only shows a tip.
            EnterLuYin();
        }
        public void OnIosCancelLuYin()
        {
            GlobalData.Instance.popTip.Show("同意权限后才能开启录音！", PopType.POPTYPE_RIGTH_CLOSE, null);
        }

        /// <summary>
        /// 进入录音界面
        /// </summary>
        private void EnterLuYin()
        {
            // Recording is refused on web and TV; the frames are hidden while the tip is up and
            // restored when it closes.
            if (IsWeb || IsTv)
            {
                HideAllFarme();
                GlobalData.Instance.popTip.Show("请到移动设备上进行！", PopType.POPTYPE_RIGTH_CLOSE, null,
                    () =>
                    {
                        ShowAllFarme();
                    });
                return;
            }
            // Without a face image in GlobalData.Face, recording is refused. Confirming the tip
            // opens the camera, through native iOS code on iPhone and through EnterCameraUI
            // elsewhere.
            if (string.IsNullOrEmpty(GlobalData.Face))
            {
                GlobalData.Instance.popTip.Show("为了给小朋友们一个干净和真实的交流空间，只有上传真实头像的小朋友才可以录音上传，感谢您的理解和支持！", PopType.POPTYPE_CONFIRM_CANCEL, () =>
                {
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

        public void EnterLuYinUI()
        {
            // Stops playback and this screen's coroutines, then adds LeYuanLuYin to the shared
            // GlobalData object and hands it the same poem data; this screen itself is not
            // disposed.
            AudioManager.AudioManagerDispose();
            StopAllCoroutines();
            var luyin = GlobalData.Instance.gameObject.AddComponent<LeYuanLuYin>();
            luyin.jd = jd;
        }

        public void OnIosComfirmCamera()
        {
            EnterCameraUI();
        }

        /// <summary>
        /// ios进入录音
        /// </summary>
        public void SetRecodePermission(string isopenrecodepermission)
        {
            // The string "0" enters recording; any other value offers to open settings through
            // GoToDetailIntent.
            if (isopenrecodepermission == "0")
            {
                EnterLuYinUI();
            }
            else
            {
                GlobalData.Instance.popTip.Show("需要开启麦克风权限才能进行录音，是否前往权限设置！", PopType.POPTYPE_CONFIRM_CANCEL, () =>
                  {
                      GlobalData.Instance.GoToDetailIntent();
                  });
            }
        }

        public void OnIosCancelCamera()
        {
            GlobalData.Instance.popTip.Show("同意权限后才能开启相机页面！", PopType.POPTYPE_RIGTH_CLOSE, null);
        }
        private void EnterCameraUI()
        {
            AudioManager.AudioManagerDispose();
            PlayClickSound();
            // Camera use is refused on TV, web and the "bbk" platform. In the editors and on
            // iPhone, confirming JiaZhangQueRen adds CameraUI, while on Android it sends a
            // permission request instead; other platforms do nothing past the click sound.
            if (IsTv || IsWeb || GlobalData.Platform == "bbk")
            {
                GlobalData.Instance.popTip.Show("请在移动设备上进行！", PopType.POPTYPE_CONFIRM, null, () =>
                {

                });
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>().ConfirmAction = () =>
                {
                    GlobalData.Instance.gameObject.AddComponent<CameraUI>();
                };
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>().ConfirmAction = () =>
                {
                    GlobalData.SendCameraPremissionsRequest();
                };
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>().ConfirmAction = () =>
                {
                    GlobalData.Instance.gameObject.AddComponent<CameraUI>();
                };
            }
        }

        private void OnClick(EventContext e)
        {
            // Dispatches on the sender's name, so the button names in the package must match these
            // cases exactly.
            string btnName = (e.sender as GObject).name;
            Debug.Log(btnName);
            switch (btnName)
            {
                case "Btn_Return":
                    // Clearing TVChoiceBtnName makes the next instance put its focus frame on
                    // Btn_OtherWork.
                    TVChoiceBtnName = "";
                    AudioManager.AudioManagerDispose();
                    StopAllCoroutines();
                    PlayExitSound();
                    Dispose(false);
                    break;
                case "Btn_MyWork":
                    // Both work buttons remember themselves for refocusing and stop all playback,
                    // but they only hide contentPane, so this screen stays loaded beneath the
                    // added component.
                    TVChoiceBtnName = "Btn_MyWork";
                    AudioManager.AudioManagerDispose();
                    CancelInvoke();
                    StopAllCoroutines();
                    PlayClickSound();
                    HideAllFarme();
                    contentPane.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<MyErGeWork>();
                    break;
                case "Btn_OtherWork":
                    TVChoiceBtnName = "Btn_OtherWork";
                    CancelInvoke();
                    StopAllCoroutines();
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    HideAllFarme();
                    contentPane.visible = false;
                    var other = GlobalData.Instance.gameObject.AddComponent<OtherErGeWork>();
                    other.zuid = zuid;
                    other.BTName = biaoti;
                    break;
                case "Btn_Try":
                    // On TV a tip takes the place of recording; elsewhere a recording permission
                    // request is made, through native code on iPhone.
                    if (IsTv)
                    {
                        HideAllFarme();
                        GlobalData.Instance.popTip.Show("请到移动设备上进行！", PopType.POPTYPE_CONFIRM, () =>
                        {
                            ShowAllFarme();
                        });
                        return;
                    }
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        GlobalData.CallIosLuYin();
                    }
                    else
                    {
                        GlobalData.SendRecodePremissisonsRequset();
                    }
                    break;
                case "Btn_Listen":
                    // Listen and Follow share one restart sequence and differ only in isFollow and
                    // the coroutine started.
                    AudioManager.AudioManagerDispose();
                    CancelInvoke();
                    ShiScrollInit();
                    isFollow = false;
                    StopAllCoroutines();
                    StartCoroutine(LingDu());
                    break;
                case "Btn_Follow":
                    AudioManager.AudioManagerDispose();
                    CancelInvoke();
                    ShiScrollInit();
                    isFollow = true;
                    StopAllCoroutines();
                    StartCoroutine(FollowDu());
                    break;
                case "Btn_Play":
                    // Pausing also freezes playtime, so a paused LingDu picks up its highlight
                    // timing where it stopped.
                    if (audioSource.isPlaying)
                    {
                        audioSource.Pause();
                    }
                    else
                    {
                        // A fresh run of LingDu starts only when the clip is at position 0.
                        // Otherwise, tapping play while paused resumes the clip.
                        if (audioSource.time == 0)
                        {
                            StopAllCoroutines();
                            StartCoroutine(LingDu());
                        }
                        else
                        {
                            audioSource.Play();
                        }
                    }
                    break;
            }
        }


        private string ChangeTime(float time)
        {
            string minStr = "", secStr = "";
            // Formats seconds as two-digit minutes and seconds within the hour, truncating
            // fractions and dropping whole hours. Examples: 75.9 gives "01:15"; 3725 gives hour 1,
            // minute 2, second 5, so "02:05".
            int hour = ((int)time) / 3600;
            int minute = ((int)time - hour * 3600) / 60;
            int second = ((int)time - hour * 3600) % 60;
            if (minute < 10)
            {
                minStr = "0" + minute;
            }
            else
            {
                minStr = "" + minute;
            }
            if (second < 10)
            {
                secStr = "0" + second;
            }
            else
            {
                secStr = "" + second;
            }
            return minStr + ":" + secStr;
        }


        // Update is called once per frame
        public override void Update()
        {
            base.Update();
            // Nothing to show until LingDu assigns a clip.
            if (audioSource.clip == null)
            {
                return;
            }
            if (audioSource.isPlaying)
            {
                // While playing, playtime feeds LingDu's waits, the fill scales to time over
                // length and the ball is centred on its end. Example: at 30 s of a 120 s clip with
                // a 400-wide slider and a 20-wide ball, scale is 0.25 and ball x is 90.
                playtime += Time.deltaTime;
                Slider.scaleX = audioSource.time / audioSource.clip.length;
                ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
                Text_Time.text = ChangeTime(audioSource.time);
            }
            else
            {
                // Outside follow mode, a clip stopped at position 0 is treated as finished or not
                // yet started, and the list, progress, button and line highlights reset. This runs
                // on every idle frame, not just once.
                if (!isFollow)
                {
                    if (audioSource.time == 0)
                    {
                        if (contentPane == null)
                            return;
                        List_Shi.ScrollToView(0);
                        audioSource.time = 0;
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
            // Reshows HappySquareUI's frames and content pane on teardown, so that component must
            // exist on the GlobalData object.
            base.OnDestroy();
            GlobalData.Instance.GetComponent<HappySquareUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<HappySquareUI>().contentPane.visible = true;
        }
    }
}
