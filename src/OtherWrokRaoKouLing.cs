/*
 * Shows a paged list of works for one group, fetched with XmlCommand.GetZuWorks, with three
 * listing tabs, page buttons and a way to open a single work. Start queues the works request
 * together with the UI package load. ShowUI binds the controls and calls Init, which parses the
 * response into jd and fills List_Works with up to 12 items for the current page. OnClick switches
 * tab or page, queues a new request when one is needed and reruns Init through the loader. Each
 * response covers five display pages, so CurrentPage and PostPage must stay in step.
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
	public class OtherWrokRaoKouLing : FGUI
	{
		public void Start()
		{
			// The works request is queued before either branch starts the loader, so its response
			// is ready when ShowUI calls Init; type 0 matches the tab that ShowUI preselects.
			XmlCommand.GetZuWorks(this.PostPage, this.zuid, 0, this.loader);
			if (this.IsWeb)
			{
				// On the web build the UI package comes as an asset bundle and is added from the
				// downloaded stream; a failed load in either branch disposes this screen.
				this.loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "otherwrokraokouling.unity3d", "", false, "", "");
				this.loader.StartLoad(delegate
				{
					this.AddGuiResByStream(this.loader.GetAssetBundle(GlobalData.WebServer + "otherwrokraokouling.unity3d", false));
					this.ShowUI();
				}, delegate
				{
					this.Dispose(false);
				}, true, false);
				return;
			}
			this.AddGuiResByLocal("otherwrokraokouling");
			this.loader.StartLoad(this.ShowUI, delegate
			{
				this.Dispose(false);
			}, true, false);
		}

		private void ShowUI()
		{
			this.AddGuiToScreen("OtherWrokRaoKouLing", "OtherWrokRaoKouLing");
			this.contentPane.GetChild("Btn_Return").onClick.Add(this.OnClick);
			this.Btn_PaiHang = this.contentPane.GetChild("Btn_PaiHang").asButton;
			// Btn_PaiHang starts as the selected tab, and the selected tab is made non-touchable
			// so clicking it again cannot start a reload.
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
			// The text is only composed here; Init writes it to Text_Introduce after the list is
			// filled.
			this.introduceText = "位同学上传了《" + this.BTName + "》，加油！";
			this.Init();
		}

		private void Init()
		{
			// Only a newly stored response replaces jd. When Next or Last stays inside the same
			// batch no request is queued, and the earlier jd is reused.
			if (this.loader.GetString("GetZuWorks", false) != null)
			{
				this.jd = JsonMapper.ToObject(this.loader.GetString("GetZuWorks", true));
			}
			// Twelve works make one display page: a total of 25 gives ceil(2.08) = 3 pages. A
			// total of 0 is raised to one page so the counter reads 1/1.
			this.totalPage = (int)Mathf.Ceil(this.jd["Data"]["total"].ValueAsInt() / 12f);
			if (this.totalPage == 0)
			{
				this.totalPage = 1;
			}
			this.Text_ZPCount.text = this.jd["Data"]["total"].ValueAsInt().ToString();
			// Last is hidden on page 1 and Next on the final page; with a single page both are
			// hidden.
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
			// Items are returned to the pool and reused, so every field set below is written again
			// for each item.
			this.List_Works.RemoveChildrenToPool();
			int slot = -1;
			if (this.jd["Data"]["item"].Count != 0)
			{
				// The start index is relative to the current batch of five pages: CurrentPage 7
				// with PostPage 2 gives 12 * (6 - 5) = 12, so entries 12 to 23 of the second batch
				// are shown.
				for (int i = 12 * (this.CurrentPage - 1 - (this.PostPage - 1) * 5); i < 12 * (this.CurrentPage - 1 - (this.PostPage - 1) * 5) + 12; i++)
				{
					slot++;
					GComponent item = null;
					// Past the end of the item array the lookup throws, and the catch removes the
					// half-built item. A short final page therefore shows fewer than 12 entries.
					try
					{
						item = this.List_Works.AddItemFromPool().asCom;
						// Clears any texture left from the item's previous use before a new URL is
						// added.
						item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader.texture = null;
						// The user's own face is used when IsFace is 2 or more, or when it is 1
						// and the entry belongs to the current user. Otherwise the shared default
						// image is loaded.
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
						// An empty city is replaced by a fixed placeholder text.
						if (!string.IsNullOrEmpty(this.jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString()))
						{
							item.GetChild("Text_City").asTextField.text = this.jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString();
						}
						else
						{
							item.GetChild("Text_City").asTextField.text = "未填写城市";
						}
						// When IsLingDu is absent, the badge keeps whatever visibility the pooled
						// item already had.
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
						// The name carries the batch-relative index, which equals i here; OnClick
						// parses it back to find the entry in jd.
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
			// Frames are cleared now and rebuilt by a coroutine once the refilled list exists.
			this.RemoveAllFarme();
			base.StartCoroutine(this.AddTVFarme());
		}

		private IEnumerator AddTVFarme()
		{
			// The wait lets the new list items settle before frames are added. List items are
			// passed to AddFarme with true, fixed buttons with false.
			yield return new WaitForEndOfFrame();
			this.RemoveAllFarme();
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
			// Work items are named with a ZP prefix, and the digits after it index the current
			// batch in jd.
			if (name.Substring(0, 2) == "ZP")
			{
				this.PlayClickSound();
				int index = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
				int userId = this.jd["Data"]["item"].ValueAsArray()[index]["UserId"].ValueAsInt();
				// UserId is compared as text with GlobalData.Uid. The user's own work opens
				// MyWorkTwo and any other work opens OtherWorkTwo, both with Type 3.
				if (userId.ToString() != GlobalData.Uid)
				{
					this.HideAllFarme();
					this.contentPane.visible = false;
					// The static fields are filled first, so they already hold this entry when the
					// component is added.
					OtherWorkTwo.ZPObj = this.jd["Data"]["item"].ValueAsArray()[index];
					OtherWorkTwo.Type = 3;
					GlobalData.Instance.gameObject.AddComponent<OtherWorkTwo>();
				}
				else
				{
					this.HideAllFarme();
					this.contentPane.visible = false;
					MyWorkTwo.ZPObj = this.jd["Data"]["item"].ValueAsArray()[index];
					MyWorkTwo.Type = 3;
					GlobalData.Instance.gameObject.AddComponent<MyWorkTwo>();
				}
			}
			// After a work item has been handled, its name matches none of the buttons below and
			// the chain returns.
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
									// Only the frames are hidden here; contentPane stays visible
									// under the added screen.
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
									// This tab requests type 2. It resets both page counters to 1
									// and fetches the first batch; Init runs when the batch
									// arrives, and a failed load disposes the screen.
									this.currentType = 2;
									this.CurrentPage = 1;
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
								// Type 1 for this tab; introduceText keeps its previous value.
								this.currentType = 1;
								this.CurrentPage = 1;
								this.PostPage = 1;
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
							// Type 0 restores the listing and the text shown at start.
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
						// Return disposes this screen; OnDestroy then restores the parent screen.
						this.Dispose(false);
					}
				}
				else
				{
					this.PlayClickSound();
					this.CurrentPage++;
					// Moving into a new batch, for example from page 5 to page 6, sets PostPage =
					// ceil(6 / 5) = 2 and fetches that batch. Otherwise Init reruns on the cached
					// jd.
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
			// Going back from page 6 to page 5 gives 5 % 5 == 0, so PostPage = ceil(5 / 5) = 1 and
			// the earlier batch is fetched again.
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
		/// Refetches the current batch with the current type and reruns Init, keeping CurrentPage
		/// where it is.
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
			// A RaoKouLingUI must be present on GlobalData.Instance. Its coroutines are stopped
			// before LingDu is started again, and its frames and pane are shown.
			RaoKouLingUI rkl = GlobalData.Instance.GetComponent<RaoKouLingUI>();
			rkl.isFollow = false;
			rkl.StopAllCoroutines();
			rkl.ShowAllFarme();
			rkl.StartCoroutine(rkl.LingDu());
			rkl.contentPane.visible = true;
		}

		private GList List_Works;

		private GButton Btn_Last;

		private GButton Btn_Next;

		private int totalPage;

		/// <summary>
		/// Group id sent with every GetZuWorks request. Start already reads it, so it must be set
		/// before Start runs.
		/// </summary>
		public int zuid;

		/// <summary>
		/// One-based display page shown in Text_Page.
		/// </summary>
		private int CurrentPage = 1;

		/// <summary>
		/// One-based index of the fetched batch; each batch covers five display pages of 12 works.
		/// </summary>
		private int PostPage = 1;

		private GTextField Text_ZPCount;

		private GTextField Text_Page;

		private GTextField Text_Introduce;

		/// <summary>
		/// Listing type sent with each request: 0, 1 or 2, as set by the three tab buttons.
		/// </summary>
		private int currentType;

		/// <summary>
		/// Last parsed works response; OnClick reads entries from it by the index carried in an
		/// item's name.
		/// </summary>
		private JsonData jd;

		/// <summary>
		/// Tab button currently marked selected and made untouchable.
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
