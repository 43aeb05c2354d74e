/*
 * Shows the word groups already studied on the current map and lets the user open one again for
 * review. Start queues the history request and the assets, and ShowUI runs once loading succeeds.
 * ShowUI fills a looping virtual list of 90 group cells from the history JSON. A click turns the
 * cell's number into a group id for the map, loads that group, and EnterLearnSetup1 stores it in
 * GlobalData, hides this screen and starts LearnSetup1. OnDestroy clears the review flag and
 * brings back the main UI.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FairyGUI;
using LitJson;
using UnityEngine;
using System.Collections;
namespace dorronor
{
    /// <summary>
    /// On TV builds, each rendered cell starts AddTVFarme, which sets up the key handlers and the
    /// focus frame.
    /// </summary>
    public class ZiLearnDoneUI : FGUI
    {
        private GList List_Com;
        private GList List_Com1;
        private GList List_Com2;

        private GList List_Zi;
        private int CurrentZiListLength;

        /// <summary>
        /// Parsed history response; RenderListItem reads row index from its "Data" array.
        /// </summary>
        private JsonData jd;

        private bool IsEnterLearn;
        public void Start()
        {
            //学习的历史记录
            XmlCommand.GetHistoryWordList(MainUI.currentMapID, loader);
            // Queued before StartLoad so that ShowUI can fetch the clip from the loader.
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/map1_over.mp3");
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "zilearndoneui.unity3d");
                // If loading fails, the screen disposes itself without showing anything.
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "zilearndoneui.unity3d"));
                    ShowUI();
                }, () => { Dispose(false); });
            }
            else
            {
                AddGuiResByLocal("zilearndoneui");
                // 命令+加载
                loader.StartLoad(ShowUI, () => { Dispose(false); });
            }
        }

        private void ShowUI()
        {
            AddGuiToScreen("ZiLearnDoneUI", "ZiLearnDoneUI");
            AudioManager.PlayAudioEffectA(loader.GetAudio(GlobalData.LibRemote + "mp3/map1_over.mp3"));
            // The key matches the GetHistoryWordList command queued in Start.
            jd = JsonMapper.ToObject(loader.GetString("GetHistoryWordList", true));

            // Maps 1 and 2 use List_Com1; later maps hide it and show List_Com2 instead, and both
            // are reached through List_Com.
            if (MainUI.currentMapID <= 2)
            {
                List_Com1 = contentPane.GetChild("List_Com1").asList;
                List_Com = List_Com1;
                List_Com.RemoveChildrenToPool();
            }
            else
            {
                contentPane.GetChild("List_Com1").visible = false;
                List_Com2 = contentPane.GetChild("List_Com2").asList;
                List_Com2.visible = true;
                List_Com = List_Com2;
                List_Com.RemoveChildrenToPool();
            }

            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);

            // Cells with index below this count show history words; the rest of the 90 cells show
            // "Null".
            CurrentZiListLength = jd["Data"].Count;
            List_Com.SetVirtualAndLoop();
            List_Com.itemRenderer = RenderListItem;
            List_Com.numItems = 90;
            List_Com.scrollPane.ScrollLeft();
        }
        
        IEnumerator AddTVFarme(int index)
        {
            // Off TV the coroutine ends at once and no key handlers are set.
            if (!IsTv)
                yield break;
            // Waits for the end of the frame so the list's rendered children exist before
            // GetChildAt is used.
            yield return new WaitForEndOfFrame();
            RemoveAllFarme();
            // Up clears the frames, hides the Kuang marker on the first five displayed children,
            // scrolls up, then marks child 3.
            UpDownAction = () =>
            {
                RemoveAllFarme();
                List_Com.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
                List_Com.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                List_Com.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                List_Com.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
                List_Com.GetChildAt(4).asCom.GetChild("Kuang").visible = false;
                List_Com.scrollPane.ScrollUp();
                List_Com.GetChildAt(3).asCom.GetChild("Kuang").visible = true;
            };
            DownDownAction = () =>
            {
                // Both branches hide the markers and scroll down; only when the raycast target is
                // outside the list are the frames also cleared.
                if (!ReferenceEquals(raycom.parent, List_Com))
                {
                    RemoveAllFarme();
                    List_Com.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
                    List_Com.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                    List_Com.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                    List_Com.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
                    List_Com.GetChildAt(4).asCom.GetChild("Kuang").visible = false;
                    List_Com.scrollPane.ScrollDown();
                }
                else
                {
                    List_Com.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
                    List_Com.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                    List_Com.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                    List_Com.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
                    List_Com.GetChildAt(4).asCom.GetChild("Kuang").visible = false;
                    List_Com.scrollPane.ScrollDown();
                }
            };
            // Left moves focus out of the list onto the return button.
            LeftDownAction = () =>
            {
                List_Com.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
                List_Com.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                List_Com.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                List_Com.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
                List_Com.GetChildAt(4).asCom.GetChild("Kuang").visible = false;
                RemoveAllFarme();
                AddFarme(contentPane.GetChild("Btn_Return"), false);
            };
            
            // The frame is placed on the first cell but made invisible, so the Kuang marker shows
            // focus instead.
            AddFarme(List_Com.GetChildAt(0), true);
            frame.alpha = 0;
            List_Com.GetChildAt(0).asCom.GetChild("Kuang").visible = true;
        }

        private void RenderListItem(int index, GObject obj)
        {
            List_Zi = obj.asCom.GetChild("List_Zi").asList;
            // OnClick relies on this "List" prefix and the 1-based number, e.g. index 4 becomes
            // "List5".
            obj.asCom.name = "List" + (index + 1);
            obj.asCom.GetChild("Text_Group").asTextField.text = "第" + (index + 1) + "组";
            // Virtual list cells are reused, so the handler is removed first; only cells with data
            // get it back, which keeps empty cells unclickable and avoids duplicate handlers.
            obj.asCom.onClick.Remove(OnClick);

            if (index < CurrentZiListLength)
            {
                string ChooseShici;
                if (GlobalData.ISTangShi)
                {
                    ChooseShici = jd["Data"].ValueAsArray()[index]["Word"].ValueAsString();
                }
                else
                {
                    ChooseShici = jd["Data"].ValueAsArray()[index]["XWord"].ValueAsString();
                }

                for (int i = 0; i < List_Zi.numChildren; i++)
                {
                    // The chosen field is a '|' separated string, one piece per character cell;
                    // e.g. "a|b|c" puts "b" in cell 1.
                    List_Zi.GetChildAt(i).asCom.GetChild("Text_Zi").asTextField.text = ChooseShici.Split('|')[i];
                }
            
                obj.asCom.onClick.Add(OnClick);
            }
            else
            {
                for (int i = 0; i < List_Zi.numChildren; i++)
                {
                    List_Zi.GetChildAt(i).asCom.GetChild("Text_Zi").asTextField.text = "Null";
                }
            }

            // A coroutine starts for every rendered cell, so the TV handlers are set again on each
            // render.
            StartCoroutine(AddTVFarme(index));
        }

        private void OnClick(EventContext e)
        {
            string currentClickList = (e.sender as GObject).name;
            Debug.Log(currentClickList);
            if (currentClickList.Substring(0, 4) == "List")
            {
                PlayClickSound();
                // Input is blocked while the group loads; both the success and failure callbacks
                // turn it back on.
                GRoot.inst.touchable = false;
                // Strips everything but digits and dots, so "List12" gives 12.
                int currentClickGroup = int.Parse(Regex.Replace(currentClickList, "[^0-9.]+", ""));
                if (MainUI.currentMapID <= 2)
                {
                    // Map 1 cell 5 requests 5, map 2 cell 5 requests 95.
                    XmlCommand.GetZuWordInfo(currentClickGroup + (MainUI.currentMapID - 1) * 90, loader);
                }
                else if (MainUI.currentMapID == 3)
                {
                    // Map 3 adds 500, so cell 5 requests 505.
                    XmlCommand.GetZuWordInfo(currentClickGroup + ((MainUI.currentMapID - 1) * 90 + 320), loader);
                }
                else if (MainUI.currentMapID == 4)
                {
                    // Map 4 adds 900, so cell 1 requests 901.
                    XmlCommand.GetZuWordInfo(currentClickGroup + ((MainUI.currentMapID - 1) * 90 + 630), loader);
                }
                else
                {
                    XmlCommand.GetZuWordInfo(currentClickGroup, loader);
                }
                loader.StartLoad(() =>
                {
                    GRoot.inst.touchable = true;
                    EnterLearnSetup1();
                }, () => { GRoot.inst.touchable = true; }, false);
                return;
            }

            if (currentClickList == "Btn_Return")
            {
                Dispose(true);
            }
        }

        private void EnterLearnSetup1()
        {
            // Set so the learning flow runs as review; OnDestroy sets it back to false.
            GlobalData.IsReview = true;
            WebRequestDownloadItem.LearnSetupClear();
            GlobalData.LearnJson = JsonMapper.ToObject(loader.GetString("GetZuWordInfo", true));

            GlobalData.LoadZuId = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
            // Turns ZuId ranges back into a local group number: 505 becomes 185 and 901 becomes
            // 271.
            if (GlobalData.LoadZuId >= 501 && GlobalData.LoadZuId <= 590)
            {
                GlobalData.LoadZuId -= 320;
            }
            else if (GlobalData.LoadZuId >= 901)
            {
                GlobalData.LoadZuId -= 630;
            }

            // Counts the '|' separated word ids, e.g. "3|8|12" gives 3.
            GlobalData.LearnZiCount = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;

            HideAllFarme();
            contentPane.visible = false;
            // Tells OnDestroy to call ChangeState(false) on MainUI.
            IsEnterLearn = true;
            GlobalData.Instance.gameObject.AddComponent<LearnSetup1>();
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            GlobalData.IsReview = false;

            // ChangeState runs only if a group was opened; the restore steps after it run in every
            // case.
            if (IsEnterLearn)
            {
                GlobalData.Instance.GetComponent<MainUI>().ChangeState(false);
            }

            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
        }
    }
}
