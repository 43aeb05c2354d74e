/*
 * Runs a four-choice quiz in which the target word's audio plays and the player picks that word
 * from four buttons; the result goes on to the next game. Awake queues the lesson's UI bundle, the
 * per-word audio and the feedback clips, and the loader calls ShowUI once they are in. ShowUI
 * builds the screen, shuffles the lesson words and the distractor pool, and SetZi then sets up
 * each round. OnClick scores a pick and plays a success or fail transition whose end calls
 * SetMovieNormal, which starts the next round or calls GameEnd. currentZiNum moves forward only on
 * correct picks. OnDestroy either restores an earlier screen or adds Game1, with the accuracy left
 * in game0Rate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using UnityEngine.UI;

namespace dorronor
{
    public class Game0 : FGUI
    {
        /// <summary>
        /// Clip names are both the path suffix under gameSound and the loader key that Awake gives
        /// them.
        /// </summary>
        private List<string> m_RightMP3 = new List<string>()
        {
            "right11.mp3",
            "right12.mp3",
            "right13.mp3"
        };

        private List<string> m_WrongMP3 = new List<string>()
        {
            "wrong10.mp3",
            "wrong11.mp3",
            "wrong12.mp3"
        };

        /// <summary>
        /// A '|' separated list from the lesson data; it is split on each use and indexed in step
        /// with currentwordId and pinyin.
        /// </summary>
        private string word;//当前组字
        
        private string peichenword;//配陈
         private string peichenwordId;//配陈
        /// <summary>
        /// Built in ShowUI by appending to a null string; C# concatenation treats null as empty, so
        /// the first append yields just the first entry.
        /// </summary>
        private string randompeichenword;//乱序配陈
        private string randompeichenwordId;//乱序配陈
        private string[] ziIdArray;//当前字的字id数组
        
        private string[] PeiChenziIdArray;//配陈的id数组
        
       private string[] RandomziIdArray;//乱序配陈的数组
        
        /// <summary>
        /// Index into the Right*ArrayNum lists for the word being asked; it grows only on a correct
        /// pick, so a wrong pick asks the same word again.
        /// </summary>
        private int currentZiNum;//当前游戏中所学的字
        public int num = 0;

        private GObject MovieNormal;
        private Transition Trans_Success;//选择正确过度
        private Transition Trans_Fail; //选择错误过度

        private GComponent Com_Success;//选对的组件
        private GComponent Com_Fail;//选错的组件

        private GTextField Text_PinYin;//拼音
        private GTextField Text_Num;//进度

        private string currentwordId;//当前整组的字id
        private string pinyin;
        /// <summary>
        /// The three Right lists are filled with the same shuffled index at each position, so entry
        /// i of each is the word, id and pinyin of one lesson item.
        /// </summary>
        private List<string> RightZiArrayNum = new List<string>();//正确答案组
        private List<string> RightIdArrayNum = new List<string>();//正确答案id组
        private List<string> RightPYArrayNum = new List<string>();//正确答案组拼音
        
        /// <summary>
        /// Index 0 always holds the correct word and id; entries 1-3 are distractors.
        /// </summary>
        private List<string> tempZiArray;//当前四个btn
        private List<string> tempIdArray;
        
        
        /// <summary>
        /// Set in SetZi and compared in OnClick with the clicked button number minus one.
        /// </summary>
        private int rightNum; //此次测试哪一个格子是正确的(0-3)

        //正确率统计
        private float totalCount;//总的计数
        private float rightCount;//正确计数
        public static float LearnTime;
        public static int game0Rate;
        /// <summary>
        /// Base remote folder for this game's bundles and clips; Awake appends a platform folder
        /// and file name to it.
        /// </summary>
        string gameSound = GlobalData.LibRemote + "ziciju/zi/game/";

        private int group;
        
        AssetBundle game1turnAB;

        private int learnDay;

        /// <summary>
        /// Only queues downloads; nothing is built until the loader finishes and calls ShowUI.
        /// </summary>
        public void Awake()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "game1turn.unity3d", "", false, "",
                    "");
            }
            
            // Word ids are '|' separated; each one becomes an audio entry keyed "ZI" + id, the
            // same key AddMp3 looks up.
            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');//字id长串

            if (GlobalData.IsReview)
            {
                learnDay = GlobalData.LoadZuId;
            }
            else
            {
                // Lesson numbers in 501-590 and from 901 up are shifted down: 505 becomes 185 and
                // 905 becomes 275. Other values are used as they are.
                learnDay = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt(); //第几组学习的内容
                if (learnDay >= 501 && learnDay <= 590)
                {
                    learnDay = learnDay - 320;
                }
                else if (learnDay >= 901)
                {
                    learnDay = learnDay - 630;
                }
            }

            // A nonzero TestLearnay overrides whichever day was worked out above.
            if (GlobalData.TestLearnay != 0)
            {
                learnDay = GlobalData.TestLearnay;
            }
            
            // Five lessons per group. For learnDay 185, group = ceil(37.0) = 37 and the position
            // inside the group is 185 - 5*36 = 5, giving the bundle key "37_5_1.unity3d". This
            // local variable is separate from the field that ShowUI sets.
            int group = (int) Mathf.Ceil(learnDay / 5.0f);
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                // Each platform branch uses the same file name under a different folder and the
                // same loader key, so ShowUI can fetch the bundle without knowing the platform.
                loader.AddList(LoadFileType.AssetBundles,
                    gameSound + "Web/learngame" + group + "_" +
                    (learnDay - 5 * (group - 1)) + "_1.unity3d",
                    group + "_" + (learnDay - 5 * (group - 1)) + "_1.unity3d",
                    false, "", "");
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                loader.AddList(LoadFileType.AssetBundles,
                    gameSound + "Android/learngame" + group + "_" +
                    (learnDay - 5 * (group - 1)) + "_1.unity3d",
                    group + "_" + (learnDay - 5 * (group - 1)) + "_1.unity3d",
                    false, "", "");
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer ||
                     Application.platform == RuntimePlatform.OSXEditor)
            {
                loader.AddList(LoadFileType.AssetBundles,
                    gameSound + "Ios/learngame" + group + "_" +
                    (learnDay - 5 * (group - 1)) + "_1.unity3d",
                    group + "_" + (learnDay - 5 * (group - 1)) + "_1.unity3d",
                    false, "", "");
            }
            else if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                loader.AddList(LoadFileType.AssetBundles,
                    gameSound + "Web/learngame" + group + "_" + (learnDay - 5 * (group - 1)) + "_1.unity3d",
                    group + "_" + (learnDay - 5 * (group - 1)) + "_1.unity3d",
                    false, "", "");
            }

           

            for (int i = 0; i < ziIdArray.Length; i++)
            {
                loader.AddList(LoadFileType.Audio, GlobalData.Zi(int.Parse(ziIdArray[i]), 1), "ZI" + ziIdArray[i], false,
                    "", "");
            }

            foreach (string rightmp3 in m_RightMP3)
            {
                loader.AddList(LoadFileType.Audio, gameSound + rightmp3, rightmp3, false, "", "");
            }

            foreach (string wrongmp3 in m_WrongMP3)
            {
                loader.AddList(LoadFileType.Audio, gameSound + wrongmp3, wrongmp3, false, "", "");
            }

            // ShowUI is the completion callback, so it runs only after all the queued items are
            // loaded.
            loader.StartLoad(ShowUI,null,true);
        }

        public void ShowUI()
        {
            
            if (!SZPublicLoader.Game1Loader.GetIsRuning() && !IsTv && !IsWeb)
            {
                GlobalData.Instance.gameObject.GetComponent<SZPublicLoader>().Game1Load();//打开game1后发shark
            }

            // LearnTime is static and grows in Update, so it restarts here when the game screen
            // appears.
            LearnTime = 0;//记时清零
            if (!GlobalData.IsReview)
            {
                PlayerPrefs.SetInt("LearnSetup", 5); //未学习完成状态，游戏1开始前设置
            }

            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');//此组字的id长串
            PeiChenziIdArray = GlobalData.LearnJson["Data"]["PeichenziId"].ValueAsString().Split('|');//此组配陈字的id长串
            
            // Repeats the day mapping from Awake so that the group field is set and yields the
            // same bundle key that Awake queued.
            if (GlobalData.IsReview)
            {
                learnDay = GlobalData.LoadZuId;
            }
            else
            {
                learnDay = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt(); //第几组学习的内容
                if (learnDay >= 501 && learnDay <= 590)
                {
                    learnDay = learnDay - 320;
                }
                else if (learnDay >= 901)
                {
                    learnDay = learnDay - 630;
                }
            }

            if (GlobalData.TestLearnay != 0)
            {
                learnDay = GlobalData.TestLearnay;
            }
            group = (int) Mathf.Ceil(learnDay / 5.0f);

            Debug.Log(learnDay);
            Debug.Log(group + "_" + (learnDay - 5 * (group - 1)));

            Debug.Log(group + "_" +
                      (learnDay - 5 * (group - 1)) + "_1.unity3d");

            if(IsWeb)
            {
                UIPackage.AddPackage(loader.GetAssetBundle(GlobalData.WebServer+"game1turn.unity3d"));
            }
            else
            {
                AddGuiResByLocal("game1turn");
            }
            
            // Must come after the game1turn package is added and before AddGuiToScreen, which
            // creates the "LearnGame" component from this bundle.
            AddGuiResByStream(loader.GetAssetBundle(group + "_" +
                                                    (learnDay - 5 * (group - 1)) + "_1.unity3d"));
            AddGuiToScreen("LearnGame" + group + "_" +
                           (learnDay - 5 * (group - 1)) + "_1", "LearnGame");

            // Each round hides MovieNormal while the success or fail component shows, and
            // SetMovieNormal switches them back.
            MovieNormal = contentPane.GetChild("Movie_Normal"); //初始状态即是选对选错 切换的界面
            Com_Success = contentPane.GetChild("Movie_Success1").asCom; //选对的组件
            Com_Fail = contentPane.GetChild("Movie_Fail1").asCom; //选错的组件

            // Transition "t0" of each feedback component is what OnClick plays; when it completes,
            // SetMovieNormal runs.
            Trans_Fail = contentPane.GetChild("Movie_Fail1").asCom.GetTransition("t0");
            Trans_Success = contentPane.GetChild("Movie_Success1").asCom.GetTransition("t0");

            Text_Num = contentPane.GetChild("Text_Num").asTextField;
            Text_PinYin = contentPane.GetChild("Text_py").asTextField;


            contentPane.GetChild("Btn_Close").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Laba").onClick.Add(OnClick);

            currentwordId = GlobalData.LearnJson["Data"]["WordId"].ValueAsString();
            word = GlobalData.LearnJson["Data"]["Word"].ValueAsString();
            peichenword = GlobalData.LearnJson["Data"]["Peichenzi"].ValueAsString();
            peichenwordId = GlobalData.LearnJson["Data"]["PeichenziId"].ValueAsString();
            pinyin = GlobalData.LearnJson["Data"]["Zipingyin"].ValueAsString();
            
            // The code uses these lists as orderings of positions: RandomNum1 picks the order in
            // which lesson words are asked, and RandomNum2 reorders the distractor pool.
            List<int> RandomNum1 = GlobalData.RandonList(GlobalData.LearnZiCount);//抽取所学字数个数
            List<int> RandomNum2 = GlobalData.RandonList(peichenword.Split('|').Length);//抽取配陈长度个数
            
            RandomziIdArray = new string[PeiChenziIdArray.Length];
            // For a pool "a|b|c" with RandomNum2 = [2,0,1], this produces "c|a|b" and the matching
            // id string; the '|' is left off after the last entry so that splitting yields no
            // empty item.
            for (int i = 0; i < PeiChenziIdArray.Length; i++) //字母乱序
            {
                RandomziIdArray[i] = PeiChenziIdArray[RandomNum2[i]];
                
                if (i< PeiChenziIdArray.Length-1)
                {
                    randompeichenword = randompeichenword + peichenword.Split('|')[RandomNum2[i]] + "|";
                    randompeichenwordId = randompeichenwordId + peichenwordId.Split('|')[RandomNum2[i]] + "|";
                }
                else
                {
                    randompeichenword += peichenword.Split('|')[RandomNum2[i]];
                    randompeichenwordId += peichenwordId.Split('|')[RandomNum2[i]];
                }

            }
            
            // Takes LearnZiCount entries, so the word, id and pinyin strings each need at least
            // that many '|' separated items.
            for (int i = 0; i < GlobalData.LearnZiCount; i++)
            {
                RightZiArrayNum.Add(word.Split('|')[RandomNum1[i]]);
                RightIdArrayNum.Add(currentwordId.Split('|')[RandomNum1[i]]);
                RightPYArrayNum.Add(pinyin.Split('|')[RandomNum1[i]]);
            }
            
            
            for (int i = 1; i < 5; i++)
            {
                contentPane.GetChild("Btn_Zi" + i).asButton.onClick.Add(OnClick);//四个按钮计入点击事件
            }

            #region 第一组游戏提示

            // The hint image is hidden from the second lesson group on; a lookup error is
            // swallowed so that a screen without Img_Tip still starts.
            if (GlobalData.LearnZuId > 1)
            {
                try
                {
                    if (contentPane.GetChild("Img_Tip") != null)
                    {
                        contentPane.GetChild("Img_Tip").visible = false;
                    }
                }
                catch
                {
                }
            }

            #endregion

            SetZi();//设置当前界面
        }

        /// <summary>
        /// 设置当前界面
        /// </summary>
        private void SetZi()
        {
            // Stops the repeating prompt left over from the previous round before a new one is
            // scheduled at the end of this method.
            CancelInvoke("AddMp3");//循环游戏过程中，取消mp3播放

            // Shows a one-based position, for example "3/5" when currentZiNum is 2 and
            // LearnZiCount is 5.
            Text_Num.text = (currentZiNum + 1) + "/" + GlobalData.LearnZiCount;
            List<string> ziArray = new List<string>();
            List<string> IdArray = new List<string>();
            // Copies the shuffled pool fresh each round, so distractors removed below are removed
            // only for this round.
            for (int i = 0; i < randompeichenword.Split('|').Length; i++)
            {
                ziArray.Add(randompeichenword.Split('|')[i]);
                IdArray.Add(randompeichenwordId.Split('|')[i]);
            }

            tempZiArray = new List<string>();
            tempIdArray = new List<string>();
            int randomRightBtn = UnityEngine.Random.Range(0, 4);//随机选取4个按钮中的一个来放置当前选入的汉字

            tempZiArray.Add(RightZiArrayNum[currentZiNum].ToString());
            tempIdArray.Add(RightIdArrayNum[currentZiNum].ToString());

            // A pool entry is taken only when its id differs from the target id, and each taken
            // entry is removed, so the three distractors differ from each other and from the
            // answer. The loop ends only when the pool has at least three entries with another id.
            while (tempIdArray.Count < 4)
            {
                int z = UnityEngine.Random.Range(0, IdArray.Count);
                {
                    if (RightIdArrayNum[currentZiNum] != IdArray[z])
                    {
                        tempZiArray.Add(ziArray[z]);
                        tempIdArray.Add(IdArray[z]);
                        
                        ziArray.RemoveAt(z);
                        IdArray.RemoveAt(z);
                    }
                }
            }

           
            // RandomNum[i] is the index into tempZiArray shown on button i+1. The slot that gets 0
            // shows the correct word, so RandomNum = [2,0,3,1] makes rightNum 1, that is Btn_Zi2.
            List<int> RandomNum = GlobalData.RandonList(4);//抽取4个数
          
            Text_PinYin.text = "";
            for (int i = 0; i < 4; i++)
            {
                if (RandomNum[i] == 0)
                {
                    rightNum = i;
                    // The pinyin of the target is shown only once the correct slot is found; it is
                    // cleared first so that no old pinyin stays.
                    Text_PinYin.text = RightPYArrayNum[currentZiNum];
                }

                contentPane.GetChild("Text_Zi" + (i + 1)).asTextField.text = tempZiArray[RandomNum[i]];

                contentPane.GetChild("Btn_Zi" + (i + 1)).onClick.Add(OnClick); //进入游戏的同时赋值每个按钮码
            }

            // The target audio plays at once and then every 6 seconds until a click or GameEnd
            // cancels it.
            InvokeRepeating("AddMp3", 0, 6f);
            StartCoroutine((AddTVFarme()));
        }

       

        /// <summary>
        /// Waits for the end of the frame before adding focus frames, so the buttons filled in
        /// SetZi are in place first.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < 4; i++)
            {
                AddFarme(contentPane.GetChild("Btn_Zi" + (i + 1)), false,-30f,-20f);
            }

            AddFarme(contentPane.GetChild("Btn_Close"), false);
            AddFarme(contentPane.GetChild("Btn_Laba"), false,0,-contentPane.GetChild("Btn_Laba").height/4);
            ShowFarme(contentPane.GetChild("Btn_Zi1"));
        }

        /// <summary>
        /// 播放当前字种音频
        /// </summary>
        private void AddMp3()
        {
            AudioManager.AudioManagerDispose();
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("ZI" + RightIdArrayNum[currentZiNum], false), 0.5f);
            AudioManager.Play_AudioEffectBDic();
        }

        /// <summary>
        /// 切换按钮是否可点击
        /// </summary>
        private void SetBtnEnable()
        {
            for (int i = 0; i < 4; i++)
            {
                if (contentPane.GetChild("Btn_Zi" + (i + 1)).touchable)
                {
                    contentPane.GetChild("Btn_Zi" + (i + 1)).touchable = false;
                }
                else
                {
                    contentPane.GetChild("Btn_Zi" + (i + 1)).touchable = true;
                }
            }
        }

        private void OnClick(EventContext e)
        {
            string btnName = (e.sender as GObject).name;
            Debug.Log(btnName);
            // Drops the last character before comparing: "Btn_Zi3" gives "Btn_Zi" and button
            // number 3, while "Btn_Close" gives "Btn_Clos" and falls through to the name checks
            // below. Only single-digit suffixes are parsed.
            if (btnName.Substring(0, btnName.Length - 1) == "Btn_Zi")
            {
                int btnNum = int.Parse(btnName.Substring(btnName.Length - 1, 1));
                
                RemoveAllFarme();
                // Counts every pick, right or wrong; rightCount counts only correct ones, and the
                // two give the accuracy in OnDestroy.
                totalCount++;
                if (btnNum - 1 == rightNum)
                {
                    CancelInvoke("AddMp3");//取消重复播放语音播报
                    SetBtnEnable();
                    Debug.Log("选择正确");
                    rightCount++;
                    // Moving forward before the transition lets SetMovieNormal see whether this
                    // was the last word.
                    currentZiNum += 1;
                    MovieNormal.visible = false; //关闭游戏界面
                    Com_Success.visible = true; //打开选择正确界面
                    Trans_Success.Play(SetMovieNormal); //选对的过度动画
                }
                else
                {
                    CancelInvoke("AddMp3");//取消重复播放语音播报
                    SetBtnEnable();
                    MovieNormal.visible = false; //关闭游戏界面
                    Com_Fail.visible = true; //打开选择错误界面
                    // currentZiNum is left unchanged, so the next SetZi asks the same word with a
                    // new set of choices and positions.
                    Trans_Fail.Play(SetMovieNormal); //选错的过界动画
                }
            }
            else if (btnName == "Btn_Close")
            {
                // Marks the exit as a return, so that OnDestroy restores an earlier screen instead
                // of starting Game1.
                isReturnClick = true;
                CancelInvoke();
                AudioManager.AudioManagerDispose();
                Dispose(false);
            }
            else if (btnName == "Btn_Laba")
            {
                AddMp3();
            }
        }

        private void SetMovieNormal()
        {
            // After the last correct pick, the buttons stay locked from OnClick and the end
            // overlay takes over.
            if (currentZiNum >= GlobalData.LearnZiCount)
            {
                
                GameEnd();
            }
            else
            {
                SetBtnEnable();
                SetZi();
                Com_Success.visible = false;
                Com_Fail.visible = false;
                MovieNormal.visible = true;
            }
        }

        GComponent Game1Turn;

        /// <summary>
        /// Marks the exit as forward before the guard, so OnDestroy will add Game1. The Game1Turn
        /// check keeps a second call from creating a second overlay.
        /// </summary>
        private void GameEnd()
        {
            CancelInvoke();

            isNextClick = true;
            AudioManager.AudioManagerDispose();
            if (Game1Turn != null)
            {
                return;
            }

            AudioManager.AudioManagerDispose();

            // The overlay is sized to the pane and added as a child, so it covers the game screen.
            Game1Turn = UIPackage.CreateObject("Game1Turn", "Game1Turn").asCom;
            Game1Turn.width = contentPane.width;
            Game1Turn.height = contentPane.height;


            contentPane.AddChild(Game1Turn);

            if (IsTv)
            {
                RemoveAllFarme();
                AddFarme(Game1Turn.GetChild("Btn_Continue"), true);
                frame.alpha = 0;
            }

            // Either pressing Continue or the end of transition "t0" disposes the overlay and this
            // UI. Continue stops the transition first, so its completion callback does not dispose
            // a second time.
            Game1Turn.GetChild("Btn_Continue").onClick.Add(() =>
                {
                    GRoot.inst.DisableSound();
                    GRoot.inst.EnableSound();

                    Game1Turn.GetTransition("t0").Stop();
                    Game1Turn.Dispose();
                    Dispose(false);
                }
            );

            Game1Turn.GetTransition("t0").Play(() =>
            {
                GRoot.inst.DisableSound();
                GRoot.inst.EnableSound();

                Game1Turn.Dispose();
                Dispose(false);
            });
        }

        public override void Update()
        {
            base.Update();
            // Counts seconds while this component is active; other code reads the static
            // LearnTime.
            LearnTime += Time.deltaTime;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Stops the loaders and coroutines that ShowUI may have started and unloads the
            // overlay package so that the next game can add it again.
            GlobalData.Instance.StopAllCoroutines();
            SZPublicLoader.StopAllPublicLoad();
            if (UIPackage.GetByName("Game1Turn") != null)
            {
                UIPackage.RemovePackage("Game1Turn");
            }

            // Only the first screen found in this order is shown again, and its return skips the
            // later checks; MainUI is the fallback when none of the others is attached.
            if (isReturnClick)
            {
                if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
                {
                    GlobalData.Instance.GetComponent<ReserveWrongUI>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<ReserveWrongUI>().contentPane.visible = true;
                    return;
                }
                
                if (GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null)
                {
                    GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().contentPane.visible = true;
                    return;
                }
                
                if (GlobalData.Instance.GetComponent<ReserveChoiceUI>() != null)
                {
                    StoryLearnUI.step = 1;
                    GlobalData.Instance.GetComponent<ReserveChoiceUI>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<ReserveChoiceUI>().contentPane.visible = true;
                    return;
                }
                
                if (GlobalData.Instance.GetComponent<ZiKu>() != null)
                {
                    StoryLearnUI.step = 1;
                    GlobalData.Instance.GetComponent<ZiKu>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<ZiKu>().contentPane.visible = true;
                    return;
                }
                
                if (GlobalData.Instance.GetComponent<ZiKu2>() != null)
                {
                    StoryLearnUI.step = 1;
                    GlobalData.Instance.GetComponent<ZiKu2>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<ZiKu2>().contentPane.visible = true;
                    return;
                }
                
                if (GlobalData.Instance.GetComponent<ZiKu3>() != null)
                {
                    StoryLearnUI.step = 1;
                    GlobalData.Instance.GetComponent<ZiKu3>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<ZiKu3>().contentPane.visible = true;
                    return;
                }
                
                if (GlobalData.Instance.GetComponent<ZiKu4>() != null)
                {
                    StoryLearnUI.step = 1;
                    GlobalData.Instance.GetComponent<ZiKu4>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<ZiKu4>().contentPane.visible = true;
                    return;
                }
                
                
                if (GlobalData.Instance.GetComponent<ZiLearnDoneUI>() != null)
                {
                    GlobalData.Instance.GetComponent<ZiLearnDoneUI>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<ZiLearnDoneUI>().contentPane.visible = true;
                    return;
                }
                
                GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
            }

            if (isNextClick)
            {
                // Both counts are floats, so 5 right out of 7 picks gives 71.4, truncated to 71.
                // GameEnd runs only after correct picks, so totalCount is not zero here.
                game0Rate = (int) (rightCount / totalCount * 100f);
                GlobalData.Instance.gameObject.AddComponent<Game1>();
            }
        }
    }
}
