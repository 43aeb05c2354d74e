using FairyGUI;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace dorronor
{
    public class MainUI : FGUI
    {
        /// <summary>
        /// Static, so every MainUI instance shares one value. It holds 1 to 4 and is derived from
        /// GlobalData.LearnZuId in 90-id bands; OnClick, AddTVFarme, the arrow handlers and the
        /// list index (currentMapID - 1) all depend on it staying in that range.
        /// </summary>
        public static int currentMapID = 1;//当前地图id
        /// <summary>
        /// Number of map items built into List_Map outside TV mode, as Map1 to Map4; it matches the
        /// upper bound of 4 used for currentMapID and the arrow buttons.
        /// </summary>
        int StoryMapNum = 4;//学习地图数

        /// <summary>
        /// Public and rewritten by ShowUI, RefreshLearnState and ChangeState, each with the text
        /// "学习进度:n/360天".
        /// </summary>
        public GTextField Text_LearnProgress;
        GTextField Text_AgeAndName;
        GTextField Text_Zan;//赞
        GTextField Text_WXZan;//微信赞
        GLoader Loader_Head;//头像
        /// <summary>
        /// Parsed LearnWords response; a null "Data" with Code 0 marks every lesson as finished.
        /// Each time it is set it is also copied to GlobalData.LearnJson.
        /// </summary>
        public JsonData LearnJson = null;//学习内容
        /// <summary>
        /// Parsed GetNotice response; its "Data" array of objects with a "Title" string is what
        /// NoticeSrcoll cycles through.
        /// </summary>
        JsonData NoticeJson = null;//公告内容


        /// <summary>
        /// On TV it holds a single map item, so child 0 is the current map; elsewhere it holds four
        /// items, and child currentMapID - 1 is the current map.
        /// </summary>
        public GList List_Map;//地图列表
        /// <summary>
        /// Assigned near the end of ShowUI, after the arrow handlers that read it; those handlers
        /// only read it when clicked, by which point it is set.
        /// </summary>
        ScrollPane scrollPane;
        /// <summary>
        /// Reused for the settings, user-info and feedback responses, so its content depends on
        /// which request ran last.
        /// </summary>
        JsonData jd;

        SZPublicLoader sZPublicLoader;

        GTextField Text_Notice;//公告
        GComponent Com_DianDian;
        GComponent Com_Hua;
        /// <summary>
        /// The map component now on screen; AddTVFarme and its RayDoneAction look up the map's
        /// buttons through it, so it must be updated whenever the map changes.
        /// </summary>
        GComponent CurrentMainCom = null;//当前组件
        GComponent Com_StartMovie;
        GButton Btn_SaoSao;//扫码

        GButton Btn_XiaoGuo;
        GButton Btn_Last;//向左
        GButton Btn_Next;//向右
        /// <summary>
        /// Set by ChengJiuShow when the first-lesson animation plays; the Btn_LearnCenter case in
        /// OnClick clears it, hides the animation and calls InitMianClickEvent to wire the
        /// remaining buttons.
        /// </summary>
        bool isShowStartMovie = false;
        /// <summary>
        /// Seconds accumulated by Update while this component lives; ChangeTime turns it into
        /// minutes for the learning-time check.
        /// </summary>
        float learnTimes = 0;
        SZPublicLoader sZPublicLoade;

        /// <summary>
        /// Day of the month recorded by Start, ChangeState and on pause; OnApplicationPause
        /// compares it on resume to decide whether to reload.
        /// </summary>
        int day = -1;
        /// <summary>
        /// Index of the notice now shown; NoticeSrcoll advances it and wraps it back to 0.
        /// </summary>
        int noticeNum = 0;//公告循环播放 
        /// <summary>
        /// Entry point: queues four XmlCommand requests and the map1 start sound on the shared
        /// loader, then loads the UI assets and calls StartLoad once so everything arrives in one
        /// batch. On success ShowUI runs as a coroutine and reads each response by its key; on
        /// failure ResertGame reloads scene 0.
        /// </summary>
        public void Start()
        {

            // Re-enables input on the FairyGUI root before anything is shown.
            GRoot.inst.touchable = true;
            // ShowUI and ChangeState only ever set this flag to true, so it is cleared here before
            // the new lesson data is read.
            GlobalData.ZiAllLearnDone = false;
            day = DateTime.Today.Day;
            // Each XmlCommand call queues a request on the loader; the results are later read with
            // loader.GetString using the keys "LearnWords", "GetSetting", "GetNotice" and
            // "MyJiangZhang".
            XmlCommand.LearnWords(loader);
            XmlCommand.GetSetting(loader);
            XmlCommand.GetNotice(loader);
            XmlCommand.MyJiangZhang(loader);

            // Queued in this batch so ChengJiuShow can later play it with loader.GetAudio, using
            // the same full URL as the key.
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/map1_begin.mp3");
            // Web builds fetch the UI bundle from GlobalData.WebServer and register it from the
            // bundle; other builds register the local "buildphoneui" resources. Both add the
            // "MainUI" package first.
            if (IsWeb)
            {
                FairyGUI.UIPackage.AddPackage("MainUI");
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer+"buildphoneui.unity3d");
                loader.StartLoad(() =>
                {

                    // The bundle is looked up with the same URL string it was queued with, so the
                    // two strings must stay identical.
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "buildphoneui.unity3d"));
                    StartCoroutine(ShowUI());
                }, () =>
                {
                    // The failure callback reloads scene 0, so a failed first load restarts the
                    // app flow instead of leaving a half-built screen.
                    ResertGame();
                });
            }
            else
            {
                FairyGUI.UIPackage.AddPackage("MainUI");
                AddGuiResByLocal("buildphoneui");
                loader.StartLoad(() =>
                {

                    StartCoroutine(ShowUI());
                }, () =>
                {
                    ResertGame();
                });

            }

        }

        /// <summary>
        /// Drives the notice bar and calls itself again through tween callbacks or Invoke, forming
        /// an endless loop. With one notice, a text wider than its parent slides left by its own
        /// width over ceil(width * 0.01) seconds after a 2 second delay, then snaps back and
        /// repeats; a notice that fits is left still. Example: width 850 gives a 9 second slide.
        /// </summary>
        void NoticeSrcoll()
        {
            // A count of 0 also takes this branch; ShowUI has already read element 0 before the
            // first call, so the array needs at least one entry.
            if (NoticeJson["Data"].ValueAsArray().Count <= 1)
            {//如果只有一条，文字滚动
                if (Text_Notice.width > Text_Notice.parent.width)
                {
                    // TweenMoveX targets x = -width, which moves the whole text out past the left
                    // edge; the duration grows by one second per 100 pixels of text, rounded up.
                    GTweener gTweener = Text_Notice.TweenMoveX(-Text_Notice.width, Mathf.Ceil(Text_Notice.width * 0.01f));
                    gTweener.SetEase(EaseType.Linear);
                    gTweener.SetDelay(2);
                    // Resetting x to 0 before recursing starts the next pass from the left edge
                    // again.
                    gTweener.OnComplete(() =>
                    {
                        Text_Notice.x = 0;
                        NoticeSrcoll();
                    });
                }
            }
            else
            {//文字公告切换
                // The index moves before the text is set, so with three notices it goes 0, 1, 2,
                // 0. On the first call from ShowUI, which showed index 0, it moves straight to
                // index 1.
                if (noticeNum < NoticeJson["Data"].ValueAsArray().Count - 1)
                {
                    noticeNum++;
                }
                else
                {
                    noticeNum = 0;
                }
                // The new title is set before its width is checked, because the width below is
                // that of the new text.
                Text_Notice.text = NoticeJson["Data"].ValueAsArray()[noticeNum]["Title"].ValueAsString();
                // Long titles scroll with a 4 second delay and loop when the tween completes;
                // short ones stay for 6 seconds before the next switch.
                if (Text_Notice.width > Text_Notice.parent.width)
                {
                    GTweener gTweener = Text_Notice.TweenMoveX(-Text_Notice.width, Mathf.Ceil(Text_Notice.width * 0.01f));
                    gTweener.SetEase(EaseType.Linear);
                    gTweener.SetDelay(4);
                    gTweener.OnComplete(() =>
                    {
                        Text_Notice.x = 0;
                        NoticeSrcoll();
                    });
                }
                else
                {
                    // Invoke finds the method by its name as a string, so renaming NoticeSrcoll
                    // without changing this string stops the notice cycle.
                    Invoke("NoticeSrcoll", 6);
                }

            }

        }
        /// <summary>
        /// Runs every 600 seconds, scheduled by ShowUI. It requests LearnWords again and refreshes
        /// only GlobalData.LearnZuId and the progress label; it does not change the map, the other
        /// flags or LearnJson.
        /// </summary>
        void RefreshLearnState()
        {
            Debug.Log("定时刷新刷新学习状态");
            XmlCommand.LearnWords(loader);
            // The two false arguments differ from the (false, true) used by most other StartLoad
            // calls in this class.
            loader.StartLoad(() =>
             {
                 JsonData jsonData = JsonMapper.ToObject(loader.GetString("LearnWords"));
                 // A null "Data" leaves the label as it was, which is the case when every lesson
                 // is finished.
                 if (jsonData["Data"] == null) return;
                 GlobalData.LearnZuId = jsonData["Data"]["ZuId"].ValueAsInt();
                 // Ids 501 to 590 and 901 and above are shifted onto the 181 to 270 and 271 to 360
                 // bands. Example: 505 becomes 185 and 905 becomes 275; ids outside these ranges
                 // are used unchanged.
                 if (GlobalData.LearnZuId >= 501 && GlobalData.LearnZuId <= 590)
                 {
                     GlobalData.LearnZuId = GlobalData.LearnZuId - 320;//字诗对应
                 } else if (GlobalData.LearnZuId >= 901)
                 {
                     GlobalData.LearnZuId = GlobalData.LearnZuId - 630;//字诗对应
                 }


                 // The day count includes today only if today's task is done. Example: LearnZuId
                 // 185 not yet done shows "184/360天", and once done shows "185/360天".
                 if (jsonData["Data"]["IsTodayTask"].ValueAsBoolean())
                 {
                     if (jsonData["Data"]["ZuId"] != null)
                     {
                         Text_LearnProgress.text = "学习进度:" + GlobalData.LearnZuId + "/360天";
                     }
                 }
                 else
                 {
                     if (jsonData["Data"]["ZuId"] != null)
                     {
                         Text_LearnProgress.text = "学习进度:" + (GlobalData.LearnZuId - 1) + "/360天";
                     }
                 }
             }, null, false, false);
        }
        /// <summary>
        /// Coroutine started by Start once the batch has loaded. It builds the screen, reads
        /// settings, then pauses twice (for an update and for first-login style choice) before it
        /// acts on the lesson data, so any code that clears those flags resumes it. It ends by
        /// waiting for StartLogoUI.IsGuangGaoEnd before music and ChengJiuShow.
        /// </summary>
        IEnumerator ShowUI()
        {
            // OnClick reads "LearnSetup" to choose the learning step to open; 0 selects the
            // first-step branch, so every new home screen starts from there.
            PlayerPrefs.SetInt("LearnSetup", 0);
            // Creates contentPane; all GetChild lookups below depend on this running first.
            AddGuiToScreen("MainUI", "MainUI");
            // First refresh after 600 seconds, then every 600 seconds for the life of this
            // component; the string must match the method name.
            InvokeRepeating("RefreshLearnState", 600, 600);

            Com_DianDian = contentPane.GetChild("Com_DianDian").asCom;
            Com_StartMovie = contentPane.GetChild("Com_StartMovie").asCom;
            Com_Hua = contentPane.GetChild("Com_Hua").asCom;
            // Only the button is hidden; InitMianClickEvent still adds its click handler.
            contentPane.GetChild("Btn_Proposal").visible = false;
            Text_Notice = contentPane.GetChild("Com_Scroll").asCom.GetChild("Text_Notice").asTextField;
            NoticeJson = JsonMapper.ToObject(loader.GetString("GetNotice", false));
            // The first notice is shown directly from index 0 before NoticeSrcoll starts its loop.
            Text_Notice.text = NoticeJson["Data"].ValueAsArray()[noticeNum]["Title"].ValueAsString();

            // Started before the progress and profile labels below are looked up; it only touches
            // Text_Notice.
            NoticeSrcoll();
            Text_LearnProgress = contentPane.GetChild("Text_LearnProgress").asTextField;
            Text_AgeAndName = contentPane.GetChild("Text_AgeAndName").asTextField;
            Text_Zan = contentPane.GetChild("Text_Zan").asTextField;
            Text_WXZan = contentPane.GetChild("Text_WXZan").asTextField;
            Loader_Head = contentPane.GetChild("Com_Head").asCom.GetChild("Com_HeadMask").asCom.GetChild("Loader_Head").asLoader;

            // Settings are copied into GlobalData here and read by other screens; this must finish
            // before the update and style-choice screens run, since they start below.
            jd = JsonMapper.ToObject(loader.GetString("GetSetting"));
            GlobalData.TiaoZi = jd["Data"]["TiaoZi"].ValueAsString();
            GlobalData.PinYinSwitch = jd["Data"]["PinYin"].ValueAsBoolean();
            GlobalData.PinDuSwitch = jd["Data"]["PinDu"].ValueAsBoolean();
            GlobalData.IsPlayBackMusic = jd["Data"]["YingYue"].ValueAsBoolean();
            GlobalData.ISTangShi = jd["Data"]["IsTangShi"].ValueAsBoolean();
            // Exactly one DayGroup flag ends up true: 1 selects group 1, 2 selects group 2, and
            // any other value, including 0, selects group 3.
            if (jd["Data"]["DayGroup"].ValueAsInt() == 1)
            {
                GlobalData.DayGroup1 = true;
                GlobalData.DayGroup2 = false;
                GlobalData.DayGroup3 = false;
            }
            else if (jd["Data"]["DayGroup"].ValueAsInt() == 2)
            {
                GlobalData.DayGroup1 = false;
                GlobalData.DayGroup2 = true;
                GlobalData.DayGroup3 = false;
            }
            else
            {
                GlobalData.DayGroup1 = false;
                GlobalData.DayGroup2 = false;
                GlobalData.DayGroup3 = true;
            }





            // LearnTime is the minute limit checked in Update: 1 gives 20, 2 gives 30, and any
            // other value gives 999999, which the minute check cannot exceed.
            if (jd["Data"]["TimeManage"].ValueAsInt() == 1)
            {//20分钟
                GlobalData.LearnTime = 20;
            }
            else if (jd["Data"]["TimeManage"].ValueAsInt() == 2)
            {//30分钟
                GlobalData.LearnTime = 30;
            }
            else
            {
                GlobalData.LearnTime = 999999;
            }

            // Parsed now but used only after the two waits below.
            LearnJson = JsonMapper.ToObject(loader.GetString("LearnWords"));
            // The condition is false only when the build is both web and TV, so in every other
            // build an update component is added whenever GlobalData.ISUpdate is set.
            if (!IsWeb || !IsTv)
            {
                if (GlobalData.ISUpdate)
                {
                    GlobalData.Instance.gameObject.AddComponent<UpdateVersion>();
                }
            }


            // WaitWhile re-checks every frame; the coroutine stays here until ISUpdate is set back
            // to false elsewhere.
            yield return new WaitWhile(() => { return GlobalData.ISUpdate; });//下载暂停

            // A first login forces map 1 and adds the style-choice screen; the next wait holds
            // until ISFirstLogin is cleared.
            if (GlobalData.ISFirstLogin)
            {
                currentMapID = 1;
                GlobalData.Instance.gameObject.AddComponent<ModelChoiceUI>();//风格选择

            }


            yield return new WaitWhile(() => { return GlobalData.ISFirstLogin; });//选择风格暂停

            // Code 0 is success; a null "Data" with success means every lesson is finished, and
            // then LearnZuId keeps whatever value it had.
            if (LearnJson["Code"].ValueAsInt() == 0)
            {
                if (LearnJson["Data"] == null)
                {//全部学完
                    GlobalData.ZiAllLearnDone = true;
                }
                else
                {
                    GlobalData.LearnZuId = LearnJson["Data"]["ZuId"].ValueAsInt();
                    // Same shift as RefreshLearnState: 501 to 590 minus 320, above 900 minus 630.
                    // Example: 520 becomes 200, on map 3; ids 591 to 900 are kept as they come.
                    if (GlobalData.LearnZuId > 500 && GlobalData.LearnZuId <= 590)
                    {//字诗对应
                        GlobalData.LearnZuId = GlobalData.LearnZuId - 320;
                    } else if (GlobalData.LearnZuId > 900)
                    {//字诗对应
                        GlobalData.LearnZuId = GlobalData.LearnZuId - 630;
                    }
                    // LoadZuId starts equal to the shifted lesson id.
                    GlobalData.LoadZuId = GlobalData.LearnZuId;

                    // Each optional field is read only when present, so a missing field leaves the
                    // earlier GlobalData value in place.
                    if (LearnJson["Data"]["IsFuXi"] != null)
                    {
                        GlobalData.IsReserveStart = LearnJson["Data"]["IsFuXi"].ValueAsBoolean();
                    }
                    Debug.Log("复习" + GlobalData.IsReserveStart);
                    if (LearnJson["Data"]["IsTodayTask"] != null)
                    {
                        GlobalData.IsTodayTaskDone = LearnJson["Data"]["IsTodayTask"].ValueAsBoolean();
                    }
                    if (LearnJson["Data"]["WordId"] != null)
                    {
                        // WordId is a "|"-separated list, and the count is the number of pieces.
                        // Example: "a|b|c" gives 3; an empty string gives 1.
                        GlobalData.LearnZiCount = LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;
                    }

                    // Debug builds override the lesson id with 91, which falls on map 2 below, and
                    // turn VIP on.
                    if (GlobalData.ISDebug)
                    {
                        GlobalData.LearnZuId = 91;
                        GlobalData.TestLearnay = 89;

                        GlobalData.IsVIP = true;

                    }

                }
            }
            else
            {
                // On an error code, LearnZuId keeps its earlier value, and the map below is based
                // on that. The progress text is left as it was.
                GlobalData.Instance.popTip.Show(LearnJson["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE);
            }
            // Stored globally on every path, including the error path.
            GlobalData.LearnJson = LearnJson;

            // Bands of 90: up to 90 is map 1, 91 to 180 map 2, 181 to 270 map 3, 271 to 360 map 4.
            // Above 360 no branch matches and the static currentMapID keeps its previous value.
            // Example: 200 gives map 3.
            if (GlobalData.LearnZuId <= 90)
            {
                currentMapID = 1;
            }
            else if (GlobalData.LearnZuId > 90 && GlobalData.LearnZuId <= 180)
            {
                currentMapID = 2;
            }
            else if (GlobalData.LearnZuId > 180 && GlobalData.LearnZuId <= 270)
            {
                currentMapID = 3;
            }
            else if (GlobalData.LearnZuId > 270 && GlobalData.LearnZuId <= 360)
            {
                currentMapID = 4;
            }



            // Unlike RefreshLearnState, this label uses the raw JSON ZuId and picks the shift from
            // the map number. Example: raw 520 on map 3, done, shows 200; not done shows 199.
            if (GlobalData.ZiAllLearnDone)
            {
                Text_LearnProgress.text = "学习进度:360/360天";
            }
            else if (LearnJson["Data"] != null)
            {
                if (GlobalData.IsTodayTaskDone)
                {
                    if (LearnJson["Data"]["ZuId"] != null)
                    {
                        if (currentMapID == 3)
                        {
                            Text_LearnProgress.text = "学习进度:" + (LearnJson["Data"]["ZuId"].ValueAsInt() - 320) + "/360天";
                        } else if (currentMapID == 4)
                        {
                            Text_LearnProgress.text = "学习进度:" + (LearnJson["Data"]["ZuId"].ValueAsInt() - 630) + "/360天";
                        } else
                        {
                            // On maps 1 and 2 the JsonData value itself is concatenated, so its
                            // string form is what appears.
                            Text_LearnProgress.text = "学习进度:" + LearnJson["Data"]["ZuId"] + "/360天";
                        }

                    }
                }
                else
                {
                    // Not-done branches subtract one more, so today's lesson is not yet counted.
                    if (currentMapID == 3)
                    {
                        if (LearnJson["Data"]["ZuId"] != null)
                        {
                            Text_LearnProgress.text = "学习进度:" + (LearnJson["Data"]["ZuId"].ValueAsInt() - 320 - 1) + "/360天";
                        }
                    } else if (currentMapID == 4)
                    {
                        if (LearnJson["Data"]["ZuId"] != null) {
                            Text_LearnProgress.text = "学习进度:" + (LearnJson["Data"]["ZuId"].ValueAsInt() - 630 - 1) + "/360天";
                        }

                    } else {
                        if (LearnJson["Data"]["ZuId"] != null)
                        {
                            Text_LearnProgress.text = "学习进度:" + (LearnJson["Data"]["ZuId"].ValueAsInt() - 1) + "/360天";
                        }
                    }

                }
            }


            // Profile values come from GlobalData, filled before this screen; ChangeUesrInfo and
            // ChangeState repeat the same label updates.
            Text_Zan.text = GlobalData.Zan + "";
            Text_WXZan.text = GlobalData.WXZan + "";
            Text_AgeAndName.text = GlobalData.Age + "岁  " + GlobalData.UserBbName;
            // The toggle is selected only for the exact string "男"; any other value, including
            // null or empty, deselects it.
            if (GlobalData.UserSex == "男")
            {
                contentPane.GetChild("Btn_XB").asButton.selected = true;
            }
            else
            {
                contentPane.GetChild("Btn_XB").asButton.selected = false;
            }


            // The head image is loaded only when GlobalData.Face has text; here no fallback is
            // set, while ChangeState loads a guest image in that case.
            if (!string.IsNullOrEmpty(GlobalData.Face))
            {
                (Loader_Head as MyGLoader).AddUrl(GlobalData.Face, true);
            }

            // The component is looked up on the shared GlobalData object; its LearnSetup1Load runs
            // only while today's lesson is still open, outside TV builds.
            sZPublicLoader = GlobalData.Instance.gameObject.GetComponent<SZPublicLoader>();

            // Only when a lesson came and is still open today, and never on TV.
            if (!GlobalData.ZiAllLearnDone && !IsTv && !GlobalData.IsTodayTaskDone && LearnJson["Data"] != null)
            {
                sZPublicLoader.LearnSetup1Load(null);
            }


            // Looked up here so InitMianClickEvent can attach OnClick to it later.
            Btn_SaoSao = contentPane.GetChild("Btn_SaoSao").asButton;
            // The arrow fields are assigned and wired only on these platforms or in web or TV
            // builds; InitMianClickEvent and onScrollEnd change their visibility only on the same
            // platforms plus web, not on TV.
            if (IsWeb || IsTv || Application.platform == RuntimePlatform.Android
                || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Btn_Last = contentPane.GetChild("Btn_Last").asButton;
                Btn_Next = contentPane.GetChild("Btn_Next").asButton;
                Btn_Next.visible = true;

                // Previous-map arrow. Outside TV it scrolls the list one page left with animation
                // and reads the page index back; onScrollEnd sets currentMapID and CurrentMainCom
                // again when the scroll stops. On TV it steps currentMapID down and rebuilds the
                // single map item.
                Btn_Last.onClick.Add(() =>
                {
                    PlayClickSound();
                    Com_DianDian.visible = false;
                    // Com_DianDian is hidden even when the click is then ignored during the start
                    // animation or the flower animation.
                    if (Com_StartMovie.visible || Com_Hua.visible) return;//暂停显示按钮点击动效
                    if (!IsTv)
                    {
                        List_Map.ScrollToView(scrollPane.currentPageX - 1, true);
                        currentMapID = scrollPane.currentPageX + 1;
                        // The list child index equals currentMapID - 1 because the four maps were
                        // added in order Map1 to Map4.
                        CurrentMainCom = List_Map.GetChildAt(currentMapID - 1).asCom;

                    }
                    else
                    {
                        currentMapID--;
                        List_Map.RemoveChildrenToPool();//移除组件
                        GComponent com_Map = List_Map.AddItemFromPool("ui://MainUI/Map" + currentMapID).asCom;
                        CurrentMainCom = List_Map.GetChildAt(0).asCom;
                        // Each map has its own feature buttons, wired here; the learn and review
                        // buttons present on all maps are wired after the switch. Only the map 1
                        // case reassigns CurrentMainCom, and the other cases keep the value set
                        // from child 0 just above.
                        switch (currentMapID)
                        {
                            case 1:
                                com_Map.GetChild("Btn_TangPoetry").onClick.Add(OnClick);
                                com_Map.GetChild("Btn_ChildStory").onClick.Add(OnClick);
                                com_Map.GetChild("Btn_LeYuan").onClick.Add(OnClick);
                                CurrentMainCom = com_Map;
                                break;
                            case 2:
                                com_Map.GetChild("Btn_TangPoetry").onClick.Add(OnClick);
                                com_Map.GetChild("Btn_ChengYu").onClick.Add(OnClick);
                                break;
                            case 3:
                                com_Map.GetChild("Btn_SLQM").onClick.Add(OnClick);
                                com_Map.GetChild("Btn_SZJ").onClick.Add(OnClick);
                                break;
                            case 4:
                                com_Map.GetChild("Btn_LWDJ").onClick.Add(OnClick);
                                com_Map.GetChild("Btn_DZG").onClick.Add(OnClick);
                                break;
                        }

                        com_Map.GetChild("Btn_LearnCenter").onClick.Add(OnClick);
                        com_Map.GetChild("Btn_Review").onClick.Add(OnClick);
                        // Each map item is sized to fill contentPane.
                        com_Map.width = contentPane.width;
                        com_Map.height = contentPane.height;
                    }

                    // Hidden on map 1 and shown otherwise; the next arrow is always shown after
                    // moving back.
                    if (currentMapID <= 1)
                    {
                        Btn_Last.visible = false;

                    }
                    else
                    {
                        Btn_Last.visible = true;
                    }
                    Btn_Next.visible = true;
                    if (IsTv)
                    {
                        // Frames are rebuilt because the buttons of the new map replaced the old
                        // ones.
                        AddTVFarme();//添加tv框
                    }



                });
                // Mirror of the previous-map arrow: one page right, or currentMapID up by one on
                // TV, with the same pool rebuild and button wiring.
                Btn_Next.onClick.Add(() =>
                {
                    PlayClickSound();
                    Com_DianDian.visible = false;
                    if (Com_StartMovie.visible || Com_Hua.visible) return;//暂停显示按钮点击动效
                    if (!IsTv)
                    {
                        List_Map.ScrollToView(scrollPane.currentPageX + 1, true);
                        currentMapID = scrollPane.currentPageX + 1;
                        CurrentMainCom = List_Map.GetChildAt(currentMapID - 1).asCom;
                    }
                    else
                    {
                        currentMapID++;
                        List_Map.RemoveChildrenToPool();//移除组件
                        GComponent com_Map = List_Map.AddItemFromPool("ui://MainUI/Map" + currentMapID).asCom;
                        CurrentMainCom = List_Map.GetChildAt(0).asCom;
                        switch (currentMapID)
                        {
                            case 1:
                                com_Map.GetChild("Btn_TangPoetry").onClick.Add(OnClick);
                                com_Map.GetChild("Btn_ChildStory").onClick.Add(OnClick);
                                com_Map.GetChild("Btn_LeYuan").onClick.Add(OnClick);
                                CurrentMainCom = com_Map;
                                break;
                            case 2:
                                com_Map.GetChild("Btn_TangPoetry").onClick.Add(OnClick);
                                com_Map.GetChild("Btn_ChengYu").onClick.Add(OnClick);
                                break;
                            case 3:
                                com_Map.GetChild("Btn_SLQM").onClick.Add(OnClick);
                                com_Map.GetChild("Btn_SZJ").onClick.Add(OnClick);
                                break;
                            case 4:
                                com_Map.GetChild("Btn_LWDJ").onClick.Add(OnClick);
                                com_Map.GetChild("Btn_DZG").onClick.Add(OnClick);
                                break;
                        }

                        com_Map.GetChild("Btn_LearnCenter").onClick.Add(OnClick);
                        com_Map.GetChild("Btn_Review").onClick.Add(OnClick);
                        com_Map.width = contentPane.width;
                        com_Map.height = contentPane.height;
                    }

                    // Hidden on map 4 (StoryMapNum), shown below that; the previous arrow is
                    // always shown after moving forward.
                    if (currentMapID >= 4)
                    {
                        Btn_Next.visible = false;

                    }
                    else
                    {
                        Btn_Next.visible = true;
                    }
                    Btn_Last.visible = true;
                    if (IsTv)
                    {
                        AddTVFarme();//添加tv框
                    }
                });
            }

            // Assigned after the arrow handlers were registered; those handlers read the field
            // only when clicked, so they see this value.
            List_Map = contentPane.GetChild("List_Map").asList;


            if (IsTv)
            {
                // On TV, dragging is turned off, so the map changes only through the arrows or
                // code.
                List_Map.scrollPane.touchEffect = false;
            }

            // VIP layout: the Btn_SJKC slot is hidden and its x is the anchor for the others.
            // Example: SJKC at x 1600 puts HuoDong at 1300, TBTX at 1490 and BBWork at 1600.
            // Non-VIP users keep SJKC, and HuoDong sits 300 left of BBWork.
            if (GlobalData.IsVIP)
            {//VIP开关
                contentPane.GetChild("Com_Head").asCom.GetChild("Btn_Vip").visible = true;
                contentPane.GetChild("Btn_SJKC").visible = false;
                contentPane.GetChild("Btn_HuoDong").x = contentPane.GetChild("Btn_SJKC").x - 300;
                contentPane.GetChild("Btn_TBTX").x = contentPane.GetChild("Btn_SJKC").x - 110;
                contentPane.GetChild("Btn_BBWork").x = contentPane.GetChild("Btn_SJKC").x;

            }
            else
            {
                contentPane.GetChild("Btn_HuoDong").x = contentPane.GetChild("Btn_BBWork").x - 300;
            }

            // A non-zero HuoDongCount shows the activity button and loads a small image whose file
            // name is built from that count.
            if (GlobalData.HuoDongCount != 0)
            {
                contentPane.GetChild("Btn_HuoDong").visible = true;
                (contentPane.GetChild("Btn_HuoDong").asCom.GetChild("Loader_Img").asLoader as MyGLoader).AddUrl(
            "https://lib.kidsapp.example/info/" + GlobalData.HuoDongCount + "_small.png", false);
            }
            // The list is emptied here; its maps are added later by InitMianClickEvent, or by
            // ChengJiuShow for the first-lesson animation.
            List_Map.RemoveChildrenToPool();//移除组件
            scrollPane = List_Map.scrollPane;
            // onScrollEnd keeps currentMapID, CurrentMainCom, the hint dot and the arrows in step
            // with the page the list settles on.
            scrollPane.onScrollEnd.Add(onScrollEnd);


            // A global FairyGUI default, not a setting of List_Map alone.
            UIConfig.defaultScrollDecelerationRate = 0.5f;

            // Marks the home screen as loaded, then waits every frame until StartLogoUI reports
            // its sequence finished before playing music or popups.
            GlobalData.IsStartLoadDone = true;
            yield return new WaitUntil(() => StartLogoUI.IsGuangGaoEnd == true);
            PlayBackGround();

            // Runs as its own coroutine, so the version label below is set without waiting for the
            // badge popups.
            StartCoroutine(ChengJiuShow());
            if (GlobalData.ISDebug)
            {
                GlobalData.IsVIP = true;
            }
            // The label prefix names the mode from ISTangShi, followed by GlobalData.Version.
            if (GlobalData.ISTangShi)
            {
                contentPane.GetChild("Text_Version").asTextField.text = "字诗对应模式：V" + GlobalData.Version;
            }
            else
            {
                contentPane.GetChild("Text_Version").asTextField.text = "小学同步模式：V" + GlobalData.Version;
            }
        }

        /// <summary>
        /// Public refresh of the name, age, sex toggle and head image from GlobalData, the same
        /// steps ShowUI takes, for use after those GlobalData fields change.
        /// </summary>
        public void ChangeUesrInfo()
        {
            Text_AgeAndName.text = GlobalData.Age + "岁  " + GlobalData.UserBbName;
            if (GlobalData.UserSex == "男")
            {
                contentPane.GetChild("Btn_XB").asButton.selected = true;
            }
            else
            {
                contentPane.GetChild("Btn_XB").asButton.selected = false;
            }


            if (!string.IsNullOrEmpty(GlobalData.Face))
            {
                (Loader_Head as MyGLoader).AddUrl(GlobalData.Face, true);
            }
        }
        /// <summary>
        /// Attaches OnClick to the settings button; InitMianClickEvent runs it 0.1 seconds after
        /// the other buttons are wired.
        /// </summary>
        void Touchable()
        {
            contentPane.GetChild("Btn_Setting").onClick.Add(OnClick);
        }
        /// <summary>
        /// Wires the top-bar buttons to OnClick, picks the map from LearnZuId, then rebuilds
        /// List_Map and sets CurrentMainCom and the arrows. ChengJiuShow calls it on the normal
        /// path, and OnClick calls it after the first-lesson animation; it needs List_Map and
        /// Btn_SaoSao from ShowUI.
        /// </summary>
        void InitMianClickEvent()
        {
            Loader_Head.onClick.Add(OnClick);
            contentPane.GetChild("Btn_Achievement").onClick.Add(OnClick);
            // Invoke looks up "Touchable" by name, so the string must match the method.
            Invoke("Touchable", 0.1f);
            contentPane.GetChild("Btn_GuanZhu").onClick.Add(OnClick);
            contentPane.GetChild("Btn_ZiKu").onClick.Add(OnClick);
            contentPane.GetChild("Btn_XiaoGuo").onClick.Add(OnClick);
            contentPane.GetChild("Btn_SJKC").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Proposal").onClick.Add(OnClick);
            contentPane.GetChild("Btn_JY").onClick.Add(OnClick);
            contentPane.GetChild("Btn_HuoDong").onClick.Add(OnClick);
            contentPane.GetChild("Btn_TBTX").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Help").onClick.Add(OnClick);
            contentPane.GetChild("Btn_BBWork").onClick.Add(OnClick);



            // The VIP icon is wired only if the user is VIP at this moment.
            if (GlobalData.IsVIP)
            {
                contentPane.GetChild("Com_Head").asCom.GetChild("Btn_Vip").onClick.Add(OnClick);
            }


            Btn_SaoSao.onClick.Add(OnClick);



            // Same 90-id bands as ShowUI; above 360 the static currentMapID keeps its value.
            if (GlobalData.LearnZuId <= 90)
            {
                currentMapID = 1;
            }
            else if (GlobalData.LearnZuId > 90 && GlobalData.LearnZuId <= 180)
            {
                currentMapID = 2;
            }
            else if (GlobalData.LearnZuId > 180 && GlobalData.LearnZuId <= 270)
            {
                currentMapID = 3;
            }
            else if (GlobalData.LearnZuId > 270 && GlobalData.LearnZuId <= 360)
            {
                currentMapID = 4;
            } 
            
            // Emptying first matters on the first-lesson path, where ChengJiuShow filled the list
            // with four maps that had no handlers.
            List_Map.RemoveChildrenToPool();//移除组件
            // TV builds one map item for currentMapID and wires its buttons; the non-TV branch
            // builds all four.
            if (IsTv)
            {
                GComponent com_Map = List_Map.AddItemFromPool("ui://MainUI/Map" + currentMapID).asCom;
                switch (currentMapID)
                {
                    case 1:
                        com_Map.GetChild("Btn_TangPoetry").onClick.Add(OnClick);
                        com_Map.GetChild("Btn_ChildStory").onClick.Add(OnClick);
                        com_Map.GetChild("Btn_LeYuan").onClick.Add(OnClick);
                        CurrentMainCom = com_Map;
                        break;
                    case 2:
                        com_Map.GetChild("Btn_TangPoetry").onClick.Add(OnClick);
                        com_Map.GetChild("Btn_ChengYu").onClick.Add(OnClick);
                        CurrentMainCom = com_Map;
                        break;
                    case 3:
                        com_Map.GetChild("Btn_SLQM").onClick.Add(OnClick);
                        com_Map.GetChild("Btn_SZJ").onClick.Add(OnClick);
                        CurrentMainCom = com_Map;
                        break;
                    case 4:
                        com_Map.GetChild("Btn_LWDJ").onClick.Add(OnClick);
                        com_Map.GetChild("Btn_DZG").onClick.Add(OnClick);
                        CurrentMainCom = com_Map;
                        break;
                }
                com_Map.GetChild("Btn_LearnCenter").onClick.Add(OnClick);
                com_Map.GetChild("Btn_Review").onClick.Add(OnClick);
                com_Map.width = contentPane.width;
                com_Map.height = contentPane.height;
            }
            else
            {
                // Loop index i builds Map(i + 1), so i 0 to 3 covers maps 1 to 4; the case for i
                // wires that map's feature buttons and sets CurrentMainCom only when i + 1 equals
                // currentMapID.
                for (int i = 0; i < StoryMapNum; i++)
                {
                    GComponent com_Map = List_Map.AddItemFromPool("ui://MainUI/Map" + (i + 1)).asCom;
                    switch (i)
                    {
                        case 0:
                            com_Map.GetChild("Btn_TangPoetry").onClick.Add(OnClick);
                            com_Map.GetChild("Btn_ChildStory").onClick.Add(OnClick);
                            com_Map.GetChild("Btn_LeYuan").onClick.Add(OnClick);
                            if (currentMapID == 1)
                            {
                                CurrentMainCom = com_Map;
                            }
                            break;
                        case 1:
                            com_Map.GetChild("Btn_TangPoetry").onClick.Add(OnClick);
                            com_Map.GetChild("Btn_ChengYu").onClick.Add(OnClick);
                            if (currentMapID == 2)
                            {
                                CurrentMainCom = com_Map;
                            }
                            break;
                        case 2:
                            com_Map.GetChild("Btn_SLQM").onClick.Add(OnClick);
                            com_Map.GetChild("Btn_SZJ").onClick.Add(OnClick);
                            if (currentMapID == 3)
                            {
                                CurrentMainCom = com_Map;
                            }
                            break;
                        case 3:
                            com_Map.GetChild("Btn_LWDJ").onClick.Add(OnClick);
                            com_Map.GetChild("Btn_DZG").onClick.Add(OnClick);
                            if (currentMapID == 4)
                            {
                                CurrentMainCom = com_Map;
                            }
                            break;
                    }

                    com_Map.GetChild("Btn_LearnCenter").onClick.Add(OnClick);
                    com_Map.GetChild("Btn_Review").onClick.Add(OnClick);
                    com_Map.width = contentPane.width;
                    com_Map.height = contentPane.height;
                }
            }


                              

            // Arrow visibility by map: map 4 hides next, map 1 hides previous, maps 2 and 3 show
            // both. This covers only these platforms and web; TV arrows are set by their own
            // handlers.
            if (Application.platform == RuntimePlatform.Android 
                || Application.platform == RuntimePlatform.WindowsEditor
                || IsWeb 
                || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (currentMapID >= 4)
                {
                    Btn_Next.visible = false;
                    Btn_Last.visible = true;
                }
                else if (currentMapID <= 1)
                {
                    Btn_Last.visible = false;
                    Btn_Next.visible = true;
                }
                else
                {
                    Btn_Next.visible = true;
                    Btn_Last.visible = true;
                }
            }

            if (IsTv)
            {
                AddTVFarme();//添加tv框
            }

            // Jumps to the current page without animation, so onScrollEnd may not run for this
            // move; CurrentMainCom was already set in the loop.
            if (!IsTv)
            {
                List_Map.ScrollToView(currentMapID - 1, false);
            }
        }

        //添加tv框
        public void AddTVFarme()
        {
            // Rebuilds the TV focus frames from scratch: all are cleared, then the learn and
            // review buttons of the current map (offsets -40, -40), the top-bar buttons (0, 0),
            // the VIP icon (with true), and finally the map's own feature buttons. It then
            // replaces RayDoneAction.
            RemoveAllFarme();
            // CurrentMainCom must point at the map on screen before this runs; every caller that
            // swaps the map sets it first.
            AddFarme(CurrentMainCom.GetChild("Btn_LearnCenter"),false,-40,-40);
            AddFarme(CurrentMainCom.GetChild("Btn_Review"), false, -40, -40);
            AddFarme(contentPane.GetChild("Btn_Achievement"),false,0,0);
            AddFarme(contentPane.GetChild("Btn_Setting"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_GuanZhu"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_ZiKu"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_SJKC"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_XiaoGuo"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_JY"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_SaoSao"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Last"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Next"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_HuoDong"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_TBTX"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Help"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_BBWork"), false, 0, 0);
            // The VIP icon is added whether or not it is visible; only this call passes true as
            // the second argument.
            AddFarme(contentPane.GetChild("Com_Head").asCom.GetChild("Btn_Vip"), true, 0, 0);
            // Feature buttons differ per map: map 1 has three, maps 2 to 4 two each.
            switch (currentMapID)
            {
                case 1:
                    AddFarme(CurrentMainCom.GetChild("Btn_TangPoetry"), false, -40, -40);
                    AddFarme(CurrentMainCom.GetChild("Btn_ChildStory"), false, -40, -40);
                    AddFarme(CurrentMainCom.GetChild("Btn_LeYuan"), false, -40, -40);
                    break;
                case 2:
                    AddFarme(CurrentMainCom.GetChild("Btn_TangPoetry"), false, -40, -40);
                    AddFarme(CurrentMainCom.GetChild("Btn_ChengYu"), false, -40, -40);
                    break;
                case 3:
                    AddFarme(CurrentMainCom.GetChild("Btn_SLQM"), false, -40, -40);
                    AddFarme(CurrentMainCom.GetChild("Btn_SZJ"), false, -40, -40);
                    break;
                case 4:
                    AddFarme(CurrentMainCom.GetChild("Btn_LWDJ"), false, -40, -40);
                    AddFarme(CurrentMainCom.GetChild("Btn_DZG"), false, -40, -40);
                    break;
            }
            //返回主场景复位框
            RayDoneAction = () =>
            {
                // Table of focus moves keyed by map, LastRcomName and PosClickName. Each match
                // rebuilds the frames and shows one chosen frame, then returns, so at most one
                // rule fires; any combination not listed does nothing here. Example: on map 1,
                // moving Right from Btn_ChildStory puts focus on the next arrow.
                if (currentMapID == 1)
                {
                    if (LastRcomName == "Btn_ChildStory" && PosClickName == "Right")
                    {
                        AddTVFarme();
                        ShowFarme(contentPane.GetChild("Btn_Next"));
                        return;
                    }
                    if (LastRcomName == "Btn_Next" && PosClickName == "Left")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_ChildStory"));
                        return;
                    }
                }
                else if (currentMapID == 2)
                {
                    // Map 2 rules. Example: moving Left from Btn_Next focuses Btn_Review, and
                    // moving Left from Btn_TangPoetry focuses the previous arrow.
                    if (LastRcomName == "Btn_Review" && PosClickName == "Right")
                    {
                        AddTVFarme();
                        ShowFarme(contentPane.GetChild("Btn_Next"));
                        return;
                    }
                    if (LastRcomName == "Btn_Last" && PosClickName == "Right")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_TangPoetry"));
                        return;
                    }
                    if (LastRcomName == "Btn_Next" && PosClickName == "Left")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_Review"));
                        return;
                    }
                    if (LastRcomName == "Btn_TangPoetry" && PosClickName == "Left")
                    {
                        AddTVFarme();
                        ShowFarme(contentPane.GetChild("Btn_Last"));
                        return;
                    }

                    if (LastRcomName == "Btn_LearnCenter" && PosClickName == "Left")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_TangPoetry"));
                        return;
                    }

                }
                else if (currentMapID == 3)
                {
                    if (LastRcomName == "Btn_LearnCenter" && PosClickName == "Left")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_SLQM"));
                        return;
                    }
                    if (LastRcomName == "Btn_Review" && PosClickName == "Left")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_SZJ"));
                        return;
                    }
                    if (LastRcomName == "Btn_Next" && PosClickName == "Left")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_Review"));
                        return;
                    }
                    if (LastRcomName == "Btn_SZJ" && PosClickName == "Left")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_LearnCenter"));
                        return;
                    }
                    if (LastRcomName == "Btn_Last" && PosClickName == "Right")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_SLQM"));
                        return;
                    }
                    if (LastRcomName == "Btn_SLQM" && PosClickName == "Right")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_LearnCenter"));
                        return;
                    }
                    if (LastRcomName == "Btn_LearnCenter" && PosClickName == "Right")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_SZJ"));
                        return;
                    }




                }

                else if (currentMapID == 4)
                {
                    if (LastRcomName == "Btn_Last" && PosClickName == "Right")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_LWDJ"));
                        return;
                    }
                    if (LastRcomName == "Btn_LWDJ" && PosClickName == "Right")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_LearnCenter"));
                        return;
                    }
                    if (LastRcomName == "Btn_LearnCenter" && PosClickName == "Right")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_DZG"));
                        return;
                    }
                    if (LastRcomName == "Btn_Review" && PosClickName == "Left")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_DZG"));
                        return;
                    }
                    if (LastRcomName == "Btn_DZG" && PosClickName == "Left")
                    {
                        AddTVFarme();
                        ShowFarme(CurrentMainCom.GetChild("Btn_LearnCenter"));
                        return;
                    }
                    
                   

                }
            };
        }

        /// <summary>
        /// Coroutine started at the end of ShowUI. For each unread badge in MyJiangZhang it opens
        /// one popup at a time and waits for it to close, then plays the flower reward if any, then
        /// either the first-lesson animation or the normal button setup. The local AchieveOpen here
        /// hides the field of the same name that AddVipAchieveUI uses.
        /// </summary>
        IEnumerator ChengJiuShow()
        {
            // Reads the badge response queued in Start; the loader is re-initialised inside the
            // loop, so this response is read before the loop begins.
            JsonData JD = JsonMapper.ToObject(loader.GetString("MyJiangZhang"));
            for (int i = 0; i < JD["Data"].ValueAsArray().Count; i++)
            {
                if (!JD["Data"].ValueAsArray()[i]["IsRead"].ValueAsBoolean())
                {//没读过就弹出成就
                    // Image, text and message are read from the array element at Id - 1, while the
                    // audio file uses the Id directly. Example: Id 5 reads element 4 and plays
                    // "5_2.mp3", which relies on the entry with Id n being at position n - 1.
                    int dataId = JD["Data"].ValueAsArray()[i]["Id"].ValueAsInt();
                    // The popup covers all of contentPane and starts with empty condition and
                    // introduction texts until its files load.
                    GComponent AchieveOpen = FairyGUI.UIPackage.CreateObject("Public", "AchieveOpen").asCom;
                    AchieveOpen.width = contentPane.width;
                    AchieveOpen.height = contentPane.height;
                    contentPane.AddChild(AchieveOpen);
                    AchieveOpen.GetChild("Text_GetCondition").asTextField.text = "";
                    AchieveOpen.GetChild("Text_Introduce").asTextField.text = "";
                    // loader.Init runs before each popup's files are queued.
                    loader.Init();
                    if (IsWeb)
                    {
                        loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "chengjiu/pic/" + JD["Data"].ValueAsArray()[dataId-1]["Id"] + "_1.png",  "chengjiu/pic/" + JD["Data"].ValueAsArray()[dataId - 1]["Id"] + "_1.png");
                        loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "chengjiu/mp3/" + dataId + "_2.mp3", "chengjiu/mp3/" + dataId + "_2.mp3");
                    } else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
                    {
                        loader.AddList(LoadFileType.Images, Application.streamingAssetsPath + "/chengjiu/pic/" + JD["Data"].ValueAsArray()[dataId - 1]["Id"] + "_1.png", "chengjiu/pic/" + JD["Data"].ValueAsArray()[dataId - 1]["Id"] + "_1.png");
                        loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/chengjiu/mp3/" + dataId + "_2.mp3",  "chengjiu/mp3/" + dataId + "_2.mp3");
                    } else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        loader.AddList(LoadFileType.Images, "file://" + Application.streamingAssetsPath + "/chengjiu/pic/" + JD["Data"].ValueAsArray()[dataId - 1]["Id"] + "_1.png",  "chengjiu/pic/" + JD["Data"].ValueAsArray()[dataId - 1]["Id"] + "_1.png");
                        loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/chengjiu/mp3/" + dataId + "_2.mp3", "chengjiu/mp3/" + dataId + "_2.mp3");
                    }
                    // On load, the badge sound replaces whatever audio was playing and the popup
                    // shows its unlocked state, message and picture.
                    loader.StartLoad(() =>
                    {
                        AudioManager.AudioManagerDispose();//音频播放器重置 
                        AudioManager.AddAudioEffectBAudio(loader.GetAudio("chengjiu/mp3/" + dataId + "_2.mp3"));
                        AudioManager.Play_AudioEffectBDic();

                        AchieveOpen.GetChild("Img_Suo").visible = false;
                        AchieveOpen.GetController("c1").SetSelectedIndex(0);
                        AchieveOpen.GetChild("Text_Introduce").asTextField.text = JD["Data"].ValueAsArray()[dataId-1]["Message"].ValueAsString();

                        (AchieveOpen.GetChild("Loader_Img").asLoader as MyGLoader).texture = new NTexture(loader.GetTextureData("chengjiu/pic/" + JD["Data"].ValueAsArray()[dataId - 1]["Id"] + "_1.png"));
                    }, null, false, true);
                    // Focus frames are cleared so only the close button is selectable while the
                    // popup is open.
                    RemoveAllFarme();
                    AddFarme(AchieveOpen.GetChild("Btn_Close"), false, 0, 0);
                    // Closing disposes the image loader and the popup and resets audio; setting
                    // the captured local to null is what releases the wait below.
                    AchieveOpen.GetChild("Btn_Close").onClick.Add(() =>
                    {

                        RemoveFarme(AchieveOpen.GetChild("Btn_Close"));
                        (AchieveOpen.GetChild("Loader_Img").asLoader as MyGLoader).Dispose();

                        AchieveOpen.Dispose();
                        AchieveOpen = null;
                        AudioManager.AudioManagerDispose();


                    });
                    // The loop does not move to the next unread badge until this popup's close
                    // button has been pressed.
                    yield return new WaitUntil(() => { return AchieveOpen == null; });

                }

            }


            // A positive HuaNum plays the flower animation once; the t0 callback hides Com_Hua
            // when the transition ends. The number is hidden after 1.5 seconds and HuaNum is reset
            // to 0 so it is not shown again. While Com_Hua is visible, the map arrows ignore
            // clicks.
            if (GlobalData.HuaNum > 0)
            {
                Com_Hua.visible = true;
                Com_Hua.GetChild("State").visible = true;
                Com_Hua.GetChild("State").asCom.GetTransition("t0").Play();
                Com_Hua.GetChild("Group_Hua").visible = true;
                Com_Hua.GetChild("Text_HuaNum").asTextField.text = "+" + GlobalData.HuaNum;
                Com_Hua.GetTransition("t0").Play(() =>
                {
                    Com_Hua.visible = false;
                });
                yield return new WaitForSeconds(1.5f);
                Com_Hua.GetChild("Text_HuaNum").asTextField.visible = false;
                GlobalData.HuaNum = 0;
            }

            //开始学习动效
            if (GlobalData.LearnZuId == 1 && !GlobalData.ZiAllLearnDone)
            {
                // The animation plays only if today's task is open and lesson 1 is within
                // GlobalData.SZGuanKa; otherwise the normal setup runs, with phone binding for VIP
                // users without a confirmed phone.
                if (!GlobalData.IsTodayTaskDone && GlobalData.LearnZuId <= GlobalData.SZGuanKa)
                {

                    GButton btn = null;
                    isShowStartMovie = true;
                    // ShowUI emptied the list, so these four items are the only children; only the
                    // first map's learn button is kept, and no other map button gets a handler
                    // yet.
                    for (int i = 0; i < StoryMapNum; i++)
                    {
                        GComponent com_Map = List_Map.AddItemFromPool("ui://MainUI/Map" + (i + 1)).asCom;
                        if (i == 0)
                        {
                            btn = com_Map.GetChild("Btn_LearnCenter").asButton;
                        }

                        com_Map.width = contentPane.width;
                        com_Map.height = contentPane.height;
                    }
                    // Dragging is off during the animation; OnClick's Btn_LearnCenter case turns
                    // it back on.
                    List_Map.scrollPane.touchEffect = false;
                    Com_StartMovie.visible = true;
                    // When the start animation ends, the hint dot appears, the first map's learn
                    // button becomes clickable and gets a focus frame; the rest of the UI is wired
                    // later by InitMianClickEvent from OnClick.
                    Com_StartMovie.GetTransition("t0").Play(() =>
                     {
                         Com_DianDian.visible = true;
                         btn.onClick.Add(OnClick);
                         // currentMapID is 1 here because lesson id 1 maps to map 1, so this looks
                         // up the same first map as btn.
                         AddFarme(List_Map.GetChildAt(currentMapID - 1).asCom.GetChild("Btn_LearnCenter"), false, 0, 0);
                         if (IsTv)
                         {
                             frame.alpha = 0;
                         }

                     });
                    // Runs at once, before the animation's callback, so no frame is active until
                    // the callback adds the learn button's frame.
                    RemoveAllFarme();


                }
                else
                {
                    // Phone binding is offered only to VIP users whose number is not yet
                    // confirmed.
                    InitMianClickEvent();
                    if (GlobalData.IsVIP && !GlobalData.IsPhoneNumberConfirmed)
                    {//绑定手机号
                        BuildPhoneUI();
                    }

                }

            }
            else
            {
                // Normal path. If today's lesson is open, the hint dot is centred on the current
                // map's learn button (not on TV) and the start sound plays. Example: a button at
                // (400, 300) sized 200 by 100 puts the dot at (500, 350).
                InitMianClickEvent();
                if (!GlobalData.IsTodayTaskDone && !GlobalData.ZiAllLearnDone)
                {//开始学习动效
                    if (!IsTv)
                    {
                        Com_DianDian.visible = true;
                        GComponent learnCenter = List_Map.GetChildAt(currentMapID - 1).asCom.GetChild("Btn_LearnCenter").asCom;
                        Com_DianDian.position = new Vector3(learnCenter.position.x + learnCenter.width / 2, learnCenter.position.y + learnCenter.height / 2, 0);
                    }
                    AudioManager.Clear_AudioEffectBDic();
                    // The key is the full URL queued in Start, so the two strings must match.
                    AudioManager.AddAudioEffectBAudio(loader.GetAudio(GlobalData.LibRemote + "mp3/map1_begin.mp3"));
                    AudioManager.Play_AudioEffectBDic();
                }
                if (GlobalData.IsVIP && !GlobalData.IsPhoneNumberConfirmed)
                {//绑定手机号
                    BuildPhoneUI();
                } 
                
            }
        }
        /// <summary>
        /// count holds seconds elapsed in the 60 second SMS cooldown; the button and label are
        /// fields because TimeInvoke, started by name, updates them.
        /// </summary>
        private int count = 0;
        private GButton Btn_GetCode;
        private GTextField Text_RegNum;
        /// <summary>
        /// Builds the phone-binding popup over contentPane. Both the code and confirm buttons
        /// accept only an all-digit, 11-character number; getting a code starts a 60 second
        /// cooldown, and confirming sends the code and number and on success marks the phone as
        /// confirmed. Cancel closes it without binding.
        /// </summary>
        void BuildPhoneUI()
        {
            GComponent BuildPhoneUI = UIPackage.CreateObject("BuildPhoneUI", "BuildPhoneUI").asCom;
            BuildPhoneUI.width = contentPane.width;
            BuildPhoneUI.height = contentPane.height;
            contentPane.AddChild(BuildPhoneUI);
            GTextInput Text_PhoneNum = BuildPhoneUI.GetChild("Text_PhoneNum").asTextInput;
            GTextInput Text_Code = BuildPhoneUI.GetChild("Text_Code").asTextInput;
            // Stored in a field, not a local, so TimeInvoke can re-enable it when the cooldown
            // ends.
            Btn_GetCode = BuildPhoneUI.GetChild("Btn_GetCode").asButton;
            GButton Btn_Confirm = BuildPhoneUI.GetChild("Btn_Confirm").asButton;
            GButton Btn_CanCel = BuildPhoneUI.GetChild("Btn_CanCel").asButton;
            Text_RegNum = BuildPhoneUI.GetChild("Text_RegNum").asTextField;
            BuildPhoneUI.GetChild("Text_Account").asTextField.text = GlobalData.UserAccount;


            // First checks the text is all digits with GlobalData.isInterger, then that it has
            // exactly 11 characters. Example: "12345" passes the first check and fails the second.
            BuildPhoneUI.GetChild("Btn_GetCode").onClick.Add(() =>
            {
                if (GlobalData.isInterger(Text_PhoneNum.text))
                {

                    if (Text_PhoneNum.text.Length != 11)
                    {
                        HideAllFarme();
                        GlobalData.Instance.popTip.Show("请输入正确的手机号码!", PopType.POPTYPE_CONFIRM, () =>
                        {

                            ShowAllFarme();
                        },time:5);
                        return;
                    }
                    // The request is keyed "GetSmsCode"; the second argument is 0.
                    XmlCommand.GetSmsCode(Text_PhoneNum.text, 0, loader);
                    loader.StartLoad(() =>
                    {
                        JsonData jd = JsonMapper.ToObject(loader.GetString("GetSmsCode"));
                        // Only Code 1 is treated as failure here; any other code disables the
                        // button and starts the countdown, unlike BindTel, where only 0 is
                        // success.
                        if (jd["Code"].ValueAsInt() == 1)
                        {
                            HideAllFarme();
                            GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(), PopType.POPTYPE_CONFIRM, () =>
                             {
                                 ShowAllFarme();
                             },time:5);
                        }
                        else
                        {//获取验证码成功
                            Btn_GetCode.grayed = true;
                            Btn_GetCode.touchable = false;
                            count = 0;
                            // The first tick runs immediately, so the label shows "59秒" at once
                            // and counts down once per second.
                            InvokeRepeating("TimeInvoke", 0, 1f);
                        }

                    }, null, false, true); 
                }
                else
                {
                    HideAllFarme();
                    GlobalData.Instance.popTip.Show("请输入正确的手机号码!", PopType.POPTYPE_CONFIRM, () =>
                    {

                        ShowAllFarme();
                    },time:5);
                }

            });
            // Same number checks as the code button, then BindTel with the typed code and number.
            Btn_Confirm.onClick.Add(() =>
            {

                if (GlobalData.isInterger(Text_PhoneNum.text))
                {

                    if (Text_PhoneNum.text.Length != 11)
                    {
                        HideAllFarme();
                        GlobalData.Instance.popTip.Show("请输入正确的手机号码!", PopType.POPTYPE_CONFIRM, () =>
                        {

                            ShowAllFarme();
                        },time:3);
                        return;
                    }
                    // The popup's validation does not check that Text_Code has content before
                    // sending.
                    XmlCommand.BindTel(Text_Code.text, Text_PhoneNum.text, loader);
                    loader.StartLoad(() =>
                    {
                        JsonData jd = JsonMapper.ToObject(loader.GetString("BindTel"));
                        // Any code other than 0 shows the server's message and leaves the popup
                        // open.
                        if (jd["Code"].ValueAsInt() != 0)
                        {
                            HideAllFarme();
                            GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(), PopType.POPTYPE_CONFIRM, () =>
                             {

                                 ShowAllFarme();
                             },time:5);
                        }
                        else
                        {
                            // Stored before the success prompt; the prompt's close callback then
                            // resets the countdown UI, stops TimeInvoke, disposes the popup and
                            // restores the TV frames.
                            GlobalData.PhoneNum = Text_PhoneNum.text;
                            GlobalData.IsPhoneNumberConfirmed = true;
                            HideAllFarme();
                            GlobalData.Instance.popTip.Show("绑定手机成功!", PopType.POPTYPE_CONFIRM, () =>
                             {
                                 GlobalData.IsPhoneNumberConfirmed = true;
                                 Text_RegNum.text = "";
                                 Btn_GetCode.grayed = false;
                                 Btn_GetCode.touchable = true;
                                 CancelInvoke("TimeInvoke");
                                 RemoveAllFarme();
                                 BuildPhoneUI.Dispose();
                                 AddTVFarme();//添加tv框
                             },time:3);
                        }
                    }, null, false, true);
                }
                else
                {
                    HideAllFarme();
                    GlobalData.Instance.popTip.Show("请输入正确的手机号码!", PopType.POPTYPE_CONFIRM, () =>
                    {

                        ShowAllFarme();
                    },time:5);
                }
            });
            // Closes without binding; IsPhoneNumberConfirmed stays false, so later checks can
            // offer the popup again.
            Btn_CanCel.onClick.Add(()=> {
                RemoveAllFarme();
                 BuildPhoneUI.Dispose();
                 AddTVFarme();//添加tv框
            });
            // Only the popup's inputs and buttons are selectable while it is open.
            RemoveAllFarme();
            AddFarme(BuildPhoneUI.GetChild("Text_PhoneNum"), false, 0, 0);
            AddFarme(Btn_Confirm, false, 0, 0);
            AddFarme(Btn_CanCel, false, 0, 0);
            AddFarme(BuildPhoneUI.GetChild("Btn_GetCode"), false, 0, 0);
            AddFarme(BuildPhoneUI.GetChild("Text_Code"), false, 0, 0);

        }
        /// <summary>
        /// Runs once per second through InvokeRepeating. The label shows 60 - count. Example: count
        /// 15 shows "45秒"; at count 60 the label is cleared, the button re-enabled and the repeat
        /// stopped.
        /// </summary>
        void TimeInvoke()
        {
            count++;
            Text_RegNum.text = (60 - count) + "秒";
            if (count >= 60)
            {
                Text_RegNum.text = "";
                Btn_GetCode.grayed = false;
                Btn_GetCode.touchable = true;
                CancelInvoke("TimeInvoke");
            }
        }
        /// <summary>
        /// Starts the looping background music from the "backgroundmusic" resource only when the
        /// music setting is on.
        /// </summary>
        public void PlayBackGround()
        {
            if (GlobalData.IsPlayBackMusic)
            {
                // The old clip is cleared before the new one is played.
                AudioManager._AudioSource_BackgroundAudio.clip = null;
                AudioManager.PlayBackground(Resources.Load<AudioClip>("backgroundmusic"));
            }
        }

        /// <summary>
        /// Public refresh of lesson state and user profile. It stops all coroutines on
        /// GlobalData.Instance and every public load, re-initialises the loader, then requests
        /// LearnWords and GetUserInfo in one batch. Music restarts only when isPlayBackGround is
        /// true.
        /// </summary>
        public void ChangeState(bool isPlayBackGround = false)
        {
            // Stopping these first means no earlier download or coroutine can write into the state
            // being reloaded.
            GlobalData.Instance.StopAllCoroutines();
            SZPublicLoader.StopAllPublicLoad();
            // The loader is re-initialised before queuing the two requests.
            loader.Init();
            day = DateTime.Today.Day;


            XmlCommand.LearnWords(loader);
            XmlCommand.GetUserInfo(loader);
            loader.StartLoad(() =>
           {
               LearnJson = JsonMapper.ToObject(loader.GetString("LearnWords"));
               GlobalData.LearnJson = LearnJson;
               // When every lesson is finished it returns at once, so the profile, labels and
               // version text below are not refreshed on that path.
               if (LearnJson["Code"].ValueAsInt() == 0 && LearnJson["Data"] == null)
               {//全部学完
                   GlobalData.ZiAllLearnDone = true;
                   return;
               }
               else if (LearnJson["Data"] != null)
               {
                   // Handled ids: up to 90, up to 180, 501 to 590 (minus 320) and 901 to 990
                   // (minus 630). Example: 910 becomes 280. Any other id leaves LearnZuId and the
                   // task flag unchanged; currentMapID is not recalculated here.
                   if (LearnJson["Data"]["ZuId"].ValueAsInt() <= 90)
                   {
                       GlobalData.LearnZuId = LearnJson["Data"]["ZuId"].ValueAsInt();
                       GlobalData.LoadZuId = GlobalData.LearnZuId;
                       GlobalData.IsTodayTaskDone = LearnJson["Data"]["IsTodayTask"].ValueAsBoolean();
                       Debug.Log("学习状态:" + GlobalData.IsTodayTaskDone);
                       GlobalData.LearnZiCount = LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;
                       if (GlobalData.IsTodayTaskDone) Com_DianDian.visible = false;
                   }
                   else if (LearnJson["Data"]["ZuId"].ValueAsInt() <= 180)
                   {
                       GlobalData.LearnZuId = LearnJson["Data"]["ZuId"].ValueAsInt();
                       GlobalData.LoadZuId = GlobalData.LearnZuId;
                       GlobalData.IsTodayTaskDone = LearnJson["Data"]["IsTodayTask"].ValueAsBoolean();
                       Debug.Log("学习状态:" + GlobalData.IsTodayTaskDone);
                       GlobalData.LearnZiCount = LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;
                       if (GlobalData.IsTodayTaskDone) Com_DianDian.visible = false;
                   } 
                    else if (LearnJson["Data"]["ZuId"].ValueAsInt() >= 501 && LearnJson["Data"]["ZuId"].ValueAsInt() <= 590){
                       // Same shift as ShowUI: 501 to 590 become 181 to 270.
                       GlobalData.LearnZuId = LearnJson["Data"]["ZuId"].ValueAsInt();
                        GlobalData.LearnZuId = GlobalData.LearnZuId - 320;//字诗对应
                       GlobalData.LoadZuId = GlobalData.LearnZuId;
                       GlobalData.IsTodayTaskDone = LearnJson["Data"]["IsTodayTask"].ValueAsBoolean();
                       Debug.Log("学习状态:" + GlobalData.IsTodayTaskDone);
                       GlobalData.LearnZiCount = LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;
                        if (GlobalData.IsTodayTaskDone) Com_DianDian.visible = false;
                   }
                    else if (LearnJson["Data"]["ZuId"].ValueAsInt() >= 901 && LearnJson["Data"]["ZuId"].ValueAsInt() <= 990) 
                    {
                       // 901 to 990 become 271 to 360.
                       GlobalData.LearnZuId = LearnJson["Data"]["ZuId"].ValueAsInt();
                        GlobalData.LearnZuId = GlobalData.LearnZuId - 630;//字诗对应
                       GlobalData.LoadZuId = GlobalData.LearnZuId;
                       GlobalData.IsTodayTaskDone = LearnJson["Data"]["IsTodayTask"].ValueAsBoolean();
                       Debug.Log("学习状态:" + GlobalData.IsTodayTaskDone);
                       GlobalData.LearnZiCount = LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;
                       if (GlobalData.IsTodayTaskDone) Com_DianDian.visible = false;
                   } 
                   
               }

               // Same LearnSetup1Load condition as ShowUI, but without the TV check.
               sZPublicLoader = GlobalData.Instance.gameObject.GetComponent<SZPublicLoader>();

               if (!GlobalData.ZiAllLearnDone && !GlobalData.IsTodayTaskDone && LearnJson["Data"] != null)
               {
                   //开始上传学习的数据
                   sZPublicLoader.LearnSetup1Load(null);
               }

               // The user-info response is read from the same batch, after the lesson data has
               // been handled.
               jd = JsonMapper.ToObject(loader.GetString("GetUserInfo"));
               // A missing Code is treated as a network failure: only a popup is shown, and no
               // labels change.
               if (jd["Code"] == null)
               {
                   GlobalData.Instance.popTip.Show("网络错误", PopType.POPTYPE_RIGTH_CLOSE);

               }
               else
               {
                   if (jd["Code"].ValueAsInt() == 0)
                   {
                       if (jd["Data"]["NickName"] != null)
                       {
                           GlobalData.UserBbName = jd["Data"]["NickName"].ValueAsString();
                       }
                       // Any IsFace of 1 or more uses the Face URL; 0 or less clears Face, which
                       // later loads the guest head image.
                       if (jd["Data"]["IsFace"].ValueAsInt() == 1 || jd["Data"]["IsFace"].ValueAsInt() >= 2)
                       {
                           GlobalData.Face = jd["Data"]["Face"].ValueAsString();
                       }
                       else
                       {
                           GlobalData.Face = "";
                       }
                       if (jd["Data"]["Province"] != null) GlobalData.UserProvince = jd["Data"]["Province"].ValueAsString();
                       if (jd["Data"]["City"] != null) GlobalData.UserCity = jd["Data"]["City"].ValueAsString();
                       if (jd["Data"]["Area"] != null) GlobalData.UserTown = jd["Data"]["Area"].ValueAsString();
                       if (jd["Data"]["Tel"] != null) GlobalData.PhoneNum = jd["Data"]["Tel"].ValueAsString();
                       if (jd["Data"]["Sex"] != null) GlobalData.UserSex = jd["Data"]["Sex"].ValueAsString();
                       if (jd["Data"]["IsUpdatePassword"] != null) GlobalData.IsUpdatePassword = jd["Data"]["IsUpdatePassword"].ValueAsBoolean();
                       if (jd["Data"]["Birthday"] != null) GlobalData.Birthday = jd["Data"]["Birthday"].ValueAsString();
                       // Age counts whole years: start at year difference minus one and add one if
                       // this year's birthday has passed. Example: born year Y, month 6, day 15;
                       // on month 6, day 14 of year Y + 6 the age is 5, and from day 15 it is 6.
                       // Negative results are clamped to 0.
                       if (!string.IsNullOrEmpty(GlobalData.Birthday))
                       {
                           int age = 1;
                           if (jd["Data"]["Birthday"] != null)
                           {
                               // Birthday is read as "year-month-day" before the first space, and
                               // each part is parsed with int.Parse.
                               int beginYear = int.Parse(jd["Data"]["Birthday"].ValueAsString().Split(' ')[0].Split('-')[0]);
                               int beginMonth = int.Parse(jd["Data"]["Birthday"].ValueAsString().Split(' ')[0].Split('-')[1]);
                               int beginDay = int.Parse(jd["Data"]["Birthday"].ValueAsString().Split(' ')[0].Split('-')[2]);
                               DateTime dt = DateTime.Now;
                               age = dt.Year - beginYear - 1;
                               if (dt.Month > beginMonth)
                               {
                                   age++;
                               }
                               else if (dt.Month == beginMonth && dt.Day >= beginDay)
                               {
                                   age++;
                               }
                               if (age <= 0)
                               {
                                   age = 0;
                               }
                           }
                           GlobalData.Age = age;
                       }
                       if (jd["Data"]["PassPort"] != null) GlobalData.UserAccount = jd["Data"]["PassPort"].ValueAsString();
                       // The account is saved to PlayerPrefs each time, even when PassPort is
                       // missing, in which case the earlier value is saved.
                       PlayerPrefs.SetString("UserAccount", GlobalData.UserAccount);

                       if (jd["Data"]["zuopin"] != null) GlobalData.ZPCount = jd["Data"]["zuopin"].ValueAsInt();
                       if (jd["Data"]["IsVIP"] != null) GlobalData.IsVIP = jd["Data"]["IsVIP"].ValueAsBoolean();
                       if (GlobalData.ISDebug)
                       {
                           GlobalData.IsVIP = true;
                       }
                       if (jd["Data"]["Zan"] != null) GlobalData.Zan = jd["Data"]["Zan"].ValueAsInt();
                       if (jd["Data"]["WeixinZan"] != null) GlobalData.WXZan = jd["Data"]["WeixinZan"].ValueAsInt();
                       if (jd["Data"]["VipEndTime"] != null) GlobalData.VipEndTime = jd["Data"]["VipEndTime"].ValueAsString();

                       // Same VIP button layout as ShowUI, applied again because IsVIP may have
                       // changed.
                       if (GlobalData.IsVIP)
                       {//VIP开关
                           contentPane.GetChild("Com_Head").asCom.GetChild("Btn_Vip").visible = true;
                           contentPane.GetChild("Btn_SJKC").visible = false;
                           contentPane.GetChild("Btn_HuoDong").x = contentPane.GetChild("Btn_SJKC").x - 300;
                           contentPane.GetChild("Btn_TBTX").x = contentPane.GetChild("Btn_SJKC").x - 110;
                           contentPane.GetChild("Btn_BBWork").x = contentPane.GetChild("Btn_SJKC").x;

                       }
                       else
                       {
                           contentPane.GetChild("Btn_HuoDong").x = contentPane.GetChild("Btn_BBWork").x - 300;
                       }
                       // Any non-empty Tel marks the phone as confirmed; an empty one leaves the
                       // flag as it was.
                       if (!string.IsNullOrEmpty(jd["Data"]["Tel"].ValueAsString()))
                       {
                           GlobalData.PhoneNum = jd["Data"]["Tel"].ValueAsString();
                           GlobalData.IsPhoneNumberConfirmed = true;
                       }
                       GlobalData.isBuildWeiXin = jd["Data"]["IsWeixin"].ValueAsBoolean();
                   }
                   // If the poem list screen exists, its virtual list is redrawn so its items use
                   // the refreshed user data.
                   if (GlobalData.Instance.gameObject.GetComponent<TangShiList>() != null)
                   {
                       GlobalData.Instance.gameObject.GetComponent<TangShiList>().List_Shi.RefreshVirtualList();
                   }
                   Text_Zan.text = GlobalData.Zan + "";
                   Text_WXZan.text = GlobalData.WXZan + "";
                   Text_AgeAndName.text = GlobalData.Age + "岁  " + GlobalData.UserBbName;
                   if (GlobalData.UserSex == "男")
                   {
                       contentPane.GetChild("Btn_XB").asButton.selected = true;
                   }
                   else
                   {
                       contentPane.GetChild("Btn_XB").asButton.selected = false;
                   }


                   // With no Face URL, a guest image from GlobalData.LibRemote is loaded instead.
                   if (!string.IsNullOrEmpty(GlobalData.Face))
                   {
                       (Loader_Head as MyGLoader).AddUrl(GlobalData.Face, true);
                   }
                   else
                   {
                       (Loader_Head as MyGLoader).AddUrl(GlobalData.LibRemote + "游客头像.png", false);
                   }

                   // This label uses the already shifted LearnZuId, as RefreshLearnState does,
                   // with today not counted until it is done.
                   if (GlobalData.ZiAllLearnDone)
                   {
                       Text_LearnProgress.text = "学习进度:360/360天";
                   }
                   else if (LearnJson["Data"] != null)
                   {

                       if (GlobalData.IsTodayTaskDone)
                       {
                           if (LearnJson["Data"]["ZuId"] != null)
                           {
                               Text_LearnProgress.text = "学习进度:" + GlobalData.LearnZuId + "/360天";
                           }
                       }
                       else
                       {
                           if (LearnJson["Data"]["ZuId"] != null)
                           {
                               Text_LearnProgress.text = "学习进度:" + (GlobalData.LearnZuId - 1) + "/360天";
                           }
                       }
                   }

                   if (GlobalData.ISTangShi)
                   {
                       contentPane.GetChild("Text_Version").asTextField.text = "字诗对应模式：V" + GlobalData.Version;
                   }
                   else
                   {
                       contentPane.GetChild("Text_Version").asTextField.text = "小学同步模式：V" + GlobalData.Version;
                   }
                   // An open settings screen reloads its fields, except on TV.
                   if (GlobalData.Instance.GetComponent<SettingView>() != null && !IsTv)
                   {
                       GlobalData.Instance.GetComponent<SettingView>().SetData();
                   }
                   if (isPlayBackGround)
                   {
                       PlayBackGround();
                   }
               }
           }, null, false, true);

        }

        /// <summary>
        /// Public coroutine that shows the VIP badge popup, fixed at badge id 30, on GRoot, so it
        /// stays visible even while contentPane is hidden. It uses the AchieveOpen field, so a
        /// second call while one is open returns at once. Closing it, or waiting 6 seconds on TV,
        /// disposes it and restores focus frames on the screen now active.
        /// </summary>
        public IEnumerator AddVipAchieveUI()
        {
            // A non-null field means a VIP popup is still open.
            if (AchieveOpen != null) yield break;
            // Waits one second before building the popup, then re-enables input on the root.
            yield return new WaitForSeconds(1);
            GRoot.inst.touchable = true;
            AchieveOpen = FairyGUI.UIPackage.CreateObject("Public", "AchieveOpen").asCom;
            AchieveOpen.width = contentPane.width;
            AchieveOpen.height = contentPane.height;
            AchieveOpen.GetChild("Text_GetCondition").asTextField.text = "";
            AchieveOpen.GetChild("Text_Introduce").asTextField.text = "";
            GRoot.inst.AddChild(AchieveOpen);
            // Same platform paths and keys as ChengJiuShow, with the file number fixed at 30.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "chengjiu/pic/" + 30 + "_1.png", "chengjiu/pic/" + 30 + "_1.png");
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "chengjiu/mp3/" + 30 + "_2.mp3", "chengjiu/mp3/" + 30 + "_2.mp3");
            } else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                loader.AddList(LoadFileType.Images, Application.streamingAssetsPath + "/chengjiu/pic/" + 30 + "_1.png", "chengjiu/pic/" + 30 + "_1.png");
                loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/chengjiu/mp3/" + 30 + "_2.mp3", "chengjiu/mp3/" + 30 + "_2.mp3");
            } else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                loader.AddList(LoadFileType.Images, "file://" + Application.streamingAssetsPath + "/chengjiu/pic/" + 30 + "_1.png", "chengjiu/pic/" + 30 + "_1.png");
                loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/chengjiu/mp3/" + 30 + "_2.mp3", "chengjiu/mp3/" + 30 + "_2.mp3");
            }

            // The lock image is hidden before loading, so the popup opens in its unlocked state.
            AchieveOpen.GetChild("Img_Suo").visible = false;
            loader.StartLoad(() =>
            {
                AudioManager.AudioManagerDispose();//音频播放器重置 
                AudioManager.AddAudioEffectBAudio(loader.GetAudio("chengjiu/mp3/" + 30 + "_2.mp3"));
                AudioManager.Play_AudioEffectBDic();
                AchieveOpen.GetController("c1").SetSelectedIndex(0);
                AchieveOpen.GetChild("Text_Introduce").asTextField.text = "你承包了整个小书虫识字，赠予你“识字贵宾”的勋章！";

                (AchieveOpen.GetChild("Loader_Img").asLoader as MyGLoader).texture = new NTexture(loader.GetTextureData("chengjiu/pic/" + 30 + "_1.png"));
            }, null, false, true);
            // The VIP icon on the head is shown at once, before the popup closes.
            contentPane.GetChild("Com_Head").asCom.GetChild("Btn_Vip").visible = true;
            // On close, the field is cleared so a later call can open the popup again. Frames go
            // back to the poem list if that component exists and is enabled; otherwise, if this
            // screen is enabled, they go back here and phone binding opens when the number is
            // unconfirmed.
            AchieveOpen.GetChild("Btn_Close").onClick.Add(() =>
            {

                (AchieveOpen.GetChild("Loader_Img").asLoader as MyGLoader).Dispose();
                AchieveOpen.Dispose();
                AchieveOpen = null;
                AudioManager.AudioManagerDispose();

                if (GlobalData.Instance.gameObject.GetComponent<TangShiList>() != null)
                {
                    if (GlobalData.Instance.gameObject.GetComponent<TangShiList>().enabled)
                    {
                        GlobalData.Instance.gameObject.GetComponent<TangShiList>().ShowAllFarme();
                    }
                }
                else
                {
                    if (GlobalData.Instance.gameObject.GetComponent<MainUI>().enabled)
                    {
                        ShowAllFarme();
                        if (!GlobalData.IsPhoneNumberConfirmed)
                        {
                            BuildPhoneUI();
                        }
                    }
                }



            });

            // TV closes the popup by itself after 6 seconds, with the same clean-up and hand-back
            // as the close button.
            if (IsTv)
            {
                yield return new WaitForSeconds(6);
                (AchieveOpen.GetChild("Loader_Img").asLoader as MyGLoader).Dispose();
                AchieveOpen.Dispose();
                AchieveOpen = null;
                AudioManager.AudioManagerDispose();

                if (GlobalData.Instance.gameObject.GetComponent<TangShiList>() != null)
                {
                    if (GlobalData.Instance.gameObject.GetComponent<TangShiList>().enabled)
                    {
                        GlobalData.Instance.gameObject.GetComponent<TangShiList>().ShowAllFarme();
                    }
                }
                else
                {
                    if (GlobalData.Instance.gameObject.GetComponent<MainUI>().enabled)
                    {
                        ShowAllFarme();
                        if (!GlobalData.IsPhoneNumberConfirmed)
                        {
                            BuildPhoneUI();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Used by AddVipAchieveUI; null whenever no VIP popup is open.
        /// </summary>
        private GComponent AchieveOpen = null; // 弹出成就

        /// <summary>
        /// Called when List_Map stops scrolling. It turns the settled page into the map id (page 2
        /// gives map 3), updates CurrentMainCom and, on TV, the focus frames, and sets the arrows
        /// as InitMianClickEvent does.
        /// </summary>
        void onScrollEnd(EventContext context)
        {
            currentMapID = scrollPane.currentPageX + 1;
            // The hint dot is hidden once the list settles on any map other than map 1.
            if (Com_DianDian.visible && currentMapID != 1) Com_DianDian.visible = false;
            // The list child index equals the page index in the four-map layout.
            CurrentMainCom = List_Map.GetChildAt(currentMapID - 1).asCom;
            if (IsTv)
            {
                AddTVFarme();//添加tv框

            }
            if (Application.platform == RuntimePlatform.Android
               || Application.platform == RuntimePlatform.WindowsEditor
               || IsWeb
               || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (currentMapID >= 4)
                {
                    Btn_Next.visible = false;
                    Btn_Last.visible = true;
                }
                else if (currentMapID <= 1)
                {
                    Btn_Last.visible = false;
                    Btn_Next.visible = true;
                }
                else
                {
                    Btn_Next.visible = true;
                    Btn_Last.visible = true;
                }
            }
        }

        /// <summary>
        /// Public entry that goes straight to EnterCameraUI.
        /// </summary>
        public void OnIosComfirmCamera()
        {
            EnterCameraUI();
        }

        /// <summary>
        /// Opens the camera flow. TV, web and the "bbk" platform only get a popup, and closing it
        /// restarts music. The editors open CameraUI directly. Android asks for confirmation
        /// through JiaZhangQueRen and on confirm requests camera permission. iPhone does the same,
        /// but opens CameraUI on confirm.
        /// </summary>
        void EnterCameraUI() {
            AudioManager.AudioManagerDispose();
            PlayClickSound();
            // The fourth argument of popTip.Show is the callback here, which restarts the
            // background music.
            if (IsTv || IsWeb || GlobalData.Platform == "bbk")
            {
                GlobalData.Instance.popTip.Show("请在移动设备上进行！", PopType.POPTYPE_CONFIRM, null, () =>
                {
                    PlayBackGround();

                });
                return;
            }

            // In the editors the confirmation step is skipped.
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                GlobalData.Instance.gameObject.AddComponent<CameraUI>();
            } else if (Application.platform == RuntimePlatform.Android)
            {
                // Cancelling restarts music only if a MainUI component still exists on the shared
                // object.
                JiaZhangQueRen jiaZhang = GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>();
                jiaZhang.CanelAction = () =>
                {
                    if (GlobalData.Instance.GetComponent<MainUI>() != null)
                    {
                        GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                    }

                };
                jiaZhang.ConfirmAction = () =>
                {
                    GlobalData.SendCameraPremissionsRequest();
                };

            } else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // On iPhone nothing happens while any of these screens is on the shared object.
                if (GlobalData.Instance.GetComponent<RaoKouLingUI>() != null || GlobalData.Instance.GetComponent<TongYaoUI>() != null || GlobalData.Instance.GetComponent<ErGeUI>() != null ||
                    GlobalData.Instance.GetComponent<TangShi>() != null || GlobalData.Instance.GetComponent<MyWork>() != null || GlobalData.Instance.GetComponent<MyWorkTwo>())
                {
                    return;
                }

                JiaZhangQueRen jiaZhang = GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>();
                jiaZhang.CanelAction = () =>
                {
                    if (GlobalData.Instance.GetComponent<MainUI>() != null)
                    {
                        GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                    }

                };
                jiaZhang.ConfirmAction = () =>
                {
                    GlobalData.Instance.gameObject.AddComponent<CameraUI>();
                };
            }

        }
        /// <summary>
        /// Single click handler for every button on this screen; it branches on the sender's
        /// GObject name, so a renamed button in the UI package stops matching its case. Most cases
        /// hide focus frames and contentPane, reset audio and add the target screen to
        /// GlobalData.Instance.gameObject.
        /// </summary>
        void OnClick(EventContext e)
        {

            string btnName = (e.sender as GObject).name;
            Debug.Log(btnName);
            // Any click hides the hint dot.
            if (Com_DianDian.visible)
            {
                Com_DianDian.visible = false;
                
            }

            switch (btnName)
            {

                // iPhone calls the native camera directly; other platforms go through
                // EnterCameraUI and its confirmation.
                case "Loader_Head":
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        GlobalData.CallIosCamera();
                        return;
                    }
                    EnterCameraUI();
                    break;
                // Learn button order matters: all finished, then a locked map, then the non-VIP
                // limit, then leaving the start animation, then a map already passed, then today's
                // task done, and only then the stored step from "LearnSetup". The first rule that
                // matches opens its screen or prompt and returns.
                case "Btn_LearnCenter":
                    AudioManager.StopAllSound();
                    PlayClickSound();
                    // Dragging is turned back on, including after the start animation disabled it.
                    List_Map.scrollPane.touchEffect = true;
                    if (GlobalData.ZiAllLearnDone)
                    {
                        HideAllFarme();
                        contentPane.visible = false;
                        GlobalData.Instance.gameObject.AddComponent<ZiLearnDoneUI>();
                        return;
                    }
                    // Maps 2, 3 and 4 unlock at lesson ids 91, 181 and 271. The prompt shows
                    // (currentMapID - 1) * 90 + 1; example: map 3 shows 181. Closing it scrolls
                    // back to the current map and restores the frames.
                    if (currentMapID == 2)
                    {
                        if (GlobalData.LearnZuId < 91)
                        {
                            HideAllFarme();
                            GlobalData.Instance.popTip.Show("识字进度到第" + ((currentMapID - 1) * 90 + 1) + "天时开放！", PopType.POPTYPE_CONFIRM, () =>
                            {
                                MainSenceRoll();
                                ShowAllFarme();

                            }, time:5);
                            PlayNoLearnMp3();
                            return;
                        }
                    }
                    else if (currentMapID == 3)
                    {
                        if (GlobalData.LearnZuId < 181)
                        {
                            HideAllFarme();
                            GlobalData.Instance.popTip.Show("识字进度到第" + ((currentMapID - 1) * 90 + 1) + "天时开放！", PopType.POPTYPE_CONFIRM
                            , () =>
                              {
                                  MainSenceRoll();
                                  ShowAllFarme();

                              },time:5);
                            PlayNoLearnMp3();
                            return;
                        }
                    }
                    else if (currentMapID == 4)
                    {
                        if (GlobalData.LearnZuId < 271)
                        {
                            HideAllFarme();
                            GlobalData.Instance.popTip.Show("识字进度到第" + ((currentMapID - 1) * 90 + 1) + "天时开放！", PopType.POPTYPE_CONFIRM, () =>
                                {
                                    MainSenceRoll();
                                    ShowAllFarme();

                                },time:5);
                            PlayNoLearnMp3();
                            return;
                        }
                    }

                    // Non-VIP users reach a different screen from lesson id 3 on.
                    if (!GlobalData.IsVIP)
                    {
                        if (GlobalData.LearnZuId >= 3)
                        {
                            HideAllFarme();
                            GlobalData.Instance.gameObject.AddComponent<ShengJiTiXing>();
                            return;
                        }
                    }

                    // Leaving the start animation wires the rest of the screen, which ChengJiuShow
                    // skipped on that path.
                    if (isShowStartMovie)
                    {
                        isShowStartMovie = false;
                        Com_StartMovie.visible = false;
                        InitMianClickEvent();
                    }
                    // Clicking the learn button on a map before the current one opens the finished
                    // screen. Example: on map 1 with LearnZuId 95 the map-1 lessons are all done.
                    if (currentMapID == 1)
                    {
                        if (GlobalData.LearnZuId >= 91)
                        {
                            HideAllFarme();
                            contentPane.visible = false;
                            GlobalData.Instance.gameObject.AddComponent<ZiLearnDoneUI>();
                            return;
                        }

                    }
                    else if (currentMapID == 2)
                    {
                        if (GlobalData.LearnZuId >= 181)
                        {
                            HideAllFarme();
                            contentPane.visible = false;
                            GlobalData.Instance.gameObject.AddComponent<ZiLearnDoneUI>();
                            return;
                        }
                    }
                    else if (currentMapID == 3)
                    {
                        if (GlobalData.LearnZuId >= 271)
                        {
                            HideAllFarme();
                            contentPane.visible = false;
                            GlobalData.Instance.gameObject.AddComponent<ZiLearnDoneUI>();
                            return;
                        }
                    }
                    else if (currentMapID == 4)
                    {
                        Debug.Log("当前学习的组ID" + GlobalData.LearnZuId);
                        // Map 4 counts as finished only at id 360 or more with today's task done,
                        // or when every lesson is finished.
                        if ((GlobalData.LearnZuId >= 360 && GlobalData.IsTodayTaskDone) || GlobalData.ZiAllLearnDone)
                        {
                            HideAllFarme();
                            contentPane.visible = false;
                            GlobalData.Instance.gameObject.AddComponent<ZiLearnDoneUI>();
                            return;
                        }
                    }
 
                    // With today's task done, the day-done screen opens instead of a lesson step.
                    if (GlobalData.IsTodayTaskDone)
                    {
                        HideAllFarme();
                        contentPane.visible = false;
                        GlobalData.Instance.gameObject.AddComponent<DayTaskLearnDoneUI>();
                        return;
                    }

                    // "LearnSetup" is set to 0 by ShowUI and picks the step to open; 0 and 1 share
                    // the first-step branch, and values 2 to 7 open later steps or games. A value
                    // outside 0 to 7 matches no case, and nothing opens.
                    switch (PlayerPrefs.GetInt("LearnSetup"))
                    {
                        case 0:
                        case 1:
                            HideAllFarme();
                            contentPane.visible = false;
                            GlobalData.Instance.StopAllCoroutines();
                            SZPublicLoader.StopAllPublicLoad();
                            if (IsTv)
                            {
                                GlobalData.Instance.gameObject.AddComponent<LearnSetup1>();
                            }
                            else
                            {
                                // A review start first fetches the unit list. The group comes from
                                // LearnZuId / 3 in integer division: up to 30 is group 1, 31 to 60
                                // group 2, 61 to 90 group 3, 91 to 120 group 4. Example: 200 / 3 =
                                // 66 gives group 3; 92 / 3 = 30 gives group 1.
                                if (GlobalData.IsReserveStart)
                                {

                                    Debug.Log(Mathf.Floor(GlobalData.LearnZuId / 3));
                                    Debug.Log("GlobalData.LearnZuId" + GlobalData.LearnZuId);
                                    if (Mathf.Floor(GlobalData.LearnZuId / 3) <= 30)
                                    {

                                        XmlCommand.GetUnitList(1, loader);
                                    }
                                    else if (Mathf.Floor(GlobalData.LearnZuId / 3) > 30 && Mathf.Floor(GlobalData.LearnZuId / 3) <= 60)
                                    {
                                        XmlCommand.GetUnitList(2, loader);
                                    }
                                    else if (Mathf.Floor(GlobalData.LearnZuId / 3) > 60 && Mathf.Floor(GlobalData.LearnZuId / 3) <= 90)
                                    {
                                        XmlCommand.GetUnitList(3, loader);
                                    } else if (Mathf.Floor(GlobalData.LearnZuId / 3) > 90 && Mathf.Floor(GlobalData.LearnZuId / 3) <= 120)
                                    {//第四组
                                        XmlCommand.GetUnitList(4, loader);
                                    }

                                    // When the unit list arrives, the entry to review is picked
                                    // and handed to ReserveStartUI through its static fields
                                    // before it is added.
                                    loader.StartLoad(() =>
                                    {
                                        GlobalData.IsMainEnterResrve = true;
                                        JsonData jd = JsonMapper.ToObject(loader.GetString("GetUnitList"));
                                        int num = 0;
                                        if (Mathf.Floor(GlobalData.LearnZuId / 3) <= 30)
                                        {

                                            // The entry index is the lesson's position within its
                                            // band divided by 3, rounded up, minus 2. Example: 200
                                            // gives ceil(20 / 3) - 2 = 5; 92 gives ceil(30.67) - 2
                                            // = 29.
                                            num = (int)Mathf.Ceil(GlobalData.LearnZuId / 3f) - 2;
                                        }
                                        else if (Mathf.Floor(GlobalData.LearnZuId / 3) > 30 && Mathf.Floor(GlobalData.LearnZuId / 3) <= 60)
                                        {
                                            num = (int)Mathf.Ceil((GlobalData.LearnZuId - 90) / 3f) - 2;
                                        }
                                        else if (Mathf.Floor(GlobalData.LearnZuId / 3) > 60 && Mathf.Floor(GlobalData.LearnZuId / 3) <= 90)
                                        {
                                            num = (int)Mathf.Ceil((GlobalData.LearnZuId - 180) / 3f) - 2;
                                        } else if (Mathf.Floor(GlobalData.LearnZuId / 3) > 90 && Mathf.Floor(GlobalData.LearnZuId / 3) <= 120)
                                        {
                                            num = (int)Mathf.Ceil((GlobalData.LearnZuId - 270) / 3f) - 2;
                                        }
                                        Debug.Log("num:" + num);
                                        // Indices below 0 are raised to 0, so early lessons review
                                        // the first unit.
                                        if (num <= 0)
                                        {
                                            num = 0;
                                        }
                                        // ReserveStartUI.Num is that entry's Id minus one.
                                        ReserveStartUI.jd = jd["Data"].ValueAsArray()[num];
                                        ReserveStartUI.Num = jd["Data"].ValueAsArray()[num]["Id"].ValueAsInt() - 1;
                                        GlobalData.Instance.gameObject.AddComponent<ReserveStartUI>();
                                    });
                                }
                                else
                                {
                                    GlobalData.Instance.gameObject.AddComponent<LearnSetup1>();
                                }
                            }

                            break;
                        case 2:
                            HideAllFarme();
                            contentPane.visible = false;
                            GlobalData.Instance.gameObject.AddComponent<LearnSetup2>();
                            break;
                        case 3:
                            HideAllFarme();
                            contentPane.visible = false;
                            GlobalData.Instance.gameObject.AddComponent<LearnSetup3>();
                            break;

                        case 4:
                            HideAllFarme();
                            contentPane.visible = false;
                            // Step 4 opens the story lesson for ids up to 90 and the idiom lesson
                            // for 91 to 180, each at step 1; for higher ids neither is added.
                            if (GlobalData.LearnZuId <= 90)
                            {
                                StoryLearnUI.step = 1;
                                GlobalData.Instance.gameObject.AddComponent<StoryLearnUI>();
                            }
                            else if (GlobalData.LearnZuId > 90 && GlobalData.LearnZuId <= 180)
                            {
                                ChengYuLearnUI.step = 1;
                                GlobalData.Instance.gameObject.AddComponent<ChengYuLearnUI>();
                            }

                            break;
                        // Steps 5 to 7 open Game0, Game1 and Game2.
                        case 5:
                            HideAllFarme();
                            contentPane.visible = false;
                            GlobalData.Instance.gameObject.AddComponent<Game0>();
                            break;
                        case 6:
                            HideAllFarme();
                            contentPane.visible = false;
                            GlobalData.Instance.gameObject.AddComponent<Game1>();
                            break;
                        case 7:
                            HideAllFarme();
                            contentPane.visible = false;
                            GlobalData.Instance.gameObject.AddComponent<Game2>();
                            break;
                    }


                    break;
                // Each content button first clears learn-step downloads through
                // WebRequestDownloadItem.LearnSetupClear, then hides this screen and opens its
                // list screen.
                case "Btn_TangPoetry":
                    WebRequestDownloadItem.LearnSetupClear();
                    HideAllFarme();
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    contentPane.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<TangShiList>();
                    break;

                case "Btn_Review":
                    WebRequestDownloadItem.LearnSetupClear();
                    HideAllFarme();
                    contentPane.visible = false;
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    GlobalData.Instance.gameObject.AddComponent<ReserveUI>();
                    break;
                // Settings open only after JiaZhangQueRen is confirmed; cancelling restarts music
                // and restores the frames.
                case "Btn_Setting":
                    WebRequestDownloadItem.LearnSetupClear();
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    HideAllFarme();

                    JiaZhangQueRen jzq11 = GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>();


                    jzq11.CanelAction = () =>
                    {
                        if (GlobalData.Instance.GetComponent<MainUI>() != null)
                        {
                            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                        }
                        ShowAllFarme();
                    };
                    jzq11.ConfirmAction = () =>
                    {
                        contentPane.visible = false;
                        GlobalData.Instance.gameObject.AddComponent<SettingView>();
                    };


                    break;
                case "Btn_ZiKu":
                    WebRequestDownloadItem.LearnSetupClear();
                    HideAllFarme();
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    contentPane.visible = false;
                    Debug.Log(currentMapID);
                    // The character library screen depends on the map: ZiKu for map 1, then ZiKu2
                    // to ZiKu4. Any other map id opens nothing, with contentPane already hidden.
                    switch (currentMapID)
                    {
                        case 1:
                            GlobalData.Instance.gameObject.AddComponent<ZiKu>();
                            break;
                        case 2:
                            GlobalData.Instance.gameObject.AddComponent<ZiKu2>();
                            break;
                        case 3:
                            GlobalData.Instance.gameObject.AddComponent<ZiKu3>();
                            break;
                        case 4:
                            GlobalData.Instance.gameObject.AddComponent<ZiKu4>();
                            break;
                    }
                    break;

                case "Btn_ChildStory":
                    WebRequestDownloadItem.LearnSetupClear();
                    HideAllFarme();
                    contentPane.visible = false;
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    GlobalData.Instance.gameObject.AddComponent<StoryListUI>();
                    break;

                case "Btn_GuanZhu":
                    HideAllFarme();
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    GlobalData.Instance.gameObject.AddComponent<MyGuanZhu>();
                    break;

                case "Btn_XiaoGuo":
                    //跳转到小果加贝
                    HideAllFarme();
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    GlobalData.Instance.gameObject.AddComponent<XiaoGuoJiaBei>();
                    break;

                case "Btn_LeYuan":
                    WebRequestDownloadItem.LearnSetupClear();
                    HideAllFarme();
                    contentPane.visible = false;
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    GlobalData.Instance.gameObject.AddComponent<HappySquareUI>();
                    break;

                case "Btn_Achievement":
                    HideAllFarme();
                    contentPane.visible = false;
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    GlobalData.Instance.gameObject.AddComponent<AchievementUI>();
                    break;

                // For VIP users this button only shows the VIP end date; for others it opens VIPUI
                // after JiaZhangQueRen is confirmed.
                case "Btn_SJKC":
                    if (GlobalData.IsVIP)
                    {
                        HideAllFarme();
                        GlobalData.Instance.popTip.Show("您的VIP的截止时间为：" + GlobalData.VipEndTime + ",如有疑问请联系客服，客服电话：400-000-0000！", PopType.POPTYPE_CONFIRM, () =>
                        {

                            ShowAllFarme();
                        });
                        return;
                    }
                    HideAllFarme();
                    JiaZhangQueRen jiaZhang = GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>();
                    jiaZhang.CanelAction = () =>
                    {
                        ShowAllFarme();
                        GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                    };
                    jiaZhang.ConfirmAction = () =>
                    {
                        GlobalData.Instance.gameObject.AddComponent<VIPUI>();
                    };
                    break;
                case "Btn_Vip":
                    HideAllFarme();
                    GlobalData.Instance.popTip.Show("您的VIP的截止时间为：" + GlobalData.VipEndTime + ",如有疑问请联系客服，客服电话：400-000-0000！", PopType.POPTYPE_CONFIRM, () =>
                    {

                        ShowAllFarme();
                    });
                    return;
                // Scanning is refused on TV, web and "bbk"; elsewhere SaoMaLogin is added and
                // ShowSaoSao is called on it.
                case "Btn_SaoSao":
                    if (IsTv || IsWeb || GlobalData.Platform=="bbk")
                    {
                        HideAllFarme();
                        GlobalData.Instance.popTip.Show("请在移动设备上进行！", PopType.POPTYPE_CONFIRM, () =>
                        {

                            ShowAllFarme();
                        });
                    }
                    else
                    {
                      
                        GlobalData.Instance.gameObject.AddComponent<SaoMaLogin>().ShowSaoSao();
                    }

                    break;
                // The proposal button opens the app store page through GlobalData.GotoAppStore
                // after confirmation.
                case "Btn_Proposal":
                    JiaZhangQueRen jiaZhang1 = GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>();
                    jiaZhang1.CanelAction = () =>
                    {
                        if (GlobalData.Instance.GetComponent<MainUI>() != null)
                        {
                            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                        }
                        ShowAllFarme();
                    };
                    jiaZhang1.ConfirmAction = () =>
                    {
                        GlobalData.GotoAppStore();
                    };
                    break;
                case "Btn_ChengYu":
                    WebRequestDownloadItem.LearnSetupClear();
                    HideAllFarme();
                    contentPane.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<ChengYuListUI>();

                    break;
                case "Btn_SLQM":
                    WebRequestDownloadItem.LearnSetupClear();
                    HideAllFarme();
                    contentPane.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<SLQMListUI>();
                    break;
                case "Btn_SZJ":
                    WebRequestDownloadItem.LearnSetupClear();
                    HideAllFarme();
                    contentPane.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<SZJListUI>();
                    break;
                case "Btn_LWDJ":
                    WebRequestDownloadItem.LearnSetupClear();
                    HideAllFarme();
                    contentPane.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<LWDYListUI>();
                    break;
                case "Btn_DZG":
                    WebRequestDownloadItem.LearnSetupClear();
                    HideAllFarme();
                    contentPane.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<DiZiGuiListUI>();
                    break;
                // Feedback form opens over contentPane after confirmation; the text must be
                // non-empty and at least 5 characters before the Feedback request is sent.
                case "Btn_JY":
                    JiaZhangQueRen jiaZhang2 = GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>();
                    jiaZhang2.CanelAction = () =>
                    {
                        GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                        ShowAllFarme();

                    };
                    jiaZhang2.ConfirmAction = () =>
                    {

                        GComponent Com_JianYi = contentPane.AddChild(UIPackage.CreateObject("MainUI", "Com_JianYi")).asCom;
                        Com_JianYi.width = contentPane.width;
                        Com_JianYi.height = contentPane.height;
                        Com_JianYi.GetChild("Btn_Send").onClick.Add(() =>
                        {
                            if (string.IsNullOrEmpty(Com_JianYi.GetChild("Text_Message").asTextInput.text))
                            {
                                GlobalData.Instance.popTip.Show("建议不能为空！", PopType.POPTYPE_RIGTH_CLOSE);
                                return;
                            }
                            if (Com_JianYi.GetChild("Text_Message").asTextInput.text.Length < 5)
                            {
                                GlobalData.Instance.popTip.Show("建议不能小于5个字！", PopType.POPTYPE_RIGTH_CLOSE);
                                return;
                            }
                            XmlCommand.Feedback(Com_JianYi.GetChild("Text_Message").asTextInput.text, loader);

                            loader.StartLoad(() =>
                            {
                                jd = JsonMapper.ToObject(loader.GetString("Feedback"));
                                // On Code 0 the frames are cleared and, once the success prompt
                                // closes, the form is disposed and music restarts; any other code
                                // shows the server message and keeps the form open.
                                if (jd["Code"].ValueAsInt() == 0)
                                {
                                    RemoveAllFarme();
                                    GlobalData.Instance.popTip.Show("留下建议成功！", PopType.POPTYPE_CONFIRM, () =>
                                     {
                                         Com_JianYi.Dispose();
                                         GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                                     },time:3);

                                }
                                else
                                {
                                    GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE);
                                }
                            }, null, false, true);
                        });
                        // Closing without sending disposes the form and restarts music.
                        Com_JianYi.GetChild("Btn_Close").onClick.Add(() =>
                        {
                            Com_JianYi.Dispose();
                            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                        });




                    };
                    break;


                case "Btn_HuoDong":
                    HideAllFarme();
                    contentPane.visible = false;
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    GlobalData.Instance.gameObject.AddComponent<HuoDongUI>();
                    break;
                case "Btn_TBTX":
                    HideAllFarme();
                    contentPane.visible = false;
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    GlobalData.Instance.gameObject.AddComponent<TongBanTongXue>();
                    break;
                case "Btn_Help":
                    HideAllFarme();
                    contentPane.visible = false;
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    GlobalData.Instance.gameObject.AddComponent<UserHelpUI>();
                    break;
                // With no works (ZPCount 0), only a prompt is shown; otherwise MyLeYuanWork opens.
                case "Btn_BBWork":
                    if (GlobalData.ZPCount == 0)
                    {
                        HideAllFarme();
                        GlobalData.Instance.popTip.Show("宝宝还没有作品，赶快到“唐诗朗读”和“开心广场”上传录音作品吧。", PopType.POPTYPE_CONFIRM, () =>
                        {
                            ShowAllFarme();
                        });
                        return;
                    }
                    HideAllFarme();
                    contentPane.visible = false;
                    AudioManager.AudioManagerDispose();
                    PlayClickSound();
                    GlobalData.Instance.gameObject.AddComponent<MyLeYuanWork>();
                    break;
            }
        }
        /// <summary>
        /// Returns the view to the map of the current lesson, used when a locked map's prompt
        /// closes. TV rebuilds the single map item as the arrow handlers do; other builds scroll
        /// there with animation. Afterwards the previous arrow is hidden and the next arrow shown,
        /// whatever map that is.
        /// </summary>
        void MainSenceRoll()
        {
            if (IsTv)
            {
                RemoveAllFarme();
                // Same 90-id bands as ShowUI; above 360 the static currentMapID keeps its value.
                if (GlobalData.LearnZuId <= 90)
                {
                    currentMapID = 1;
                }
                else if (GlobalData.LearnZuId > 90 && GlobalData.LearnZuId <= 180)
                {
                    currentMapID = 2;
                }
                else if (GlobalData.LearnZuId > 180 && GlobalData.LearnZuId <= 270)
                {
                    currentMapID = 3;
                }
                else if (GlobalData.LearnZuId > 270 && GlobalData.LearnZuId <= 360)
                {
                    currentMapID = 4;
                }
                List_Map.RemoveChildrenToPool();//移除组件
                GComponent com_Map = List_Map.AddItemFromPool("ui://MainUI/Map" + currentMapID).asCom;
                CurrentMainCom = List_Map.GetChildAt(0).asCom;
                switch (currentMapID)
                {
                    case 1:
                        com_Map.GetChild("Btn_TangPoetry").onClick.Add(OnClick);
                        com_Map.GetChild("Btn_ChildStory").onClick.Add(OnClick);
                        com_Map.GetChild("Btn_LeYuan").onClick.Add(OnClick);
                        CurrentMainCom = com_Map;
                        break;
                    case 2:
                        com_Map.GetChild("Btn_TangPoetry").onClick.Add(OnClick);
                        com_Map.GetChild("Btn_ChengYu").onClick.Add(OnClick);
                        break;
                    case 3:
                        com_Map.GetChild("Btn_SLQM").onClick.Add(OnClick);
                        com_Map.GetChild("Btn_SZJ").onClick.Add(OnClick);
                        break;
                    case 4:
                        com_Map.GetChild("Btn_LWDJ").onClick.Add(OnClick);
                        com_Map.GetChild("Btn_DZG").onClick.Add(OnClick);
                        break;
                }

                com_Map.GetChild("Btn_LearnCenter").onClick.Add(OnClick);
                com_Map.GetChild("Btn_Review").onClick.Add(OnClick);
                com_Map.width = contentPane.width;
                com_Map.height = contentPane.height;
                AddTVFarme();//添加tv框
            } else
            {
                if (GlobalData.LearnZuId <= 90)
                {
                    currentMapID = 1;
                } 
                else if (GlobalData.LearnZuId > 90 && GlobalData.LearnZuId <= 180)
                {
                    currentMapID = 2;
                } 
                else if (GlobalData.LearnZuId > 180 && GlobalData.LearnZuId <= 270)
                {
                    currentMapID = 3;
                } 
                else if (GlobalData.LearnZuId > 270 && GlobalData.LearnZuId <= 360)
                {
                    currentMapID = 4;
                }
                // The page index is read right after an animated scroll starts; onScrollEnd sets
                // currentMapID again when the scroll settles.
                List_Map.ScrollToView(currentMapID - 1, true);
                currentMapID = scrollPane.currentPageX + 1;
            }

            if (IsTv || IsWeb
                            || Application.platform == RuntimePlatform.Android
                            || Application.platform == RuntimePlatform.WindowsEditor
                            || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Btn_Last.visible = false;
                Btn_Next.visible = true;
            }
        }

        /// <summary>
        /// Plays the "hwxd.mp3" prompt after a locked map is clicked, using the same platform paths
        /// as the badge files; the background music starts again when the prompt ends.
        /// </summary>
        void PlayNoLearnMp3()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/hwxd.mp3", "hwxd.mp3");
            } else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/mp3/hwxd.mp3", "hwxd.mp3");
            } else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/mp3/hwxd.mp3", "hwxd.mp3");
            }
            loader.StartLoad(() =>
           {
               AudioManager.AudioManagerDispose();//音频播放器重置 
               AudioManager.AddAudioEffectBAudio(loader.GetAudio("hwxd.mp3"));
               // PlayBackGround is passed as the completion callback, so music resumes only after
               // the prompt has finished.
               AudioManager.Play_AudioEffectBDic(PlayBackGround);//播放循环BGM
           }, null, false, false);
        }
        /// <summary>
        /// Unity pause callback. Going to the background records the day of the month; coming back
        /// compares it and reloads the game when it differs.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Debug.Log("进入了后台");
                day = DateTime.Today.Day;
            }
            else
            {
                Debug.Log("进入了前台台");
                // Only the day of the month is compared, so a resume on the same day number of a
                // later month does not reload.
                if (DateTime.Today.Day != day)
                {
                    ReLoadGame();
                }
            }

        }

        /// <summary>
        /// Asks the user, then tears down the screen as ResertGame does: three canvases are
        /// deactivated, all FairyGUI packages removed, root children removed and disposed, and
        /// scene 0 loaded.
        /// </summary>
        public void ReLoadGame()
        {
            AudioManager.AudioManagerDispose();
            GlobalData.Instance.popTip.Show("日期已变更，将重新加载学习数据", PopType.POPTYPE_CONFIRM, () =>
            {
                GlobalData.Instance.QRCodeCanvas.gameObject.SetActive(false);
                GlobalData.Instance.CameraCanvas.gameObject.SetActive(false);
                GlobalData.Instance.StartLogoCanvas.gameObject.SetActive(false);
                // Packages are removed before the scene reload, so the next Start adds "MainUI"
                // again from scratch.
                FairyGUI.UIPackage.RemoveAllPackages();
                FairyGUI.GRoot.inst.RemoveChildren(0, FairyGUI.GRoot.inst.numChildren, true);
                UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            },time:5);
        }

        /// <summary>
        /// Same teardown as ReLoadGame with no prompt; Start calls it when the first asset load
        /// fails.
        /// </summary>
        public void ResertGame()
        {
            AudioManager.AudioManagerDispose();
            GlobalData.Instance.QRCodeCanvas.gameObject.SetActive(false);
            GlobalData.Instance.CameraCanvas.gameObject.SetActive(false);
            GlobalData.Instance.StartLogoCanvas.gameObject.SetActive(false);
            FairyGUI.UIPackage.RemoveAllPackages();
            FairyGUI.GRoot.inst.RemoveChildren(0, FairyGUI.GRoot.inst.numChildren, true);
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);

        }
        /// <summary>
        /// Runs every frame after the base update; web builds skip the time limit.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (IsWeb) return;
            // ChangeTime gives minutes past the last whole hour as a two-digit string, and the
            // prompt shows once that exceeds GlobalData.LearnTime. Example: 1290 seconds is "21",
            // which passes a limit of 20. Confirming the prompt quits the app.
            learnTimes += Time.deltaTime; //计算时间
            //分钟
            if (int.Parse(ChangeTime(learnTimes)) > GlobalData.LearnTime)
            {
                GlobalData.Instance.popTip.Show("小朋友，你已经学习超过" + GlobalData.LearnTime + "分钟了,放松下眼睛,先去休息一下吧！(如果要改变学习限制时长，请到主界面的右上角设置-学习参数里设置！)", PopType.POPTYPE_CONFIRM, () =>
                {//退出游戏
                    Application.Quit();
                });
            }


        }
        /// <summary>
        /// Turns seconds into a minute string. Whole hours are taken out first, so the result stays
        /// between "00" and "59". Example: 3720 seconds gives hour 1 and "02".
        /// </summary>
        string ChangeTime(float time)
        {
            string t;
            int hour = (int)time / (60 * 60);
            int min = (int)(time - hour * 3600) / 60;

            // Minutes under 10 get a leading zero; int.Parse in Update reads them back as plain
            // numbers.
            if (min < 10)
            {
                t = "0" + min;
            }
            else
            {
                t = "" + min;
            }

            return t;
        }
        /// <summary>
        /// Only defers to the base class; the InvokeRepeating calls started here are not cancelled
        /// in this method.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

        }
    }
}
