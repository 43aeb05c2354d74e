/*
 * Shows one group's uploaded works in pages of 12, with tab buttons that pick the list kind (0, 1
 * or 2) sent to GetZuWorks. Each server request returns a batch that covers five display pages.
 * CurrentPage counts display pages and PostPage counts batches, and Init slices the current batch
 * to fill the list. A work item opens OtherWorkTwo or MyWorkTwo, depending on whether it belongs
 * to the signed-in user. Closing the view restarts the ErGeUI reading coroutine and shows that
 * panel again.
 */
using FairyGUI;
using LitJson;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;


namespace dorronor
{
    public class OtherErGeWork : FGUI
    {
        GList List_Works;
        GButton Btn_Last, Btn_Next;
        /// <summary>
        /// The number of display pages, from the total count divided by 12 and rounded up. It is at
        /// least 1.
        /// </summary>
        int totalPage;
        /// <summary>
        /// The group id sent with every GetZuWorks request.
        /// </summary>
        public int zuid;
        GTextField Text_ZPCount, Text_Page, Text_Introduce;
        /// <summary>
        /// The list kind of the selected tab: 0 for Btn_PaiHang, 1 for Btn_NewPost, 2 for
        /// Btn_LingDuYuan.
        /// </summary>
        int currentType;
        JsonData jd;

        /// <summary>
        /// The tab that is currently selected. It is made untouchable so the same tab cannot be
        /// clicked again.
        /// </summary>
        GButton SelectBtn;
        GButton Btn_PaiHang;
        /// <summary>
        /// The display page, counted from 1.
        /// </summary>
        int CurrentPage = 1;
        /// <summary>
        /// The server batch, counted from 1. Batch n covers display pages 5n-4 to 5n.
        /// </summary>
        int PostPage = 1;
        /// <summary>
        /// The work title inserted into the intro sentence.
        /// </summary>
        public string BTName;
        string introduceText;

        public void Start()
        {
            // The first batch of kind 0 is queued before StartLoad, which is why Btn_PaiHang
            // starts out selected in ShowUI.
            XmlCommand.GetZuWorks(PostPage, zuid, 0, loader);
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "otherwrokerge.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "otherwrokerge.unity3d"));
                    ShowUI();
                }, () => { Dispose(false); }, true, false);
            }
            else
            {
                AddGuiResByLocal("otherwrokerge");
                loader.StartLoad(ShowUI, () => { Dispose(false); }, true, false);
            }
        }

        private void ShowUI()
        {
            AddGuiToScreen("OtherWrokErGe", "OtherWrokErGe");
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            Btn_PaiHang = contentPane.GetChild("Btn_PaiHang").asButton;
            SelectBtn = Btn_PaiHang;
            // The starting tab is marked selected and locked to match the kind 0 request made in
            // Start.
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
            // Page 1 has no previous page, so the back button starts hidden.
            Btn_Last.visible = false;
            List_Works = contentPane.GetChild("List_Works").asList;
            introduceText = "位同学上传了《" + BTName + "》，加油！";
            Init();
        }

        /// <summary>
        /// Rebuilds the pager and the work list from jd and CurrentPage. It runs after every load,
        /// including loads that fetch nothing new.
        /// </summary>
        private void Init()
        {
            // jd is replaced only when a fresh GetZuWorks reply exists. Otherwise the batch
            // already held in jd is sliced again, which is how paging inside one batch works
            // without a request.
            if (loader.GetString("GetZuWorks", false) != null)
            {
                jd = JsonMapper.ToObject(loader.GetString("GetZuWorks", true));
            }
                // For example, a total of 25 gives 25 / 12 = 2.08, which rounds up to 3 pages. A
                // total of 0 gives 0 pages, which is then raised to 1.
                totalPage = (int)Mathf.Ceil((float)jd["Data"]["total"].ValueAsInt() / 12);
                if (totalPage == 0)
                {
                    totalPage = 1;
                }
                Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString();
                // With one page, neither pager button shows. On the last page, only back shows.
                // Otherwise next shows, and back shows from page 2 on.
                if (totalPage == 1)
                {
                    Btn_Next.visible = false;
                    Btn_Last.visible = false;
                }
                else if (CurrentPage >= totalPage)
                {
                    Btn_Next.visible = false;
                    Btn_Last.visible = true;
                }
                else
                {
                    Btn_Next.visible = true;
                    if (CurrentPage >= 2)
                    {
                        Btn_Last.visible = true;
                    }
                    else
                    {
                        Btn_Last.visible = false;
                    }
                }
                Text_Page.text = CurrentPage + "/" + totalPage;
                List_Works.RemoveChildrenToPool();
                int j = -1;
                if (jd["Data"]["item"].Count != 0)
                {

                    // The slice starts at 12 × (CurrentPage − 1 − 5 × (PostPage − 1)), the page's
                    // offset inside the current batch. For example, CurrentPage 7 in PostPage 2
                    // gives 12 × (6 − 5) = 12, so the loop reads items 12 to 23.
                    for (int i = 12 * (CurrentPage - 1 - (PostPage - 1) * 5); i < 12 * (CurrentPage - 1 - (PostPage - 1) * 5) + 12; i++)
                    {
                        j++;
                        GComponent commonItem = null;
                        try
                        {
                            commonItem = List_Works.AddItemFromPool().asCom;
                            commonItem.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader.texture = null;
                            // The real face is shown when IsFace is 2 or more. When IsFace is 1,
                            // it is shown only if the work belongs to the signed-in user. Every
                            // other case uses the default picture.
                            if (jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2 || (jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1 && GlobalData.Uid == jd["Data"]["item"].ValueAsArray()[i]["UserId"].ValueAsString()))
                            {
                                (commonItem.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"]["item"].ValueAsArray()[i]["Face"].ValueAsString());
                            }
                            else
                            {
                                (commonItem.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "default.png");
                            }
                            if (jd["Data"]["item"].ValueAsArray()[i]["Birthday"] != null)
                            {
                                int year = int.Parse(jd["Data"]["item"].ValueAsArray()[i]["Birthday"].ValueAsString().Substring(0, 4));

                            }
                            commonItem.GetChild("Text_AgeAndName").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["NickName"].ValueAsString();
                            if (!string.IsNullOrEmpty(jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString()))
                            {
                                commonItem.GetChild("Text_City").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString();
                            }
                            else
                            {
                                // An empty city shows a fixed placeholder text.
                                commonItem.GetChild("Text_City").asTextField.text = "未填写城市";
                            }
                            // When IsLingDu is missing, the Img_LingDu visibility left on the
                            // pooled item is kept unchanged.
                            if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"] != null)
                            {
                                if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"].ValueAsBoolean())
                                {
                                    commonItem.GetChild("Img_LingDu").visible = true;
                                }
                                else
                                {
                                    commonItem.GetChild("Img_LingDu").visible = false;
                                }
                            }
                            Debug.Log(j);
                            // The name holds the item's index inside the current batch, so OnClick
                            // can index jd directly. For example, batch offset 12 with j 3 gives
                            // "ZP15".
                            commonItem.name = "ZP" + (12 * (CurrentPage - 1 - (PostPage - 1) * 5) + j);
                            commonItem.onClick.Add(OnClick);
                        }
                        catch
                        {
                            // Any exception while filling a slot removes that slot. This is how
                            // the item past the end of a short final page drops out; for example,
                            // with 25 items, page 3 keeps only index 24.
                            if (commonItem != null)
                            {
                                List_Works.RemoveChild(commonItem);
                            }
                        }
                    }

                }
            
            Text_Introduce.text = introduceText;
            RemoveAllFarme();
            // Frames are rebuilt in a coroutine because the new list items need a frame to lay out
            // first.
            StartCoroutine(AddTVFarme());
        }


        IEnumerator AddTVFarme()
        {
            RemoveAllFarme();
            // Waiting for the end of the frame lets the rebuilt list items settle before frames
            // are attached to them.
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_Works.numChildren; i++)
            {
                AddFarme(List_Works.GetChildAt(i), true);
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

        void OnClick(EventContext e)
        {
            string btnName = (e.sender as GObject).name;
            Debug.Log(btnName);
            if (btnName.Substring(0, 2) == "ZP")
            {
                // The index inside the current batch is recovered from the item name, for example
                // "ZP15" gives 15.
                int i = int.Parse(Regex.Replace(btnName, @"[^0-9.]+", ""));
                Debug.Log("Uid:" + jd["Data"]["item"].ValueAsArray()[i]["UserId"].ValueAsString());
                int id = jd["Data"]["item"].ValueAsArray()[i]["UserId"].ValueAsInt();
                // The work's owner id is compared as text with the signed-in user. Your own works
                // open MyWorkTwo and others open OtherWorkTwo, both through static fields that are
                // set before the component is added.
                if (id.ToString() != GlobalData.Uid)
                {
                    OtherWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[i];
                    OtherWorkTwo.Type = 1;
                    GlobalData.Instance.gameObject.AddComponent<OtherWorkTwo>();
                    HideAllFarme();
                    // This view is only hidden, not disposed, so it stays alive under the opened
                    // work view.
                    contentPane.visible = false;
                }
                else
                {
                    
                    MyWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[i];
                    MyWorkTwo.Type = 1;
                    GlobalData.Instance.gameObject.AddComponent<MyWorkTwo>();
                    HideAllFarme();
                    contentPane.visible = false;
                }
                
                
            }
            switch (btnName)
            {
                case "Btn_Last":
                    PlayClickSound();
                    CurrentPage--;
                    // Moving back onto a page that is a multiple of 5 crosses into the previous
                    // batch. For example, going from page 6 to 5 gives PostPage ceil(5 / 5) = 1
                    // and a new request. Other moves load nothing and reuse jd.
                    if (CurrentPage % 5 == 0)
                    {
                        PostPage = (int)Mathf.Ceil(CurrentPage / 5.0f);
                        XmlCommand.GetZuWorks(PostPage, zuid, currentType, loader);
                    }
                    // StartLoad runs even with nothing queued, so Init is called in both cases.
                    loader.StartLoad(Init, () => { Dispose(false); });
                    break;
                case "Btn_Next":
                    PlayClickSound();
                    CurrentPage++;
                    // Moving forward onto a page where CurrentPage % 5 == 1 starts a new batch.
                    // For example, going from page 5 to 6 gives PostPage ceil(6 / 5) = 2.
                    if (CurrentPage % 5 == 1)
                    {
                        PostPage = (int)Mathf.Ceil(CurrentPage / 5.0f);
                        XmlCommand.GetZuWorks(PostPage, zuid, currentType, loader);
                    }
                    loader.StartLoad(Init, () => { Dispose(false); });
                    break;
                case "Btn_Return":
                    Dispose(false);
                    break;
                case "Btn_PaiHang":
                    PlayClickSound();
                    // Switching tabs unlocks the old tab, locks the clicked one, and restarts at
                    // page 1 of batch 1 for the new kind.
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = e.sender as GButton;
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    CurrentPage = 1;
                    currentType = 0;
                    PostPage = 1;
                    introduceText = "位同学上传了《" + BTName + "》，加油！";
                    XmlCommand.GetZuWorks(PostPage, zuid, currentType, loader);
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
                    CurrentPage = 1;
                    currentType = 1;
                    PostPage = 1;
                    introduceText = "位同学上传了《" + BTName + "》，加油！";
                    XmlCommand.GetZuWorks(PostPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => { Dispose(false); });
                    break;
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
                    CurrentPage = 1;
                    currentType = 2;
                    PostPage = 1;
                    introduceText = "位同学的《" + BTName + "》被评为领读作品！";
                    XmlCommand.GetZuWorks(PostPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => { Dispose(false); });
                    break;
                case "Btn_LingDuBiaoZhun":
                    PlayClickSound();
                    // This opens the standard view on top. This view stays visible and only loses
                    // its TV frames.
                    HideAllFarme();
                    GlobalData.Instance.gameObject.AddComponent<LingDuBiaoZhun>();
                    break;
            }

        }

        /// <summary>
        /// Re-requests the current batch with the current kind and reruns Init. CurrentPage is left
        /// as it was.
        /// </summary>
        public void RefreshState()
        {
            XmlCommand.GetZuWorks(PostPage, zuid, currentType, loader);
            loader.StartLoad(Init, () => { Dispose(false); });
        }


        /// <summary>
        /// Hands control back to ErGeUI. Its coroutines are stopped before LingDu is started again,
        /// so only one LingDu runs afterwards.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            var erGeUI = GlobalData.Instance.GetComponent<ErGeUI>();
            erGeUI.ShowAllFarme();
            erGeUI.StopAllCoroutines();
            erGeUI.isFollow = false;
            erGeUI.StartCoroutine(erGeUI.LingDu());
            erGeUI.contentPane.visible = true;

        }
    }

}
