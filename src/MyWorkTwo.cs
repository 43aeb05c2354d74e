/*
 * Shows one recorded work: its title and verse text, the owner's profile and ratings, flowers,
 * likes and messages, and playback of its audio with a seek bar. Awake reads the work and group
 * ids from the static ZPObj and queues five data requests on the shared loader. Once the UI
 * package and those requests have loaded, ShowUI builds every panel from the loader's results,
 * looked up by command name. OnClick routes each click by the sender's name. Update drives the
 * progress bar from the AudioSource each frame, and OnDestroy shows the first parent screen it
 * finds on the GlobalData object again.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using FairyGUI;
using LitJson;

namespace dorronor
{
	public class MyWorkTwo :FGUI
	{
		/// <summary>
		/// Work id from ZPObj["Id"]. It keys the flower, like, message, submission and share
		/// requests.
		/// </summary>
		int zpid;
		/// <summary>
		/// Group id from ZPObj["ZuId"]. It keys the text request and the user-info request.
		/// </summary>
		int zuid;
		/// <summary>
		/// The caller must set this before the component is added, because Awake reads Id, ZuId and
		/// FileUrl from it at once.
		/// </summary>
		public static JsonData ZPObj;
		GList List_Title;
		GList List_Shi;
		GLoader Sliderbg;
		GLoader Slider;
		GButton Btn_Play;
		Vector2 MouseLocalPos;
		GTextField Text_Time;
		GList List_ZanCom;
		GList List_PingJiaCom;
		GButton Btn_PingJia;
		GButton Btn_dianzan;
		GButton Btn_ZJ;
		GButton Btn_LSDP;
		GButton Btn_ZJSH;
		/// <summary>
		/// Server state from GetWorkUserInfo. ShowUI uses values 0 to 3 to pick which of the three
		/// action buttons is shown.
		/// </summary>
		int SelfStatus = 1;
		/// <summary>
		/// Copied only when the server sends it. The Btn_LSDP handler reads the audit time again
		/// from playerJson rather than from this field.
		/// </summary>
		string AuditTime;
		string Message;
		string shareurl = "";
		GImage ScrollBall;

		/// <summary>
		/// Audio address of the work. It is also the key under which the loader stores the
		/// downloaded clip, so the add and the get must use the same string.
		/// </summary>
		public string mp3url = "";

		string biaoti;

		/// <summary>
		/// The latest GetWorkUserInfo response. RefreshPlayerState replaces it, and the Btn_LSDP
		/// handler reads AddTime and AuditTime from it later.
		/// </summary>
		JsonData playerJson;
		/// <summary>
		/// The parsed GetZuWordInfo response. EnterLuYinUI hands it to the recording screen.
		/// </summary>
		JsonData zuwordInfoJD;

		AudioSource audioSource;

		GComponent Com_LSDP;
		/// <summary>
		/// Selects the share caption in OnClick. Only values 1 to 5 have a case, so any other value
		/// makes the share buttons do nothing.
		/// </summary>
		public static int Type = 1;
		public void Awake()
		{
			// Index 3 needs at least four AudioSource components on that object, or this line
			// throws. Clearing the clip makes the first PlayRecodeAudio call download the audio.
			audioSource = GameObject.Find("AudioMananger").GetComponents<AudioSource>()[3];
			audioSource.clip = null;
			zpid = ZPObj["Id"].ValueAsInt();
			zuid= ZPObj["ZuId"].ValueAsInt();
			mp3url = ZPObj["FileUrl"].ValueAsString();

			string url = "https://share.example/ReaderShareApp/" + zpid + "/";
			shareurl = url + "&sign=" + GlobalData.BuildMd5("id=zpid" );
			// These requests are only queued here. They go out with the first StartLoad
			// below, so ShowUI can read all the results by command name.
			XmlCommand.GetZuWordInfo(zuid,loader);

			XmlCommand.GetWorkUserInfo(GlobalData.Uid, loader,0,zuid);
			XmlCommand.GetWorkAllFlowers(zpid, loader);
			XmlCommand.GetWeixinZan(zpid,loader);
			XmlCommand.GetWorkMessage(zpid, loader);

			// On web, the UI package arrives as an AssetBundle in the same load as the queued data
			// requests. ShowUI runs only after all of them succeed, and any failure disposes the
			// screen.
			if (IsWeb) {
				loader.AddList (LoadFileType.AssetBundles, GlobalData.WebServer + "myworktwo.unity3d", "", false, "", "");
				loader.StartLoad (() => {
					AddGuiResByStream (loader.GetAssetBundle (GlobalData.WebServer + "myworktwo.unity3d", false));
					ShowUI ();
				}, () => {
					Dispose (false);
				});
			} else {
				// Locally the package is added at once, so this StartLoad fetches only the queued
				// data.
				AddGuiResByLocal ("myworktwo");
				loader.StartLoad (ShowUI, () => {
					Dispose (false);
				});
			}



		}

		/// <summary>
		/// Must run only from the success callback of Awake's load. The list-filling calls near the
		/// end read the results of that load by command name.
		/// </summary>
		void ShowUI()
		{
			AddGuiToScreen("MyWorkTwo","MyWorkTwo");

			// Without WeChat installed, the share buttons keep the visibility set in the package
			// and get no click handler.
			if (GlobalData.IsWeiXinInstall) {
				contentPane.GetChild ("Btn_Friend").visible = true;
				contentPane.GetChild ("Btn_FriendCircle").visible = true;
				contentPane.GetChild ("Btn_Friend").onClick.Add (OnClick);
				contentPane.GetChild ("Btn_FriendCircle").onClick.Add (OnClick);
			}


			List_Title = contentPane.GetChild ("List_Title").asList;
			List_Shi = contentPane.GetChild ("List_Shi").asList;

			// Returning old items to the pool keeps a rebuilt screen from showing stale
			// characters.
			List_Title.RemoveChildrenToPool ();
			List_Shi.RemoveChildrenToPool ();

			Text_Time = contentPane.GetChild ("Text_Time").asTextField;
			Text_Time.text = "00:00";
			Sliderbg = contentPane.GetChild ("Mp3Progress").asCom.GetChild ("bg").asLoader;
			ScrollBall = contentPane.GetChild ("Mp3Progress").asCom.GetChild ("ScrollBall").asImage;
			Slider = contentPane.GetChild ("Mp3Progress").asCom.GetChild ("Silder").asLoader;
			Btn_Play = contentPane.GetChild ("Btn_Play").asButton;
			Btn_Play.onClick.Add (OnClick);
			contentPane.GetChild ("Btn_Return").onClick.Add (OnClick);


			Slider.onTouchBegin.Add (onSilderClick);
			Sliderbg.onTouchBegin.Add (onSilderClick);


			Btn_ZJ =  contentPane.GetChild ("Btn_ZJ").asButton;
			Btn_ZJ.onClick.Add (OnClick);
			Btn_LSDP =  contentPane.GetChild ("Btn_LSDP").asButton;
			Btn_LSDP.onClick.Add (OnClick);
			Btn_ZJSH =  contentPane.GetChild ("Btn_ZJSH").asButton;
			Btn_ZJSH.onClick.Add (OnClick);

			zuwordInfoJD = JsonMapper.ToObject (loader.GetString ("GetZuWordInfo"));

			biaoti = zuwordInfoJD["Data"]["biaoti"].ValueAsString();

			// Each title character becomes one list item; for example, a four-character title
			// gives four items.
			for (int i = 0; i < biaoti.Length; i++) {
				List_Title.AddItemFromPool ().asCom.GetChild ("Text_Zi").asTextField.text = biaoti.ToCharArray () [i].ToString ();
			}


			//ju1      ju1_py
			//ju1是普通话    ju1_py是音标
			//Data =>    biaoti  ju1   ju1_py




			string ju = zuwordInfoJD["Data"]["ju1"].ValueAsString();
			string ju_py = zuwordInfoJD["Data"]["ju1_py"].ValueAsString();

			int count = -1;

			// Each '$'-separated segment of ju1 becomes one row of List_Shi. Spaces are stripped
			// and each remaining character becomes one item in the row's List_Line; for example,
			// "ab c$de" gives rows of 3 and 2 items.
			for (int i = 0; i < ju.Split('$').Length; i++) {
				Debug.Log (ju.Split ('$') [i]);
				GComponent  gc= 	List_Shi.AddItemFromPool ().asCom; 

				gc.GetChild ("List_Line").asList.RemoveChildrenToPool ();
				string ge = ju.Split ('$') [i];
				ge = ge.Replace (" ", "");
				for (int j = 0; j < ge.ToCharArray().Length; j++) {
					if(j<ge.ToCharArray().Length){
						count++;
					}

				
			
					// A negative gap pulls neighbouring characters 15 pixels closer than their
					// item width.
					gc.GetChild ("List_Line").asList.columnGap = -15;
					gc.GetChild ("List_Line").asList.AddItemFromPool ().asCom.GetChild ("Text_Zi").asTextField.text = ge.ToCharArray () [j].ToString ();
				}

			}


			// The header shows the current user's face from GlobalData, not the work owner's, and
			// falls back to default.png when there is none.
			if (!string.IsNullOrEmpty (GlobalData.Face)) {
				(contentPane.GetChild ("Com_Head").asCom.GetChild ("Loader_Head").asLoader as MyGLoader).AddUrl (GlobalData.Face, true);
			} else {
				(contentPane.GetChild ("Com_Head").asCom.GetChild ("Loader_Head").asLoader as MyGLoader).AddUrl (GlobalData.LibRemote + "default.png", false);
			}


			playerJson = JsonMapper.ToObject (loader.GetString ("GetWorkUserInfo"));
			// SelfStatus 0 shows only Btn_LSDP, 1 only Btn_ZJ, 2 only Btn_ZJSH and 3 none. Any
			// other value leaves the visibility set in the package.
			SelfStatus = playerJson ["Data"] ["SelfStatus"].ValueAsInt();
			if (playerJson ["Data"] ["AuditTime"] != null) {
				AuditTime = playerJson ["Data"] ["AuditTime"].ValueAsString ();
			}
			Message = playerJson ["Data"] ["Message"].ValueAsString ();

			if (SelfStatus == 0) {
				Btn_ZJ.visible = false;
				Btn_LSDP.visible = true;
				Btn_ZJSH.visible = false;
			} else if (SelfStatus == 1) {
				Btn_ZJ.visible = true;
				Btn_LSDP.visible = false;
				Btn_ZJSH.visible = false;
			} else if (SelfStatus == 2) {
				Btn_ZJ.visible = false;
				Btn_LSDP.visible = false;
				Btn_ZJSH.visible = true;
			} else if (SelfStatus == 3) {
				Btn_ZJ.visible = false;
				Btn_LSDP.visible = false;
				Btn_ZJSH.visible = false;
			}

			// On TV all three action buttons are hidden, whatever SelfStatus is.
			if (IsTv) {
				Btn_ZJ.visible = false;
				Btn_LSDP.visible = false;
				Btn_ZJSH.visible = false;
			}

			// Flower count and good rate appear only for an uploaded work; otherwise both read 0.
			if (playerJson ["Data"] ["IsUpload"].ValueAsBoolean ()) {
				
				
				
				contentPane.GetChild ("Text_Zan").asTextField.text = playerJson ["Data"] ["Flower"].ValueAsInt().ToString ();
				contentPane.GetChild ("Text_HaoPing").asTextField.text = playerJson ["Data"] ["GoodRate"].ValueAsInt().ToString () ;
			} else {
				contentPane.GetChild ("Text_Zan").asTextField.text = 0.ToString ();
				contentPane.GetChild ("Text_HaoPing").asTextField.text = 0 + "";
			}



			// Age stays 1 when Birthday is missing. Otherwise the date before the space is split
			// on '-' into year, month and day. A birthday later in the year than today subtracts
			// one; for example, six years back on month 6 day 20, checked on month 6 day 19, gives
			// 6 - 1 = 5. Results at or below zero show 0.
			int ageInt = 1;
			if (playerJson ["Data"] ["Birthday"] != null) {
				int nian = int.Parse (playerJson ["Data"] ["Birthday"].ValueAsString ().Split (' ') [0].Split ('-') [0]);
				int yue = int.Parse (playerJson ["Data"] ["Birthday"].ValueAsString ().Split (' ') [0].Split ('-') [1]);
				int ri = int.Parse (playerJson ["Data"] ["Birthday"].ValueAsString ().Split (' ') [0].Split ('-') [2]);
				int nny = DateTime.Now.Year;
				int yye = DateTime.Now.Month;
				int rre = DateTime.Now.Day;
				ageInt = nny - nian;
				if (yye < yue || (yye == yue && rre < ri)) {
					ageInt--;
				}

				if (ageInt <= 0) {
					ageInt = 0;
				}
			}

			// NickName is joined through the JsonData's own string form, not ValueAsString.
			contentPane.GetChild ("Text_AgeAndName").asTextField.text = ageInt + "岁  " + playerJson ["Data"] ["NickName"];
			if (!string.IsNullOrEmpty (playerJson ["Data"] ["City"].ValueAsString ())) {
				contentPane.GetChild ("Text_Address").asTextField.text = playerJson ["Data"] ["City"].ValueAsString ();
			} else {
				contentPane.GetChild ("Text_Address").asTextField.text = "未填写城市";
			}

			// For an uploaded work with no AddTime, the field keeps its package text.
			if (playerJson ["Data"] ["IsUpload"].ValueAsBoolean ()) {
				if (playerJson ["Data"] ["AddTime"] != null) {
					contentPane.GetChild ("Text_AddTime").asTextField.text = playerJson ["Data"] ["AddTime"].ValueAsString ();
				}
			} else {
				contentPane.GetChild ("Text_AddTime").asTextField.text = "还未上传作品";
			}


			// Btn_XB is selected only for one specific Sex value and cleared for any other. It is
			// left untouched when Sex is absent.
			if (playerJson ["Data"] ["Sex"] != null) {
				if (playerJson ["Data"] ["Sex"].ValueAsString () == "男") {
					contentPane.GetChild ("Btn_XB").asButton.selected = true;
				} else {
					contentPane.GetChild ("Btn_XB").asButton.selected = false;
				}
			}

			// Order matters. AddPinJia hides the likes list, AddWeiXinZan shows it again, and
			// AddLiuYan then points List_ZanCom at the message list. PlayRecodeAudio starts the
			// first download because the clip was cleared in Awake.
			AddPinJia();
			AddWeiXinZan ();
			AddLiuYan ();
			PlayRecodeAudio();
			Btn_Play.selected = true;
			AddTVFarme ();
		
		}

		/// <summary>
		/// Queues a fresh user-info request and redraws the profile fields. SelfStatus, AuditTime,
		/// Message and the action buttons are not updated here.
		/// </summary>
		public void RefreshPlayerState()
		{
			XmlCommand.GetWorkUserInfo(GlobalData.Uid, loader,0,zuid);
			loader.StartLoad (() => {
				// Queues the audio again and restarts playback from zero once it has downloaded.
				PlayPostAudioIE ();
				if (!string.IsNullOrEmpty (GlobalData.Face)) {
					(contentPane.GetChild ("Com_Head").asCom.GetChild ("Loader_Head").asLoader as MyGLoader).AddUrl (GlobalData.Face, true);
				} else {
					(contentPane.GetChild ("Com_Head").asCom.GetChild ("Loader_Head").asLoader as MyGLoader).AddUrl (GlobalData.LibRemote + "default.png", false);
				}

				// From here on the code repeats ShowUI's profile block, including the age rule, so
				// a change to one needs the same change in the other.
				playerJson = JsonMapper.ToObject (loader.GetString ("GetWorkUserInfo"));

				if (playerJson ["Data"] ["IsUpload"].ValueAsBoolean ()) {



					contentPane.GetChild ("Text_Zan").asTextField.text = playerJson ["Data"] ["Flower"].ValueAsInt().ToString ();
					contentPane.GetChild ("Text_HaoPing").asTextField.text = playerJson ["Data"] ["GoodRate"].ValueAsInt().ToString ();
				} else {
					contentPane.GetChild ("Text_Zan").asTextField.text = 0.ToString ();
					contentPane.GetChild ("Text_HaoPing").asTextField.text = 0 + "";
				}



				int ageInt = 1;
				if (playerJson ["Data"] ["Birthday"] != null) {
					int nian = int.Parse (playerJson ["Data"] ["Birthday"].ValueAsString ().Split (' ') [0].Split ('-') [0]);
					int yue = int.Parse (playerJson ["Data"] ["Birthday"].ValueAsString ().Split (' ') [0].Split ('-') [1]);
					int ri = int.Parse (playerJson ["Data"] ["Birthday"].ValueAsString ().Split (' ') [0].Split ('-') [2]);
					int nny = DateTime.Now.Year;
					int yye = DateTime.Now.Month;
					int rre = DateTime.Now.Day;
					ageInt = nny - nian;
					if (yye < yue || (yye == yue && rre < ri)) {
						ageInt--;
					}

					if (ageInt <= 0) {
						ageInt = 0;
					}
				}

				contentPane.GetChild ("Text_AgeAndName").asTextField.text = ageInt + "岁  " + playerJson ["Data"] ["NickName"];
				if (!string.IsNullOrEmpty (playerJson ["Data"] ["City"].ValueAsString ())) {
					contentPane.GetChild ("Text_Address").asTextField.text = playerJson ["Data"] ["City"].ValueAsString ();
				} else {
					contentPane.GetChild ("Text_Address").asTextField.text = "未填写城市";
				}

				if (playerJson ["Data"] ["IsUpload"].ValueAsBoolean ()) {
					if (playerJson ["Data"] ["AddTime"] != null) {
						contentPane.GetChild ("Text_AddTime").asTextField.text = playerJson ["Data"] ["AddTime"].ValueAsString ();
					}
				} else {
					contentPane.GetChild ("Text_AddTime").asTextField.text = "还未上传作品";
				}


				if (playerJson ["Data"] ["Sex"] != null) {
					if (playerJson ["Data"] ["Sex"].ValueAsString () == "男") {
						contentPane.GetChild ("Btn_XB").asButton.selected = true;
					} else {
						contentPane.GetChild ("Btn_XB").asButton.selected = false;
					}
				}



			}, null,true);
			
		}


		/// <summary>
		/// Hands the return button, the play button and the three action buttons to the base
		/// class's AddFarme, each with false.
		/// </summary>
		void AddTVFarme()
		{
			AddFarme (contentPane.GetChild ("Btn_Return"),false);
			AddFarme (Btn_Play,false);
			AddFarme (Btn_ZJ,false);
			AddFarme (Btn_LSDP,false);
			AddFarme (Btn_ZJSH,false);
			
		}


		/// <summary>
		/// Rebuilds the message list from the GetWorkMessage result, which must already be in the
		/// loader.
		/// </summary>
		void AddLiuYan( )
		{

			JsonData jd = JsonMapper.ToObject (loader.GetString ("GetWorkMessage"));

			// This reassigns List_ZanCom to the message list, so later uses of that field refer to
			// List_Message.
			List_ZanCom = contentPane.GetChild ("List_Message").asList;
			List_ZanCom.visible = true;

			List_ZanCom.RemoveChildrenToPool ();


			for (int i = 0; i < jd ["Data"].Count; i++) {

				GComponent gj = List_ZanCom.AddItemFromPool ().asCom;
				gj.GetChild ("Text_Message").asTextField.text = jd ["Data"].ValueAsArray () [i] ["Message"].ValueAsString ();






				// A real face appears when IsFace is 2 or more, or when IsFace is 1 and the
				// message is the current user's. Every other case uses default.png.
				if (jd ["Data"].ValueAsArray () [i] ["IsFace"].ValueAsInt() >= 2 || (jd ["Data"].ValueAsArray () [i] ["IsFace"].ValueAsInt()== 1 && GlobalData.Uid == jd ["Data"].ValueAsArray () [i] ["UserId"].ValueAsString ()) ) {
					( gj.GetChild ("Com_Head").asCom.GetChild ("Loader_Head").asLoader as MyGLoader).AddUrl (jd ["Data"].ValueAsArray () [i] ["Face"].ValueAsString (), false);

				} else {
					( gj.GetChild ("Com_Head").asCom.GetChild ("Loader_Head").asLoader as MyGLoader).AddUrl (GlobalData.LibRemote + "default.png", false);
				}

				gj.GetChild ("Text_Time").asTextField.text = jd ["Data"].ValueAsArray () [i] ["AddTime"].ValueAsString ();
				gj.GetChild ("Text_Name").asTextField.text = jd ["Data"].ValueAsArray () [i] ["NickName"].ValueAsString ();



				gj.GetChild ("Btn_Delete").onClick.Add (OnClick);

				int lid = jd ["Data"].ValueAsArray () [i] ["lid"].ValueAsInt ();

				// The name "PJLiu" plus the message id is how OnClick recognises this as a delete
				// button and recovers the id.
				gj.GetChild ("Btn_Delete").name = "PJLiu"+lid;

			}

		}


		/// <summary>
		/// Rebuilds the likes list from GetWeixinZan. This result uses the lowercase keys
		/// headimgurl and nickname.
		/// </summary>
		void AddWeiXinZan()
		{

			JsonData jd = JsonMapper.ToObject (loader.GetString ("GetWeixinZan"));

			List_ZanCom = contentPane.GetChild ("List_ZanCom").asList;
			List_ZanCom.visible = true;

			List_ZanCom.RemoveChildrenToPool ();


			for (int i = 0; i < jd ["Data"].Count; i++) {

				GComponent gj = List_ZanCom.AddItemFromPool ().asCom;
				( gj.GetChild ("Com_Head").asCom.GetChild ("Loader_Head").asLoader as MyGLoader).AddUrl (jd ["Data"].ValueAsArray () [i] ["headimgurl"].ValueAsString (), false);


				gj.GetChild ("Text_Name").asTextField.text = jd ["Data"].ValueAsArray () [i] ["nickname"].ValueAsString ();
				gj.GetChild ("Text_Time").asTextField.text = jd ["Data"].ValueAsArray () [i] ["AddTime"].ValueAsString ();
			}

		}

		/// <summary>
		/// Rebuilds the flower list from GetWorkAllFlowers and hides whatever list List_ZanCom
		/// currently points to.
		/// </summary>
		void AddPinJia( )
		{
			// In ShowUI the field is still null here, so the likes list is looked up and hidden.
			// After AddLiuYan has run, the field points to the message list instead.
			if (List_ZanCom == null) {
				List_ZanCom = contentPane.GetChild ("List_ZanCom").asList;
			}
			List_ZanCom.visible = false;
			JsonData jd = JsonMapper.ToObject (loader.GetString ("GetWorkAllFlowers"));
			List_PingJiaCom = contentPane.GetChild ("List_PingJiaCom").asList;
			List_PingJiaCom.visible = true;
			List_PingJiaCom.RemoveChildrenToPool ();


			for (int i = 0; i < jd ["Data"].Count; i++) {

				GComponent gj = List_PingJiaCom.AddItemFromPool ().asCom;

			

				if (jd ["Data"].ValueAsArray () [i] ["IsFace"].ValueAsInt() >= 2 || (jd ["Data"].ValueAsArray () [i] ["IsFace"].ValueAsInt()== 1 && GlobalData.Uid == jd ["Data"].ValueAsArray () [i] ["UserId"].ValueAsString ()) ) {
					( gj.GetChild ("Com_Head").asCom.GetChild ("Loader_Head").asLoader as MyGLoader).AddUrl (jd ["Data"].ValueAsArray () [i] ["Face"].ValueAsString (), false);

				} else {
					( gj.GetChild ("Com_Head").asCom.GetChild ("Loader_Head").asLoader as MyGLoader).AddUrl (GlobalData.LibRemote + "default.png", false);
				}


				gj.GetChild ("Text_Name").asTextField.text = jd ["Data"].ValueAsArray () [i] ["NickName"].ValueAsString ();
				gj.GetChild ("Text_Time").asTextField.text = jd ["Data"].ValueAsArray () [i] ["AddTime"].ValueAsString ();

				// All three stars are hidden first, so a pooled item does not keep stars from its
				// previous use.
				for (int k = 0; k < 3; k++) {
					gj.GetChild ("Img_Zan" + (k + 1)).visible = false;
				}
				// Stars sets how many star images are shown; for example, 2 shows Img_Zan1 and
				// Img_Zan2.
				for (int j = 0; j < jd ["Data"].ValueAsArray () [i] ["Stars"].ValueAsInt(); j++) {
					gj.GetChild ("Img_Zan" + (j + 1)).visible = true;
				}

			}

		}



		/// <summary>
		/// Seeks only while the audio is playing. A touch on the fill or the background is
		/// converted to the bar's local x and divided by the fill width; for example, x 150 on a
		/// 300-wide bar gives 0.5 and jumps to half the clip.
		/// </summary>
		void onSilderClick(EventContext e)
		{
			if (!audioSource.isPlaying) {
				return;
			}
			Debug.Log ("inputX:" + e.inputEvent.x);
			Debug.Log ("inputY:" + e.inputEvent.y);

			MouseLocalPos = Sliderbg.parent.GlobalToLocal (new Vector2 (e.inputEvent.x, e.inputEvent.y));
			Slider.scaleX = MouseLocalPos.x / Slider.width;
			audioSource.time = Slider.scaleX * audioSource.clip.length;


			// Centres the ball on the end of the fill.
			ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
			

		}

		/// <summary>
		/// Dispatches on the sender's name. The first five characters are compared with Substring,
		/// so any name handled here must be at least five characters long.
		/// </summary>
		void OnClick(EventContext e)
		{
			string a = (e.sender as GObject).name;
			Debug.Log (a);
			// The digits (and dots) left after stripping the other characters form the id; for
			// example, "PJLiu42" gives 42.
			if (a.Substring (0, 5) == "PJLiu") {
				XmlCommand.DeleteWorkMessage (int.Parse(Regex.Replace (a, "[^0-9.]+", "")), loader);

				loader.StartLoad (() => {
					JsonData jd = JsonMapper.ToObject (loader.GetString ("DeleteWorkMessage"));
					// After the delete, only the flower list is fetched again and rebuilt by
					// AddPinJia; the message list is not rebuilt in this branch.
					XmlCommand.GetWorkAllFlowers (zpid, loader);
					loader.StartLoad (AddPinJia, () => {
						Dispose (false);
					}, false, true);

				}, () => {
					Dispose (false);
				});

				return;
			}

			// Deletes through DeleteMessage, then fetches the messages again and rebuilds them
			// with AddLiuYan.
			if (a.Substring (0, 5) == "LYLiu") {

				XmlCommand.DeleteMessage (int.Parse(Regex.Replace (a, "[^0-9.]+", "")), loader);

				loader.StartLoad (() => {
					JsonData jd = JsonMapper.ToObject (loader.GetString ("DeleteMessage"));
					XmlCommand.GetWorkMessage (zpid, loader);
					loader.StartLoad (AddLiuYan, () => {
						Dispose (false);
					}, false, true);
				},null,true);

				return;
			}

			switch(a)
			{
			case "Btn_Return":
				// Stopping first matters because the AudioSource belongs to a shared object
				// outside this screen and would keep playing after Dispose.
				audioSource.Stop ();
				Dispose (false);
				break;


				//点赞
			case "Btn_dianzan":
				break;


			case "Btn_Play":
				PlayRecodeAudio();
				break;


			// The first argument, 0 here and 1 for Btn_FriendCircle, is the share target passed on
			// to WeiXinShare. Type picks the caption.
			case "Btn_Friend":
				switch (Type) {
				case 1:
					WeiXinShare (0, shareurl, "ICON1.png", "儿歌领唱员评选，感谢支持和分享！", "我家宝宝上传了儿歌《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
					break;
				case 2:
					WeiXinShare (0, shareurl, "ICON1.png", "童谣领唱员评选，感谢支持和分享！", "我家宝宝上传了童谣《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
					break;
				case 3:
					WeiXinShare (0, shareurl, "ICON1.png", "绕口令领唱员评选，感谢支持和分享！", "我家宝宝上传了绕口令《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
					break;
				case 4:
					WeiXinShare (0, shareurl, "ICON1.png", "声律启蒙领读员评选，感谢支持和分享！", "我家宝宝上传了声律启蒙《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
					break;
				case 5:
					WeiXinShare (0, shareurl, "ICON1.png", "笠翁对韵领读员评选，感谢支持和分享！", "我家宝宝上传了笠翁对韵《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
					break;
				}
				break;
			case "Btn_FriendCircle":
				switch (Type) {
				case 1:
					WeiXinShare (1, shareurl, "ICON2.png", "儿歌领唱员评选，感谢支持和分享！", "我家宝宝上传了儿歌《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
					break;
				case 2:
					WeiXinShare (1, shareurl, "ICON2.png", "童谣领唱员评选，感谢支持和分享！", "我家宝宝上传了童谣《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
					break;
				case 3:
					WeiXinShare (1, shareurl, "ICON2.png", "绕口令领唱员评选，感谢支持和分享！", "我家宝宝上传了绕口令《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
					break;
				case 4:
					WeiXinShare (1, shareurl, "ICON2.png", "声律启蒙领读员评选，感谢支持和分享！", "我家宝宝上传了声律启蒙《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
					break;
				case 5:
					WeiXinShare (1, shareurl, "ICON2.png", "笠翁对韵领读员评选，感谢支持和分享！", "我家宝宝上传了笠翁对韵《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
					break;
				}
				break;


				//投稿
			case "Btn_ZJ":
			
				// Likes are fetched again before submitting. Fewer than 10 shows the Com_ZJFail
				// panel; otherwise the work is submitted with SelfZuoPin.
				XmlCommand.GetWeixinZan(zpid,loader);
				loader.StartLoad (()=>{
					JsonData jd = JsonMapper.ToObject (loader.GetString ("GetWeixinZan"));
					if (jd ["Data"].Count < 10) {
						GComponent Com_ZJFail = contentPane.GetChild ("Com_ZJFail").asCom;
						Com_ZJFail.width = contentPane.width;
						Com_ZJFail.height = contentPane.height;
						Com_ZJFail.visible = true;
						if (!GlobalData.IsWeiXinInstall) {
							Com_ZJFail.GetChild ("Btn_WXShare").visible = false;
						}
							
						contentPane.GetTransition ("t1").Play (() => {

							// These handlers are attached after transition t1 finishes, each time
							// the panel opens.
							Com_ZJFail.GetChild ("Btn_WXShare").onClick.Add (() => {

								WeiXinShare (1, shareurl, "ICON2.png", "领读员评选拉点赞，感谢大家的支持和分享！", "我家宝宝上传了唐诗朗读作品《"+biaoti+"》，邀请大家都来听一听哦~",Application.streamingAssetsPath +"/ICON.png");

							});
							Com_ZJFail.GetChild ("Btn_Confirm").onClick.Add (() => {
								contentPane.GetTransition ("t1").PlayReverse (() => {
									Com_ZJFail.visible = false;
								});
							});
						});
						return;
					}
					loader.Init();
				XmlCommand.SelfZuoPin(zpid, loader);
				loader.StartLoad (()=>{
					jd = JsonMapper.ToObject (loader.GetString ("SelfZuoPin"));
					// Code 0 means the submission was accepted. The buttons then switch to the
					// same state as SelfStatus 2. Any other code shows the server's Msg.
					if (jd ["Code"].ValueAsInt() == 0) {
						GComponent Com_ZJSucc = contentPane.GetChild ("Com_ZJSucc").asCom;
						Com_ZJSucc.width = contentPane.width;
						Com_ZJSucc.height = contentPane.height;
						Btn_ZJ.visible = false;
						Btn_LSDP.visible = false;
						Btn_ZJSH.visible = true;
						contentPane.GetTransition ("t0").Play (() => {
							Com_ZJSucc.GetChild ("Btn_Confirm").onClick.Add (() => {
								contentPane.GetTransition ("t0").PlayReverse(()=>{
									Com_ZJSucc.visible = false;
								});
							});
						});
					} else {
						GlobalData.Instance.popTip.Show (jd["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE, null);
					}


				},()=>{
					Dispose(false);
				}, false, true);


				}, () => {
					Dispose (false);
				}, false, true);

				break;

				//领导点评
			case "Btn_LSDP":
				Com_LSDP = contentPane.GetChild ("Com_LSDP").asCom;
				Com_LSDP.width = contentPane.width;
				Com_LSDP.height = contentPane.height;

				// The date and time parts are stripped of non-digits and joined into one number;
				// for example, "1-2-3 4:05:06" becomes 12340506. These numbers are compared to see
				// whether the upload came after the review.
				double upload = double.Parse(Regex.Replace (playerJson ["Data"]["AddTime"].ValueAsString().Split(' ')[0], "[^0-9.]+", "")+Regex.Replace (playerJson ["Data"]["AddTime"].ValueAsString().Split(' ')[1], "[^0-9.]+", ""));
				double audit = double.Parse(Regex.Replace (playerJson ["Data"]["AuditTime"].ValueAsString().Split(' ')[0], "[^0-9.]+", "")+Regex.Replace (playerJson ["Data"]["AuditTime"].ValueAsString().Split(' ')[1], "[^0-9.]+", ""));
				// An upload newer than the review offers Btn_AgainZJ to resubmit. Otherwise
				// Btn_LuYin offers a new recording.
				if (upload > audit) {
					Com_LSDP.GetChild ("Btn_LuYin").visible = false;
					Com_LSDP.GetChild ("Btn_AgainZJ").visible = true;
				} else {
					Com_LSDP.GetChild ("Btn_LuYin").visible = true;
					Com_LSDP.GetChild ("Btn_AgainZJ").visible = false;
				}
				Com_LSDP.visible = true;

				Com_LSDP.GetChild ("Text_DPTime").asTextField.text = "点评日期：" + playerJson ["Data"] ["AuditTime"].ValueAsString ().Split (' ') [0];
				Com_LSDP.GetChild ("Text_DP").asTextField.text = Message;
				// The panel's button handlers are attached only after transition t2 has finished
				// playing.
				contentPane.GetTransition ("t2").Play (() => {
					Com_LSDP.GetChild ("Btn_LuYin").onClick.Add (() => {
						// On iPhone the recording request goes through GlobalData.CallIosLuYin;
						// every other platform calls SendRecodePremissisonsRequset.
						if (Application.platform == RuntimePlatform.IPhonePlayer) {
							GlobalData.CallIosLuYin ();
						} else {
							GlobalData.SendRecodePremissisonsRequset ();
						}
					});
					Com_LSDP.GetChild ("Btn_AgainZJ").onClick.Add (() => {
						// Resubmits the work. On success, the review panel closes with t2 reversed
						// before the success panel opens with t0.
						loader.Init ();
						XmlCommand.SelfZuoPin (zpid, loader);
						loader.StartLoad (() => {
							JsonData jd = JsonMapper.ToObject (loader.GetString ("SelfZuoPin"));
							if (jd ["Code"].ValueAsInt() == 0) {
								GComponent Com_ZJSucc = contentPane.GetChild ("Com_ZJSucc").asCom;
								Com_ZJSucc.width = contentPane.width;
								Com_ZJSucc.height = contentPane.height;
								Btn_ZJ.visible = false;
								Btn_LSDP.visible = false;
								Btn_ZJSH.visible = true;
								contentPane.GetTransition ("t2").PlayReverse (() => {
									Com_LSDP.visible = false;
									contentPane.GetTransition ("t0").Play (() => {
										Com_ZJSucc.GetChild ("Btn_Confirm").onClick.Add (() => {
											contentPane.GetTransition ("t0").PlayReverse(()=>{
												Com_ZJSucc.visible = false;
											});
										});
									});
								});

							} else {
								GlobalData.Instance.popTip.Show (jd["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE, null);
							}


						}, () => {
							Dispose (false);
						}, false, true);
					});
					Com_LSDP.GetChild ("Btn_Confirm").onClick.Add (() => {

						contentPane.GetTransition ("t2").PlayReverse (() => {
							Com_LSDP.visible = false;
						});
					});
				});

				break;


			case "Btn_PingJia":
				break;
			

			}


		}

		/// <summary>
		/// Switches the review panel to its resubmit state. Com_LSDP is set only once Btn_LSDP has
		/// been clicked, so calling this before that throws.
		/// </summary>
		public void ChangeLSDPState()
		{
			Com_LSDP.GetChild ("Btn_LuYin").visible = false;
			Com_LSDP.GetChild ("Btn_AgainZJ").visible = true;
		}
		
		public void OnIosComfirmLuYin() {
			EnterLuYin ();
		}

		/// <summary>
		/// Pauses playback while the tip is shown and resumes it when the tip closes.
		/// </summary>
		public void OnIosCancelLuYin() {
			if (audioSource.isPlaying) {
				audioSource.Pause ();
			}
			GlobalData.Instance.popTip.Show("同意权限后才能开启录音！",PopType.POPTYPE_RIGTH_CLOSE,null,()=>{
				audioSource.Play();
			});
		}
		/// <summary>
		/// Web and TV only get a tip. A user without a face photo is asked to take one first;
		/// everyone else goes straight to the recording screen.
		/// </summary>
		public void EnterLuYin()
		{
			
			if (IsWeb || IsTv) {
				if (audioSource.isPlaying) {
					audioSource.Pause ();
				}
				HideAllFarme ();

				GlobalData.Instance.popTip.Show ("请到移动设备上进行！", PopType.POPTYPE_RIGTH_CLOSE, null, () => {
					audioSource.Play ();
					ShowAllFarme ();
				});
				return;
			}


			// On confirm, iPhone goes through GlobalData.CallIosCamera and other platforms open
			// EnterCameraUI. On cancel, playback resumes.
			if (string.IsNullOrEmpty (GlobalData.Face)) {
				audioSource.Pause ();

				GlobalData.Instance.popTip.Show ("为了给小朋友们一个干净和真实的交流空间，只有上传真实头像的小朋友才可以录音上传，感谢您的理解和支持！", PopType.POPTYPE_CONFIRM_CANCEL,  
					() => {
						if (Application.platform == RuntimePlatform.IPhonePlayer) {
							GlobalData.CallIosCamera (); 
						} else {
							EnterCameraUI ();
						}
					}, () => {
						audioSource.Play ();
					});
			} else {
				EnterLuYinUI ();
			}
		}

		/// <summary>
		/// The string "0" goes straight to the recording screen. Any other value offers to open the
		/// permission settings.
		/// </summary>
		public void SetRecodePermission(string isopenrecodepermission){
			if (isopenrecodepermission == "0") {
				EnterLuYinUI();
			} else {
				GlobalData.Instance.popTip.Show("需要开启麦克风权限才能进行录音，是否前往权限设置！",PopType.POPTYPE_CONFIRM_CANCEL,()=>{
					GlobalData.Instance.GoToDetailIntent();
				});
			}
		}

		public void EnterLuYinUI(){
			HideAllFarme();
			contentPane.visible = true;
			// The new LeYuanLuYin component receives this work's text JSON.
			GlobalData.Instance.gameObject.AddComponent<LeYuanLuYin> ().jd = zuwordInfoJD;
		}

		public void OnIosComfirmCamera()
		{
			EnterCameraUI ();
		}

		public void OnIosCancelCamera()
		{
			GlobalData.Instance.popTip.Show("同意权限后才能开启相机页面！",PopType.POPTYPE_RIGTH_CLOSE,null);
		}

		/// <summary>
		/// 入口 领读员授权验证；
		/// </summary>
		void EnterCameraUI()
		{
			// The audio manager is disposed before the platform check, so it happens even when
			// only the tip is shown.
			AudioManager.AudioManagerDispose ();
			PlayClickSound ();
			if (IsTv || IsWeb || GlobalData.Platform == "bbk") {
				GlobalData.Instance.popTip.Show ("请在移动设备上进行！", PopType.POPTYPE_CONFIRM, 
					null
					, ()=>{
						
					});
			} else {
				// The editor opens CameraUI directly. Android and iPhone first add a
				// JiaZhangQueRen step whose confirm action continues; any other platform gets
				// nothing.
				if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
					GlobalData.Instance.gameObject.AddComponent<CameraUI> ();
				} else if (Application.platform == RuntimePlatform.Android) {
					GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen> ().ConfirmAction = () => {
						GlobalData.SendCameraPremissionsRequest ();
					};
				} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
					GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen> ().ConfirmAction = () => {
						GlobalData.Instance.gameObject.AddComponent<CameraUI> ();

					};
				}
			}
		}


		/// <summary>
		/// Android gets the icon name but not imgurl, iPhone gets imgurl but not the icon name, and
		/// other platforms do nothing.
		/// </summary>
		public void WeiXinShare(int type,string url,string iconname,string title,string description, string imgurl){
			
			if (Application.platform == RuntimePlatform.Android) {
				GlobalData.OnWeiXinShareClick (type,url,iconname,title,description);
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				GlobalData.WeiXinShareWeChat (type,url,title,description,imgurl);
			}
		}




		/// <summary>
		/// The first press downloads and plays the clip. Later presses toggle between play and
		/// pause.
		/// </summary>
		public void PlayRecodeAudio()
		{
			if (audioSource.clip == null) {
				PlayPostAudioIE ();
			} else {
				if (!audioSource.isPlaying) {
					audioSource.Play ();
				} else {
					audioSource.Pause ();
				}
			}
		}


		public void PlayPostAudioIE()
		{
			Debug.Log ("mp3url:" + mp3url);

			// A failed download disposes the whole screen.
			loader.AddList (LoadFileType.Audio, mp3url,"",false,"","");
			loader.StartLoad (() => {
				Debug.Log ("连接服务器成功开始播放录音\n");

				audioSource.clip = loader.GetAudio (mp3url,false);
				audioSource.time = 0;
				Debug.Log (audioSource.time);
				Debug.Log (audioSource.clip.length);
				audioSource.Play ();

			}, () => {
				Dispose (false);
			}
			,false, true);

		}


		/// <summary>
		/// Only minutes and seconds are returned, with hours removed from the minute count; for
		/// example, 125.7 gives "02:05", and so does 3725.
		/// </summary>
		string ChangeTime(float time)
		{
			int houer = (int)time / 3600;
			int minit = (int)(time - houer*3600) / 60;
			int sec = (int)(time - houer*3600) % 60;
			string h ;
			string m;
			string s;
			if (houer < 10) {
				h = "0" + houer;
			} else {
				h = houer + "";
 			}

			if (minit < 10) {
				m = "0" + minit;
			} else {
				m = minit + "";
			}


			if (sec < 10) {
				s = "0" + sec;
			} else {
				s = sec + "";
			}

			return  m + ":" + s;
		}

		/// <summary>
		/// While playing, the fill fraction is time over length; for example, 30 s into a 120 s
		/// clip gives 0.25.
		/// </summary>
		public override void Update()
		{
			base.Update ();
			if (audioSource.clip == null) {
				return;
			}
			if (audioSource.isPlaying) {
				Slider.scaleX = audioSource.time / audioSource.clip.length;


				ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;

				Text_Time.text = ChangeTime (audioSource.time);
			}
			// A stopped source at time 0 counts as finished. The bar and ball go back to the start
			// and Btn_Play is unselected. This is also true before playback has started.
			if (audioSource.time == 0 && !audioSource.isPlaying) {
				// The content pane can already be gone after Dispose, so the bar is not touched
				// then.
				if (contentPane == null) {
					return;
				}
				Debug.Log ("播放结束");
				audioSource.time = 0;
				Slider.scaleX = 0;

				ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;

				Btn_Play.selected = false;
			}


		}



		/// <summary>
		/// The checks run in a fixed order, and only the first parent screen found is shown again.
		/// If none of them is present, nothing is shown again.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy ();
	        if (GlobalData.Instance.gameObject.GetComponent<MyLeYuanWork>()!= null) {
		        GlobalData.Instance.gameObject.GetComponent<MyLeYuanWork> ().ShowAllFarme ();
		        GlobalData.Instance.gameObject.GetComponent<MyLeYuanWork>().contentPane.visible = true;
	        } else if (GlobalData.Instance.gameObject.GetComponent<MyErGeWork>()!= null) {
		        GlobalData.Instance.gameObject.GetComponent<MyErGeWork> ().ShowAllFarme ();
		        GlobalData.Instance.gameObject.GetComponent<MyErGeWork>().contentPane.visible = true;
	        } else if (GlobalData.Instance.gameObject.GetComponent<MyTongYaoWork>()!= null) {
		        GlobalData.Instance.gameObject.GetComponent<MyTongYaoWork> ().ShowAllFarme ();
		        GlobalData.Instance.gameObject.GetComponent<MyTongYaoWork>().contentPane.visible = true;
	        } else if (GlobalData.Instance.gameObject.GetComponent<MyRaoKouLingWork>()!= null) {
		        GlobalData.Instance.gameObject.GetComponent<MyRaoKouLingWork> ().ShowAllFarme ();
		        GlobalData.Instance.gameObject.GetComponent<MyRaoKouLingWork>().contentPane.visible = true;
	        }else if (GlobalData.Instance.GetComponent<OtherErGeWork> () != null) {
		        GlobalData.Instance.GetComponent<OtherErGeWork> ().ShowAllFarme ();
		        GlobalData.Instance.GetComponent<OtherErGeWork>().contentPane.visible = true;
	        } else if (GlobalData.Instance.GetComponent<OtherWrokTongYao> () != null) {
		        GlobalData.Instance.GetComponent<OtherWrokTongYao> ().ShowAllFarme ();
		        GlobalData.Instance.GetComponent<OtherWrokTongYao>().contentPane.visible = true;
	        } else if (GlobalData.Instance.GetComponent<OtherWrokRaoKouLing> () != null) {
		        GlobalData.Instance.GetComponent<OtherWrokRaoKouLing> ().ShowAllFarme ();
		        GlobalData.Instance.GetComponent<OtherWrokRaoKouLing>().contentPane.visible = true;
	        } else if (GlobalData.Instance.GetComponent<OtherLeYuanWork> () != null) {
		        GlobalData.Instance.GetComponent<OtherLeYuanWork> ().ShowAllFarme ();
		        GlobalData.Instance.GetComponent<OtherLeYuanWork>().contentPane.visible = true;
	        } else if (GlobalData.Instance.GetComponent<TongBanTongXue> () != null) {
		        GlobalData.Instance.GetComponent<TongBanTongXue> ().ShowAllFarme ();
		        GlobalData.Instance.GetComponent<TongBanTongXue>().contentPane.visible = true;
	        } else if (GlobalData.Instance.GetComponent<PlayerStateUI> () != null) {
		        GlobalData.Instance.GetComponent<PlayerStateUI> ().ShowAllFarme ();
		        GlobalData.Instance.GetComponent<PlayerStateUI>().contentPane.visible = true;
	        } else if (GlobalData.Instance.GetComponent<MYSLQMWork> () != null) {
		        GlobalData.Instance.GetComponent<MYSLQMWork> ().ShowAllFarme ();
		        GlobalData.Instance.GetComponent<MYSLQMWork>().contentPane.visible = true;
	        } else if (GlobalData.Instance.GetComponent<OtherSLQMWork> () != null) {
		        GlobalData.Instance.GetComponent<OtherSLQMWork> ().ShowAllFarme ();
		        GlobalData.Instance.GetComponent<OtherSLQMWork>().contentPane.visible = true;
	        } else if (GlobalData.Instance.GetComponent<MYLWDYWork> () != null) {
		        GlobalData.Instance.GetComponent<MYLWDYWork> ().ShowAllFarme ();
		        GlobalData.Instance.GetComponent<MYLWDYWork>().contentPane.visible = true;
	        } else if (GlobalData.Instance.GetComponent<OtherLWDYWork> () != null) {
		        GlobalData.Instance.GetComponent<OtherLWDYWork> ().ShowAllFarme ();
		        GlobalData.Instance.GetComponent<OtherLWDYWork>().contentPane.visible = true;
	        }  
		}

	}
}
