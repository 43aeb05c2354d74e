/*
 * Runs a four-choice listening quiz over one day's learning list. Awake works out the day and
 * group from GlobalData.LearnJson and queues the UI bundles, the per-character audio and the
 * right/wrong mp3 lists; the loader then calls ShowUI. ShowUI builds the screen, orders the
 * answers and distractors, and calls SetZi to fill the four buttons for the current answer. In
 * OnClick, a first tap selects a button and plays its sound, and a repeat tap on the same button
 * submits it. A result animation then calls SetMovieNormal, which starts the next round or calls
 * GameEnd. OnDestroy reads the isReturnClick and isNextClick flags to decide between going back to
 * a calling screen and handing a score to Game2.
 */
using FairyGUI;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
namespace dorronor
{
    public class Game1 : FGUI
    {
        /// <summary>
        /// Base path for this game's bundles and sounds; the platform folder names and the mp3 file
        /// names are appended to it.
        /// </summary>
        private string gameSound = GlobalData.LibRemote + "ziciju/zi/game/";
        #region 文件名定义
        /// <summary>
        /// Each file name is both the download suffix and the key the clip is stored under in the
        /// loader.
        /// </summary>
        List<string> m_RightMP3 = new List<string>() { "right11.mp3", "right12.mp3", "right13.mp3" };
        List<string> m_WrongMP3 = new List<string>() { "wrong10.mp3", "wrong11.mp3", "wrong12.mp3" };
        #endregion

        #region 公共数据
        /// <summary>
        /// Advances only on a correct answer, so a wrong pick replays the same answer with freshly
        /// drawn distractors.
        /// </summary>
        private int currentZiNum = 0;//当前是第N个词语
        GTextField Text_Zi;//当前提示词汇
        string word;//词汇
        string peichenword;//陪衬汇
        string peichenwordId;//陪衬id
        string randompeichenword;
        string randompeichenwordId;
        string randompeichenpy;
        string pinyin;
        string peichenpinyin;

        /// <summary>
        /// These three lists are parallel and rebuilt by every SetZi call; index 0 is always the
        /// correct answer and indexes 1 to 3 are distractors.
        /// </summary>
        List<string> tempZiArray = new List<string>();
        List<string> tempPYArray = new List<string>();
        List<string> tempIdArray = new List<string>();

        string currentwordId;
        /// <summary>
        /// In Awake this holds the WordId list; ShowUI reassigns it to the PeichenziId list.
        /// </summary>
        string[] ziIdArray;
        string[] PeiChenziIdArray;
        string[] RandomziIdArray;



        private int learnDay;

        /// <summary>
        /// Id of the correct answer for the current round, set in SetZi and compared with the id
        /// parsed from a clicked button's name.
        /// </summary>
        private int rightNum = 0;
        /// <summary>
        /// Both counters are floats so that OnDestroy's division gives a fraction; totalCount also
        /// counts wrong attempts.
        /// </summary>
        private float totalCount = 0; //全部数量
        private float rightCount = 0;  //正确数量
        #endregion

        /// <summary>
        /// Parallel lists holding the answers in play order, built once in ShowUI; currentZiNum
        /// indexes them.
        /// </summary>
        private List<string> RightZiArrayNum = new List<string>();
        private List<string> RightIdArrayNum = new List<string>();
        private List<string> RightPYArrayNum = new List<string>();
        /// <summary>
        /// Static, so it stays readable after this component is destroyed; ShowUI resets it to zero
        /// and Update adds frame time to it.
        /// </summary>
        static public float LearnTime;
        /// <summary>
        /// Percentage of correct submissions, written in OnDestroy just before Game2 is added.
        /// </summary>
        public static int game1Rate;
        public void Awake()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "game2turn.unity3d", "", false, "", "");
            }


            // Ids are '|'-separated; each one must parse as an int, because it is used to build an
            // audio request and a key below.
            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
            if (GlobalData.IsReview)
            {
                learnDay = GlobalData.LoadZuId;
            }
            else
            {
                learnDay = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
                // Day numbers in two higher ranges are shifted down, e.g. 501 becomes 181 and 901
                // becomes 271; a non-zero TestLearnay then overrides every case.
                if (learnDay >= 501 && learnDay <= 590)
                {
                    learnDay -= 320;
                }
                else if (learnDay >= 901)
                {
                    learnDay -= 630;
                }
            }
            if (GlobalData.TestLearnay != 0)
            {
                learnDay = GlobalData.TestLearnay;
            }
            // The day splits into a group of five and a position within it, e.g. day 12 gives
            // group ceil(2.4)=3 and position 12-10=2, so the bundle is "3_2_2.unity3d"; day 10
            // gives group 2 and position 5.
            int group = (int)Mathf.Ceil(learnDay / 5f);
            // Only the download folder changes per platform; Windows and WebGL share "Web", and
            // iPhone and the macOS editor share "Ios". The short name is the key ShowUI later uses
            // to fetch the bundle.
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                loader.AddList(LoadFileType.AssetBundles, gameSound
                    + "Web/learngame" + group + "_" + (learnDay - 5 * (group - 1)) + "_2.unity3d", group + "_" + (learnDay - 5 * (group - 1)) + "_2.unity3d", false, "", "");
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                loader.AddList(LoadFileType.AssetBundles, gameSound
                    + "Android/learngame" + group + "_" + (learnDay - 5 * (group - 1)) + "_2.unity3d", group + "_" + (learnDay - 5 * (group - 1)) + "_2.unity3d", false, "", "");
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                loader.AddList(LoadFileType.AssetBundles, gameSound
                    + "Ios/learngame" + group + "_" + (learnDay - 5 * (group - 1)) + "_2.unity3d", group + "_" + (learnDay - 5 * (group - 1)) + "_2.unity3d", false, "", "");
            }
            else if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                loader.AddList(LoadFileType.AssetBundles, gameSound
                    + "Web/learngame" + group + "_" + (learnDay - 5 * (group - 1)) + "_2.unity3d", group + "_" + (learnDay - 5 * (group - 1)) + "_2.unity3d", false, "", "");
            }



            for (int i = 0; i < ziIdArray.Length; i++)
            {
                // Clips are keyed "ZI" plus the id; AddMp3 looks them up under the same key.
                loader.AddList(LoadFileType.Audio, GlobalData.Zi(int.Parse(ziIdArray[i]), 1), "ZI" + ziIdArray[i], false, "", "");
            }
            string[] peichenIdArray = GlobalData.LearnJson["Data"]["PeichenziId"].ValueAsString().Split('|');
            for (int i = 0; i < peichenIdArray.Length; i++)
            {
                // A distractor id is queued only if it is not already a word id and this is its
                // first occurrence, so no clip is requested twice.
                if (Array.IndexOf(ziIdArray, peichenIdArray[i]) < 0 && Array.IndexOf(peichenIdArray, peichenIdArray[i]) == i)
                {
                    loader.AddList(LoadFileType.Audio, GlobalData.Zi(int.Parse(peichenIdArray[i]), 1), "ZI" + peichenIdArray[i], false, "", "");
                }
            }
            foreach (var item in m_RightMP3)
            {
                loader.AddList(LoadFileType.Audio, gameSound + item, item, false, "", "");
            }
            foreach (var item in m_WrongMP3)
            {
                loader.AddList(LoadFileType.Audio, gameSound + item, item, false, "", "");
            }

            // ShowUI runs after loading succeeds; the second callback marks a return and disposes,
            // which makes OnDestroy go back to the previous screen.
            loader.StartLoad(ShowUI, () =>
            {
                isReturnClick = true;
                Dispose();
            }
            , true);

        }

        public void ShowUI()
        {
            // Starts the shared preload for the next game unless it is already running or the
            // device is a TV.
            if (!SZPublicLoader.Game2Loader.GetIsRuning() && !IsTv)
            {
                GlobalData.Instance.gameObject.GetComponent<SZPublicLoader>().Game2Load();
            }
            LearnTime = 0f;
            if (!GlobalData.IsReview)
            {
                // The progress marker is stored only in normal learning; review mode leaves it
                // alone.
                PlayerPrefs.SetInt("LearnSetup", 6);
            }

            // The day and group are recomputed here with the same rules as in Awake, because Awake
            // kept group in a local; the bundle key below must match the one queued there.
            if (GlobalData.IsReview)
            {
                learnDay = GlobalData.LoadZuId;
            }
            else
            {
                learnDay = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
                if (learnDay >= 501 && learnDay <= 590)
                {
                    learnDay -= 320;
                }
                else if (learnDay >= 901)
                {
                    learnDay -= 630;
                }
            }
            if (GlobalData.TestLearnay != 0)
            {
                learnDay = GlobalData.TestLearnay;

            }
            group = (int)Mathf.Ceil(learnDay / 5f);
            if (IsWeb)
            {
                UIPackage.AddPackage(loader.GetAssetBundle(GlobalData.WebServer + "game2turn.unity3d"));
            }
            else
            {
                AddGuiResByLocal("game2turn");
            }
            AddGuiResByStream(loader.GetAssetBundle(group + "_" + (learnDay - 5 * (group - 1)) + "_2.unity3d"));
            // The view name repeats the group and position, e.g. "LearnGame3_2_2" for day 12.
            AddGuiToScreen("LearnGame" + group + "_" + (learnDay - 5 * (group - 1)) + "_2", "LearnGame");
            MovieNormal = contentPane.GetChild("Movie_Normal");




            Com_Success = contentPane.GetChild("Movie_Success1").asCom;
            Com_Fail = contentPane.GetChild("Movie_Fail1").asCom;
            Trans_Fail = contentPane.GetChild("Movie_Fail1").asCom.GetTransition("t0");
            Trans_Success = contentPane.GetChild("Movie_Success1").asCom.GetTransition("t0");
            Text_Num = contentPane.GetChild("Text_Num").asTextField;
            // The prompt that shows the answer's word is the child named "Text_py".
            Text_Zi = contentPane.GetChild("Text_py").asTextField;
            contentPane.GetChild("Btn_Close").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Laba").onClick.Add(OnClick);

            peichenword = GlobalData.LearnJson["Data"]["Peichenzi"].ValueAsString();
            pinyin = GlobalData.LearnJson["Data"]["Zipingyin"].ValueAsString();
            peichenpinyin = GlobalData.LearnJson["Data"]["PeichenZipy"].ValueAsString();
            word = GlobalData.LearnJson["Data"]["Word"].ValueAsString();

            ziIdArray = GlobalData.LearnJson["Data"]["PeichenziId"].ValueAsString().Split('|');
            currentwordId = GlobalData.LearnJson["Data"]["WordId"].ValueAsString();
            peichenwordId = GlobalData.LearnJson["Data"]["PeichenziId"].ValueAsString();
            PeiChenziIdArray = GlobalData.LearnJson["Data"]["PeichenziId"].ValueAsString().Split('|');

            //随机词语
            List<int> indexList = GlobalData.RandonList(GlobalData.LearnZiCount);
            // Precondition: the Peichenzi, PeichenziId and PeichenZipy strings have the same
            // number of '|' segments, and indexList2 has an entry for each one, or the indexing
            // below throws.
            List<int> indexList2 = GlobalData.RandonList(peichenword.Split('|').Length);
            RandomziIdArray = new string[PeiChenziIdArray.Length];
            // The distractor words, ids and pinyin are reordered together by indexList2 and
            // rejoined with '|', with no trailing separator after the last entry.
            for (int i = 0; i < PeiChenziIdArray.Length; i++)
            {
                RandomziIdArray[i] = PeiChenziIdArray[indexList2[i]];
                if (i < PeiChenziIdArray.Length - 1)
                {
                    randompeichenword += peichenword.Split('|')[indexList2[i]] + "|";
                    randompeichenwordId += peichenwordId.Split('|')[indexList2[i]] + "|";
                    randompeichenpy += peichenpinyin.Split('|')[indexList2[i]] + "|";
                }
                else
                {
                    randompeichenword += peichenword.Split('|')[indexList2[i]];
                    randompeichenwordId += peichenwordId.Split('|')[indexList2[i]];
                    randompeichenpy += peichenpinyin.Split('|')[indexList2[i]];
                }

            }
            // The first LearnZiCount positions from indexList pick the answers from Word, WordId
            // and Zipingyin; each string must have at least as many segments as the largest index
            // used.
            for (int i = 0; i < GlobalData.LearnZiCount; i++)
            {
                RightZiArrayNum.Add(word.Split('|')[indexList[i]]);
                RightIdArrayNum.Add(currentwordId.Split('|')[indexList[i]]);
                RightPYArrayNum.Add(pinyin.Split('|')[indexList[i]]);
            }


            for (int i = 0; i < 4; i++)
            {
                gButtons.Add(contentPane.GetChild("Btn_Zi" + (i + 1)).asButton);
            }
            if (GlobalData.LearnZuId > 1)
            {
                // Failures while hiding the tip image are swallowed, so a layout without Img_Tip
                // still starts the game.
                try
                {
                    if (contentPane.GetChild("Img_Tip") != null)
                        contentPane.GetChild("Img_Tip").visible = false;
                }
                catch
                {

                }
            }

            SetZi();
        }
        private void SetZi()
        {
            // Shows the 1-based round, e.g. "1/5" for the first of five answers.
            Text_Num.text = (currentZiNum + 1) + "/" + GlobalData.LearnZiCount;

            // Copies the shuffled distractor pool so that drawing from it below does not consume
            // the original strings.
            List<string> tempRandomZiArray = new List<string>();
            List<string> tempRandomIdArray = new List<string>();
            List<string> tempRandomPYArray = new List<string>();
            for (int i = 0; i < randompeichenword.Split('|').Length; i++)
            {
                tempRandomZiArray.Add(randompeichenword.Split('|')[i]);
                tempRandomIdArray.Add(randompeichenwordId.Split('|')[i]);
                tempRandomPYArray.Add(randompeichenpy.Split('|')[i]);
            }

            tempZiArray = new List<string>();
            tempIdArray = new List<string>();
            tempPYArray = new List<string>();

            int index = UnityEngine.Random.Range(0, 4);
            tempZiArray.Add(RightZiArrayNum[currentZiNum] + "");
            tempIdArray.Add(RightIdArrayNum[currentZiNum] + "");
            tempPYArray.Add(RightPYArrayNum[currentZiNum] + "");

            // Draws random distractors until four entries exist, skipping any with the answer's id
            // and removing each one drawn so none repeats; the pool must therefore hold at least
            // three ids that differ from the answer, or the loop never ends.
            while (tempIdArray.Count < 4)
            {
                int index2 = UnityEngine.Random.Range(0, tempRandomIdArray.Count);
                if (RightIdArrayNum[currentZiNum] != tempRandomIdArray[index2])
                {
                    tempZiArray.Add(tempRandomZiArray[index2]);
                    tempIdArray.Add(tempRandomIdArray[index2]);
                    tempPYArray.Add(tempRandomPYArray[index2]);
                    tempRandomZiArray.RemoveAt(index2);
                    tempRandomIdArray.RemoveAt(index2);
                    tempRandomPYArray.RemoveAt(index2);
                }
            }
            //打乱
            List<int> randomIndex = GlobalData.RandonList(4);
            Text_Zi.text = "";
            // randomIndex maps each button slot to an entry; the slot whose entry is 0 holds the
            // answer, e.g. randomIndex {2,0,3,1} puts the answer on the second button and stores
            // its id in rightNum.
            for (int i = 0; i < 4; i++)
            {
                if (randomIndex[i] == 0)
                {
                    rightNum = int.Parse(tempIdArray[0]);
                    Debug.Log("当前的正确id:" + rightNum);
                    Text_Zi.text = tempZiArray[0];
                }

                // Pinyin labels under the buttons appear only when GlobalData.PinDuSwitch is on;
                // otherwise they are cleared.
                if (!GlobalData.PinDuSwitch)
                {
                    contentPane.GetChild("Text_Zi" + (i + 1)).asTextField.text = "";
                }
                else
                {
                    contentPane.GetChild("Text_Zi" + (i + 1)).asTextField.text = tempPYArray[randomIndex[i]];
                }
                gButtons[i].onClick.Add(OnClick);
                // The button's name carries the character id, and OnClick reads the id back from
                // it to play audio and to judge the pick.
                gButtons[i].name = "Btn_Zi" + tempIdArray[randomIndex[i]];
            }
            StartCoroutine(AddTVFarme());
        }

        IEnumerator AddTVFarme()
        {
            // Waiting one frame lets the freshly set buttons settle before frames are attached;
            // the first answer button is then the one shown.
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < 4; i++)
            {
                AddFarme(gButtons[i], false, -10f, -20f);
            }
            AddFarme(contentPane.GetChild("Btn_Close"), false, 0, 0);
            ShowFarme(gButtons[0]);
        }


        void AddMp3(int id)
        {
            // Any playing audio is released first, so tapping quickly only plays the most recent
            // character.
            AudioManager.AudioManagerDispose();
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("ZI" + id));
            AudioManager.Play_AudioEffectBDic();
        }

        public int num;
        int btnIndex = -1;
        /// <summary>
        /// Handles close, the speaker button and the answer buttons. Tapping one answer button
        /// selects it and plays its sound; tapping another moves the selection; tapping the
        /// selected button again submits it.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            GButton btn = e.sender as GButton;
            switch (name)
            {
                case "Btn_Close":
                    isReturnClick = true;
                    CancelInvoke();
                    AudioManager.AudioManagerDispose();
                    Dispose();
                    break;
                case "Btn_Laba":

                    break;
                default:
                    break;
            }
            if (currentBtn != null)
            {
                // A different answer button only moves the selection and plays that character; on
                // TV the button's own state toggling is disabled so it stays selected.
                if (currentBtn != btn && name.Substring(0, 6) == "Btn_Zi")
                {
                    currentBtn.selected = false;
                    currentBtn = btn;
                    if (IsTv)
                    {
                        btn.changeStateOnClick = false;
                        btn.selected = true;
                    }
                    int ziIdIndex = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
                    Debug.Log("ZiIdIndex:" + ziIdIndex);
                    AddMp3(ziIdIndex);
                    return;
                }
                else
                {
                    // Reached when the already selected button is tapped again, or when a
                    // non-answer button is tapped during a selection; only the first case goes on
                    // to the judging below.
                    RemoveAllFarme();
                }

            }
            else
            {
                // With nothing selected, any non-answer click stops here.
                if (name.Substring(0, 6) != "Btn_Zi")
                {
                    return;
                }
                currentBtn = btn;
                if (IsTv)
                {
                    btn.changeStateOnClick = false;
                    btn.selected = true;
                }
                int ziId = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
                Debug.Log("ZiId:" + ziId);
                AddMp3(ziId);
                return;
            }


            if (name.Substring(0, 6) == "Btn_Zi")
            {
                // Stripping every character except digits and dots recovers the id, e.g.
                // "Btn_Zi123" becomes 123.
                btnIndex = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
                Debug.Log("点到的字id:" + btnIndex);
                totalCount++;
                if (btnIndex == rightNum)
                {
                    rightCount++;
                    Debug.Log("选择正确");

                    // Locks the buttons during the result animation; SetMovieNormal toggles them
                    // back before the next round.
                    SetBtnEnable();
                    currentZiNum++;
                    MovieNormal.visible = false;
                    Com_Success.visible = true;
                    // The animation's completion callback drives the game forward, so no next
                    // round starts until it finishes.
                    Trans_Success.Play(SetMovieNormal);
                }
                else
                {
                    SetBtnEnable();
                    MovieNormal.visible = false;
                    Com_Fail.visible = true;
                    Trans_Fail.Play(SetMovieNormal);

                }
                // Clearing the selection means the next tap is again treated as a first tap.
                currentBtn.selected = false;
                currentBtn = null;
            }

        }
        GButton currentBtn;
        /// <summary>
        /// Flips each button's touchable state rather than setting it, so calls must come in pairs:
        /// one lock before the animation and one unlock after it. After the last round only the
        /// lock happens, so the buttons stay locked.
        /// </summary>
        void SetBtnEnable()
        {
            for (int i = 0; i < 4; i++)
            {
                if (gButtons[i].touchable)
                {
                    gButtons[i].touchable = false;
                }
                else
                {
                    gButtons[i].touchable = true;
                }
            }
        }
        void SetMovieNormal()
        {
            // Once every answer has been passed, e.g. currentZiNum 5 of 5, the game ends and the
            // buttons are never unlocked.
            if (currentZiNum >= GlobalData.LearnZiCount)
            {
                GameEnd();
                return;
            }
            SetBtnEnable();
            // After a wrong pick currentZiNum is unchanged, so SetZi shows the same answer with a
            // new distractor draw and button order.
            SetZi();
            Com_Success.visible = false;
            Com_Fail.visible = false;
            MovieNormal.visible = true;
        }
        GComponent Game2Turn;
        private void GameEnd()
        {
            CancelInvoke();
            // Marks a normal finish, so that OnDestroy computes game1Rate and adds Game2.
            isNextClick = true;
            AudioManager.AudioManagerDispose();

            // Builds the end overlay only once, even if GameEnd runs again.
            if (Game2Turn != null)
            {
                return;
            }
            AudioManager.AudioManagerDispose();
            // Covers the whole screen with the end overlay.
            Game2Turn = UIPackage.CreateObject("Game2Turn", "Game2Turn").asCom;
            Game2Turn.width = contentPane.width;
            Game2Turn.height = contentPane.height;
            contentPane.AddChild(Game2Turn);
            if (IsTv)
            {
                RemoveAllFarme();
                AddFarme(Game2Turn.GetChild("Btn_Continue"), true, 0, 0);
                frame.alpha = 0;
            }

            // Pressing Continue or letting the overlay's transition finish both dispose the
            // overlay and this component, which triggers OnDestroy; sound is switched off and on
            // again first.
            Game2Turn.GetChild("Btn_Continue").onClick.Add(delegate ()
            {
                GRoot.inst.DisableSound();
                GRoot.inst.EnableSound();
                Game2Turn.GetTransition("t0").Stop();
                Game2Turn.Dispose();
                Dispose();
            });
            Game2Turn.GetTransition("t0").Play(delegate
            {
                GRoot.inst.DisableSound();
                GRoot.inst.EnableSound();
                Game2Turn.Dispose();
                Dispose();
            });
        }

        private List<FairyGUI.GButton> gButtons = new List<GButton>();

        private int group;


        GObject MovieNormal;
        Transition Trans_Success;
        Transition Trans_Fail;
        GComponent Com_Success;
        GComponent Com_Fail;
        GTextField Text_Num;


        /// <summary>
        /// Adds frame time to the static LearnTime on every frame that this component is alive.
        /// </summary>
        public override void Update()
        {
            base.Update();
            LearnTime += Time.deltaTime;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Stops pending coroutines and shared loads and removes the end overlay's package
            // before choosing where to go next.
            GlobalData.Instance.StopAllCoroutines();
            SZPublicLoader.StopAllPublicLoad();
            if (UIPackage.GetByName("Game2Turn") != null)
                UIPackage.RemovePackage("Game2Turn");

            // With no flag set, or with isReturnClick set, control returns to a calling screen;
            // when only isLastClick is set, neither branch runs.
            if (!isNextClick && !isLastClick && !isReturnClick)
            {
                ReturnFun();
            }
            else
            {
                if (isReturnClick)
                {
                    ReturnFun();
                }
                else if (isNextClick)
                {
                    // e.g. 5 correct out of 8 submissions gives 62.5, truncated to 62.
                    game1Rate = (int)(rightCount / totalCount * 100);
                    GlobalData.Instance.gameObject.AddComponent<Game2>();
                }
            }

        }

        /// <summary>
        /// Shows the first of these screens found on GlobalData.Instance, checked in this order;
        /// ReserveChoiceUI and the ZiKu screens also reset StoryLearnUI.step to 1, and MainUI, the
        /// fallback, also restarts its background.
        /// </summary>
        private void ReturnFun()
        {

            if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
            {
                GlobalData.Instance.GetComponent<ReserveWrongUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ReserveWrongUI>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null)
            {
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
                GlobalData.Instance.GetComponent<ZiLearnDoneUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiLearnDoneUI>().contentPane.visible = true;
            }
            else
            {
                GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
            }
        }
    }
}
