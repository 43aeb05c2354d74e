/*
 * Lists the user's works returned by GetMyWorks with second argument 1, showing twelve per display
 * page and slicing each server page into five display pages. Start queues the request and the UI
 * package, and a single loader run ends in ShowUI, which wires controls and calls RefreshUI.
 * RefreshUI parses a new response when one is waiting, updates counts, paging buttons and label,
 * and fills the list with CurrentPage's slice. Btn_Last and Btn_Next move CurrentPage and refetch
 * only at block boundaries. A row click opens MyWorkTwo with Type 2 and hides this page; OnDestroy
 * restores TongYaoUI.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;
using System;
using LitJson;
using System.Collections.Generic;

namespace dorronor
{
    public class MyTongYaoWork : FGUI
    {
        /// <summary>
        /// Latest parsed response; OnClick and OnDelClick index into its Data.item array by the
        /// number in a row's name.
        /// </summary>
        private JsonData jd;
        GList List_Work;
        int totalPage;
        GButton Btn_Last;
        GButton Btn_Next;
        GTextField Text_Page;
        /// <summary>
        /// 1-based display page; PostPage follows it as ceil(CurrentPage/5), so pages 1 to 5 share
        /// request page 1.
        /// </summary>
        int CurrentPage = 1;
        int PostPage = 1;
        int pageindex = 1;
        GTextField Text_ZPCount;
        GTextField Text_ZanCount;
        /// <summary>
        /// Raised by OnDelClick so that the next OnClick call is ignored and resets it.
        /// </summary>
        bool IsDelClcik;
        public void Start()
        {
            // The request is queued first so one StartLoad fetches it along with the UI package
            // that follows.
            XmlCommand.GetMyWorks(PostPage,1,loader);

            // On web the asset bundle is added straight to UIPackage; otherwise the local package
            // is used. Any load failure disposes the page.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "mytongyaowork.unity3d");
                loader.StartLoad(() =>
                {
                    UIPackage.AddPackage(loader.GetAssetBundle(GlobalData.WebServer + "mytongyaowork.unity3d"));
                    ShowUI();
                }, () => { Dispose(false); }, true);
            }
            else
            {
                AddGuiResByLocal("mytongyaowork");
                loader.StartLoad(ShowUI, () => { Dispose(false); }, true);
            }
        }
        void ShowUI()
        {
            AddGuiToScreen("MyTongYaoWork", "MyTongYaoWork");

            Btn_Last = contentPane.GetChild("Btn_Last").asButton;
            Btn_Next = contentPane.GetChild("Btn_Next").asButton;
            Text_Page = contentPane.GetChild("Text_Page").asTextField;

            Text_ZPCount = contentPane.GetChild("Text_ZPCount").asTextField;//作品总数量
            Text_ZanCount = contentPane.GetChild("Text_ZanCount").asTextField;//获得赞总数量

            Btn_Last.onClick.Add(OnClick);
            Btn_Next.onClick.Add(OnClick);

            // totalPage is 0 on this first pass; RefreshUI at the end of ShowUI sets the real
            // button visibility and label.
            Btn_Last.visible = false;
            Btn_Next.visible = false;

            if (totalPage > 1)
            {
                Btn_Next.visible = true;
            }

            Text_Page.text = CurrentPage + "/" + totalPage;

            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_PingJia").onClick.Add(OnClick);
            contentPane.GetChild("Btn_LiuYan").onClick.Add(OnClick);

            contentPane.GetChild("Btn_PingJia").visible = false;
            contentPane.GetChild("Btn_LiuYan").visible = false;

            List_Work = contentPane.GetChild("List_Work").asList;

            RefreshUI();
        }

        void RefreshUI()
        {
            // Without a waiting GetMyWorks result, as after paging within the same block of five,
            // jd keeps the previous response.
            if (loader.GetString("GetMyWorks", false) != null)
            {
                jd = JsonMapper.ToObject(loader.GetString("GetMyWorks", true));
            }
            

            // Ceil of total/12f: 13 works gives 1.083, so 2 pages; 0 works gives 0, raised to 1
            // below.
            totalPage = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt()/12f);

            Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString();//作品总数量
            contentPane.GetChild("Text_ZanCount").asTextField.text = jd["Data"]["zan"].ValueAsInt().ToString();
            contentPane.GetChild("Text_WeiXinZanCount").asTextField.text = jd["Data"]["wxzan"].ValueAsInt().ToString();


            if (totalPage == 0)
            {
                totalPage = 1;
            }
            // One page hides both buttons; the last page shows only Btn_Last; otherwise Btn_Next
            // shows and Btn_Last shows from page 2 on.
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

            List_Work.RemoveChildrenToPool();

            int idd = -1;

            if (jd["Data"]["item"].Count != 0)
            {
                // Slice start is 12*(CurrentPage-1-(PostPage-1)*5): page 1 starts at 0, page 5 at
                // 48, and page 6 with PostPage 2 starts again at 0 in the new response. The break
                // stops at the end of the item array.
                for (int i = (12 * (CurrentPage - 1 - ((PostPage - 1)) * 5)); i < (12 * (CurrentPage - 1 - ((PostPage - 1)) * 5) + 12); i++)
                {
                    if (i >= jd["Data"]["item"].ValueAsArray().Count) break;
                    // idd numbers the rows from 0, so the name set below equals i, the item's
                    // index in jd.
                    idd++;
                    GComponent gcom = null;
                    gcom = List_Work.AddItemFromPool().asCom;

                    gcom.GetChild("Text_ShiName").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["biaoti"].ValueAsString();//获取诗名
                    gcom.GetChild("Text_Zan").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["Zan"].ValueAsInt().ToString();//获取赞数量
                    gcom.GetChild("Text_HaoPing").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["GoodRate"].ValueAsInt().ToString();//获取好评数量

                    // Items without IsLingDu leave Img_LingDu as the reused row had it.
                    if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"] != null)
                    {
                        if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"].ValueAsBoolean())
                        {
                            gcom.GetChild("Img_LingDu").visible = true;//是否为领读代理人
                        }
                        else
                        {
                            gcom.GetChild("Img_LingDu").visible = false;
                        }
                    }


                    // Clearing the texture first keeps a pooled row from showing its previous
                    // avatar while MyGLoader is given the ZuId-based URL.
                    gcom.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader.texture = null;//获取头像
                    (gcom.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["item"].ValueAsArray()[i]["ZuId"] + "_2.png");

                    gcom.name = "ZP" + (12 * (CurrentPage - 1 - ((PostPage - 1)) * 5) + idd);
                    gcom.GetChild("Btn_Dele").visible = false;
                    gcom.onClick.Add(OnClick);
                }
            }
            
            StartCoroutine(AddTVFarme());
        }

        /// <summary>
        /// Removes every frame, waits for the end of the frame after the rows are rebuilt, then
        /// registers the rows and the Return, Last and Next buttons with AddFarme.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            RemoveAllFarme();
            yield return new WaitForEndOfFrame();

            for (int i = 0; i < List_Work.numChildren; i++)
            {

                AddFarme(List_Work.GetChildAt(i), true);
            }


            AddFarme(contentPane.GetChild("Btn_Return"));

            AddFarme(contentPane.GetChild("Btn_Last"));
            AddFarme(contentPane.GetChild("Btn_Next"));
        }

        /// <summary>
        /// Reads the row index from the sender's name and sets IsDelClcik before any check. Works
        /// flagged IsLingDu or IsSelf are refused with a popup, and others need confirmation.
        /// </summary>
        void OnDelClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            int ind = int.Parse(System.Text.RegularExpressions.Regex.Replace(name, "[^0-9.]+", ""));
            IsDelClcik = true;

            if (jd["Data"]["item"].ValueAsArray()[ind]["IsLingDu"].ValueAsBoolean())
            {
                GlobalData.Instance.popTip.Show("您的宝宝作品已被评为领读作品，不能删除！", PopType.POPTYPE_RIGTH_CLOSE);
                return;
            }

            if (jd["Data"]["item"].ValueAsArray()[ind]["IsSelf"].ValueAsBoolean())
            {
                GlobalData.Instance.popTip.Show("您的宝宝作品正在自荐领读员中，不能删除！", PopType.POPTYPE_RIGTH_CLOSE);
                return;
            }

            GlobalData.Instance.popTip.Show("删除后获得的小红花数将减少，建议重新录音上传作品覆盖老作品。确定删除吗？", PopType.POPTYPE_CONFIRM_CANCEL, () =>
            {
                // After confirmation DeleteSound is sent with the item's Id; Code 0 resets to page
                // 1, calls loader.Init and reloads the list for request page 1, while any other
                // Code shows the reply's Msg.
                XmlCommand.DeleteSound(jd["Data"]["item"].ValueAsArray()[ind]["Id"].ValueAsInt(), loader);
                loader.StartLoad(() => {

                    JsonData temjs = JsonMapper.ToObject(loader.GetString("DeleteSound", true));
                    if (temjs["Code"].ValueAsInt() == 0)
                    {
                        CurrentPage = 1;
                        PostPage = (int)Mathf.Ceil(CurrentPage / 5f);

                        loader.Init();
                        XmlCommand.GetMyWorks(PostPage, 1, loader);
                        loader.StartLoad(RefreshUI, () => { Dispose(false); }, false, true);
                    }
                    else
                    {
                        GlobalData.Instance.popTip.Show(temjs["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE);
                    }
                }, () => { Dispose(false); }, false, true);
            });
        }

        void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;

            Debug.Log(name);

            // While the delete flag is set, this call only clears it, so no row or button action
            // runs.
            if (IsDelClcik)
            {
                IsDelClcik = false;
                return;
            }
            // Row click: digits left after stripping other characters give the index, e.g. ZP14
            // gives 14, and the item goes to MyWorkTwo with Type 2.
            if (name.Substring(0, 2) == "ZP")
            {
                int ind = int.Parse(System.Text.RegularExpressions.Regex.Replace(name, "[^0-9.]+", ""));
                MyWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[ind];
                MyWorkTwo.Type = 2;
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
                        CurrentPage--;
                        // Stepping back from 6 to 5 gives 5%5==0, so PostPage ceil(5/5)=1 is
                        // fetched again; steps like 4 to 3 queue nothing and only re-slice jd.
                        if (CurrentPage % 5 == 0)
                        {
                            PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
                            XmlCommand.GetMyWorks(PostPage, 1, loader);
                        }
                        // RefreshUI is the completion callback and redraws rows, buttons and label
                        // for the new CurrentPage.
                        loader.StartLoad(RefreshUI, () => { Dispose(false); }, false, true);
                        Debug.Log("CurrentPage== " + CurrentPage);
                        break;
                    }
                case "Btn_Next":
                    {
                        PlayClickSound();
                        CurrentPage++;

                        // Stepping forward from 5 to 6 gives 6%5==1, so PostPage ceil(6/5)=2 is
                        // requested; other steps reuse jd.
                        if (CurrentPage % 5 == 1)
                        {
                            PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
                            XmlCommand.GetMyWorks(PostPage, 1, loader);
                        }
                        loader.StartLoad(RefreshUI, () => { Dispose(false); }, false, true);
                        Debug.Log("CurrentPage== " + CurrentPage);
                        break;
                    }
                case "Btn_Return":
                    {
                        Dispose(false);
                        break;
                    }
            }
        }

        public override void Update()
        {
            base.Update();
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Restores TongYaoUI from the shared GlobalData object: coroutines stopped, isFollow
            // cleared, frames shown, LingDu restarted and its pane made visible.
            TongYaoUI ty = GlobalData.Instance.GetComponent<TongYaoUI>();
            ty.StopAllCoroutines();
            ty.isFollow = false;
            ty.ShowAllFarme();
            ty.StartCoroutine(ty.LingDu());
            ty.contentPane.visible = true;
        }


    }
}
