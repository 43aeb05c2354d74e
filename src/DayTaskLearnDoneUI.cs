/*
 * Shows a review screen of up to four word groups from the GetZuiJingWordList response, each with
 * a row of characters and its own button. Start queues that request and a finishing sound with the
 * UI package. ShowUI fills each row and names each button "Group" plus the group's ZuId. Clicking
 * such a button fetches that group's word info, stores it in GlobalData and adds LearnSetup1 while
 * this screen stays hidden. When this screen is destroyed it clears the review flag and restores
 * MainUI, changing MainUI's state only if learning was entered.
 */
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    public class DayTaskLearnDoneUI : FGUI
    {
        FairyGUI.GList List_Zi1;
        FairyGUI.GList List_Zi2;
        FairyGUI.GList List_Zi3;
        FairyGUI.GList List_Zi4;
        FairyGUI.GButton Btn_FuXiQian;
        FairyGUI.GButton Btn_FuXi;
        FairyGUI.GButton Btn_LeranAgain;
        FairyGUI.GButton Btn_LeranNext;
        FairyGUI.GButton Btn_YuXi;

        /// <summary>
        /// Set once a group has been opened for learning; OnDestroy then calls ChangeState(false)
        /// on MainUI.
        /// </summary>
        bool IsEnterLearn = false;
        public void Start()
        {
            // Queued before StartLoad so the word list response is available to ShowUI under the
            // key GetZuiJingWordList.
            XmlCommand.GetZuiJingWordList(loader);
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/map1_over.mp3");
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "daytasklearndoneui.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "daytasklearndoneui.unity3d"));
                    ShowUI();
                }, () => { Dispose(false); });
            }
            else {
                AddGuiResByLocal("daytasklearndoneui");
                loader.StartLoad(ShowUI, () => { Dispose(false); });
            }
        }
        private void ShowUI()
        {
            AddGuiToScreen("DayTaskLearnDoneUI", "DayTaskLearnDoneUI");
            // This clip is read back by its full URL, because it was queued without a separate
            // key.
            AudioManager.PlayAudioEffectA(loader.GetAudio(GlobalData.LibRemote + "mp3/map1_over.mp3"));
            // Buttons and rows pair by group: group1 fills List_Zi1 and Btn_FuXiQian, group2 fills
            // List_Zi2 and Btn_FuXi, group3 fills List_Zi3 and Btn_LeranAgain, and group4 fills
            // List_Zi4 and Btn_YuXi.
            Btn_FuXiQian = contentPane.GetChild("Btn_FuXiQian").asButton;
            Btn_FuXi = contentPane.GetChild("Btn_FuXi").asButton;
            Btn_LeranAgain = contentPane.GetChild("Btn_LeranAgain").asButton;
            Btn_LeranNext = contentPane.GetChild("Btn_LeranNext").asButton;
            Btn_YuXi = contentPane.GetChild("Btn_YuXi").asButton;
            List_Zi1 = contentPane.GetChild("List_Zi1").asList;
            List_Zi2 = contentPane.GetChild("List_Zi2").asList;
            List_Zi3 = contentPane.GetChild("List_Zi3").asList;
            List_Zi4 = contentPane.GetChild("List_Zi4").asList;

            // List_Zi4 is not cleared here. Its six cells come from the package, and the group4
            // placeholder branch only writes into them, so it assumes exactly six children.
            List_Zi1.RemoveChildrenToPool();
            List_Zi2.RemoveChildrenToPool();
            List_Zi3.RemoveChildrenToPool();

            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);

            // The code reads group1 to group4 under Data and treats a null group as missing; a
            // present group supplies '|'-separated lists and a ZuId.
            JsonData jd = JsonMapper.ToObject(loader.GetString("GetZuiJingWordList"));
            // Each pass handles one group in order; the branches differ only in the list, the
            // button and the coloring they use.
            for (int i = 0; i < 4; i++)
            {
                if (i == 0)
                {
                    if (jd["Data"]["group1"] != null)
                    {
                        // One cell is added per Word entry; the text comes from Word when
                        // GlobalData.ISTangShi is set and from XWord otherwise, so XWord needs at
                        // least as many entries as Word. Example: a Word value of "a|b|c" gives
                        // three cells.
                        for (int j = 0; j < jd["Data"]["group1"]["Word"].ValueAsString().Split('|').Length; j++)
                        {
                            List_Zi1.AddItemFromPool();
                            if (GlobalData.ISTangShi)
                            {
                                List_Zi1.GetChildAt(j).asCom.GetChild("n1").asTextField.text = jd["Data"]["group1"]["Word"].ValueAsString().Split('|')[j];
                            }
                            else
                            {
                                List_Zi1.GetChildAt(j).asCom.GetChild("n1").asTextField.text = jd["Data"]["group1"]["XWord"].ValueAsString().Split('|')[j];
                            }
                            // Every group 1 cell is red.
                            List_Zi1.GetChildAt(j).asCom.GetChild("n1").asTextField.color = Color.red;
                        }

                        Btn_FuXiQian.onClick.Add(OnClick);
                        // OnClick recovers the ZuId from this name; for example, ZuId 12 gives the
                        // name "Group12".
                        Btn_FuXiQian.name = "Group" + jd["Data"]["group1"]["ZuId"];
                    }
                    else {
                        // A missing group gets six gray cells spelling a fixed placeholder
                        // message, and its button stops taking touches, so it cannot open a
                        // lesson.
                        for (int j = 0; j < 6; j++)
                        {
                            List_Zi1.AddItemFromPool();
                            List_Zi1.GetChildAt(j).asCom.GetChild("n1").asTextField.color = Color.gray;
                        }
                        List_Zi1.GetChildAt(0).asCom.GetChild("n1").asTextField.text = "当";
                        List_Zi1.GetChildAt(1).asCom.GetChild("n1").asTextField.text = "前";
                        List_Zi1.GetChildAt(2).asCom.GetChild("n1").asTextField.text = "没";
                        List_Zi1.GetChildAt(3).asCom.GetChild("n1").asTextField.text = "有";
                        List_Zi1.GetChildAt(4).asCom.GetChild("n1").asTextField.text = "数";
                        List_Zi1.GetChildAt(5).asCom.GetChild("n1").asTextField.text = "据";
                        Btn_FuXiQian.touchable = false;
                    }
                }
                else if (i == 1)
                {
                    if (jd["Data"]["group2"] != null)
                    {
                        for (int j = 0; j < jd["Data"]["group2"]["Word"].ValueAsString().Split('|').Length; j++)
                        {
                            List_Zi2.AddItemFromPool();
                            if (GlobalData.ISTangShi)
                            {
                                List_Zi2.GetChildAt(j).asCom.GetChild("n1").asTextField.text = jd["Data"]["group2"]["Word"].ValueAsString().Split('|')[j];
                            }
                            else
                            {
                                List_Zi2.GetChildAt(j).asCom.GetChild("n1").asTextField.text = jd["Data"]["group2"]["XWord"].ValueAsString().Split('|')[j];
                            }
                            // Group 2 cells are red as well.
                            List_Zi2.GetChildAt(j).asCom.GetChild("n1").asTextField.color = Color.red;
                        }

                        Btn_FuXi.onClick.Add(OnClick);
                        Btn_FuXi.name = "Group" + jd["Data"]["group2"]["ZuId"];
                    }
                    else {
                        for (int j = 0; j < 6; j++)
                        {
                            List_Zi2.AddItemFromPool();
                            List_Zi2.GetChildAt(j).asCom.GetChild("n1").asTextField.color = Color.gray;
                        }
                        List_Zi2.GetChildAt(0).asCom.GetChild("n1").asTextField.text = "当";
                        List_Zi2.GetChildAt(1).asCom.GetChild("n1").asTextField.text = "前";
                        List_Zi2.GetChildAt(2).asCom.GetChild("n1").asTextField.text = "没";
                        List_Zi2.GetChildAt(3).asCom.GetChild("n1").asTextField.text = "有";
                        List_Zi2.GetChildAt(4).asCom.GetChild("n1").asTextField.text = "数";
                        List_Zi2.GetChildAt(5).asCom.GetChild("n1").asTextField.text = "据";
                        Btn_FuXi.touchable = false;
                    }

                }
                else if (i == 2)
                {
                    if (jd["Data"]["group3"] != null)
                    {
                        // Group 3 sizes its row by WordId instead of Word, so Word or XWord must
                        // have at least as many entries as WordId.
                        for (int j = 0; j < jd["Data"]["group3"]["WordId"].ValueAsString().Split('|').Length; j++)
                        {
                            List_Zi3.AddItemFromPool();
                            if (GlobalData.ISTangShi)
                            {
                                List_Zi3.GetChildAt(j).asCom.GetChild("n1").asTextField.text = jd["Data"]["group3"]["Word"].ValueAsString().Split('|')[j];
                            }
                            else
                            {
                                List_Zi3.GetChildAt(j).asCom.GetChild("n1").asTextField.text = jd["Data"]["group3"]["XWord"].ValueAsString().Split('|')[j];
                            }

                            // A cell turns blue when its id appears in GlobalData.TiaoZi, a
                            // '|'-separated list; the ids come from WordId when ISTangShi is set
                            // and from XWordId otherwise, and cells with no match keep the default
                            // color. Example: a TiaoZi of "7|9" with a WordId of "3|9" colors only
                            // the second cell.
                            for (int k = 0; k < GlobalData.TiaoZi.Split('|').Length; k++)
                            {
                                if (GlobalData.ISTangShi)
                                {
                                    if (GlobalData.TiaoZi.Split('|')[k] == jd["Data"]["group3"]["WordId"].ValueAsString().Split('|')[j])
                                    {
                                        List_Zi3.GetChildAt(j).asCom.GetChild("n1").asTextField.color = Color.blue;
                                    }
                                }
                                else
                                {
                                    if (GlobalData.TiaoZi.Split('|')[k] == jd["Data"]["group3"]["XWordId"].ValueAsString().Split('|')[j])
                                    {
                                        List_Zi3.GetChildAt(j).asCom.GetChild("n1").asTextField.color = Color.blue;
                                    }
                                }
                            }
                        }

                        Btn_LeranAgain.onClick.Add(OnClick);
                        Btn_LeranAgain.name = "Group" + jd["Data"]["group3"]["ZuId"];
                    }
                    else {
                        for (int j = 0; j < 6; j++)
                        {
                            List_Zi3.AddItemFromPool();
                            List_Zi3.GetChildAt(j).asCom.GetChild("n1").asTextField.color = Color.gray;
                        }
                        List_Zi3.GetChildAt(0).asCom.GetChild("n1").asTextField.text = "当";
                        List_Zi3.GetChildAt(1).asCom.GetChild("n1").asTextField.text = "前";
                        List_Zi3.GetChildAt(2).asCom.GetChild("n1").asTextField.text = "没";
                        List_Zi3.GetChildAt(3).asCom.GetChild("n1").asTextField.text = "有";
                        List_Zi3.GetChildAt(4).asCom.GetChild("n1").asTextField.text = "数";
                        List_Zi3.GetChildAt(5).asCom.GetChild("n1").asTextField.text = "据";
                        Btn_LeranAgain.touchable = false;
                    }

                }
                else if (i == 3)
                {
                    if (jd["Data"]["group4"] != null)
                    {
                        // Group 4 rebuilds its row, sized by the number of entries in Word.
                        List_Zi4.RemoveChildrenToPool();
                        for (int j = 0; j < jd["Data"]["group4"]["Word"].ValueAsString().Split('|').Length; j++)
                        {
                            List_Zi4.AddItemFromPool();
                            if (GlobalData.ISTangShi)
                            {
                                List_Zi4.GetChildAt(j).asCom.GetChild("n1").asTextField.text = jd["Data"]["group4"]["Word"].ValueAsString().Split('|')[j];
                            }
                            else
                            {
                                List_Zi4.GetChildAt(j).asCom.GetChild("n1").asTextField.text = jd["Data"]["group4"]["XWord"].ValueAsString().Split('|')[j];
                            }
                            // Same blue marking as group 3, checked against group 4's ids.
                            for (int k = 0; k < GlobalData.TiaoZi.Split('|').Length; k++)
                            {
                                if (GlobalData.ISTangShi)
                                {
                                    if (GlobalData.TiaoZi.Split('|')[k] == jd["Data"]["group4"]["WordId"].ValueAsString().Split('|')[j])
                                    {
                                        List_Zi4.GetChildAt(j).asCom.GetChild("n1").asTextField.color = Color.blue;
                                    }
                                }
                                else
                                {
                                    if (GlobalData.TiaoZi.Split('|')[k] == jd["Data"]["group4"]["XWordId"].ValueAsString().Split('|')[j])
                                    {
                                        List_Zi4.GetChildAt(j).asCom.GetChild("n1").asTextField.color = Color.blue;
                                    }
                                }
                            }
                        }
                        Btn_YuXi.onClick.Add(OnClick);
                        Btn_YuXi.name = "Group" + jd["Data"]["group4"]["ZuId"];
                    }
                    else {
                        for (int j = 0; j < 6; j++)
                        {
                            List_Zi4.GetChildAt(j).asCom.GetChild("n1").asTextField.color = Color.gray;
                        }
                        List_Zi4.GetChildAt(0).asCom.GetChild("n1").asTextField.text = "当";
                        List_Zi4.GetChildAt(1).asCom.GetChild("n1").asTextField.text = "前";
                        List_Zi4.GetChildAt(2).asCom.GetChild("n1").asTextField.text = "没";
                        List_Zi4.GetChildAt(3).asCom.GetChild("n1").asTextField.text = "有";
                        List_Zi4.GetChildAt(4).asCom.GetChild("n1").asTextField.text = "数";
                        List_Zi4.GetChildAt(5).asCom.GetChild("n1").asTextField.text = "据";
                        Btn_YuXi.touchable = false;
                    }
                }
            }
            // Frames are added once all buttons are set up.
            AddTVFarme();
        }

        void AddTVFarme()
        {
            AddFarme(Btn_LeranAgain, false, 0f, 0f);
            AddFarme(Btn_FuXi, false, 0f, 0f);
            AddFarme(Btn_FuXiQian, false, 0f, 0f);
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0f, 0f);
        }
        private void OnClick(EventContext e)
        {
            string item = (e.sender as FairyGUI.GObject).name;
            Debug.Log(item);
            // Group buttons are told apart from Btn_Return by their "Group" prefix; Substring
            // needs a sender name at least five characters long, which both kinds of names here
            // satisfy.
            if (item.Substring(0, 5) == "Group")
            {
                PlayClickSound();
                // Strips every character that is not a digit or a dot, so "Group12" parses to 12.
                int zuid = int.Parse(System.Text.RegularExpressions.Regex.Replace(item, "[^0-9.]+", ""));
                // All input is blocked while the word info loads, and it is restored on both
                // success and failure.
                GRoot.inst.touchable = false;
                XmlCommand.GetZuWordInfo(zuid, loader);
                // On success the GetZuWordInfo response is consumed by EnterLearnSetup1; on
                // failure this screen is disposed.
                loader.StartLoad(() =>
                {
                    GRoot.inst.touchable = true;
                    EnterLearnSetup1();
                }, () => { GRoot.inst.touchable = true; Dispose(false); }, false);
            }
            else if (item == "Btn_Return")
            {
                Dispose(true);
            }

        }
        /// <summary>
        /// 进入生字学习步骤1
        /// </summary>
        private void EnterLearnSetup1()
        {
            // IsReview stays true until OnDestroy resets it.
            GlobalData.IsReview = true;
            WebRequestDownloadItem.LearnSetupClear();
            // The group's word info replaces GlobalData.LearnJson before LearnSetup1 is added.
            GlobalData.LearnJson = JsonMapper.ToObject(loader.GetString("GetZuWordInfo"));
            GlobalData.LoadZuId = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();

            // Ids 501 to 590 drop by 320, so 501 becomes 181. Any id from 901 up drops by 630, so
            // 950 becomes 320. Other ids stay unchanged.
            if (GlobalData.LoadZuId >= 501 && GlobalData.LoadZuId <= 590)
            {
                GlobalData.LoadZuId = GlobalData.LoadZuId - 320;//增加校内课文
            }
            else if (GlobalData.LoadZuId >= 901)
            {
                GlobalData.LoadZuId = GlobalData.LoadZuId - 630;
            }
            // Counts the '|'-separated WordId entries; for example, "3|9|12" gives 3.
            GlobalData.LearnZiCount = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;
            HideAllFarme();
            // The screen is hidden rather than disposed, so its OnDestroy runs later and restores
            // MainUI then.
            contentPane.visible = false;
            IsEnterLearn = true;
            GlobalData.Instance.gameObject.AddComponent<LearnSetup1>();
        }
        #region Update
        public override void Update()
        {
            base.Update();
        }
        #endregion


        public override void OnDestroy()
        {
            base.OnDestroy();
            GlobalData.IsReview = false;
            if (IsEnterLearn)
            {
                // ChangeState(false) runs only after a lesson was entered, while MainUI's
                // background, frames and visibility are restored in every case.
                GlobalData.Instance.GetComponent<MainUI>().ChangeState(false);
            }
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
        }
    }
}
