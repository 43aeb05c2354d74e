/*
 * Shows the works of one group (zuid) for the title TSName, with three tabs and 12 works per page.
 * Each server request asks for one block (PostPage), and Init treats a block as holding five
 * display pages. Init takes the 12 items of the current display page out of the block, and the
 * page buttons fetch a new block only when CurrentPage crosses into another group of five.
 * Otherwise they rerun Init on the data already loaded. Clicking a row opens the work as another
 * user's or the user's own. Destroying the component hands control back to the TangShi component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using System.Text.RegularExpressions;
using LitJson;
using System;

namespace dorronor
{
    public class OtherTSWork : FGUI
    {
        GList List_Works;
        GButton Btn_Last, Btn_Next;
        /// <summary>
        /// PostPage is the block sent to the server and covers display pages 5×(PostPage−1)+1
        /// through 5×PostPage. For example, CurrentPage 7 lies in PostPage 2.
        /// </summary>
        int CurrentPage = 1, totalPage, PostPage = 1;
        public int zuid;
        GTextField Text_ZPCount;
        GTextField Text_Page;
        GTextField Text_Introduce;
        /// <summary>
        /// Tab value sent to GetZuWorks: 0 for Btn_PaiHang, 1 for Btn_NewPost, 2 for Btn_LingDu.
        /// </summary>
        int currentType;
        JsonData jd;
        GButton SelectBtn;
        GButton Btn_PaiHang;

        public string TSName;
        string introduceText;
        // Use this for initialization
        public void Start()
        {
            // The first block of tab 0 is requested before StartLoad, so Init can read it under
            // GetZuWorks once ShowUI runs.
            XmlCommand.GetZuWorks(PostPage, zuid, 0, loader);
            if (IsWeb == false)
            {
                AddGuiResByLocal("othertswork");
                // No failure callback is passed here, unlike the paging and tab loads, which
                // dispose on failure.
                loader.StartLoad(ShowUI, null, true, false);
            }
            else
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "othertswork.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "othertswork.unity3d"));
                    ShowUI();
                }, null, true, false);
            }
        }

        void ShowUI()
        {
            AddGuiToScreen("OtherTSWork", "OtherTSWork");
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            Btn_PaiHang = contentPane.GetChild("Btn_PaiHang").asButton;
            // The ranking tab starts selected, which matches type 0 in Start.
            SelectBtn = Btn_PaiHang;
            SelectBtn.selected = true;
            SelectBtn.touchable = false;
            Btn_PaiHang.onClick.Add(OnClick);
            contentPane.GetChild("Btn_NewPost").onClick.Add(OnClick);
            contentPane.GetChild("Btn_LingDu").onClick.Add(OnClick);
            contentPane.GetChild("Btn_LingDuBiaoZhun").onClick.Add(OnClick);
            Btn_Last = contentPane.GetChild("Btn_Last").asButton;
            Btn_Next = contentPane.GetChild("Btn_Next").asButton;
            Text_ZPCount = contentPane.GetChild("Text_ZPCount").asTextField;
            Text_Page = contentPane.GetChild("Text_Page").asTextField;
            Text_Introduce = contentPane.GetChild("Text_Introduce").asTextField;
            Btn_Last.onClick.Add(OnClick);
            Btn_Next.onClick.Add(OnClick);

            List_Works = contentPane.GetChild("List_Works").asList;
            introduceText = "位同学上传了《" + TSName + "》，加油！";
            Init();
        }

        /// <summary>
        /// Init calls RemoveAllFarme before starting this coroutine. Waiting for the end of the
        /// frame lets the rows built in Init exist before frames are added to them and to the
        /// buttons.
        /// </summary>
        IEnumerator AddTVFarmeWork()
        {
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_Works.numChildren; i++)
            {
                AddFarme(List_Works.GetChildAt(i), true, 0);
            }
            AddFarme(contentPane.GetChild("Btn_NewPost"), false);
            AddFarme(contentPane.GetChild("Btn_LingDu"), false);
            AddFarme(Btn_PaiHang, false);
            AddFarme(contentPane.GetChild("Btn_LingDuBiaoZhun"), false);
            AddFarme(contentPane.GetChild("Btn_Return"), false);
            AddFarme(contentPane.GetChild("Btn_Next"), false);
            AddFarme(contentPane.GetChild("Btn_Last"), false);

        }

        void Init()
        {
            // If the loader holds no new GetZuWorks string, the previously parsed jd is kept.
            // Paging inside one block starts a load without a new request and relies on that
            // earlier data.
            if (loader.GetString("GetZuWorks") != null)
            {
                jd = JsonMapper.ToObject(loader.GetString("GetZuWorks", true));
            }

            // The total covers all works, not only those in the block, so 61 works give
            // ceil(61/12f) = 6 pages. A total of 0 is shown as one page.
            totalPage = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt() / 12f);
            if (totalPage == 0)
            {
                totalPage = 1;
            }
            Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString();
            // With one page both buttons hide. On the last page only Btn_Last shows. Otherwise
            // Btn_Next shows, and Btn_Last shows from page 2 on.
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
            int index = -1;
            // With an empty item array no rows are built, and only the count, the label and the
            // intro are updated.
            if (jd["Data"]["item"].Count != 0)
            {
                // The start is the page's offset inside the block times 12. For CurrentPage 7 and
                // PostPage 2 that is (7−1−5)×12 = 12, so items 12 to 23 are read.
                for (int i = (CurrentPage - 1 - (PostPage - 1) * 5) * 12; i < ((CurrentPage - 1 - (PostPage - 1) * 5) * 12) + 12; i++)
                {
                    index++;
                    GComponent obj = null;
                    // When the block has fewer items than the slice needs, reading past the end
                    // throws. The catch then removes the half-built row, so the last page shows
                    // only the works that exist.
                    try
                    {
                        obj = List_Works.AddItemFromPool().asCom;
                        (obj.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader).texture = null;
                        // IsFace of 2 or more shows the picture to anyone, 1 only to the owner
                        // (UserId equal to GlobalData.Uid), and any other value uses the default
                        // image.
                        if (jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2 || (jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1 && GlobalData.Uid == jd["Data"]["item"].ValueAsArray()[i]["UserId"].ValueAsString()))
                        {
                            (obj.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"]["item"].ValueAsArray()[i]["Face"].ValueAsString());
                        }
                        else
                        {
                            (obj.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "default.png");
                        }
                        if (jd["Data"]["item"].ValueAsArray()[i]["Birthday"] != null)
                        {
                            int year = System.DateTime.Now.Year;
                            int birthYear = int.Parse(jd["Data"]["item"].ValueAsArray()[i]["Birthday"].ValueAsString().Substring(0, 4));
                        }
                        obj.GetChild("Text_AgeAndName").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["NickName"].ValueAsString();
                        // A null or empty city gets a fixed placeholder.
                        if (!string.IsNullOrEmpty(jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString()))
                        {
                            obj.GetChild("Text_City").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString();
                        }
                        else
                        {
                            obj.GetChild("Text_City").asTextField.text = "未填写城市";
                        }
                        // The marker is set only when the IsLingDu key is present.
                        if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"] != null)
                        {
                            if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"].ValueAsBoolean())
                            {
                                obj.GetChild("Img_LingDu").visible = true;
                            }
                            else
                            {
                                obj.GetChild("Img_LingDu").visible = false;
                            }
                        }

                        Debug.Log(index);
                        // The offset plus index equals i, the absolute position in the block's
                        // item array. For example, the first row of page 7 is named ZP12, which is
                        // the index OnClick later reads from jd.
                        obj.name = "ZP" + ((CurrentPage - 1 - (PostPage - 1) * 5) * 12 + index);
                        obj.onClick.Add(OnClick);
                    }
                    catch
                    {
                        if (obj != null)
                        {
                            List_Works.RemoveChild(obj);
                        }
                    }
                }
            }
            Text_Introduce.text = introduceText;
            RemoveAllFarme();
            StartCoroutine(AddTVFarmeWork());

        }


        void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            if (name.Substring(0, 2) == "ZP")
            {
                // Digits are kept from the name, so ZP12 yields 12, an index into the current
                // block's items.
                int index = int.Parse(Regex.Replace(name, @"[^0-9.]+", ""));
                int uid = jd["Data"]["item"].ValueAsArray()[index]["UserId"].ValueAsInt();
                if (uid.ToString() != GlobalData.Uid)
                {
                    // ZPObj is assigned on the new instance right after AddComponent returns.
                    GlobalData.Instance.gameObject.AddComponent<OtherWork>().ZPObj = jd["Data"]["item"].ValueAsArray()[index];
                    HideAllFarme();
                    // The pane is hidden, not disposed, so RefreshState can reload this screen
                    // later.
                    contentPane.visible = false;
                }
                else
                {
                    GlobalData.Instance.gameObject.AddComponent<MyWork>().ZPObj = jd["Data"]["item"].ValueAsArray()[index];
                    HideAllFarme();
                    contentPane.visible = false;
                }
            }
            switch (name)
            {
                case "Btn_Last":
                    PlayClickSound();
                    CurrentPage--;
                    // Going back from page 6 to 5 leaves block 2. 5 % 5 is 0, so PostPage becomes
                    // ceil(5/5f) = 1 and block 1 is fetched again.
                    if (CurrentPage % 5 == 0)
                    {
                        PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
                        XmlCommand.GetZuWorks(PostPage, zuid, currentType, loader);
                    }
                    // Init runs through the loader even when no request was queued, and it then
                    // reuses jd.
                    loader.StartLoad(Init, () => Dispose(false));
                    break;
                case "Btn_Next":
                    PlayClickSound();
                    CurrentPage++;
                    // Going from page 5 to 6 enters a new block. 6 % 5 is 1, so PostPage becomes
                    // ceil(6/5f) = 2.
                    if (CurrentPage % 5 == 1)
                    {
                        PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
                        XmlCommand.GetZuWorks(PostPage, zuid, currentType, loader);
                    }

                    loader.StartLoad(Init, () => Dispose(false));
                    break;
                case "Btn_Return":
                    Dispose(false);
                    break;
                case "Btn_PaiHang":
                    // A tab change restarts at the first block and the first page, so the slice
                    // offset in Init is 0.
                    PostPage = 1;
                    CurrentPage = 1;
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
                    introduceText = "位同学上传了《" + TSName + "》，加油！";
                    XmlCommand.GetZuWorks(PostPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => Dispose(false));
                    break;
                case "Btn_NewPost":
                    PostPage = 1;
                    CurrentPage = 1;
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
                    introduceText = "位同学上传了《" + TSName + "》，加油！";
                    XmlCommand.GetZuWorks(PostPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => Dispose(false));
                    break;
                case "Btn_LingDu":
                    PostPage = 1;
                    CurrentPage = 1;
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
                    // Only this tab uses a different sentence for the intro text.
                    introduceText = "位同学的《" + TSName + "》被评为了领读作品！";
                    XmlCommand.GetZuWorks(PostPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => Dispose(false));
                    break;
                case "Btn_LingDuBiaoZhun":
                    PlayClickSound();
                    // The standard screen opens on top, with only the frames hidden.
                    HideAllFarme();
                    GlobalData.Instance.gameObject.AddComponent<LingDuBiaoZhun>();
                    break;
            }
        }

        /// <summary>
        /// Fetches the current block again while CurrentPage stays, so Init shows the same page
        /// with fresh data.
        /// </summary>
        public void RefreshState()
        {
            XmlCommand.GetZuWorks(PostPage, zuid, currentType, loader);
            loader.StartLoad(Init, () => Dispose(false));
        }

        public override void Update()
        {
            base.Update();
        }



        /// <summary>
        /// Gives control back to TangShi by restarting its TangShiLingDu coroutine, showing its
        /// frames and making its pane visible. TangShi must be on GlobalData.Instance.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            TangShi tangShi = GlobalData.Instance.GetComponent<TangShi>();
            tangShi.StartCoroutine(tangShi.TangShiLingDu());
            tangShi.ShowAllFarme();
            tangShi.contentPane.visible = true;
        }
    }
}
