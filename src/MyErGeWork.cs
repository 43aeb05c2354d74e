/*
 * Pages through the user's own works, twelve to a screen, from a server list that is indexed as
 * batches of five screens each. Start queues the first GetMyWorks request together with the UI
 * bundle, and ShowUI binds the controls. RefreshUI then parses the shared jd, sets the page
 * buttons and fills List_Work from the slice of the batch that belongs to CurrentPage. Clicking a
 * work row opens MyWorkTwo with that item. OnDelClick confirms and sends DeleteSound, then reloads
 * from screen one, and closing the screen brings ErGeUI back.
 */
using System;
using System.Collections;
using UnityEngine;
using FairyGUI;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace dorronor
{
    public class MyErGeWork : FGUI
    {
        /// <summary>
        /// jd holds the latest parsed GetMyWorks batch. RefreshUI, OnClick and OnDelClick all index
        /// its Data.item array with positions relative to that batch.
        /// </summary>
        JsonData jd;
        //动态列表
        private GList List_Work;
        int pageindex = 1;
        /// <summary>
        /// CurrentPage counts screens from 1 across all batches. PostPage is the batch number sent
        /// to GetMyWorks, equal to ceil(CurrentPage / 5), and totalPage is ceil(total / 12), raised
        /// to at least 1 by RefreshUI.
        /// </summary>
        int CurrentPage = 1;
        int PostPage = 1;
        int totalPage;


        GButton Btn_Last;
        GButton Btn_Next;
        GTextField Text_Page;
        GTextField Text_ZPCount;//作品数量
        GTextField Text_ZanCount;//点赞count
        public void Start()
        {
            // The works request is queued before the bundle so that a single StartLoad fetches
            // both. On the local path StartLoad runs only this request before ShowUI.
            XmlCommand.GetMyWorks(PostPage, 2, loader);
            if (IsWeb)
            {
                //加载资源
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "myergework.unity3d");
                //启动加载
                loader.StartLoad(delegate ()
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "myergework.unity3d"));
                    ShowUI();
                }, delegate ()
                {
                    this.Dispose(false);
                });
            }
            else
            {
                AddGuiResByLocal("myergework");
                loader.StartLoad(ShowUI, delegate ()
                {
                    this.Dispose(false);
                });
            }
        }
        //展示UI
        private void ShowUI()
        {
            AddGuiToScreen("MyErGeWork", "MyErGeWork");
            Btn_Last = contentPane.GetChild("Btn_Last").asButton;
            Btn_Next = contentPane.GetChild("Btn_Next").asButton;
            Text_Page = contentPane.GetChild("Text_Page").asTextField;
            Text_ZPCount = contentPane.GetChild("Text_ZPCount").asTextField;
            Text_ZanCount = contentPane.GetChild("Text_ZanCount").asTextField;

            Btn_Last.onClick.Add(OnClick);
            Btn_Next.onClick.Add(OnClick);
            Btn_Last.visible = false;
            Btn_Next.visible = false;
            // RefreshUI, called at the end of this method, recomputes totalPage, the page label
            // and both buttons from the loaded data.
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

        /// <summary>
        /// When this flag is set, the next OnClick call returns early and clears it, so a click
        /// handled by OnDelClick does not also open the work.
        /// </summary>
        bool IsDelClcik = false;
        private void RefreshUI()
        {
            // A reply held by the loader is parsed again into jd. When GetString yields null, the
            // batch already in jd is reused, which is how paging inside one batch works without a
            // new request.
            if (loader.GetString("GetMyWorks", false) != null)
            {
                jd = JsonMapper.ToObject(loader.GetString("GetMyWorks"));
            }
            // For example, a total of 25 gives ceil(25 / 12) = 3 screens. A total of 0 gives 0,
            // which is raised to 1 below so the label reads 1/1.
            totalPage = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt() / 12f);
            Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString();
            contentPane.GetChild("Text_ZanCount").asTextField.text = jd["Data"]["zan"].ValueAsInt().ToString();
            contentPane.GetChild("Text_WeiXinZanCount").asTextField.text = jd["Data"]["wxzan"].ValueAsInt().ToString();
            if (totalPage == 0)
            {
                totalPage = 1;
            }
            if (totalPage == 1)
            {
                Btn_Next.visible = false;
                Btn_Last.visible = false;
            }
            else
            {
                // On the last screen only Last shows, on the first of several screens only Next
                // shows, and in between both show.
                if (CurrentPage >= totalPage)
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
            }
            Text_Page.text = CurrentPage + "/" + totalPage;

            List_Work.RemoveChildrenToPool();

            int index = -1;
            if (jd["Data"]["item"].Count != 0)
            {
                // The slice starts at 12 times the screen's position within its batch. For
                // example, CurrentPage 7 with PostPage 2 gives 12 * (6 - 5) = 12, so items 12 to
                // 23 of that batch are shown. A short batch ends the loop at the end of the array.
                for (int i = 12 * (CurrentPage - 1 - (PostPage - 1) * 5); i < 12 * (CurrentPage - 1 - (PostPage - 1) * 5) + 12; i++)
                {
                    index++;
                    GComponent child = null;
                    if (i >= jd["Data"]["item"].ValueAsArray().Count)
                    {
                        break;
                    }
                    else
                    {
                        child = List_Work.AddItemFromPool().asCom;
                    }
                    child.GetChild("Text_ShiName").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["biaoti"].ValueAsString();
                    child.GetChild("Text_Zan").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["Zan"].ValueAsInt().ToString();
                    child.GetChild("Text_HaoPing").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["GoodRate"].ValueAsInt().ToString();
                    // Img_LingDu is set only when IsLingDu is present; otherwise its visibility is
                    // left as it was.
                    if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"] != null)
                    {
                        if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"].ValueAsBoolean())
                        {
                            child.GetChild("Img_LingDu").visible = true;
                        }
                        else
                        {
                            child.GetChild("Img_LingDu").visible = false;
                        }
                    }
                    // The texture is cleared first, then the head image URL is built from the
                    // item's ZuId.
                    child.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader.texture = null;

                    (child.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["item"].ValueAsArray()[i]["ZuId"] + "_2.png");
                    // The name carries the batch-relative index, the slice start plus the row's
                    // position, which OnClick and OnDelClick parse back to find the item in jd.
                    child.name = "ZP" + (12 * (CurrentPage - 1 - (PostPage - 1) * 5) + index);



                    child.GetChild("Btn_Dele").visible = false;
                    child.onClick.Add(OnClick);
                }

            }
            StartCoroutine(AddTVFarme());
        }

        /// <summary>
        /// Old frames are removed at once. New ones are added after the end of the frame, one for
        /// each list row and one for each of the three navigation buttons.
        /// </summary>
        private IEnumerator AddTVFarme()
        {
            RemoveAllFarme();
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_Work.numChildren; i++)
            {
                AddFarme(List_Work.GetChildAt(i));
            }
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Last"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Next"), false, 0, 0);
        }

        /// <summary>
        /// The digits in the sender's name select the batch item. The regex strips every run of
        /// characters other than digits and dots, so ZP13 gives 13.
        /// </summary>
        private void OnDelClick(EventContext e)
        {
            string id = (e.sender as GObject).name;
            Debug.Log(id);
            int index = int.Parse(System.Text.RegularExpressions.Regex.Replace(id, "[^0-9.]+", ""));
            IsDelClcik = true;
            #region tip
            // Items flagged IsLingDu or IsSelf cannot be deleted; a tip is shown and nothing is
            // sent.
            if (jd["Data"]["item"].ValueAsArray()[index]["IsLingDu"].ValueAsBoolean() == true)
            {
                GlobalData.Instance.popTip.Show("您的宝宝作品已被评为领读作品，不能删除！", PopType.POPTYPE_RIGTH_CLOSE);
                return;
            }
            if (jd["Data"]["item"].ValueAsArray()[index]["IsSelf"].ValueAsBoolean() == true)
            {
                GlobalData.Instance.popTip.Show("您的宝宝作品正在自荐领读员中，不能删除！", PopType.POPTYPE_RIGTH_CLOSE);
                return;
            }
            #endregion
            GlobalData.Instance.popTip.Show("删除后获得的小红花数将减少，建议重新录音上传作品覆盖老作品。确定删除吗？", PopType.POPTYPE_CONFIRM_CANCEL,delegate() {
                XmlCommand.DeleteSound(jd["Data"]["item"].ValueAsArray()[index]["Id"].ValueAsInt(), loader);

                loader.StartLoad(delegate ()
                {
                    JsonData data = JsonMapper.ToObject(loader.GetString("DeleteSound"));
                    // Code 0 means the delete went through. The view then returns to screen 1 and
                    // batch ceil(1 / 5) = 1, and the loader is cleared before the new request; any
                    // other code shows the server's Msg.
                    if (data["Code"].ValueAsInt() == 0)//删除成功
                    {
                        CurrentPage = 1;
                        PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
                        //清除
                        loader.Init();
                        XmlCommand.GetMyWorks(PostPage, 2, loader);

                        loader.StartLoad(this.RefreshUI, delegate ()
                        {
                            Dispose(false);
                        }, false, true);
                    }
                    else//删除失败
                    {
                        GlobalData.Instance.popTip.Show(data["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE);
                    }
                }, delegate ()
                {
                    Dispose(false);
                }, false, true);
            });
        }

        private void OnClick(EventContext e)
        {
            string id = (e.sender as GObject).name;
            Debug.Log(id);
            if (IsDelClcik)
            {
                IsDelClcik = false;
                return;
            }
            // A row click opens MyWorkTwo with the item and Type 1, then hides this screen's
            // frames and pane.
            if (id.Substring(0, 2) == "ZP")
            {
                int index = int.Parse(System.Text.RegularExpressions.Regex.Replace(id, "[^0-9.]+", ""));
                MyWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[index];
                MyWorkTwo.Type = 1;
                GlobalData.Instance.gameObject.AddComponent<MyWorkTwo>();
                HideAllFarme();
                contentPane.visible = false;
                return;
            }
            switch (id)
            {
                case "Btn_Last":
                    PlayClickSound();
                    CurrentPage--;
                    // A new batch is requested only when stepping back across a five-screen
                    // boundary. For example, going from 6 to 5 gives 5 % 5 == 0, so PostPage
                    // becomes ceil(5 / 5) = 1; going from 5 to 4 queues nothing and RefreshUI
                    // reuses jd.
                    if (CurrentPage % 5 == 0)
                    {
                        PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
                        XmlCommand.GetMyWorks(PostPage, 2, loader);
                    }
                    loader.StartLoad(this.RefreshUI, delegate ()
                    {
                        Dispose(false);
                    }, false, true);
                    break;
                case "Btn_Next":
                    PlayClickSound();
                    CurrentPage++;
                    // Stepping from 5 to 6 gives 6 % 5 == 1 and PostPage ceil(6 / 5) = 2, which
                    // fetches the next batch; other steps stay inside the current batch.
                    if (CurrentPage % 5 == 1)
                    {
                        PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
                        XmlCommand.GetMyWorks(PostPage, 2, loader);
                    }
                    loader.StartLoad(this.RefreshUI, delegate ()
                    {
                        Dispose(false);
                    }, false, true);
                    break;

                case "Btn_Return":
                    Dispose(false);
                    break;
            }
        }

        /// <summary>
        /// 重写更新
        /// </summary>
        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// 重写清除
        /// </summary>
        public override void OnDestroy()
        {
            // After the base cleanup, the ErGeUI on the GlobalData instance is brought back. Its
            // coroutines are stopped, isFollow is cleared, LingDu is restarted, and its frames and
            // pane are shown again.
            base.OnDestroy();
            ErGeUI erge = GlobalData.Instance.GetComponent<ErGeUI>();
            erge.StopAllCoroutines();
            erge.isFollow = false;
            erge.StartCoroutine(erge.LingDu());
            erge.ShowAllFarme();
            erge.contentPane.visible = true;
        }
    }
}
