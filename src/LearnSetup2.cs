/*
 * Runs one step of a Chinese-character learning flow as a FairyGUI screen: the learner hears a
 * character, sees its card, word and phrase, and picks the matching character from six choices.
 * Awake queues the assets, and the loader calls ShowUI when they are ready. ShowUI reads
 * GlobalData.LearnJson, shuffles the targets once, builds the screen and calls SetZi. SetZi builds
 * each round's six shuffled choices around the target at currentZiNum. OnClick scores a pick and
 * then either advances, repeats the round or leaves, and OnDestroy uses the is*Click flags to open
 * LearnSetup3 or LearnSetup1, or to show the screen it returns to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    public class LearnSetup2 : FGUI
    {
        /// <summary>
        /// Sound file names for a correct pick. Awake queues each one under its own name, and
        /// OnClick plays one chosen at random.
        /// </summary>
        private List<string> m_RightMP3 = new List<string>
        {
            "right11.mp3",
            "right12.mp3",
            "right13.mp3"
        };
        /// <summary>
        /// Sound file names for a wrong pick, queued and chosen the same way as m_RightMP3.
        /// </summary>
        private List<string> m_WrongMP3 = new List<string>
        {
            "wrong10.mp3",
            "wrong11.mp3",
            "wrong12.mp3"
        };

        /// <summary>
        /// Index of the current target into randomword, randomci and RightArrayNum. It starts at 0,
        /// is raised only after a correct pick, and the game ends once it reaches
        /// GlobalData.LearnZiCount.
        /// </summary>
        private int currentZiNum;
        private string word;
        private string randomword;
        private string peichenword;
        private string randompeichenword;
        private string ci;
        private string randomci;
        private string[] ziIdArray;
        private string[] RandomziIdArray;
        private string[] peichenziIdArray;
        private string[] RandompeichenziIdArray;
        /// <summary>
        /// Target ids as ints, in the shuffled order of RandomziIdArray. Each entry is also the key
        /// of the card image (id + ".png") and of the character audio ("ZI" + id).
        /// </summary>
        private List<int> RightArrayNum = new List<int>();
        /// <summary>
        /// Slot index, 0 to 5, of the correct choice in the current round. SetZi sets it and
        /// OnClick compares against it.
        /// </summary>
        private int rightNum;
        /// <summary>
        /// Seconds spent on this step. ShowUI resets it and Update adds each frame's delta.
        /// </summary>
        public static float LearnTime = 0;

        private GTextField Text_Zi;
        private GTextField Text_Ci;

        private string gameSound = GlobalData.LibRemote + "ziciju/zi/game/";
        private GTextField Text_JD;
        /// <summary>
        /// On the web the UI asset bundle is queued too, and ShowUI adds it as a package later.
        /// </summary>
        public void Awake()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles,
                    GlobalData.WebServer + "learnsetup.unity3d");
            }

            AddGuiResByLocal("learnsetup");

            // Audio is queued under "ZI" + id for every PeichenziId. AddMp3 later looks targets up
            // by these keys, so each target id must also appear in PeichenziId.
            ziIdArray = GlobalData.LearnJson["Data"]["PeichenziId"].ValueAsString().Split('|');
            for (int i = 0;i< ziIdArray.Length;i++)
            {
                loader.AddList(LoadFileType.Audio, GlobalData.Zi(int.Parse(ziIdArray[i]),1), "ZI"+ ziIdArray[i]);
            }


            // Card images are keyed by WordId + ".png", which is the same id set ShowUI puts into
            // RightArrayNum.
            var luanci = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
            for (int i = 0; i < luanci.Length; i++)
            {
                loader.AddList(LoadFileType.Images, GlobalData.LibRemote+"ziciju/zi/card/"+ luanci[i] + ".png", luanci[i] + ".png");
            }
            foreach (var mp3 in m_RightMP3)
            {
                loader.AddList(LoadFileType.Audio, gameSound + mp3, mp3);
            }

            foreach (var mp3 in m_WrongMP3)
            {
                loader.AddList(LoadFileType.Audio, gameSound + mp3, mp3);
            }
            // On success ShowUI runs. On failure the return flag is set before Dispose, so
            // OnDestroy takes the ReturnFun path.
            loader.StartLoad(ShowUI, delegate ()
            {
                isReturnClick = true;
                this.Dispose();
            },true,false);
        }

        public void ShowUI()
        {
            LearnTime = 0;
            if (!GlobalData.IsReview)
            {
                PlayerPrefs.SetInt("LearnSetup", 2);
            }
            word = GlobalData.LearnJson["Data"]["Word"].ValueAsString();
            // Replaces the PeichenziId list read in Awake. From here on ziIdArray holds the target
            // ids, aligned with the '|'-separated entries of word.
            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');


            peichenword = GlobalData.LearnJson["Data"]["Peichenzi"].ValueAsString();
            peichenziIdArray = GlobalData.LearnJson["Data"]["PeichenziId"].ValueAsString().Split('|');

            // Ciyu holds '$'-separated groups. With two or more groups, the first '|' field of
            // each group is kept, so "a|x$b|y" gives ci = "a|b". With one group the whole string
            // is used.
            if (GlobalData.LearnJson["Data"]["Ciyu"].ValueAsString().Split('$').Length >= 2)
            {
                for (int i = 0; i < GlobalData.LearnJson["Data"]["Ciyu"].ValueAsString().Split('$').Length; i++)
                {
                    if (i != GlobalData.LearnJson["Data"]["Ciyu"].ValueAsString().Split('$').Length - 1)
                    {
                        ci += GlobalData.LearnJson["Data"]["Ciyu"].ValueAsString().Split('$')[i].Split('|')[0] + "|";
                    }
                    else
                    {
                        ci += GlobalData.LearnJson["Data"]["Ciyu"].ValueAsString().Split('$')[i].Split('|')[0];
                    }
                }
            }
            else
            {
                ci = GlobalData.LearnJson["Data"]["Ciyu"].ValueAsString();
            }

            // One index list from RandonList drives all three shuffles, so RandomziIdArray[i],
            // randomword entry i and randomci entry i stay on the same target. The last entry gets
            // no trailing '|'.
            var luan = GlobalData.RandonList(ziIdArray.Length);
            RandomziIdArray = new string[ziIdArray.Length];
            for (int i = 0; i < ziIdArray.Length; i++)
            {
                RandomziIdArray[i] = ziIdArray[luan[i]];
                if (i < ziIdArray.Length - 1)
                {
                    randomword = randomword + word.Split('|')[luan[i]] + "|";
                    randomci = randomci + ci.Split('|')[luan[i]] + "|";
                }
                else
                {
                    randomword = randomword + word.Split('|')[luan[i]];
                    randomci = randomci + ci.Split('|')[luan[i]];
                }
            }

            // Collects each shuffled id once for every matching entry in ziIdArray. With unique
            // ids, RightArrayNum is just RandomziIdArray as ints. For example, ["7","3"] gives
            // [7,3].
            for (int i = 0; i < RandomziIdArray.Length; i++)
            {
                int zid = int.Parse(RandomziIdArray[i]);
                for (int j = 0; j < ziIdArray.Length; j++)
                {
                    if (zid == int.Parse(ziIdArray[j]))
                    {
                        RightArrayNum.Add(zid);
                    }
                }
            }
            // The package is added only once, even if the screen is rebuilt while the package is
            // still registered.
            if (IsWeb && UIPackage.GetByName("LearnSetup") == null)
            {
                AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "learnsetup.unity3d"));
            }
            AddGuiToScreen("LearnSetup", "LearnSetup2");

            Text_Zi = contentPane.GetChild("Text_Zi").asTextField;
            Text_Ci = contentPane.GetChild("Text_Ci").asTextField;

            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Last").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Next").onClick.Add(OnClick);
            Text_JD = contentPane.GetChild("Text_JD").asTextField;
            SetZi();
            // Unless that loader is already running or the app is on TV, LearnSetup3Load starts
            // here.
            SZPublicLoader sz_loader = GlobalData.Instance.gameObject.GetComponent<SZPublicLoader>();
            if (!SZPublicLoader.learnSetup3Loader.GetIsRuning()&&!IsTv)
            {
                sz_loader.LearnSetup3Load(null);
            }
        }

        /// <summary>
        /// Builds one round. It shuffles the distractor ids and words with one shared index list,
        /// resets all six slots, and cuts the choices down to six that include the target. It then
        /// fills the slots, records rightNum, shows the target's text and card, and starts the
        /// repeating audio prompt.
        /// </summary>
        private void SetZi()
        {
            var luan = GlobalData.RandonList(peichenziIdArray.Length);
            RandompeichenziIdArray = new string[peichenziIdArray.Length];
            randompeichenword = "";

            // Progress label: for example, currentZiNum 0 with LearnZiCount 5 shows "1/5".
            Text_JD.text = (currentZiNum + 1) + "/" + GlobalData.LearnZiCount;

            for (int i = 0; i < peichenziIdArray.Length; i++)
            {
                RandompeichenziIdArray[i] = peichenziIdArray[luan[i]];
                if (i < peichenziIdArray.Length - 1)
                {
                    randompeichenword = randompeichenword + peichenword.Split('|')[luan[i]] + "|";
                }
                else
                {
                    randompeichenword = randompeichenword + peichenword.Split('|')[luan[i]];
                }
            }

            // Every round first hides and re-enables all six slots, so a slot left over from a
            // smaller round does not show stale text.
            for (int i = 0; i < 6; i++)
            {
                contentPane.GetChild("Com_Zi" + (i + 1)).touchable = true;
                contentPane.GetChild("Com_Zi" + (i + 1)).asCom.GetChild("n0").visible = false;
                contentPane.GetChild("Com_Zi" + (i + 1)).visible = false;
            }

            List<int> RandompeichenziIdList = new List<int>();
            for (int i = 0; i < RandompeichenziIdArray.Length; i++)
            {
                int ciid = int.Parse(RandompeichenziIdArray[i]);
                for (int j = 0; j < peichenziIdArray.Length; j++)
                {
                    if (ciid == int.Parse(peichenziIdArray[j]))
                    {
                        RandompeichenziIdList.Add(ciid);

                    }
                }
            }

            // With more than six choices, the target id goes first in ListZi and the next five
            // shuffled ids fill it up. The word list is rebuilt the same way, with the target word
            // first and the rest following in shuffled order minus the target. Position k of
            // ListZi and newword then match, as long as the target's id and word sit at the same
            // shuffled position.
            if (RandompeichenziIdList.Count > 6)
            {
                List<int> ListZi = new List<int>();
                string randyword = randompeichenword;
                for (int j = 0; j < RandompeichenziIdList.Count; j++)
                {
                    if (RightArrayNum[currentZiNum] == RandompeichenziIdList[j])
                    {
                        ListZi.Add(RandompeichenziIdList[j]);
                        RandompeichenziIdList.RemoveAt(j);
                        break;
                    }

                }

                for (int j = 0; j < 5; j++)
                {
                    ListZi.Add(RandompeichenziIdList[j]);
                }
                string newword = "";
                int temp=-1;
                // temp ends at the target word's position in randyword, and the second loop skips
                // that position.
                for (int i = 0; i < randyword.Split('|').Length; i++)
                {
                    temp++;
                    if (randyword.Split('|')[i] == randomword.Split('|')[currentZiNum])
                    {
                        newword = newword + randomword.Split('|')[currentZiNum] + "|";
                        break;
                    }
                }

                for (int i = 0; i < randyword.Split('|').Length; i++)
                {
                    if (i != temp)
                    {
                        // newword always ends in '|' here, so its split count is one more than its
                        // word count. The last word is appended without '|'. For example, with 8
                        // words the seven remaining words go in with '|' except the seventh.
                        if (newword.Split('|').Length < randyword.Split('|').Length)
                        {
                            newword = newword + randyword.Split('|')[i] + "|";
                        }
                        else
                        {
                            newword = newword + randyword.Split('|')[i];
                        }
                    }
                }

                // A final shuffle of the six kept choices applies the same luan1 index to ids and
                // words, so the two stay paired. endword takes '|' after its first five words
                // only.
                var luan1 = GlobalData.RandonList(6);
                string endword = "";
                List<int> end = new List<int>();
                for (int i = 0; i < luan1.Count; i++)
                {
                    end.Add(ListZi[luan1[i]]);
                    if (endword.Split('|').Length <= 5)
                    {
                        endword = endword + newword.Split('|')[luan1[i]] + "|";
                    }
                    else
                    {
                        endword = endword + newword.Split('|')[luan1[i]];
                    }
                }

                RandompeichenziIdList = end;
                randompeichenword = endword;
            }

            // These reads take the first six entries, so a round needs at least six choices.
            // rightNum becomes the slot whose id equals the current target.
            for (int i = 0; i < 6; i++)
            {
                if (RightArrayNum[currentZiNum] == RandompeichenziIdList[i])
                {
                    rightNum = i;
                }
                contentPane.GetChild("Com_Zi" + (i + 1)).asCom.GetChild("n0").visible = true;
                contentPane.GetChild("Com_Zi" + (i + 1)).visible = true;
                contentPane.GetChild("Com_Zi" + (i + 1)).asCom.GetChildAt(1).asTextField.text = randompeichenword.Split('|')[i];
                contentPane.GetChild("Com_Zi" + (i + 1)).asCom.onClick.Add(OnClick);
            }
            Text_Zi.text = randomword.Split('|')[currentZiNum];
            Text_Ci.text = randomci.Split('|')[currentZiNum];

            // The card texture is looked up by the target id, which matches the key the image was
            // loaded under in Awake.
            contentPane.GetChild("Com_Zi").asCom.GetChild("Loader_ZiCard").asLoader.texture = new NTexture(loader.GetTextureData(RightArrayNum[currentZiNum] + ".png"));


            AddMp3();

            contentPane.GetChild("Btn_Next").visible = false;
            StartCoroutine(AddTVFarme());
        }

        /// <summary>
        /// Waits one frame so the slots are in place before calling AddFarme. It registers each
        /// slot that exists (GetChild returns null past the last one) and the three buttons, then
        /// calls ShowFarme on the first slot.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < peichenziIdArray.Length; i++)
            {
                if (contentPane.GetChild("Com_Zi" + (i + 1)) != null)
                {
                    AddFarme(contentPane.GetChild("Com_Zi" + (i + 1)));
                }
            }
            AddFarme(contentPane.GetChild("Btn_Return"));
            AddFarme(contentPane.GetChild("Btn_Last"));
            AddFarme(contentPane.GetChild("Btn_Next"));
            ShowFarme(contentPane.GetChild("Com_Zi1"));
        }
        /// <summary>
        /// Plays the target's audio, and after playback ends schedules itself again in 5 seconds.
        /// This repeats until CancelInvoke, which OnClick and GameEnd call before any further step.
        /// </summary>
        private void AddMp3()
        {
            AudioManager.AudioManagerDispose();
            Debug.Log("mp3:" + RightArrayNum[currentZiNum]);
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("ZI" + RightArrayNum[currentZiNum]));
            AudioManager.Play_AudioEffectBDic(() => {
                
                Invoke("AddMp3", 5);
            });
        }
        /// <summary>
        /// Handles both slot picks and buttons, dispatching on the sender's name.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            if (name.Substring(0, 6) == "Com_Zi")
            {
                RemoveAllFarme();
                // All six slots are disabled until the feedback sound finishes, and SetZi
                // re-enables them.
                for (int i = 0; i < 6; i++)
                {
                    contentPane.GetChild("Com_Zi" + (i + 1)).touchable = false;
                }
                // Strips everything except digits and dots from the name, so "Com_Zi3" gives 3,
                // which is slot index 2.
                int num = int.Parse(System.Text.RegularExpressions.Regex.Replace(name, "[^0-9.]+", ""));
                CancelInvoke();
                if ((num - 1) == rightNum)
                {
                    Debug.Log("点到了正确的字");
                    GImage rightImage = (e.sender as GComponent).GetChild("Com_Movie").asCom.GetChild("Img_Right").asImage;
                    rightImage.visible = true;
                    (e.sender as GComponent).GetChild("Com_Movie").asCom.GetTransition("t0").Play();
                    AudioManager.AudioManagerDispose();
                    // Random.Range with int bounds excludes the upper bound, so any of the three
                    // sounds can be picked.
                    AudioManager.AddAudioEffectBAudio(loader.GetAudio(m_RightMP3[UnityEngine.Random.Range(0, m_RightMP3.Count)]));
                    AudioManager.Play_AudioEffectBDic(()=>
                    {
                        rightImage.visible = false;
                        // The step advances only inside the sound callback, after the feedback has
                        // played.
                        currentZiNum++;
                        if (currentZiNum >= GlobalData.LearnZiCount)
                        {
                            // After the last target, a confirm tip is shown whose confirm action
                            // is GameEnd.
                            GlobalData.Instance.popTip.Show("游戏通关", PopType.POPTYPE_CONFIRM, GameEnd, null, "", 3);
                        }
                        else
                        {
                            SetZi();
                        }
                    });
                }
                else
                {
                    // On a wrong pick the correct slot gets the right mark and the t0 animation,
                    // and the clicked slot gets the wrong mark and t1.
                    GImage rightImage = contentPane.GetChild("Com_Zi" + (rightNum + 1)).asCom.GetChild("Com_Movie").asCom.GetChild("Img_Right").asImage;
                    rightImage.visible = true;

                    GImage wrongImage = (e.sender as GComponent).GetChild("Com_Movie").asCom.GetChild("Img_Wrong").asImage;
                    wrongImage.visible = true;

                    Transition transitionRight = contentPane.GetChild("Com_Zi" + (rightNum + 1)).asCom.GetChild("Com_Movie").asCom.GetTransition("t0");
                    Transition transitionWrong = (e.sender as GComponent).GetChild("Com_Movie").asCom.GetTransition("t1");

                    transitionRight.Play();
                    transitionWrong.Play();

                    AudioManager.AudioManagerDispose();
                    AudioManager.AddAudioEffectBAudio(loader.GetAudio(m_WrongMP3[UnityEngine.Random.Range(0, m_WrongMP3.Count)]));
                    AudioManager.Play_AudioEffectBDic(()=>
                    {
                        wrongImage.visible = false;
                        rightImage.visible = false;
                        Debug.Log("点到了错误的字");
                        // currentZiNum is not changed, so the same target comes back with freshly
                        // shuffled choices.
                        SetZi();
                    });
                }


            }
            else
            {
                switch (name)
                {
                    case "Btn_Return":
                        CancelInvoke();
                        isReturnClick = true;
                        this.Dispose();
                        AudioManager.AudioManagerDispose();
                        break;
                    case "Btn_Last":
                        CancelInvoke();
                        isLastClick = true;
                        this.Dispose();
                        AudioManager.AudioManagerDispose();
                        break;
                    // Btn_Next is hidden by SetZi on every round.
                    case "Btn_Next":
                        GameEnd();
                        break;
                }
            }
        }

        /// <summary>
        /// The Next path: it sets isNextClick so that OnDestroy adds LearnSetup3.
        /// </summary>
        private void GameEnd()
        {
            CancelInvoke();
            isNextClick = true;

            AudioManager.AudioManagerDispose();
            this.Dispose();
        }

        public override void Update()
        {
            base.Update();
            // Static, so the total is kept across instances until the next ShowUI.
            LearnTime += Time.deltaTime;
        }


        public override void OnDestroy()
        {
            base.OnDestroy();
            GlobalData.Instance.StopAllCoroutines();
            SZPublicLoader.StopAllPublicLoad();
            // Return takes priority, and a close with no flag set (other than the load-failure
            // path, which sets Return) also goes back through ReturnFun. Only Next or Last open a
            // neighbouring step.
            if (!isNextClick && !isLastClick && !isReturnClick)
            {
                ReturnFun();
            }
            else if (isReturnClick)
            {
                ReturnFun();
            }
            else
            {
                if (isNextClick)
                {
                    (GlobalData.Instance.gameObject).AddComponent<LearnSetup3>();
                }
                else if (isLastClick)
                {
                    (GlobalData.Instance.gameObject).AddComponent<LearnSetup1>();
                }
            }
        }

        /// <summary>
        /// Restores the first screen found in the listed order, calling ShowAllFarme and making its
        /// contentPane visible. When none of them is present, it falls back to MainUI and also
        /// restarts its background.
        /// </summary>
        private void ReturnFun()
        {
            if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
            {
                GlobalData.Instance.GetComponent<ReserveWrongUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ReserveWrongUI>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<ReserveChoiceUI>() != null)
            {
                GlobalData.Instance.GetComponent<ReserveChoiceUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ReserveChoiceUI>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<ZiKu>() != null)
            {
                GlobalData.Instance.GetComponent<ZiKu>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiKu>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<ZiKu2>() != null)
            {
                GlobalData.Instance.GetComponent<ZiKu2>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiKu2>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<ZiKu3>() != null)
            {
                GlobalData.Instance.GetComponent<ZiKu3>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiKu3>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<ZiKu4>() != null)
            {
                GlobalData.Instance.GetComponent<ZiKu4>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiKu4>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null)
            {
                GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().contentPane.visible = true;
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
