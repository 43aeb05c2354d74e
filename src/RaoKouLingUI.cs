/*
 * Shows a recitation screen for the piece identified by the static zuid and jd: Start queues a
 * full recording, a title recording and one recording per '$'-separated line of ju1, then loads
 * the UI package and ShowUI builds one title item per character and one row per line. LingDu plays
 * the full recording through audioSource and moves a highlight from the title through each line as
 * playtime, which Update advances only while that source plays, passes the '|'-separated interval
 * thresholds. FollowDu instead queues the title and per-line clips through AudioManager and waits
 * for its dictionary to empty before each next line. OnClick switches between these modes and
 * opens the recording, camera and works screens, and OnDestroy re-shows HappySquareUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using UnityEngine.UI;
using System.Linq;
using LitJson;

namespace dorronor
{
    /// <summary>
    /// zuid and jd are read in Start, so the caller has to set both before this component's Start
    /// runs.
    /// </summary>
    public class RaoKouLingUI : FGUI
    {
        /// <summary>
        /// List_Title gets one item per character of biaoti and List_Shi one item per '$'-separated
        /// line of ju1; ShowUI fills both.
        /// </summary>
        GList List_Title, List_Shi;
        GButton Btn_Play;
        /// <summary>
        /// Slider is stretched with scaleX from 0 to 1 as a progress bar, and ScrollBall is centred
        /// on its right edge.
        /// </summary>
        GLoader Sliderbg, Slider;
        GImage ScrollBall;
        /// <summary>
        /// The fourth AudioSource on the object named "AudioMananger"; it carries only the full
        /// recording used in LingDu mode.
        /// </summary>
        AudioSource audioSource;
        GTextField Text_Time;
        string biaoti;
        public static int zuid;
        public static JsonData jd;
        /// <summary>
        /// Index of the highlighted line in List_Shi; -1 means the title stage, before any line is
        /// highlighted.
        /// </summary>
        int ShiScrollNum = -1;
        string interval;
        /// <summary>
        /// Playing seconds since the current highlight stage began; Update adds to it only while
        /// audioSource plays, so pausing also freezes the highlight sequence.
        /// </summary>
        float playtime;
        /// <summary>
        /// When true, Update skips its stopped-at-zero reset, which would otherwise clear
        /// FollowDu's highlights.
        /// </summary>
        public bool isFollow;
        /// <summary>
        /// When true, Btn_Play will not resume a partly played full recording.
        /// </summary>
        bool isFollowStop;
        /// <summary>
        /// Static, so it survives this screen: the button that last opened a works screen gets the
        /// focus frame on the next open; Return clears it.
        /// </summary>
        public static string TVChoiceBtnName;
        public void Start()
        {
            // Touch stays off while assets load; both the success and failure callbacks turn it
            // back on.
            GRoot.inst.touchable = false;
            audioSource = GameObject.Find("AudioMananger").GetComponents<AudioSource>()[3];
            // With no clip, Update returns early until LingDu assigns the full recording.
            audioSource.clip = null;
            if(IsWeb)
            {
                // The keys given here are what GetAudio looks up later, so file names and keys
                // must stay in step.
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid);
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_bt.mp3", "TSBT" + zuid+"_bt");
            }
            else
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
                {
                    loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid);
                    loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + "_bt.mp3", "TSBT" + zuid + "_bt");
                }
                else
                {
                    loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid);
                    loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + "_bt.mp3", "TSBT" + zuid + "_bt");
                }
            }
            // One clip per line, numbered from 1: a ju1 of "a$b$c" queues zuid_1 to zuid_3 under
            // keys TSJu{zuid}_1 to TSJu{zuid}_3.
            int juNum= jd["Data"]["ju1"].ValueAsString().Split('$').Length;
            for (int i = 0; i < juNum; i++)
            {
                if (IsWeb)
                {
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid+"_"+ (i + 1) + ".mp3", "TSJu" + zuid + "_" + (i + 1));
                }
                else
                {
                    if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
                    {
                        loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3", "TSJu" + zuid + "_" + (i + 1));
                    }
                    else
                    {
                        loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3", "TSJu" + zuid + "_" + (i + 1));
                    }
                }

            }
            if(IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "raokoulingui.unity3d");
                // On success the UI package from the loaded bundle is registered before ShowUI
                // needs it; on failure the screen disposes itself.
                loader.StartLoad(()=>{
                    GRoot.inst.touchable = true;
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "raokoulingui.unity3d"));
                    ShowUI();
                }, ()=>{
                    GRoot.inst.touchable = true;
                    Dispose();
                });
            }
            else
            {
                // Locally the UI package is added before loading starts, so ShowUI only waits for
                // the audio.
                AddGuiResByLocal("raokoulingui");
                loader.StartLoad(()=>{
                    GRoot.inst.touchable = true;
                    ShowUI();
                }, ()=>{
                    GRoot.inst.touchable = true;
                    Dispose();
                });
            }

           
        }

        void ShowUI()
        {
            // Must come first: every GetChild call below reads contentPane, which this creates.
            AddGuiToScreen("RaoKouLingUI", "RaoKouLingUI");
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_MyWork").onClick.Add(OnClick);
            contentPane.GetChild("Btn_OtherWork").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Try").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Listen").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Play").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Follow").onClick.Add(OnClick);
            List_Title = contentPane.GetChild("List_Title").asList;
            // Emptying to the pool leaves the lists holding only the items generated from jd.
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

            // One title item per character: a four-character biaoti gives four items in
            // List_Title.
            for (int i = 0; i < biaoti.Length; i++)
            {
                GComponent Comp = List_Title.AddItemFromPool().asCom;
                Comp.GetChild("Text_Zi").asTextField.text = biaoti.ToCharArray()[i].ToString();
            }
            string juStr = jd["Data"]["ju1"].ValueAsString();
            string pinyinStr = jd["Data"]["ju1_py"].ValueAsString();
            int number = -1;
            // Each line becomes a List_Shi row whose nested List_Line holds one item per
            // character; spaces are stripped first so they produce no items, and the negative
            // column gap packs the characters closer.
            for (int i = 0; i < juStr.Split('$').Length; i++)
            {
                Debug.Log(juStr.Split('$')[i]);
                GComponent Comp = List_Shi.AddItemFromPool().asCom;
                Comp.GetChild("List_Line").asList.RemoveChildrenToPool();
                string temp = juStr.Split('$')[i];
                temp = temp.Replace(" ", "");
                for (int j = 0; j < temp.ToCharArray().Length; j++)
                {
                    if (j < temp.ToCharArray().Length)
                    {
                        number++;
                    }
                    GList tempList = Comp.GetChild("List_Line").asList;
                    Comp.GetChild("List_Line").asList.columnGap = -15;
					tempList.AddItemFromPool().asCom.GetChild("Text_Zi").asTextField.text = temp.ToCharArray()[j].ToString();
                }
            }
            // Playback starts right away in auto mode; the focus frames are added 0.1 s later
            // through Invoke, which finds AddTVFarme by its name string, so a rename must update
            // that string too.
            StartCoroutine(LingDu());
            Invoke("AddTVFarme", 0.1f);
        }
        void AddTVFarme()
        {
            // All seven buttons get frames first, then the remembered button is focused, or
            // Btn_OtherWork when none is remembered.
            AddFarme(contentPane.GetChild("Btn_OtherWork"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_MyWork"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Play"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Try"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Listen"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Follow"), false, 0, 0);
            if(!string.IsNullOrEmpty(TVChoiceBtnName))
            {
                ShowFarme(contentPane.GetChild(TVChoiceBtnName));
            }
            else
            {
                ShowFarme(contentPane.GetChild("Btn_OtherWork"));
            }

        }
        /// <summary>
        /// 自动跟读
        /// </summary>
        public IEnumerator LingDu()
        {
            // Btn_Play is enabled here because FollowDu greys it out.
            Btn_Play.grayed = false;
            Btn_Play.touchable = true;
            playtime = 0;
            ShiScrollNum = -1;
            // AudioManager is cleared so its clips do not overlap the full recording; PlayZuoPin
            // starts the recording only if it is not already playing.
            audioSource.clip = loader.GetAudio("TSAll" + zuid);
            AudioManager.AudioManagerDispose();
            PlayZuoPin();
            Btn_Play.selected = true;
            // All highlights are hidden first, then only the title highlight is shown for the
            // first interval.
            for (int j = 0; j < List_Title.numChildren; j++)
            {
                List_Title.GetChildAt(j).asCom.GetChild("Panel_Zi").visible = false;
            }
            for (int l = 0; l < List_Shi.numChildren; l++)
            {
                List_Shi.GetChildAt(l).asCom.GetChild("Panel_Line").visible = false;
            }
            for (int l = 0; l < List_Title.numChildren; l++)
            {
                List_Title.GetChildAt(l).asCom.GetChild("Panel_Zi").visible = true;
            }
            yield return new WaitUntil(() => playtime >= float.Parse(interval.Split('|')[0]));
            // Each line resets playtime, and its highlight replaces the title's (first line) or
            // the previous line's (later lines).
            for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
            {
                playtime = 0;
                ShiScrollNum++;
                if (ShiScrollNum == 0)
                {
                    for (int l = 0; l < List_Title.numChildren; l++)
                    {
                        List_Title.GetChildAt(l).asCom.GetChild("Panel_Zi").visible = false;
                    }
                }
                else if (ShiScrollNum > 0)
                {
                    List_Shi.GetChildAt(ShiScrollNum - 1).asCom.GetChild("Panel_Line").visible = false;
                }
                if (List_Shi.numChildren > ShiScrollNum + 2)
                {
                    List_Shi.ScrollToView(ShiScrollNum + 2);
				} else if(List_Shi.numChildren > ShiScrollNum + 1) {
					List_Shi.ScrollToView(ShiScrollNum + 1);
                } else
                {
                    List_Shi.ScrollToView(ShiScrollNum);
                }
                List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = true;
                // Waits out entry 1+i of interval before moving on; after the last line the
                // coroutine ends and Update handles the reset once the recording stops.
                yield return new WaitUntil(() => playtime >= float.Parse(interval.Split('|')[1 + i]));
            }
        }
        /// <summary>
        /// 跟读
        /// </summary>
        /// <returns></returns>
        public IEnumerator FollowDu()
        {
            // Resets the progress bar and disables Btn_Play, since this mode plays through
            // AudioManager and not audioSource.
            Slider.scaleX = 0;
            ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
            Btn_Play.selected = false;
            Btn_Play.grayed = true;
            Btn_Play.touchable = false;
            Text_Time.text = "00:00";
            ShiScrollNum = -1;

            AudioManager.AudioManagerDispose();
            Btn_Play.selected = true;
            for (int j = 0; j < List_Title.numChildren; j++)
            {
                List_Title.GetChildAt(j).asCom.GetChild("Panel_Zi").visible = false;
            }
            for (int l = 0; l < List_Shi.numChildren; l++)
            {
                List_Shi.GetChildAt(l).asCom.GetChild("Panel_Line").visible = false;
            }
            // The title clip is queued with no delay; the callback given with it shows the title
            // highlight.
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("TSBT" + zuid+"_bt"), 0, () => {
                for (int l = 0; l < List_Title.numChildren; l++)
                {
                    List_Title.GetChildAt(l).asCom.GetChild("Panel_Zi").visible = true;
                }
            });
            // The callback given to Play_AudioEffectBDic hides the title and clears AudioManager;
            // the wait below resumes once its dictionary is empty.
            AudioManager.Play_AudioEffectBDic(()=> {
                for (int l = 0; l < List_Title.numChildren; l++)
                {
                    List_Title.GetChildAt(l).asCom.GetChild("Panel_Zi").visible = false;
                }
                AudioManager.AudioManagerDispose();
                Debug.Log(AudioManager._AudioEffectBDic.Count);

            });
            yield return new WaitUntil(() => AudioManager._AudioEffectBDic.Count == 0);

            // The first line is queued with the title clip's length as its delay.
            float dealyTime = loader.GetAudio("TSBT" + zuid+"_bt").length;
            for (int j = 0; j < jd["Data"]["ju1"].ValueAsString().Split('$').Length; j++)
            {
                Debug.Log(AudioManager._AudioEffectBDic.Count);
                // The delay is passed by value at queue time, so line j+1 uses whatever dealyTime
                // line j's callback set.
                AudioManager.AddAudioEffectBAudio(loader.GetAudio("TSJu" + zuid + "_" + (j + 1)), dealyTime, () =>
                {
                    ShiScrollNum++;
                    dealyTime = loader.GetAudio("TSJu" + zuid + "_" + (ShiScrollNum + 1)).length + 1;
                    if (ShiScrollNum == 0)
                    {
                        for (int l = 0; l < List_Title.numChildren; l++)
                        {
                            List_Title.GetChildAt(l).asCom.GetChild("Panel_Zi").visible = false;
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
						List_Shi.ScrollToView(ShiScrollNum+1);
					}
					else
                    {
                        List_Shi.ScrollToView(ShiScrollNum);
                    }
                });

                // When this line finishes, its highlight is hidden and AudioManager is cleared.
                AudioManager.Play_AudioEffectBDic(() => {
                    List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = false;
                    AudioManager.AudioManagerDispose();

                });
                // Lines play one at a time: the next is queued only after the dictionary empties.
                yield return new WaitUntil(() => AudioManager._AudioEffectBDic.Count == 0);
            }
        }
        /// <summary>
        /// 开关作品声音
        /// </summary>
        private void PlayZuoPin()
        {
            // Toggles: starts the full recording when stopped, pauses it when playing.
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
        /// 释悟跟读状态
        /// </summary>
        private void ShiScrollInit()
        {
            // Clears queued effect audio, restores full volume and returns to the title stage,
            // before either mode restarts.
            AudioManager.AudioManagerDispose();
            AudioManager.AudioEffectVolumns = 1.0f;
            Btn_Play.selected = false;
            ShiScrollNum = -1;
        }
		/// <summary>
		/// Public entry that continues into EnterLuYin.
		/// </summary>
		public void OnIosComfirmLuYin() {
			EnterLuYin();
		}

		public void OnIosCancelLuYin() {
			GlobalData.Instance.popTip.Show("同意权限后才能开启录音！", PopType.POPTYPE_RIGTH_CLOSE);
		}

        /// <summary>
        /// 进入跟读
        /// </summary>
        private void EnterLuYin()
        {
            // Web and TV cannot record: focus frames are hidden while the tip shows and restored
            // by its close callback.
            if (IsWeb || IsTv)
            {
                HideAllFarme();
                GlobalData.Instance.popTip.Show("请到移动设备上进行！", PopType.POPTYPE_RIGTH_CLOSE, null, () =>
                {
                    ShowAllFarme();
                });
                return;
            }
            // With no GlobalData.Face the user is asked to take a photo first; on confirm iOS uses
            // the native camera and other platforms EnterCameraUI.
            if (string.IsNullOrEmpty(GlobalData.Face))
            {
                GlobalData.Instance.popTip.Show("为了给小朋友们一个干净和真实的交流空间，只有上传真实头像的小朋友才可以录音上传，感谢您的理解和支持！", PopType.POPTYPE_CONFIRM_CANCEL, () => {
					if (Application.platform == RuntimePlatform.IPhonePlayer) {
						GlobalData.CallIosCamera();
					} else {
						EnterCameraUI();
					}
				});
            }
            else
            {
                EnterLuYinUI();
            }
        }

		/// <summary>
		/// Only the string "0" proceeds to recording; any other value shows a prompt whose confirm
		/// opens the settings page.
		/// </summary>
		public void SetRecodePermission(string isopenrecodepermission) {
			if(isopenrecodepermission == "0") {
				EnterLuYinUI();
			} else {
                GlobalData.Instance.popTip.Show("需要开启麦克风权限才能进行录音，是否前往权限设置！", PopType.POPTYPE_CONFIRM_CANCEL,()=> GlobalData.Instance.GoToDetailIntent());
            }
		}

		public void EnterLuYinUI()
        {
            // Audio and coroutines stop before the recording screen is added with the same jd.
            AudioManager.AudioManagerDispose();
            StopAllCoroutines();
			GlobalData.Instance.gameObject.AddComponent<LeYuanLuYin>().jd = jd;
        }

		public void OnIosComfirmCamera() {
			EnterCameraUI();
		}

		public void OnIosCancelCamera() {
			GlobalData.Instance.popTip.Show("同意权限后才能开启相机页面！", PopType.POPTYPE_RIGTH_CLOSE);
		}

        /// <summary>
        /// 进入相机
        /// </summary>
        private void EnterCameraUI()
        {
            AudioManager.AudioManagerDispose();
            PlayClickSound();
            // TV, web and the "bbk" platform are refused; on other platforms without a branch
            // below nothing opens.
            if (IsTv || IsWeb || GlobalData.Platform == "bbk")
            {
                GlobalData.Instance.popTip.Show("请在移动设备上进行！", PopType.POPTYPE_CONFIRM, null, () => { });
            }
            else
            {
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                {
                    GlobalData.Instance.gameObject.AddComponent<CameraUI>();
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    // On Android a JiaZhangQueRen screen comes first, and its confirm sends the
                    // camera permission request.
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
        }
        private void OnClick(EventContext e)
        {
            // Buttons are told apart by GObject name, which must match the case labels; every
            // click also restores full effect volume.
            string btn = (e.sender as GObject).name;
            Debug.Log(btn);
            AudioManager.AudioEffectVolumns = 1.0f;
            switch (btn)
            {
                case "Btn_Return":
                    // Cleared so the next open focuses Btn_OtherWork by default.
                    TVChoiceBtnName = "";
                    AudioManager.AudioManagerDispose();
                    StopAllCoroutines();
                    PlayExitSound();
                    Dispose();
                    break;
                case "Btn_MyWork":
                    {
                        TVChoiceBtnName = "Btn_MyWork";
                        AudioManager.AudioManagerDispose();
                        PlayClickSound();
                        StopAllCoroutines();
                        HideAllFarme();
                        // The works screens hide this one rather than dispose it, so OnDestroy
                        // does not run and HappySquareUI stays hidden.
                        contentPane.visible = false;
                        MyRaoKouLingWork myworkui = GlobalData.Instance.gameObject.AddComponent<MyRaoKouLingWork>();
                    }
                    break;
                case "Btn_OtherWork":
                    {
                        TVChoiceBtnName = "Btn_OtherWork";
                        StopAllCoroutines();
                        AudioManager.AudioManagerDispose();
                        PlayClickSound();
                        HideAllFarme();
                        contentPane.visible = false;
                        // The works screen is given this piece's zuid and title.
                        OtherWrokRaoKouLing otherworkui = GlobalData.Instance.gameObject.AddComponent<OtherWrokRaoKouLing>();
                        otherworkui.zuid = zuid;
                        otherworkui.BTName = biaoti;
                    }
                    break;
                case "Btn_Try":
                    // TV gets a tip; iOS goes through the native recording call, other platforms
                    // request the recording permission.
                    if (IsTv == true)
                    {
                        HideAllFarme();
                        GlobalData.Instance.popTip.Show("请到移动设备上进行！", PopType.POPTYPE_CONFIRM, () =>
                            {
                                ShowAllFarme();
                            });
                    }
                    else
                    {
                        if (Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            GlobalData.CallIosLuYin();
                        }
                        else
                        {
                            GlobalData.SendRecodePremissisonsRequset();
                        }
                    }
                    break;
                case "Btn_Listen":
                    AudioManager.AudioManagerDispose();
                    // CancelInvoke also drops AddTVFarme if it is still pending; isFollow is set
                    // before the coroutine starts so Update behaves for the new mode.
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
                    if (audioSource.isPlaying == true)
                    {
                        audioSource.Pause();
                    }
                    else
                    {
                        // A zero time means stopped rather than paused, so the whole LingDu
                        // sequence restarts from the title.
                        if (audioSource.time == 0)
                        {
                            StopAllCoroutines();
                            StartCoroutine(LingDu());
                        }
                        else
                        {
                            if (!isFollowStop)
                            {
                                audioSource.Play();
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Returns "mm:ss" from whole seconds, with minutes taken after removing hours: 3725 s
        /// gives hour 1, min 2, sec 5 and returns "02:05".
        /// </summary>
        private string ChangeTime(float time)
        {
            string hourStr, minStr, secStr;

            int hour = (int)time / 3600;
            int min = ((int)time - hour * 3600) / 60;
            int sec = ((int)time - hour * 3600) % 60;

            if (hour < 10)
            {
                hourStr = "0" + hour;
            }
            else
            {
                hourStr = "" + hour;
            }

            if (min < 10)
            {
                minStr = "0" + min;
            }
            else
            {
                minStr = "" + min;
            }

            if (sec < 10)
            {
                secStr = "0" + sec;
            }
            else
            {
                secStr = "" + sec;
            }

            return minStr + ":" + secStr;
        }
        public override void Update()
        {
            base.Update();
            // Nothing to track until LingDu assigns the full recording.
            if (audioSource.clip == null)
            {
                return;
            }
            if (audioSource.isPlaying)
            {
                playtime += Time.deltaTime;
                // Progress is time over clip length: 30 s into a 120 s clip gives scaleX 0.25,
                // with the ball centred at a quarter of the bar.
                Slider.scaleX = audioSource.time / audioSource.clip.length;
                ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
                Text_Time.text = ChangeTime(audioSource.time);
            }
            else
            {
                // A paused clip keeps a non-zero time, so this reset runs only when the recording
                // stopped at time zero in auto mode, and it repeats every frame while that holds.
                if (!isFollow && audioSource.time == 0)//自动跟读完成停止
                {
                    // Guards the frames after the screen has been disposed.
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
                    for (int i = 0; i < List_Shi.numChildren; i++)
                    {
                        List_Shi.GetChildAt(i).asCom.GetChild("Panel_Line").visible = false;
                    }
                }
            }
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
			// Requires a HappySquareUI component on GlobalData.Instance; its frames and content
			// pane are shown again when this screen closes.
			GlobalData.Instance.GetComponent<HappySquareUI>().ShowAllFarme();
			GlobalData.Instance.GetComponent<HappySquareUI>().contentPane.visible = true;
        }
    }
}
