/*
 * Shows a looping horizontal list of 90 Tang poem cards for the current map, filled from the
 * GetTangshiWordList JSON, and opens a poem, the work screen or the VIP flow on click. Awake
 * queues the data, the audio and, on web, the UI bundle in the shared loader, and ShowUI runs only
 * after loading succeeds because it reads those results. renderListItem maps list slots onto data
 * entries, offsetting by 90 on map 2, and names each card "TS" plus its one-based number, which
 * OnClick parses back. Update does a one-time scroll to the learned group, after which isSetPos
 * lets renderListItem load pictures and set up TV focus frames.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FairyGUI;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace dorronor
{
    public class TangShiList : FGUI
    {
        public GList List_Shi;

        /// <summary>
        /// Parsed word list response; renderListItem indexes its Data array, and ChangeState
        /// replaces it.
        /// </summary>
        private JsonData jd;
        private GComponent currerntCom;

        /// <summary>
        /// Only queues loads; no UI exists until the loader's success callback runs ShowUI, and a
        /// failed load disposes the screen instead.
        /// </summary>
        public void Awake()
        {
            XmlCommand.GetTangshiWordList(loader);
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/map1_tsls.mp3");
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "tangshilist.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "tangshilist.unity3d"));
                    ShowUI();
                }, () => Dispose(false));
            }
            else
            {
                AddGuiResByLocal("tangshilist");
                loader.StartLoad(ShowUI, () => Dispose(false));
            }
        }

        public void ShowUI()
        {
            AddGuiToScreen("TangShiList", "TangShiList");
            AudioManager.PlayAudioEffectA(loader.GetAudio(GlobalData.LibRemote + "mp3/map1_tsls.mp3"));
            List_Shi = contentPane.GetChild("List_Shi").asList;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Show").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Show").visible = false;
            contentPane.GetChild("Btn_Work").onClick.Add(OnClick);

            // jd has to be set before any item renders, since renderListItem reads it for every
            // slot.
            jd = JsonMapper.ToObject(loader.GetString("GetTangshiWordList"));
            List_Shi.SetVirtualAndLoop();
            List_Shi.itemRenderer = renderListItem;
            // Fixed at 90 slots; map 2 reuses the same slots by shifting the data index by 90 in
            // renderListItem.
            List_Shi.numItems = 90;
            List_Shi.scrollPane.onScroll.Add(doSpecialEffect);
        }

        /// <summary>
        /// Sets up directional focus handling for TV input only. Child indexes here are positions
        /// among the list's visible children, not data indexes, so child 1 is the card next to the
        /// left edge of the loop.
        /// </summary>
        private void AddTVFarme()
        {
            if (!IsTv)
            {
                return;
            }
            AddFarme(List_Shi.GetChildAt(1), false);
            
            // While focus is on a card, right scrolls one card and keeps the frame on child 1
            // while moving the Kuang highlight to child 2; from outside the list it jumps to
            // Btn_Work.
            RightDownAction = () =>{

                    if (raycom.parent == List_Shi)
                    {
                        List_Shi.scrollPane.ScrollRight();
                        RemoveAllFarme();
                        AddFarme(List_Shi.GetChildAt(1), false,1000);
                        this.List_Shi.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                        this.List_Shi.GetChildAt(2).asCom.GetChild("Kuang").visible = true;
                    }
                    else
                    {
                        RemoveAllFarme();
                        AddFarme(contentPane.GetChild("Btn_Work").asCom,false);
                    }
            
            };
            LeftDownAction = () =>
            {
                if (raycom.parent == List_Shi)
                {
                    List_Shi.scrollPane.ScrollLeft();
                    RemoveAllFarme();
                    AddFarme(List_Shi.GetChildAt(1), false,1000);
                    this.List_Shi.GetChildAt(0).asCom.GetChild("Kuang").visible = true;
                    this.List_Shi.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                }
                else
                {
                    RemoveAllFarme();
                    AddFarme(contentPane.GetChild("Btn_Return").asCom,false);
                }
            
            };
            // Up leaves the list for Btn_Work and clears both card highlights; from Btn_Work it
            // moves on to Btn_Return.
            UpDownAction = () =>
            {
                if (raycom.parent == List_Shi)
                {
                    RemoveAllFarme();
                    this.List_Shi.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                    this.List_Shi.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                    AddFarme(contentPane.GetChild("Btn_Work").asCom,false);
                }
                else if (raycom == contentPane.GetChild("Btn_Work").asCom)
                {
                    RemoveAllFarme();
                    AddFarme(contentPane.GetChild("Btn_Return").asCom,false);
                }
            };
            // Down from any button returns focus to child 1 of the list.
            DownDownAction = () =>
            {
                if (raycom.parent != List_Shi)
                {
                    RemoveAllFarme();
                    AddFarme(List_Shi.GetChildAt(1), false);
                    this.List_Shi.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                    this.List_Shi.GetChildAt(1).asCom.GetChild("Kuang").visible = true;
                }
            };
            // The frame is fully transparent, so on cards only the Kuang child shows which card is
            // focused.
            frame.alpha = 0;
            this.List_Shi.GetChildAt(1).asCom.GetChild("Kuang").visible = true;
            this.List_Shi.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
            this.List_Shi.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
        }

        /// <summary>
        /// Re-requests the word list and re-renders visible cards, so read states change without
        /// rebuilding the screen.
        /// </summary>
        public void ChangeState()
        {
            XmlCommand.GetTangshiWordList(loader);
            loader.StartLoad(() =>
            {
                Debug.Log("更改状态");
                jd = JsonMapper.ToObject(loader.GetString("GetTangshiWordList"));
                List_Shi.RefreshVirtualList();
            });
        }

        void ListShow()
        {
            List_Shi.scrollPane.ScrollLeft();
        }

        /// <summary>
        /// Enlarges cards by how close their centre is to the viewport centre. midX is in the
        /// list's content coordinates, matching obj.x.
        /// </summary>
        void doSpecialEffect(EventContext e)
        {
            var midX = List_Shi.scrollPane.posX + List_Shi.viewWidth / 2;
            int cnt = List_Shi.numChildren;
            for (int i = 0; i < cnt; i++)
            {
                GObject obj = List_Shi.GetChildAt(i);
                var dist = Math.Abs(midX - obj.x - obj.width / 2);
                if (dist > obj.width) //no scaling
                    obj.SetScale(1, 1);
                else
                {
                    // Scale runs from 1.15 at the centre down to 1 one card width away; for
                    // example, width 200 and dist 50 give 1 + 0.75 * 0.15 = 1.1125.
                    var ofs = (float) (1 + (1 - dist / obj.width) * 0.15);
                    obj.SetScale(ofs, ofs);
                }
            }
        }
        /// <summary>
        /// mapnum is one-based, so the map list scrolls to mapnum - 1; currentMapID is set before
        /// the refresh so renderListItem applies the right offset.
        /// </summary>
        public void ChangeTangShiListInfo(int mapnum,int shinum)
        {
            GlobalData.Instance.GetComponent<MainUI>().List_Map.ScrollToView(mapnum-1);
            MainUI.currentMapID = mapnum;
            List_Shi.ScrollToView(shinum);
            List_Shi.RefreshVirtualList();
            List_Shi.scrollPane.ScrollLeft();
            List_Shi.scrollPane.ScrollLeft();
            List_Shi.scrollPane.ScrollLeft();
        }

        void renderListItem(int index, GObject obj)
        {
            // Map 2 shows data entries 90 to 179: slot 5 renders entry 95, numbered "96" and named
            // "TS96".
            if (MainUI.currentMapID == 2)
            {
                index += 90;
            }
            // Slots past the end of Data take the else branch with placeholder text.
            if (jd["Data"].Count > index)
            {
                obj.asCom.GetChild("Text_ShiName").asTextField.text =
                    jd["Data"].ValueAsArray()[index]["ShiCiName"].ValueAsString();
                // Removes every character listed in the bracket class, such as brackets and
                // Chinese and ASCII punctuation, from the poem title.
                obj.asCom.GetChild("Text_ShiName").asTextField.text = Regex.Replace(obj.asCom.GetChild("Text_ShiName").asTextField.text,
                    @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\""‘’“”()（）-]", "");
                obj.asCom.GetChild("Text_ZuoZhe").asTextField.text = jd["Data"].ValueAsArray()[index]["Zuozhe"].ValueAsString();
                obj.asCom.GetChild("Text_Zi").asTextField.text = "";
                // Word holds '|'-separated characters joined with no separator, so "a|b|c" is
                // shown as "abc".
                for (int i = 0; i < jd["Data"].ValueAsArray()[index]["Word"].ValueAsString().Split('|').Length; i++)
                {
                    obj.asCom.GetChild("Text_Zi").asTextField.text +=
                        jd["Data"][index]["Word"].ValueAsString().Split('|')[i];
                }
                if (jd["Data"].ValueAsArray()[index]["TangshiIsRead"].ValueAsBoolean())
                    obj.asCom.GetChild("Img_State").visible = true;
                else
                    obj.asCom.GetChild("Img_State").visible = false;
                obj.asCom.GetChild("Kuang").visible = false;
                // Pictures load only after Update's initial positioning, so the first render pass
                // does not request images.
                if (isSetPos)
                    ((MyGLoader) obj.asCom.GetChild("Loader_Com").asCom
                        .GetChild("Loader_Shi").asLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + (index + 1) + "_1.png");
                obj.asCom.GetChild("Text_Num").asTextField.text = (index + 1).ToString();
                obj.asCom.name = "TS" + (index + 1);
                // Removing before adding keeps recycled virtual items from getting a second
                // handler.
                obj.asCom.onClick.Remove(OnClick);
                // Non-VIP users see the VIP mark on every map 2 card and on map 1 cards numbered 4
                // and up, which matches the check in OnClick.
                if (!GlobalData.IsVIP)
                {
                    if (MainUI.currentMapID == 2)
                    {
                        obj.asCom.GetChild("Img_Vip").visible = true;
                    }
                    else
                    {
                        if (index + 1 >= 4)
                        {
                            obj.asCom.GetChild("Img_Vip").visible = true;
                        }
                        else
                        {
                            obj.asCom.GetChild("Img_Vip").visible = false;
                        }
                    }
                }
                else
                {
                    obj.asCom.GetChild("Img_Vip").visible = false;
                }
                obj.asCom.onClick.Add(OnClick);
            }
            else
            {
                obj.asCom.GetChild("TangShiCom").asCom.GetChild("Loader_ShiBg").asLoader.url =
                    "";
                obj.asCom.GetChild("Text_ShiName").asTextField.text = "Null";
                obj.asCom.GetChild("Text_ZuoZhe").asTextField.text = "Null";
                obj.asCom.GetChild("Text_Zi").asTextField.text = "Null";
                obj.asCom.name = "TS" + (index + 1);
            }
            // After positioning, every render call rebuilds the TV frames so the focus handlers
            // see the current children.
            if (isSetPos && IsTv)
            {
                RemoveAllFarme();
                AddTVFarme();
            }
        }

        /// <summary>
        /// Set once by Update after the first scroll to the learned group; it also enables picture
        /// loading and TV frames in renderListItem.
        /// </summary>
        bool isSetPos;
        private void OnClick(EventContext e)
        {
            var sender = (e.sender as GObject).name;
            Debug.Log(sender);
            if (sender.Substring(0, 2) == "TS")
            {
                // Keeps only digits and dots from the name, so "TS96" yields 96, the one-based
                // data number.
                int num = int.Parse(Regex.Replace(sender, @"[^0-9.]+", ""));
                Debug.Log("num:" + num);
                // Numbers 4 and up are gated for non-VIP users: confirming adds VIPUI, and
                // cancelling restores the hidden frames.
                if (num >= 4 && !GlobalData.IsVIP)
                {
                    HideAllFarme();
                    var jzqr= GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>();
                    jzqr.ConfirmAction = () =>
                    {
                        GlobalData.Instance.gameObject.AddComponent<VIPUI>();
                    };

                    jzqr.CanelAction = () =>
                    {
                        ShowAllFarme();
                    };
                    return;
                }
                HideAllFarme();
                contentPane.visible = false;
                Debug.Log("当前的唐诗Num:" + num);
                // zuid is set before the TangShi component is added, so the new screen can read
                // which poem to show.
                TangShi.zuid = num;
                GlobalData.Instance.gameObject.AddComponent<TangShi>();
            }
            else if (sender == "Btn_Return")
            {
                Dispose(true);
            }
            else if (sender == "Btn_Work")
            {
                PlayClickSound();
                HideAllFarme();
                contentPane.visible = false;
                GlobalData.Instance.gameObject.AddComponent<MyTSWork>();
            }
            else if (sender == "Btn_Show")
            {
                PlayClickSound();
                GlobalData.Instance.gameObject.AddComponent<SaoMaTangShi>().ShowSaoSao();
            }
        }

        /// <summary>
        /// Any exception in the positioning block is swallowed; isSetPos stays false, so the block
        /// runs again next frame.
        /// </summary>
        public override void Update()
        {
            base.Update();
            try
            {
                if (List_Shi.numChildren > 0 && !isSetPos)
                {
                    if (MainUI.currentMapID == 1)
                    {
                        if (GlobalData.LearnZuId <= 90)
                        {
                            // On map 1, groups 1 to 90 scroll directly and anything higher falls
                            // back to the first card.
                            List_Shi.ScrollToView(GlobalData.LearnZuId);
                        }
                        else
                        {
                            List_Shi.ScrollToView(1);
                        }
                    }
                    else if (GlobalData.LearnZuId <= 90)
                    {
                        List_Shi.ScrollToView(1);
                    }
                    else
                    {
                        // On map 2 the group is shifted into the 90-slot range, so group 95
                        // scrolls to slot 5.
                        List_Shi.ScrollToView(GlobalData.LearnZuId - 90);
                    }
                    List_Shi.scrollPane.ScrollLeft();
                    List_Shi.scrollPane.ScrollLeft();
                    List_Shi.scrollPane.ScrollLeft();
                    isSetPos = true;
                    // Refreshing after isSetPos becomes true re-renders the visible cards so they
                    // load pictures and TV frames.
                    List_Shi.RefreshVirtualList();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returning from this screen makes the main UI visible again, restores its frames and
        /// resumes its background audio.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
        }
    }
}
