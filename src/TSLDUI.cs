/*
 * Shows a paged list of works, twelve rows per page, from a GetNewLingDu response, with each row's
 * avatar, age, nickname and city. Start loads the UI package, from an asset bundle on web and from
 * local resources otherwise, and queues the request for currentPage on the same loader. ShowUI
 * runs only after that load finishes; it wires the buttons once and then calls Init. Init parses
 * the response into jd and rebuilds the counters, page label and list. The paging buttons update
 * currentPage and the button visibility, then queue a new request and rerun Init. Any load failure
 * disposes the screen.
 */
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    public class TSLDUI : FGUI
    {
        GList List_Works;
        GButton Btn_Last;
        GButton Btn_Next;
        /// <summary>
        /// Set in Init from the response's total, so it is zero until the first response is parsed.
        /// </summary>
        int totalPage;
        /// <summary>
        /// The page number is 1-based and is sent with every GetNewLingDu request.
        /// </summary>
        int currentPage = 1;
        int zuid;

        /// <summary>
        /// Holds the latest parsed response and is replaced on every Init.
        /// </summary>
        public JsonData jd;

        GTextField Text_LDZPCount;
        GTextField Text_LDPeopleCount;

        int currentType;


        GTextField Text_Page;

       public void Start()
        {
            if (IsWeb)
            {
                // The bundle and the data request are both queued before StartLoad, so a single
                // load fetches both and ShowUI sees both.
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "tsldui.unity3d");
                XmlCommand.GetNewLingDu(currentPage, loader);
                loader.StartLoad(() => {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "tsldui.unity3d"));
                    ShowUI();
                }, () => { Dispose(false); }, true);
            }
            else
            {
                // The local package is added at once, but the data still comes through the loader,
                // so ShowUI waits on StartLoad.
                AddGuiResByLocal("tsldui");
                XmlCommand.GetNewLingDu(currentPage, loader);
                loader.StartLoad(ShowUI, () => { Dispose(false); }, true);
            }
        }

        void ShowUI()
        {
            AddGuiToScreen("TSLDUI", "TSLDUI");
            Btn_Last = contentPane.GetChild("Btn_Last").asButton;
            Btn_Next = contentPane.GetChild("Btn_Next").asButton;
            Btn_Last.onClick.Add(OnClick);
            Btn_Next.onClick.Add(OnClick);
            // The screen opens on page 1, so there is no earlier page to go to.
            Btn_Last.visible = false;

            Text_LDZPCount = contentPane.GetChild("Text_LDZPCount").asTextField;
            Text_LDPeopleCount = contentPane.GetChild("Text_LDPeopleCount").asTextField;

            Text_Page = contentPane.GetChild("Text_Page").asTextField;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);

            // Init also reruns on every page change, so the listeners above are added only once
            // here.
            Init();
        }


        void Init()
        {
            // Reads the response text the loader holds under the GetNewLingDu key.
            jd = JsonMapper.ToObject(loader.GetString("GetNewLingDu"));
            Text_LDZPCount.text = jd["Data"]["zuopin"].ValueAsInt().ToString();
            Text_LDPeopleCount.text = jd["Data"]["total"].ValueAsInt().ToString();

            // For example, a total of 25 gives 25 / 12f = 2.08, which rounds up to 3 pages. A
            // total of 0 gives 0 pages, so Next is hidden on page 1. Init only ever hides Next and
            // never shows it again.
            totalPage = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt() / 12f);
            Text_Page.text = currentPage + "/" + totalPage;
            if (currentPage >= totalPage)
            {
                Btn_Next.visible = false;
            }

            List_Works = contentPane.GetChild("List_Works").asList;
            // Returns the previous page's rows to the pool, so the list holds only this response's
            // items.
            List_Works.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"]["item"].Count; i++)
            {
                GComponent com_item = List_Works.AddItemFromPool().asCom;
                // The uploaded face is shown when IsFace is 1 or 2, or when the row is the current
                // user's own. Any other row gets a default avatar from LibRemote.
                if (jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 2 || jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1 || GlobalData.Uid == jd["Data"]["item"].ValueAsArray()[i]["UserId"].ValueAsString()) 
                {
                    (com_item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.PostServer + "/" + jd["Data"]["item"].ValueAsArray()[i]["Face"], false);
                }
                else
                {
                    (com_item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "游客头像.png", false);
                }
                // Age defaults to 1 without a Birthday. Otherwise the birth year counts as age 1,
                // so a birth year five years before the current year gives 6. The first four
                // characters of Birthday must parse as an integer, or int.Parse throws.
                int age = 1;
                if (jd["Data"]["item"].ValueAsArray()[i]["Birthday"] != null)
                {
                    age = System.DateTime.Now.Year - int.Parse(jd["Data"]["item"].ValueAsArray()[i]["Birthday"].ValueAsString().Substring(0, 4)) + 1;
                }
                com_item.GetChild("Text_AgeAndName").asTextField.text = age + "岁  " + jd["Data"]["item"].ValueAsArray()[i]["NickName"];
                if (jd["Data"]["item"].ValueAsArray()[i]["City"] != null)
                {
                    com_item.GetChild("Text_City").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString();
                }
                else
                {
                    com_item.GetChild("Text_City").asTextField.text = "未填写城市";
                }
                // The ZP prefix lets OnClick tell list rows apart from buttons.
                com_item.name = "ZP" + i;
                com_item.onClick.Add(OnClick);
            }
        }

        void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            // Clicks on list rows stop here and do nothing.
            if (name.Substring(0, 2) == "ZP")
            {
                return;
            }
            switch (name)
            {
                case "Btn_Return":
                    Dispose(false);
                    break;
                case "Btn_Last":
                    PlayClickSound();
                    // The page label and buttons change before the request for the new page
                    // completes; Init then refills from the new jd.
                    currentPage--;
                    Text_Page.text = currentPage + "/" + totalPage;
                    Btn_Next.visible = true;
                    if (currentPage <= 1)
                    {
                        Btn_Last.visible = false;
                    }
                    XmlCommand.GetNewLingDu(currentPage, loader);
                    loader.StartLoad(Init, () => { Dispose(false); }, false, true);
                    break;
                case "Btn_Next":
                    PlayClickSound();
                    // Btn_Next is hidden once currentPage reaches totalPage, which keeps the page
                    // from passing the last one.
                    currentPage++;
                    Text_Page.text = currentPage + "/" + totalPage;
                    Btn_Last.visible = true;
                    if (currentPage >= totalPage)
                    {
                        Btn_Next.visible = false;
                    }
                    XmlCommand.GetNewLingDu(currentPage, loader);
                    loader.StartLoad(Init, () => { Dispose(false); }, false, true);
                    break;
                default:
                    break;
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }

}
