/*
 * Plays one poem, chosen by the static zuid and the JSON record jd, and reveals its title and
 * lines as the audio goes on. Start queues the full recitation, the title clip and one clip per
 * line, plus the UI bundle on web. Screen touch stays off until loading ends, and then ShowUI
 * builds the screen or Dispose closes it. LingDu plays the full recitation and reveals lines on a
 * timer. It uses playtime, which Update advances only while audioSource plays. FollowDu instead
 * queues each clip through AudioManager and waits for its dictionary to empty. OnClick switches
 * between the two modes, opens the work, recording and camera screens, and saves TVChoiceBtnName
 * so focus returns to the same button.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;
using LitJson;

namespace dorronor
{
    public class TongYaoUI : FGUI
    {
        /// <summary>
        /// Index of the line being revealed; -1 means the title stage, before any line is shown.
        /// </summary>
        private int ShiScrollNum = -1;

        /// <summary>当前诗,内部使用记录数字</summary>
        public static int zuid;
        private string biaoti;
        /// <summary>诗数据</summary>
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
        /// '|'-separated seconds: entry 0 is how long the title stays, entry i+1 how long line i
        /// stays; "2|3.5|4" for two lines shows the title 2 s, line one 3.5 s and line two 4 s of
        /// played audio.
        /// </summary>
        private string interval;
        /// <summary>音频控制</summary>
        private float playtime;
        /// <summary>跟读</summary>
        public bool isFollow = false;
        /// <summary>是否停止跟读</summary>
        private bool isFollowStop;
        /// <summary>电视轮循选择按钮</summary>
        public static string TVChoiceBtnName;
        public void Start()
        {
            // Blocks all FairyGUI input until one of the load callbacks below turns it back on.
            GRoot.inst.touchable = false;
            // Uses the fourth AudioSource on the AudioMananger object; the clip is cleared so
            // Update returns early until LingDu assigns one.
            audioSource = GameObject.Find("AudioMananger").GetComponents<AudioSource>()[3];
            audioSource.clip = null;
            if (IsWeb)
            {
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid, false, "", "");
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_bt.mp3", "TSBT" + zuid + "_bt", false, "", "");
                
            }
            else
            {
                if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
                {
                    loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid, false, "", "");
                    loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + "_bt.mp3", "TSBT" + zuid + "_bt", false, "", "");
                }
                else
                {
                    loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + ".mp3", "TSAll" + zuid, false, "", "");
                    loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + "_bt.mp3", "TSBT" + zuid + "_bt", false, "", "");
                }
            
            }
            // One clip per line, counted by splitting ju1 on '$': "a$b$c" queues _1, _2 and _3;
            // ShowUI, LingDu and FollowDu use the same split, so their counts agree.
            for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
            {
                if (IsWeb)
                {
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3", "TSJu" + zuid + "_" + (i + 1), false, "", "");
                }
                else
                {
                    if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
                    {
                        loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3", "TSJu" + zuid + "_" + (i + 1), false, "", "");
                    }
                    else
                    {
                        loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/tangshi/mp3/" + zuid + "_" + (i + 1) + ".mp3", "TSJu" + zuid + "_" + (i + 1), false, "", "");
                    }
                    
                }
            }
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer+ "tongyaoui.unity3d", "", false,"","");
                // Success turns touch back on, registers the package from the downloaded bundle
                // and builds the screen; failure turns touch back on and closes the component.
                loader.StartLoad(() =>
                {
                    GRoot.inst.touchable = true;
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "tongyaoui.unity3d",false));
                    ShowUI();
                }, () =>
                {
                    GRoot.inst.touchable = true;
                    Dispose(false);
                },false);
            }
            else
            {
                // Locally the package is added before loading, and only the audio goes through the
                // loader.
                AddGuiResByLocal("tongyaoui");
                loader.StartLoad(() =>
                {
                    GRoot.inst.touchable = true;
                    ShowUI();
                }, () =>
                {
                    GRoot.inst.touchable = true;
                    Dispose(false);
                },false);
            }
        }

        private void ShowUI()
        {
            AddGuiToScreen("TongYaoUI", "TongYaoUI");
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick); 
            contentPane.GetChild("Btn_MyWork").onClick.Add(OnClick);
            contentPane.GetChild("Btn_OtherWork").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Try").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Listen").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Play").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Follow").onClick.Add(OnClick);
            List_Title = contentPane.GetChild("List_Title").asList;
            // Items return to the pool so both lists are rebuilt from jd each time.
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
            for (int i = 0; i < biaoti.Length; i++)
            {
                // One list item per title character.
                List_Title.AddItemFromPool().asCom.GetChild("Text_Zi").asTextField.text = biaoti.ToCharArray()[i] + "";
            }
            string ju1 = jd["Data"]["ju1"].ValueAsString();
            string ju1_py = jd["Data"]["ju1_py"].ValueAsString();
            int time = -1;
            for (int i = 0; i < ju1.Split('$').Length; i++)
            {
                Debug.Log(ju1.Split('$')[i]);
                GComponent com = List_Shi.AddItemFromPool().asCom;
                com.GetChild("List_Line").asList.RemoveChildrenToPool();
                string strline = ju1.Split('$')[i];
                // Spaces are removed first, so every item of List_Line holds one non-space
                // character.
                strline = strline.Replace(" ", "");
                for (int j = 0; j < strline.ToCharArray().Length; j++)
                {
                    if(j < strline.ToCharArray().Length)
                    {
                        time+=1;
                    }
                    // A negative gap packs the characters of a line closer together.
                    com.GetChild("List_Line").asList.columnGap = -15;
                    com.GetChild("List_Line").asList.AddItemFromPool().asCom.GetChild("Text_Zi").asTextField.text = strline.ToCharArray()[j] + "";
                }
            }

            // Recitation starts as soon as the screen is built; focus frames follow 0.1 s later.
            StartCoroutine(LingDu());
            Invoke("AddTVFarme", 0.1f);
        }

        /// <summary>给电视添加焦点框</summary>
        private void AddTVFarme()
        {
            AddFarme(contentPane.GetChild("Btn_OtherWork"),false,0,0);
            AddFarme(contentPane.GetChild("Btn_Return"), false,0,0);
            AddFarme(contentPane.GetChild("Btn_MyWork"), false,0,0);
            AddFarme(contentPane.GetChild("Btn_Play"), false,0,0);
            AddFarme(contentPane.GetChild("Btn_Try"), false,0,0);
            AddFarme(contentPane.GetChild("Btn_Listen"), false,0,0);
            AddFarme(contentPane.GetChild("Btn_Follow"), false,0,0);
            // Refocuses the button that last opened a sub-screen; with none saved, focus goes to
            // Btn_OtherWork.
            if (!string.IsNullOrEmpty(TVChoiceBtnName))
            {
                ShowFarme(contentPane.GetChild(TVChoiceBtnName));
            }else
            {
                ShowFarme(contentPane.GetChild("Btn_OtherWork"));
            }
        }

        /// <summary>逐渐朗读</summary>
        public IEnumerator LingDu()
        {
            // Re-enables Btn_Play, which FollowDu greys out.
            Btn_Play.grayed = false;
            Btn_Play.touchable = true;
            playtime = 0;
            ShiScrollNum = -1;

            // The key matches the one queued in Start for the full recitation.
            audioSource.clip = loader.GetAudio("TSAll" + zuid, false);
            AudioManager.AudioManagerDispose();
            // PlayZuoPin toggles, so the clip starts only when audioSource is not already playing.
            PlayZuoPin();

            Btn_Play.selected = true;

            //开始先隐藏文本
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
            // Waits until the first interval value of audio has actually played.
            yield return new WaitUntil(() => playtime >= float.Parse(interval.Split('|')[0]));
            // Each step resets playtime, hides the previous item (the title at step 0, otherwise
            // the line before), scrolls, shows the current line and waits for its own interval
            // value.
            for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
            {
                playtime = 0;
                ShiScrollNum += 1;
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
                // Scrolls two lines ahead when they exist so upcoming lines are in view; with 4
                // lines at step 1, 4 > 3 scrolls to item 3, and at step 3 it scrolls to item 3
                // itself.
                if (List_Shi.numChildren > ShiScrollNum + 2)
                    List_Shi.ScrollToView(ShiScrollNum + 2);
                else if (List_Shi.numChildren > ShiScrollNum + 1)
                    List_Shi.ScrollToView(ShiScrollNum + 1);
                else
                    List_Shi.ScrollToView(ShiScrollNum);
                List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = true;
                // interval needs at least one entry more than there are lines, each readable by
                // float.Parse in the current culture.
                yield return new WaitUntil(() => playtime >= float.Parse(interval.Split('|')[1 + i]));
            }
        }

        /// <summary>跟读</summary>
        public IEnumerator FollowDu()
        {
            // Clears the progress bar and disables Btn_Play, since follow mode plays through
            // AudioManager, not audioSource.
            Slider.scaleX = 0f;
            ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
            Btn_Play.selected = false;
            Btn_Play.grayed = true;
            Btn_Play.touchable = false;
            //暂停按钮状态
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

            // The title clip is queued with no delay; its callback shows the title, and the
            // callback given to Play_AudioEffectBDic hides it again and disposes AudioManager.
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("TSBT" + zuid + "_bt", false), 0, () =>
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
            // Line playback starts only once AudioManager's dictionary is empty; the first line is
            // then delayed by the title clip's length.
            yield return new WaitUntil(() => AudioManager._AudioEffectBDic.Count == 0);
            float dealyTime = loader.GetAudio("TSBT" + zuid + "_bt", false).length;
            for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
            {
                Debug.Log(AudioManager._AudioEffectBDic.Count);
                // The callback moves ShiScrollNum to this line and sets dealyTime to this line
                // clip's length plus 1 s, which the next queued line uses; a 3.2 s clip delays the
                // next line by 4.2 s.
                AudioManager.AddAudioEffectBAudio(loader.GetAudio("TSJu" + zuid + "_" + (i + 1), false),dealyTime,()=>
                {
                    ShiScrollNum += 1;
                    dealyTime = loader.GetAudio("TSJu" + zuid + "_" + (ShiScrollNum + 1), false).length + 1;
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
                        List_Shi.ScrollToView(ShiScrollNum + 2);
                    else if (List_Shi.numChildren > ShiScrollNum + 1)
                        List_Shi.ScrollToView(ShiScrollNum + 1);
                    else
                        List_Shi.ScrollToView(ShiScrollNum);
                });

                AudioManager.Play_AudioEffectBDic(() =>
                {
                    List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = false;
                    AudioManager.AudioManagerDispose();
                });
                // The next line is queued only after the dictionary empties, so lines play one at
                // a time.
                yield return new WaitUntil(() => AudioManager._AudioEffectBDic.Count == 0);
            }
        }

        /// <summary>播放唐诗配乐</summary>
        private void PlayZuoPin()
        {
            // Toggles: plays when stopped or paused, pauses when playing.
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
            else
            {
                audioSource.Pause();
            }
        }
        #region 判断是否有权限打开录音
        /// <summary>
        /// Puts playback state back to its starting values before Btn_Listen or Btn_Follow starts a
        /// mode.
        /// </summary>
        private void ShiScrollInit()
        {
            AudioManager.AudioManagerDispose();
            AudioManager.AudioEffectVolumns = 1;
            Btn_Play.selected = false;
            ShiScrollNum = -1;
        }
        /// <summary>
        /// Public callbacks for the recording and camera confirm or cancel results; cancelling only
        /// shows a notice.
        /// </summary>
        public void OnIosComfirmLuYin()
        {
            EnterLuYin();
        }
        public void OnIosCancelLuYin()
        {
            GlobalData.Instance.popTip.Show("同意权限后才能开启录音！", PopType.POPTYPE_RIGTH_CLOSE);
        }
        /// <summary>
        /// Web and TV only get a notice, with focus frames hidden until it closes; without
        /// GlobalData.Face the user is asked for a photo first, through the native camera call on
        /// iPhone and EnterCameraUI elsewhere.
        /// </summary>
        private void EnterLuYin()
        {
            if(IsWeb|| IsTv)
            {
                HideAllFarme();
                GlobalData.Instance.popTip.Show("请到移动设备上进行！", PopType.POPTYPE_RIGTH_CLOSE, null, () => { ShowAllFarme(); });
            }
            else
            {
                if (string.IsNullOrEmpty(GlobalData.Face))
                {
                    GlobalData.Instance.popTip.Show("为了给小朋友们一个干净和真实的交流空间，只有上传真实头像的小朋友才可以录音上传，感谢您的理解和支持！", PopType.POPTYPE_CONFIRM_CANCEL, () => {
                        if (Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            GlobalData.CallIosCamera();
                        }
                        else
                        {
                            EnterCameraUI();
                        }
                    });
                }
                else
                {
                    EnterLuYinUI();
                }
            }
        }
        /// <summary>
        /// "0" opens the recording screen; any other value offers to open the permission settings.
        /// </summary>
        public void SetRecodePermission(string isopenrecodepermission)
        {
            if (isopenrecodepermission == "0") {
                EnterLuYinUI();
    }else {
                GlobalData.Instance.popTip.Show("需要开启麦克风权限才能进行录音，是否前往权限设置！", PopType.POPTYPE_CONFIRM_CANCEL, () => { GlobalData.Instance.GoToDetailIntent(); });
            }
        }
/// <summary>
/// Stops all audio and coroutines here before adding LeYuanLuYin with the same poem data.
/// </summary>
public void EnterLuYinUI()
        {
            AudioManager.AudioManagerDispose();
            StopAllCoroutines();
            GlobalData.Instance.gameObject.AddComponent<LeYuanLuYin>().jd = jd;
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
        /// TV, web and the "bbk" platform get a notice; editors open CameraUI directly; Android and
        /// iPhone first show JiaZhangQueRen, whose confirm action requests camera permission or
        /// opens CameraUI.
        /// </summary>
        private void EnterCameraUI()
        {
            AudioManager.AudioManagerDispose();
            PlayClickSound();
            if(IsTv || IsWeb || GlobalData.Platform == "bbk")
            {
                GlobalData.Instance.popTip.Show("请在移动设备上进行！", PopType.POPTYPE_CONFIRM, null, () => { return; });
            }else{
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                {
                    GlobalData.Instance.gameObject.AddComponent<CameraUI>();
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>().ConfirmAction = () => {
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
        #endregion

        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            // Every click resets the effect volume to 1 before the button is handled.
            AudioManager.AudioEffectVolumns = 1;
            switch (name)
            {
                case "Btn_Return":
                    // Cleared so the next instance of this screen focuses the default button.
                    TVChoiceBtnName = "";
                    AudioManager.AudioManagerDispose();
                    StopAllCoroutines();
                    PlayExitSound();
                    Dispose(false);
                    break;
                case "Btn_MyWork":
                    {
                        TVChoiceBtnName = "Btn_MyWork";
                        AudioManager.AudioManagerDispose();
                        PlayClickSound();
                        StopAllCoroutines();
                        HideAllFarme();
                        // This panel and its frames are hidden, not disposed; the button name is
                        // saved for AddTVFarme.
                        contentPane.visible = false;
                        GlobalData.Instance.gameObject.AddComponent<MyTongYaoWork>();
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
                        OtherWrokTongYao com = GlobalData.Instance.gameObject.AddComponent<OtherWrokTongYao>();
                        com.zuid = zuid;
                        com.BTName = biaoti;
                    }
                    break;
                case "Btn_Try":
                    // On TV only a notice appears; iPhone calls native recording; other platforms
                    // send a permission request through GlobalData.
                    if (IsTv)
                    {
                        HideAllFarme();
                        GlobalData.Instance.popTip.Show("请到移动设备上进行！", PopType.POPTYPE_CONFIRM, () => { ShowAllFarme(); });
                    }
                    else
                    {
                        if(Application.platform == RuntimePlatform.IPhonePlayer)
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
                    // CancelInvoke drops every pending Invoke on this component, including
                    // AddTVFarme if it has not run yet.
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
                    // Pauses when playing; at time 0 (not started, or back at the start) LingDu
                    // restarts from the title; otherwise the paused clip resumes unless
                    // isFollowStop is set.
                    if (audioSource.isPlaying)
                    {
                        audioSource.Pause();
                    }
                    else
                    {
                        if(audioSource.time == 0)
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
                default:
                    break;
            }
        }

        /// <summary>转换播放时间格式</summary>
        private string ChangeTime(float time)
        {
            // Whole seconds split into parts; 75.4 gives minute 1 and second 15, so "01:15"; only
            // minutes and seconds are returned, so 3725 s shows "02:05".
            int hour = (Int32)time / 3600;//秒转小时
            int minute = (Int32)(time - hour * 3600) / 60;//剩余秒转分钟
            int second = (Int32)(time - hour * 3600) % 60;//剩余秒
            string strhour, strminute, strsecond;
            if (hour < 10)
                strhour = "0" + hour;
            else
                strhour = hour + "";
            if (minute < 10)
                strminute = "0" + minute;
            else
                strminute = minute + "";
            if (second < 10)
                strsecond = "0" + second;
            else
                strsecond = second + "";
            return strminute + ":" + strsecond;
        }
        #region 用来刷新时间UI
        public override void Update()
        {
            base.Update();
            // Nothing is updated until LingDu assigns a clip.
            if (audioSource.clip == null) return;
            if (audioSource.isPlaying)
            {
                // Progress is audio time over clip length; 30 s of a 120 s clip gives scale 0.25,
                // and the ball is centred on the fill's right edge.
                playtime += Time.deltaTime;
                Slider.scaleX = audioSource.time / audioSource.clip.length;
                ScrollBall.x = Slider.width * Slider.scaleX-ScrollBall.width/2;
                Text_Time.text = ChangeTime(audioSource.time);
            }
            else
            {
                if (!isFollow)
                {
                    // A paused clip keeps a non-zero time, so only a clip at its start resets the
                    // view; follow mode is skipped because its audio does not use audioSource.
                    if (audioSource.time == 0)
                    {
                        // Guards against resetting widgets before ShowUI has built the screen.
                        if (contentPane == null) return;
                        List_Shi.ScrollToView(0);
                        audioSource.time = 0;
                        Slider.scaleX = 0f;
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
        #endregion

        public override void OnDestroy()
        {
            base.OnDestroy();
            // GlobalData.Instance must carry a HappySquareUI component; its frames and panel are
            // shown again when this screen closes.
            GlobalData.Instance.GetComponent<HappySquareUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<HappySquareUI>().contentPane.visible = true;
        }
    }
}
