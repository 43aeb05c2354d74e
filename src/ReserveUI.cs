/*
 * Shows one page of thirty units for the current map as a list. The list is filled from a
 * unit-list request, and each unit's image and grade button is unlocked according to learning
 * progress. Start queues the audio clip, the unit-list request and the UI package, and ShowUI runs
 * once loading succeeds: it builds the list, wires OnClick and starts AddTVFarme. On TV builds,
 * AddTVFarme assigns four directional handlers, which share the num focus index and the parsed jd
 * data with ShowUI and OnClick. OnClick opens the next screen for the clicked item, and OnDestroy
 * restores MainUI when this component is destroyed.
 */
namespace dorronor
{
	using System;
	using UnityEngine;
	using System.Collections;

	/// <summary>
	/// loader, contentPane, IsWeb, IsTv, raycom and the frame helpers used throughout are not
	/// declared here and are inherited from FGUI.
	/// </summary>
	public class ReserveUI : FGUI
	{
		/// <summary>
		/// Holds one pooled item per unit on the page, added in loop order by ShowUI.
		/// </summary>
		private FairyGUI.GList List_Com;
		/// <summary>
		/// Parsed unit-list response; its Data array is indexed by the absolute unit index i, and
		/// each entry supplies AddTime, YTime and Id.
		/// </summary>
		private LitJson.JsonData jd;
		/// <summary>
		/// Index of the list item the directional handlers move focus to; ShowUI seeds it just past
		/// the first unit without an AddTime.
		/// </summary>
		private int num;
		bool Init;
		int scrollViewNum = -1;
		public void Start()
		{
			// The clip is loaded along with the list so ShowUI can play it at once; the same URL
			// is its lookup key there.
			loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/map1_fxcs.mp3");

			// Queues the unit-list request on the same loader, so its text is later read under the
			// key GetUnitList.
			XmlCommand.GetUnitList(MainUI.currentMapID,loader);

			// Web builds fetch the UI package as an asset bundle and register it only after
			// loading completes; other builds register the local package first and go straight to
			// ShowUI.
			if (IsWeb)
			{
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "reserveui.unity3d");
				loader.StartLoad(() => {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "reserveui.unity3d"));
					ShowUI();
				},()=>{
					// A load failure disposes the screen, passing false where the return button
					// passes true.
					Dispose(false);
				});
			}
			else
			{
				AddGuiResByLocal("reserveui");
				loader.StartLoad(ShowUI,()=>{
					Dispose(false);
				});
			}

		}

		void ShowUI()
		{
			// Must run before any contentPane lookup below.
			AddGuiToScreen("ReserveUI", "ReserveUI");
			AudioManager.PlayAudioEffectA(loader.GetAudio(GlobalData.LibRemote + "mp3/map1_fxcs.mp3"));

			List_Com = contentPane.GetChild("List_Com").asList;
			contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
			contentPane.GetChild("Btn_WrongZi").onClick.Add(OnClick);
			contentPane.GetChild("Btn_WenGu").onClick.Add(OnClick);

			// The response must hold a Data array with at least upperlimit entries, since the loop
			// indexes it by absolute unit number.
			jd = LitJson.JsonMapper.ToObject (loader.GetString ("GetUnitList"));

			// Returns earlier items to the pool so the list holds only this page.
			List_Com.RemoveChildrenToPool();
			int upperlimit = 0;
			int lowerlimit = 0;
			// Each session is a page of thirty units: Session 2 gives lowerlimit 30 and upperlimit
			// 60, so i runs from 30 to 59.
			if (MainUI.currentMapID <= 2)
			{
				upperlimit = GlobalData.Session*30;
				lowerlimit = (GlobalData.Session - 1)*30;
			}
			else
			{
				upperlimit = GlobalData.Session*30;
				lowerlimit = (GlobalData.Session - 1)*30;
			}
			// Records the first unit with no AddTime, which chooses the initial scroll position
			// and focus.
			int Scrollnum = -1;
			for (int i = lowerlimit; i < upperlimit; i++)
			{
				FairyGUI.GComponent com = List_Com.AddItemFromPool().asCom;

				// A missing AddTime shows placeholder text and marks the first such unit for
				// scrolling.
				if (jd["Data"].ValueAsArray()[i]["AddTime"] != null)
				{
					com.GetChild("Text_AddTime").asTextField.text = jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
				}
				else
				{
					if (Scrollnum == -1)
					{
						Scrollnum = i;
					}
					com.GetChild("Text_AddTime").asTextField.text = "没有数据";
				}
				// The presence of YTime drives both the seconds label and the pass image.
				if (jd["Data"].ValueAsArray()[i]["YTime"] != null)
				{
					com.GetChild("Text_Time").asTextField.text = jd["Data"].ValueAsArray()[i]["YTime"] + "秒";
					com.GetChild("Img_Pass").visible = true;
				}
				else
				{
					com.GetChild("Text_Time").asTextField.text = "没有数据";
					com.GetChild("Img_Pass").visible = false;
				}
				// group is the highest unit index that progress on this map unlocks; every three
				// learned groups open one unit, and each map spans 90 groups. LearnZuId 20 on map
				// 1 gives floor(20/3)-1 = 5, so units 0 to 5 open. LearnZuId 100 on map 2 gives
				// floor(10/3)-1 = 2.
				float group = Mathf.Floor((GlobalData.LearnZuId - (MainUI.currentMapID-1)*90)/3f)-1;

                // Finishing all learning unlocks every unit. Otherwise a negative group masks all
                // units, and units above group stay masked. Only unmasked items get click handlers
                // added to their image and grade button.
                if (GlobalData.ZiAllLearnDone)
				{
					com.GetChild("Mask").visible = false;
					com.GetChild("Loader_Img").onClick.Add(OnClick);
					com.GetChild("Btn_Grade").onClick.Add(OnClick);
				}else if(group < 0){
					com.GetChild("Mask").visible = true;
				}else if(group < i){
					com.GetChild("Mask").visible = true;
				}else if(group >= i){
					com.GetChild("Mask").visible = false;
					com.GetChild("Loader_Img").onClick.Add(OnClick);
					com.GetChild("Btn_Grade").onClick.Add(OnClick);
				}

                // Shows the learning group that opens this unit, the same threshold the mask uses:
                // i = 5 on map 1 needs group 18, and LearnZuId 18 gives group 5. The unit label
                // counts thirty per map, so i = 5 on map 2 shows 36.
                com.GetChild("Text_Introduce").asTextField.text = "学习到第" + ((i + 1) * 3 + (MainUI.currentMapID-1)*90) + "组字打开";
				// These names carry the absolute index and the record Id, which OnClick and the
				// directional handlers parse or rebuild to find these children.
				com.GetChild("Loader_Img").name = "ZP" + i;
                com.GetChild("Text_Group").asTextField.text = "第" + (i + 1 + (MainUI.currentMapID - 1) * 30) + "单元";
                
				com.GetChild("Btn_Grade").name = "Grade" + jd["Data"].ValueAsArray()[i]["Id"];
			}
			// Scrolls to the first unit without data, or to the last item when every unit has an
			// AddTime.
			if (Scrollnum != -1)
			{
				List_Com.ScrollToView(Scrollnum);
			}
			else
			{
				List_Com.ScrollToView(List_Com.numChildren - 1);
			}
			// Focus starts one past that unit, capped at the item count; when all units have data,
			// Scrollnum is -1, so num becomes 0.
			num = Scrollnum + 1;
			if (num > List_Com.numChildren)
			{
				num = List_Com.numChildren;
			}

			// Runs as a coroutine so the TV setup can wait for the end of the frame.
			StartCoroutine(AddTVFarme());
		}

		/// <summary>
		/// Does nothing unless IsTv is set, and waits until the end of the frame before placing
		/// frames on the list items.
		/// </summary>
		IEnumerator AddTVFarme()
		{
			if (!IsTv)
				yield break;
			yield return new WaitForEndOfFrame ();
			// Gives every image and grade button a frame with fixed offsets; the handlers below
			// repeat this with the x offset shifted by the scroll position.
			for (int i = 0; i < List_Com.numChildren; i++) {
				AddFarme (List_Com.GetChildAt (i).asCom.GetChild ("ZP" + i), true,30,140);
				AddFarme (List_Com.GetChildAt (i).asCom.GetChild ("Grade" + jd ["Data"].ValueAsArray () [i] ["Id"]), true,20,140);
			}
			// len bounds rightward moves: focus never goes past len - 1, so with Session 1 the
			// last reachable index is 29.
			int len = GlobalData.Session*30;
			// Each handler checks raycom, rebuilds all frames with RemoveAllFarme and AddFarme,
			// then calls ShowFarme on the target of the move.
			RightDownAction=()=>{
				// Moving right from an image or grade button advances num and scrolls to it, then
				// focuses the same kind of control in the new item.
				if(raycom.name.Substring(0,2) == "ZP"){
					num += 1;
					if (num >= len) {
						num = len -1;
					}
					Debug.Log("num:"+num);
					List_Com.ScrollToView(num,true);
					RemoveAllFarme ();
					for (int i = 0; i < List_Com.numChildren; i++) {
						// Subtracting scrollPane.posX keeps the frames aligned with the scrolled
						// items: at posX 200 the image offset becomes -170.
						AddFarme (List_Com.GetChildAt (i).asCom.GetChild ("ZP" + i), true,30-List_Com.scrollPane.posX,140);
						AddFarme (List_Com.GetChildAt (i).asCom.GetChild ("Grade" + jd ["Data"].ValueAsArray () [i] ["Id"]), true,20-List_Com.scrollPane.posX,140);
					}
					AddFarme(contentPane.GetChild("Btn_WrongZi"),true,0,0);
					AddFarme(contentPane.GetChild("Btn_Return"),true,0,0);
					AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
					ShowFarme(List_Com.GetChildAt(num).asCom.GetChild("ZP" + num));
				}else if(raycom.name.Length >= 5 && raycom.name.Substring(0,5) == "Grade"){
					num += 1;
					if (num >= len) {
						num = len -1;
					}
					Debug.Log("num:"+num);
					List_Com.ScrollToView(num,true);
					RemoveAllFarme ();
					for (int i = 0; i < List_Com.numChildren; i++) {
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("ZP" + i),true,30-List_Com.scrollPane.posX,140);
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[i]["Id"]),true,20-List_Com.scrollPane.posX,140);
					}
					AddFarme(contentPane.GetChild("Btn_WrongZi"),true,0,0);
					AddFarme(contentPane.GetChild("Btn_Return"),true,0,0);
					AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
					ShowFarme(List_Com.GetChildAt(num).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[num]["Id"]));
				}
				else if(raycom.name == "Btn_Return"){
					RemoveAllFarme ();
					for (int i = 0; i < List_Com.numChildren; i++) {
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("ZP" + i),true,30-List_Com.scrollPane.posX,140);
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[i]["Id"]),true,20-List_Com.scrollPane.posX,140);
					}
					AddFarme(contentPane.GetChild("Btn_Return"),true,0,0);
					AddFarme(contentPane.GetChild("Btn_WrongZi"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
					ShowFarme(contentPane.GetChild("Btn_WenGu"));
				}else if(raycom.name == "Btn_WenGu"){
					RemoveAllFarme ();
					for (int i = 0; i < List_Com.numChildren; i++) {
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("ZP" + i),true,30-List_Com.scrollPane.posX,140);
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[i]["Id"]),true,20-List_Com.scrollPane.posX,140);
					}
					AddFarme(contentPane.GetChild("Btn_Return"),true,0,0);
					AddFarme(contentPane.GetChild("Btn_WrongZi"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
					ShowFarme(contentPane.GetChild("Btn_WrongZi"));
				}
			};

			// Moving left mirrors the right handler, lowering num with a floor of 0; from
			// Btn_WrongZi, focus goes to Btn_WenGu, and from Btn_WenGu to Btn_Return.
			LeftDownAction=()=>{
				if(raycom.name.Substring(0,2) == "ZP"){
					num -= 1;
					if (num <= 0) {
						num = 0;
					}
					List_Com.ScrollToView(num,true);
					RemoveAllFarme ();
					for (int i = 0; i < List_Com.numChildren; i++) {
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("ZP" + i),true,30-List_Com.scrollPane.posX,140);
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[i]["Id"]),true,20-List_Com.scrollPane.posX,140);
					}
					AddFarme(contentPane.GetChild("Btn_Return"),true,0,0);
					AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WrongZi"),false,0,0);
					ShowFarme(List_Com.GetChildAt(num).asCom.GetChild("ZP" + num));
				}else if(raycom.name.Length >= 5 && raycom.name.Substring(0,5) == "Grade"){
					num -= 1;
					if (num <= 0) {
						num = 0;
					}
					List_Com.ScrollToView(num,true);
					RemoveAllFarme ();
					for (int i = 0; i < List_Com.numChildren; i++) {
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("ZP" + i),true,30-List_Com.scrollPane.posX,140);
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[i]["Id"]),true,20-List_Com.scrollPane.posX,140);
					}
					AddFarme(contentPane.GetChild("Btn_Return"),true,0,0);
					AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WrongZi"),false,0,0);
					ShowFarme(List_Com.GetChildAt(num).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[num]["Id"]));
				}else if(raycom.name == "Btn_WrongZi"){
					RemoveAllFarme ();
					for (int i = 0; i < List_Com.numChildren; i++) {
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("ZP" + i),true,30-List_Com.scrollPane.posX,140);
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[i]["Id"]),true,20-List_Com.scrollPane.posX,140);
					}
					AddFarme(contentPane.GetChild("Btn_Return"),true,0,0);
					AddFarme(contentPane.GetChild("Btn_WrongZi"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
					ShowFarme(contentPane.GetChild("Btn_WenGu"));
				}else if(raycom.name == "Btn_WenGu"){
					RemoveAllFarme ();
					for (int i = 0; i < List_Com.numChildren; i++) {
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("ZP" + i),true,30-List_Com.scrollPane.posX,140);
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[i]["Id"]),true,20-List_Com.scrollPane.posX,140);
					}
					AddFarme(contentPane.GetChild("Btn_Return"),true,0,0);
					AddFarme(contentPane.GetChild("Btn_WrongZi"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
					ShowFarme(contentPane.GetChild("Btn_Return"));
				}
			};

			// Down from an image goes to the grade button of item num; down from Btn_Return or
			// Btn_WrongZi goes to image num. The num <= 0 checks only raise a negative value to 0.
			DownDownAction=()=>{
				if(raycom.name.Substring(0,2) == "ZP"){
					if (num <= 0) {
						num = 0;
					}
					List_Com.ScrollToView(num,true);
					RemoveAllFarme ();
					for (int i = 0; i < List_Com.numChildren; i++) {
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("ZP" + i),true,30-List_Com.scrollPane.posX,140);
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[i]["Id"]),true,20-List_Com.scrollPane.posX,140);
					}
					AddFarme(contentPane.GetChild("Btn_Return"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WrongZi"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
					ShowFarme(List_Com.GetChildAt(num).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[num]["Id"]));
				}else if(raycom.name == "Btn_Return" || raycom.name == "Btn_WrongZi"){
					if (num <= 0) {
						num = 0;
					}
					RemoveAllFarme();
					for (int i = 0; i < List_Com.numChildren; i++) {
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("ZP" + i),true,30-List_Com.scrollPane.posX,140);
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[i]["Id"]),true,20-List_Com.scrollPane.posX,140);
					}
					AddFarme(contentPane.GetChild("Btn_Return"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WrongZi"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
					ShowFarme(List_Com.GetChildAt(num).asCom.GetChild("ZP" + num));
				}
			};

			// Up from a grade button returns to image num, and up from an image leaves the list
			// for Btn_Return.
			UpDownAction=()=>{
				if(raycom.name.Length >= 5 && raycom.name.Substring(0,5) == "Grade"){
					if (num <= 0) {
						num = 0;
					}
					List_Com.ScrollToView(num,true);
					RemoveAllFarme ();
					for (int i = 0; i < List_Com.numChildren; i++) {
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("ZP" + i),true,30-List_Com.scrollPane.posX,140);
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[i]["Id"]),true,20-List_Com.scrollPane.posX,140);
					}
					AddFarme(contentPane.GetChild("Btn_Return"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WrongZi"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
					ShowFarme(List_Com.GetChildAt(num).asCom.GetChild("ZP" + num));
				}else if(raycom.name.Substring(0,2) == "ZP"){
					RemoveAllFarme ();
					for (int i = 0; i < List_Com.numChildren; i++) {
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("ZP" + i),true,30-List_Com.scrollPane.posX,140);
						AddFarme(List_Com.GetChildAt(i).asCom.GetChild("Grade" + jd["Data"].ValueAsArray()[i]["Id"]),true,20-List_Com.scrollPane.posX,140);
					}
					AddFarme(contentPane.GetChild("Btn_Return"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WrongZi"),false,0,0);
					AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
					ShowFarme(contentPane.GetChild("Btn_Return"));
				}
			};
			// Registers the three bottom buttons, then runs the left handler once with whatever
			// raycom holds at that point.
			AddFarme(contentPane.GetChild("Btn_WrongZi"),false,0,0);
			AddFarme(contentPane.GetChild("Btn_WenGu"),false,0,0);
			AddFarme(contentPane.GetChild("Btn_Return"),false,0,0);
			LeftDownAction ();
		}

		/// <summary>
		/// Re-requests the unit list and rewrites only the time labels and pass image of existing
		/// items. Masks, handlers and names keep their ShowUI state, and no failure callback is
		/// passed.
		/// </summary>
		public void RefreshState()
		{
			XmlCommand.GetUnitList(MainUI.currentMapID,loader);
			loader.StartLoad(() => {
				jd = LitJson.JsonMapper.ToObject (loader.GetString ("GetUnitList"));
				int upperlimit = 0;
				int lowerlimit = 0;
				if (MainUI.currentMapID <= 2)
				{
					upperlimit = GlobalData.Session*30;
					lowerlimit = (GlobalData.Session - 1)*30;
				}
				else
				{
					upperlimit = GlobalData.Session*30;
					lowerlimit = (GlobalData.Session - 1)*30;
				}

				for (int i = lowerlimit; i < upperlimit; i++)
				{
					// Items are fetched by list index i instead of being added from the pool, so
					// the list must already hold them from ShowUI.
					FairyGUI.GComponent com = List_Com.GetChildAt (i).asCom;

					if (jd["Data"].ValueAsArray()[i]["AddTime"] != null)
					{
						com.GetChild("Text_AddTime").asTextField.text = jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
					}
					else
					{
						com.GetChild("Text_AddTime").asTextField.text = "没有数据";
					}
					if (jd["Data"].ValueAsArray()[i]["YTime"] != null)
					{
						com.GetChild("Text_Time").asTextField.text = jd["Data"].ValueAsArray()[i]["YTime"] + "秒";
						com.GetChild("Img_Pass").visible = true;
					}
					else
					{
						com.GetChild("Text_Time").asTextField.text = "没有数据";
						com.GetChild("Img_Pass").visible = false;
					}
				}
			},null);
		}
		/// <summary>
		/// Dispatches on the sender's name as set in ShowUI. Every branch except return hides the
		/// frames and this panel before adding the next screen component to the GlobalData object.
		/// </summary>
		void OnClick (FairyGUI.EventContext e)
		{
			string name = (e.sender as FairyGUI.GObject).name;
			Debug.Log (name);
			if (name.Substring (0, 2) == "ZP") {
				PlayClickSound();
				HideAllFarme ();
				contentPane.visible = false;
				// Keeps only digits and dots, so ZP12 yields 12, the absolute unit index into
				// Data.
				int numzi = int.Parse (System.Text.RegularExpressions.Regex.Replace (name, "[^0-9.]+", ""));
				GlobalData.IsMainEnterResrve = false;
				ReserveStartUI.jd = this.jd["Data"].ValueAsArray()[numzi];
				// Passes the selected record and its Id minus one, so Id 31 gives Num 30.
				ReserveStartUI.Num = jd ["Data"].ValueAsArray () [numzi] ["Id"].ValueAsInt() - 1;
				GlobalData.Instance.gameObject.AddComponent<ReserveStartUI> ();
			} else if (name.Substring (0, 5) == "Grade") {
				PlayClickSound();
				HideAllFarme ();
				contentPane.visible = false;
				// Grade names carry the record Id, so Grade305 opens the history screen with id
				// 305.
				var id = int.Parse (System.Text.RegularExpressions.Regex.Replace (name, "[^0-9.]+", ""));
				GlobalData.Instance.gameObject.AddComponent<MyHistoryGrade> ().id = id;
			} else if (name == "Btn_Return") {
				Dispose(true);
			} else if (name == "Btn_WenGu") {
				HideAllFarme ();
				contentPane.visible = false;
				PlayClickSound();
				GlobalData.Instance.gameObject.AddComponent<ReserveChoiceUI> ();
			}
            else if (name == "Btn_WrongZi") {
                HideAllFarme();
                contentPane.visible = false;
				PlayClickSound();
				GlobalData.Instance.gameObject.AddComponent<ReserveWrongUI> ();
            }
		}


		public override void Update ()
		{
			base.Update ();
		}

		/// <summary>
		/// If review mode is set, the MainUI on this object switches state and the flag is cleared;
		/// otherwise the shared MainUI resumes its background. Either way, the shared MainUI frames
		/// and panel are shown again.
		/// </summary>
		public override void OnDestroy ()
		{
			base.OnDestroy ();
			if (GlobalData.IsReview) {
				GetComponent<MainUI> ().ChangeState (true);
				GlobalData.IsReview = false;
			} else {
				GlobalData.Instance.GetComponent<MainUI> ().PlayBackGround ();
			}
			GlobalData.Instance.GetComponent<MainUI> ().ShowAllFarme ();
			GlobalData.Instance.GetComponent<MainUI> ().contentPane.visible = true;
		}
	}
}
