/*
 * Shows a one-time choice between two study modes, loading its UI package from a web asset bundle
 * or from local resources and then wiring three buttons. The two mode buttons act as an exclusive
 * pair and set GlobalData.ISTangShi. The continue button will not proceed until one mode is
 * selected; it then sends UpdateStudy and, once that load succeeds, LearnWords, storing the parsed
 * reply in MainUI.LearnJson. Every exit path, whether success or load failure, disposes the screen
 * and clears GlobalData.ISFirstLogin.
 */
using System.Collections;
using UnityEngine;
using FairyGUI;
using LitJson;

namespace dorronor
{
    public class ModelChoiceUI : FGUI
    {

        GButton Btn_XiaoXue;
        GButton Btn_ZiShi;
        GButton Btn_Continue;

        /// <summary>
        /// On the web path ShowUI runs only after the bundle has been registered from the loader. A
        /// failed bundle load closes the screen and clears ISFirstLogin, so no mode is chosen.
        /// </summary>
        public void Awake()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "modelchoiceui.unity3d");
                loader.StartLoad(delegate ()
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "modelchoiceui.unity3d"));
                    ShowUI();
                }, delegate ()
                {
                    this.Dispose(false);
                    GlobalData.ISFirstLogin = false;
                },true);
            }
            else
            {
                AddGuiResByLocal("modelchoiceui");
                ShowUI();
            }        
        }
        /// <summary>
        /// Frames are attached only after the end of the current frame, once the newly added
        /// buttons have been on screen.
        /// </summary>
        private IEnumerator AddTVFarme()
        {
            yield return new WaitForEndOfFrame();
            AddFarme(Btn_XiaoXue, false,0,0);
            AddFarme(Btn_ZiShi, false, 0, 0);
            AddFarme(Btn_Continue, false, 0, 0);
        }
        //展示UI
        public void ShowUI()
        {
            AddGuiToScreen("ModelChoiceUI", "ModelChoiceUI");
            Btn_XiaoXue = contentPane.GetChild("Btn_XiaoXue").asButton;
            Btn_ZiShi = contentPane.GetChild("Btn_ZiShi").asButton;
            Btn_Continue = contentPane.GetChild("Btn_Continue").asButton;
            Btn_XiaoXue.onClick.Add(OnClick);
            Btn_ZiShi.onClick.Add(OnClick);
            Btn_Continue.onClick.Add(OnClick);
            // GuangGaoEnd is called only when a StartLogoUI component is attached to the
            // GlobalData instance.
            if(GlobalData.Instance.GetComponent<StartLogoUI>() != null)
            {
                GlobalData.Instance.GetComponent<StartLogoUI>().GuangGaoEnd();
            }
            StartCoroutine(AddTVFarme());
        }
        //点击事件
        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            switch (name)
            {
                case "Btn_XiaoXue":
                    // The clicked mode button is made untouchable so a second click cannot
                    // deselect it. The other button is re-enabled and cleared, so the two act as a
                    // radio pair.
                    Btn_XiaoXue.touchable = false;
                    Btn_ZiShi.touchable = true;
                    Btn_ZiShi.selected = false;
                    // On TV the click toggle is turned off and selection is set directly, so the
                    // button stays selected.
                    if (IsTv)
                    {
                        Btn_XiaoXue.changeStateOnClick = false;
                        Btn_XiaoXue.selected = true;
                    }
                    GlobalData.ISTangShi = false;
                    break;

                case "Btn_ZiShi":
                    Btn_ZiShi.touchable = false;
                    Btn_XiaoXue.touchable = true;
                    Btn_XiaoXue.selected = false;
                    if (IsTv)
                    {
                        Btn_ZiShi.changeStateOnClick = false;
                        Btn_ZiShi.selected = true;
                    }
                    GlobalData.ISTangShi = true;
                    break;

                // The mode is taken from selection state rather than from the last click, so
                // ISTangShi is derived again from Btn_ZiShi before it is sent.
                case "Btn_Continue"                    
                   :if(!Btn_ZiShi.selected && !Btn_XiaoXue.selected)
                    {
                        // With neither mode selected, frames are hidden while the tip is open and
                        // restored when it is confirmed; nothing is sent.
                        HideAllFarme();
                        GlobalData.Instance.popTip.Show("请先选择其中一种学习模式！",PopType.POPTYPE_CONFIRM, ()=> {
                            ShowAllFarme();
                        });
                        return;
                    }
                    if(Btn_ZiShi.selected)
                    {
                        GlobalData.ISTangShi = true;
                    }
                    else
                    {
                        GlobalData.ISTangShi = false;
                    }
                    // Two loads run in sequence: UpdateStudy first, then LearnWords after
                    // loader.Init has cleared the loader. The LearnWords string is parsed into
                    // MainUI.LearnJson, and if either load fails the screen is still disposed and
                    // ISFirstLogin cleared.
                    XmlCommand.UpdateStudy(GlobalData.ISTangShi, loader);
                    loader.StartLoad(delegate ()
                    {
                        loader.Init();
                        XmlCommand.LearnWords(loader);
                        loader.StartLoad(delegate ()
                        {
                            GlobalData.Instance.GetComponent<MainUI>().LearnJson = JsonMapper.ToObject(loader.GetString("LearnWords"));
                            this.Dispose(false);
                            GlobalData.ISFirstLogin = false;
                        }, delegate ()
                        {
                            Dispose(false);
                            GlobalData.ISFirstLogin = false;
                        }, false, true);
                    }, delegate ()
                    {
                        Dispose(false);
                        GlobalData.ISFirstLogin = false;
                    },true);
                    break;
                default: break;
            }
        }
        public override void Update()
        {
            base.Update();
        }
        //销毁
        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
