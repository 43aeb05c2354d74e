/*
 * Shows a paged list of works for one group, fetched with XmlCommand.GetZuWorks, with three
 * listing tabs, page buttons and a way to open a single work. Start queues the works request with
 * the UI package load. ShowUI binds the controls and calls Init, which parses the response into jd
 * and lays out up to 12 items for the current page. OnClick changes tab or page, requests a new
 * batch of five display pages when needed and reruns Init. On destruction, the TongYaoUI component
 * on GlobalData.Instance is made visible again.
 */
using FairyGUI;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace dorronor
{
	public class OtherWrokTongYao : FGUI
	{
		public void Start()
		{
			// The request is queued before the loader starts, so ShowUI's call to Init finds the
			// response; type 0 matches the tab that is preselected.
			XmlCommand.GetZuWorks(this.PostPage, this.zuid, 0, this.loader);
			if (this.IsWeb)
			{
				// The web build loads the UI package as an asset bundle and adds it from the
				// stream; a failed load in either branch disposes this screen.
				this.loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "otherwroktongyao.unity3d", "", false, "", "");
				this.loader.StartLoad(delegate
				{
					this.AddGuiResByStream(this.loader.GetAssetBundle(GlobalData.WebServer + "otherwroktongyao.unity3d", false));
					this.ShowUI();
				}, delegate
				{
					this.Dispose(false);
				}, true, false);
				return;
			}
			this.AddGuiResByLocal("otherwroktongyao");
			this.loader.StartLoad(this.ShowUI, delegate
			{
				this.Dispose(false);
			}, true, false);
		}

		private void ShowUI()
		{
			this.AddGuiToScreen("OtherWrokTongYao", "OtherWrokTongYao");
			this.contentPane.GetChild("Btn_Return").onClick.Add(this.OnClick);
			this.Btn_PaiHang = this.contentPane.GetChild("Btn_PaiHang").asButton;
			// The ranking tab starts selected and untouchable, so it cannot trigger a reload of
			// the list it already shows.
			this.SelectBtn = this.Btn_PaiHang;
			this.SelectBtn.selected = true;
			this.SelectBtn.touchable = false;
			this.Btn_PaiHang.onClick.Add(this.OnClick);
			this.contentPane.GetChild("Btn_NewPost").onClick.Add(this.OnClick);
			this.contentPane.GetChild("Btn_LingDuYuan").onClick.Add(this.OnClick);
			this.contentPane.GetChild("Btn_LingDuBiaoZhun").onClick.Add(this.OnClick);
			this.Btn_Last = this.contentPane.GetChild("Btn_Last").asButton;
			this.Btn_Next = this.contentPane.GetChild("Btn_Next").asButton;
			this.Text_ZPCount = this.contentPane.GetChild("Text_ZPCount").asTextField;
			this.Text_Page = this.contentPane.GetChild("Text_Page").asTextField;
			this.Text_Introduce = this.contentPane.GetChild("Text_Introduce").asTextField;
			this.Btn_Last.onClick.Add(this.OnClick);
			this.Btn_Next.onClick.Add(this.OnClick);
			this.Btn_Last.visible = false;
			this.List_Works = this.contentPane.GetChild("List_Works").asList;
			this.introduceText = "位同学上传了《" + this.BTName + "》，加油！";
			this.Init();
		}

		private void Init()
		{
			// jd is replaced only when a new response was stored. Page moves inside the same batch
			// queue no request and keep using the earlier jd.
			if (this.loader.GetString("GetZuWorks", false) != null)
			{
				this.jd = JsonMapper.ToObject(this.loader.GetString("GetZuWorks", true));
			}
			// At 12 works per page, a total of 30 gives ceil(2.5) = 3 pages. A total of 0 still
			// counts as one page.
			this.totalPage = (int)Mathf.Ceil(this.jd["Data"]["total"].ValueAsInt() / 12f);
			if (this.totalPage == 0)
			{
				this.totalPage = 1;
			}
			this.Text_ZPCount.text = this.jd["Data"]["total"].ValueAsInt().ToString();
			// A single page hides both arrows; the last page hides Next, and page 1 hides Last.
			if (this.totalPage == 1)
			{
				this.Btn_Next.visible = false;
				this.Btn_Last.visible = false;
			}
			else if (this.CurrentPage >= this.totalPage)
			{
				this.Btn_Next.visible = false;
				this.Btn_Last.visible = true;
			}
			else
			{
				this.Btn_Next.visible = true;
				if (this.CurrentPage >= 2)
				{
					this.Btn_Last.visible = true;
				}
				else
				{
					this.Btn_Last.visible = false;
				}
			}
			this.Text_Page.text = this.CurrentPage.ToString() + "/" + this.totalPage;
			// Pooled items are reused, so the fields below are reassigned for every item.
			this.List_Works.RemoveChildrenToPool();
			int slot = -1;
			if (this.jd["Data"]["item"].Count != 0)
			{
				// The index counts from the start of the current batch: CurrentPage 12 with
				// PostPage 3 gives 12 * (11 - 10) = 12, so entries 12 to 23 of that batch are
				// shown.
				for (int i = 12 * (this.CurrentPage - 1 - (this.PostPage - 1) * 5); i < 12 * (this.CurrentPage - 1 - (this.PostPage - 1) * 5) + 12; i++)
				{
					slot++;
					GComponent item = null;
					// An index beyond the returned items makes a lookup throw. The catch drops the
					// half-built item, leaving a short last page.
					try
					{
						item = this.List_Works.AddItemFromPool().asCom;
						item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader.texture = null;
						// The face URL is used for IsFace of 2 or more, or for IsFace 1 on the
						// current user's own entry; all other entries show default.png.
						if (this.jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2 || (this.jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1 && GlobalData.Uid == this.jd["Data"]["item"].ValueAsArray()[i]["UserId"].ValueAsString()))
						{
							(item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(this.jd["Data"]["item"].ValueAsArray()[i]["Face"].ValueAsString(), false);
						}
						else
						{
							(item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "default.png", false);
						}
						if (this.jd["Data"]["item"].ValueAsArray()[i]["Birthday"] != null)
						{
							int year = DateTime.Now.Year;
							int.Parse(this.jd["Data"]["item"].ValueAsArray()[i]["Birthday"].ValueAsString().Substring(0, 4));
						}
						item.GetChild("Text_AgeAndName").asTextField.text = this.jd["Data"]["item"].ValueAsArray()[i]["NickName"].ValueAsString();
						if (!string.IsNullOrEmpty(this.jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString()))
						{
							item.GetChild("Text_City").asTextField.text = this.jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString();
						}
						else
						{
							// An empty city is replaced by a fixed placeholder text.
							item.GetChild("Text_City").asTextField.text = "未填写城市";
						}
						// With no IsLingDu value, the badge visibility is left as the pooled item
						// had it.
						if (this.jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"] != null)
						{
							if (this.jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"].ValueAsBoolean())
							{
								item.GetChild("Img_LingDu").visible = true;
							}
							else
							{
								item.GetChild("Img_LingDu").visible = false;
							}
						}
						Debug.Log(slot);
						// The batch-relative index, equal to i, is stored in the name so OnClick
						// can find the entry in jd.
						item.name = "ZP" + (12 * (this.CurrentPage - 1 - (this.PostPage - 1) * 5) + slot);
						item.onClick.Add(this.OnClick);
					}
					catch
					{
						if (item != null)
						{
							this.List_Works.RemoveChild(item);
						}
					}
				}
			}
			this.Text_Introduce.text = this.introduceText;
			// Frames are removed now and rebuilt by AddTVFarme after the list has been refilled.
			this.RemoveAllFarme();
			base.StartCoroutine(this.AddTVFarme());
		}

		private IEnumerator AddTVFarme()
		{
			// Old frames are removed before the wait and new ones added after it, when the
			// refilled items exist. List items are passed to AddFarme with true, buttons with
			// false.
			this.RemoveAllFarme();
			yield return new WaitForEndOfFrame();
			for (int i = 0; i < this.List_Works.numChildren; i++)
			{
				base.AddFarme(this.List_Works.GetChildAt(i), true, 0f, 0f);
			}
			base.AddFarme(this.contentPane.GetChild("Btn_PaiHang"), false, 0f, 0f);
			base.AddFarme(this.contentPane.GetChild("Btn_NewPost"), false, 0f, 0f);
			base.AddFarme(this.contentPane.GetChild("Btn_LingDuYuan"), false, 0f, 0f);
			base.AddFarme(this.contentPane.GetChild("Btn_LingDuBiaoZhun"), false, 0f, 0f);
			base.AddFarme(this.contentPane.GetChild("Btn_Return"), false, 0f, 0f);
			base.AddFarme(this.contentPane.GetChild("Btn_Last"), false, 0f, 0f);
			base.AddFarme(this.contentPane.GetChild("Btn_Next"), false, 0f, 0f);
			yield break;
		}

		public override void Update()
		{
			base.Update();
		}

		private void OnClick(EventContext e)
		{
			string name = (e.sender as GObject).name;
			Debug.Log(name);
			// Items named ZP followed by digits are works; the digits index the current batch in
			// jd.
			if (name.Substring(0, 2) == "ZP")
			{
				int index = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
				int userId = this.jd["Data"]["item"].ValueAsArray()[index]["UserId"].ValueAsInt();
				// The user's own work, matched by comparing UserId as text with GlobalData.Uid,
				// opens MyWorkTwo; any other opens OtherWorkTwo, both with Type 2.
				if (userId.ToString() != GlobalData.Uid)
				{
					this.contentPane.visible = false;
					this.HideAllFarme();
					// ZPObj and Type are set before AddComponent, so they already hold this entry
					// when the component is added.
					OtherWorkTwo.ZPObj = this.jd["Data"]["item"].ValueAsArray()[index];
					OtherWorkTwo.Type = 2;
					GlobalData.Instance.gameObject.AddComponent<OtherWorkTwo>();
				}
				else
				{
					this.contentPane.visible = false;
					this.HideAllFarme();
					MyWorkTwo.ZPObj = this.jd["Data"]["item"].ValueAsArray()[index];
					MyWorkTwo.Type = 2;
					GlobalData.Instance.gameObject.AddComponent<MyWorkTwo>();
				}
			}
			// A work item's name matches none of these buttons, so after opening the work the
			// chain returns.
			if (!(name == "Btn_Last"))
			{
				if (!(name == "Btn_Next"))
				{
					if (!(name == "Btn_Return"))
					{
						if (!(name == "Btn_PaiHang"))
						{
							if (!(name == "Btn_NewPost"))
							{
								if (!(name == "Btn_LingDuYuan"))
								{
									if (!(name == "Btn_LingDuBiaoZhun"))
									{
										return;
									}
									this.PlayClickSound();
									this.HideAllFarme();
									// Only the frames are hidden, and contentPane stays visible.
									GlobalData.Instance.gameObject.AddComponent<LingDuBiaoZhun>();
									return;
								}
								else
								{
									this.PlayClickSound();
									if (this.SelectBtn != null)
									{
										this.SelectBtn.selected = false;
										this.SelectBtn.touchable = true;
									}
									this.SelectBtn = (e.sender as GButton);
									this.SelectBtn.selected = true;
									this.SelectBtn.touchable = false;
									this.CurrentPage = 1;
									// Type 2 with both page counters reset to 1. The first batch
									// is fetched, and Init runs when it arrives.
									this.currentType = 2;
									this.PostPage = 1;
									this.introduceText = "位同学的《" + this.BTName + "》被评为领读作品！";
									XmlCommand.GetZuWorks(this.PostPage, this.zuid, this.currentType, this.loader);
									this.loader.StartLoad(this.Init, delegate
									{
										this.Dispose(false);
									}, false, true);
									return;
								}
							}
							else
							{
								this.PlayClickSound();
								if (this.SelectBtn != null)
								{
									this.SelectBtn.selected = false;
									this.SelectBtn.touchable = true;
								}
								this.SelectBtn = (e.sender as GButton);
								this.SelectBtn.selected = true;
								this.SelectBtn.touchable = false;
								this.CurrentPage = 1;
								// Type 1 for this tab, reusing the start text.
								this.currentType = 1;
								this.PostPage = 1;
								this.introduceText = "位同学上传了《" + this.BTName + "》，加油！";
								XmlCommand.GetZuWorks(this.PostPage, this.zuid, this.currentType, this.loader);
								this.loader.StartLoad(this.Init, delegate
								{
									this.Dispose(false);
								}, false, true);
								return;
							}
						}
						else
						{
							this.PlayClickSound();
							if (this.SelectBtn != null)
							{
								this.SelectBtn.selected = false;
								this.SelectBtn.touchable = true;
							}
							this.SelectBtn = (e.sender as GButton);
							this.SelectBtn.selected = true;
							this.SelectBtn.touchable = false;
							this.CurrentPage = 1;
							// Type 0 restores the listing shown at start.
							this.currentType = 0;
							this.PostPage = 1;
							this.introduceText = "位同学上传了《" + this.BTName + "》，加油！";
							XmlCommand.GetZuWorks(this.PostPage, this.zuid, this.currentType, this.loader);
							this.loader.StartLoad(this.Init, delegate
							{
								this.Dispose(false);
							}, false, true);
							return;
						}
					}
					else
					{
						// Disposing triggers OnDestroy, which brings the parent screen back.
						this.Dispose(false);
					}
				}
				else
				{
					this.PlayClickSound();
					this.CurrentPage++;
					// Page 6, 11 and so on begin a new batch: ceil(11 / 5) = 3 becomes PostPage
					// and is fetched. Other pages reuse the cached jd.
					if (this.CurrentPage % 5 == 1)
					{
						this.PostPage = (int)Mathf.Ceil(this.CurrentPage / 5f);
						XmlCommand.GetZuWorks(this.PostPage, this.zuid, this.currentType, this.loader);
					}
					this.loader.StartLoad(this.Init, delegate
					{
						this.Dispose(false);
					}, false, true);
					return;
				}
				return;
			}
			this.PlayClickSound();
			this.CurrentPage--;
			// Stepping back onto page 10 or 5 leaves the batch: PostPage becomes ceil(10 / 5) = 2
			// and that batch is fetched again.
			if (this.CurrentPage % 5 == 0)
			{
				this.PostPage = (int)Mathf.Ceil(this.CurrentPage / 5f);
				XmlCommand.GetZuWorks(this.PostPage, this.zuid, this.currentType, this.loader);
			}
			this.loader.StartLoad(this.Init, delegate
			{
				this.Dispose(false);
			}, false, true);
		}

		/// <summary>
		/// Reloads the current batch for the current type and page and reruns Init.
		/// </summary>
		public void RefreshState()
		{
			XmlCommand.GetZuWorks(this.PostPage, this.zuid, this.currentType, this.loader);
			this.loader.StartLoad(this.Init, delegate
			{
				this.Dispose(false);
			}, false, true);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// A TongYaoUI must be present on GlobalData.Instance. Its coroutines stop, then its
			// pane and frames are shown and LingDu is started again.
			TongYaoUI ty = GlobalData.Instance.GetComponent<TongYaoUI>();
			ty.StopAllCoroutines();
			ty.isFollow = false;
			ty.contentPane.visible = true;
			ty.ShowAllFarme();
			ty.StartCoroutine(ty.LingDu());
		}

		private GList List_Works;

		private GButton Btn_Last;

		private GButton Btn_Next;

		private int totalPage;

		/// <summary>
		/// Group id used in every GetZuWorks call. Start reads it, so it must be assigned before
		/// Start runs.
		/// </summary>
		public int zuid;

		/// <summary>
		/// One-based display page shown in Text_Page.
		/// </summary>
		private int CurrentPage = 1;

		/// <summary>
		/// One-based batch number; each batch holds five pages of 12 works.
		/// </summary>
		private int PostPage = 1;

		private GTextField Text_ZPCount;

		private GTextField Text_Page;

		private GTextField Text_Introduce;

		/// <summary>
		/// Listing type sent with each request, set to 0, 1 or 2 by the tab buttons.
		/// </summary>
		private int currentType;

		/// <summary>
		/// Last parsed response; item names index into its item array.
		/// </summary>
		private JsonData jd;

		/// <summary>
		/// Tab button currently marked selected and untouchable.
		/// </summary>
		private GButton SelectBtn;

		private GButton Btn_PaiHang;

		/// <summary>
		/// Title inserted into introduceText.
		/// </summary>
		public string BTName;

		private string introduceText;
	}
}
