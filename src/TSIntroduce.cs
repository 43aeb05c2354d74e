/*
 * Shows one poem's title and a switchable text section, all read from the JSON record jd under
 * "Data", inside a FairyGUI panel. ShowUI must run first: it looks up the widgets, wires every
 * button to OnClick, fills the title and adds TV focus frames. ShowShangXi or ShowZhuShi then
 * picks the opening tab, and OnClick moves the selection between tabs. Closing the panel hands
 * control back to the TangShi component, which is shown again and restarts its reading coroutine.
 */
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
	public class TSIntroduce:FGUI
	{
		/// <summary>
		/// Must be assigned before ShowUI; the keys read under "Data" are biaoti, jianshang, zhushi
		/// and yiwen.
		/// </summary>
		public JsonData jd;
		private GTextField Text_ShiName;
		private GTextField Text_Introduce;
		private GButton Btn_ZhuShi;
		private GButton Btn_YiWen;
		private GButton Btn_ShangXi;
		private GButton Btn_ZuoZhe;
		private GButton Btn_Return;
		/// <summary>
		/// The tab whose text is shown; it is made untouchable so it cannot be clicked again, and
		/// it becomes touchable when another tab takes over.
		/// </summary>
		private GButton selectedBtn;

		public void Awake()
		{
			// When IsWeb is true, Awake adds no package.
			if(!IsWeb)
				AddGuiResByLocal("tsintroduce");
		}

		private void AddTVFarme()
		{
			AddFarme(Btn_ShangXi,false,0,0);
			AddFarme(Btn_ZhuShi,false,0,0);
			AddFarme(Btn_YiWen,false,0,0);
			AddFarme(Btn_Return,false,0,0);
		}

		public void ShowUI()
		{
			AddGuiToScreen("TSIntroduce", "TSIntroduce");
			Text_ShiName = contentPane.GetChild("Text_ShiName").asTextField;
			// The text field sits inside the first item of List_Introduce, so that list must have
			// at least one child.
			Text_Introduce = contentPane.GetChild("List_Introduce").asList.GetChildAt(0).asCom.GetChild("Text_Introduce")
				.asTextField;
			Btn_ZhuShi = contentPane.GetChild("Btn_ZhuShi").asButton;
			Btn_YiWen = contentPane.GetChild("Btn_YiWen").asButton;
			Btn_ShangXi = contentPane.GetChild("Btn_ShangXi").asButton;
			Btn_ZuoZhe = contentPane.GetChild("Btn_ZuoZhe").asButton;
			// Hidden, but still wired to OnClick below.
			Btn_ZuoZhe.visible = false;
			Btn_Return = contentPane.GetChild("Btn_Return").asButton;
			Btn_ZhuShi.onClick.Add(OnClick);
			Btn_YiWen.onClick.Add(OnClick);
			Btn_ShangXi.onClick.Add(OnClick);
			Btn_ZuoZhe.onClick.Add(OnClick);
			Btn_Return.onClick.Add(OnClick);
			Text_ShiName.text = jd["Data"]["biaoti"].ValueAsString();
			// After 0.2 s the list item is resized to the text field's height, so text set just
			// after ShowUI is measured.
			Invoke("SetIntroduceHeight",0.2f);
			AddTVFarme();
		}

		private void SetIntroduceHeight()
		{
			// Copies the text height onto the list item so the scrolling list's content is as tall
			// as the text.
			contentPane.GetChild("List_Introduce").asList.GetChildAt(0).asCom.height = Text_Introduce.height;
		}

		public void ShowShangXi()
		{
			// The previous selection is not reset here, so this method fits the first selection
			// right after ShowUI; ShowZhuShi works the same way.
			Btn_ShangXi.selected = true;
			selectedBtn = Btn_ShangXi;
			selectedBtn.touchable = false ;
			Text_Introduce.text = jd["Data"]["jianshang"].ValueAsString();
			ShowFarme(Btn_ShangXi);
		}

		public void ShowZhuShi()
		{
			Btn_ZhuShi.selected = true;
			selectedBtn = Btn_ZhuShi;
			selectedBtn.touchable = false ;
			Text_Introduce.text = jd["Data"]["zhushi"].ValueAsString();
			ShowFarme(Btn_ZhuShi);
		}
		
		public override void Update()
		{
			base.Update();
		}
		
		private void OnClick(EventContext e)
		{
			// The switch compares the sender's object name, which must match the child names used
			// in ShowUI.
			string name = (e.sender as GObject).name;
			Debug.Log(name);
			switch (name)
			{
				case "Btn_Return":
					Dispose(false);
					break;
				case "Btn_ZhuShi":
				{
					PlayClickSound();
					// Unselects and re-enables the previous tab; the check covers the first click,
					// when no tab is selected yet.
					if (selectedBtn != null)
					{
						selectedBtn.selected = false;
						selectedBtn.touchable = true;
					}
					selectedBtn = Btn_ZhuShi;
					ShowFarme(Btn_ZhuShi);
					selectedBtn.touchable = false ;
					Text_Introduce.text = jd["Data"]["zhushi"].ValueAsString();
					Invoke("SetIntroduceHeight",0.2f);
				}
					break;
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
					Invoke("SetIntroduceHeight",0.2f);
				}
					break;
				case "Btn_ShangXi":
				{
					PlayClickSound();
					if (selectedBtn != null)
					{
						selectedBtn.selected = false;
						selectedBtn.touchable = true;
					}
					ShowFarme(Btn_ShangXi);
					selectedBtn = Btn_ShangXi;
					selectedBtn.touchable = false;
					Text_Introduce.text = jd["Data"]["jianshang"].ValueAsString();
					Invoke("SetIntroduceHeight",0.2f);
				}
					break;
				case "Btn_ZuoZhe":
				{
					PlayClickSound();
					if (selectedBtn != null)
					{
						selectedBtn.selected = false;
						selectedBtn.touchable = true;
					}
					selectedBtn = Btn_ZuoZhe;
					// Only the selection changes here; the text stays as it was.
					selectedBtn.touchable = false ;
				}
					break;
				default:
					break;
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// GlobalData.Instance must carry a TangShi component, or this throws while the panel
			// is being destroyed.
			TangShi tsui = GlobalData.Instance.GetComponent<TangShi>();
			tsui.StartCoroutine(tsui.TangShiLingDu());
			tsui.ShowAllFarme();
			tsui.contentPane.visible = true;
		}
	}
}
