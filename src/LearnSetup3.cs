/*
 * Shows one lesson's characters, each with its pinyin, and reads them aloud one after another,
 * using the data in GlobalData.LearnJson. Awake queues the UI bundles and one audio clip per
 * pinyin syllable and per character id, and ShowUI runs once loading is done. ShowUI builds the
 * list with SetZi and starts AddMp3Auto, which chains into PinYinPlay through audio-completion
 * callbacks and moves currentZiNum forward until the last character. Clicks go through OnClick.
 * The navigation buttons set a flag and dispose the screen, and OnDestroy reads those flags to
 * choose which component to add next or to restore the previous screen through ReturnFun.
 */
using FairyGUI;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

namespace dorronor
{    

    public class LearnSetup3 : FGUI {

        /// <summary>
        /// Points at either List_Com1 or List_Com2, chosen in SetZi by map id; all highlight, frame
        /// and playback code goes through this field, so SetZi must run before any of it.
        /// </summary>
        private GList List_Com;
        private GList List_Com1;
        private GList List_Com2;
        /// <summary>
        /// '|'-separated character texts; entry i fills list item i.
        /// </summary>
        private string word;
        /// <summary>
        /// '|'-separated character ids; the audio for id X is stored under the key "ZI"+X, so its
        /// order must match the '$' groups of the pinyin fields.
        /// </summary>
        private string[] ziIdArray;
        /// <summary>
        /// Each finished character increments this; after the last one it is reset to 0.
        /// </summary>
        private int currentZiNum;//当前字的下标
        /// <summary>
        /// Set only by Btn_ReadSelf; while true, AddMp3Auto plays the sequence at volume 0.
        /// </summary>
        private bool isSelf;
        /// <summary>
        /// Static seconds counter: reset in ShowUI and increased every frame in Update.
        /// </summary>
        public static float LearnTime;
        /// <summary>
        /// Index of the syllable being played inside the current character's '|' group; reset to 0
        /// before each syllable chain starts.
        /// </summary>
        private int num;
        /// <summary>
        /// Transition overlay created when Next is pressed on maps 1–2; it is disposed when its
        /// transition finishes.
        /// </summary>
        private GComponent LearnTSTurn;
        public void Awake()
        {            

            // In web mode the UI packages come from asset bundles on the server; ShowUI later
            // registers them from the loaded streams.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "learnsetup.unity3d");
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "learntsturn.unity3d");
            }
            AddGuiResByLocal("learntsturn");
            AddGuiResByLocal("learnsetup");

            // Read here only so the character-audio loop below knows which ids to queue.
            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
            // Each '$' group holds one character's syllables joined by '|', e.g. "a|b$c" gives
            // groups "a|b" and "c", which queues three syllable clips keyed by the syllable text
            // itself.
            for (int i = 0; i < GlobalData.LearnJson["Data"]["Zipingyinc"].ValueAsString().Split('$').Length; i++)
            {
                var py = GlobalData.LearnJson["Data"]["Zipingyinc"].ValueAsString().Split('$')[i];

                for (int j = 0; j < py.Split('|').Length; j++)
                {
                    // The key is the raw syllable text, and PinYinPlay and PinYinToucjPlay look
                    // clips up by that same key.
                    loader.AddList(LoadFileType.Audio, GlobalData.PinYin(py.Split('|')[j]), py.Split('|')[j], false);
                }
            }
            for (int i = 0; i < ziIdArray.Length; i++)
            {
                // int.Parse throws if any id is not numeric, which would abort loading before
                // StartLoad runs.
                loader.AddList(LoadFileType.Audio, GlobalData.Zi(int.Parse(ziIdArray[i]), 1), "ZI" + ziIdArray[i], false);
            }
            // ShowUI runs once the queue finishes. The second callback marks a return and disposes
            // the screen, so OnDestroy takes the ReturnFun path.
            loader.StartLoad(ShowUI, delegate { isReturnClick = true; this.Dispose(false); });
        }
        public void ShowUI()
        {
            // Starts the study timer from zero for this screen.
            LearnTime = 0;
            if (GlobalData.IsReview == false)
            {
                //保存上次学习到哪了
                PlayerPrefs.SetInt("LearnSetup", 3);
            }
            // Must run after loading because the web bundles only exist once the loader is done.
            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
            if (IsWeb)
            {
                AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "learntsturn.unity3d"));
                AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "learnsetup.unity3d"));
            }
            AddGuiToScreen("LearnSetup", "LearnSetup3");
            this.contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            this.contentPane.GetChild("Btn_Last").onClick.Add(OnClick);
            this.contentPane.GetChild("Btn_Next").onClick.Add(OnClick);
            this.contentPane.GetChild("Btn_ReadAgain").onClick.Add(OnClick);
            this.contentPane.GetChild("Btn_ReadAgain2").onClick.Add(OnClick);
            // From map 3 onward the second read-again button replaces the first; both share the
            // same OnClick case.
            if (MainUI.currentMapID > 2)
            {
                contentPane.GetChild("Btn_ReadAgain").visible = false;
                contentPane.GetChild("Btn_ReadAgain2").visible = true;
            }
            this.contentPane.GetChild("Btn_ReadSelf").onClick.Add(OnClick);
            List_Com1 = this.contentPane.GetChild("List_Com1").asList;
            List_Com2 = this.contentPane.GetChild("List_Com2").asList;
            word = GlobalData.LearnJson["Data"]["Word"].ValueAsString();
            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
            // SetZi picks List_Com and fills it, and AddMp3Auto indexes into it, so this order is
            // required.
            SetZi();
            AddMp3Auto();
            StartCoroutine(AddTVFarme());
            SZPublicLoader publicLoader = GlobalData.Instance.gameObject.GetComponent<SZPublicLoader>();
            // Preloads the screen that Next will open, matching OnDestroy's Next branch: Game0
            // when ReserveWrongUI exists or map id is above 2, otherwise TSLearn. The preload is
            // skipped on TV or when that loader is already running.
            if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
            {
                if (SZPublicLoader.Game0Loader.GetIsRuning() == false && !IsTv)
                {
                    publicLoader.Game0Load();
                }
            }
            else
            {
                if (MainUI.currentMapID <= 2)
                {
                    //预加载下一页面资源
                    if(SZPublicLoader.TSLearnLoader.GetIsRuning() == false && !IsTv)
                    {
                        publicLoader.TSLearnLoad();    
                    }
                }    
                else
                {
                    if (SZPublicLoader.Game0Loader.GetIsRuning() == false && !IsTv)
                    {
                        publicLoader.Game0Load();
                    }
                }
            }
        }

        /// <summary>
        /// Clears all focus frames and registers new ones; it is restarted whenever the highlighted
        /// character changes.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            RemoveAllFarme();
            // Waits a frame so the list's children exist and have their widths before frames are
            // attached.
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_Com.numChildren; i++)
            {
                // The third argument is an offset made from the child count minus (LearnZiCount −
                // 1), halved, times this item's width.
                AddFarme(List_Com.GetChildAt(i), true, (List_Com.numChildren - (GlobalData.LearnZiCount - 1)) / 2 * List_Com.GetChildAt(i).width);
            }
            AddFarme(this.contentPane.GetChild("Btn_Return"));
            AddFarme(this.contentPane.GetChild("Btn_Last"));
            AddFarme(this.contentPane.GetChild("Btn_Next"));
            AddFarme(this.contentPane.GetChild("Btn_ReadAgain"));
            AddFarme(this.contentPane.GetChild("Btn_ReadSelf"));

        }

        /// <summary>
        /// Both branches fill the list the same way and differ only in which list is used and which
        /// one is made visible.
        /// </summary>
        private void SetZi()
        {
            if (MainUI.currentMapID <= 2)
            {
                List_Com = List_Com1;
                // Returning old items to the pool first keeps repeated calls from piling up
                // duplicate items.
                List_Com.RemoveChildrenToPool();
                for (int i = 0; i < GlobalData.LearnZiCount; i++)
                {
                    GComponent com = List_Com.AddItemFromPool().asCom;
                    // Requires at least LearnZiCount '|' entries in word and at least LearnZiCount
                    // '$' groups in Zipingyint, or Split()[i] throws IndexOutOfRangeException.
                    com.GetChild("Text_Zi").asTextField.text = word.Split('|')[i];
                    var pinyin = GlobalData.LearnJson["Data"]["Zipingyint"].ValueAsString().Split('$')[i];
                    com.GetChild("Text_Py").asTextField.text = "";
                    // Syllables are joined with no separator, so "a|b" is shown as "ab".
                    for (int j = 0; j < pinyin.Split('|').Length; j++)
                    {
                        com.GetChild("Text_Py").asTextField.text += pinyin.Split('|')[j];
                    }
                    if (!GlobalData.PinDuSwitch)
                    {
                        com.GetChild("Text_Py").visible = false;
                    }
                    else
                    {
                        com.GetChild("Text_Py").visible = true;
                    }
                    // OnClick recovers the index from this name by stripping non-digits, so the
                    // "Btn_Zi" prefix and the trailing number must stay in this form.
                    com.name = "Btn_Zi" + i;
                    com.onClick.Add(OnClick);
                }
            }
            else
            {
                List_Com = List_Com2;
                // Only this branch sets visibility, so on maps 1–2 List_Com1 keeps whatever
                // visibility the package gives it.
                List_Com1.visible = false;
                List_Com2.visible = true;
                List_Com.RemoveChildrenToPool();
                for (int i = 0; i < GlobalData.LearnZiCount; i++)
                {
                    GComponent com = List_Com.AddItemFromPool().asCom;
                    com.GetChild("Text_Zi").asTextField.text = word.Split('|')[i];
                    var pinyin = GlobalData.LearnJson["Data"]["Zipingyint"].ValueAsString().Split('$')[i];
                    com.GetChild("Text_Py").asTextField.text = "";
                    for (int j = 0; j < pinyin.Split('|').Length; j++)
                    {
                        com.GetChild("Text_Py").asTextField.text += pinyin.Split('|')[j];
                    }
                    if (!GlobalData.PinDuSwitch)
                    {
                        com.GetChild("Text_Py").visible = false;
                    }
                    else
                    {
                        com.GetChild("Text_Py").visible = true;
                    }
                    com.name = "Btn_Zi" + i;
                    com.onClick.Add(OnClick);
                }

            }
        }

        /// <summary>
        /// Plays just the current character after a click, without moving on to other characters.
        /// </summary>
        private void AddMp3()
        {
            AudioManager.AudioManagerDispose();
            AudioManager._AudioSource_AudioEffectB.clip = null;
            AudioManager.Instance.CancelInvoke();
            AudioManager.AudioEffectVolumns = 1;

            num = 0;

            // Plays the character clip first. When PinDuSwitch is off, the callback plays it a
            // second time; otherwise it reads the syllables and ends on the character again.
            AudioManager.PlayAudioEffectB(loader.GetAudio("ZI" + ziIdArray[currentZiNum]), delegate
            {
                if (GlobalData.PinDuSwitch == false)
                {
                    AudioManager.AudioManagerDispose();
                    AudioManager.PlayAudioEffectB(loader.GetAudio("ZI" + ziIdArray[currentZiNum]), null, 0.5f);
                }
                else
                {
                    PinYinToucjPlay();
                }
            }, 0.5f);
        }

        /// <summary>
        /// Plays syllable num of the current group and calls itself from the completion callback
        /// until the group is used up. For the group "a|b" it plays a, then b, then the character
        /// clip once, which ends the chain.
        /// </summary>
        private void PinYinToucjPlay()
        {
            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
            var py = GlobalData.LearnJson["Data"]["Zipingyinc"].ValueAsString().Split('$')[currentZiNum];

            AudioManager.PlayAudioEffectB(loader.GetAudio(py.Split('|')[num]), delegate
            {
                num++;

                if (num < py.Split('|').Length)
                {
                    PinYinToucjPlay();
                }
                else
                {
                    AudioManager.AudioManagerDispose();
                    AudioManager.PlayAudioEffectB(loader.GetAudio("ZI" + ziIdArray[currentZiNum]), null, 0.5f);
                }
            }, 0.5f);
        }

        /// <summary>
        /// Starts auto-reading the character at currentZiNum: shows its highlight image (except on
        /// TV), moves the focus frame, sets the volume and plays the character clip before handing
        /// over to PinYinPlay.
        /// </summary>
        private void AddMp3Auto()
        {
            AudioManager.AudioManagerDispose();
            if (IsTv == false)
            {
                List_Com.GetChildAt(currentZiNum).asCom.GetChild("Image").visible = true;
            }
            StartCoroutine(AddTVFarme());
            ShowFarme(List_Com.GetChildAt(currentZiNum));
            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
            var py = GlobalData.LearnJson["Data"]["Zipingyinc"].ValueAsString().Split('$')[currentZiNum];

            num = 0;

            if (isSelf)
            {
                // At volume 0 the clips still play and their callbacks still fire, so the sequence
                // moves through every character silently.
                AudioManager.AudioEffectVolumns = 0;

            }
            else
            {
                AudioManager.AudioEffectVolumns = 1;

            }
            AudioManager.PlayAudioEffectB(loader.GetAudio("ZI" + ziIdArray[currentZiNum]), delegate
            {
                PinYinPlay();
            }, 0.5f);
        }

        /// <summary>
        /// Finishes one character in the auto sequence, then advances currentZiNum and either
        /// starts the next character through AddMp3Auto or stops.
        /// </summary>
        private void PinYinPlay()
        {
            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
            var py = GlobalData.LearnJson["Data"]["Zipingyinc"].ValueAsString().Split('$')[currentZiNum];

            // With PinDuSwitch off, the character clip plays a second time instead of any
            // syllables.
            if (GlobalData.PinDuSwitch == false)
            {
                AudioManager.AudioManagerDispose();
                AudioManager.PlayAudioEffectB(loader.GetAudio("ZI" + ziIdArray[currentZiNum]), delegate
                {
                    List_Com.GetChildAt(currentZiNum).asCom.GetChild("Image").visible = false;


                    currentZiNum++;

                    // Example with LearnZiCount 3: after the third character currentZiNum becomes
                    // 3, is reset to 0 and nothing more plays, so the chain stops.
                    if (currentZiNum >= GlobalData.LearnZiCount)
                    {
                        AudioManager.AudioManagerDispose();
                        currentZiNum = 0;
                    }
                    else
                    {
                        AddMp3Auto();
                    }
                }, 0.5f);
            }
            else
            {
                // Each syllable's callback calls PinYinPlay again with num one higher; once num
                // reaches the group length, the character clip plays and the character is
                // finished.
                AudioManager.PlayAudioEffectB(loader.GetAudio(py.Split('|')[num]), delegate
                {
                    num++;

                    if (num < py.Split('|').Length)
                    {
                        PinYinPlay();
                    }
                    else
                    {
                        AudioManager.PlayAudioEffectB(loader.GetAudio("ZI" + ziIdArray[currentZiNum]), delegate
                        {
                            AudioManager.AudioManagerDispose();

                            List_Com.GetChildAt(currentZiNum).asCom.GetChild("Image").visible = false;

                            currentZiNum++;

                            if (currentZiNum >= GlobalData.LearnZiCount)
                            {
                                AudioManager.AudioManagerDispose();
                                currentZiNum = 0;
                            }
                            else
                            {
                                AddMp3Auto();
                            }
                        }, 0.5f);
                    }
                }, 0.5f);
            }
        }

        /// <summary>
        /// Handles every button and every character item; the sender's name selects the action.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);

            // Every sender registered in this class has a name of at least six characters, so
            // Substring(0, 6) does not throw for them.
            if (name.Substring(0, 6) == "Btn_Zi")
            {

                // Strips everything except digits and dots, e.g. "Btn_Zi12" becomes "12", which
                // parses to 12.
                int i = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));

                // Hides the old highlight before currentZiNum changes; afterwards it would point
                // at the new item.
                List_Com.GetChildAt(currentZiNum).asCom.GetChild("Image").visible = false;
                currentZiNum = i;
                if (IsTv == false)
                {
                    List_Com.GetChildAt(currentZiNum).asCom.GetChild("Image").visible = true;
                }
                StartCoroutine(AddTVFarme());
                ShowFarme(List_Com.GetChildAt(currentZiNum));
                isSelf = false;
                // Stops current audio and pending invokes so that callbacks from the interrupted
                // chain cannot start more clips.
                AudioManager.AudioManagerDispose();
                AudioManager._AudioSource_AudioEffectB.clip = null;
                AudioManager.Instance.CancelInvoke();
                // AddMp3 plays only the tapped character and never advances currentZiNum; after
                // this block the switch matches no case.
                AddMp3();
            }

            switch (name)
            {
                case "Btn_Return":
                    // Each navigation case sets its flag before Dispose because OnDestroy reads
                    // the flags to decide what opens next.
                    isReturnClick = true;
                    AudioManager.AudioManagerDispose();
                    AudioManager._AudioSource_AudioEffectB.clip = null;
                    AudioManager.Instance.CancelInvoke();
                    this.Dispose(false);
                    break;
                case "Btn_Last":
                    isLastClick = true;
                    AudioManager.AudioManagerDispose();
                    AudioManager._AudioSource_AudioEffectB.clip = null;
                    AudioManager.Instance.CancelInvoke();
                    this.Dispose(false);
                    break;
                case "Btn_Next":
                    isNextClick = true;
                    AudioManager.AudioManagerDispose();
                    AudioManager._AudioSource_AudioEffectB.clip = null;
                    AudioManager.Instance.CancelInvoke();
                    // In wrong-answer review, Next leaves at once with no transition, and
                    // OnDestroy then adds Game0.
                    if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
                    {
                        this.Dispose(false);
                        return;
                    }
                    if (MainUI.currentMapID <= 2)
                    {
                        if (GlobalData.ISTangShi)
                        {
                            LearnTSTurn = UIPackage.CreateObject("LearnTSTurn", "LearnTSTurn1").asCom;
                        }
                        else
                        {
                            LearnTSTurn = UIPackage.CreateObject("LearnTSTurn", "LearnTSTurn2").asCom;
                        }
                        Debug.Log(LearnTSTurn);
                        LearnTSTurn.width = this.contentPane.width;
                        LearnTSTurn.height = this.contentPane.height;
                        this.contentPane.AddChild(LearnTSTurn);
                        // The screen is disposed only when transition "t0" completes, so the
                        // overlay plays over this screen first.
                        LearnTSTurn.GetTransition("t0").Play(delegate { LearnTSTurn.Dispose(); this.Dispose(false); });
                    }
                    else
                    {
                        this.Dispose(false);
                    }


                    break;
                case "Btn_ReadAgain":
                case "Btn_ReadAgain2":
                    AudioManager.AudioManagerDispose();
                    AudioManager._AudioSource_AudioEffectB.clip = null;
                    AudioManager.Instance.CancelInvoke();
                    List_Com.GetChildAt(currentZiNum).asCom.GetChild("Image").visible = false;
                    // Restarts the audible auto sequence from the first character after hiding the
                    // current highlight.
                    currentZiNum = 0;
                    isSelf = false;
                    AddMp3Auto();
                    break;
                case "Btn_ReadSelf":
                    AudioManager.AudioManagerDispose();
                    AudioManager._AudioSource_AudioEffectB.clip = null;
                    AudioManager.Instance.CancelInvoke();
                    List_Com.GetChildAt(currentZiNum).asCom.GetChild("Image").visible = false;
                    currentZiNum = 0;
                    // Same restart as read-again, but isSelf mutes the playback while highlights
                    // still advance.
                    isSelf = true;
                    AddMp3Auto();
                    break;
                default:
                    break;
            }
        }

        public override void Update()
        {
            base.Update();
            // Adds each frame's duration to the static study timer.
            LearnTime += Time.deltaTime;

        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Stops coroutines on the shared GlobalData object as well as the public preloads.
            GlobalData.Instance.StopAllCoroutines();
            SZPublicLoader.StopAllPublicLoad();

            if (UIPackage.GetByName("LearnTsTurn") != null)
            {
                UIPackage.RemovePackage("LearnTsTurn");
            }
            // Destruction without any navigation flag is treated like Return.
            if (isNextClick == false && isLastClick == false && isReturnClick == false)
            {
                ReturnFun();
            }
            else if (isLastClick)
            {
                GlobalData.Instance.gameObject.AddComponent<LearnSetup2>();
            }
            else if (isNextClick)
            {
                // Mirrors the preload chosen in ShowUI: Game0 in wrong-answer review or from map 3
                // on, TSLearnUI on maps 1–2.
                if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
                {
                    GlobalData.Instance.gameObject.AddComponent<Game0>();
                    return;
                }
                if (MainUI.currentMapID <= 2)
                {
                    GlobalData.Instance.gameObject.AddComponent<TSLearnUI>();
                }
                else
                {
                    GlobalData.Instance.gameObject.AddComponent<Game0>();
                }
            }
            else if (isReturnClick)
            {
                ReturnFun();
            }
        }

        /// <summary>
        /// Makes visible again the first screen found in a fixed order of component types and
        /// restores its frames. If none of them is found, it falls back to MainUI and also restarts
        /// its background.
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
                GlobalData.Instance.GetComponent<MainUI>().PlayBackGround(); ;
                GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
            }
        }
    }
}
