/*
 * Lists the user's works returned by GetMyWorks with second argument 3, twelve per display page.
 * The code treats each server page (PostPage) as holding up to five display pages. Start queues
 * the first request with the UI package, and one loader run calls ShowUI, which wires the controls
 * and hands off to RefreshUI. RefreshUI parses a new response only when the loader holds one. It
 * then sets the paging buttons from CurrentPage and totalPage and fills the list with the twelve
 * items of CurrentPage. Paging fetches again only when CurrentPage moves into another block of
 * five; otherwise it re-slices the data already in jd. Row clicks hand the item to MyWorkTwo, and
 * OnDestroy restores RaoKouLingUI.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;
using System;
using LitJson;
using System.Collections.Generic;

namespace dorronor
{
    public class MyRaoKouLingWork : FGUI
    {
        /// <summary>
        /// Latest parsed response; within one block of five display pages it is reused unchanged
        /// while only the slice shown changes.
        /// </summary>
        private JsonData jd;
        GList List_Work;
        int totalPage;
        GButton Btn_Last;
        GButton Btn_Next;
        GTextField Text_Page;
        /// <summary>
        /// 1-based display page; the label shows it against totalPage.
        /// </summary>
        int CurrentPage = 1;
        /// <summary>
        /// Request page, kept at ceil(CurrentPage/5) after paging: display pages 1 to 5 use 1,
        /// pages 6 to 10 use 2.
        /// </summary>
        int PostPage = 1;
        int pageindex = 1;
        GTextField Text_ZPCount;
        GTextField Text_ZanCount;
        /// <summary>
        /// Set by OnDelClick; the next OnClick call clears it and returns without doing anything
        /// else.
        /// </summary>
        bool IsDelClcik;
        public void Start()
        {
            // Queued before the UI package so the single StartLoad below fetches both; failure at
            // any point disposes the page.
            XmlCommand.GetMyWorks(PostPage, 3, loader);

            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "myraokoulingwork.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "myraokoulingwork.unity3d"));
                    ShowUI();
                }, () => { Dispose(false); }, true);
            }
            else
            {
                AddGuiResByLocal("myraokoulingwork");
                loader.StartLoad(ShowUI, () => { Dispose(false); }, true);
            }
            
        }
        void ShowUI()
        {
            AddGuiToScreen("MyRaoKouLingWork", "MyRaoKouLingWork");

            Btn_Last = contentPane.GetChild("Btn_Last").asButton;
            Btn_Next = contentPane.GetChild("Btn_Next").asButton;
            Text_Page = contentPane.GetChild("Text_Page").asTextField;

            Text_ZPCount = contentPane.GetChild("Text_ZPCount").asTextField;//作品总数量
            Text_ZanCount = contentPane.GetChild("Text_ZanCount").asTextField;//获得赞总数量

            Btn_Last.onClick.Add(OnClick);
            Btn_Next.onClick.Add(OnClick);

            // totalPage is still 0 on this first pass, so the visibility and label set here are
            // replaced by RefreshUI at the end of ShowUI.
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
            // Parses only when the loader holds a GetMyWorks result; after a paging click inside
            // the same block nothing was queued, so jd keeps the earlier response.
            if (loader.GetString("GetMyWorks", false) != null)
            {
                jd = JsonMapper.ToObject(loader.GetString("GetMyWorks", true));
            }


            // Example: 61 works gives ceil(61/12)=6 pages; 0 works gives 0, which is raised to 1
            // below.
            totalPage = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt() / 12f);

            Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString();//作品总数量
            contentPane.GetChild("Text_ZanCount").asTextField.text = jd["Data"]["zan"].ValueAsInt().ToString();
            contentPane.GetChild("Text_WeiXinZanCount").asTextField.text = jd["Data"]["wxzan"].ValueAsInt().ToString();

            if (totalPage == 0)
            {
                totalPage = 1;
            }
            // A single page hides both buttons, the last page shows only Btn_Last, and any other
            // page shows Btn_Next plus Btn_Last from page 2 on; e.g. page 3 of 6 shows both.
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
                // Start index in the current response is 12*(CurrentPage-1-(PostPage-1)*5).
                // Example: CurrentPage 7 with PostPage 2 gives 12*(6-5)=12, so items 12 to 23; the
                // break ends early when the response holds fewer items.
                for (int i = (12 * (CurrentPage - 1 - ((PostPage - 1)) * 5)); i < (12 * (CurrentPage - 1 - ((PostPage - 1)) * 5) + 12); i++)
                {
                    if (i >= jd["Data"]["item"].ValueAsArray().Count) break;
                    // idd counts rows added from 0, so start index plus idd equals i and the row
                    // name below holds the item's index in jd.
                    idd++;
                    GComponent gcom = null;
                    gcom = List_Work.AddItemFromPool().asCom;
                    gcom.GetChild("Text_ShiName").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["biaoti"].ValueAsString();//获取诗名
                    gcom.GetChild("Text_Zan").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["Zan"].ValueAsInt().ToString();//获取赞数量
                    gcom.GetChild("Text_HaoPing").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["GoodRate"].ValueAsInt().ToString();//获取好评数量

                    // An item without IsLingDu leaves Img_LingDu as the pooled row last had it.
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

                    // Clearing the texture before giving MyGLoader the ZuId-based URL keeps a
                    // reused row from showing its previous avatar.
                    gcom.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader.texture = null;
                    (gcom.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["item"].ValueAsArray()[i]["ZuId"] + "_2.png");//获取头像
                    gcom.name = "ZP" + (12 * (CurrentPage - 1 - ((PostPage - 1)) * 5) + idd);
                    gcom.GetChild("Btn_Dele").visible = false;
                    
                    gcom.onClick.Add(OnClick);
                }
            }
            
            StartCoroutine(AddTVFarme());
        }

        /// <summary>
        /// Clears all frames, waits for the end of the frame after the list rebuild, then adds a
        /// frame for each row and for the Return, Last and Next buttons.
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

        /// <summary>
        /// The index is parsed from the sender's name as in OnClick, and IsDelClcik is set before
        /// any check so the following OnClick returns early. A work marked IsLingDu or IsSelf is
        /// refused with a popup; any other work needs confirmation.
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
                // On confirm, DeleteSound is sent with the item's Id; a reply Code of 0 resets to
                // page 1 (PostPage ceil(1/5)=1), calls loader.Init and queues a fresh list request
                // before rerunning RefreshUI, and any other Code shows the reply's Msg.
                XmlCommand.DeleteSound(jd["Data"]["item"].ValueAsArray()[ind]["Id"].ValueAsInt(), loader);
                loader.StartLoad(() => {

                    JsonData temjs = JsonMapper.ToObject(loader.GetString("DeleteSound",true));
                    if (temjs["Code"].ValueAsInt() == 0)
                    {
                        CurrentPage = 1;
                        PostPage = (int)Mathf.Ceil(CurrentPage / 5f);

                        loader.Init();
                        XmlCommand.GetMyWorks(PostPage, 3, loader);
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

            // A pending delete flag consumes this whole click, row or button alike.
            if (IsDelClcik)
            {
                IsDelClcik = false;
                return;
            }
            // Same row handling as elsewhere, but with Type 3; the name index addresses jd
            // directly because rows are named by their index in it.
            if (name.Substring(0, 2) == "ZP")
            {
                int ind = int.Parse(System.Text.RegularExpressions.Regex.Replace(name, "[^0-9.]+", ""));
                MyWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[ind];
                MyWorkTwo.Type = 3;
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
                        // Going back crosses into the previous block only when the new page is a
                        // multiple of 5: from 6 to 5 gives PostPage ceil(5/5)=1 and a new request;
                        // from 5 to 4 nothing is queued and RefreshUI re-slices jd.
                        if (CurrentPage % 5 == 0)
                        {
                            PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
                            XmlCommand.GetMyWorks(PostPage, 3, loader);
                        }
                        // RefreshUI is the completion callback here; the page label and buttons
                        // are updated there, not in this handler.
                        loader.StartLoad(RefreshUI, () => { Dispose(false); }, false, true);
                        Debug.Log("CurrentPage== " + CurrentPage);
                        break;
                    }
                case "Btn_Next":
                    {
                        PlayClickSound();
                        CurrentPage++;

                        // Going forward fetches only when entering a new block: 5 to 6 gives
                        // 6%5==1, so PostPage ceil(6/5)=2 is requested.
                        if (CurrentPage % 5 == 1)
                        {
                            PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
                            XmlCommand.GetMyWorks(PostPage, 3, loader);
                            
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
            
            // Restores RaoKouLingUI from the shared GlobalData object: isFollow cleared, its
            // coroutines stopped before LingDu restarts, frames and pane shown again.
            RaoKouLingUI rkl = GlobalData.Instance.GetComponent<RaoKouLingUI>();

            rkl.isFollow = false;
            rkl.StopAllCoroutines();
            rkl.StartCoroutine(rkl.LingDu());
            rkl.ShowAllFarme();
            rkl.contentPane.visible = true;

        }


    }
}
