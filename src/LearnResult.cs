/*
 * Shows the results screen after a learning session. Start sums the recorded teaching and practice
 * times, averages three game rates and loads the screen's package and two completion sounds;
 * ShowUI then fills in counts, times, speed and an index capped at 999. Unless today's task is
 * already done, ShowUI either sends the review's wrong characters or reports the finished group to
 * the server. In those server paths the Next and Return buttons stay locked at least until the
 * request, or the achievement sound after it, completes. Both buttons dispose the screen, and
 * OnDestroy then brings back the first of several parent screens found on GlobalData.Instance.
 */
using System;
using FairyGUI;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

namespace dorronor
{
    public class LearnResult : FGUI
    {
        /// <summary>
        /// Labels are looked up in ShowUI only after the package is added to the screen, so they
        /// are null before then.
        /// </summary>
        private GTextField Text_LearnNew;
        private GTextField Text_TeachTime;
        private GTextField Text_PracticeTime;
        private GTextField Text_LearnNum;
        private GTextField Text_LearnAccuracy;
        public GTextField Text_LearnIndex;
        /// <summary>
        /// Total teaching time in seconds, the sum of the three setup steps; ShowUI raises it to 1
        /// if it is 0.
        /// </summary>
        private int LearnTeachTime;
        /// <summary>
        /// Total practice time in seconds from the two practice games; ShowUI also raises it to 1
        /// if it is 0.
        /// </summary>
        private int LearnPracticeTime;
        /// <summary>
        /// Group id sent to FinishWords; it stays 1 in review mode, where Start does not read it
        /// from LearnJson.
        /// </summary>
        private int zuid = 1;
        /// <summary>
        /// Average of the three game rates, truncated to a whole percentage: 90, 85 and 71 give 246
        /// / 3 = 82.
        /// </summary>
        private float GameRate;
        private MainUI mainUI;
        /// <summary>
        /// Static, so it lasts across result screens; once it is set, every later completion plays
        /// complete.mp3 rather than complete1.mp3.
        /// </summary>
        public static bool isFirstLearnDone = false;

        public void Start()
        {
            PlayerPrefs.SetInt("LearnSetup", 1);
            float teachTime1;
            // Each step's recorded time is used when it is nonzero; teaching steps default to 10
            // seconds and the two practice games to 20, so with nothing recorded the totals are 30
            // and 40.
            if (LearnSetup1.LearnTime != 0)
            {
                teachTime1 = (int)LearnSetup1.LearnTime;
            }
            else
            {
                teachTime1 = 10;
            }
            float teachTime2;
            if (LearnSetup2.LearnTime != 0)
            {
                teachTime2 = (int)LearnSetup2.LearnTime;
            }
            else
            {
                teachTime2 = 10;
            }
            float teachTime3;
            if (LearnSetup3.LearnTime != 0)
            {
                teachTime3 = (int)LearnSetup3.LearnTime;
            }
            else
            {
                teachTime3 = 10;
            }
            float practiceTime1;
            if (Game0.LearnTime != 0)
            {
                practiceTime1 = (int)Game0.LearnTime;
            }
            else
            {
                practiceTime1 = 20;
            }
            float practiceTime2;
            if (Game1.LearnTime != 0)
            {
                practiceTime2 = (int)Game1.LearnTime;
            }
            else
            {
                practiceTime2 = 20;
            }
            // Each part is cast to int before summing, so fractional recorded times are truncated.
            LearnTeachTime = (int)teachTime1 + (int)teachTime2 + (int)teachTime3;
            LearnPracticeTime =(int)practiceTime1 + (int)practiceTime2;

            Debug.Log("游戏过关时间:" + LearnPracticeTime);
            if (!GlobalData.IsReview)
            {
                zuid = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
            }

            // The cast keeps the rate a whole number, so it later shows as, say, 82% and is sent
            // as an int.
            GameRate =(int)((Game0.game0Rate + Game1.game1Rate + Game2.game2Rate) / 3f);
            //提示音
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/complete.mp3");
            // Both completion sounds load together with the UI package, so ShowUI can take either
            // from the loader without another request.
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/complete1.mp3");
            // On web the package comes as an asset bundle from the web server, and otherwise it is
            // added from local resources. In either case ShowUI runs only after the load succeeds,
            // and a failed load disposes the screen.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "learnsetup.unity3d");
                loader.StartLoad(()=>
                    {
                        AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "learnsetup.unity3d"));
                        ShowUI();

                    },()=>
                    {
                        Dispose(false);
                    });
            }
            else
            {
                loader.StartLoad(() =>
                {
                    AddGuiResByLocal("learnsetup");
                    ShowUI();

                }, () =>
                {
                    Dispose(false);
                });
            }
        }

        /// <summary>
        /// Calls AddFarme on the two buttons; it runs whenever they become usable again, including
        /// after the medal popup is closed.
        /// </summary>
        private void AddTVFarme()
        {
            AddFarme(contentPane.GetChild("Btn_Next"));
            AddFarme(contentPane.GetChild("Btn_Return"));
        }
        private void ShowUI()
        {
            if (!GlobalData.IsReview)
            {
                SZPublicLoader.tangshizuid = GlobalData.LearnZuId;
            }
          
            // contentPane exists only after AddGuiToScreen, so every GetChild lookup must come
            // after this call.
            AddGuiToScreen("LearnSetup", "LearnResult");
            Text_LearnNew = contentPane.GetChild("Text_LearnNew").asTextField;
            Text_TeachTime = contentPane.GetChild("Text_TeachTime").asTextField;
            Text_PracticeTime = contentPane.GetChild("Text_PracticeTime").asTextField;
            Text_LearnNum = contentPane.GetChild("Text_LearnNum").asTextField;
            Text_LearnAccuracy = contentPane.GetChild("Text_LearnAccuracy").asTextField;
            Text_LearnIndex = contentPane.GetChild("Text_LearnIndex").asTextField;

            contentPane.GetChild("Btn_Next").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            // Both buttons start locked; the branches at the end of this method unlock them once
            // their work is done.
            contentPane.GetChild("Btn_Next").touchable = false;
            contentPane.GetChild("Btn_Return").touchable = false;
            Text_LearnNew.text = GlobalData.LearnZiCount + "";
            // Zero totals are raised to 1 so that the speed calculation below never divides by
            // zero.
            if (LearnTeachTime == 0)
            {
                LearnTeachTime = 1;
            }
            if (LearnPracticeTime == 0)
            {
                LearnPracticeTime = 1;
            }
            // Above 60 seconds the teaching time shows as minutes and leftover seconds, so 130
            // gives 2 and 10 with the minute sign between them; exactly 60 stays as plain seconds.
            if (LearnTeachTime > 60)
            {
                var minute1 = LearnTeachTime / 60;
                Text_TeachTime.text = minute1 + "分" + (LearnTeachTime - 60 * minute1);
            }
            else
            {
                Text_TeachTime.text = LearnTeachTime + "";
            }

            if (LearnPracticeTime > 60)
            {
                var minute2 = LearnPracticeTime / 60;
                Text_LearnAccuracy.text = minute2 + "分" + (LearnPracticeTime - 60 * minute2);
            }
            else
            {
                Text_LearnAccuracy.text = LearnPracticeTime + "";
            }
            Text_LearnAccuracy.text = GameRate + "%";
            // The practice time is shown as plain seconds, without the minute split used for
            // teaching time.
            Text_PracticeTime.text = LearnPracticeTime + "";

            int lNum = 0;
            // Speed in characters per minute, truncated: 10 characters over 30 + 40 = 70 seconds
            // give 10 / 70 * 60 = 8.57, shown as 8. A result of 0 is shown as 1.
            lNum = (int)((float)GlobalData.LearnZiCount / (LearnTeachTime + LearnPracticeTime) * 60);
            if (lNum == 0)
            {
                lNum = 1;
            }
            Text_LearnNum.text = lNum.ToString();
            // The index is the rate percentage times the speed. For example, rate 80 and speed 5
            // give 0.8 * 5 * 100 = 400. The float product can miss the whole number by a little
            // (0.91 * 7 * 100 = 637.00006), so it is rounded before it is shown and parsed.
            Text_LearnIndex.text = Math.Round(GameRate / 100 * lNum * 100).ToString();
            // The rounded value has no fraction, so it parses as an int; anything over 999, such
            // as rate 100 at 12 per minute (1200), is capped.
            if (int.Parse(Text_LearnIndex.text)>999)
            {
                Text_LearnIndex.text = "999";
            }
            // Word holds the group's characters separated by '|'. It must have at least
            // LearnZiCount entries, or the indexing in the loops below throws.
            var word = GlobalData.LearnJson["Data"]["Word"].ValueAsString();

            // Maps with id up to 2 use List_Com1; later maps hide it and Group_CJ and fill
            // List_Com2 instead.
            if (MainUI.currentMapID <= 2)
            {
                var list = contentPane.GetChild("List_Com1").asList;
                // Items from an earlier fill go back to the pool before one item per learned
                // character is added.
                list.RemoveChildrenToPool();
                list.touchable = false;
                for (int i = 0; i < GlobalData.LearnZiCount; i++)
                {
                    GComponent com = list.AddItemFromPool().asCom;
                    com.GetChild("Text_Zi").asTextField.text = word.Split('|')[i];
                }
            }
            else
            {
                contentPane.GetChild("List_Com1").visible = false;
                contentPane.GetChild("Group_CJ").visible = false;
                var list = contentPane.GetChild("List_Com2").asList;
                list.visible = true;
                list.RemoveChildrenToPool();
                list.touchable = false;
                for (int i = 0; i < GlobalData.LearnZiCount; i++)
                {
                    GComponent com = list.AddItemFromPool().asCom;
                    com.GetChild("Text_Zi").asTextField.text = word.Split('|')[i];
                }
            }
            
            (contentPane.GetChild("Loader_TangShi").asLoader as MyGLoader).AddUrl(
     GlobalData.LibRemote + "tangshi/pic/" + GlobalData.LearnJson["Data"]["ZuId"] + "_1.png");
            // Only the title is checked for null; zuozhe is read without a check.
            if (GlobalData.LearnJson["Data"]["biaoti"]!=null)
            {
                contentPane.GetChild("Text_TSName").asTextField.text =
                    GlobalData.LearnJson["Data"]["biaoti"].ValueAsString();
            }
            contentPane.GetChild("Text_TSIntroduce").asTextField.text =
                GlobalData.LearnJson["Data"]["zuozhe"].ValueAsString();

            // Once today's task is done, nothing is sent and both buttons unlock at once.
            if (!GlobalData.IsTodayTaskDone)
            {
                if (GlobalData.IsReview)
                {
                    // When review was opened from one of these screens, the wrong characters are
                    // not removed and the buttons unlock straight away.
                    if (GlobalData.Instance.GetComponent<ReserveChoiceUI>() != null || GlobalData.Instance.GetComponent<ZiKu>() != null || GlobalData.Instance.GetComponent<ZiKu2>() != null || GlobalData.Instance.GetComponent<ZiKu3>() != null || GlobalData.Instance.GetComponent<ZiKu4>() != null || GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null || GlobalData.Instance.GetComponent<ZiLearnDoneUI>() != null)
                    {
                        contentPane.GetChild("Btn_Next").touchable = true;
                        contentPane.GetChild("Btn_Return").touchable = true;
                        AddTVFarme();
                        return;
                    }
                    // Otherwise the removal request is queued, and the buttons unlock only when it
                    // finishes.
                    XmlCommand.RemoveCuoZi(GlobalData.ReviewWrongZi, loader);

                    loader.StartLoad(() =>
                    {
                        contentPane.GetChild("Btn_Next").touchable = true;
                        contentPane.GetChild("Btn_Return").touchable = true;
                        AddTVFarme();
                    }, () =>
                    {
                        Dispose(false);
                    }, true);

                }
                else
                {
                    // When all characters are already learned, no FinishWords report is sent.
                    if (GlobalData.ZiAllLearnDone)
                    {
                        contentPane.GetChild("Btn_Next").touchable = true;
                        contentPane.GetChild("Btn_Return").touchable = true;
                        AddTVFarme();
                    }
                    else
                    {
                        // The clip added below is not played yet; the Play_AudioEffectBDic call in
                        // PlayAchIeveMent runs only after the server replies.
                        AudioManager.AudioManagerDispose();
                        // complete1.mp3 plays only for the first completion in DayGroup2 while the
                        // app runs; every other case uses complete.mp3.
                        if (!isFirstLearnDone)
                        {
                            if (GlobalData.DayGroup2)
                            {
                                isFirstLearnDone = true;
                                AudioManager.AddAudioEffectBAudio(loader.GetAudio(GlobalData.LibRemote + "mp3/complete1.mp3"), 0,null);
                            }
                            else
                            {
                               AudioManager.AddAudioEffectBAudio(loader.GetAudio(GlobalData.LibRemote + "mp3/complete.mp3"), 0, null);
                            }
                        }
                        else
                        {
                            AudioManager.AddAudioEffectBAudio(loader.GetAudio(GlobalData.LibRemote + "mp3/complete.mp3"), 0, null);
                        }
                        // The clip is taken from the loader before loader.Init runs and before the
                        // FinishWords request is queued on it.
                        loader.Init();
                        // Reports the group id, both time totals, the whole-number rate and the
                        // capped index shown on screen.
                        XmlCommand.FinishWords(zuid, LearnTeachTime, LearnPracticeTime, (int) GameRate,
                            int.Parse(Text_LearnIndex.text),loader);

                        loader.StartLoad(() =>
                        {
                            JsonData thisData = JsonMapper.ToObject(loader.GetString("FinishWords"));
                            // Code 0 means the report was accepted. Any other code shows the
                            // server's Msg, and the achievement plays only after the user confirms
                            // it.
                            if (thisData["Code"].ValueAsInt() == 0)
                            {
                                // On TV and web the achievement always plays. Elsewhere, with
                                // WeChat installed, the DaKa component is added instead of playing
                                // the achievement here.
                                if (IsTv||IsWeb)
                                {
                                    PlayAchIeveMent();
                                }
                                else
                                {
                                    if (GlobalData.IsWeiXinInstall && !GlobalData.IsTodayTaskDone)
                                    {
                                        GlobalData.Instance.gameObject.AddComponent<DaKa>();
                                    }
                                    else
                                    {
                                        PlayAchIeveMent();
                                    }
                                }
                            }
                            else
                            {
                                GlobalData.Instance.popTip.Show(thisData["Msg"].ValueAsString(), PopType.POPTYPE_CONFIRM,(() =>
                                {
                                    PlayAchIeveMent();
                                }));
                            }
                        }, () =>
                        {
                            Dispose(false);
                        }, true);
                    }

                }

            }
            else
            {
                contentPane.GetChild("Btn_Next").touchable = true;
                contentPane.GetChild("Btn_Return").touchable = true;
                AddTVFarme();
            }
        }

        /// <summary>
        /// Plays the queued audio. In the callback given to Play_AudioEffectBDic it restores the
        /// button frames and unlocks both buttons; for milestone groups 1, 4, 90, 180 and 360 it
        /// also opens medals 1 to 5, and any other group opens none.
        /// </summary>
        public void PlayAchIeveMent()
        {
            AudioManager.Play_AudioEffectBDic(()=> 
            {
                AddTVFarme();
                switch (GlobalData.LearnZuId)
                {
                    case 1:
                        AddAchieveUI(1);
                        break;
                    case 4:
                        AddAchieveUI(2);
                        break;
                    case 90:
                        AddAchieveUI(3);
                        break;
                    case 180:
                        AddAchieveUI(4);
                        break;
                    case 360:
                        AddAchieveUI(5);
                        break;
                    default:
                        break;
                }
                contentPane.GetChild("Btn_Next").touchable = true;
                contentPane.GetChild("Btn_Return").touchable = true;
            });
        }

        /// <summary>
        /// Opens a full-size medal popup for medal num (1 to 5) over this screen, loads its picture
        /// and sound, then shows them with the medal's text.
        /// </summary>
        private void AddAchieveUI(int num)
        {
            GComponent AchieveOpen = UIPackage.CreateObject("Public", "AchieveOpen").asCom;
            AchieveOpen.width = contentPane.width;
            AchieveOpen.height = contentPane.height;
            // The lock icon is hidden and both texts are blanked, so nothing stale shows while the
            // assets load.
            AchieveOpen.GetChild("Img_Suo").visible = false;
            contentPane.AddChild(AchieveOpen);
            AchieveOpen.GetChild("Text_GetCondition").asTextField.text = "";
            AchieveOpen.GetChild("Text_Introduce").asTextField.text = "";

            if (IsWeb)
            {
                loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "chengjiu/pic/" + num + "_1.png",
                    "chengjiu/pic/" + num + "_1.png");
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "chengjiu/mp3/" + num + "_2.mp3",
                    "chengjiu/mp3/" + num + "_2.mp3");
            }
            else
            {
                if (Application.platform == RuntimePlatform.Android ||
                    Application.platform == RuntimePlatform.WindowsEditor)
                {
                    loader.AddList(LoadFileType.Images,
                        Application.streamingAssetsPath + "/chengjiu/pic/" + num + "_1.png",
                        "chengjiu/pic/" + num + "_1.png");
                    loader.AddList(LoadFileType.Audio,
                        Application.streamingAssetsPath + "/chengjiu/mp3/" + num + "_2.mp3",
                        "chengjiu/mp3/" + num + "_2.mp3");
                }
                else if (Application.platform == RuntimePlatform.OSXEditor ||
                         Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    loader.AddList(LoadFileType.Images,
                        "file://" + Application.streamingAssetsPath + "/chengjiu/pic/" + num + "_1.png",
                        "chengjiu/pic/" + num + "_1.png");
                    loader.AddList(LoadFileType.Audio,
                        "file://" + Application.streamingAssetsPath + "/chengjiu/mp3/" + num + "_2.mp3",
                        "chengjiu/mp3/" + num + "_2.mp3");
                }
            }

            loader.StartLoad(() =>
            {

                // Earlier audio is cleared before the medal sound is added and played.
                AudioManager.AudioManagerDispose();
                AudioManager.AddAudioEffectBAudio(loader.GetAudio("chengjiu/mp3/" + num + "_2.mp3"), 0,null);
                AudioManager.Play_AudioEffectBDic(null);
                // Frames move to the close button alone, so it is the only framed control while
                // the popup is open.
                RemoveAllFarme();
                AddFarme(AchieveOpen.GetChild("Btn_Close"));
                AchieveOpen.GetController("c1").SetSelectedIndex(0);
                // Numbers outside 1 to 5 leave the introduction blank.
                switch (num)
                {
                    case 1:
                        AchieveOpen.GetChild("Text_Introduce").asTextField.text = "恭喜你，完成了第1组识字任务，获得了“识字小秀才”的勋章！";
                        break;
                    case 2:
                        AchieveOpen.GetChild("Text_Introduce").asTextField.text = "恭喜你，完成了第4组识字任务，获得了“识字小举人”的勋章！";
                        break;
                    case 3:
                        AchieveOpen.GetChild("Text_Introduce").asTextField.text = "恭喜你，完成了第90组识字任务，获得了“识字小进士”的勋章！";
                        break;
                    case 4:
                        AchieveOpen.GetChild("Text_Introduce").asTextField.text = "恭喜你，完成了第180组识字任务，获得了“识字小榜眼”的勋章！";
                        break;
                    case 5:
                        AchieveOpen.GetChild("Text_Introduce").asTextField.text = "恭喜你，完成了第360组识字任务，获得了“识字小状元”的勋章！";
                        break;
                }
                (AchieveOpen.GetChild("Loader_Img").asLoader as MyGLoader).texture = new NTexture(loader.GetTextureData("chengjiu/pic/" + num + "_1.png"));
            }, () =>
            {
                Dispose(false);
            },false,true);

            // The handler is attached right away, so the popup can be closed before loading
            // finishes. Closing disposes the image loader and the popup, clears audio and gives
            // the frames back to Next and Return.
            AchieveOpen.GetChild("Btn_Close").onClick.Add(() =>
            {
                RemoveAllFarme();
                AchieveOpen.GetChild("Loader_Img").asLoader.Dispose();
                AchieveOpen.Dispose();
                AudioManager.AudioManagerDispose();

                AddTVFarme();
            });
        }

        /// <summary>
        /// Both buttons act the same: if one of the listed screens is attached to
        /// GlobalData.Instance, the screen disposes with false, and otherwise with true. This list
        /// checks ReserveUI, whereas ShowUI's list checks ReserveChoiceUI.
        /// </summary>
        private void OnClick(EventContext e)
        {
            var name = (e.sender as GObject).name;
            Debug.Log(name);
            if (name == "Btn_Return" || name == "Btn_Next")
            {
                if (GlobalData.Instance.GetComponent<ZiKu>() != null || GlobalData.Instance.GetComponent<ZiKu2>() != null || GlobalData.Instance.GetComponent<ZiKu3>() != null || GlobalData.Instance.GetComponent<ZiKu4>() != null || GlobalData.Instance.GetComponent<ReserveUI>() != null || GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null || GlobalData.Instance.GetComponent<ZiLearnDoneUI>() != null)
                {
                    Dispose(false);
                    return;
                }

                Dispose(true);
            }
        }


        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Restores only the first screen found, in this order: ReserveWrongUI, DayTaskLearnDoneUI,
        /// ReserveChoiceUI, ZiKu to ZiKu4, ZiLearnDoneUI, and then MainUI as the fallback. The
        /// restored screen gets its frames back and is made visible.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Only this ReserveWrongUI branch leaves StoryLearnUI.step unchanged; every other
            // branch resets it to 1.
            if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
            {
                GlobalData.Instance.GetComponent<ReserveWrongUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ReserveWrongUI>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null)
            {
                StoryLearnUI.step = 1;
                GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<ReserveChoiceUI>() != null)
            {
                StoryLearnUI.step = 1;
                GlobalData.Instance.GetComponent<ReserveChoiceUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ReserveChoiceUI>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<ZiKu>() != null)
            {
                StoryLearnUI.step = 1;
                GlobalData.Instance.GetComponent<ZiKu>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiKu>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<ZiKu2>() != null)
            {
                StoryLearnUI.step = 1;
                GlobalData.Instance.GetComponent<ZiKu2>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiKu2>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<ZiKu3>() != null)
            {
                StoryLearnUI.step = 1;
                GlobalData.Instance.GetComponent<ZiKu3>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiKu3>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<ZiKu4>() != null)
            {
                StoryLearnUI.step = 1;
                GlobalData.Instance.GetComponent<ZiKu4>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiKu4>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<ZiLearnDoneUI>() != null)
            {
                StoryLearnUI.step = 1;
                GlobalData.Instance.GetComponent<ZiLearnDoneUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiLearnDoneUI>().contentPane.visible = true;
            }
            else
            {
                // MainUI, as the fallback, also gets ChangeState(true) before its pane is shown.
                StoryLearnUI.step = 1;
                GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<MainUI>().ChangeState(true);
                GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
            }

        }
    }
}
