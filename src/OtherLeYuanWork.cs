/*
 * Shows one user's works (userid) 12 per page, filtered by a category number zuclass that the tabs
 * change. Start queues GetUserAllWorks along with the UI package, and ShowUI binds the buttons
 * before RefreshUI parses the reply. RefreshUI fills the counters, sets the page arrows, rebuilds
 * the pooled list with an image per row and re-registers the TV focus frames. Paging and tab
 * buttons change CurrentPage or zuclass and queue the same request again with RefreshUI as the
 * callback. A row click opens OtherWorkTwo or OtherWork, chosen by the item's ZuId, and OnDestroy
 * shows PlayerStateUI again.
 */
using FairyGUI;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

namespace dorronor
{
    /// <summary>
    /// userid has to be set before Start, because the first request reads it there.
    /// </summary>
    public class OtherLeYuanWork : FGUI
    {
        private int CurrentPage = 1;
        /// <summary>
        /// The tabs set 0 (TangShi), 1 (TongYao), 2 (ErGe), 3 (RaoKouLing) and 4 (MyWork). The
        /// start value 4 is the one the MyWork case sets.
        /// </summary>
        private int zuclass = 4;
        private LitJson.JsonData jd;
        private GList List_Work;
        private int totalPage;
        private GButton Btn_Last, Btn_Next;
        private GTextField Text_Page, Text_ZPCount, Text_ZanCount;
        private GButton SelectBtn, Btn_MyWork;

        public string userid;
        public void Start()
        {
            // Queued before the UI package, so one StartLoad brings in both the data and the
            // package.
            XmlCommand.GetUserAllWorks(CurrentPage, zuclass, userid, loader);
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "otherleyuanwork.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "otherleyuanwork.unity3d"));
                    ShowUI();
                },()=> { isReturnClick = true; Dispose(false); });
            }
            else
            {
                AddGuiResByLocal("otherleyuanwork");
                // The local branch passes no failure callback to StartLoad.
                loader.StartLoad(ShowUI);
            }
        }

        private void ShowUI()
        {
            AddGuiToScreen("OtherLeYuanWork", "OtherLeYuanWork");
            SelectBtn = Btn_MyWork;
            Btn_Last = contentPane.GetChild("Btn_Last").asButton;
            Btn_Next = contentPane.GetChild("Btn_Next").asButton;
            Btn_Last.onClick.Add(OnClick);
            Btn_Next.onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_ErGe").onClick.Add(OnClick);
            contentPane.GetChild("Btn_TongYao").onClick.Add(OnClick);
            contentPane.GetChild("Btn_RaoKouLing").onClick.Add(OnClick);
            contentPane.GetChild("Btn_TangShi").onClick.Add(OnClick);
            // Renders the first page from the reply that came in with the package.
            RefreshUI();
        }


        private void RefreshUI()
        {
            // RefreshUI is both the first render and the callback for every later request, so all
            // state here comes from the reply.
            jd = LitJson.JsonMapper.ToObject(loader.GetString("GetUserAllWorks"));
            // Rounds up over 12 per page: a total of 13 gives 2 pages, and a total of 0 is raised
            // to 1.
            totalPage = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt() / 12f);
            if (totalPage == 0)
            {
                totalPage = 1;
            }
            // The text fields are looked up again on each refresh before being written.
            Text_Page = contentPane.GetChild("Text_Page").asTextField;
            Text_ZPCount = contentPane.GetChild("Text_ZPCount").asTextField;
            Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString();
            Text_ZanCount = contentPane.GetChild("Text_ZanCount").asTextField;
            Text_ZanCount.text = jd["Data"]["zan"].ValueAsInt().ToString();
            // The three counters come from total, zan and wxzan in the reply's Data.
            contentPane.GetChild("Text_WeiXinZanCount").asTextField.text = jd["Data"]["wxzan"].ValueAsInt().ToString();
            // Arrow rules: with one page both are hidden; on the last page only Last shows;
            // otherwise Next shows, and Last shows from page 2 on. For example, page 1 of 3 shows
            // only Next, and page 2 of 3 shows both.
            if (totalPage == 1)//只有一页
            {
                Btn_Next.visible = false;
                Btn_Last.visible = false;
            }
            else//有超过一页
            {
                if (CurrentPage >= totalPage)//本页是最后一页
                {
                    Btn_Next.visible = false;
                    Btn_Last.visible = true;
                }
                else //本页是第一页或中间页
                {
                    Btn_Next.visible = true;
                    if (CurrentPage >= 2)//当页是第二页以上或最最后一页，都显示左翻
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



            #region 作品列表
            List_Work = contentPane.GetChild("List_Work").asList;
            // Used rows return to the pool and may come back from AddItemFromPool, so each row's
            // fields are written again below.
            List_Work.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"]["item"].Count; i++)
            {
                GComponent com = List_Work.AddItemFromPool().asCom;
                // OnClick reads this index back from the name to find the item in jd.
                com.name = "ZP" + i;
                com.GetChild("Text_ShiName").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["biaoti"].ValueAsString();
                com.GetChild("Text_Zan").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["Zan"].ValueAsInt().ToString();
                com.GetChild("Text_HaoPing").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["GoodRate"].ValueAsInt().ToString();
                // Img_LingDu is changed only when the item has an IsLingDu field.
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

                // Clears the texture first, so a reused row does not keep its previous item's
                // picture while the new one loads.
                com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader.texture = null;
                if (IsWeb)
                {
                    ((com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["item"].ValueAsArray()[i]["ZuId"] + "_2.png",false);
                    com.onClick.Add(OnClick);
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
                {
                    if (zuclass == 0 || zuclass == 4)
                    {
                        ((com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["item"].ValueAsArray()[i]["ZuId"] + "_2.png",false);
                    }
                    else
                    {
                        ((com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl("file://" + Application.streamingAssetsPath + "/tangshi/pic/" + jd["Data"]["item"].ValueAsArray()[i]["ZuId"] + "_2.png",false);
                    }
                    com.onClick.Add(OnClick);
                }
                else
                {
                    if (zuclass == 0 || zuclass == 4)
                    {
                        ((com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["item"].ValueAsArray()[i]["ZuId"] + "_2.png",false);
                    }
                    else
                    {
                        ((com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(Application.streamingAssetsPath + "/tangshi/pic/" + jd["Data"]["item"].ValueAsArray()[i]["ZuId"] + "_2.png",false);
                    }
                    com.onClick.Add(OnClick);
                }
            }
            // Focus frames are rebuilt on each refresh, because the rows have changed.
            StartCoroutine(AddTVFarme());
            #endregion
        }

        /// <summary>
        /// Clears all frames and waits for the end of the frame, then registers the rows first,
        /// then the arrows, tabs and Return.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            RemoveAllFarme();
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_Work.numChildren; i++)
            {
                AddFarme(List_Work.GetChildAt(i));
            }
            AddFarme(Btn_Last);
            AddFarme(Btn_Next);
            AddFarme(contentPane.GetChild("Btn_TongYao"));
            AddFarme(contentPane.GetChild("Btn_RaoKouLing"));
            AddFarme(contentPane.GetChild("Btn_ErGe"));
            AddFarme(contentPane.GetChild("Btn_TangShi"));
            AddFarme(contentPane.GetChild("Btn_Return"));
        }


        /// <summary>
        /// Shared handler that tells rows from buttons by the sender's name.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);

            if (name.Substring(0, 2) == "ZP")
            {
                // The focus frames are hidden but contentPane is set visible, so this screen stays
                // shown under the work screen that opens.
                HideAllFarme();
                contentPane.visible = true;
                // "ZP3" becomes "3" once everything but digits and dots is removed, so the item at
                // index 3 is used.
                int index = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
                int temp = jd["Data"]["item"].ValueAsArray()[index]["ZuId"].ValueAsInt();
                Debug.Log("temp" + temp);
                // Items with ZuId above 600 go to OtherWorkTwo through its static userid and
                // ZPObj. The others get a new OtherWork component whose instance fields are set
                // right after AddComponent.
                if (temp > 600)
                {
                    OtherWorkTwo.userid = userid;
                    OtherWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[index];
                    GlobalData.Instance.gameObject.AddComponent<OtherWorkTwo>();
                }
                else
                {
                    OtherWork c = GlobalData.Instance.gameObject.AddComponent<OtherWork>();
                    c.ZPObj = jd["Data"]["item"].ValueAsArray()[index];
                    c.userid = userid;

                }

                return;
            }

            switch (name)
            {
                #region 功能按钮

                case "Btn_Last":
                    PlayClickSound();
                    // Paging changes only the page number; RefreshUI sets the label and both
                    // arrows once the reply comes in.
                    CurrentPage--;
                    XmlCommand.GetUserAllWorks(CurrentPage, zuclass, userid, loader);
                    loader.StartLoad(RefreshUI, ()=> { isReturnClick = true; Dispose(false); });
                    break;

                case "Btn_Next":
                    PlayClickSound();
                    CurrentPage++;
                    XmlCommand.GetUserAllWorks(CurrentPage, zuclass, userid, loader);
                    loader.StartLoad(RefreshUI, () => { isReturnClick = true; Dispose(false); });
                    break;

                case "Btn_Return":
                    // Return disposes the screen without playing the click sound.
                    Dispose(false);
                    break;

                // Each tab case goes back to page 1, sets its zuclass, moves the selected state
                // from the old tab to the sender, and then requests page 1 of the new class.
                case "Btn_TangShi":
                    PlayClickSound();
                    CurrentPage = 1;
                    zuclass = 0;
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = e.sender as GButton;
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    XmlCommand.GetUserAllWorks(CurrentPage, zuclass, userid, loader);
                    loader.StartLoad(RefreshUI, () => { isReturnClick = true; Dispose(false); });
                    break;

                case "Btn_MyWork":
                    PlayClickSound();
                    CurrentPage = 1;
                    zuclass = 4;
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = e.sender as GButton;
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    XmlCommand.GetUserAllWorks(CurrentPage, zuclass, userid, loader);
                    loader.StartLoad(RefreshUI, () => { isReturnClick = true; Dispose(false); });
                    break;

                case "Btn_ErGe":
                    PlayClickSound();
                    CurrentPage = 1;
                    zuclass = 2;
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = e.sender as GButton;
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    XmlCommand.GetUserAllWorks(CurrentPage, zuclass, userid, loader);
                    loader.StartLoad(RefreshUI, () => { isReturnClick = true; Dispose(false); });
                    break;

                case "Btn_TongYao":
                    PlayClickSound();
                    CurrentPage = 1;
                    zuclass = 1;
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = e.sender as GButton;
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    XmlCommand.GetUserAllWorks(CurrentPage, zuclass, userid, loader);
                    loader.StartLoad(RefreshUI, () => { isReturnClick = true; Dispose(false); });
                    break;
                case "Btn_RaoKouLing":
                    PlayClickSound();
                    CurrentPage = 1;
                    zuclass = 3;
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = e.sender as GButton;
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    XmlCommand.GetUserAllWorks(CurrentPage, zuclass, userid, loader);
                    loader.StartLoad(RefreshUI, () => { Dispose(false); });
                    break;
                    #endregion
            }
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Uses PlayerStateUI on the GlobalData object without a null check: its focus frames come
        /// back and its pane is made visible again.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>().ShowAllFarme();
            GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>().contentPane.visible = true;

        }
    }
}
