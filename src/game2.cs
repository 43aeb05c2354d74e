/*
 * A timed character quiz screen built on FairyGUI. Awake works out the lesson number, queues that
 * lesson's UI bundle and audio, and then hands control to ShowUI once loading finishes. ShowUI
 * builds the screen and a shuffled list of target items. Each round, SetZi shows a phrase with one
 * slot covered, four candidate buttons, and the item's audio repeated every six seconds. OnClick
 * scores the pick and plays a success or fail transition, after which SetMovieNormal starts the
 * next round or ends the game. OnDestroy uses the isNextClick/isReturnClick flags to open a result
 * screen or restore the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using FairyGUI;

namespace dorronor
{
    /// <summary>
    /// Derives from FGUI, which supplies loader, contentPane, the
    /// isNextClick/isReturnClick/isLastClick flags and the frame helpers (AddFarme, ShowFarme,
    /// RemoveAllFarme) used throughout.
    /// </summary>
    public class Game2 : FGUI
    {
        /// <summary>
        /// Awake queues each file under its own name as the loader key, with gameSound as the URL
        /// prefix.
        /// </summary>
        private List<string> m_RightMP3 = new List<string>
    {
        "right11.mp3",
        "right12.mp3",
        "right13.mp3"
    };

        /// <summary>
        /// Queued in Awake the same way as m_RightMP3, keyed by file name.
        /// </summary>
        private List<string> m_WrongMP3 = new List<string>
    {
        "wrong10.mp3",
        "wrong11.mp3",
        "wrong12.mp3"
    };

        private GList List_Com;


        /// <summary>
        /// Raw '|'-separated Word field; each entry becomes a correct button text and is compared
        /// against single characters of the matching Ciyu phrase.
        /// </summary>
        private string word;
        private string randomword;
        /// <summary>
        /// Raw '|'-separated distractor texts; entry k pairs with entry k of peichenwordId, and
        /// ShowUI relies on both having the same number of parts.
        /// </summary>
        private string peichenword;
        private string peichenwordId; //原始响应音频id
        /// <summary>
        /// Starts null and is built in ShowUI by appending shuffled parts with '|' between them, so
        /// SetZi can split it back into the same order every round.
        /// </summary>
        private string randompeichenword; // 随机词语
        private string randompeichenci;  // 原始对应的茬词
        private string randompeichenwordId;
        private string[] ziIdArray; // 正确音频ID数组
        private string[] PeiChenziIdArray; // 随机音频ID数组
        private string[] RandomziIdArray; // 随机词语音频ID
        /// <summary>
        /// Index into the three Right* lists; only a correct answer advances it, and the game ends
        /// when it reaches GlobalData.LearnZiCount.
        /// </summary>
        private int currentZiNum = 0; // 当前的字
        private bool isSelf = false; // 自选课
        public int num; // 点击数量
        private GObject MovieNormal;
        private GMovieClip Movie_Fail;
        private GMovieClip Movie_Success;
        private Transition Trans_Success;
        private Transition Trans_Fail;
        private GComponent Com_Success;
        private GComponent Com_Fail;
        private GTextField Text_Num;
        private string currentwordId; // 当前的词语音频ID
        private string ciyu;
        private string randomciyu; // 对应的茬词

        /// <summary>
        /// These three lists are filled together in ShowUI, so index k in each describes the same
        /// item: its character, its audio id and its phrase.
        /// </summary>
        private List<string> RightZiArrayNum = new List<string>();
        private List<string> RightIdArrayNum = new List<string>();
        private List<string> RightCiArrayNum = new List<string>();

        /// <summary>
        /// Rebuilt by every SetZi call; index 0 always holds the correct character and id, and the
        /// three distractors follow.
        /// </summary>
        private List<string> tempZiArray;
        private List<string> tempIdArray;

        /// <summary>
        /// Zero-based position of the correct button for the current round, so the matching button
        /// is named Btn_Zi(rightNum + 1).
        /// </summary>
        private int rightNum;

        /// <summary>
        /// Kept as floats so that the ratio in OnDestroy is computed in floating point rather than
        /// by integer division.
        /// </summary>
        private float totalCount = 0;
        private float rightCount = 0;
        /// <summary>
        /// Static, reset to zero in ShowUI and grown by Update each frame, so it holds seconds on
        /// this screen since the UI appeared.
        /// </summary>
        public static float LearnTime;
        public static int game2Rate;

        private int learnDay;
        private int group;
        private GTextField Text_Tip1;
        private GTextField Text_Tip2;
        private GObject Image_1;
        private GObject Image_2;
        private GGroup Type1;
        private GGroup Type2;
        private GGroup Type3;
        /// <summary>
        /// 1, 2 or 3 for a phrase of 2, 3 or 4 characters; set in SetZi and read by OnClick to
        /// uncover the right group of slots.
        /// </summary>
        private int GroupType = 1;

        /// <summary>
        /// Base URL for both the lesson asset bundles and the shared right/wrong sound files.
        /// </summary>
        private string gameSound = GlobalData.LibRemote + "ziciju/zi/game/";

        // Use this for initialization
        public void Awake()
        {

            // In review mode the lesson comes from GlobalData.LoadZuId; otherwise it comes from
            // the ZuId in the lesson JSON.
            if (GlobalData.IsReview)
            {
                learnDay = GlobalData.LoadZuId;
            }
            else
            {
                learnDay = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
                // Two ZuId ranges are shifted down onto the lesson numbering, for example 905
                // becomes 275 and 520 becomes 200; values outside both ranges are used unchanged.
                if (learnDay >= 901)
                {
                    learnDay = learnDay - 630;
                }
                else if (learnDay >= 501 && learnDay <= 590)
                {
                    learnDay = learnDay - 320;
                }
            }
            // A non-zero TestLearnay replaces whatever lesson was computed above.
            if (GlobalData.TestLearnay != 0)
            {
                learnDay = GlobalData.TestLearnay;
            }
            // Lessons come in groups of five: for learnDay 7, g = ceil(7 / 5.0) = 2 and the index
            // within the group is 7 - 5 = 2, giving the key "2_2_3.unity3d".
            int g = (int)Mathf.Ceil(learnDay / 5.0f);
            // 添加游戏包
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                // The Windows editor and WebGL both read from the Web folder, Android and iOS have
                // their own folders, and any other platform queues no bundle, which ShowUI would
                // then fail to find.
                loader.AddList(LoadFileType.AssetBundles, gameSound + "Web/learngame" + g + "_" + (learnDay - 5 * (g - 1)) + "_3.unity3d", g + "_" + (learnDay - 5 * (g - 1)) + "_3.unity3d");
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                loader.AddList(LoadFileType.AssetBundles, gameSound + "Android/learngame" + g + "_" + (learnDay - 5 * (g - 1)) + "_3.unity3d", g + "_" + (learnDay - 5 * (g - 1)) + "_3.unity3d");
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                loader.AddList(LoadFileType.AssetBundles, gameSound + "Ios/learngame" + g + "_" + (learnDay - 5 * (g - 1)) + "_3.unity3d", g + "_" + (learnDay - 5 * (g - 1)) + "_3.unity3d");
            }
            else if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                loader.AddList(LoadFileType.AssetBundles, gameSound + "Web/learngame" + g + "_" + (learnDay - 5 * (g - 1)) + "_3.unity3d", g + "_" + (learnDay - 5 * (g - 1)) + "_3.unity3d");
            }
            // Each item's audio is keyed "ci" + id; AddMp3 and Test later look clips up with this
            // same key, so every id in WordId must parse as an integer.
            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
            for (int i = 0; i < ziIdArray.Length; i++)
            {
                int id = int.Parse(ziIdArray[i]);
                loader.AddList(LoadFileType.Audio, GlobalData.Zi(id, 2), "ci" + id);
            }
            foreach (var url in m_RightMP3)
            {
                loader.AddList(LoadFileType.Audio, gameSound + url, url);
            }
            foreach (var url in m_WrongMP3)
            {
                loader.AddList(LoadFileType.Audio, gameSound + url, url);
            }
            // ShowUI runs after the queued loads; the second callback marks a return and disposes,
            // so OnDestroy routes through ReturnFun.
            loader.StartLoad(ShowUI, () =>
            {
                isReturnClick = true;
                Dispose(false);
            }, true);
        }

        public void ShowUI()
        {
            Debug.Log("调用游戏3类");
            // LearnTime is static, so it is cleared here; otherwise time from loading or from an
            // earlier session would be counted.
            LearnTime = 0;
            // Outside review mode, the "LearnSetup" preference is set to 7.
            if (GlobalData.IsReview != true)
            {
                PlayerPrefs.SetInt("LearnSetup", 7);
            }

            // This repeats Awake's lesson computation and must stay identical to it, because the
            // bundle key built below has to match the key Awake registered.
            if (GlobalData.IsReview)
            {
                learnDay = GlobalData.LoadZuId;
            }
            else
            {
                learnDay = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
                if (learnDay >= 901)
                {
                    learnDay = learnDay - 630;
                }
                else if (learnDay >= 501 && learnDay <= 590)
                {
                    learnDay = learnDay - 320;
                }
            }
            if (GlobalData.TestLearnay != 0)
            {
                learnDay = GlobalData.TestLearnay;
            }
            group = (int)Mathf.Ceil(learnDay / 5.0f);
            // The same group/index key as in Awake fetches the bundle, and the screen component
            // name follows the pattern LearnGame{group}_{index}_3.
            AddGuiResByStream(loader.GetAssetBundle(group + "_" + (learnDay - 5 * (group - 1)) + "_3.unity3d"));
            AddGuiToScreen("LearnGame" + group + "_" + (learnDay - 5 * (group - 1)) + "_3", "LearnGame");
            MovieNormal = contentPane.GetChild("Movie_Normal");
            Com_Success = contentPane.GetChild("Movie_Success1").asCom;
            Com_Fail = contentPane.GetChild("Movie_Fail1").asCom;
            Trans_Fail = contentPane.GetChild("Movie_Fail1").asCom.GetTransition("t0");
            Trans_Success = contentPane.GetChild("Movie_Success1").asCom.GetTransition("t0");
            Text_Tip1 = contentPane.GetChild("Text_Tip1").asTextField;
            Text_Tip2 = contentPane.GetChild("Text_Tip2").asTextField;
            Image_1 = contentPane.GetChild("Image_1");
            Image_2 = contentPane.GetChild("Image_2");
            Text_Num = contentPane.GetChild("Text_Num").asTextField;
            Type1 = contentPane.GetChild("Type1").asGroup;
            Type2 = contentPane.GetChild("Type2").asGroup;
            Type3 = contentPane.GetChild("Type3").asGroup;
            // The close and speaker buttons share OnClick, which branches on the sender's name.
            contentPane.GetChild("Btn_Close").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Laba").onClick.Add(OnClick);
            peichenword = GlobalData.LearnJson["Data"]["Peichenzi"].ValueAsString();
            word = GlobalData.LearnJson["Data"]["Word"].ValueAsString();
            // Here ziIdArray is overwritten with the distractor ids, replacing the WordId split
            // that Awake stored in it.
            ziIdArray = GlobalData.LearnJson["Data"]["PeichenziId"].ValueAsString().Split('|');
            currentwordId = GlobalData.LearnJson["Data"]["WordId"].ValueAsString();
            peichenwordId = GlobalData.LearnJson["Data"]["PeichenziId"].ValueAsString();
            PeiChenziIdArray = GlobalData.LearnJson["Data"]["PeichenziId"].ValueAsString().Split('|');
            ciyu = GlobalData.LearnJson["Data"]["Ciyu"].ValueAsString();

            Debug.Log("设置游戏3数据");
            // The entries of x and t are used directly as indices: x into the Word/WordId/Ciyu
            // parts, and t into the distractor parts. Each list therefore needs at least as many
            // in-range values as the loops below read.
            List<int> x = GlobalData.RandonList(GlobalData.LearnZiCount);
            List<int> t = GlobalData.RandonList(peichenword.Split('|').Length);
            // The distractor texts and ids are rebuilt in the order given by t. Both lists use the
            // same t[i], so text and id stay paired.
            RandomziIdArray = new string[PeiChenziIdArray.Length];
            for (int i = 0; i < PeiChenziIdArray.Length; i++)
            {
                RandomziIdArray[i] = PeiChenziIdArray[t[i]];

                // A '|' goes after every part except the last; three parts produce "a|b|c", which
                // splits back into exactly three entries.
                if (i < PeiChenziIdArray.Length - 1)
                {
                    randompeichenword += peichenword.Split('|')[t[i]] + "|";
                    randompeichenwordId += peichenwordId.Split('|')[t[i]] + "|";
                }
                else
                {
                    randompeichenword += peichenword.Split('|')[t[i]];
                    randompeichenwordId += peichenwordId.Split('|')[t[i]];
                }

            }
            // The first LearnZiCount entries of x pick which items are asked and in what order,
            // filling the three aligned Right* lists.
            for (int i = 0; i < GlobalData.LearnZiCount; i++)
            {
                RightZiArrayNum.Add(word.Split('|')[x[i]]);
                RightIdArrayNum.Add(currentwordId.Split('|')[x[i]]);
                RightCiArrayNum.Add(ciyu.Split('|')[x[i]]);
            }
            // Registers the four answer buttons Btn_Zi1 to Btn_Zi4.
            for (int i = 1; i < 5; i++)
            {
                contentPane.GetChild("Btn_Zi" + i).asButton.onClick.Add(OnClick);
            }

            Debug.Log("正在添加要学字数据");
            // SetZi reads the Right* lists and the shuffled distractor strings, so it has to run
            // after both are built.
            SetZi();
            Debug.Log("设置要学字完成");
        }

        private void Test()
        {
            AudioManager.PlayAudioEffectA(loader.GetAudio("ci" + RightIdArrayNum[currentZiNum]));
        }

        private void SetZi()
        {
            // Stops the previous round's repeating audio before the new round schedules its own,
            // so only one repeat stays active.
            CancelInvoke("AddMp3");
            Image_1.visible = false;
            Image_2.visible = false;
            Text_Tip1.text = "";
            Text_Tip2.text = "";
            // Shows the round counter as position over total; with currentZiNum 0 and LearnZiCount
            // 5 it reads "1/5".
            Text_Num.text = (currentZiNum + 1) + "/" + GlobalData.LearnZiCount;
            List<string> randomZiArray = new List<string>();
            List<string> randomIdArray = new List<string>();
            // Fresh working copies of the shuffled distractors are made each round, because the
            // picking loop below removes entries from them.
            for (int i = 0; i < randompeichenword.Split('|').Length; i++)
            {
                randomZiArray.Add(randompeichenword.Split('|')[i]);
                randomIdArray.Add(randompeichenwordId.Split('|')[i]);
            }

            tempZiArray = new List<string>();
            tempIdArray = new List<string>();
            int id = UnityEngine.Random.Range(0, 4);
            // The correct answer always goes first, so index 0 of the temp lists identifies it
            // after the position shuffle below.
            tempZiArray.Add(RightZiArrayNum[currentZiNum].ToString());
            tempIdArray.Add(RightIdArrayNum[currentZiNum].ToString());

            // Draws random distractors until there are four candidates. Each drawn entry is
            // removed so it cannot be drawn again, and an entry with the correct item's id is
            // skipped. The loop ends only after three entries with a different id have been drawn,
            // so the distractor data must contain at least three of them.
            while (tempIdArray.Count < 4)
            {

                int m = UnityEngine.Random.Range(0, randomIdArray.Count);

                if (RightIdArrayNum[currentZiNum] != randomIdArray[m])
                {

                    tempZiArray.Add(randomZiArray[m]);
                    tempIdArray.Add(randomIdArray[m]);
                    randomZiArray.RemoveAt(m);
                    randomIdArray.RemoveAt(m);
                }
            }
            // n gives, for each button position i, which candidate to show. The position where
            // n[i] is 0 holds the correct answer: for n = [2,0,3,1], Btn_Zi2 shows it and rightNum
            // becomes 1.
            List<int> n = GlobalData.RandonList(4);
            string rightText = "";
            for (int i = 0; i < 4; i++)
            {
                if (n[i] == 0)
                {
                    rightNum = i;
                    rightText = tempZiArray[n[i]];
                }
                contentPane.GetChild("Text_Zi" + (i + 1)).asTextField.text = tempZiArray[n[i]];
                contentPane.GetChild("Btn_Zi" + (i + 1)).onClick.Add(OnClick);
            }

            // Finds the current phrase in the Ciyu list, then sets up the 2-, 3- or 4-character
            // group. A phrase of any other length changes nothing, so GroupType and the groups'
            // visibility keep their previous values.
            for (int i = 0; i < GlobalData.LearnZiCount; i++)
            {
                Debug.Log("正确的词:" + RightCiArrayNum[currentZiNum]);
                if (RightCiArrayNum[currentZiNum] == GlobalData.LearnJson["Data"]["Ciyu"].ValueAsString().Split('|')[i])
                {
                    // In every group, the slot whose character equals rightText shows its image
                    // and hides its text, which covers the character the child must pick. The
                    // other slots show their characters as hints.
                    if (RightCiArrayNum[currentZiNum].Length == 2)
                    {
                        GroupType = 1;
                        Type1.visible = true;
                        Type2.visible = false;
                        Type3.visible = false;
                        Debug.Log("当前的词:" + GlobalData.LearnJson["Data"]["Word"].ValueAsString().Split('|')[i]);
                        // The two-character case only tests the first slot; every other outcome
                        // covers the second. For phrase "XY" with rightText "Y", Image_2 is shown
                        // and Text_Tip2 hidden.
                        if (rightText == RightCiArrayNum[currentZiNum].ToCharArray()[0].ToString())
                        {
                            Image_1.visible = true;
                            Text_Tip1.visible = false;
                        }
                        else
                        {
                            Image_2.visible = true;
                            Text_Tip2.visible = false;
                        }
                        Text_Tip1.text = RightCiArrayNum[currentZiNum].ToCharArray()[0].ToString();
                        Text_Tip2.text = RightCiArrayNum[currentZiNum].ToCharArray()[1].ToString();
                        break;
                    }
                    else if (RightCiArrayNum[currentZiNum].Length == 3)
                    {
                        GroupType = 2;
                        Type1.visible = false;
                        Type2.visible = true;
                        Type3.visible = false;

                        if (rightText == RightCiArrayNum[currentZiNum].ToCharArray()[0].ToString())
                        {
                            contentPane.GetChild("Image2_1").visible = true;
                            contentPane.GetChild("Image2_2").visible = false;
                            contentPane.GetChild("Image2_3").visible = false;
                            contentPane.GetChild("Text2_Tip1").visible = false;
                            contentPane.GetChild("Text2_Tip2").visible = true;
                            contentPane.GetChild("Text2_Tip3").visible = true;
                        }
                        else if (rightText == RightCiArrayNum[currentZiNum].ToCharArray()[1].ToString())
                        {
                            contentPane.GetChild("Image2_1").visible = false;
                            contentPane.GetChild("Image2_2").visible = true;
                            contentPane.GetChild("Image2_3").visible = false;
                            contentPane.GetChild("Text2_Tip1").visible = true;
                            contentPane.GetChild("Text2_Tip2").visible = false;
                            contentPane.GetChild("Text2_Tip3").visible = true;
                        }
                        else if (rightText == RightCiArrayNum[currentZiNum].ToCharArray()[2].ToString())
                        {
                            contentPane.GetChild("Image2_1").visible = false;
                            contentPane.GetChild("Image2_2").visible = false;
                            contentPane.GetChild("Image2_3").visible = true;
                            contentPane.GetChild("Text2_Tip1").visible = true;
                            contentPane.GetChild("Text2_Tip2").visible = true;
                            contentPane.GetChild("Text2_Tip3").visible = false;
                        }
                        contentPane.GetChild("Text2_Tip1").asTextField.text = RightCiArrayNum[currentZiNum].ToCharArray()[0].ToString();
                        contentPane.GetChild("Text2_Tip2").asTextField.text = RightCiArrayNum[currentZiNum].ToCharArray()[1].ToString();
                        contentPane.GetChild("Text2_Tip3").asTextField.text = RightCiArrayNum[currentZiNum].ToCharArray()[2].ToString();
                        break;
                    }
                    else if (RightCiArrayNum[currentZiNum].Length == 4)
                    {
                        GroupType = 3;
                        Type1.visible = false;
                        Type2.visible = false;
                        Type3.visible = true;
                        if (rightText == RightCiArrayNum[currentZiNum].ToCharArray()[0].ToString())
                        {
                            contentPane.GetChild("Image3_1").visible = true;
                            contentPane.GetChild("Image3_2").visible = false;
                            contentPane.GetChild("Image3_3").visible = false;
                            contentPane.GetChild("Image3_4").visible = false;
                            contentPane.GetChild("Text3_Tip1").visible = false;
                            contentPane.GetChild("Text3_Tip2").visible = true;
                            contentPane.GetChild("Text3_Tip3").visible = true;
                            contentPane.GetChild("Text3_Tip4").visible = true;
                        }
                        else if (rightText == RightCiArrayNum[currentZiNum].ToCharArray()[1].ToString())
                        {
                            contentPane.GetChild("Image3_1").visible = false;
                            contentPane.GetChild("Image3_2").visible = true;
                            contentPane.GetChild("Image3_3").visible = false;
                            contentPane.GetChild("Image3_4").visible = false;
                            contentPane.GetChild("Text3_Tip1").visible = true;
                            contentPane.GetChild("Text3_Tip2").visible = false;
                            contentPane.GetChild("Text3_Tip3").visible = true;
                            contentPane.GetChild("Text3_Tip4").visible = true;
                        }
                        else if (rightText == RightCiArrayNum[currentZiNum].ToCharArray()[2].ToString())
                        {
                            contentPane.GetChild("Image3_1").visible = false;
                            contentPane.GetChild("Image3_2").visible = false;
                            contentPane.GetChild("Image3_3").visible = true;
                            contentPane.GetChild("Image3_4").visible = false;
                            contentPane.GetChild("Text3_Tip1").visible = true;
                            contentPane.GetChild("Text3_Tip2").visible = true;
                            contentPane.GetChild("Text3_Tip3").visible = false;
                            contentPane.GetChild("Text3_Tip4").visible = true;
                        }
                        else if (rightText == RightCiArrayNum[currentZiNum].ToCharArray()[3].ToString())
                        {
                            contentPane.GetChild("Image3_1").visible = false;
                            contentPane.GetChild("Image3_2").visible = false;
                            contentPane.GetChild("Image3_3").visible = false;
                            contentPane.GetChild("Image3_4").visible = true;
                            contentPane.GetChild("Text3_Tip1").visible = true;
                            contentPane.GetChild("Text3_Tip2").visible = true;
                            contentPane.GetChild("Text3_Tip3").visible = true;
                            contentPane.GetChild("Text3_Tip4").visible = false;
                        }
                        contentPane.GetChild("Text3_Tip1").asTextField.text = RightCiArrayNum[currentZiNum].ToCharArray()[0].ToString();
                        contentPane.GetChild("Text3_Tip2").asTextField.text = RightCiArrayNum[currentZiNum].ToCharArray()[1].ToString();
                        contentPane.GetChild("Text3_Tip3").asTextField.text = RightCiArrayNum[currentZiNum].ToCharArray()[2].ToString();
                        contentPane.GetChild("Text3_Tip4").asTextField.text = RightCiArrayNum[currentZiNum].ToCharArray()[3].ToString();
                        break;
                    }

                }
            }
            // Plays the current item's audio immediately and then every 6 seconds, until SetZi,
            // OnClick or a close cancels it.
            InvokeRepeating("AddMp3", 0, 6);
            Debug.Log("开始重复播放mp3");
            // For lessons after the first, the child named Img_Tip is hidden if it exists, and any
            // exception from the lookup is ignored.
            if (GlobalData.LearnZuId > 1)
            {
                try
                {
                    if (contentPane.GetChild("Img_Tip") != null)
                    {
                        contentPane.GetChild("Img_Tip").visible = false;
                    }

                }
                catch { }
            }

            // Frames are re-registered each round; OnClick clears them with RemoveAllFarme before
            // the next SetZi adds them again.
            StartCoroutine(AddTVFarme());
        }
        /// <summary>
        /// Waits until the end of the current frame, then attaches frames to the close, speaker and
        /// four answer buttons and shows the frame on Btn_Zi1.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            //等待一帧
            yield return new WaitForEndOfFrame();
            AddFarme(contentPane.GetChild("Btn_Close"), false, 0, 0);
            // The speaker button's frame is shifted up by a quarter of the button's height; the
            // answer buttons use a fixed offset of (-30, -20).
            AddFarme(contentPane.GetChild("Btn_Laba"), false, 0, -contentPane.GetChild("Btn_Laba").height / 4);
            for (int i = 1; i < 5; i++)
            {
                AddFarme(contentPane.GetChild("Btn_Zi" + i), false, -30, -20);
            }
            ShowFarme(contentPane.GetChild("Btn_Zi1"));
        }
        /// <summary>
        /// Disposes whatever AudioManager is playing, then queues and plays the current item's clip
        /// under its "ci" + id key. Because it clears first, a speaker tap or a repeat never
        /// overlaps the previous playback.
        /// </summary>
        private void AddMp3()
        {
            AudioManager.AudioManagerDispose();
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("ci" + RightIdArrayNum[currentZiNum]));
            AudioManager.Play_AudioEffectBDic();
        }

        /// <summary>
        /// 设置按钮是否可以点击
        /// </summary>
        private void SetBtnEnable()
        {

            // Flips each button's touchable state instead of setting it, so calls must come in
            // pairs. OnClick calls it once to lock the buttons, and SetMovieNormal calls it once
            // to unlock them. At game end the second call is skipped, so the buttons stay locked
            // while the popup shows.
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



        /// <summary>
        /// Handles every button on the screen. The sender's name is split into a prefix and its
        /// last character: "Btn_Zi3" gives prefix "Btn_Zi" and button number 3.
        /// </summary>
        private void OnClick(EventContext e)
        {
            String name = ((GObject)(e.sender)).name;
            Debug.Log(name);
            if (name.Substring(0, name.Length - 1) == "Btn_Zi")
            {
                // This local num shadows the public field of the same name; the field is left
                // unchanged.
                int num = int.Parse(name.Substring(name.Length - 1, 1));
                RemoveAllFarme();
                // totalCount counts every answer tap, right or wrong, while rightCount counts only
                // the correct ones. Their ratio becomes game2Rate in OnDestroy.
                totalCount += 1;
                // Both branches stop the audio repeat and lock the buttons before a transition
                // plays. SetMovieNormal runs when the transition finishes and moves play on.
                if ((num - 1) == rightNum)
                {
                    CancelInvoke("AddMp3");
                    SetBtnEnable();
                    Debug.Log("选择正确");
                    rightCount += 1;
                    // currentZiNum advances before the transition, so SetMovieNormal sees the next
                    // item or detects the end. On a wrong answer it stays put, and the same item
                    // is asked again with freshly drawn distractors and positions.
                    currentZiNum += 1;
                    MovieNormal.visible = false;
                    Com_Success.visible = true;
                    Trans_Success.Play(SetMovieNormal);
                }
                else
                {
                    CancelInvoke("AddMp3");
                    SetBtnEnable();
                    MovieNormal.visible = false;
                    Com_Fail.visible = true;
                    Trans_Fail.Play(SetMovieNormal);
                }
                // Uncovers every slot of the current group, so the full phrase is visible during
                // the success or fail animation.
                if (GroupType == 1)
                {
                    Image_1.visible = false;
                    Image_2.visible = false;
                    Text_Tip1.visible = true;
                    Text_Tip2.visible = true;

                }

                else if (GroupType == 2)
                {
                    contentPane.GetChild("Image2_1").visible = false;
                    contentPane.GetChild("Image2_2").visible = false;
                    contentPane.GetChild("Image2_3").visible = false;
                    contentPane.GetChild("Text2_Tip1").visible = true;
                    contentPane.GetChild("Text2_Tip2").visible = true;
                    contentPane.GetChild("Text2_Tip3").visible = true;
                }
                else 
                {
                    contentPane.GetChild("Image3_1").visible = false;
                    contentPane.GetChild("Image3_2").visible = false;
                    contentPane.GetChild("Image3_3").visible = false;
                    contentPane.GetChild("Image3_4").visible = false;
                    contentPane.GetChild("Text3_Tip1").visible = true;
                    contentPane.GetChild("Text3_Tip2").visible = true;
                    contentPane.GetChild("Text3_Tip3").visible = true;
                    contentPane.GetChild("Text3_Tip4").visible = true;
                }

            }
            else if (name == "Btn_Close")
            {
                // CancelInvoke with no argument stops every pending invoke on this component;
                // isReturnClick then makes OnDestroy return to the previous screen.
                CancelInvoke();
                AudioManager.AudioManagerDispose();
                isReturnClick = true;
                Dispose(false);
            }
            else if (name == "Btn_Laba")
            {
                // Replays the clip at once without changing the six-second repeat schedule.
                AddMp3();
            }

        }

        /// <summary>
        /// Callback for both success and fail transitions. Once all LearnZiCount items are answered
        /// correctly, it shows a confirm popup whose confirmation calls GameEnd. Otherwise it
        /// unlocks the buttons, builds the next round and swaps the animations back to the normal
        /// one.
        /// </summary>
        private void SetMovieNormal()
        {
            if (currentZiNum >= GlobalData.LearnZiCount)
            {
                GlobalData.Instance.popTip.Show("游戏通关", PopType.POPTYPE_CONFIRM, () =>
                {
                    GameEnd();
                });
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

        /// <summary>
        /// Every path ends with isNextClick set before Dispose, so OnDestroy takes its result
        /// branch.
        /// </summary>
        private void GameEnd()
        {
            if (GlobalData.IsReview)
            {
                // In review mode without a ReserveWrongUI component, the screen simply closes.
                if (GlobalData.Instance.GetComponent<ReserveWrongUI>() == null)
                {
                    CancelInvoke();
                    AudioManager.AudioManagerDispose();
                    isNextClick = true;
                    Dispose(false);
                }
                else
                {
                    // With ReserveWrongUI present, XmlCommand.RemoveCuoZi receives the WordId
                    // string and the loader, and the loader then runs. The first callback shows a
                    // congratulation popup and closes after confirmation; the second closes at
                    // once.
                    XmlCommand.RemoveCuoZi(GlobalData.LearnJson["Data"]["WordId"].ValueAsString(), loader);
                    loader.StartLoad(() =>
                    {
                        RemoveAllFarme();
                        GlobalData.Instance.popTip.Show("小朋友，恭喜你完成了错字复习！", PopType.POPTYPE_CONFIRM, () =>
                        {
                            CancelInvoke();
                            AudioManager.AudioManagerDispose();
                            isNextClick = true;
                            Dispose(false);
                        });



                    }, () =>
                    {
                        RemoveAllFarme();
                        CancelInvoke();
                        AudioManager.AudioManagerDispose();
                        isNextClick = true;
                        Dispose(false);
                    }, false, true);
                }
            }
            else
            {
                CancelInvoke();
                AudioManager.AudioManagerDispose();
                isNextClick = true;
                Dispose(false);
            }
        }

        public override void Update()
        {
            base.Update();
            // Time.deltaTime adds this frame's seconds; the base Update runs first.
            LearnTime += Time.deltaTime;
        }

        /// <summary>
        /// Routes by the flags set before Dispose. With no flag set, or with isReturnClick, it
        /// restores the previous screen. With isNextClick it records the score and opens the next
        /// screen. When only isLastClick is set, no branch runs.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (!isNextClick && !isLastClick && !isReturnClick)
            {
                ReturnFun();
            }
            else if (isReturnClick)
            {
                ReturnFun();
            }
            else if (isNextClick)
            {
                // Truncated percentage of correct taps: 5 right out of 7 taps gives 71.43, stored
                // as 71. The same value is recomputed in two later branches.
                game2Rate = (int)((rightCount / totalCount) * 100f);
                // The first matching component decides the branch; every branch except review adds
                // LearnResult.
                if (GlobalData.Instance.GetComponent<ZiKu>() != null)
                {
                    GlobalData.Instance.gameObject.AddComponent<LearnResult>();
                }
                else if (GlobalData.Instance.GetComponent<ZiKu2>() != null)
                {
                    GlobalData.Instance.gameObject.AddComponent<LearnResult>();
                }
                else if (GlobalData.Instance.GetComponent<ZiKu3>() != null)
                {
                    game2Rate = (int)((rightCount / totalCount) * 100f);
                    GlobalData.Instance.gameObject.AddComponent<LearnResult>();
                }
                else if (GlobalData.Instance.GetComponent<ZiKu4>() != null)
                {
                    GlobalData.Instance.gameObject.AddComponent<LearnResult>();
                }
                else if (GlobalData.Instance.GetComponent<ReserveChoiceUI>() != null)
                {
                    GlobalData.Instance.gameObject.AddComponent<LearnResult>();
                }
                else if (GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null)
                {
                    GlobalData.Instance.gameObject.AddComponent<LearnResult>();
                }
                else if (GlobalData.Instance.GetComponent<ZiLearnDoneUI>() != null)
                {
                    GlobalData.Instance.gameObject.AddComponent<LearnResult>();
                }
                else if (GlobalData.IsReview)
                {
                    // Review mode with none of the components above: the existing ReserveWrongUI
                    // is disposed and a new one added. This branch assumes a ReserveWrongUI is
                    // still attached.
                    GlobalData.Instance.GetComponent<ReserveWrongUI>().Dispose(false);
                    GlobalData.Instance.gameObject.AddComponent<ReserveWrongUI>();
                }
                else 
                {
                    game2Rate = (int)((rightCount / totalCount) * 100f);
                    GlobalData.Instance.gameObject.AddComponent<LearnResult>();
                }

            }
        }

        /// <summary>
        /// Shows the first screen found in this fixed order by calling ShowAllFarme and making its
        /// contentPane visible. If none of the listed components is attached, it falls back to
        /// MainUI and restarts its background audio.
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
                // Returning to ReserveChoiceUI or any ZiKu screen also resets StoryLearnUI.step to
                // 1.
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
