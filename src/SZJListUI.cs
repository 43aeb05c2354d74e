/*
 * Builds a list screen from the data returned by XmlCommand.GetChengyuList, with one clickable
 * item per element of Data. A tap opens a SZJPlayUI for that item when GlobalData.IsVIP is set,
 * and a parent-confirmation dialog otherwise. Awake queues an intro clip, the list request and the
 * UI package, and ShowUI fills the list once loading completes. A coroutine then attaches focus
 * frames and installs left and right handlers that move the shared num index through the list, and
 * OnDestroy hands control back to MainUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using LitJson;

namespace dorronor
{
    public class SZJListUI : FGUI
    {
        public GList List_SZJ;
        /// <summary>
        /// Parsed list response; OnClick later reads Mp3Num from it, so it must stay set after
        /// ShowUI.
        /// </summary>
        JsonData jd;
        GComponent currerntCom;
        /// <summary>
        /// Index of the focused list item for the left and right handlers, kept within
        /// 0..numChildren-1 and starting at 0.
        /// </summary>
        int num;

        public void Awake()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/map3_szj.mp3", "szj");
            }
            else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/mp3/map3_szj.mp3", "szj");
            }
            else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/mp3/map3_szj.mp3", "szj");
            }

            // Queues the list request on the same loader; ShowUI reads its text back through
            // loader.GetString("GetChengyuList").
            XmlCommand.GetChengyuList(1, loader);


            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "szjlistui.unity3d");
                // The first pass must finish and register the bundle's UI package before the
                // nested StartLoad calls ShowUI. A failed load disposes the component.
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "szjlistui.unity3d"));

                    loader.StartLoad(ShowUI);

                }, () => { Dispose(true); });
            }
            else
            {
                // Locally the package is added up front, so ShowUI only waits for the queued audio
                // and list.
                AddGuiResByLocal("szjlistui");

                loader.StartLoad(ShowUI, ()=> { Dispose(true); });
            }
        }
        public void ShowUI()
        {

            AddGuiToScreen("SZJListUI", "SZJListUI");
            AudioManager.PlayAudioEffectA(loader.GetAudio("szj"));
            List_SZJ = contentPane.GetChild("List_SZJ").asList;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            jd = JsonMapper.ToObject(loader.GetString("GetChengyuList"));
            // Returns earlier items to the pool so that filling the list again does not duplicate
            // entries.
            List_SZJ.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"].ValueAsArray().Count; i++)
            {
                FairyGUI.GComponent com = List_SZJ.AddItemFromPool().asCom;
                com.GetChild("Text_SZJ").asTextField.text = jd["Data"].ValueAsArray()[i]["Title"].ValueAsString();
                // Removes spaces, brackets and the Chinese and ASCII punctuation in the character
                // class, leaving only the other characters of the title.
                com.GetChild("Text_SZJ").asTextField.text = System.Text.RegularExpressions.Regex.Replace(com.GetChild("Text_SZJ").asTextField.text, "[ \\[ \\] \\^ \\-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\"‘’“”()（）-]", "");
                com.GetChild("Kuang").visible = false;
                (com.GetChild("Loader_Img").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "szj/pic/" + (i + 1) + ".png");
                // OnClick parses this name: the third item is named CY3 and maps back to Data[2].
                com.name = "CY" + (i + 1);
                com.GetChild("Text_Num").asTextField.text = (i + 1) + "";
                // Pooled items may still carry a handler from an earlier fill, so removing it
                // first leaves exactly one OnClick per item.
                com.onClick.Remove(OnClick);
                if (GlobalData.IsVIP)
                {
                    com.GetChild("Img_Vip").visible = false;
                    com.GetChild("Text_Tip").asTextField.text = "";
                }
                else
                {
                    com.GetChild("Img_Vip").visible = true;
                    com.GetChild("Text_Tip").asTextField.text = "";
                }
                com.onClick.Add(OnClick);
            }

            StartCoroutine(AddTVFarme());
        }
        /// <summary>
        /// Waits until the end of the frame so the list items have positions before frames are
        /// attached. Item frames use a y offset of -100.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_SZJ.numChildren; i++)
            {
                AddFarme(List_SZJ.GetChildAt(i), true, 0, -100);
            }

            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
            // When the focused object is a list item, the left handler moves num back one and
            // stops at 0. It scrolls to that item and rebuilds every frame with an x offset of
            // minus the scroll position, so the frames line up with the scrolled items. Otherwise
            // it only refocuses the item at num.
            LeftDownAction = () =>
            {
                if (raycom.parent == List_SZJ)
                {
                    num--;
                    if (num <= 0)
                    {
                        num = 0;
                    }

                    List_SZJ.ScrollToView(num, true);
                    RemoveAllFarme();
                    for (int i = 0; i < List_SZJ.numChildren; i++)
                    {
                        AddFarme(List_SZJ.GetChildAt(i), true, -List_SZJ.scrollPane.posX, -100);
                    }

                    AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
                    ShowFarme(List_SZJ.GetChildAt(num).asCom);
                }
                else
                {
                    ShowFarme(List_SZJ.GetChildAt(num).asCom);
                }
            };
            // Mirror of the left handler, with num stopping at the last index: with 8 items and
            // num at 7, another press keeps num at 7.
            RightDownAction = () =>
              {
                  if (raycom.parent == List_SZJ)
                  {
                      num++;
                      if (num >= List_SZJ.numChildren)
                      {
                          num = List_SZJ.numChildren - 1;
                      }
                      List_SZJ.ScrollToView(num, true);
                      RemoveAllFarme();
                      for (int i = 0; i < List_SZJ.numChildren; i++)
                      {
                          AddFarme(List_SZJ.GetChildAt(i), true, -List_SZJ.scrollPane.posX, -100);
                      }

                      AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
                      ShowFarme(List_SZJ.GetChildAt(num).asCom);
                  }
                  else
                  {
                      ShowFarme(List_SZJ.GetChildAt(num).asCom);
                  }
              };
        }

        private void OnClick(FairyGUI.EventContext e)
        {

            // The sender's name decides the action: names starting with CY are list items, and
            // Btn_Return closes the screen.
            string temp = (e.sender as FairyGUI.GObject).name;

            Debug.Log(temp);
            if (temp.Substring(0, 2) == "CY")
            {
                if (!GlobalData.IsVIP)
                {
                    // Hides the frames while the dialog is open. Confirming adds a VIPUI, and
                    // cancelling shows the frames again.
                    HideAllFarme();
                    JiaZhangQueRen chaoshiUI = GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>();
                    chaoshiUI.ConfirmAction = () =>
                    {
                        GlobalData.Instance.gameObject.AddComponent<VIPUI>();
                    };
                    chaoshiUI.CanelAction = () =>
                    {
                        ShowAllFarme();
                    };
                }
                else
                {
                    // Keeps only digits and dots from the name, so CY12 gives 12. Because the
                    // number is 1-based, Data[num - 1] is the tapped entry.
                    int num = int.Parse(System.Text.RegularExpressions.Regex.Replace(temp, @"[^0-9.]+", ""));
                    Debug.Log("num:" + num);
                    HideAllFarme();
                    contentPane.visible = false;

                    // The play screen receives the entry's Mp3Num as maxcount and the 1-based item
                    // number as currentnum.
                    SZJPlayUI szjPlay = GlobalData.Instance.gameObject.AddComponent<SZJPlayUI>();
                    szjPlay.maxcount = jd["Data"].ValueAsArray()[num - 1]["Mp3Num"].ValueAsInt();
                    szjPlay.currentnum = num;
                }



            }
            else if (temp == "Btn_Return")
            {
                Dispose(true);
            }
        }


        // Update is called once per frame
        public override void Update()
        {
            base.Update();

        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // MainUI must be on GlobalData.Instance; its background audio, frames and content pane
            // are restored here.
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;

        }
    }

}
