using System.Collections;
using System.Text.RegularExpressions;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    /// <summary>
    /// 声律启蒙列表. Lists the recitations (GetLeYuanList class 5, the same numbering as the works
    /// type 5 that MYSLQMWork asks for); any user can browse them, but opening one needs VIP.
    /// SLQMUI and MYSLQMWork show this list again when they close.
    /// </summary>
    public class SLQMListUI : FGUI
    {
        public GList List_SLQM;
        JsonData jd;
        int num = 0;

        public void Awake()
        {
            XmlCommand.GetLeYuanList(5, loader);
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "slqmlistui.unity3d", "", false, "", "");
                // On web the UI bundle has to be registered before the second pass shows the
                // list. A load failure disposes this window.
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "slqmlistui.unity3d"));
                    loader.StartLoad(ShowUI, () => { Dispose(true); });
                }, () => { Dispose(true); });
            }
            else
            {
                AddGuiResByLocal("slqmlistui");
                loader.StartLoad(ShowUI, () => { Dispose(true); });
            }
        }

        public void ShowUI()
        {
            AddGuiToScreen("SLQMListUI", "SLQMListUI");
            List_SLQM = contentPane.GetChild("List_SLQM").asList;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_MyWork").onClick.Add(OnClick);
            // The answer is cleared from the shared cache as it is read, so the next list asked for
            // under the same key is not answered with this one.
            jd = JsonMapper.ToObject(loader.GetString("GetLeYuanList", true));
            List_SLQM.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"].ValueAsArray().Count; i++)
            {
                GComponent com = List_SLQM.AddItemFromPool().asCom;
                com.GetChild("Text_Name").asTextField.text = jd["Data"].ValueAsArray()[i]["ShiCiName"].ValueAsString();
                com.GetChild("Text_Num").asTextField.text = (i + 1) + "";
                // IsUpload marks a recitation the child has already recorded.
                com.GetChild("Img_State").visible = jd["Data"].ValueAsArray()[i]["IsUpload"].ValueAsBoolean();
                com.GetChild("Kuang").visible = false;
                (com.GetChild("Loader_Img").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + jd["Data"].ValueAsArray()[i]["ZuId"] + "_1.png");
                // "SL" plus the ZuId lets OnClick ask for the recitation itself.
                com.name = "SL" + jd["Data"].ValueAsArray()[i]["ZuId"];
                // Pooled items may keep a handler from an earlier fill; removing it first keeps
                // one handler per item.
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

        IEnumerator AddTVFarme()
        {
            // Waits for the end of the frame so the list has laid out its items before focus
            // frames are placed on them.
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_SLQM.numChildren; i++)
            {
                AddFarme(List_SLQM.GetChildAt(i), true, 0, -100f);
            }
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_MyWork"), false, 0, 0);
            // Left and right step a cursor clamped to the list, scroll it into view and rebuild
            // the frames shifted by -posX so they follow the scrolled items.
            LeftDownAction = () =>
            {
                if (raycom.parent == List_SLQM)
                {
                    num--;
                    if (num <= 0)
                    {
                        num = 0;
                    }
                    MoveFarme();
                }
                else
                {
                    ShowFarme(List_SLQM.GetChildAt(num).asCom);
                }
            };
            RightDownAction = () =>
            {
                if (raycom.parent == List_SLQM)
                {
                    num++;
                    if (num >= List_SLQM.numChildren)
                    {
                        num = List_SLQM.numChildren - 1;
                    }
                    MoveFarme();
                }
                else
                {
                    ShowFarme(List_SLQM.GetChildAt(num).asCom);
                }
            };
        }

        void MoveFarme()
        {
            List_SLQM.ScrollToView(num, true);
            RemoveAllFarme();
            for (int i = 0; i < List_SLQM.numChildren; i++)
            {
                AddFarme(List_SLQM.GetChildAt(i), true, -List_SLQM.scrollPane.posX, -100f);
            }
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_MyWork"), false, 0, 0);
            ShowFarme(List_SLQM.GetChildAt(num).asCom);
        }

        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            if (name.Length > 2 && name.Substring(0, 2) == "SL")
            {
                // Non-members get the parental check instead of the recitation. Confirming opens
                // the membership offer; cancelling restores the focus frames.
                if (!GlobalData.IsVIP)
                {
                    HideAllFarme();
                    JiaZhangQueRen jiaZhangQueRen = GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>();
                    jiaZhangQueRen.ConfirmAction = () =>
                    {
                        GlobalData.Instance.gameObject.AddComponent<VIPUI>();
                    };
                    jiaZhangQueRen.CanelAction = () =>
                    {
                        ShowAllFarme();
                    };
                    return;
                }
                // "SL512" gives 512, the ZuId of the recitation.
                int zuid = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
                Debug.Log("zuid:" + zuid);
                PlayClickSound();
                HideAllFarme();
                XmlCommand.GetZuWordInfo(zuid, loader);
                // Input is blocked while the recitation loads and restored in both callbacks.
                GRoot.inst.touchable = false;
                loader.StartLoad(() =>
                {
                    GRoot.inst.touchable = true;
                    // The list is only hidden. SLQMUI shows it again when it is destroyed.
                    contentPane.visible = false;
                    AudioManager.AudioManagerDispose();
                    SLQMUI.jd = JsonMapper.ToObject(loader.GetString("GetZuWordInfo", true));
                    SLQMUI.zuid = zuid;
                    GlobalData.Instance.gameObject.AddComponent<SLQMUI>();
                }, () =>
                {
                    GRoot.inst.touchable = true;
                    ShowAllFarme();
                }, false, false);
                return;
            }
            switch (name)
            {
                case "Btn_Return":
                    PlayExitSound();
                    Dispose(true);
                    break;
                case "Btn_MyWork":
                    PlayClickSound();
                    HideAllFarme();
                    contentPane.visible = false;
                    AudioManager.AudioManagerDispose();
                    GlobalData.Instance.gameObject.AddComponent<MYSLQMWork>();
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
            // Closing the list hands the screen back to MainUI: its frames, background music and
            // panel.
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
        }
    }
}
