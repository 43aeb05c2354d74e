/*
 * Shows a looping, horizontally scrolling list of entries that opens one entry's detail view when
 * tapped, and hands control back to MainUI on close. Awake queues an audio clip, the list request
 * and the UI package on the shared loader; ShowUI then builds the list from the returned JSON.
 * Update positions the list once its items exist, sets isSetPos and re-renders, so images and TV
 * focus are only set up on that second pass. OnClick either gates entries behind a VIP check or
 * loads the entry's data and adds LWDYUI.
 */
using FairyGUI;
using LitJson;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace dorronor
{
    public class LWDYListUI:FGUI
    {
        /// <summary>
        /// Virtual, looping list; its items are recycled, so renderListItem refills every field on
        /// each call.
        /// </summary>
        public GList List_LWDY;
        /// <summary>
        /// Parsed response of the GetLeYuanList request; its "Data" array supplies one record per
        /// list index.
        /// </summary>
        JsonData jd;
        GComponent currerntCom;
        /// <summary>
        /// False until Update has done the first positioning pass; while false, renderListItem
        /// skips image loading and TV focus setup.
        /// </summary>
        bool isSetPos;
        public void Awake()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/map4_lwdy.mp3", "lwdy", false, "", "");
            }
            else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor)
            {
                loader.AddList(LoadFileType.Audio, UnityEngine.Application.streamingAssetsPath + "/mp3/map4_lwdy.mp3", "lwdy", false, "", "");
            }
            else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                loader.AddList(LoadFileType.Audio, "file://" + UnityEngine.Application.streamingAssetsPath + "/mp3/map4_lwdy.mp3", "lwdy", false, "", "");
            }
            // Queues the list request on the same loader, so its result is fetched by the
            // StartLoad call below together with the audio.
            XmlCommand.GetLeYuanList(6, loader);
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "lwdylistui.unity3d", "", false, "", "");
                // On web the asset bundle must be loaded and registered before ShowUI can create
                // the package's components, so loading runs in two stages; a failure in the first
                // stage disposes this UI.
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "lwdylistui.unity3d"));
                    loader.StartLoad(ShowUI);
                }, () =>
                {
                    Dispose();
                });
            }
            else
            {
                AddGuiResByLocal("lwdylistui");
                loader.StartLoad(ShowUI, () =>
                {
                    Dispose();
                });
            }
        }
        public void ShowUI()
        {
            AddGuiToScreen("LWDYListUI", "LWDYListUI");
            AudioManager.PlayAudioEffectA(loader.GetAudio("lwdy"));
            List_LWDY = contentPane.GetChild("List_LWDY").asList;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_MyWork").visible = false;
            contentPane.GetChild("Btn_MyWork").onClick.Add(OnClick);
            jd = JsonMapper.ToObject(loader.GetString("GetLeYuanList"));
            // Loop mode lets scrolling wrap around; 90 rendered slots is a fixed count,
            // independent of how many records the response holds.
            List_LWDY.SetVirtualAndLoop();
            List_LWDY.itemRenderer = renderListItem;
            List_LWDY.numItems = 90;
            List_LWDY.scrollPane.onScroll.Add(doSpecialEffect);

        }
        void AddTVFarme()
        {
            // GetChildAt indexes the currently displayed children (0 to 2 are used here), not data
            // indices; child 1 is treated as the focused centre item.
            if (!IsTv) return;
            AddFarme(List_LWDY.GetChildAt(1), false);
            // Right moves the list one step and keeps the focus frame on child 1 with a 1000 delay
            // argument, while the "Kuang" highlight moves to child 2.
            RightDownAction = () =>
            {
                if (raycom.parent == List_LWDY)
                {
                    List_LWDY.scrollPane.ScrollRight();
                    RemoveAllFarme();
                    AddFarme(List_LWDY.GetChildAt(1), false, 1000);
                    List_LWDY.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                    List_LWDY.GetChildAt(2).asCom.GetChild("Kuang").visible = true;
                }
            };
            LeftDownAction = () =>
            {
                if (raycom.parent == List_LWDY)
                {
                    List_LWDY.scrollPane.ScrollLeft();
                    RemoveAllFarme();
                    AddFarme(List_LWDY.GetChildAt(1), false, 1000);
                    List_LWDY.GetChildAt(0).asCom.GetChild("Kuang").visible = true;
                    List_LWDY.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                }
            };
            // Up leaves the list and moves focus to the return button, clearing the highlights.
            UpDownAction = () =>
            {
                if (raycom.parent == List_LWDY)
                {
                    RemoveAllFarme();
                    List_LWDY.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
                    List_LWDY.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                    AddFarme(contentPane.GetChild("Btn_Return"), false);
                }
            };
            // Down only acts when focus is outside the list, returning it to child 1.
            DownDownAction = () =>
            {
                if (raycom.parent != List_LWDY)
                {
                    RemoveAllFarme();
                    AddFarme(List_LWDY.GetChildAt(1), false);
                    List_LWDY.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
                    List_LWDY.GetChildAt(1).asCom.GetChild("Kuang").visible = true;
                }
            };
            // The shared frame is made transparent, so the "Kuang" child of each item shows focus
            // instead.
            frame.alpha = 0;
            List_LWDY.GetChildAt(1).asCom.GetChild("Kuang").visible = true;
            List_LWDY.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
            List_LWDY.GetChildAt(2).asCom.GetChild("Kuang").visible = false;

        }
        private void doSpecialEffect(EventContext e)
        {
            // Each visible child is scaled by its distance from the horizontal centre of the
            // viewport. Example: with width 200 and a distance of 50, the scale is 1 + (1 -
            // 50/200) * 0.15 = 1.1125; centred gives 1.15; beyond one width it stays 1.
            float ScrollCenterX = List_LWDY.scrollPane.posX + (List_LWDY.viewWidth / 2);
            int cnt = List_LWDY.numChildren;
            for (int i = 0; i < cnt; i++)
            {
                GObject obj = List_LWDY.GetChildAt(i);

                float dist = System.Math.Abs(ScrollCenterX - obj.x - obj.width / 2);

                if (dist > obj.width)
                    obj.SetScale(1, 1); //A little trick: reset the scaling when an object is invisible, so we dont need to adjust the scaling of all objects at first.
                else
                {
                    float ss = (float)(1 + (1 - dist / obj.width) * 0.15);
                    obj.SetScale(ss, ss);
                }
            }
        }

        private void renderListItem(int index, GObject obj)
        {
            // Indices at or past the record count fall to the placeholder branch.
            if (jd["Data"].Count > index)
            {
                obj.asCom.GetChild("Text_Name").asTextField.text = jd["Data"].ValueAsArray()[index]["ShiCiName"].ValueAsString();
                // Shows the first two '$'-separated parts of Content joined with no separator; any
                // text after a second '$' is dropped.
                obj.asCom.GetChild("Text_Detail").asTextField.text = jd["Data"].ValueAsArray()[index]["Content"].ValueAsString().Split('$')[0] + jd["Data"].ValueAsArray()[index]["Content"].ValueAsString().Split('$')[1];
                if (jd["Data"].ValueAsArray()[index]["IsUpload"].ValueAsBoolean())
                {
                    obj.asCom.GetChild("Img_State").visible = true;
                }
                else
                {
                    obj.asCom.GetChild("Img_State").visible = false;
                }
                obj.asCom.GetChild("Kuang").visible = false;
                // Images are requested only after positioning, when Update refreshes the list.
                if (isSetPos)
                {
                    MyGLoader myGLoader = (MyGLoader)obj.asCom.GetChild("Loader_Img").asLoader;
                    UnityEngine.Debug.Log(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"].ValueAsArray()[index]["ZuId"] + "_1.png");
                    myGLoader.AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"].ValueAsArray()[index]["ZuId"] + "_1.png");

                }
                obj.asCom.GetChild("Text_Num").asTextField.text = index + 1 + "";
                // The "LW" + ZuId name is what OnClick uses both to recognise an entry and to
                // recover its ZuId.
                obj.asCom.name = "LW" + jd["Data"].ValueAsArray()[index]["ZuId"];
                // Removing before adding keeps a recycled item from collecting several click
                // handlers across renders.
                obj.asCom.onClick.Remove(OnClick);
                if (GlobalData.IsVIP)
                {
                    obj.asCom.GetChild("Img_Vip").visible = false;
                    obj.asCom.GetChild("Text_Tip").asTextField.text = "";
                }
                else
                {
                    obj.asCom.GetChild("Img_Vip").visible = true;
                    obj.asCom.GetChild("Text_Tip").asTextField.text = "";
                }
                obj.asCom.onClick.Add(OnClick);
            }
            else
            {
                obj.asCom.GetChild("Loader_ShiBg").asLoader.url = "";
                obj.asCom.GetChild("Text_ShiName").asTextField.text = "Null";
                // Items past the data count carry no ZuId.
                obj.asCom.name = "Null";
            }
            // Focus setup is rebuilt on each render once positioned, since the child order shifts
            // as items are recycled.
            if (isSetPos && IsTv)
            {
                RemoveAllFarme();
                AddTVFarme();
            }

        }
        private void OnClick(EventContext e)
        {
            var name = (e.sender as GObject).name;
            UnityEngine.Debug.Log(name);
            // Entry names start with "LW"; button names fall through to the switch below.
            if (name.Substring(0, 2) == "LW")
            {
                // Non-VIP users get the parental confirmation, whose confirm opens VIPUI and whose
                // cancel restores focus frames; the entry is not opened.
                if (!GlobalData.IsVIP)
                {
                    HideAllFarme();
                    JiaZhangQueRen jiaZhangQueRen = GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>();
                    jiaZhangQueRen.ConfirmAction = () =>
                    {
                        GlobalData.Instance.gameObject.AddComponent<VIPUI>();
                    };
                    jiaZhangQueRen.CanelAction = () =>
                    {
                        ShowAllFarme();
                    };
                    return;
                }
                // Strips everything but digits and dots, e.g. "LW12" gives 12.
                int num = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
                UnityEngine.Debug.Log("num:" + num);
                HideAllFarme();
                contentPane.visible = false;
                XmlCommand.GetZuWordInfo(num, loader);
                // Input stays disabled while the entry data loads; both the success and failure
                // callbacks re-enable it.
                GRoot.inst.touchable = false;
                loader.StartLoad(() =>
                {
                    HideAllFarme();
                    GRoot.inst.touchable = true;
                    contentPane.visible = false;
                    // LWDYUI reads its data from these static fields, so they are set before the
                    // component is added.
                    LWDYUI.jd = JsonMapper.ToObject(loader.GetString("GetZuWordInfo"));
                    LWDYUI.zuid = num;
                    GlobalData.Instance.gameObject.AddComponent<LWDYUI>();
                }, () =>
                {
                    Dispose(false);
                    GRoot.inst.touchable = true;
                }, false, false);
            }

            switch (name)
            {
                case "Btn_Return":
                    Dispose();
                    break;
                case "Btn_MyWork":
                    PlayClickSound();
                    HideAllFarme();
                    contentPane.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<MYLWDYWork>();
                    break;
            }


        }
        public override void Update()
        {
            base.Update();
            try
            {
                // Before ShowUI assigns List_LWDY this access throws, and the empty catch swallows
                // it until the list exists.
                if (List_LWDY.numChildren > 0 && !isSetPos)
                {
                    // Brings index 1 into view and then steps left three times before marking the
                    // list as positioned.
                    List_LWDY.ScrollToView(1);
                    List_LWDY.scrollPane.ScrollLeft();
                    List_LWDY.scrollPane.ScrollLeft();
                    List_LWDY.scrollPane.ScrollLeft();
                    isSetPos = true;
                    // Re-renders every item now that isSetPos is true, so images load and TV focus
                    // is attached.
                    List_LWDY.RefreshVirtualList();
                }
            }
            catch { }
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Restores MainUI's focus frames, visibility and background audio, which were left off
            // while this UI was open.
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
        }

    }
}
