/*
 * Lists the current map's word groups in a looping list, colours each word by learning progress,
 * and opens a learning screen for a group the player may review. Start loads the UI and the
 * WordList response. ShowUI parses that response into jd and calls Init, whose virtual list fills
 * its rows through RenderListItem. A click on an enabled row loads that group, and
 * EnterLearnSetup1 stores it in GlobalData and adds LearnSetup1. RefreshState reloads the list,
 * and OnDestroy returns control to MainUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    public class ZiKu3 : FGUI
    {
        /// <summary>
        /// Assigned in ShowUI, so AddTVFarme, Init and RefreshState can only run after ShowUI.
        /// </summary>
        private GList List_LineZi;
        /// <summary>
        /// Parsed WordList response; each entry of its "Data" array is one row of the list.
        /// </summary>
        private JsonData jd;
        /// <summary>
        /// Every RenderListItem call overwrites this, so it holds the last row rendered;
        /// RefreshState scrolls back from it.
        /// </summary>
        private int Index;
        /// <summary>
        /// Tells OnDestroy whether a group was opened.
        /// </summary>
        private bool IsEnterLearn;

        public void Start()
        {
            // Web builds fetch the package as an asset bundle in the same load as the word list.
            // In either branch a failed load disposes the screen.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "ziku3.unity3d");
                XmlCommand.WordList(MainUI.currentMapID, loader);
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "ziku3.unity3d"));
                    ShowUI();
                }, () => { Dispose(false); });
            }
            else
            {
                AddGuiResByLocal("ziku3");
                XmlCommand.WordList(MainUI.currentMapID, loader);
                loader.StartLoad(ShowUI, () => { Dispose(false); });
            }
        }

        /// <summary>
        /// Runs only on TV builds. It waits for the end of the frame so the rows exist, and it
        /// needs at least four rows. Each arrow handler hides the "Kuang" highlight on rows 0 to 3.
        /// Up scrolls up and highlights row 3. Down scrolls down, and removes the frames first only
        /// when focus is outside this list. Left moves the frame to Btn_Return. RenderListItem
        /// starts this for every row, so the handlers are reset each time.
        /// </summary>
        IEnumerator AddTVFarme(int index)
        {
            if (!IsTv)
                yield break;
            yield return new WaitForEndOfFrame();
            RemoveAllFarme();
            UpDownAction = () =>
            {
                RemoveAllFarme();
                List_LineZi.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
                List_LineZi.scrollPane.ScrollUp();
                List_LineZi.GetChildAt(3).asCom.GetChild("Kuang").visible = true;
            };
            DownDownAction = () =>
            {
                if (!ReferenceEquals(raycom.parent, List_LineZi))
                {
                    RemoveAllFarme();
                    List_LineZi.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.scrollPane.ScrollDown();
                }
                else
                {
                    List_LineZi.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.scrollPane.ScrollDown();
                }
            };
            LeftDownAction = () =>
            {
                List_LineZi.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
                RemoveAllFarme();
                AddFarme(contentPane.GetChild("Btn_Return"), false);
            };

            // Focus starts on row 0 with an invisible frame, and that row's "Kuang" is shown
            // instead.
            AddFarme(List_LineZi.GetChildAt(0), true);
            frame.alpha = 0;
            List_LineZi.GetChildAt(0).asCom.GetChild("Kuang").visible = true;
        }

        private void ShowUI()
        {
            // The package must be on screen before contentPane children can be looked up.
            AddGuiToScreen("ZiKu3", "ZiKu3");
            jd = JsonMapper.ToObject(loader.GetString("WordList", true));

            List_LineZi = contentPane.GetChild("List_LineZi2").asList;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_TiaoZi").onClick.Add(OnClick);
            Init();
        }

        private void Init()
        {
            // itemRenderer must be set before numItems, because setting numItems renders the rows
            // through RenderListItem; an empty "Data" array gives an empty list.
            List_LineZi.SetVirtualAndLoop();
            List_LineZi.itemRenderer = RenderListItem;
            List_LineZi.numItems = jd["Data"].Count;
            List_LineZi.scrollPane.ScrollLeft();
        }

        /// <summary>
        /// Reloads and rebuilds the list, then scrolls back near the last rendered row; for
        /// example, Index 12 brings row 7 into view. A failed load disposes the screen.
        /// </summary>
        public void RefreshState()
        {
            XmlCommand.WordList(MainUI.currentMapID, loader);
            loader.StartLoad(() =>
            {
                jd = JsonMapper.ToObject(loader.GetString("WordList", true));
                Init();

                if (Index >= 5)
                    List_LineZi.ScrollToView(Index - 5);
            }, () => { Dispose(false); });
        }

        /// <summary>
        /// Words and their ids are '|'-separated and matched by position. ISTangShi picks
        /// Word/WordId, otherwise XWord/XWordId is used. List_Zi needs one child for each word.
        /// </summary>
        private void RenderListItem(int index, GObject obj)
        {
            GComponent comp = obj.asCom;
            string zi;
            string zichuan;
            if (GlobalData.ISTangShi)
            {
                zi = jd["Data"].ValueAsArray()[index]["Word"].ValueAsString();
                zichuan = jd["Data"].ValueAsArray()[index]["WordId"].ValueAsString();
            }
            else
            {
                zi = jd["Data"].ValueAsArray()[index]["XWord"].ValueAsString();
                zichuan = jd["Data"].ValueAsArray()[index]["XWordId"].ValueAsString();
            }

            for (int i = 0; i < zi.Split('|').Length; i++)
            {
                GList list = comp.GetChild("List_Zi").asList;

                list.GetChildAt(i).asCom.GetChild("Text_Zi").asTextField.text =
                    "[color=#3C3C3C]" + zi.Split('|')[i] + "[/color]";

                // The group number is ZuId minus 320, so ZuId 505 gives 185. With LearnZuId 186
                // that word turns red, while group 186 turns red only once IsTodayTaskDone is set.
                // A word that gets no colour here keeps the grey set above.
                if (GlobalData.ZiAllLearnDone)
                {
                    //已经全部学习完成的复习任务
                    list.GetChildAt(i).asCom.GetChild("Text_Zi").asTextField.text = "[color=#C41313 ]" +
                        zi.Split('|')[i] +
                        "[/color]";
                }
                else if (jd["Data"].ValueAsArray()[index]["ZuId"].ValueAsInt() - 320 < GlobalData.LearnZuId)
                {
                    //已完成的每日学习章节，    今天完成的要特殊处理
                    list.GetChildAt(i).asCom.GetChild("Text_Zi").asTextField.text = "[color=#C41313 ]" +
                        zi.Split('|')[i] +
                        "[/color]";
                }
                else if (jd["Data"].ValueAsArray()[index]["ZuId"].ValueAsInt() - 320 <= GlobalData.LearnZuId &&
                         (GlobalData.IsTodayTaskDone || GlobalData.ZiAllLearnDone))
                {
                    //已完成的每日学习章节，    今天完成的要特殊处理
                    list.GetChildAt(i).asCom.GetChild("Text_Zi").asTextField.text = "[color=#C41313 ]" +
                        zi.Split('|')[i] +
                        "[/color]";
                }
                else
                {
                    // Blue marks a word whose id at the same position appears in
                    // GlobalData.TiaoZi.
                    for (int j = 0; j < GlobalData.TiaoZi.Split('|').Length; j++)
                        if (GlobalData.TiaoZi.Split('|')[j] == zichuan.Split('|')[i])
                            list.GetChildAt(i).asCom.GetChild("Text_Zi").asTextField.text = "[color=#0000FF]" +
                                zi.Split('|')[i] +
                                "[/color]";
                }
            }

            comp.GetChild("Text_Group").asTextField.text = jd["Data"][index]["ZuId"].ValueAsInt() - 320 + "";
            //添加组信息
            comp.GetChild("Text_ZuoZhe").asTextField.text = jd["Data"][index]["ShiCiName"].ValueAsString();
            // content must contain a '$'. The text on both sides of the first '$' is joined, and
            // anything after a second '$' is dropped.
            comp.GetChild("Text_Detail").asTextField.text = jd["Data"][index]["content"].ValueAsString().Split('$')[0] +
                                                            jd["Data"][index]["content"].ValueAsString().Split('$')[1];

            // OnClick parses the group back from this name, for example "Zi505".
            comp.name = "Zi" + jd["Data"][index]["ZuId"].ValueAsInt();
            // Without this, a recycled row would keep an earlier group's handler or collect
            // duplicate handlers.
            comp.onClick.Remove(OnClick);
            
            // && binds before ||, so ZiAllLearnDone alone makes a row clickable. Otherwise the
            // group must be below LearnZuId, or equal to it with IsTodayTaskDone set.
            if (jd["Data"].ValueAsArray()[index]["ZuId"].ValueAsInt() - 320 < GlobalData.LearnZuId)
            {
                comp.onClick.Add(OnClick);
            }
            else if (jd["Data"].ValueAsArray()[index]["ZuId"].ValueAsInt() - 320 <= GlobalData.LearnZuId &&
                     GlobalData.IsTodayTaskDone || GlobalData.ZiAllLearnDone)
            {
                comp.onClick.Add(OnClick);
            }

            Index = index;
            Debug.Log(index);

            //TV焦点移动
            StartCoroutine(AddTVFarme(index));
        }

        /// <summary>
        /// Sender names must have at least two characters. Removing every character other than
        /// digits and dots turns "Zi505" into 505 for GetZuWordInfo. The screen hides while loading
        /// and comes back with its frames if loading fails. Button names skip that branch and reach
        /// the switch.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string currentName = (e.sender as GObject).name;
            Debug.Log(currentName);
            if (currentName.Substring(0, 2) == "Zi")
            {
                int currentClickGroup = int.Parse(Regex.Replace(currentName, "[^0-9.]+", ""));
                Debug.Log(currentClickGroup);
                HideAllFarme();
                contentPane.visible = false;
                PlayClickSound();
                XmlCommand.GetZuWordInfo(currentClickGroup, loader);
                loader.StartLoad(() =>
                {
                    GRoot.inst.touchable = true;
                    EnterLearnSetup1();
                }, () =>
                {
                    GRoot.inst.touchable = true;
                    contentPane.visible = true;
                    ShowAllFarme();
                }, false);
            }

            switch (currentName)
            {
                case "Btn_Return":
                    Dispose(true);
                    break;

                case "Btn_TiaoZi":
                    PlayClickSound();
                    GlobalData.Instance.gameObject.AddComponent<TiaoZiSetting>();
                    break;
            }
        }

        /// <summary>
        /// Normalises the loaded ZuId into LoadZuId: 501 to 590 lose 320 (505 gives 185), 901 and
        /// above lose 630 (905 gives 275), and other values stay as they are. LearnZiCount counts
        /// the '|'-separated WordId entries, so "a|b|c" gives 3. This screen stays hidden while
        /// LearnSetup1 runs.
        /// </summary>
        private void EnterLearnSetup1()
        {
            IsEnterLearn = true;
            GlobalData.IsReview = true;
            GlobalData.LearnJson = JsonMapper.ToObject(loader.GetString("GetZuWordInfo", true));

            GlobalData.LoadZuId = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
            if (GlobalData.LoadZuId >= 501 && GlobalData.LoadZuId <= 590)
            {
                GlobalData.LoadZuId -= 320;
            }
            else if (GlobalData.LoadZuId >= 901)
            {
                GlobalData.LoadZuId -= 630;
            }

            GlobalData.LearnZiCount = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;

            HideAllFarme();
            contentPane.visible = false;

            GlobalData.Instance.gameObject.AddComponent<LearnSetup1>();
        }

        public override void Update()
        {
            base.Update();
        }


        /// <summary>
        /// Review mode is cleared and MainUI is shown again. If a group was opened, control passes
        /// through ChangeState(true); otherwise MainUI's music restarts here.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            GlobalData.IsReview = false;
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
            if (IsEnterLearn)
            {
                GlobalData.Instance.GetComponent<MainUI>().ChangeState(true);
            }
            else
            {
                //如果没有进入学习界面，在此加载GetComponent主界面的BGM
                GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
            }
        }
    }
}
