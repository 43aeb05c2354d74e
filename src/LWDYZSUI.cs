/*
 * Shows a poem's title and a scrolling text panel that switches between the translation (yiwen)
 * and the notes (zhushi) from jd. LWDYUI adds the component, sets jd and calls ShowUI once the
 * package is registered; on non-web builds Awake registers the local package. The two tab buttons
 * act as a radio pair through selectedBtn. Closing the panel restarts listen mode on LWDYUI and
 * shows it again.
 */
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    public class LWDYZSUI : FGUI
    {
        /// <summary>
        /// Poem record passed from LWDYUI; ShowUI reads biaoti, yiwen and zhushi from its Data, so
        /// it has to be set first.
        /// </summary>
        public JsonData jd;
        private GTextField Text_LWDY;
        private GTextField Text_Introduce;
        private GButton Btn_ZhuShi;
        private GButton Btn_YiWen;
        private GButton Btn_Return;

        /// <summary>
        /// Current tab, kept selected and untouchable so clicking it again does nothing; it is
        /// released when the other tab is chosen.
        /// </summary>
        private GButton selectedBtn;

        public void Awake()
        {
            if (!IsWeb)
            {
                AddGuiResByLocal("lwdyzsui");
            }
        }

        void AddTVFarme()
        {
            AddFarme(Btn_ZhuShi);
            AddFarme(Btn_YiWen);
            AddFarme(Btn_Return);
           
        }
        public void ShowUI()
        {
            AddGuiToScreen("LWDYZSUI", "LWDYZSUI");
            Text_LWDY = contentPane.GetChild("Text_LWDY").asTextField;
            // The text field sits inside the first item of List_Introduce, and SetIntroduceHeight
            // resizes that item.
            Text_Introduce = contentPane.GetChild("List_Introduce").asList.GetChildAt(0).asCom.GetChild("Text_Introduce").asTextField;
            Btn_ZhuShi = contentPane.GetChild("Btn_ZhuShi").asButton;
            Btn_YiWen = contentPane.GetChild("Btn_YiWen").asButton;
            Btn_Return = contentPane.GetChild("Btn_Return").asButton;
            Btn_ZhuShi.onClick.Add(OnClick);
            Btn_YiWen.onClick.Add(OnClick);
            Btn_Return.onClick.Add(OnClick);
            Text_LWDY.text = jd["Data"]["biaoti"].ValueAsString();
            Invoke("SetIntroduceHeight", 0.2f);
            AddTVFarme();
            ShowYiWen();
        }

        private void SetIntroduceHeight()
        {
            // Matches the item height to the text so the list can scroll the whole text. It runs
            // after the text set in ShowUI and after each tab switch.
            contentPane.GetChild("List_Introduce").asList.GetChildAt(0).asCom.height = Text_Introduce.height;
        }
        /// <summary>
        /// Selects the translation tab without releasing any earlier tab, which fits the first
        /// display, when selectedBtn is still null.
        /// </summary>
        public void ShowYiWen()
        {
            Btn_YiWen.selected = true;
            selectedBtn = Btn_YiWen;
            selectedBtn.touchable = false;
            Text_Introduce.text =jd["Data"]["yiwen"].ValueAsString();
            ShowFarme(Btn_YiWen);
        }

        // Update is called once per frame
        public override void Update()
        {
            base.Update();
        }


        void OnClick(EventContext e)
        {
            string BtnName = (e.sender as GObject).name;
            Debug.Log(BtnName);
            switch (BtnName)
            {
                case "Btn_Return":
                {
                    Dispose();
                    break;
                }

                case "Btn_ZhuShi":
                {
                    PlayClickSound();
                    // The null check covers a click before any tab has been selected.
                    if (selectedBtn != null)
                    {
                        selectedBtn.selected = false;
                        selectedBtn.touchable = true;
                    }

                    selectedBtn = Btn_ZhuShi;
                    ShowFarme(Btn_ZhuShi);
                    selectedBtn.touchable = false;

                    Text_Introduce.text = jd["Data"]["zhushi"].ValueAsString();
                    Invoke("SetIntroduceHeight", 0.2f);
                    break;
                }

                case "Btn_YiWen":
                {
                    PlayClickSound();
                    if (selectedBtn != null)
                    {
                        selectedBtn.selected = false;
                        selectedBtn.touchable = true;
                    }

                    selectedBtn = Btn_YiWen;
                    ShowFarme(Btn_YiWen);
                    selectedBtn.touchable = false;

                    Text_Introduce.text = jd["Data"]["yiwen"].ValueAsString();
                    Invoke("SetIntroduceHeight", 0.2f);
                    break;
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // LWDYUI restarts listen mode from the title rather than resuming, and gets its focus
            // frames and pane back; nothing happens when no LWDYUI is present.
            if (GlobalData.Instance.GetComponent<LWDYUI>() != null)
            {
                LWDYUI l = GlobalData.Instance.GetComponent<LWDYUI>();
                l.StartCoroutine(l.LingDu());
                l.ShowAllFarme();
                l.contentPane.visible = true;
            }
        }
    }
}
