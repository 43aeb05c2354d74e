/*
 * Shows one Tang poem, looked up through the static zuid, as a reading page that plays its
 * recitation and highlights it in step. Awake fetches the poem JSON and the full recitation audio,
 * then loads the UI package and calls ShowUI. ShowUI queues per-character audio, fills the title,
 * author, line and character lists from the pipe- and dollar-separated JSON fields, and starts the
 * TangShiLingDu timeline. Update advances the shared playtime only while audioSource plays, so the
 * timeline, progress bar and time label all follow pause and resume. OnClick routes buttons to
 * playback, recording, camera and the sub-pages, each of which first stops the recitation through
 * ShiScrollInit.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    public class TangShi : FGUI
    {
        /// <summary>
        /// Title characters, one item per character with a Text_PY label above a Text_Zi glyph and
        /// a Panel_Zi highlight.
        /// </summary>
        private GList List_Title;
        private GList List_ZuoZhe;
        /// <summary>
        /// One item per poem line, each holding its own List_Line of characters and a Panel_Line
        /// highlight that TangShiLingDu shows in turn.
        /// </summary>
        private GList List_Shi;
        /// <summary>
        /// Clickable characters from TWord; each item is named "Zi" plus its id so OnClick can find
        /// the matching loaded audio.
        /// </summary>
        private GList List_Zi;

        private GButton Btn_Play;
        private GButton Btn_PostLuYin;


        private Vector2 MouseLocalPos;       
      

        /// <summary>
        /// Index of the poem line currently highlighted; -1 means no line has been reached yet.
        /// </summary>
        private int ShiScrollNum = -1;

        private GLoader Sliderbg;
        private GLoader Slider;
        private GImage ScrollBall;

        /// <summary>
        /// Set by the caller before this component is added, because Awake reads it to fetch the
        /// poem. Btn_Return resets it to -1.
        /// </summary>
        public static int zuid = -1;
        /// <summary>
        /// Poem data; its fields are read under jd["Data"] here and the whole object is also handed
        /// to the LuYin, TSLearnUI and TSIntroduce pages.
        /// </summary>
        public JsonData jd;
        private AudioSource audioSource;

        private GTextField Text_Time;

        /// <summary>
        /// Pipe-separated stage durations in seconds: [0] title, [1] author, then [2 + i] for poem
        /// line i.
        /// </summary>
        private string interval;

        /// <summary>
        /// Seconds of recitation played since the current highlight stage began; Update adds to it
        /// only while audioSource is playing.
        /// </summary>
        private float playtime;
        /// <summary>
        /// Name of the button that gets the TV focus frame first; when null or empty AddTVFarme
        /// falls back to Btn_MyWork.
        /// </summary>
        public static string TVChoiceBtnName;
        /// <summary>
        /// Blocks all touch input while the poem JSON loads, then loads the audio and UI resources
        /// and calls ShowUI. Each failure callback restores touch where it blocked it and disposes
        /// this view.
        /// </summary>
        public void Awake()
        {
            //不能操作任何操作
            GRoot.inst.touchable = false;

            // Queues the request under the key "GetZuWordInfo", which the success callback reads
            // back with loader.GetString.
            XmlCommand.GetZuWordInfo(zuid, loader);
            loader.StartLoad(() =>
            {
                //能操作任何操作
                GRoot.inst.touchable = true;

                jd = JsonMapper.ToObject(loader.GetString("GetZuWordInfo", true));

                // Queued under the key "TSAll" + zuid, the same key TangShiLingDu later uses to
                // fetch the clip.
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid);

                // The web build gets the tangshi package from an asset bundle on the server; other
                // builds add it from local resources.
                if (IsWeb)
                {
                    loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "tangshi.unity3d", "");
                    loader.StartLoad(() =>
                    {
                        AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "tangshi.unity3d"));

                        // ShowUI runs only after this load succeeds; on failure the view disposes
                        // itself.
                        loader.StartLoad(ShowUI, () =>
                        {
                            Dispose(false);
                        });
                    }, null, true);
                }
                else
                {
                    AddGuiResByLocal("tangshi");

                    loader.StartLoad(ShowUI, () =>
                    {
                        Dispose(false);
                    });

                }
            }, () =>
            {
                //能操作任何操作
                GRoot.inst.touchable = true;
                Dispose(false);
            });
        }
        /// <summary>
        /// Waits until the end of the frame, then registers focus frames on the menu buttons, the
        /// play and record buttons and every character item, and highlights the starting button.
        /// </summary>
        private IEnumerator AddTVFarme()
        {
            yield return new WaitForEndOfFrame();
            AddFarme(contentPane.GetChild("Btn_Listen"));
            AddFarme(contentPane.GetChild("Btn_MyWork"));
            AddFarme(contentPane.GetChild("Btn_OtherWork"));
            AddFarme(contentPane.GetChild("Btn_ShangXi"));
            AddFarme(contentPane.GetChild("Btn_ZhuShi"));
            AddFarme(contentPane.GetChild("Btn_Return"));

            AddFarme(Btn_Play);
            AddFarme(Btn_PostLuYin);
            for (int i = 0; i < List_Zi.numChildren; i++)
            {
                // Character items are passed a second argument of true, unlike the buttons above.
                AddFarme(List_Zi.GetChildAt(i), true);
            }
            if (string.IsNullOrEmpty(TVChoiceBtnName))
            {
                ShowFarme(contentPane.GetChild("Btn_MyWork"));
            }
            else
            {
                ShowFarme(contentPane.GetChild(TVChoiceBtnName));
            }
        }
        /// <summary>
        /// Builds the page from jd. The per-character audio is only started loading here and is not
        /// waited for, so OnClick refuses character taps while the loader is still running.
        /// </summary>
        public void ShowUI()
        {
            loader.Init();

            // TWordId is pipe-separated, e.g. "12|34" queues two clips under the keys "Zi12" and
            // "Zi34".
            for (int i = 0; i < jd["Data"]["TWordId"].ValueAsString().Split('|').Length; i++)
            {
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "ziciju/zi/mp3/" + jd["Data"]["TWordId"].ValueAsString().Split('|')[i] + ".mp3", "Zi" + jd["Data"]["TWordId"].ValueAsString().Split('|')[i]);
            }
            // Has no success callback, so the UI below is built right away; a failed load disposes
            // the view.
            loader.StartLoad(null, () =>
            {
                Dispose(false);
            });

            // Requires the AudioMananger object to carry at least four AudioSource components; the
            // fourth is used for the recitation.
            audioSource = GameObject.Find("AudioMananger").GetComponents<AudioSource>()[3];
            AddGuiToScreen("TangShi", "TangShi");
            List_Title = contentPane.GetChild("List_Title").asList;
            List_ZuoZhe = contentPane.GetChild("List_ZuoZhe").asList;
            List_Shi = contentPane.GetChild("List_Shi").asList;
            List_Zi = contentPane.GetChild("List_Zi").asList;

            // Returns any earlier items to the pool so each list holds only this poem's items.
            List_Title.RemoveChildrenToPool();
            List_ZuoZhe.RemoveChildrenToPool();
            List_Shi.RemoveChildrenToPool();
            List_Zi.RemoveChildrenToPool();

            Btn_Play = contentPane.GetChild("Btn_Play").asButton;
            Btn_PostLuYin = contentPane.GetChild("Btn_PostLuYin").asButton;

            Btn_Play.onClick.Add(OnClick);
            Btn_PostLuYin.onClick.Add(OnClick);

            contentPane.GetChild("Btn_MyWork").onClick.Add(OnClick);
            contentPane.GetChild("Btn_OtherWork").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Listen").onClick.Add(OnClick);
            contentPane.GetChild("Btn_ShangXi").onClick.Add(OnClick);
            contentPane.GetChild("Btn_ZhuShi").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);


            Text_Time = contentPane.GetChild("Text_Time").asTextField;
            Text_Time.text = "00:00";
            // The progress bar's bg, ScrollBall and Silder children are read here by name; Update
            // scales Slider and moves ScrollBall.
            Sliderbg = contentPane.GetChild("Mp3Progress").asCom.GetChild("bg").asLoader;
            ScrollBall = contentPane.GetChild("Mp3Progress").asCom.GetChild("ScrollBall").asImage;
            Slider = contentPane.GetChild("Mp3Progress").asCom.GetChild("Silder").asLoader;
            interval = jd["Data"]["interval"].ValueAsString();


            // TWord and TWordId are parallel pipe lists, so index i of one must exist in the
            // other.
            for (int i = 0; i < jd["Data"]["TWord"].ValueAsString().Split('|').Length; i++)
            {
                GComponent g = List_Zi.AddItemFromPool().asCom;
                g.GetChild("Text_Zi").asTextField.text = jd["Data"]["TWord"].ValueAsString().Split('|')[i];
                g.onClick.Add(OnClick);
                // The "Zi" prefix is what OnClick checks to treat a tap as a character tap.
                g.name = "Zi" + jd["Data"]["TWordId"].ValueAsString().Split('|')[i];
            }
            // Characters that get no pinyin; the pinyin list holds entries only for the other
            // characters.
            char[] specilChar = new char[] { '》', '《', '>', '<', '！', '？', '）', '（', ')', ')', '】', '【', ' ', ']', '[', ',', '.', '?', '!', '\'', '"', '·' };
            // Walks the pinyin list separately from the character index, because special
            // characters take no entry. E.g. title "a·b" with biaoti_py "x|y": char 0 gets x, '·'
            // hides its pinyin, char 2 gets y.
            int PYCount = 0;
            //标题
            string title = jd["Data"]["biaoti"].ValueAsString();
            for (int i = 0; i < title.Length; i++)
            {
                GComponent g = List_Title.AddItemFromPool().asCom;
                // With pinyin turned off, every pinyin label is hidden and PYCount is not used.
                if (GlobalData.PinYinSwitch)
                {
                    if (System.Array.IndexOf(specilChar, title.ToCharArray()[i]) >= 0)
                    {
                        g.GetChild("Text_PY").visible = false;
                    }
                    else
                    {
                        g.GetChild("Text_PY").visible = true;
                        g.GetChild("Text_PY").asTextField.text = jd["Data"]["biaoti_py"].ValueAsString().Split('|')[PYCount];
                        PYCount++;
                    }
                }
                else
                {
                    g.GetChild("Text_PY").visible = false;
                }
                g.GetChild("Text_Zi").asTextField.text = title.ToCharArray()[i].ToString();
                // Long titles are shrunk to 0.9 and packed tighter: 9 characters give a gap of
                // -10, 10 give -13, 11 or more give -15. Shorter titles keep the layout's own
                // spacing.
                if (title.Length == 9)
                {
                    g.scale = new Vector2(0.9f, 0.9f);
                    List_Title.columnGap = -10;
                }
                else if (title.Length == 10)
                {
                    g.scale = new Vector2(0.9f, 0.9f);
                    List_Title.columnGap = -13;
                }
                else if (title.Length >= 11)
                {
                    g.scale = new Vector2(0.9f, 0.9f);
                    List_Title.columnGap = -15;
                }
            }
            // The author line uses its own pinyin list, zuozhe_py, so the counter starts again at
            // 0.
            PYCount = 0;
            //作者
            string ZuoZhe = jd["Data"]["zuozhe"].ValueAsString();
            string ZuoZhePY = jd["Data"]["zuozhe_py"].ValueAsString();
            for (int i = 0; i < ZuoZhe.Length; i++)
            {
                GComponent g = List_ZuoZhe.AddItemFromPool().asCom;
                if (GlobalData.PinYinSwitch)
                {
                    if (System.Array.IndexOf(specilChar, ZuoZhe.ToCharArray()[i]) >= 0)
                    {
                        Debug.Log("是特殊符号");
                        g.GetChild("Text_PY").visible = false;
                    }
                    else
                    {
                        g.GetChild("Text_PY").visible = true;
                        g.GetChild("Text_PY").asTextField.text = ZuoZhePY.Split('|')[PYCount];
                        PYCount++;
                    }
                }
                else
                {
                    g.GetChild("Text_PY").visible = false;
                }
                g.GetChild("Text_Zi").asTextField.text = ZuoZhe.ToCharArray()[i].ToString();
            }
            // ju1 holds the poem lines separated by '$' and ju1_py holds one pipe entry for each
            // non-punctuation character across all lines.
            string ju = jd["Data"]["ju1"].ValueAsString();
            string ju1PY = jd["Data"]["ju1_py"].ValueAsString();
            // Counts every character placed so far, across all lines, starting from -1 so the
            // first character is 0.
            int ShangJRC = -1;
            // Counts the punctuation characters seen so far; subtracting it from ShangJRC gives
            // the index into ju1_py.
            int idxRE = 0; //索引初值
            for (int i = 0; i < ju.Split('$').Length; i++)
            {
                Debug.Log(ju.Split('$')[i]);
                GComponent g = List_Shi.AddItemFromPool().asCom;
                g.GetChild("List_Line").asList.RemoveChildrenToPool();
                string juStr = ju.Split('$')[i];
                // Spaces are removed before layout, so they take neither a slot nor a pinyin
                // entry.
                juStr = juStr.Replace(" ","");
                for (int j =0;j<juStr.ToCharArray().Length;j++)
                {
                    if(j < juStr.ToCharArray().Length)
                    {
                        ShangJRC++;
                    }
                    GComponent sg = g.GetChild("List_Line").asList.AddItemFromPool().asCom;
                    sg.GetChild("Text_Zi").asTextField.text = juStr.ToCharArray()[j].ToString();

                    if(GlobalData.PinYinSwitch && j < juStr.ToCharArray().Length)
                    {
                        // Strips punctuation and symbols from the glyph; an empty result means the
                        // glyph is punctuation. E.g. line "床前明月光，": the five characters take
                        // ju1_py[0..4], the comma at ShangJRC 5 raises idxRE to 1, and the next
                        // line's first character at ShangJRC 6 takes ju1_py[5].
                        if (!string.IsNullOrEmpty(Regex.Replace(sg.GetChild("Text_Zi").asTextField.text, "[\\[ \\] \\^ \\-_*×――(^)（^）$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\"‘’“”-]", "")))
                        {
                            sg.GetChild("Text_PY").visible = true;
                            sg.GetChild("Text_PY").asTextField.text = ju1PY.Split('|')[ShangJRC - idxRE];
                        }
                        else
                        {
                            sg.GetChild("Text_PY").visible = false;
                            idxRE++;
                        }
                    }                    
                    else
                    {
                        sg.GetChild("Text_PY").visible = false;
                    }
                }               
            }
            // Starts the highlighted recitation and, independently, the deferred TV focus setup.
            StartCoroutine(TangShiLingDu());
            StartCoroutine(AddTVFarme());
        }
        /// <summary>
        /// 唐诗带动效
        /// </summary>
        /// <returns></returns>
        public IEnumerator TangShiLingDu()
        {
            //释放原始音效通道
            AudioManager.AudioManagerDispose();

            ShiScrollNum = -1;
            // Looked up by the same "TSAll" + zuid key that Awake used to queue it.
            Debug.Log("TSAll:"+loader.GetAudio("TSAll" + zuid).length);
            audioSource.clip = loader.GetAudio("TSAll" + zuid);
            // PlayTangShi toggles, so this starts playback only when the source is not already
            // playing.
            PlayTangShi();
            Btn_Play.selected = true;

            // All highlights are hidden first so a restart does not leave a line from the earlier
            // run showing.
            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
            }

            for (int i = 0; i < List_ZuoZhe.numChildren; i++)
            {
                List_ZuoZhe.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
            }

            for (int i = 0; i < List_Shi.numChildren; i++)
            {
                List_Shi.GetChildAt(i).asCom.GetChild("Panel_Line").visible = false;
            }

            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = true;
            }
            // Reset before every wait so each stage measures its own duration. Update adds to
            // playtime only while audio plays, so a pause also holds the highlight.
            playtime = 0;
            //标题显示之后 停顿
            yield return new WaitUntil(() => { return playtime >= float.Parse(interval.Split('|')[0]); });

            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
            }
            for (int i = 0; i < List_ZuoZhe.numChildren; i++)
            {
                List_ZuoZhe.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = true;
            }
            playtime = 0;
            ///作者
            yield return new WaitUntil(() => { return playtime >= float.Parse(interval.Split('|')[1]); });

            // One stage per '$'-separated line, matching the List_Shi items built in ShowUI.
            for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
            {
                playtime = 0;
                ShiScrollNum++;
                // The first line replaces the author highlight; each later line replaces the line
                // before it.
                if (ShiScrollNum == 0)
                {
                    for (int j = 0; j < List_ZuoZhe.numChildren; j++)
                    {
                        List_ZuoZhe.GetChildAt(j).asCom.GetChild("Panel_Zi").visible = false;
                    }
                }
                else if (ShiScrollNum > 0)
                {
                    List_Shi.GetChildAt(ShiScrollNum - 1).asCom.GetChild("Panel_Line").visible = false;
                }
                // Scrolls the list so the highlighted line is in view before its panel is shown.
                List_Shi.ScrollToView(ShiScrollNum);
                List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = true;
                // Line i reads interval entry 2 + i, so interval needs two more entries than the
                // poem has lines.
                yield return new WaitUntil(() => { return playtime >= float.Parse(interval.Split('|')[2 + i]); });
            }
        }
        public void OnIosComfirmLuYin()
        {
            EnterLuYin();
        }
        /// <summary>
        /// Applies the same pause, restart or resume toggle as Btn_Play, then again when the popup
        /// closes. A playing recitation is therefore paused while the popup shows and resumed once
        /// it is dismissed.
        /// </summary>
        public void OnIosCancelLuYin()
        {
            if (audioSource.isPlaying)
            {
                audioSource.Pause();
            }
            else if (audioSource.time == 0)
            {
                StartCoroutine(TangShiLingDu());
            }
            else
            {
                audioSource.Play();
            }
            GlobalData.Instance.popTip.Show("同意权限后才能开启录音！", PopType.POPTYPE_RIGTH_CLOSE, null, () =>
            {
                if (audioSource.isPlaying)
                {
                    audioSource.Pause();
                }
                else if (audioSource.time == 0)
                {
                    StartCoroutine(TangShiLingDu());
                }
                else
                {
                    audioSource.Play();
                }
            });
        }
        /// <summary>
        /// 进入录音
        /// </summary>
        public void EnterLuYin()
        {
            // Recording is not offered on web or TV. The popup pauses a playing recitation and
            // resumes it on close, and TV focus frames stay hidden until then.
            if (IsWeb || IsTv)
            {
                if (audioSource.isPlaying)
                {
                    audioSource.Pause();
                }
                else if (audioSource.time == 0)
                {
                    StartCoroutine(TangShiLingDu());
                }
                else
                {
                    audioSource.Play();
                }
                HideAllFarme();
                GlobalData.Instance.popTip.Show("请到移动设备上进行！", PopType.POPTYPE_RIGTH_CLOSE, null,()=> 
                {
                    if (audioSource.isPlaying)
                    {
                        audioSource.Pause();
                    }
                    else if (audioSource.time == 0)
                    {
                        StartCoroutine(TangShiLingDu());
                    }
                    else
                    {
                        audioSource.Play();
                    }
                    ShowAllFarme();
                });
                return;
            }
            //是否需要 头像
            if (string.IsNullOrEmpty(GlobalData.Face))
            {
                GlobalData.Instance.popTip.Show("为了给小朋友们一个干净和真实的交流空间，只有上传真实头像的小朋友才可以录音上传，感谢您的理解和支持！",PopType.POPTYPE_CONFIRM_CANCEL,()=> 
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
        /// <summary>
        /// Stops the recitation and its timeline first, so the recording page does not compete for
        /// audio, then hands it the poem data.
        /// </summary>
        public void EnterLuYinUI()
        {
            ShiScrollInit();

            LuYin l = GlobalData.Instance.gameObject.AddComponent<LuYin>();
            l.jd = jd;
        }
        public void OnIosComfirmCamera()
        {
            EnterCameraUI();
        }
        public void OnIosCancelCamera()
        {
            GlobalData.Instance.popTip.Show("同意权限后才能开启相机页面！", PopType.POPTYPE_RIGTH_CLOSE);
        }
        /// <summary>
        /// 录音权限结果
        /// </summary>
        public void SetRecodePermission(string isopenrecodepermission)
        {
            // Only "0" enters recording; any other value offers to open the permission settings.
            if(isopenrecodepermission == "0")
            {
                EnterLuYinUI();
            }
            else
            {
                GlobalData.Instance.popTip.Show("需要开启麦克风权限才能进行录音，是否前往权限设置！", PopType.POPTYPE_CONFIRM_CANCEL,()=> 
                {
                    GlobalData.Instance.GoToDetailIntent();
                });
            }
        }
        /// <summary>
        /// Shows a popup on TV, web or the "bbk" platform. Windows players and the macOS editor
        /// open CameraUI directly. Android and iPhone go through a JiaZhangQueRen confirmation
        /// first: Android then sends the camera permission request, while iPhone opens CameraUI.
        /// Other platforms do nothing.
        /// </summary>
        private void EnterCameraUI()
        {
            AudioManager.AudioManagerDispose();
            PlayClickSound();
            if (IsTv || IsWeb || GlobalData.Platform == "bbk")
            {
                GlobalData.Instance.popTip.Show("请在移动设备上进行！", PopType.POPTYPE_CONFIRM, null, () => { });
                return;
            }
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                GlobalData.Instance.gameObject.AddComponent<CameraUI>();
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
        /// <summary>
        /// Character taps are matched by their "Zi" prefix. Every other sender is matched by its
        /// exact name, and unknown names fall through without effect.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string _guiName = (e.sender as GObject).name;
            Debug.Log(_guiName);
            // Assumes every sender name has at least two characters, since Substring(0, 2) is
            // applied to every click.
            if (_guiName.Substring(0, 2) == "Zi")
            {
                // Keeps only digits and dots, e.g. "Zi123" becomes 123, which rebuilds the key
                // "Zi123" used when the clip was queued.
                int id = int.Parse(Regex.Replace(_guiName, @"[^0-9.]+", ""));

                //是否正在语音播放
                if (loader.GetIsRuning())
                {
                    return;
                }
                if (audioSource.isPlaying)
                {
                    return;
                }
                AudioManager._AudioSource_AudioEffectB.clip = loader.GetAudio("Zi" + id);
                AudioManager._AudioSource_AudioEffectB.Play();
                return;
            }
            switch (_guiName)
            {
                case "Btn_Play":
                    {
                        // Three states: a playing recitation pauses; a source at time 0 rewinds
                        // the line list and restarts the whole timeline; otherwise a paused
                        // recitation resumes.
                        if (audioSource.isPlaying)
                        {
                            audioSource.Pause();
                            return;
                        }
                        if (audioSource.time == 0)
                        {
                            List_Shi.ScrollToView(0);
                            StartCoroutine(TangShiLingDu());
                        }
                        else
                        {
                            audioSource.Play();
                        }
                        break;
                    }
                case "Btn_Return":
                    {
                        // Clearing audioSource makes Update return early while the view is being
                        // disposed.
                        audioSource = null;
                        zuid = -1;
                        isReturnClick = true;
                        Dispose(false);
                        break;
                    }

                //录音
                case "Btn_PostLuYin":
                    {                       
                        if(IsTv)
                        {
                            HideAllFarme();
                            GlobalData.Instance.popTip.Show("请到移动设备上进行！", PopType.POPTYPE_CONFIRM,()=> 
                            {
                                ShowAllFarme();
                            });
                            return;
                        }
                        // Recording permission is requested natively on iPhone and Android; every
                        // other platform gets a popup.
                        if(Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            GlobalData.CallIosLuYin();
                        }
                        else if (Application.platform == RuntimePlatform.Android)
                        {
                            GlobalData.SendRecodePremissisonsRequset();
                        }
                        else
                        {
                            GlobalData.Instance.popTip.Show("请到移动设备上进行！", PopType.POPTYPE_RIGTH_CLOSE);
                        }
                        break;
                    }

                //加载我的上传
                case "Btn_MyWork":
                    {
                        PlayClickSound();
                        contentPane.visible = false;
                        // Every sub-page button stops the recitation and hides this page before
                        // adding the sub-page component.
                        ShiScrollInit();
                        GlobalData.Instance.gameObject.AddComponent<MyTSWork>();
                        break;
                    }

                //加载他人作品
                case "Btn_OtherWork":
                    {
                        PlayClickSound();
                        HideAllFarme();
                        contentPane.visible = false;
                        ShiScrollInit();
                        OtherTSWork o = GlobalData.Instance.gameObject.AddComponent<OtherTSWork>();
                        o.zuid = zuid;
                        // The other-works page receives the poem id and its title text.
                        o.TSName = jd["Data"]["biaoti"].ValueAsString();
                        break;
                    }
                //加载视频学习
                case "Btn_Listen":
                    {
                        PlayClickSound();
                        HideAllFarme();
                        contentPane.visible = false;
                        ShiScrollInit();
                        TSLearnUI.jd = jd;
                        GlobalData.Instance.gameObject.AddComponent<TSLearnUI>();
                        break;
                    }
                //赏析
                case "Btn_ShangXi":
                    {
                        PlayClickSound();
                        HideAllFarme();
                        contentPane.visible = false;
                        ShiScrollInit();
                        TSIntroduce i = GlobalData.Instance.gameObject.AddComponent<TSIntroduce>();
                        i.jd = jd;
                        // On the web build the tsintroduce package is loaded from the server
                        // before the page is shown; failure disposes this view. Other builds show
                        // it at once.
                        if (IsWeb)
                        {
                            loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "tsintroduce.unity3d", "");
                            loader.StartLoad(() =>
                            {
                                UIPackage.AddPackage(loader.GetAssetBundle(GlobalData.WebServer + "tsintroduce.unity3d"));
                                i.ShowUI();
                                i.ShowShangXi();
                            }, () =>
                            {
                                Dispose(false);
                            }, true);
                        }
                        else
                        {
                            i.ShowUI();
                            i.ShowShangXi();
                        }
                        break;
                    }
                //注释
                case "Btn_ZhuShi":
                    {
                        PlayClickSound();
                        HideAllFarme();
                        contentPane.visible = false;
                        ShiScrollInit();
                        TSIntroduce i = GlobalData.Instance.gameObject.AddComponent<TSIntroduce>();
                        i.jd = jd;
                        // Same flow as Btn_ShangXi, but this one opens the annotation section
                        // instead of the appreciation section.
                        if (IsWeb)
                        {
                            loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "tsintroduce.unity3d", "");
                            loader.StartLoad(() =>
                            {
                                UIPackage.AddPackage(loader.GetAssetBundle(GlobalData.WebServer + "tsintroduce.unity3d"));
                                i.ShowUI();
                                i.ShowZhuShi();
                            }, () =>
                            {
                                Dispose(false);
                            }, true);
                        }
                        else
                        {
                            i.ShowUI();
                            i.ShowZhuShi();
                        }
                        break;
                    }
            }
        }
        /// <summary>
        ///释放唐诗动画音效
        /// </summary>
        private void ShiScrollInit()
        {
            // Stops every coroutine on this component, which ends the highlight timeline and any
            // pending TV focus setup.
            StopAllCoroutines();
            //释放唐诗音效
            AudioManager.AudioManagerDispose();
            Btn_Play.selected = false;
            // Reset to -1 so the next TangShiLingDu starts from the author-to-first-line step.
            ShiScrollNum = -1;
        }
        /// <summary>
        /// 唐诗音效播放暂停
        /// </summary>
        private void PlayTangShi()
        {

            // A toggle: a stopped or paused source plays, a playing one pauses.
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
        /// 播放时间格式化
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private string ChangeTime(float time)
        {
            string h, m, s;
            // Hours are taken out first so M counts minutes within the hour. E.g. 125.7 gives H 0,
            // M 2, S 5 and the result "02:05"; 3725 gives H 1, M 2, S 5 and also "02:05", because
            // only minutes and seconds are returned.
            int H = (int)time / 3600;
            int M = (int)(time - H * 3600) / 60;
            int S = (int)(time - H * 3600) % 60;
            if (H < 10)
            {
                h = "0" + H;
            }
            else
            {
                h = H + "";
            }
            if (M < 10)
            {
                m = "0" + M;
            }
            else
            {
                m = M + "";
            }
            if (S < 10)
            {
                s = "0" + S;
            }
            else
            {
                s = S + "";
            }
            return m + ":" + s;
        }

        public override void Update()
        {
            base.Update();
            if (audioSource == null)
                return;
            if (audioSource.isPlaying)
            {
                // Drives the TangShiLingDu waits; time passes for the timeline only while the
                // recitation is audible.
                playtime += Time.deltaTime;
                // Fill ratio of the progress bar, e.g. 30 s into a 120 s clip gives 0.25, and the
                // ball is centred on the end of the filled part.
                Slider.scaleX = audioSource.time / audioSource.clip.length;
                ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
                Text_Time.text = ChangeTime(audioSource.time);
            }
            // A source at time 0, either not yet started or reset after finishing, resets the bar,
            // the button, the label and every line highlight.
            if (audioSource.time == 0)
            {
                // Guards against a frame after the content pane is gone, when the widgets below
                // can no longer be used.
                if (contentPane == null)
                    return;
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
        /// <summary>
        /// Expects a TangShiList component on GlobalData.Instance and shows that list page and its
        /// TV frames again when this view is destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            TangShiList t = GlobalData.Instance.GetComponent<TangShiList>();
            t.ShowAllFarme();
            t.contentPane.visible = true;
        }
    }
}
