/*
 * Loads the xiaoguojiabei UI package and shows one of two screens, chosen by
 * GlobalData.isBuildWeiXin. On web builds the package comes from an asset bundle on
 * GlobalData.WebServer; otherwise it is added from local resources. The unbound screen offers a
 * build button that starts the platform login. GetWXToken then sends a Bind request through the
 * shared loader. On success it sets the flag and replaces this component with a fresh one, which
 * shows the bound variant.
 */
using UnityEngine;
using FairyGUI;
using LitJson;
using dorronor;


namespace dorronor
{ 
	public class XiaoGuoJiaBei : FGUI
	{
        public void Start()
        {
			if (IsWeb)
			{
				loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "xiaoguojiabei.unity3d", "", false, "", "");
				// The bundle is fetched back by the same URL key it was queued under. It must be
				// registered before ShowUI can place the screen. A failed load disposes the
				// component.
				loader.StartLoad(() =>
				{
					AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "xiaoguojiabei.unity3d"));
					ShowUI();
				}, () => { Dispose(); });
			}
			else
			{
				AddGuiResByLocal("xiaoguojiabei");
				ShowUI();
			}

		}
		private void ShowUI()
		{
			if (GlobalData.isBuildWeiXin == false)
			{
				AddGuiToScreen("XiaoGuoJiaBei", "XiaoGuoJiaBei1");
				contentPane.GetChild("Btn_Exit").onClick.Add(OnClick);
				// Btn_Build is only hidden here. Its click handler is still attached on the next
				// line.
				if (!GlobalData.IsWeiXinInstall)
				{
					contentPane.GetChild("Btn_Build").visible = false;
				}
				contentPane.GetChild("Btn_Build").onClick.Add(OnClick);
				AddFarme(contentPane.GetChild("Btn_Exit"));
			}
			else
			{
				AddGuiToScreen("XiaoGuoJiaBei", "XiaoGuoJiaBei2");
				contentPane.GetChild("Btn_Exit").onClick.Add(OnClick);
				AddFarme(contentPane.GetChild("Btn_Exit"));
			}
			
		}
        private void OnClick(EventContext e)
        {
			string name = ((GObject)e.sender).name;
			Debug.Log(name);
            switch (name)
            {
				
				// Exit disposes first, then resumes MainUI's background if MainUI is on the same
				// object.
				case "Btn_Exit":
					Dispose();
					if(GlobalData.Instance.GetComponent<MainUI>() != null)
					{
						GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
					}
					break;
				case "Btn_Build":
					PlayClickSound();
					OnWeinXinLogin();
					break;
			}
        }

		private void OnWeinXinLogin()
		{
			// Only iOS and Android start a login; on any other platform the button does nothing.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				GlobalData.OnWeiXinLoginClick();
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				GlobalData.WeiXinLogin();
			}
		}
		/// <summary>
		/// Queues a Bind request with the given code on the shared loader, then parses the named
		/// response as JSON.
		/// </summary>
		public void GetWXToken(string code)
		{
			XmlCommand.Bind(code, "xbmsz",loader);
			loader.StartLoad(() =>
			{
				JsonData res = JsonMapper.ToObject(loader.GetString("Bind", true));
				// Code 0 is success. The flag is set before the new XiaoGuoJiaBei is added, so its
				// ShowUI picks XiaoGuoJiaBei2. Any other code shows the response's Msg in a popup
				// and leaves this screen open.
				if (res["Code"].ValueAsInt() == 0)
				{
					GlobalData.isBuildWeiXin = true;
					Dispose();
					GlobalData.Instance.gameObject.AddComponent<XiaoGuoJiaBei>();
				}
				else
				{
					GlobalData.Instance.popTip.Show(res["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE);
				}

			}, () => { Dispose(); });
		}

		public override void Update()
		{
            base.Update();

        }
        /// <summary>
        /// Control goes back to the screen that opened this one: the help course, or else MainUI.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (GlobalData.Instance.GetComponent<UserHelpUI>() == null)
            {
                GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
                return;
            }
            GlobalData.Instance.GetComponent<UserHelpUI>().ShowCourse();
            GlobalData.Instance.GetComponent<UserHelpUI>().ShowAllFarme();
        }
    }
}
