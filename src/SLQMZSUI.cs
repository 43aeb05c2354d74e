/*
 * Shows a poem's title with its translation or its notes, taken from the JSON that SLQMUI passes
 * in before calling ShowUI. The two text buttons work as tabs: the chosen one is selected and made
 * untouchable, and `selectedBtn` remembers it so the next switch can restore it. After each text
 * change the height of the list item holding the text is copied from the text field 0.2 s later.
 * Closing the screen hands control back to SLQMUI.
 */
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    //实录情脉唐诗
    public class SLQMZSUI : FGUI
    {
        //接口的内容
        public JsonData jd;
        GTextField Text_SLQM;
        GTextField Text_Introduce;
        GButton Btn_ZhuShi;
        GButton Btn_YiWen;
        GButton Btn_Return;
        GButton selectedBtn;
        public void Awake()
        {
            // Awake runs during AddComponent, so the local package is in place before the caller
            // calls ShowUI; on the web the caller loads it.
            if (!IsWeb)
            {
                AddGuiResByLocal("slqmzsui");
            }
        }
        void AddTVFarme()
        {
            AddFarme(Btn_ZhuShi, false);
            AddFarme(Btn_YiWen, false);
            AddFarme(Btn_Return, false);
        }
        public void ShowUI()
        {
            AddGuiToScreen("SLQMZSUI", "SLQMZSUI");
            Text_SLQM = contentPane.GetChild("Text_SLQM").asTextField;
            // The text sits inside the first item of a list, so long text is scrolled by the list.
            Text_Introduce = contentPane.GetChild("List_Introduce").asList.GetChildAt(0).asCom.GetChild("Text_Introduce").asTextField;
            Btn_ZhuShi = contentPane.GetChild("Btn_ZhuShi").asButton;
            Btn_YiWen = contentPane.GetChild("Btn_YiWen").asButton;
            Btn_Return = contentPane.GetChild("Btn_Return").asButton;
            Btn_ZhuShi.onClick.Add(OnClick);
            Btn_YiWen.onClick.Add(OnClick);
            Btn_Return.onClick.Add(OnClick);
            Text_SLQM.text = jd["Data"]["biaoti"].ValueAsString();
            // The height is set after a 0.2 s delay so it reads the text field's height after the
            // new text has been applied.
            Invoke("SetIntroduceHeight", 0.2f);
            AddTVFarme();
            ShowYiWen();

        }
        /// <summary>
        /// Makes the list item as tall as its text so the list can scroll to the end of it.
        /// </summary>
        void SetIntroduceHeight()
        {
            contentPane.GetChild("List_Introduce").asList.GetChildAt(0).asCom.height = Text_Introduce.height;
        }
        /// <summary>
        /// 显示译文
        /// </summary>
        public void ShowYiWen()
        {
            // Starts on the translation tab; making it untouchable stops a second click from
            // reloading the same text.
            Btn_YiWen.selected = true;
            selectedBtn = Btn_YiWen;
            selectedBtn.touchable = false;
            Text_Introduce.text = jd["Data"]["yiwen"].ValueAsString();
            ShowFarme(Btn_YiWen);

        }
        public override void Update()
        {
            base.Update();
        }
        void OnClick(EventContext e)
        {
            string ClickButtonName = (e.sender as GObject).name;
            Debug.Log(ClickButtonName);
            switch (ClickButtonName)
            {
                case "Btn_Return":
                    // Disposing triggers OnDestroy, which returns to the poem screen.
                    Dispose(false);
                    break;
                case "Btn_ZhuShi":
                    // Releases the previous tab, selects the notes tab and swaps the text, then
                    // resizes the item again.
                    PlayClickSound(); if (selectedBtn != null)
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
                case "Btn_YiWen":
                    PlayClickSound();
                    // Same switch as for notes, but back to the translation.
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
        public override void OnDestroy()
        {
            base.OnDestroy();
            // On TV a new SLQMUI is added and builds itself again from the static `zuid` and `jd`.
            if (IsTv)
            {
                GlobalData.Instance.gameObject.AddComponent<SLQMUI>();
            }
            else
            {
                // Elsewhere the hidden SLQMUI is reused: reading restarts from the title and the
                // screen and its focus frames are shown again.
                if (GlobalData.Instance.GetComponent<SLQMUI>() != null)
                {
                    SLQMUI sLQMUI = GlobalData.Instance.GetComponent<SLQMUI>();
                    sLQMUI.StartCoroutine(sLQMUI.LingDu());
                    sLQMUI.ShowAllFarme();
                    sLQMUI.contentPane.visible = true;
                }
            }
        }
    }
}
