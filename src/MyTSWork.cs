/*
 * Shows the user's own works as a paged list of 12 per page, along with the work, like and WeChat
 * like totals. Start queues the GetMyWorks request for batch PostPage together with the UI
 * package, and ShowUI parses the reply into jd and wires the buttons before RefreshUI fills the
 * list. Each server batch covers five display pages, so the paging buttons ask for a new batch
 * only when CurrentPage crosses into another group of five. Clicking an item hides this screen and
 * hands that item's JSON to a MyWork component, and OnDestroy brings back a TangShi or TangShiList
 * screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using FairyGUI;
using LitJson;

namespace dorronor{
    public class MyTSWork : FGUI
	{
		int pageindex=1;

		/// <summary>
		/// Last parsed GetMyWorks reply; item indices in it count from the start of the current
		/// batch, not from all works.
		/// </summary>
		private JsonData jd;
		private GList List_Work;
		/// <summary>
		/// One-based page shown to the user, counted across all works.
		/// </summary>
		private int CurrentPage=1;
		private int totalPage;
		/// <summary>
		/// One-based server batch held in jd; batch n covers pages 5n-4 to 5n.
		/// </summary>
		private int PostPage=1;

		private GButton Btn_Last;
		private GButton Btn_Next;
		private GTextField Text_Page;
		private GTextField Text_ZPCount;
		private GTextField Text_ZanCount;

		/// <summary>
		/// Set by OnDelClick so that OnClick ignores exactly one following click.
		/// </summary>
		private bool IsDelClcik=false;

		/// <summary>
		/// The works request is queued on loader before the UI resources, so ShowUI can read its
		/// reply after the same load; a failed load disposes the screen.
		/// </summary>
		public void Start(){
			XmlCommand.GetMyWorks(PostPage,0,loader);
			if(IsWeb){
                loader.AddList(LoadFileType.AssetBundles,GlobalData.WebServer+"mytswork.unity3d" );
                loader.StartLoad(delegate()
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer+"mytswork.unity3d", false));
                    ShowUI();
                }, delegate ()
                {
                    Dispose(false);
                },true,false);
            }
            else{
                AddGuiResByLocal("mytswork");
                loader.StartLoad(ShowUI,           delegate () {
                    Dispose(false);
                },true, false);
            }
		}

		private void ShowUI(){
			AddGuiToScreen ("MyTSWork","MyTSWork");
			jd = JsonMapper.ToObject(loader.GetString("GetMyWorks",true));
			// Twelve works per page, and an empty list still counts as one page; for example, 25
			// works gives ceil(2.08)=3 pages.
			totalPage = (int)Mathf.Ceil (jd ["Data"] ["total"].ValueAsInt()/12f);
			if (totalPage == 0) {
				totalPage = 1;
			}

			Btn_Last = contentPane.GetChild ("Btn_Last").asButton;
			Btn_Next = contentPane.GetChild ("Btn_Next").asButton;
			Text_Page = contentPane.GetChild ("Text_Page").asTextField;
			Text_ZPCount = contentPane.GetChild ("Text_ZPCount").asTextField;
			Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString ();
			Text_ZanCount = contentPane.GetChild ("Text_ZanCount").asTextField;
			Text_ZanCount.text = jd["Data"]["zan"].ValueAsInt().ToString ();
			contentPane.GetChild ("Text_WeiXinZanCount").asTextField.text = jd ["Data"] ["wxzan"].ValueAsInt ().ToString ();
			Btn_Last.onClick.Add (OnClick);
			Btn_Next.onClick.Add (OnClick);
			// Both paging buttons start hidden, because on the first page only Next can apply.
			Btn_Last.visible = false;
			Btn_Next.visible = false;
			if (totalPage > 1) {
				Btn_Next.visible = true;
			}
			Text_Page.text = CurrentPage + "/" + totalPage;

			contentPane.GetChild ("Btn_Return").onClick.Add (OnClick);
			contentPane.GetChild ("Btn_PingJia").onClick.Add (OnClick);
			contentPane.GetChild ("Btn_LiuYan").onClick.Add (OnClick);

			contentPane.GetChild ("Btn_PingJia").visible = false;
			contentPane.GetChild ("Btn_LiuYan").visible = false;

			List_Work = contentPane.GetChild ("List_Work").asList;

			RefreshUI ();

			#region 确定框架
			// On TV the focus frames are rebuilt so the remote can move between the list rows and
			// the buttons.
			if (IsTv) {
				RemoveAllFarme ();
				StartCoroutine (AddTVFarme ());				
			}
			#endregion
		}

		/// <summary>
		/// Waits one frame so the rows added by RefreshUI exist, then frames each list row first,
		/// followed by Last, Next and Return.
		/// </summary>
		IEnumerator AddTVFarme(){
			RemoveAllFarme ();
			yield return new WaitForEndOfFrame ();
			int i;

			for (i = 0; i < List_Work.numChildren; i++) {
				AddFarme (List_Work.GetChildAt (i), true);
			}
				
			AddFarme (Btn_Last);
			AddFarme (Btn_Next);
			AddFarme (contentPane.GetChild ("Btn_Return"));
		}

		/// <summary>
		/// 刷新UI界面信息
		/// </summary>
		private void RefreshUI(){
			// When the loader holds a fresh GetMyWorks reply it replaces jd; otherwise the batch
			// already in jd is paged without a new request.
			if (loader.GetString ("GetMyWorks") != null) {
				jd = JsonMapper.ToObject (loader.GetString ("GetMyWorks",true));
			}
			totalPage = (int)Mathf.Ceil (jd ["Data"] ["total"].ValueAsInt () / 12f);
			Text_ZPCount.text = jd["Data"]["total"].ValueAsInt().ToString ();
			if (totalPage == 0) {
				totalPage = 1;
			}

			// One page hides both buttons, the last page shows only Last, and any other page shows
			// Next, with Last shown from page 2 on.
			if (totalPage == 1) {
				Btn_Next.visible = false;
				Btn_Last.visible = false;
			} else if (CurrentPage >= totalPage) {
				Btn_Next.visible = false;
				Btn_Last.visible = true;
			} else {
				Btn_Next.visible = true;
				if (CurrentPage >= 2) {
					Btn_Last.visible = true;
				} else {
					Btn_Last.visible = false;
				}
			}
			Text_Page.text = CurrentPage + "/" + totalPage;
			// Rows go back to the pool before the list is refilled, so the list holds at most 12
			// rows.
			List_Work.RemoveChildrenToPool ();
			int i = -1;

			if (jd ["Data"] ["item"].Count != 0) {
				// Offset into the current batch: page 7 in batch 2 starts at 12*(7-1-5)=12 and
				// covers items 12 to 23, and the loop stops early at the end of the batch.
				for (int j = 12 * (CurrentPage - 1 - (PostPage - 1) * 5); j < 12 * (CurrentPage - 1 - (PostPage - 1) * 5) + 12; j++) {
					if (j >= (jd ["Data"] ["item"].ValueAsArray ()).Count) {
						break;
					}
					i++;
					GComponent Itemcom = null;
					Itemcom = List_Work.AddItemFromPool().asCom;
					Itemcom.GetChild ("Text_ShiName").asTextField.text=jd ["Data"] ["item"].ValueAsArray () [j]["biaoti"].ValueAsString ();
					Itemcom.GetChild ("Text_Zan").asTextField.text=jd ["Data"] ["item"].ValueAsArray () [j]["Zan"].ValueAsInt().ToString ();
					Itemcom.GetChild ("Text_HaoPing").asTextField.text=jd ["Data"] ["item"].ValueAsArray () [j]["GoodRate"].ValueAsInt().ToString ();
					// When the field is missing, Img_LingDu keeps whatever visibility the pooled
					// row already had.
					if (jd ["Data"] ["item"].ValueAsArray () [j] [ "IsLingDu"] != null) {
						if (jd ["Data"] ["item"].ValueAsArray () [j] ["IsLingDu"].ValueAsBoolean()) {
							Itemcom.GetChild ("Img_LingDu").visible = true;
						} else {
							Itemcom.GetChild ("Img_LingDu").visible = false;
						}
					}
					// Clearing the texture first keeps a pooled row from showing the previous
					// work's head image.
					Itemcom.GetChild ("Com_Head").asCom.GetChild ("Loader_Head").asLoader.texture = null;
					(Itemcom.GetChild ("Com_Head").asCom.GetChild ("Loader_Head").asLoader as MyGLoader).AddUrl (GlobalData.LibRemote + "tangshi/pic/" + jd ["Data"] ["item"].ValueAsArray () [j] ["ZuId"] + "_2.png");
					// The name carries the item's index in jd's item array, and OnClick and
					// OnDelClick read that index back.
					Itemcom.name = "ZP"+(12*(CurrentPage-1-(PostPage-1)*5)+i).ToString();
					Itemcom.GetChild ("Btn_Dele").visible = false;
					Itemcom.onClick.Add (OnClick);
				}
			}
			// Frames are rebuilt after every refresh, whether or not the device is a TV.
			StartCoroutine (AddTVFarme());
		}

		/// <summary>
		/// Reads the item index from the sender name and refuses to delete works marked IsLingDu or
		/// IsSelf, each with its own tip.
		/// </summary>
		private void OnDelClick(EventContext e){
			string str = (e.sender as GObject).name;
			Debug.Log (str);
			// Keeps only digits and dots, so "ZP13" gives 13.
			int ZpId = int.Parse (Regex.Replace (str, "[^0-9.]+", ""));
			// Set before the checks, so the row click that follows is ignored even when deletion
			// is refused.
			IsDelClcik = true;
			if (jd ["Data"] ["item"].ValueAsArray () [ZpId] ["IsLingDu"].ValueAsBoolean ()) {
				GlobalData.Instance.popTip.Show ("您的宝宝作品已被评为领读作品，不能删除！", PopType.POPTYPE_RIGTH_CLOSE);
				return;
			}
			if (jd ["Data"] ["item"].ValueAsArray () [ZpId] ["IsSelf"].ValueAsBoolean ()) {
				GlobalData.Instance.popTip.Show ("您的宝宝作品正在自荐领读员中，不能删除！", PopType.POPTYPE_RIGTH_CLOSE);
				return;
			}

			GlobalData.Instance.popTip.Show ("删除后获得的小红花数将减少，建议重新录音上传作品覆盖老作品。确定删除吗？", PopType.POPTYPE_CONFIRM_CANCEL, delegate () {
				XmlCommand.DeleteSound (jd ["Data"] ["item"].ValueAsArray () [ZpId] ["Id"].ValueAsInt (), loader);
				loader.StartLoad (delegate () {
					JsonData result = JsonMapper.ToObject (loader.GetString ("DeleteSound",true));
					// After a successful delete the view restarts at page 1 of batch 1: loader is
					// reset with Init, and then the batch-1 request is queued and followed by
					// RefreshUI.
					if (result ["Code"].ValueAsInt () == 0) {
						CurrentPage = 1;
						PostPage = (int)Mathf.Ceil (CurrentPage / 5f);
						loader.Init ();
						XmlCommand.GetMyWorks (PostPage, 0, loader);
						loader.StartLoad (RefreshUI, delegate () {
							Dispose (false);
						},false,true);
					} else {
						GlobalData.Instance.popTip.Show (result ["Msg"].ValueAsString (), PopType.POPTYPE_RIGTH_CLOSE);
					}
				}, delegate () {
					Dispose (false);
				},false,true);
			});
		}

		private void OnClick(EventContext e){
			string str = (e.sender as GObject).name;
			Debug.Log (str);
			// Consumes the click that comes right after a delete button press.
			if (IsDelClcik == true) {
				IsDelClcik = false;
				return;
			}
			if (str.Substring (0, 2) == "ZP") {
				HideAllFarme ();
				contentPane.visible = false;
				int ZpId = int.Parse (Regex.Replace (str, "[^0-9.]+", ""));
				// Looks up the item in the current batch by the index in its name and passes the
				// whole item to a new MyWork component.
				GlobalData.Instance.gameObject.AddComponent<MyWork> ().ZPObj = jd ["Data"] ["item"].ValueAsArray () [ZpId];
				return;
			}

			switch (str) {
			case "Btn_Last":
				PlayClickSound ();
				// Landing on a multiple of five means leaving a batch's first page, so the
				// previous batch is requested; moving from page 6 to 5 gives PostPage ceil(5/5)=1.
				CurrentPage--;
				if (CurrentPage % 5 == 0) {
					PostPage = (int)Mathf.Ceil (CurrentPage / 5f);
					XmlCommand.GetMyWorks (PostPage, 0, loader);
				}
				loader.StartLoad (RefreshUI, delegate () {
					Dispose (false);
				},false,true);
				break;
			case "Btn_Next":
				PlayClickSound ();
				// Pages 6, 11 and so on start a new batch; moving from page 5 to 6 gives PostPage
				// ceil(6/5)=2 and a request for it, while other pages queue no request.
				CurrentPage++;
				if (CurrentPage % 5 == 1) {
					PostPage = (int)Mathf.Ceil (CurrentPage / 5f);
					XmlCommand.GetMyWorks (PostPage, 0, loader);
				}
				loader.StartLoad (RefreshUI, delegate () {
					Dispose (false);
				},false,true);
				break;
			case "Btn_Return"://返回
				Dispose (false);
				break;
			}
        }

		public override void Update()
		{
			base.Update();
		}

		/// <summary>
		/// Brings back whichever list screen is on GlobalData, checking TangShi before TangShiList,
		/// and shows its frames and content pane again.
		/// </summary>
		public override void OnDestroy(){
			base.OnDestroy ();
			if(GlobalData.Instance.GetComponent<TangShi>()!=null){
				GlobalData.Instance.GetComponent<TangShi> ().ShowAllFarme ();
				GlobalData.Instance.GetComponent<TangShi> ().contentPane.visible = true;
			}
			else if(GlobalData.Instance.GetComponent<TangShiList>()!=null){
				TangShiList ts;
				ts = GlobalData.Instance.GetComponent<TangShiList> ();
				ts.ShowAllFarme ();
				ts.contentPane.visible = true;
			}
		}
	}
}
