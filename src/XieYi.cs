/*
 * Shows agreement screens from the XieYi package. ShowXieYi1 is the entry screen, with agree and
 * exit buttons and links to three detail screens. Each link disposes the current component and
 * adds a new XieYi that shows the chosen detail screen. Confirming a detail screen disposes it
 * and, while the static isXieYiEnter is still set, reopens XieYi1 in another new instance.
 * ShowXieYi4 stands alone, with a checkbox that must be selected before Confirm proceeds. On TV,
 * AddFarme registers the controls and the Down/Up touch actions scroll the text list. OnDestroy
 * re-shows the frames of LoginView or SettingView when either is attached.
 */
using UnityEngine;
using dorronor;
using FairyGUI;


namespace dorronor
{
public class XieYi : FGUI
{
	/// <summary>
	/// Static, so it outlives the dispose-and-re-add cycle between screens. ShowXieYi1 sets it, and
	/// only Btn_Again clears it.
	/// </summary>
	public static bool isXieYiEnter = false;
	/// <summary>
	/// Set by ShowXieYi3. Btn_Confirm runs it once and then clears it.
	/// </summary>
	private System.Action action;

	public void Awake()
	{
		
		// AddComponent runs Awake at once, so the package exists before the caller's Show method
		// runs.
		UIPackage.AddPackage("XieYi");
	}
	public void ShowXieYi1()
	{
		isXieYiEnter = true;
		AddGuiToScreen("XieYi", "XieYi1");
		contentPane.GetChild("Btn_Again").onClick.Add(OnClick);
		contentPane.GetChild("Btn_Exit").onClick.Add(OnClick);
		contentPane.GetChild("Btn_XieYi2").onClick.Add(OnClick);
		contentPane.GetChild("Btn_XieYi3").onClick.Add(OnClick);
		contentPane.GetChild("Btn_XieYi4").onClick.Add(OnClick);
		if (IsTv)
		{
			AddFarme(contentPane.GetChild("Btn_Again"));
			AddFarme(contentPane.GetChild("Btn_Exit"));
			AddFarme(contentPane.GetChild("Btn_XieYi2"));
			AddFarme(contentPane.GetChild("Btn_XieYi3"));
			AddFarme(contentPane.GetChild("Btn_XieYi4"));
			AddFarme(contentPane.GetChild("n13"));
			GList List_YinSi = contentPane.GetChild("n13").asList;
			// Scrolls n13 only when raycom is that list. isKeyTouch is set true in that case and
			// false otherwise.
			DownTouchAction = () =>
			{
				if (raycom == List_YinSi)
				{
					isKeyTouch = true;
					List_YinSi.scrollPane.ScrollDown();
				}
				else
				{
					isKeyTouch = false;
				}
			};
			UpTouchAction = () =>
			{
				if (raycom == List_YinSi)
				{
					isKeyTouch = true;
					List_YinSi.scrollPane.ScrollUp();
				}
				else
				{
					isKeyTouch = false;
				}
			};
		}
	}
	public void ShowXieYi2()
	{
		AddGuiToScreen("XieYi", "XieYi2");
		contentPane.GetChild("Btn_Confirm").onClick.Add(OnClick);
		if (IsTv)
		{
			contentPane.GetChild("Img_Tip").visible = true;
		}
		GList List_YinSi = contentPane.GetChild("List_YinSi").asList;
		if (IsTv)
		{
			AddFarme(contentPane.GetChild("Btn_Confirm"));
			// Unlike XieYi1, these actions scroll the list whatever raycom holds.
			DownTouchAction = () =>
			{
				List_YinSi.scrollPane.ScrollDown();
			};
			UpTouchAction = () =>
			{
				List_YinSi.scrollPane.ScrollUp();
			};
		}
		
		
	}
	public void ShowXieYi3(System.Action action = null)
	{
		AddGuiToScreen("XieYi", "XieYi3");
		contentPane.GetChild("Btn_Confirm").onClick.Add(OnClick);
		if (IsTv)
		{
			contentPane.GetChild("Img_Tip").visible = true;
		}
		GList List_YinSi = contentPane.GetChild("List_YinSi").asList;
		// A null argument keeps any action stored earlier.
		if (action!=null)
		{
			this.action= action;
		}
		if (IsTv)
		{
			AddFarme(contentPane.GetChild("Btn_Confirm"));
			DownTouchAction = () =>
			{
				List_YinSi.scrollPane.ScrollDown();
			};
			UpTouchAction = () =>
			{
				List_YinSi.scrollPane.ScrollUp();
			};
		}
	}
	public void ShowXieYi5()
	{
		AddGuiToScreen("XieYi", "XieYi5");
		contentPane.GetChild("Btn_Confirm").onClick.Add(OnClick);
		if (IsTv)
		{
			contentPane.GetChild("Img_Tip").visible = true;
		}
		GList List_YinSi = contentPane.GetChild("List_YinSi").asList;
		if (IsTv)
		{
			AddFarme(contentPane.GetChild("Btn_Confirm"));
			DownTouchAction = () =>
			{
				List_YinSi.scrollPane.ScrollDown();
			};
			UpTouchAction = () =>
			{
				List_YinSi.scrollPane.ScrollUp();
			};
		}
	}

	public void ShowXieYi4(System.Action action = null)
	{
		AddGuiToScreen("XieYi", "XieYi4");
		if (IsTv)
		{
			GList List_YinSi = contentPane.GetChild("List_YinSi").asList;
			AddFarme(contentPane.GetChild("Btn_Confirm"));
			AddFarme(contentPane.GetChild("Btn_Agree"));
			AddFarme(contentPane.GetChild("List_YinSi"));
		}
		// The checkbox starts selected. Confirm proceeds only while it stays selected; otherwise a
		// popup appears and the screen stays.
		contentPane.GetChild("Btn_Agree").asButton.selected = true;
		contentPane.GetChild("Btn_Confirm").onClick.Add(()=> {
			if(contentPane.GetChild("Btn_Agree").asButton.selected)
			{
				RemoveAllFarme();
				Dispose();
				if (GlobalData.Instance.gameObject.GetComponent<LoginView>() != null)
				{
					GlobalData.Instance.gameObject.GetComponent<LoginView>().enabled=true;
				}
				// Runs the action captured by this closure, not the action field.
				if(action!=null)
				{
					action();
				}
			}
           else
            {

				GlobalData.Instance.popTip.Show("请先确认协议，才能进行下一步！", PopType.POPTYPE_RIGTH_CLOSE);
			}
			
			
		});
		
		
	}
    void OnClick(EventContext e)
    {		 
		string name = ((GObject)e.sender).name;
		Debug.Log(name);
		switch (name)
		{
			case "Btn_Again":
				// Records agreement as PlayerPrefs key isAgreeXieYi = 1. It clears the flag so no
				// later confirm reopens XieYi1.
				PlayerPrefs.SetInt("isAgreeXieYi", 1);				
				isXieYiEnter = false;
				RemoveAllFarme();
				Dispose();
                if (GlobalData.Instance.GetComponent<LoginView>() != null)
                {
					GlobalData.Instance.GetComponent<LoginView>().AddTVFarme();

				}
				break;
			case "Btn_Exit":
				// Frames are hidden while the confirm popup is up, and its callback restores them.
				// The agreement screen itself stays open.
				HideAllFarme();
				GlobalData.Instance.popTip.Show("不确定协议，将无法进入识字课程！",PopType.POPTYPE_CONFIRM,()=> 
				{
					ShowAllFarme();
				});

				break;
			case "Btn_Confirm":
				RemoveAllFarme();
				Dispose();
				// Example: from XieYi1 the user opens XieYi2, then confirms; the flag is still
				// true, so a fresh XieYi1 appears.
				if (isXieYiEnter)
				{
                    GlobalData.Instance.gameObject.AddComponent<XieYi>().ShowXieYi1();
                }
				if (action!= null)
                {
					action();
					action = null;
				}
				
				break;
			case "Btn_XieYi2":
				RemoveAllFarme();
				Dispose();
				GlobalData.Instance.gameObject.AddComponent<XieYi>().ShowXieYi2();
				
				break;
			case "Btn_XieYi3":
				RemoveAllFarme();
				Dispose();
				GlobalData.Instance.gameObject.AddComponent<XieYi>().ShowXieYi3();

				break;
			case "Btn_XieYi4":
				RemoveAllFarme();
				Dispose();
				// Btn_XieYi4 opens the XieYi5 screen, not ShowXieYi4.
				GlobalData.Instance.gameObject.AddComponent<XieYi>().ShowXieYi5();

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
		// Runs on every dispose, including the switches between agreement screens.
		if (GlobalData.Instance.gameObject.GetComponent<LoginView>() != null) 
		{ 
			GlobalData.Instance.gameObject.GetComponent<LoginView>().ShowAllFarme();
		}
		if (GlobalData.Instance.gameObject.GetComponent<SettingView>() != null)
		{
			GlobalData.Instance.gameObject.GetComponent<SettingView>().ShowAllFarme();
		}
	}
}
}
