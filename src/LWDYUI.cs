/*
 * Drives a poem reading screen. Start queues three kinds of audio: the full recording, a title
 * clip and one clip per '$'-separated line of ju1. It also queues the UI package, and once loading
 * succeeds ShowUI builds one character item per title and line character. Listen mode (LingDu)
 * plays the full recording through audioSource and moves a highlight from the title to each line
 * as playtime passes each '|'-separated interval; Update advances playtime only while the clip
 * plays. Follow mode (FollowDu) instead plays the title and line clips one at a time through
 * AudioManager, waiting for its queue to empty between them. ShiScrollNum is the shared index of
 * the highlighted line, and the static zuid, jd and TVChoiceBtnName carry state between instances.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    public class LWDYUI : FGUI
    {
        /// <summary>
        /// Poem id, static and set before the component starts; it builds every audio URL and
        /// loader key, e.g. zuid 5 gives 5.mp3, 5_bt.mp3 and 5_1.mp3 for the first line.
        /// </summary>
        public static int zuid = 0;
        private string biaoti;
        /// <summary>
        /// Poem record whose Data holds biaoti, ju1, ju1_py and interval; Start and ShowUI index
        /// into it directly, so it has to be assigned before Start runs.
        /// </summary>
        public static JsonData jd;

        private GList List_Title;
        private GList List_Shi;
        private GButton Btn_Play;

        private GLoader Sliderbg;
        private GLoader Slider;
        private GImage ScrollBall;

        private AudioSource audioSource;

        private GTextField Text_Time;

        /// <summary>
        /// Index into List_Shi of the highlighted line; -1 means no line yet, while the title may
        /// be lit. LingDu, FollowDu and ShiScrollInit reset it.
        /// </summary>
        private int ShiScrollNum = -1;

        /// <summary>
        /// '|'-separated seconds: entry 0 is how long the title stays lit and entry j+1 how long
        /// line j stays lit, because LingDu resets playtime at each step.
        /// </summary>
        private string interval;
        /// <summary>
        /// Seconds of listen-mode playback since the last highlight step; Update adds
        /// Time.deltaTime only while audioSource plays, so pausing holds the current highlight.
        /// </summary>
        private float playtime;
        /// <summary>
        /// When true, Update skips its idle reset, so follow mode's highlights are not cleared
        /// while audioSource is stopped.
        /// </summary>
        public bool isFollow = false;
        private bool isFollowStop = false;

        /// <summary>
        /// Static name of the button that gets TV focus when this screen is next built; Btn_MyWork
        /// and Btn_OtherWork set it and Btn_Return clears it.
        /// </summary>
        public static string TVChoiceBtnName;

        public void Start()
        {
            // The fourth AudioSource on the AudioMananger object carries the full recording;
            // clearing its clip keeps Update idle until LingDu assigns one.
            audioSource = GameObject.Find("AudioMananger").GetComponents<AudioSource>()[3];
            audioSource.clip = null;
            if (IsWeb)
            {
                // Every build queues the full recording and the title clip. FollowDu reads
                // "TSBT" + zuid + "_bt", so follow-along expects that clip.
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid);
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_bt.mp3", "TSBT" + zuid + "_bt");
            }
            else
            {
                if (Application.platform == RuntimePlatform.WindowsEditor ||

                    Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid);
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_bt.mp3", "TSBT" + zuid + "_bt");
                }
                else
                {
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid);
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_bt.mp3", "TSBT" + zuid + "_bt");
                }
            }

            // Line i (from 0) of the '$'-split ju1 is loaded from zuid_(i+1).mp3 under key "TSJu"
            // + zuid + "_" + (i + 1), the key FollowDu reads.
            for (var i = 0; i < jd["Data"]["ju1"].ValueAsString().Split(new char[] { '$' }).Length; i++)
            {
                if (IsWeb)
                {
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3", "TSJu" + zuid + "_" + (i + 1));
                }
                else
                {
                    if (Application.platform == RuntimePlatform.WindowsEditor ||

                        Application.platform == RuntimePlatform.WindowsPlayer)
                    {
                        loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3", "TSJu" + zuid + "_" + (i + 1));
                    }
                    else
                    {
                        loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3", "TSJu" + zuid + "_" + (i + 1));
                    }
                }
            }
            // Web builds fetch the UI package as an asset bundle alongside the audio and register
            // it once loading finishes; other builds register the local package first. Either way
            // ShowUI runs only on success, and a failed load disposes the screen.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "lwdyui.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "lwdyui.unity3d"));
                    ShowUI();
                }, () =>
                {
                    Dispose();
                });
            }
            else
            {
                AddGuiResByLocal("lwdyui");
                loader.StartLoad(() =>
                {
                    ShowUI();
                }, () =>
                {
                    Dispose();
                });
            }
        }

        /// <summary>
        /// Builds the screen after loading: wires the buttons, hides MyWork, OtherWork and Try, and
        /// caches the lists and progress-bar parts. It then fills the character lists and starts
        /// listen mode and the TV focus setup.
        /// </summary>
        void ShowUI()
        {
            AddGuiToScreen("LWDYUI", "LWDYUI");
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
            // Skips the first three characters of biaoti, and each later character becomes one
            // List_Title item; a seven-character biaoti gives four items.
            for (var i = 3; i < biaoti.Length; i++)
            {
                List_Title.AddItemFromPool().asCom.GetChild("Text_Zi").asTextField.text = biaoti.ToCharArray()[i].ToString();
            }

            // Each '$'-separated part of ju1 becomes one List_Shi item whose inner List_Line holds
            // one item per character once spaces are removed. Item j of List_Shi therefore matches
            // clip j+1 and interval entry j+1.
            var ju1 = jd["Data"]["ju1"].ValueAsString();
            var ju1_py = jd["Data"]["ju1_py"].ValueAsString();
            var ShiNum = -1;
            for (var j = 0; j < ju1.Split(new char[] { '$' }).Length; j++)
            {
                Debug.Log(ju1.Split(new char[] { '$' })[j]);
                var item = List_Shi.AddItemFromPool().asCom;
                item.GetChild("List_Line").asList.RemoveChildrenToPool();
                var js = ju1.Split(new char[] { '$' })[j];
                js = js.Replace(" ", "");
                for (var n = 0; n < js.ToCharArray().Length; n++)
                {
                    if (js.ToCharArray().Length > n)
                    {
                        ShiNum++;
                    }

                    // A negative column gap of 20 packs the character items closer together than
                    // their widths.
                    item.GetChild("List_Line").asList.columnGap = -20;
                    item.GetChild("List_Line").asList.AddItemFromPool().asCom.GetChild("Text_Zi").asTextField.text = js.ToCharArray()[n].ToString();
                }
            }

            StartCoroutine(LingDu());
            StartCoroutine(AddTVFarme());
        }

        private IEnumerator AddTVFarme()
        {
            yield return new WaitForEndOfFrame();
            AddFarme(contentPane.GetChild("Btn_OtherWork"));
            AddFarme(contentPane.GetChild("Btn_Return"));
            AddFarme(contentPane.GetChild("Btn_MyWork"));
            AddFarme(contentPane.GetChild("Btn_Play"));
            AddFarme(contentPane.GetChild("Btn_Try"));
            AddFarme(contentPane.GetChild("Btn_Listen"));
            AddFarme(contentPane.GetChild("Btn_Follow"));
            AddFarme(contentPane.GetChild("Btn_ZhuShi"));
            // A stored name restores focus to the button last used to leave this screen; otherwise
            // Btn_OtherWork gets it.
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
        /// Listen mode, started by ShowUI, Btn_Listen, Btn_Play at time 0 and the notes panel
        /// closing. It resets the Play button and counters, loads the full recording into
        /// audioSource, starts it, then steps the highlight by the interval entries.
        /// </summary>
        public IEnumerator LingDu()
        {
            Btn_Play.grayed = false;
            Btn_Play.touchable = true;
            playtime = 0;
            ShiScrollNum = -1;
            audioSource.clip = loader.GetAudio("TSAll" + zuid);
            AudioManager.AudioManagerDispose();
            // PlayZuoPin toggles, so this starts the clip only when audioSource is not already
            // playing and pauses it otherwise.
            PlayZuoPin();
            Btn_Play.selected = true;
            for (var i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
            }

            for (var i = 0; i < List_Shi.numChildren; i++)
            {
                List_Shi.GetChildAt(i).asCom.GetChild("Panel_Line").visible = false;
            }


            for (var i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = true;
            }

            yield return new WaitUntil(() =>
            {
                return playtime >= float.Parse(interval.Split(new[] { '|' })[0]);
            });
            var ju1 = jd["Data"]["ju1"].ValueAsString();
            for (var j = 0; j < ju1.Split(new char[] { '$' }).Length; j++)
            {
                // playtime restarts at every line, so interval entries are durations rather than
                // offsets into the clip.
                playtime = 0;
                ShiScrollNum++;
                // The first line clears the title highlight; every later line clears the previous
                // line's.
                if (ShiScrollNum == 0)
                {
                    for (var i = 0; i < List_Title.numChildren; i++)
                    {
                        List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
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

                // The last line stays lit after the loop ends; Update clears all line highlights
                // once the clip is stopped at time 0 in listen mode.
                List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = true;
                yield return new WaitUntil(() =>
                {
                    return playtime >= float.Parse(interval.Split(new[] { '|' })[j + 1]);
                });
            }
        }

        /// <summary>
        /// Follow mode: disables the Play button and clears highlights, plays the title clip
        /// through AudioManager, then each line clip in turn, lighting and scrolling to a line in
        /// its queued callback.
        /// </summary>
        public IEnumerator FollowDu()
        {
            Slider.scaleX = 0;
            ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
            Btn_Play.selected = false;
            Btn_Play.grayed = true;
            Btn_Play.touchable = false;
            Text_Time.text = "00:00";
            ShiScrollNum = -1;
            AudioManager.AudioManagerDispose();
            Btn_Play.selected = true;
            for (var i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
            }

            for (var i = 0; i < List_Shi.numChildren; i++)
            {
                List_Shi.GetChildAt(i).asCom.GetChild("Panel_Line").visible = false;
            }

            // The title clip is queued with no delay; its callback lights the title, and the
            // completion callback given to Play_AudioEffectBDic hides it and disposes the queue.
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("TSBT" + zuid + "_bt"), 0f, () =>
            {
                for (var i = 0; i < List_Title.numChildren; i++)
                {
                    List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = true;
                }
            });
            AudioManager.Play_AudioEffectBDic(() =>
            {
                for (var i = 0; i < List_Title.numChildren; i++)
                {
                    List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
                }

                AudioManager.AudioManagerDispose();
                Debug.Log(AudioManager._AudioEffectBDic.Count);
            });

            // Line clips are queued only after AudioManager's queue is empty, so the title and the
            // lines run one after the other.
            yield return new WaitUntil(() =>
            {
                return AudioManager._AudioEffectBDic.Count == 0;
            });
            // The first line's delay is the title clip's length, e.g. 2.5 s; each callback then
            // sets the next delay to that line's length plus one, so a 4 s line makes the next
            // delay 5 s.
            var dealyTime = loader.GetAudio("TSBT" + zuid + "_bt").length;
            for (var i = 0; i < jd["Data"]["ju1"].ValueAsString().Split(new char[] { '$' }).Length; i++)
            {
                Debug.Log(AudioManager._AudioEffectBDic.Count);
                AudioManager.AddAudioEffectBAudio(loader.GetAudio("TSJu" + zuid + "_" + (i + 1)), dealyTime, () =>
                {
                    // Advances to the line being played; List_Shi item ShiScrollNum matches clip
                    // ShiScrollNum + 1.
                    ShiScrollNum++;
                    // This key uses the "_" separator, like the keys loaded in Start. The value is
                    // assigned after that line's clip is queued, so the delay passed for the next
                    // line is the value set in the previous callback.
                    dealyTime = loader.GetAudio("TSJu" + zuid + "_" + (ShiScrollNum + 1)).length + 1;
                    if (ShiScrollNum == 0)
                    {
                        for (var j = 0; j < List_Title.numChildren; j++)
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
                // On completion the current line's highlight is cleared, using the ShiScrollNum
                // set by the queued callback.
                AudioManager.Play_AudioEffectBDic(() =>
                {
                    List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = false;
                    AudioManager.AudioManagerDispose();
                });
                // One line per iteration: the next clip is queued only after the queue count
                // returns to zero.
                yield return new WaitUntil(() =>
                {
                    return AudioManager._AudioEffectBDic.Count == 0;
                });
            }
        }

        /// <summary>
        /// Starts audioSource when stopped or paused and pauses it when playing.
        /// </summary>
        private void PlayZuoPin()
        {
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
            else
            {
                audioSource.Pause();
            }
        }

        /// <summary>
        /// Resets shared playback state before a mode switch or opening the notes: empties the
        /// AudioManager queue, restores effect volume to 1, unselects Play and clears the line
        /// index.
        /// </summary>
        private void ShiScrollInit()
        {
            AudioManager.AudioManagerDispose();
            AudioManager.AudioEffectVolumns = 1;
            Btn_Play.selected = false;
            ShiScrollNum = -1;
        }

        /// <summary>
        /// Routes each button by its component name; effect volume is restored to 1 before any
        /// action.
        /// </summary>
        void OnClick(EventContext e)
        {
            string btnName = (e.sender as GObject).name;
            Debug.Log(btnName);
            AudioManager.AudioEffectVolumns = 1;

            switch (btnName)
            {
                case "Btn_Return":
                {
                    // With the stored name cleared, the next instance gives focus to
                    // Btn_OtherWork.
                    TVChoiceBtnName = "";
                    AudioManager.AudioManagerDispose();
                    StopAllCoroutines();
                    PlayExitSound();
                    Dispose();
                    break;
                }

                case "Btn_MyWork":
                {
                    // Remembers this button for focus on return, stops the playback coroutines and
                    // hides this pane while the MYLWDYWork component takes over.
                    TVChoiceBtnName = "Btn_MyWork";
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    StopAllCoroutines();
                    HideAllFarme();
                    contentPane.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<MYLWDYWork>();
                    break;
                }

                case "Btn_OtherWork":
                {
                    TVChoiceBtnName = "Btn_OtherWork";
                    StopAllCoroutines();
                    AudioManager.AudioManagerDispose();

                    PlayClickSound();
                    HideAllFarme();
                    contentPane.visible = false;
                    OtherLWDYWork LWDYOW = GlobalData.Instance.gameObject.AddComponent<OtherLWDYWork>();
                    LWDYOW.zuid = zuid;
                    // The other-works screen receives the poem id and the full title, including
                    // the characters ShowUI skips.
                    LWDYOW.BTName = biaoti;
                    break;
                }

                case "Btn_Try":
                {
                    break;
                }

                case "Btn_Listen":
                {
                    AudioManager.AudioManagerDispose();
                    // Both mode buttons clear AudioManager, pending Invoke calls and running
                    // coroutines before starting their own coroutine, so listen and follow never
                    // step the highlight together.
                    CancelInvoke();
                    ShiScrollInit();
                    isFollow = false;
                    StopAllCoroutines();
                    StartCoroutine(LingDu());
                    break;
                }

                case "Btn_Follow":
                {
                    AudioManager.AudioManagerDispose();
                    CancelInvoke();
                    ShiScrollInit();
                    isFollow = true;
                    StopAllCoroutines();
                    StartCoroutine(FollowDu());
                    break;
                }

                case "Btn_Play":
                {
                    // Pause keeps audioSource.time, so a later click resumes; a time of 0 means
                    // not started or stopped, and LingDu restarts from the title.
                    if (audioSource.isPlaying)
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
                        else if (!isFollowStop)
                        {
                            audioSource.Play();
                        }
                    }

                    break;
                }

                case "Btn_ZhuShi":
                {
                    PlayClickSound();
                    HideAllFarme();
                    contentPane.visible = false;
                    ShiScrollInit();
                    // Opens the notes panel with the same poem data. On web its package is
                    // downloaded first; elsewhere the component's Awake, which runs during
                    // AddComponent, has already registered the local package.
                    LWDYZSUI lWDYZSUI = GlobalData.Instance.gameObject.AddComponent<LWDYZSUI>();
                    lWDYZSUI.jd = jd;
                    if (IsWeb)
                    {
                        loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "lwdyzsui.unity3d");
                        loader.StartLoad(() =>
                        {
                            UIPackage.AddPackage(loader.GetAssetBundle(GlobalData.WebServer + "lwdyzsui.unity3d"));
                            lWDYZSUI.ShowUI();
                        }, () =>
                        {
                            Dispose();
                        });
                    }
                    else
                    {
                        lWDYZSUI.ShowUI();
                    }

                    break;
                }
            }
        }


        private string ChangeTime(float time)
        {
            int hour;
            int minute;
            int sceond;
            string minuteStr;
            string sceondStr;

            // Drops whole hours and shows only minutes and seconds: 3725.4 s gives hour 1, minute
            // 125 / 60 = 2 and second 125 % 60 = 5, so "02:05".
            hour = (int)time / 3600;
            minute = (int)(time - hour * 3600) / 60;
            sceond = (int)(time - hour * 3600) % 60;

            if (minute < 10)
            {
                minuteStr = "0" + minute;
            }
            else
            {
                minuteStr = minute + "";
            }

            if (sceond < 10)
            {
                sceondStr = "0" + sceond;
            }
            else
            {
                sceondStr = sceond + "";
            }

            return minuteStr + ":" + sceondStr;
        }

        public override void Update()
        {
            base.Update();

            // A null clip means LingDu has not assigned the recording, so there is no progress to
            // show.
            if (audioSource.clip == null)
            {
                return;
            }

            if (audioSource.isPlaying)
            {
                // playtime feeds LingDu's waits. The bar scales by the played fraction and the
                // ball is centred on its end, e.g. 30 s into a 120 s clip gives scaleX 0.25.
                playtime += Time.deltaTime;
                Slider.scaleX = audioSource.time / audioSource.clip.length;
                ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
                Text_Time.text = ChangeTime(audioSource.time);
            }
            else
            {
                // In listen mode a clip stopped at time 0 resets the scroll, bar, Play button,
                // timer and line highlights on every such frame; the method returns early when
                // contentPane is null.
                if (!isFollow && audioSource.time == 0)
                {
                    if (contentPane == null)
                    {
                        return;
                    }

                    List_Shi.ScrollToView(0);
                    audioSource.time = 0;
                    Slider.scaleX = 0;
                    ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
                    Btn_Play.selected = false;
                    Text_Time.text = "00:00";
                    for (var i = 0; i < List_Shi.numChildren; i++)
                    {
                        List_Shi.GetChildAt(i).asCom.GetChild("Panel_Line").visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the LWDYListUI component on GlobalData again, both its focus frames and its pane.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            GlobalData.Instance.GetComponent<LWDYListUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<LWDYListUI>().contentPane.visible = true;
        }
    }
}
