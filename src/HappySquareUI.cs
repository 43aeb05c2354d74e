/*
 * Shows a list of works in three categories and opens a detail component for the one tapped. Start
 * queues the background audio and a GetLeYuanList request for category 2, plus the UI asset bundle
 * on the web, and ShowUI runs only once the loader finishes. ShowUI wires the buttons and calls
 * RefreshUI, which rebuilds the list from the loaded JSON. Category buttons change zuclass, fetch
 * that category's list and call RefreshUI again. OnClick routes every tap by sender name, and
 * OnDestroy hands control back to MainUI.
 */
using System.Collections;
using LitJson;
using System.Text.RegularExpressions;
using UnityEngine;
using FairyGUI;

namespace dorronor
{
    public class HappySquareUI : FGUI
    {
        /// <summary>
        /// Category number used both for GetLeYuanList and to pick which detail component an item
        /// click opens; 2 matches Btn_ErGe starting selected and the category-2 request in Start.
        /// </summary>
        int zuclass = 2;


        GButton Btn_ErGe;
        /// <summary>
        /// The tab button currently shown as selected; it is made untouchable so the active
        /// category can't be requested again until another tab takes its place.
        /// </summary>
        GButton SelectBtn;
        GList List_Works;

        /// <summary>
        /// Parsed result of the last GetLeYuanList response, rebuilt on every RefreshUI.
        /// </summary>
        JsonData jd;
        GTextField Text_Tip;
        public void Start()
        {
            // Both requests are queued before StartLoad, so the audio and the list JSON are ready
            // when ShowUI and RefreshUI read them from the loader.
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/map1_kxgc.mp3");
            XmlCommand.GetLeYuanList(2, loader);

            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "happysquareui.unity3d");

                // On the web the screen's package comes from a downloaded asset bundle and is
                // registered only after loading succeeds; a failed load disposes the screen.
                loader.StartLoad(delegate
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "happysquareui.unity3d"));
                    ShowUI();
                }, delegate { Dispose(); });
            }
            else
            {
                // Elsewhere the package is added from local resources at once, and StartLoad only
                // waits for the queued audio and list.
                AddGuiResByLocal("happysquareui");
                loader.StartLoad(ShowUI, delegate { Dispose(); });
            }
        }


        private void ShowUI()
        {
            AddGuiToScreen("HappySquareUI", "HappySquareUI");

            Text_Tip = contentPane.GetChild("Text_Tip").asTextField;
            Text_Tip.text = "精选了12首儿歌";

            //播放背景音乐
            AudioManager.PlayAudioEffectA(loader.GetAudio(GlobalData.LibRemote + "mp3/map1_kxgc.mp3"));
            //创建对象
            Btn_ErGe = contentPane.GetChild("Btn_ErGe").asButton;
            // The screen opens on category 2, so Btn_ErGe starts as the locked, selected tab,
            // matching zuclass.
            SelectBtn = Btn_ErGe;
            SelectBtn.selected = true;
            SelectBtn.touchable = false;
            // All buttons share OnClick, which tells them apart by their GObject name.
            Btn_ErGe.onClick.Add(OnClick);
            contentPane.GetChild("Btn_TongYao").onClick.Add(OnClick);
            contentPane.GetChild("Btn_RaoKouLing").onClick.Add(OnClick);
            contentPane.GetChild("Btn_LingDuBiaoZhun").onClick.Add(OnClick);
            contentPane.GetChild("Btn_MyWork").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);


            RefreshUI();
        }

        private void RefreshUI()
        {
            List_Works = contentPane.GetChild("List_Works").asList;
            // Returns the previous items to the pool so each refresh shows only the current
            // category's entries.
            List_Works.RemoveChildrenToPool();
            jd = JsonMapper.ToObject(loader.GetString("GetLeYuanList"));


            // One list item per element of Data, each supplying ZuId and ShiCiName; an empty Data
            // array leaves the list empty.
            for (int i = 0; i < jd["Data"].ValueAsArray().Count; i++)
            {
                GComponent item = List_Works.AddItemFromPool().asCom;
                //不同平台下标准输出流路径不同，要分别加载
                if (IsWeb)
                {
                    (item.GetChild("Loader_Img").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"].ValueAsArray()[i]["ZuId"] + "_2.png");
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
                {
                    (item.GetChild("Loader_Img").asLoader as MyGLoader).AddUrl("file://" + Application.streamingAssetsPath + "/tangshi/pic/" + jd["Data"].ValueAsArray()[i]["ZuId"] + "_2.png");
                }
                else
                {
                    (item.GetChild("Loader_Img").asLoader as MyGLoader).AddUrl(Application.streamingAssetsPath + "/tangshi/pic/" + jd["Data"].ValueAsArray()[i]["ZuId"] + "_2.png");
                }

                item.GetChild("Text_Name").asTextField.text = jd["Data"].ValueAsArray()[i]["ShiCiName"].ValueAsString();
                // The ZP prefix marks the item as a work for OnClick, which strips the non-digits
                // back out, so ZP17 becomes 17.
                item.name = "ZP" + jd["Data"].ValueAsArray()[i]["ZuId"];
                item.onClick.Add(OnClick);
            }



            // Frames are set up in a coroutine so they are added after this frame ends, once the
            // items just added are in place.
            StartCoroutine(AddTVFarme());
        }

        IEnumerator AddTVFarme()
        {
            yield return new WaitForEndOfFrame();
            // Clears the old frames before rebuilding them for the new list items and the fixed
            // buttons.
            RemoveAllFarme();

            for (int i = 0; i < List_Works.numChildren; i++)
            {
                AddFarme(List_Works.GetChildAt(i), true, 0, -60);
            }
            AddFarme(contentPane.GetChild("Btn_TongYao"), false);
            AddFarme(contentPane.GetChild("Btn_RaoKouLing"), false);
            AddFarme(contentPane.GetChild("Btn_LingDuBiaoZhun"), false);
            AddFarme(contentPane.GetChild("Btn_Return"), false);
            AddFarme(contentPane.GetChild("Btn_MyWork"), false);
            AddFarme(Btn_ErGe, false);
        }
        void OnClick(EventContext e)
        {
            string str = (e.sender as GObject).name;
            Debug.Log(str);
            // Every registered sender's name has at least two characters, which Substring(0, 2)
            // needs.
            if (str.Substring(0, 2) == "ZP")//作品
            {
                // The regex drops everything except digits and dots, so ZP17 parses as 17.
                int zuid = int.Parse(Regex.Replace(str, @"[^0-9.]+", ""));
                // zuclass 1 opens TongYaoUI, 2 opens ErGeUI and 3 opens RaoKouLingUI; any other
                // value ignores the tap. Each branch first loads GetZuWordInfo for the work. It
                // then hides this screen and passes the JSON and zuid through static fields before
                // adding the component.
                if (zuclass == 1)//童谣
                {
                    XmlCommand.GetZuWordInfo(zuid, loader);
                    loader.StartLoad(delegate
                    {
                        HideAllFarme();
                        this.contentPane.visible = false;
                        TongYaoUI.jd = JsonMapper.ToObject(loader.GetString("GetZuWordInfo"));
                        TongYaoUI.zuid = zuid;
                        GlobalData.Instance.gameObject.AddComponent<TongYaoUI>();
                    }, delegate { Dispose(); });
                }
                else if (zuclass == 2)//儿歌
                {
                    XmlCommand.GetZuWordInfo(zuid, loader);
                    loader.StartLoad(delegate
                    {
                        HideAllFarme();
                        this.contentPane.visible = false;
                        ErGeUI.jd = JsonMapper.ToObject(loader.GetString("GetZuWordInfo"));
                        ErGeUI.zuid = zuid;
                        GlobalData.Instance.gameObject.AddComponent<ErGeUI>();
                    }, delegate { Dispose(); });
                }
                else if (zuclass == 3)//绕口令
                {
                    XmlCommand.GetZuWordInfo(zuid, loader);
                    loader.StartLoad(delegate
                    {
                        HideAllFarme();
                        this.contentPane.visible = false;
                        RaoKouLingUI.jd = JsonMapper.ToObject(loader.GetString("GetZuWordInfo"));
                        RaoKouLingUI.zuid = zuid;
                        GlobalData.Instance.gameObject.AddComponent<RaoKouLingUI>();
                    }, delegate { Dispose(); });
                }
            }
            else if (str == "Btn_ErGe")
            {
                PlayClickSound();
                zuclass = 2;
                // Releases the previous tab so it becomes unselected and clickable again before
                // the new tab is locked.
                if (SelectBtn != null)
                {
                    SelectBtn.selected = false;
                    SelectBtn.touchable = true;
                }
                SelectBtn = e.sender as GButton;
                SelectBtn.selected = true;
                SelectBtn.touchable = false;
                Text_Tip.text = "精选了12首儿歌";
                // Requests this category's list again and rebuilds the items through RefreshUI
                // when it arrives; a failed load disposes the screen.
                XmlCommand.GetLeYuanList(2, loader);
                loader.StartLoad(RefreshUI, delegate { Dispose(); }, false, true);
            }
            else if (str == "Btn_TongYao")
            {
                PlayClickSound();
                zuclass = 1;
                if (SelectBtn != null)
                {
                    SelectBtn.selected = false;
                    SelectBtn.touchable = true;
                }
                SelectBtn = e.sender as GButton;
                SelectBtn.selected = true;
                SelectBtn.touchable = false;
                Text_Tip.text = "精选了12首童谣";
                // Btn_TongYao maps to category 1, the same number the item branch uses for
                // TongYaoUI.
                XmlCommand.GetLeYuanList(1, loader);
                loader.StartLoad(RefreshUI, delegate { Dispose(); }, false, true);
            }
            else if (str == "Btn_RaoKouLing")
            {
                PlayClickSound();
                zuclass = 3;
                if (SelectBtn != null)
                {
                    SelectBtn.selected = false;
                    SelectBtn.touchable = true;
                }
                SelectBtn = e.sender as GButton;
                SelectBtn.selected = true;
                SelectBtn.touchable = false;
                Text_Tip.text = "精选了12首绕口令";
                XmlCommand.GetLeYuanList(3, loader);
                loader.StartLoad(RefreshUI, delegate { Dispose(); }, false, true);
            }
            else if (str == "Btn_LingDuBiaoZhun")
            {
                // Only plays the click sound; no category or screen change follows.
                PlayClickSound();
            }
            else if (str == "Btn_Return")
            {
                // Closes this screen; restoring MainUI happens in OnDestroy rather than here.
                Dispose(true);
            }
            else if (str == "Btn_MyWork")
            {
                PlayClickSound();
                HideAllFarme();
                // This screen is hidden rather than disposed, so it stays in place behind
                // MyLeYuanWork.
                this.contentPane.visible = false;
                GlobalData.Instance.gameObject.AddComponent<MyLeYuanWork>();
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Requires a MainUI component on GlobalData.Instance's GameObject; its music, frames
            // and visibility are restored as this screen goes away.
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
        }
    }
}
