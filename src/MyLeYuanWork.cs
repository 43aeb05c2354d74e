/*
 * Shows the user's works for one category at a time, twelve items to a screen page. Each server
 * request, numbered by PostPage, returns a block that RefreshUI treats as up to five screen pages
 * and slices locally. Start requests the first block for zuclass 4 along with the UI package;
 * ShowUI wires the buttons and calls RefreshUI, which rebuilds the list from jd and sets the
 * paging buttons. Next and Last move CurrentPage and request a new block only when they cross a
 * five-page boundary, while the category buttons reset both counters and request again. Tapping an
 * item opens MyWorkTwo or MyWork depending on its ZuId.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using LitJson;
using UnityEngine;
namespace dorronor
{
    public class MyLeYuanWork : FGUI
    {
        /// <summary>
        /// Holds the current block; it is kept across page changes that stay inside that block, and
        /// OnClick and OnDelClick index into it.
        /// </summary>
        JsonData jd;
        GList List_Work;
        private int pageindex=1;
        /// <summary>
        /// The screen page shown, starting at 1; PostPage is the block that holds it, equal to
        /// ceil(CurrentPage / 5).
        /// </summary>
        private int CurrentPage = 1 ;
        int totalPage;
        /// <summary>
        /// The category passed as GetMyWorks' second argument; 4 matches Btn_MyWork, which ShowUI
        /// preselects, and each category button sets its own value.
        /// </summary>
        private int zuclass = 4;
        GButton Btn_Last;
        GButton Btn_Next;
        GTextField Text_Page;
        GTextField Text_ZPCount;
        GTextField Text_ZanCount;
        GTextField Text_WeiXinZanCount;
        int PostPage = 1;
        GButton Btn_MyWork;
        /// <summary>
        /// The selected category button, made untouchable while selected so it cannot be tapped
        /// again.
        /// </summary>
        GButton SelectBtn;
        /// <summary>
        /// Set by OnDelClick so that OnClick ignores exactly one following call and then clears the
        /// flag.
        /// </summary>
        bool IsDelClcik;
        public void Start()
        {
            // Queued before StartLoad so the first block arrives with the UI package and RefreshUI
            // can read it when ShowUI calls it.
            XmlCommand.GetMyWorks(PostPage, zuclass, loader);
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "myleyuanwork.unity3d");
                loader.StartLoad(() => {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "myleyuanwork.unity3d"));
                    ShowUI();
                }, () =>
                {
                    Dispose();
                });
            }
            else
            {
                AddGuiResByLocal("myleyuanwork");
                loader.StartLoad(ShowUI, () =>
                {
                    Dispose();
                });
            }
        } 
        
        /// <summary>
        /// Every button shares OnClick, which tells them apart by name; the paging buttons start
        /// hidden, and RefreshUI shows the ones that apply.
        /// </summary>
        void ShowUI()
        {
            AddGuiToScreen("MyLeYuanWork", "MyLeYuanWork");  
            Btn_MyWork = contentPane.GetChild("Btn_MyWork").asButton;
            // Preselected to match the starting zuclass of 4.
            Btn_MyWork.selected = true;
            Btn_MyWork.touchable = false;
            SelectBtn = Btn_MyWork;
            Btn_Last = contentPane.GetChild("Btn_Last").asButton ;
            Btn_Next = contentPane.GetChild("Btn_Next").asButton ;
            Btn_Last.onClick.Add(OnClick);
            Btn_Next.onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_MyWork").onClick.Add(OnClick);
            contentPane.GetChild("Btn_ErGe").onClick.Add(OnClick);
            contentPane.GetChild("Btn_TongYao").onClick.Add(OnClick);
            contentPane.GetChild("Btn_RaoKouLing").onClick.Add(OnClick);
            contentPane.GetChild("Btn_TangShi").onClick.Add(OnClick);
            Btn_Last.visible = false;
            Btn_Next.visible = false;
            Text_ZPCount = contentPane.GetChild("Text_ZPCount").asTextField;
            Text_ZanCount = contentPane.GetChild("Text_ZanCount").asTextField;
            Text_WeiXinZanCount = contentPane.GetChild("Text_WeiXinZanCount").asTextField;
            Text_Page = contentPane.GetChild("Text_Page").asTextField;
            List_Work = contentPane.GetChild("List_Work").asList;
             
            RefreshUI();
        }
        void RefreshUI()
        {
            // Parsing only when the loader holds a GetMyWorks result lets a page change inside the
            // current block reuse jd without a new request.
            if(loader.GetString("GetMyWorks",false) != null)
            {
                jd = JsonMapper.ToObject(loader.GetString("GetMyWorks",true));
            }
            // Example: a total of 61 gives 61 / 12 = 5.08, rounded up to 6 pages, and page 6 is
            // the first page of block 2; a total of 0 is raised to 1 below.
            totalPage = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt() / 12.0f);
            Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString();
            Text_ZanCount.text = jd["Data"]["zan"].ValueAsInt().ToString();
            Text_WeiXinZanCount.text = jd["Data"]["wxzan"].ValueAsInt().ToString();
            if (totalPage == 0)
            {
                totalPage = 1;
            }
            // Button rule: with a single page, both buttons are hidden; on or past the last page,
            // only Last shows; otherwise Next shows, and Last shows from page 2 onward.
            if (totalPage == 1)
            {
                Btn_Next.visible = false;
                Btn_Last.visible = false;
            }
            else
            {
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
                    }else
                    {
                        Btn_Last.visible = false;
                    }
                }
            }
            Text_Page.text = CurrentPage + "/" + totalPage;
            List_Work.RemoveChildrenToPool();
            int i = -1;
            if (jd["Data"]["item"].Count != 0)
            {
                // Slices twelve items from the block, starting at 12 times the page's position
                // within its block. Example: CurrentPage 7 with PostPage 2 gives 12 * (7 - 1 - 5)
                // = 12, so items 12 to 23.
                for (int k = 12 * (CurrentPage - 1 - (PostPage - 1) * 5); k < 12 * (CurrentPage - 1 - (PostPage - 1) * 5) + 12; k++)
                {
                    // Stops early on a short last page; for example, a block of 15 items shown on
                    // its second page yields only items 12 to 14.
                    if (k >= jd["Data"]["item"].ValueAsArray().Count)
                    {
                        break;
                    }
                    i++;
                    GComponent _Work = null;
                    _Work = List_Work.AddItemFromPool().asCom;
                    _Work.GetChild("Text_ShiName").asTextField.text = jd["Data"]["item"].ValueAsArray()[k]["biaoti"].ValueAsString();
                    _Work.GetChild("Text_Zan").asTextField.text = jd["Data"]["item"].ValueAsArray()[k]["Zan"].ValueAsInt().ToString();
                    _Work.GetChild("Text_HaoPing").asTextField.text = jd["Data"]["item"].ValueAsArray()[k]["GoodRate"].ValueAsInt().ToString();
                    // When IsLingDu is absent, Img_LingDu stays as the recycled item had it.
                    if (jd["Data"]["item"].ValueAsArray()[k]["IsLingDu"] != null)
                    {
                        if (jd["Data"]["item"].ValueAsArray()[k]["IsLingDu"].ValueAsBoolean())
                        {
                            _Work.GetChild("Img_LingDu").visible = true;
                        }
                        else
                        {
                            _Work.GetChild("Img_LingDu").visible = false;
                        }
                    }
                    // Cleared before the new URL is added so that a recycled item does not show
                    // the previous picture.
                    _Work.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader.texture = null;
                    (_Work.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["item"].ValueAsArray()[k]["ZuId"] + "_2.png");
                    // i counts the items added from 0, so this name always equals "ZP" plus k, the
                    // item's index in jd's array, which OnClick parses back.
                    _Work.name = "ZP" + (12 * (CurrentPage - 1 - (PostPage - 1) * 5) + i);
                    _Work.GetChild("Btn_Dele").visible = false;
                    _Work.onClick.Add(OnClick);
                }
            }
            StartCoroutine(AddTVFarme());
        }
        /// <summary>
        /// Frames are rebuilt after each refresh: all are removed, then, after the end of the
        /// frame, they are added again to each list item and to the paging, category and Return
        /// buttons.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            RemoveAllFarme();
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_Work.numChildren; i++)
            {
                AddFarme(List_Work.GetChildAt(i), true, 0, -60);
            }
            AddFarme(Btn_Last);
            AddFarme(Btn_Next);
            AddFarme(Btn_MyWork);
            AddFarme(contentPane.GetChild("Btn_TongYao"));
            AddFarme(contentPane.GetChild("Btn_RaoKouLing"));
            AddFarme(contentPane.GetChild("Btn_ErGe"));
            AddFarme(contentPane.GetChild("Btn_TangShi"));
            AddFarme(contentPane.GetChild("Btn_Return"));
        }
        /// <summary>
        /// The index comes from the digits in the sender's name and is used in jd's item array.
        /// </summary>
        void OnDelClick(EventContext e)
        {
            var btnStr = (e.sender as GObject).name;
            Debug.Log(btnStr);
            int i = int.Parse(System.Text.RegularExpressions.Regex.Replace(btnStr, "[^0-9.]+", ""));
            // The flag is set before the checks, so even a refused delete makes OnClick ignore its
            // next call.
            IsDelClcik = true;
            // Works flagged IsLingDu or IsSelf are refused with a tip, and no request is sent.
            if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"].ValueAsBoolean())
            {
                GlobalData.Instance.popTip.Show("您的宝宝作品已被评为领读作品，不能删除！", PopType.POPTYPE_RIGTH_CLOSE);
                return;
            }
            if (jd["Data"]["item"].ValueAsArray()[i]["IsSelf"].ValueAsBoolean())
            {
                GlobalData.Instance.popTip.Show("您的宝宝作品正在自荐领读员中，不能删除！", PopType.POPTYPE_RIGTH_CLOSE);
                return;
            }
            // The delete request goes out only after the user confirms in the popup; the callback
            // captures i and uses it against jd at that moment.
            GlobalData.Instance.popTip.Show("删除后获得的小红花数将减少，建议重新录音上传作品覆盖老作品。确定删除吗？", PopType.POPTYPE_CONFIRM_CANCEL, () => {
                XmlCommand.DeleteSound(jd["Data"]["item"].ValueAsArray()[i]["Id"].ValueAsInt(), loader);
                loader.StartLoad(() =>
                {
                    JsonData j = JsonMapper.ToObject(loader.GetString("DeleteSound", true));
                    // Code 0 means success. The list then restarts at page 1 of block 1 (ceil(1 /
                    // 5) = 1), and loader.Init runs before the new request is queued. Any other
                    // code shows the server's Msg.
                    if (j["Code"].ValueAsInt() == 0)
                    {
                        CurrentPage = 1;
                        PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
                        loader.Init();
                        XmlCommand.GetMyWorks(PostPage, zuclass, loader);

                        loader.StartLoad(RefreshUI, () =>
                        {
                            Dispose();
                        }, false, true);
                    }
                    else
                    {
                        GlobalData.Instance.popTip.Show(j["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE);
                    }
                }, () =>
                {
                    Dispose();
                }, false, true);
            });
        }
        void OnClick(EventContext e)
        {
            var btnStr = (e.sender as GObject).name;
            Debug.Log(btnStr);
            if(IsDelClcik)
            {
                IsDelClcik = false;
                return;
            }
            switch (btnStr)
            {
                case "Btn_Last":
                    CurrentPage--;
                    // Going back across a block boundary, for example from page 6 to page 5, needs
                    // the previous block: PostPage becomes ceil(5 / 5) = 1, and RefreshUI starts
                    // at 12 * (5 - 1) = 48, the last twelve items of that block. Otherwise
                    // StartLoad runs without a new request, and RefreshUI slices jd again.
                    if (CurrentPage % 5 == 0)
                    {
                        PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
                        XmlCommand.GetMyWorks(PostPage, zuclass, loader);
                    }
                    loader.StartLoad(RefreshUI, () =>
                    {
                        Dispose();
                    }, false, true);
                    break;
                case "Btn_Next":
                    CurrentPage++; 
                    // Pages 6, 11, 16 and so on open a new block; for example, page 6 sets
                    // PostPage to ceil(6 / 5) = 2, and RefreshUI starts at item 0 of that block.
                    if (CurrentPage % 5 == 1)
                    {
                        PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
                        XmlCommand.GetMyWorks(PostPage, zuclass, loader);
                    }
                    loader.StartLoad(RefreshUI, () =>
                    {
                        Dispose();
                    }, false, true);
                    break;
                case "Btn_Return":
                    Dispose();
                    break;
                // Each category case takes the same steps: set zuclass, move the selected state
                // from SelectBtn to the tapped button, hide paging until RefreshUI decides,
                // restart at page 1 of block 1, and request.
                case "Btn_TangShi":
                    zuclass = 0;
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = (e.sender as GButton);
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    Btn_Last.visible = false;
                    Btn_Next.visible = false;
                    CurrentPage = 1;
                    PostPage = 1;
                    XmlCommand.GetMyWorks(PostPage, zuclass, loader);
                    loader.StartLoad(RefreshUI, () =>
                    {
                        Dispose();
                    }, false, true);
                    break;
                case "Btn_MyWork":
                    zuclass = 4;
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = (e.sender as GButton);
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    Btn_Last.visible = false;
                    Btn_Next.visible = false;
                    CurrentPage = 1;
                    PostPage = 1;
                    XmlCommand.GetMyWorks(PostPage, zuclass, loader);
                    loader.StartLoad(RefreshUI, () =>
                    {
                        Dispose();
                    }, false, true);
                    break;
                case "Btn_ErGe":
                    zuclass = 2;
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = (e.sender as GButton);
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    Btn_Last.visible = false;
                    Btn_Next.visible = false;
                    CurrentPage = 1;
                    PostPage = 1;
                    XmlCommand.GetMyWorks(PostPage, zuclass, loader);
                    loader.StartLoad(RefreshUI, () =>
                    {
                        Dispose();
                    }, false, true);
                    break;
                case "Btn_TongYao":
                    zuclass = 1;
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = (e.sender as GButton);
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    Btn_Last.visible = false;
                    Btn_Next.visible = false;
                    CurrentPage = 1;
                    PostPage = 1;
                    XmlCommand.GetMyWorks(PostPage, zuclass, loader);
                    loader.StartLoad(RefreshUI, () =>
                    {
                        Dispose();
                    }, false, true);   break;
                case "Btn_RaoKouLing":
                    zuclass = 3;
                    if (SelectBtn != null)
                    {
                        SelectBtn.selected = false;
                        SelectBtn.touchable = true;
                    }
                    SelectBtn = (e.sender as GButton);
                    SelectBtn.selected = true;
                    SelectBtn.touchable = false;
                    Btn_Last.visible = false;
                    Btn_Next.visible = false;
                    CurrentPage = 1;
                    PostPage = 1;
                    XmlCommand.GetMyWorks(PostPage, zuclass, loader);
                    loader.StartLoad(RefreshUI, () =>
                    {
                        Dispose();
                    }, false, true);
                    break;
                default:
                    {
                        // For item taps, the screen is hidden first whatever the item, then the
                        // digits in the name give q, the index into jd's item array.
                        if (btnStr.Substring(0, 2) == "ZP")
                        {
                            HideAllFarme();
                            contentPane.visible = false;
                            int q = int.Parse(System.Text.RegularExpressions.Regex.Replace(btnStr, "[^0-9.]+", ""));
                            // A ZuId above 500 opens MyWorkTwo, with Type chosen by range: 501–600
                            // gives 4, 601–700 gives 2, 701–800 gives 1, 801–900 gives 3 and
                            // 901–1000 gives 5, so 650 gives 2. Above 1000, Type keeps its earlier
                            // static value. A ZuId up to 500 opens MyWork, with the item set on
                            // the new component.
                            if (jd["Data"]["item"].ValueAsArray()[q]["ZuId"].ValueAsInt() > 500)
                            {
                                MyWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[q];
                                if (jd["Data"]["item"].ValueAsArray()[q]["ZuId"].ValueAsInt() >= 501 && jd["Data"]["item"].ValueAsArray()[q]["ZuId"].ValueAsInt() <= 600)
                                {
                                    MyWorkTwo.Type = 4;
                                }
                                else if(jd["Data"]["item"].ValueAsArray()[q]["ZuId"].ValueAsInt() >= 601 && jd["Data"]["item"].ValueAsArray()[q]["ZuId"].ValueAsInt() <= 700){
                                    MyWorkTwo.Type = 2;
                                }
                                else if (jd["Data"]["item"].ValueAsArray()[q]["ZuId"].ValueAsInt() >= 701 && jd["Data"]["item"].ValueAsArray()[q]["ZuId"].ValueAsInt() <= 800)
                                {
                                    MyWorkTwo.Type = 1;
                                }
                                else if(jd["Data"]["item"].ValueAsArray()[q]["ZuId"].ValueAsInt() >= 801 && jd["Data"]["item"].ValueAsArray()[q]["ZuId"].ValueAsInt() <= 900)
                                {
                                    MyWorkTwo.Type = 3;
                                }else if(jd["Data"]["item"].ValueAsArray()[q]["ZuId"].ValueAsInt() >= 901 && jd["Data"]["item"].ValueAsArray()[q]["ZuId"].ValueAsInt() <= 1000)
                                {
                                    MyWorkTwo.Type = 5;
                                }
                                GlobalData.Instance.gameObject.AddComponent<MyWorkTwo>();
                            }else
                            {
                                GlobalData.Instance.gameObject.AddComponent<MyWork>().ZPObj = jd["Data"]["item"].ValueAsArray()[q]; 
                            }
                            
                        }
                        break;
                    }
            } 
        }
        public override void Update()
        {
            base.Update();
        }
        /// <summary>
        /// Reveals the first screen found in the order ErGeUI, RaoKouLingUI, TongYaoUI,
        /// HappySquareUI, falling back to MainUI, which also gets PlayBackGround called.
        /// </summary>
        public override void OnDestroy()
        {base.OnDestroy();
            if (GlobalData.Instance.gameObject.GetComponent<ErGeUI>() != null)
            {
                GlobalData.Instance.gameObject.GetComponent<ErGeUI>().ShowAllFarme();
                GlobalData.Instance.gameObject.GetComponent<ErGeUI>().contentPane.visible = true;
            }else if(GlobalData.Instance.gameObject.GetComponent<RaoKouLingUI>() != null)
            {
                GlobalData.Instance.gameObject.GetComponent<RaoKouLingUI>().ShowAllFarme();
                GlobalData.Instance.gameObject.GetComponent<RaoKouLingUI>().contentPane.visible = true;
            }else if(GlobalData.Instance.gameObject.GetComponent<TongYaoUI>()!= null)
            {
                GlobalData.Instance.gameObject.GetComponent<TongYaoUI>().ShowAllFarme();
                GlobalData.Instance.gameObject.GetComponent<TongYaoUI>().contentPane.visible = true;
            }else if(GlobalData.Instance.gameObject.GetComponent<HappySquareUI>()!=null)
            {
                GlobalData.Instance.gameObject.GetComponent<HappySquareUI>().ShowAllFarme();
                GlobalData.Instance.gameObject.GetComponent<HappySquareUI>().contentPane.visible = true;
            }else
            {
                GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
            }
        }
    }
}
