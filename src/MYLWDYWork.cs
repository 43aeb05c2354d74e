/*
 * Shows the current user's works as a paged list. Start hands a GetMyWorks request, and on the web
 * the UI asset bundle, to one loader; on success ShowUI builds the screen and calls RefreshUI,
 * which parses the response into jd and fills the list. Each item is named "ZP" plus its index in
 * jd's item array, so OnClick can map a tap back to that item and open MyWorkTwo. Last and Next
 * move CurrentPage, request that page and run RefreshUI again. A load failure disposes the screen,
 * and OnDestroy brings back the screen beneath.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using LitJson;
using UnityEngine;
namespace dorronor
{
    public class MYLWDYWork:FGUI{
        JsonData jd;
        GList List_Work;
        private int pageindex = 1;
        private int CurrentPage = 1;
        int totalPage;
        GButton Btn_Last;
        GButton Btn_Next;
        GTextField Text_Page;
        GTextField Text_ZPCount;
        GTextField Text_ZanCount;
        /// <summary>
        /// The works request goes to loader before StartLoad, so its result arrives in the same
        /// load as the UI package and RefreshUI, reached through ShowUI, can read it.
        /// </summary>
        public void Start()
        {
            // pageindex is the page that every request asks for; paging sets it to CurrentPage.
            XmlCommand.GetMyWorks(pageindex, 6, loader);
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "mylwdywork.unity3d");
                loader.StartLoad(() => {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "mylwdywork.unity3d"));
                    ShowUI();
                }, () =>
                {
                    Dispose();
                });
            }
            else
            {
                AddGuiResByLocal("mylwdywork");
                loader.StartLoad(ShowUI, () =>
                {
                    Dispose();
                });
            }
        }
        void ShowUI()
        {
            AddGuiToScreen("MyLWDYWork", "MyLWDYWork");
            Btn_Last = contentPane.GetChild("Btn_Last").asButton;
            Btn_Next = contentPane.GetChild("Btn_Next").asButton;
            Text_Page = contentPane.GetChild("Text_Page").asTextField;
            Text_ZPCount = contentPane.GetChild("Text_ZPCount").asTextField;
            Text_ZanCount = contentPane.GetChild("Text_ZanCount").asTextField;
            Btn_Last.onClick.Add(OnClick);
            Btn_Next.onClick.Add(OnClick);
            Btn_Last.visible = false;
            Btn_Next.visible = false;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_PingJia").onClick.Add(OnClick);
            contentPane.GetChild("Btn_LiuYan").onClick.Add(OnClick);
            contentPane.GetChild("Btn_PingJia").visible = false;
            contentPane.GetChild("Btn_LiuYan").visible = false;
            List_Work = contentPane.GetChild("List_Work").asList; 
            // RefreshUI sets totalPage, so the Next check and the page label below must come after
            // it; Last stays hidden because the screen opens on page 1.
            RefreshUI();
            if(totalPage > 1)
            Btn_Next.visible = true;
            Text_Page.text = CurrentPage + "/" + totalPage;
        }
         void RefreshUI()
        {
            jd = JsonMapper.ToObject(loader.GetString("GetMyWorks", true));
            Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString();
            Text_ZanCount.text = jd["Data"]["zan"].ValueAsInt().ToString(); 
            contentPane.GetChild("Text_WeiXinZanCount").asTextField.text = jd["Data"]["wxzan"].ValueAsInt().ToString();
            // Example: a total of 25 gives 25 / 12f = 2.08, rounded up to 3 pages; a total of 0
            // gives 0 pages, which is raised to 1 below so the label reads 1/1.
            totalPage = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt() / 12f);
            if(totalPage == 0)
            {
                totalPage = 1;
            }
            // Old items go back to the pool first, and AddItemFromPool may hand back a recycled
            // item, so each field set below overwrites whatever the last page left there.
            List_Work.RemoveChildrenToPool();
            for(int i= 0;i<jd["Data"]["item"].Count;i++)
            {
                GComponent work = List_Work.AddItemFromPool().asCom;
                // OnClick parses this index back out of the name to find the item in jd; for
                // example, "ZP3" selects item 3.
                work.name = "ZP" + i;
                work.GetChild("Text_ShiName").asTextField.text= jd["Data"]["item"].ValueAsArray()[i]["biaoti"].ValueAsString(); 
                work.GetChild("Text_Zan").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["Zan"].ValueAsInt().ToString();
                work.GetChild("Text_HaoPing").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["GoodRate"].ValueAsInt().ToString();

                work.GetChild("Btn_Dele").visible = false;
                // When IsLingDu is absent, Img_LingDu is left as it was, so a recycled item keeps
                // its earlier visibility.
                if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"] != null)
                {
                    if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"].ValueAsBoolean())
                    {
                        work.GetChild("Img_LingDu").visible = true;
                    }
                    else
                    {
                        work.GetChild("Img_LingDu").visible = false;
                    }
                }
                // Clearing the texture first stops a recycled item from showing the previous
                // work's picture while the new one, built from the item's ZuId, loads.
                work.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader.texture = null;
                (work.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["item"].ValueAsArray()[i]["ZuId"] + "_2.png");
                work.onClick.Add(OnClick);
            }
            
            StartCoroutine(AddTVFarme());
        }
        /// <summary>
        /// Rebuilds the frames from scratch on each refresh: it removes them all, waits for the end
        /// of the frame, then adds one to each list item and to the Return, Last and Next buttons.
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
        /// Item taps are caught by the "ZP" prefix before the button switch; the regex strips
        /// everything but digits and dots, which leaves the item index.
        /// </summary>
        void OnClick(EventContext e)
        {
            var btnStr = (e.sender as GObject).name;
            Debug.Log(btnStr);
            if(btnStr.Substring(0,2) == "ZP")
            {
                int i = int.Parse(System.Text.RegularExpressions.Regex.Replace(btnStr, "[^0-9.]+", ""));

                // MyWorkTwo reads the item and Type from static fields, so both must be set before
                // the component is added; this screen is only hidden, not disposed.
                MyWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[i];
                MyWorkTwo.Type = 5;
                GlobalData.Instance.gameObject.AddComponent<MyWorkTwo>();
                HideAllFarme();
                contentPane.visible = false;
                return;
            }
            switch(btnStr){ 
                case "Btn_Last":
                    PlayClickSound();
                    CurrentPage--;
                    pageindex = CurrentPage;
                    // The label and the buttons change at once, before the new page arrives;
                    // RefreshUI later replaces the list and recomputes totalPage.
                    Text_Page.text = CurrentPage + "/" + totalPage;
                    if(CurrentPage == 1)
                    {
                        Btn_Last.visible = false;
                    }
                    Btn_Next.visible = true;
                    XmlCommand.GetMyWorks(pageindex, 6, loader);
                    loader.StartLoad(RefreshUI, () =>
                    {
                        Dispose();
                    }, false, true);
                    break;
                case "Btn_Next":
                    PlayClickSound();
                    CurrentPage++;
                    pageindex = CurrentPage;
                    Text_Page.text = CurrentPage + "/" + totalPage;
                    // This check still uses the totalPage from the previous response, because
                    // RefreshUI for the new page has not run yet.
                    if(CurrentPage >= totalPage)
                    {
                        Btn_Next.visible = false;
                    }
                    Btn_Last.visible = true;
                    XmlCommand.GetMyWorks(pageindex, 6, loader);
                    loader.StartLoad(RefreshUI, () =>
                    {
                        Dispose();
                    }, false, true);
                    break;
                    case "Btn_Return":
                    Dispose();
                    break;
            }
            
        }
        public override void Update()
        {
            base.Update();
        }
        /// <summary>
        /// Restores the screen beneath. With no LWDYUI attached, LWDYListUI is shown; otherwise
        /// LWDYUI has its coroutines stopped, isFollow cleared and its LingDu coroutine started
        /// anew.
        /// </summary>
        public override void OnDestroy()
        {base.OnDestroy();
            if(GlobalData.Instance.GetComponent<LWDYUI>() == null)
            {
                GlobalData.Instance.GetComponent<LWDYListUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<LWDYListUI>().contentPane.visible = true;
            }
            else
            {
                LWDYUI lwdyUI = GlobalData.Instance.GetComponent<LWDYUI>();
                lwdyUI.StopAllCoroutines();
                lwdyUI.isFollow = false;
                lwdyUI.ShowAllFarme();
                lwdyUI.StartCoroutine(lwdyUI.LingDu());
                lwdyUI.contentPane.visible = true;
            }
        }
    }
}
