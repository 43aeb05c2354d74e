/*
 * Shows the current map's word groups as a looping list, colours each group's words by learning
 * progress, and opens the learning flow for any group the user may pick. Start loads the UI
 * package and the WordList data, then ShowUI builds the screen and Init binds the virtual list to
 * renderListItem. Each rendered item stores its group id in its name, and OnClick parses that id
 * to request the group's details before EnterLearnSetup1 hands off through GlobalData and a
 * LearnSetup1 component. On TV builds AddTVFarme rewires the remote keys after every render, and
 * OnDestroy restores MainUI, choosing its next step by whether learning was entered.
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
using System.Text;
namespace dorronor
{
    public class ZiKu : FGUI
    {
        GList List_LineZi;
        /// <summary>
        /// Parsed WordList response; its Data array supplies one element per list item, and
        /// RefreshState replaces it.
        /// </summary>
        JsonData jd;
        /// <summary>
        /// Holds the index of the most recently rendered item, which RefreshState uses to restore
        /// the scroll position.
        /// </summary>
        int Index;
        /// <summary>
        /// Set once a group is opened for learning, so OnDestroy calls MainUI.ChangeState(true)
        /// instead of PlayBackGround.
        /// </summary>
        bool IsEnterLearn;
        public void Start()
        {
            MyGLoader.AllClaer();
            // On web builds the UI package comes from an asset bundle fetched in the same batch as
            // the word list, so the package can only be added inside the callback, just before
            // ShowUI needs it. Locally the package is added first and only the word list is
            // fetched.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "ziku1.unity3d", "", false, "", "");
                XmlCommand.WordList(MainUI.currentMapID, loader);

                // The second callback disposes this view without showing anything.
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "ziku1.unity3d"));
                    ShowUI();
                }, () => { Dispose(false); });
            }
            else
            {
                AddGuiResByLocal("ziku1");
                XmlCommand.WordList(MainUI.currentMapID, loader);
                loader.StartLoad(ShowUI, () => { Dispose(false); });
            }
        }
        /// <summary>
        /// Installs remote-key handlers for TV builds and puts the focus on the first displayed
        /// item. It runs after every item render, so the handlers are reassigned each time.
        /// </summary>
        IEnumerator AddTVFarme(int index)
        {
            if (!IsTv) { yield break; }
            // Waiting for the end of the frame lets the list's displayed children exist before
            // GetChildAt reaches them.
            yield return new WaitForEndOfFrame();
            RemoveAllFarme();

            // Every handler indexes displayed children 0 to 5, so the list must show at least six
            // items. Up clears the Kuang boxes, scrolls up, then highlights the fifth displayed
            // child.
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
                // When raycom sits outside the list, the focus frame is removed before scrolling.
                // In both branches all six Kuang boxes are cleared before the list scrolls down.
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
            // Left leaves the list and moves the focus frame onto Btn_Return.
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
            // The frame on child 0 is made transparent, so that child's Kuang box is the only
            // visible highlight.
            AddFarme(List_LineZi.GetChildAt(0), true, 0, 0);
            frame.alpha = 0;
            List_LineZi.GetChildAt(0).asCom.GetChild("Kuang").visible = true;
        }
        /// <summary>
        /// Runs after loading, when the WordList string is already held by the loader.
        /// </summary>
        void ShowUI()
        {
            AddGuiToScreen("ZiKu1", "ZiKu1");

            jd = JsonMapper.ToObject(loader.GetString("WordList"));
            List_LineZi = contentPane.GetChild("List_LineZi").asList;

            // Both buttons share OnClick, which branches on the sender's name.
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_TiaoZi").onClick.Add(OnClick);
            Init();
        }
        void Init()
        {
            // The looping list has one item per group in Data (90 on a full map) and renders
            // index i from Data[i].
            List_LineZi.SetVirtualAndLoop();
            List_LineZi.itemRenderer = renderListItem;
            List_LineZi.numItems = jd["Data"].Count;
            List_LineZi.scrollPane.ScrollLeft();
        }
        /// <summary>
        /// Re-fetches the current map's word list, rebuilds the list, and scrolls back near the
        /// last rendered item. The second callback disposes this view.
        /// </summary>
        public void RefreshState()
        {
            XmlCommand.WordList(MainUI.currentMapID, loader);
            loader.StartLoad(() =>
            {
                jd = JsonMapper.ToObject(loader.GetString("WordList"));
                Init();
                // Index 12 scrolls to item 7; below 5 the list stays at its start.
                if (Index >= 5)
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
        /// Fills one recycled list item from Data[index]: the word cells, the group, title and
        /// author texts, and the item name that OnClick parses. It also decides whether the item is
        /// clickable.
        /// </summary>
        void renderListItem(int index, GObject obj)
        {
            GComponent com = obj.asCom;
            var joWordList = jd["Data"].ValueAsArray()[index];
            string[] word;
            string[] wordId;
            // ISTangShi selects the Word/WordId pair, otherwise XWord/XWordId; both strings are
            // '|' separated and matched position by position.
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
            // List_Zi needs at least as many children as this group has words.
            for (int i = 0; i < word.Length; i++)
            {
                GComponent com1 = com.GetChild("List_Zi").asList.GetChildAt(i).asCom;
                com1.GetChild("Text_Zi").asTextField.text = "[color=#3C3C3C]" + word[i] + "[/color]";

                // Every word starts grey and turns red when all words are learned or the group is
                // finished: ZuId below LearnZuId, or equal to it with today's task done. For
                // example, with LearnZuId 5 group 4 is red, and group 5 is red only after today's
                // task.
                if (GlobalData.ZiAllLearnDone)
                {
                    com1.GetChild("Text_Zi").asTextField.text = "[color=#C41313 ]" + word[i] + "[/color]";

                }
                else if (joWordList["ZuId"].ValueAsInt() < GlobalData.LearnZuId || (joWordList["ZuId"].ValueAsInt() == GlobalData.LearnZuId && GlobalData.IsTodayTaskDone) || GlobalData.ZiAllLearnDone)
                {
                    com1.GetChild("Text_Zi").asTextField.text = "[color=#C41313]" + word[i] + "[/color]";
                }
                else
                {
                    // In unfinished groups a word turns blue when its id appears in the '|'
                    // separated TiaoZi list.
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

            // Group header reads 第N组 with the group's ZuId as N.
            com.GetChild("Text_Group").asTextField.text = "第" + jd["Data"][index]["ZuId"].ValueAsInt().ToString() + "组";
            com.GetChild("Text_ShiName").asTextField.text = jd["Data"][index]["ShiCiName"].ValueAsString();
            com.GetChild("Text_ZuoZhe").asTextField.text = jd["Data"][index]["Zuozhe"].ValueAsString();
            // The name "Zi" plus ZuId, e.g. "Zi12", is what OnClick turns back into a group id.
            com.name = "Zi" + jd["Data"][index]["ZuId"].ValueAsInt().ToString();
            // Items are reused by the virtual list, so the handler is always removed first and
            // only re-added for finished groups. Without the removal a reused item could keep a
            // handler for a locked group or get a second one.
            com.onClick.Remove(OnClick);
            if (joWordList["ZuId"].ValueAsInt() < GlobalData.LearnZuId || (joWordList["ZuId"].ValueAsInt() == GlobalData.LearnZuId && GlobalData.IsTodayTaskDone) || GlobalData.ZiAllLearnDone)
            {
                com.onClick.Add(OnClick);
            }
            // This is the last index rendered, which need not be the item in view.
            Index = index;
            // Restarts the TV focus setup after each render.
            StartCoroutine(AddTVFarme(index));
        }
        /// <summary>
        /// Handles clicks on group items and on the two buttons, told apart by the sender's name.
        /// </summary>
        void OnClick(EventContext e)

        {
            string value = (e.sender as GObject).name;
            Debug.Log(value);
            // Assumes the sender's name has at least two characters, as Btn_Return and Btn_TiaoZi
            // do.
            if (value.Substring(0, 2) == "Zi")
            {
                GRoot.inst.touchable = false;
                // Strips everything except digits and dots, so "Zi12" parses to 12.
                int g = int.Parse(Regex.Replace(value, "[^0-9.]+", ""));
                Debug.Log(g);
                HideAllFarme();
                contentPane.visible = false;
                PlayClickSound();
                GRoot.inst.touchable = false;
                // Input stays blocked and the screen hidden while the group's details load. The
                // first callback re-enables input and enters learning; the second re-enables input
                // and shows the screen and frames again.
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
                // Dispose(true) leads to OnDestroy, which restores MainUI; IsEnterLearn is still
                // false here, so the background is played.
                Dispose(true);
            }
            else if (value == "Btn_TiaoZi")
            {
                PlayClickSound();
                // The TiaoZi settings run as a separate component on the shared GlobalData object.
                GlobalData.Instance.gameObject.AddComponent<TiaoZiSetting>();
            }
        }


        /// <summary>
        /// Publishes the loaded group to GlobalData before LearnSetup1 is added, since that
        /// component takes over from here. IsEnterLearn changes what OnDestroy does later.
        /// </summary>
        void EnterLearnSetup1()
        {
            WebRequestDownloadItem.LearnSetupClear();
            IsEnterLearn = true;
            GlobalData.IsReview = true;
            GlobalData.LearnJson = JsonMapper.ToObject(loader.GetString("GetZuWordInfo"));
            GlobalData.LoadZuId = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
            // LearnZiCount is the number of '|' separated ids, e.g. "3|7|9" gives 3.
            GlobalData.LearnZiCount = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;
            HideAllFarme();
            GlobalData.Instance.gameObject.AddComponent<LearnSetup1>();
        }
        public override void Update() { base.Update(); }
        /// <summary>
        /// Clears the review flag and brings MainUI back with its frames. After learning it calls
        /// ChangeState(true); otherwise it restarts the background.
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
