/*
 * Shows one group's works (zuid) from the server, 12 per page, with tabs that change the query
 * type. Start queues the GetZuWorks request on the shared loader along with the UI package, and
 * ShowUI binds the widgets before Init reads the reply. Each page or tab change queues GetZuWorks
 * again on the same loader with Init as the callback, so Init rebuilds the pooled list and
 * re-registers the TV focus frames. Clicking a row hides this screen and opens another component,
 * passing the chosen item through static fields. OnDestroy brings the LWDYUI screen back.
 */
using FairyGUI;
using System.Collections;
using System.Text.RegularExpressions;

namespace dorronor
{
    /// <summary>
    /// zuid is read by the first request in Start, and BTName by ShowUI, so a caller has to set
    /// both before Start runs.
    /// </summary>
    public class OtherLWDYWork : FGUI
    {
        private GList List_Works;
        private GButton Btn_Last, Btn_Next;
        /// <summary>
        /// CurrentPage is 1-based; after Init, totalPage is at least 1.
        /// </summary>
        private int totalPage, CurrentPage = 1;
        public int zuid;
        private GTextField Text_ZPCount, Text_Page, Text_Introduce;
        /// <summary>
        /// The tabs set this to 0, 1 or 2, and every GetZuWorks call passes it unchanged.
        /// </summary>
        private int currentType;//查询的类型（为空时等于0）（1,新上传的作品）
        /// <summary>
        /// Holds the last parsed reply. OnClick indexes its items by the number in a row's name, so
        /// it has to match the rows Init built from it.
        /// </summary>
        private LitJson.JsonData jd;
        /// <summary>
        /// SelectBtn is the active tab. It is kept selected and untouchable, so clicking it again
        /// does nothing.
        /// </summary>
        private GButton SelectBtn, Btn_PaiHang;
        public string BTName;
        /// <summary>
        /// Set per tab but copied into Text_Introduce only by Init, so the text changes once the
        /// new page has loaded.
        /// </summary>
        private string introduceText;
        public void Start()
        {
            // The data request is queued before the UI package, so one StartLoad covers both and
            // Init can read GetZuWorks from the loader straight away.
            XmlCommand.GetZuWorks(CurrentPage, zuid, 0, loader);
            if (IsWeb)
            {
                // Web builds fetch the package as an asset bundle, which has to be read back by
                // the same URL it was queued under.
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "otherlwdywork.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "otherlwdywork.unity3d"));
                    ShowUI();
                }, () => { Dispose(false); });
            }
            else
            {
                // Other builds add the package from local resources; a failed load disposes the
                // screen in both branches.
                AddGuiResByLocal("otherlwdywork");
                loader.StartLoad(ShowUI, () => { Dispose(false); });
            }
        }

        private void ShowUI()
        {
            // Adds the package to the screen; the GetChild lookups below all read contentPane,
            // which this sets up.
            AddGuiToScreen("OtherLWDYWork", "OtherLWDYWork");
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            Btn_PaiHang = contentPane.GetChild("Btn_PaiHang").asButton;
            // Btn_PaiHang starts as the active tab, matching the type 0 that Start requested.
            SelectBtn = Btn_PaiHang;
            SelectBtn.selected = true;
            SelectBtn.touchable = false;
            Btn_PaiHang.onClick.Add(OnClick);
            contentPane.GetChild("Btn_NewPost").onClick.Add(OnClick);
            contentPane.GetChild("Btn_LingDuYuan").onClick.Add(OnClick);
            contentPane.GetChild("Btn_LingDuBiaoZhun").onClick.Add(OnClick);
            Btn_Last = contentPane.GetChild("Btn_Last").asButton;
            Btn_Next = contentPane.GetChild("Btn_Next").asButton;
            Text_ZPCount = contentPane.GetChild("Text_ZPCount").asTextField;
            Text_Page = contentPane.GetChild("Text_Page").asTextField;
            Text_Introduce = contentPane.GetChild("Text_Introduce").asTextField;
            Btn_Last.onClick.Add(OnClick);
            Btn_Next.onClick.Add(OnClick);
            // Start is always page 1, so Last begins hidden. Init only manages Next; Last is
            // changed only by the page and tab buttons.
            Btn_Last.visible = false;
            List_Works = contentPane.GetChild("List_Works").asList;
            // The number of works is shown in Text_ZPCount, so this text holds only the message
            // and the BTName title.
            introduceText = "位同学上传了《" + BTName + "》，加油！";
            // Init runs here for the first page and later as the loader callback for each new
            // request.
            Init();
        }

        private void Init()
        {
            jd = LitJson.JsonMapper.ToObject(loader.GetString("GetZuWorks"));
            // Float division keeps the rounding up: a total of 25 gives 25/12f ≈ 2.08, so 3 pages,
            // where 25/12 would give 2. A total of 0 gives 0 pages, which becomes 1 below so the
            // label reads 1/1.
            totalPage = (int)UnityEngine.Mathf.Ceil(jd["Data"]["total"].ValueAsInt()/12f);
            if (totalPage == 0)
            {
                totalPage = 1;
            }
            Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString();
            if (CurrentPage >= totalPage)
            {
                Btn_Next.visible = false;
            }
            else
            {
                Btn_Next.visible = true;
            }
            Text_Page.text = CurrentPage + "/" + totalPage;

            // Rows go back to the pool and AddItemFromPool may hand back a used one, so the fields
            // below are set again for each item.
            List_Works.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"]["item"].Count; i++)
            {
                GComponent com = List_Works.AddItemFromPool().asCom;
                // The real face is shown when IsFace is 2 or more, or when it is 1 and the work
                // belongs to the current user. For example, IsFace 1 on another user's work falls
                // through to default.png.
                if (jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2 || (jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1 && GlobalData.Uid == jd["Data"]["item"].ValueAsArray()[i]["UserId"].ValueAsString()))
                {
                    ((com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(jd["Data"]["item"].ValueAsArray()[i]["Face"].ValueAsString(),false);
                }
                else
                {
                    ((com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(GlobalData.LibRemote + "default.png",false);
                }
                com.GetChild("Text_AgeAndName").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["NickName"].ValueAsString();
                // An empty or missing City shows a fixed placeholder instead.
                if (!string.IsNullOrEmpty(jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString()))
                {
                    com.GetChild("Text_City").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString();
                }
                else
                {
                    com.GetChild("Text_City").asTextField.text = "未填写城市";
                }
                // Img_LingDu is set only when the item has an IsLingDu field.
                if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"] != null)
                {
                    if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"].ValueAsBoolean())//領讀作品
                    {
                        com.GetChild("Img_LingDu").visible = true;
                    }
                    else
                    {
                        com.GetChild("Img_LingDu").visible = false;
                    }
                }
                // "ZP" + i records the item's position in jd; OnClick parses it back to find the
                // item.
                com.name = "ZP" + i;
                com.onClick.Add(OnClick);
            }
            Text_Introduce.text = introduceText;
            StartCoroutine(AddTVFarme());
        }

        /// <summary>
        /// Clears every focus frame, waits for the end of the frame, then registers each list row
        /// followed by the fixed buttons.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            RemoveAllFarme();
            yield return new UnityEngine.WaitForEndOfFrame();
            for (int i = 0; i < List_Works.numChildren; i++)
            {
                AddFarme(List_Works.GetChildAt(i));
            }
            AddFarme(contentPane.GetChild("Btn_PaiHang"));
            AddFarme(contentPane.GetChild("Btn_NewPost"));
            AddFarme(contentPane.GetChild("Btn_LingDuYuan"));
            AddFarme(contentPane.GetChild("Btn_LingDuBiaoZhun"));
            AddFarme(contentPane.GetChild("Btn_Return"));
            AddFarme(contentPane.GetChild("Btn_Last"));
            AddFarme(contentPane.GetChild("Btn_Next"));
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// One handler serves all buttons and rows, telling them apart by the sender's name.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            UnityEngine.Debug.Log(name);

            // Rows are named "ZP"+index; every button name here has at least two characters, which
            // Substring(0, 2) needs.
            if (name.Substring(0, 2) == "ZP")
            {
                // Removes everything but digits and dots: "ZP7" becomes "7", so index is 7.
                int index = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
                UnityEngine.Debug.Log("Uid:"+ jd["Data"]["item"].ValueAsArray()[index]["UserId"].ValueAsString());
                int temp = jd["Data"]["item"].ValueAsArray()[index]["UserId"].ValueAsInt();
                // UserId is read as an int and turned back into a string to compare with
                // GlobalData.Uid. Another user's work opens OtherWorkTwo and the user's own opens
                // MyWorkTwo, each with Type 5 and the item set before AddComponent.
                if (temp.ToString() != GlobalData.Uid)//他人作品
                {
                    OtherWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[index];
                    OtherWorkTwo.Type = 5;
                    GlobalData.Instance.gameObject.AddComponent<OtherWorkTwo>();
                    HideAllFarme();
                    contentPane.visible = false;
                }
                else//本人作品
                {
                    MyWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[index];
                    MyWorkTwo.Type = 5;
                    GlobalData.Instance.gameObject.AddComponent<MyWorkTwo>();
                    HideAllFarme();
                    contentPane.visible = false;
                }
                return;
            }
            switch (name)
            {
                #region 功能按钮
                case "Btn_Last":
                    PlayClickSound();
                    // The page label and arrows change right away, before the reply comes in; Init
                    // then checks Next again against the new totalPage.
                    CurrentPage--;
                    Text_Page.text = CurrentPage + "/" + totalPage;
                    if (CurrentPage == 1)
                    {
                        Btn_Last.visible = false;
                    }
                    Btn_Next.visible = true;
                    // Passing currentType keeps the current tab while paging, and a failed load
                    // disposes the screen.
                    XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => { Dispose(false); });
                    break;
                case "Btn_Next":
                    PlayClickSound();
                    CurrentPage++;
                    Text_Page.text = CurrentPage + "/" + totalPage;
                    // Going forward from page 2 of 3 reaches 3, which is not less than totalPage,
                    // so Next is hidden.
                    if (CurrentPage >= totalPage)
                    {
                        Btn_Next.visible = false;
                    }
                    Btn_Last.visible = true;
                    XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => { Dispose(false); });
                    break;
                case "Btn_Return":
                    // Return disposes the screen without the click sound.
                    Dispose(false);
                    break;

                // Switching tabs returns to page 1, so the new type is fetched from its first
                // page.
                case "Btn_PaiHang":
                    PlayClickSound();
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = e.sender as GButton;
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    currentType = 0;
                    CurrentPage = 1;
                    Btn_Last.visible = false;
                    introduceText = "位同学上传了《" + BTName + "》，加油！";
                    XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => { Dispose(false); });
                    break;
                case "Btn_NewPost":
                    PlayClickSound();
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = e.sender as GButton;
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    currentType = 1;
                    CurrentPage = 1;
                    Btn_Last.visible = false;
                    introduceText = "位同学上传了《" + BTName + "》，加油！";
                    XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => { Dispose(false); });
                    break;
                // Type 2 is the only tab with a different introduce text.
                case "Btn_LingDuYuan":
                    PlayClickSound();
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = e.sender as GButton;
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    currentType = 2;
                    CurrentPage = 1;
                    Btn_Last.visible = false;
                    introduceText = "位同学的《" + BTName + "》被评为领读作品！";
                    XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => { Dispose(false); });
                    break;
                // Only the focus frames are hidden here; unlike a row click, the pane stays
                // visible while LingDuBiaoZhun is added.
                case "Btn_LingDuBiaoZhun":
                    PlayClickSound();
                    HideAllFarme();
                    GlobalData.Instance.gameObject.AddComponent<LingDuBiaoZhun>();
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// Public entry that reloads the current page and tab without changing either of them.
        /// </summary>
        public void RefreshState()
        {
            XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
            loader.StartLoad(Init, () => { Dispose(false); });
        }

        /// <summary>
        /// Uses the LWDYUI component without a null check, so it has to be on the GlobalData
        /// object. Its coroutines are stopped before LingDu restarts, which leaves it running
        /// alone, and isFollow is cleared.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            LWDYUI a = GlobalData.Instance.GetComponent<LWDYUI>();
            a.ShowAllFarme();
            a.StopAllCoroutines();
            a.isFollow = false;
            a.StartCoroutine(a.LingDu());
            a.contentPane.visible = true;
        }
    }
}
