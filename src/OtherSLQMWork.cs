/*
 * Shows a paged list of works for one group (zuid) and lets the user switch between three tabs,
 * turn pages and open a single work. Start queues the works request before loading the UI package,
 * either from local resources or as an asset bundle. When loading ends, ShowUI wires the controls
 * and calls Init, which reads the response from the same loader. Each tab or page click sends a
 * new request with CurrentPage, zuid and currentType and reruns Init when it arrives. Init
 * rebuilds the rows, the page label and the frames. Destroying the component hands control back to
 * the SLQMUI component on the GlobalData object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using LitJson;
using System.Text.RegularExpressions;
using System;

namespace dorronor
{
    public class OtherSLQMWork : FGUI
    {
        GList List_Works;
        GButton Btn_Last, Btn_Next;
        /// <summary>
        /// CurrentPage is the 1-based page sent to the server; totalPage is recomputed by Init from
        /// the reported total at 12 works per page.
        /// </summary>
        int CurrentPage = 1, totalPage;
        public int zuid;
        GTextField Text_ZPCount;
        GTextField Text_Page;
        GTextField Text_Introduce;
        /// <summary>
        /// Tab value passed as the third argument of GetZuWorks: 0 for Btn_PaiHang, 1 for
        /// Btn_NewPost, 2 for Btn_LingDuYuan.
        /// </summary>
        int currentType;
        /// <summary>
        /// Last parsed response; OnClick indexes its Data.item array by the number in a row's name,
        /// so it must be the response the visible rows were built from.
        /// </summary>
        JsonData jd;
        /// <summary>
        /// Tab that is currently selected; it is also made untouchable so clicking it again cannot
        /// resend the same request.
        /// </summary>
        GButton SelectBtn;
        GButton Btn_PaiHang;

        /// <summary>
        /// Public and read in ShowUI and the tab handlers, so it has to be set before Start runs.
        /// </summary>
        public string BTName;
        string introduceText;
        // Use this for initialization
        public void Start()
        {
            // The request is issued with page 1 and type 0 before StartLoad, so its result is in
            // the loader when ShowUI calls Init, which reads it under the key GetZuWorks.
            XmlCommand.GetZuWorks(CurrentPage, zuid, 0, loader);
            if (IsWeb == false)
            {
                AddGuiResByLocal("otherslqmwork");
                // If loading fails, the component disposes itself instead of showing an empty
                // screen.
                loader.StartLoad(ShowUI, () => Dispose(false), true, false);
            }
            else
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "otherslqmwork.unity3d");
                loader.StartLoad(() =>
                {
                    // The bundle is fetched with the same URL that was queued in AddList; the two
                    // strings must stay identical.
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "otherslqmwork.unity3d"));
                    ShowUI();
                }, () => Dispose(false), true, false);
            }
        }

        void ShowUI()
        {
            AddGuiToScreen("OtherSLQMWork", "OtherSLQMWork");
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            Btn_PaiHang = contentPane.GetChild("Btn_PaiHang").asButton;
            // The ranking tab starts selected, which matches the type 0 requested in Start.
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
            // On page 1 there is nothing before, so the back button starts hidden; later
            // visibility is managed by the page and tab handlers, not by Init.
            Btn_Last.visible = false;

            List_Works = contentPane.GetChild("List_Works").asList;
            introduceText = "位同学上传了《" + BTName + "》，加油！";
            Init();
        }

        void Init()
        {
            // Each run replaces jd with the newest response, so the rows, the total and later
            // clicks all refer to one page of data.
            jd = JsonMapper.ToObject(loader.GetString("GetZuWorks", true));

            // The total is divided by 12 and rounded up, so 25 works give 25/12f ≈ 2.08 and 3
            // pages. A total of 0 gives 0 pages, which is raised to 1 so the label reads "1/1".
            totalPage = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt() / 12f);
            if (totalPage == 0)
            {
                totalPage = 1;
            }
            Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString();
            // Shows the next button only while later pages remain.
            if (CurrentPage >= totalPage)
            {
                Btn_Next.visible = false;
            }
            else
            {
                Btn_Next.visible = true;
            }
            Text_Page.text = CurrentPage + "/" + totalPage;
            // Rows go back to the pool and are reused, so a row keeps any value that the code
            // below does not set again.
            List_Works.RemoveChildrenToPool();
            // One row is added per returned item, with no slicing, because each request already
            // asks the server for a single page.
            for (int i = 0; i < jd["Data"]["item"].Count; i++)
            {
                GComponent obj = List_Works.AddItemFromPool().asCom;
                // A value of IsFace of 2 or more shows the user's own picture to everyone. A value
                // of 1 shows it only when the item's UserId equals GlobalData.Uid, compared as
                // strings. Any other case uses the default image.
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
                    int year = DateTime.Now.Year;
                    int birthYear = int.Parse(jd["Data"]["item"].ValueAsArray()[i]["Birthday"].ValueAsString().Substring(0, 4));
                }
                obj.GetChild("Text_AgeAndName").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["NickName"].ValueAsString();
                // A null or empty city falls back to a fixed placeholder text.
                if (!string.IsNullOrEmpty(jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString()))
                {
                    obj.GetChild("Text_City").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString();
                }
                else
                {
                    obj.GetChild("Text_City").asTextField.text = "未填写城市";
                }
                // The marker is changed only when the IsLingDu key is present; otherwise the
                // recycled row keeps its previous visibility.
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
                // The name carries the item's position in Data.item, so OnClick can find it again.
                // For example, the eighth row is named ZP7.
                obj.name = "ZP" + i;
                obj.onClick.Add(OnClick);
            }
            Text_Introduce.text = introduceText;
            StartCoroutine(AddTVFarme());
        }

        /// <summary>
        /// Clears the old frames, then waits until the end of the frame so the rows added in Init
        /// exist before frames are added for each row and each button.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            RemoveAllFarme();
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_Works.numChildren; i++)
            {
                AddFarme(List_Works.GetChildAt(i), true, 0);
            }
            AddFarme(contentPane.GetChild("Btn_PaiHang"), false);
            AddFarme(contentPane.GetChild("Btn_NewPost"), false);
            AddFarme(contentPane.GetChild("Btn_LingDuYuan"), false);
            AddFarme(contentPane.GetChild("Btn_LingDuBiaoZhun"), false);
            AddFarme(contentPane.GetChild("Btn_Return"), false);
            AddFarme(contentPane.GetChild("Btn_Last"), false);
            AddFarme(contentPane.GetChild("Btn_Next"), false);
        }

        public override void Update()
        {
            base.Update();
        }

        void OnClick(EventContext e)
        {
            // Rows and buttons share this handler, and the sender's name decides the action.
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            if (name.Substring(0, 2) == "ZP")
            {
                // Every character except digits and dots is removed, so ZP7 becomes "7" and
                // selects item 7 of jd.
                int index = int.Parse(Regex.Replace(name, @"[^0-9.]+", ""));
                Debug.Log("Uid:" + jd["Data"]["item"].ValueAsArray()[index]["UserId"].ValueAsString());
                int uid = jd["Data"]["item"].ValueAsArray()[index]["UserId"].ValueAsInt();
                // The item's UserId is compared as a string with GlobalData.Uid to choose between
                // the view for another user's work and the view for the user's own work.
                if (uid.ToString() != GlobalData.Uid)
                {
                    // The static fields are set before AddComponent, so the new component already
                    // sees them while it initialises.
                    OtherWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[index];
                    OtherWorkTwo.Type = 4;
                    GlobalData.Instance.gameObject.AddComponent<OtherWorkTwo>();
                    HideAllFarme();
                    // The pane is only hidden, not disposed, so this component stays alive and its
                    // RefreshState can reload it later.
                    contentPane.visible = false;
                }
                else
                {
                    MyWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[index];
                    MyWorkTwo.Type = 4;
                    GlobalData.Instance.gameObject.AddComponent<MyWorkTwo>();
                    HideAllFarme();
                    contentPane.visible = false;
                }
            }
            switch (name)
            {
                case "Btn_Last":
                    PlayClickSound();
                    // The buttons are updated at once so they are right before the reply arrives;
                    // Init checks Btn_Next again against the new total. Btn_Last is hidden only on
                    // page 1.
                    CurrentPage--;
                    Text_Page.text = CurrentPage + "/" + totalPage;
                    if (CurrentPage == 1)
                    {
                        Btn_Last.visible = false;
                    }
                    Btn_Next.visible = true;
                    // The previous page is fetched with the current tab, and Init runs when it
                    // arrives; a failed load disposes the screen.
                    XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => Dispose(false));
                    break;
                case "Btn_Next":
                    PlayClickSound();
                    CurrentPage++;
                    Text_Page.text = CurrentPage + "/" + totalPage;
                    // Btn_Next hides when the new page reaches totalPage, which is the value from
                    // the last response.
                    if (CurrentPage >= totalPage)
                    {
                        Btn_Next.visible = false;
                    }
                    Btn_Last.visible = true;
                    XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => Dispose(false));
                    break;
                case "Btn_Return":
                    Dispose(false);
                    break;
                case "Btn_PaiHang":
                    PlayClickSound();
                    // The old tab is released so it can be clicked again before the sender becomes
                    // the new selected tab.
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = e.sender as GButton;
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    // Switching tab starts the new tab from its first page.
                    CurrentPage = 1;
                    Btn_Last.visible = false;
                    // Moving to type 0 changes which list GetZuWorks returns; CurrentPage was
                    // already reset to 1 above.
                    currentType = 0;
                    introduceText = "位同学上传了《" + BTName + "》，加油！";
                    XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => Dispose(false));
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
                    Btn_Last.visible = false;
                    currentType = 1;
                    introduceText = "位同学上传了《" + BTName + "》，加油！";
                    XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => Dispose(false));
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
                    Btn_Last.visible = false;
                    currentType = 2;
                    // Only this tab uses a different sentence for the intro text.
                    introduceText = "位同学的《" + BTName + "》被评为领读作品！";
                    XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
                    loader.StartLoad(Init, () => Dispose(false));
                    break;
                case "Btn_LingDuBiaoZhun":
                    PlayClickSound();
                    // This opens the standard screen on top: only the frames are hidden, and the
                    // pane stays visible.
                    HideAllFarme();
                    GlobalData.Instance.gameObject.AddComponent<LingDuBiaoZhun>();
                    break;
            }
        }

        /// <summary>
        /// Requests the same page and tab again and rebuilds the rows through Init.
        /// </summary>
        public void RefreshState()
        {
            XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
            loader.StartLoad(Init, () => Dispose(false));
        }

        /// <summary>
        /// Gives control back to SLQMUI. It shows that component's frames, stops all of its
        /// coroutines so only the new LingDu coroutine runs, sets isFollow to false and makes its
        /// pane visible. SLQMUI must be on GlobalData.Instance, or GetComponent returns null.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            SLQMUI slqmui = GlobalData.Instance.GetComponent<SLQMUI>();
            slqmui.ShowAllFarme();
            slqmui.StopAllCoroutines();
            slqmui.isFollow = false;
            slqmui.StartCoroutine(slqmui.LingDu());
            slqmui.contentPane.visible = true;
        }
    }
}
