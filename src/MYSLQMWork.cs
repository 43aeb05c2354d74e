/*
 * Lists the user's works returned by GetMyWorks with second argument 5, with counts of works,
 * likes and wxzan likes, and lets the user page through the list or open one work. Start queues
 * the list request together with the UI package, and one loader run ends in ShowUI. ShowUI wires
 * the controls and calls RefreshUI, which parses the response and rebuilds the rows. Btn_Last and
 * Btn_Next queue a request for the new page and rerun RefreshUI. A row click hands its item to a
 * new MyWorkTwo component and hides this page, and OnDestroy makes the parent screen visible
 * again.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;
using System;
using LitJson;
using System.Collections.Generic;

namespace dorronor
{
    public class MYSLQMWork : FGUI
    {
        /// <summary>
        /// Parsed GetMyWorks response; OnClick picks items out of its Data.item array by the index
        /// stored in each row name, so it must be the response that built the rows now shown.
        /// </summary>
        private JsonData jd;
        GList List_Work;
        /// <summary>
        /// Page count derived from Data.total at 12 works per page; RefreshUI never leaves it below
        /// 1.
        /// </summary>
        int totalPage;
        GButton Btn_Last;
        GButton Btn_Next;
        GTextField Text_Page;
        GTextField Text_ZPCount;
        GTextField Text_ZanCount;
        int CurrentPage = 1;
        int pageindex = 1;
        public void Start()
        {
            // Every request here asks for pageindex; Btn_Last and Btn_Next set it to the new
            // CurrentPage and reload.
            XmlCommand.GetMyWorks(pageindex, 5, loader);

            // The GetMyWorks request is already queued, so the single StartLoad below fetches it
            // together with the UI package (an asset bundle on web, a local package otherwise);
            // any load failure disposes the page.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "myslqmwork.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "myslqmwork.unity3d"));
                    ShowUI();
                }, () => { Dispose(false); }, true);
            }
            else
            {
                AddGuiResByLocal("myslqmwork");
                loader.StartLoad(ShowUI, () => { Dispose(false); }, true);
            }
        }

        void ShowUI()
        {
            AddGuiToScreen("MYSLQMWork", "MYSLQMWork");

            Btn_Last = contentPane.GetChild("Btn_Last").asButton;
            Btn_Next = contentPane.GetChild("Btn_Next").asButton;
            Text_Page = contentPane.GetChild("Text_Page").asTextField;
            Text_ZPCount = contentPane.GetChild("Text_ZPCount").asTextField;//作品总数量
            Text_ZanCount = contentPane.GetChild("Text_ZanCount").asTextField;//获得赞总数量


            Btn_Last.onClick.Add(OnClick);
            Btn_Next.onClick.Add(OnClick);

            // Both paging buttons start hidden; Btn_Next is revealed below only after RefreshUI
            // has set totalPage.
            Btn_Last.visible = false;
            Btn_Next.visible = false;

            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_PingJia").onClick.Add(OnClick);
            contentPane.GetChild("Btn_LiuYan").onClick.Add(OnClick);

            // These two buttons are registered with OnClick but kept hidden on this page.
            contentPane.GetChild("Btn_PingJia").visible = false;
            contentPane.GetChild("Btn_LiuYan").visible = false;

            List_Work = contentPane.GetChild("List_Work").asList;

            // Must run before the totalPage test below, because totalPage is still 0 until
            // RefreshUI computes it from the response.
            RefreshUI();

            if (totalPage > 1)
            {
                Btn_Next.visible = true;
            }

            // Example: 30 works gives ceil(30/12)=3 pages, so the label reads 1/3 and Btn_Next is
            // shown.
            Text_Page.text = CurrentPage + "/" + totalPage;
        }
        void RefreshUI()
        {
            // Reads the GetMyWorks result held by the loader from the latest StartLoad; every
            // caller queues that request before loading.
            jd = JsonMapper.ToObject(loader.GetString("GetMyWorks", true));

            Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString();
            Text_ZanCount.text = jd["Data"]["zan"].ValueAsInt().ToString();
            contentPane.GetChild("Text_WeiXinZanCount").asTextField.text = jd["Data"]["wxzan"].ValueAsInt().ToString();

            // Dividing by 12f keeps the fraction so Ceil rounds up: 25 works gives 2.083, so 3
            // pages; 0 works gives 0, which is raised to 1 so the label never shows 1/0.
            totalPage = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt() / 12f);
            if (totalPage == 0)
            {
                totalPage = 1;
            }

            // Existing rows go back to the pool before this response's rows are added.
            List_Work.RemoveChildrenToPool();

            for (int i = 0; i < jd["Data"]["item"].Count; i++)
            {
                GComponent gcom = null;
                gcom = List_Work.AddItemFromPool().asCom;
                // The row name carries the item's index in Data.item; OnClick parses it back, e.g.
                // ZP3 refers to item 3.
                gcom.name = "ZP" + i;
                gcom.GetChild("Text_ShiName").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["biaoti"].ValueAsString();//获取诗名
                gcom.GetChild("Text_Zan").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["Zan"].ValueAsInt().ToString();//获取赞数量
                gcom.GetChild("Text_HaoPing").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["GoodRate"].ValueAsInt().ToString();//获取好评数量
                gcom.GetChild("Btn_Dele").visible = false;

                // Rows whose item has no IsLingDu field leave Img_LingDu as the pooled row last
                // had it.
                if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"] != null)
                {
                    if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"].ValueAsBoolean())
                    {
                        gcom.GetChild("Img_LingDu").visible = true;

                    }
                    else
                    {
                        gcom.GetChild("Img_LingDu").visible = false;
                    }
                }
                
                // The texture is cleared before the avatar URL, built from the item's ZuId, is
                // handed to MyGLoader, so a reused row does not keep its previous picture.
                gcom.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader.texture = null;
                (gcom.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["item"].ValueAsArray()[i]["ZuId"] + "_2.png");//获取头像
                gcom.onClick.Add(OnClick);
            }
            StartCoroutine(AddTVFarme());
        }

        /// <summary>
        /// Drops all current frames, waits for the end of the frame after the list rebuild, then
        /// registers every row (with the true flag) and the Return, Last and Next buttons through
        /// AddFarme.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            RemoveAllFarme();
            yield return new WaitForEndOfFrame();

            for (int i = 0; i < List_Work.numChildren; i++)
            {
                AddFarme(List_Work.GetChildAt(i),true);
            }
            AddFarme(contentPane.GetChild("Btn_Return"));
            AddFarme(contentPane.GetChild("Btn_Last"));

            AddFarme(contentPane.GetChild("Btn_Next"));
        }

        void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;

            Debug.Log(name);

            // Row click: removing everything except digits and dots from the name leaves the row
            // index, e.g. ZP11 becomes 11.
            if (name.Substring(0, 2) == "ZP")
            {
                int ind = int.Parse(System.Text.RegularExpressions.Regex.Replace(name, "[^0-9.]+", ""));
                MyWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[ind];
                // Item and Type 4 go into MyWorkTwo's static fields before the component is added;
                // this page is only hidden, not disposed, so its state and OnDestroy wait until
                // the user returns.
                MyWorkTwo.Type = 4;
                GlobalData.Instance.gameObject.AddComponent<MyWorkTwo>();
                HideAllFarme();
                contentPane.visible = false;
                return;
            }
            
            switch (name)
            {
                case "Btn_Last":
                    {
                        PlayClickSound();
                        // Example: on page 2 of 3 this gives page 1, hides Btn_Last, shows
                        // Btn_Next, and requests page 1; RefreshUI then redraws the rows from that
                        // response.
                        CurrentPage--;
                        pageindex = CurrentPage;
                        Text_Page.text = CurrentPage + "/" + totalPage;
                        if (CurrentPage == 1)
                        {
                            Btn_Last.visible = false;
                        }
                        Btn_Next.visible = true;
                        XmlCommand.GetMyWorks(pageindex, 5, loader);
                        loader.StartLoad(RefreshUI, () => { Dispose(false); }, false, true);

                        Debug.Log("CurrentPage== " + CurrentPage);
                        break;
                    }
                case "Btn_Next":
                    {
                        PlayClickSound();
                        CurrentPage++;
                        pageindex = CurrentPage;
                        Text_Page.text = CurrentPage + "/" + totalPage;
                        // Reaching or passing the last page hides Btn_Next; after any forward step
                        // Btn_Last is shown.
                        if (CurrentPage >= totalPage)
                        {
                            Btn_Next.visible = false;
                        }
                        Btn_Last.visible = true;


                        XmlCommand.GetMyWorks(pageindex, 5, loader);
                        loader.StartLoad(RefreshUI, () => { Dispose(false); }, false, true);

                        Debug.Log("CurrentPage== " + CurrentPage);
                        break;
                    }
                case "Btn_Return":
                    {
                        // Closes the page with the same Dispose(false) call used when loading
                        // fails.
                        Dispose(false);
                        break;
                    }
            }
        }

        public override void Update()
        {
            base.Update();
        }
        /// <summary>
        /// 退出页面调用
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            // Without an SLQMUI on the shared GlobalData object, SLQMListUI gets its frames and
            // pane back; otherwise SLQMUI has its coroutines stopped, isFollow cleared, frames
            // shown, LingDu restarted and its pane made visible.
            if (GlobalData.Instance.GetComponent<SLQMUI>() == null)
            {
                GlobalData.Instance.GetComponent<SLQMListUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<SLQMListUI>().contentPane.visible = true;
            }
            else
            {
                SLQMUI sl = GlobalData.Instance.GetComponent<SLQMUI>();

                sl.StopAllCoroutines();
                sl.isFollow = false;
                sl.ShowAllFarme();
                sl.StartCoroutine(sl.LingDu());
                sl.contentPane.visible = true;
            }

            
        }


    }
}
