/*
 * Lists the current map's word groups in a looping virtual list, colours their words by learning
 * progress, and lets the user open finished groups for review. Start loads the ziku2 UI package
 * and the WordList data; ShowUI builds the screen and Init attaches renderListItem. Rendered items
 * carry their group id in their name, which OnClick parses to fetch that group before
 * EnterLearnSetup1 stores it in GlobalData and adds LearnSetup1. On TV builds AddTVFarme re-binds
 * the remote keys after each render, and OnDestroy returns control to MainUI based on whether
 * learning was entered.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;
using System;
using System.Text.RegularExpressions;
namespace dorronor
{
    public class ZiKu2 : FGUI
    {
        GList List_LineZi;
        /// <summary>
        /// WordList response; Data holds one entry per list item and is replaced whenever
        /// RefreshState reloads.
        /// </summary>
        JsonData jd;
        /// <summary>
        /// Index of the last item rendered, used by RefreshState to scroll back near it.
        /// </summary>
        int Index;
        /// <summary>
        /// Becomes true when a group is opened for learning, which makes OnDestroy call
        /// ChangeState(true) rather than PlayBackGround.
        /// </summary>
        bool IsEnterLearn;
        public void Start()
        {
            // The web branch fetches the UI package as an asset bundle in the same batch as the
            // word list and adds it inside the callback before ShowUI. The local branch adds the
            // package at once and fetches only the word list.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "ziku2.unity3d", "", false, "", "");
                XmlCommand.WordList(MainUI.currentMapID, loader);

                // The first callback shows the screen; the second disposes this view.
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "ziku2.unity3d"));
                    ShowUI();
                }, () =>
                {
                    Dispose(false);
                });
            }
            else
            {
                AddGuiResByLocal("ziku2");
                XmlCommand.WordList(MainUI.currentMapID, loader);
                loader.StartLoad(ShowUI, () =>
                 {
                     Dispose(false);
 });
            }
        }
        /// <summary>
        /// Only does work on TV builds, where it binds Up, Down and Left and focuses the first
        /// displayed item. Every render starts it again, so the handlers are reassigned repeatedly.
        /// </summary>
        IEnumerator AddTVFarme(int index)
        {
            if (!IsTv) { yield break; }
            // Waiting one frame means the list's displayed children exist when GetChildAt is used.
            yield return new WaitForEndOfFrame();
            RemoveAllFarme();

            // Handlers touch displayed children 0 to 5, so at least six items must be showing. Up
            // hides all six Kuang boxes, scrolls up and highlights the fifth displayed child.
            UpDownAction = () =>
            {
                RemoveAllFarme();
                List_LineZi.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(4).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(5).asCom.GetChild("Kuang").visible = false;

                List_LineZi.scrollPane.ScrollUp();
                List_LineZi.GetChildAt(4).asCom.GetChild("Kuang").visible = true;
            };
            DownDownAction = () =>
            {
                // If raycom is not inside the list the focus frame is removed first. Either way
                // the six boxes are hidden and the list scrolls down.
                if (raycom.parent != List_LineZi)
                {
                    RemoveAllFarme();
                    List_LineZi.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.GetChildAt(4).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.GetChildAt(5).asCom.GetChild("Kuang").visible = false;
                    List_LineZi.scrollPane.ScrollDown();
                    return;
                }
                List_LineZi.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(4).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(5).asCom.GetChild("Kuang").visible = false;
                List_LineZi.scrollPane.ScrollDown();
            };
            // Left clears the boxes and moves focus to Btn_Return.
            LeftDownAction = () =>
            {
                List_LineZi.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(4).asCom.GetChild("Kuang").visible = false;
                List_LineZi.GetChildAt(5).asCom.GetChild("Kuang").visible = false;
                RemoveAllFarme();
                AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
            };
            // The frame itself is made transparent, leaving child 0's Kuang box as the visible
            // highlight.
            AddFarme(List_LineZi.GetChildAt(0), true, 0, 0);
            frame.alpha = 0;
            List_LineZi.GetChildAt(0).asCom.GetChild("Kuang").visible = true;
        }
        /// <summary>
        /// Called once loading completes, so the WordList string is ready in the loader.
        /// </summary>
        void ShowUI()
        {
            AddGuiToScreen("ZiKu2", "ZiKu2");

            jd = JsonMapper.ToObject(loader.GetString("WordList"));
            List_LineZi = contentPane.GetChild("List_LineZi").asList;

            // Both buttons route to OnClick, which tells them apart by name.
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_TiaoZi").onClick.Add(OnClick);
            Init();
        }
        void Init()
        {
            // One looping item per group in jd["Data"] (90 on a full map), indexed straight into
            // it.
            List_LineZi.SetVirtualAndLoop();
            List_LineZi.itemRenderer = renderListItem;
            List_LineZi.numItems = jd["Data"].Count;
            List_LineZi.scrollPane.ScrollLeft();
        }
        /// <summary>
        /// Reloads the current map's word list, reinitialises the list and scrolls near the last
        /// rendered item. The second callback disposes the view.
        /// </summary>
        public void RefreshState()
        {
            XmlCommand.WordList(MainUI.currentMapID, loader);
            loader.StartLoad(() =>
            {
                jd = JsonMapper.ToObject(loader.GetString("WordList"));
                Init();
                // With Index 9 the list scrolls to item 4; indexes below 5 leave it at the start.
                if (Index>=5)
                {
                    List_LineZi.ScrollToView(Index - 5);
                }
            },
            () =>
            {
                Dispose(false);
            });
        }
        /// <summary>
        /// Fills a recycled item from Data[index] with its word cells, group header, title and
        /// author. It names the item for OnClick and enables clicking only on finished groups.
        /// </summary>
        void renderListItem(int index, GObject obj)
        {
            GComponent com = obj.asCom;
            var joWordList = jd["Data"].ValueAsArray()[index];
            string[] word;
            string[] wordId;
            // ISTangShi picks Word/WordId, otherwise XWord/XWordId; both are '|' separated lists
            // whose positions correspond.
            if (GlobalData.ISTangShi)
            {
                word = joWordList["Word"].ValueAsString().Split('|');
                wordId = joWordList["WordId"].ValueAsString().Split('|');
            }
            else
            {
                word = joWordList["XWord"].ValueAsString().Split('|');
                wordId = joWordList["XWordId"].ValueAsString().Split('|');
            }
            // The item's List_Zi must have a child for every word in the group.
            for (int i = 0; i < word.Length; i++)
            {
                GComponent com1 = com.GetChild("List_Zi").asList.GetChildAt(i).asCom;
                com1.GetChild("Text_Zi").asTextField.text = "[color=#3C3C3C]" + word[i] + "[/color]";

                // Words default to grey and become red when all words are learned, or the group is
                // done: ZuId under LearnZuId, or equal to it after today's task. With LearnZuId 3,
                // group 2 is red, and group 3 is red only once today's task is done.
                if (GlobalData.ZiAllLearnDone)
                {
                    com1.GetChild("Text_Zi").asTextField.text = "[color=#C41313 ]" + word[i] + "[/color]";

                }
               else if (joWordList["ZuId"].ValueAsInt() < GlobalData.LearnZuId || (joWordList["ZuId"].ValueAsInt() == GlobalData.LearnZuId && GlobalData.IsTodayTaskDone) || GlobalData.ZiAllLearnDone)
                {
                    com1.GetChild("Text_Zi").asTextField.text = "[color=#C41313 ]" + word[i] + "[/color]";
                }
                else
                {
                    // In groups not yet done a word turns blue if its id is one of the '|'
                    // separated TiaoZi ids.
                    string[] TiaoZi = GlobalData.TiaoZi.Split('|');
                    for (int j = 0; j < TiaoZi.Length; j++)
                    {
                        if (TiaoZi[j] == wordId[i])
                        {
                            com1.GetChild("Text_Zi").asTextField.text = "[color=#0000FF]" + word[i] + "[/color]";
                        }
                    }
                }

            }

            // The header reads 第N组, where N is the group's ZuId.
            com.GetChild("Text_Group").asTextField.text = "第" + jd["Data"][index]["ZuId"].ValueAsInt().ToString() + "组";
            com.GetChild("Text_ShiName").asTextField.text = jd["Data"][index]["ShiCiName"].ValueAsString();
            com.GetChild("Text_ZuoZhe").asTextField.text = jd["Data"][index]["Zuozhe"].ValueAsString();
            // An item name such as "Zi7" is parsed back to group 7 in OnClick.
            com.name = "Zi" + jd["Data"][index]["ZuId"].ValueAsInt().ToString();
            // Recycled items may already carry the handler, so it is removed every time and added
            // back only when the group is done. Skipping the removal could leave locked groups
            // clickable or double the handler.
            com.onClick.Remove(OnClick);
            if (joWordList["ZuId"].ValueAsInt() < GlobalData.LearnZuId || (joWordList["ZuId"].ValueAsInt() == GlobalData.LearnZuId && GlobalData.IsTodayTaskDone) || GlobalData.ZiAllLearnDone)
            {
                com.onClick.Add(OnClick);
            }
            // Index ends up as whichever item rendered last, not necessarily one in view.
            Index = index;
            Debug.Log(index);
            // TV focus handling is rebuilt after every item render.
            StartCoroutine(AddTVFarme(index));
        }
        /// <summary>
        /// Dispatches clicks from group items and from the Return and TiaoZi buttons by sender
        /// name.
        /// </summary>
        void OnClick(EventContext e)

        {
            string value = (e.sender as GObject).name;
            Debug.Log(value);
            // Requires names at least two characters long, which the handled buttons have.
            if (value.Substring(0, 2) == "Zi")
            {
                GRoot.inst.touchable = false;
                // All characters other than digits and dots are removed, so "Zi7" becomes 7.
                int g = int.Parse(Regex.Replace(value, "[^0-9.]+", ""));
                Debug.Log(g);
                HideAllFarme();
                contentPane.visible = false;
                PlayClickSound();
                // While this request runs, input is off and the screen hidden. The first callback
                // turns input back on and starts learning; the second turns it on and restores the
                // screen and frames.
                XmlCommand.GetZuWordInfo(g, loader);
                loader.StartLoad(() =>
                {
                    GRoot.inst.touchable = true;
                    EnterLearnSetup1();
                },
                () =>
                {
                    GRoot.inst.touchable = true;
                    contentPane.visible = true;
                    ShowAllFarme();
                }, false, false);

            }
            else if (value == "Btn_Return")
            {
                // OnDestroy follows; with IsEnterLearn still false, MainUI plays its background.
                Dispose(true);
            }
            else if (value == "Btn_TiaoZi")
            {
                PlayClickSound();
                // Opens the TiaoZi settings as a new component on the GlobalData object.
                GlobalData.Instance.gameObject.AddComponent<TiaoZiSetting>();
            }
        }


        /// <summary>
        /// Stores the fetched group in GlobalData, then adds LearnSetup1, which continues from
        /// there. Setting IsEnterLearn switches OnDestroy to ChangeState(true).
        /// </summary>
        void EnterLearnSetup1()
        {
            WebRequestDownloadItem.LearnSetupClear();
            IsEnterLearn = true;
            GlobalData.IsReview = true;
            GlobalData.LearnJson = JsonMapper.ToObject(loader.GetString("GetZuWordInfo"));
            GlobalData.LoadZuId = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
            // The word count is the number of '|' separated ids; "4|8" yields 2.
            GlobalData.LearnZiCount = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;
            HideAllFarme();
            contentPane.visible = false;
            GlobalData.Instance.gameObject.AddComponent<LearnSetup1>();
        }
        public override void Update() { base.Update(); }
        /// <summary>
        /// Resets the review flag and shows MainUI again with its frames. It then either changes
        /// MainUI's state after learning or restarts its background.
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
                GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
            }
        }
    }
}
