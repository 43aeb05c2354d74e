/*
 * Shows the stories as a scrollable list of numbered covers with titles from a JSON list, lets
 * left and right actions move a highlight frame across them, and opens DZGPlayUI for the chosen
 * story. Awake queues the background clip, the list request and the UI package. ShowUI parses the
 * Data array and builds one item per entry, naming each DZG plus its 1-based number, and OnClick
 * parses that number back to index the same array. Users without VIP get a parent confirmation
 * instead of playback. Closing restores MainUI, just as DZGPlayUI restores this screen when it
 * closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    public class DiZiGuiListUI : FGUI
    {
        public GList List_DZG;
        /// <summary>
        /// Parsed list response; entry i of its Data array is story i+1.
        /// </summary>
        private JsonData jd;
        private GComponent currerntCom;
        private int CurrentNum;
        /// <summary>
        /// Index of the item that holds the highlight frame, kept between 0 and numChildren-1.
        /// </summary>
        private int num = 0;

        public void Awake()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/map4_dzg.mp3", "dzg");
            }
            else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/mp3/map4_dzg.mp3", "dzg");
            }
            else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/mp3/map4_dzg.mp3", "dzg");
            }

            // ShowUI reads this request's text under the key GetChengyuList.
            XmlCommand.GetChengyuList(2, loader);
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "diziguilistui.unity3d");

                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "diziguilistui.unity3d"));
                    // After the bundle's package is registered, a second StartLoad runs before
                    // ShowUI; a failure at either stage closes the screen.
                    loader.StartLoad(ShowUI, () => { Dispose(true); });
                }, () => { Dispose(true); });
            }
            else
            {
                AddGuiResByLocal("diziguilistui");
                loader.StartLoad(ShowUI, () => { Dispose(true); });
            }
        }


        public void ShowUI()
        {
            AddGuiToScreen("DiZiGuiListUI", "DiZiGuiListUI");
            AudioManager.PlayAudioEffectA(loader.GetAudio("dzg"));
            List_DZG = contentPane.GetChild("List_DZG").asList;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            jd = JsonMapper.ToObject(loader.GetString("GetChengyuList"));

            int ChengyuNum = jd["Data"].ValueAsArray().Count;
            List_DZG.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"].ValueAsArray().Count; i++)
            {
                GComponent compent = List_DZG.AddItemFromPool().asCom;
                compent.GetChild("Text_DZG").asTextField.text = jd["Data"].ValueAsArray()[i]["Title"].ValueAsString();
                // Strips spaces and both ASCII and full-width punctuation from the title, so a
                // title like "A, B!" shows as "AB".
                compent.GetChild("Text_DZG").asTextField.text = System.Text.RegularExpressions.Regex.Replace(compent.GetChild("Text_DZG").asTextField.text, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\""‘’“”()（）-]", "");

                compent.GetChild("Kuang").visible = false;
                ((MyGLoader)compent.GetChild("Loader_Img").asLoader).AddUrl(GlobalData.LibRemote + "dzg/pic/" + (i + 1) + ".png");
                compent.GetChild("Text_Num").asTextField.text = "" + (i + 1);
                // OnClick finds the story from this name.
                compent.name = "DZG" + (i + 1);
                // Removing the handler before adding it keeps pooled items from collecting
                // duplicate click handlers.
                compent.onClick.Remove(OnClick);
                if (GlobalData.IsVIP)
                {
                    compent.GetChild("Img_Vip").visible = false;
                    compent.GetChild("Text_Tip").asTextField.text = "";

                }
                else
                {
                    compent.GetChild("Img_Vip").visible = true;
                    compent.GetChild("Text_Tip").asTextField.text = "";
                }
                compent.onClick.Add(OnClick);
            }
            StartCoroutine(AddTVFarme());
        }

        IEnumerator AddTVFarme()
        {
            // Waits to the end of the frame so the new items are laid out before their frames are
            // placed.
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_DZG.numChildren; i++)
            {
                AddFarme(List_DZG.GetChildAt(i), true, 0, -100f);
            }
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
            LeftDownAction = () =>
            {
                // The highlight moves only when the focused element is a list item; otherwise the
                // frame just returns to item num. A move rebuilds every frame shifted by -posX so
                // the frames follow the scrolled items.
                if (raycom.parent == List_DZG)
                {
                    // num is clamped to 0 at the left end; the right action clamps it to the last
                    // index.
                    num--;
                    if (num <= 0)
                    {
                        num = 0;
                    }
                    List_DZG.ScrollToView(num, true);
                    RemoveAllFarme();
                    for (int i = 0; i < List_DZG.numChildren; i++)
                    {
                        AddFarme(List_DZG.GetChildAt(i), true, -List_DZG.scrollPane.posX, -100f);
                    }
                    AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
                    ShowFarme(List_DZG.GetChildAt(num).asCom);
                }
                else
                {
                    ShowFarme(List_DZG.GetChildAt(num).asCom);
                }
            };
            RightDownAction = () =>
            {
                if (raycom.parent == List_DZG)
                {
                    num++;
                    if (num >= List_DZG.numChildren)
                    {
                        num = List_DZG.numChildren - 1;
                    }
                    List_DZG.ScrollToView(num, true);
                    RemoveAllFarme();
                    for (int i = 0; i < List_DZG.numChildren; i++)
                    {
                        AddFarme(List_DZG.GetChildAt(i), true, -List_DZG.scrollPane.posX, -100f);
                    }
                    AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
                    ShowFarme(List_DZG.GetChildAt(num).asCom);
                }
                else
                {
                    ShowFarme(List_DZG.GetChildAt(num).asCom);
                }
            };
        }


        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);

            // Substring(0, 3) needs a name of at least three characters; both clickable names meet
            // this.
            if (name.Substring(0, 3) == "DZG")
            {
                if (!GlobalData.IsVIP)
                {
                    HideAllFarme();
                    JiaZhangQueRen compent = GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>();
                    // Confirming opens the VIP screen; cancelling restores the frames hidden
                    // above.
                    compent.ConfirmAction = () =>
                    {

                        GlobalData.Instance.gameObject.AddComponent<VIPUI>();
                    };
                    compent.CanelAction = () =>
                    {
                        ShowAllFarme();
                    };
                    return;
                }
                // Removes the non-digits from the name, so DZG12 gives 12, and the page count is
                // read from Data index 11.
                int num = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
                Debug.Log("num:" + num);
                HideAllFarme();
                contentPane.visible = false;
                // The fields are set after AddComponent but before DZGPlayUI's Start, which Unity
                // calls later, so Start sees the chosen story and its page count.
                DZGPlayUI DZGUI = GlobalData.Instance.gameObject.AddComponent<DZGPlayUI>();
                DZGUI.maxcount = jd["Data"].ValueAsArray()[num - 1]["Mp3Num"].ValueAsInt();
                DZGUI.currentnum = num;

            }
            else if (name == "Btn_Return")
            {
                Dispose(true);
            }
        }


        public override void Update()
        {
            base.Update();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Hands control back to MainUI by restoring its frames, background music and pane.
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;

        }
    }
}
