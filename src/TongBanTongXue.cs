/*
 * Shows a paged gallery of users' works in three tabs (currentType 0, 1, 2) and opens the chosen
 * work in a viewer component. Start loads the UI package together with the first batch of works,
 * and ShowUI wires the buttons and calls Init. Init parses the latest response held by the loader
 * into jd, sets the page buttons and label, and fills the list with up to 12 items. OnClick
 * changes tabs or pages, queues a new request when needed, and calls Init again. Each server batch
 * covers five display pages of 12 items.
 */
using FairyGUI;
using LitJson;
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

namespace dorronor
{
	public class TongBanTongXue : FGUI
	{
		private GList List_Works;
		private GButton Btn_Last;
		private GButton Btn_Next;
		/// <summary>
		/// One-based page number shown to the user, counted across all batches.
		/// </summary>
		private int CurrentPage = 1;
		/// <summary>
		/// One-based index of the server batch now held in jd; each batch spans display pages
		/// 5*(PostPage-1)+1 to 5*PostPage.
		/// </summary>
		private int PostPage = 1;
		private int totalPage;
		public int zuid;
		private GTextField Text_Page;
		private GTextField Text_Introduce;
		/// <summary>
		/// Selected tab: 0 for Btn_PaiHang, 1 for Btn_NewPost, 2 for Btn_LingDu; sent with each
		/// request and used by Init for the intro text and page count.
		/// </summary>
		private int currentType;
		/// <summary>
		/// Parsed response for the current batch; list items and OnClick index into its Data.item
		/// array.
		/// </summary>
		private JsonData jd;
		/// <summary>
		/// Tab button shown as selected; it is made untouchable so it cannot be clicked again while
		/// active.
		/// </summary>
		private GButton SelectBtn;
		private GButton Btn_PaiHang;
		public string TSName;
		private string introduceText;

		public void Start()
		{
			// The first batch of tab 0 is requested on the same loader before StartLoad, so Init
			// can read the response once ShowUI runs.
			XmlCommand.GetAllWorks(PostPage, 0, loader);
			if (IsWeb)
			{
				loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "tongbantongxue.unity3d", "", false, "", "");
				loader.StartLoad(delegate
				{
					AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "tongbantongxue.unity3d", false));
					ShowUI();
				}, delegate
				{
					Dispose(false);
				}, true, false);
			}
			else
			{
				AddGuiResByLocal("tongbantongxue");
				loader.StartLoad(ShowUI, delegate
				{
					Dispose(false);
				}, true, false);
			}
		}

		private void ShowUI()
		{
			AddGuiToScreen("TongBanTongXue", "TongBanTongXue");
			contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
			Btn_PaiHang = contentPane.GetChild("Btn_PaiHang").asButton;
			// Starts with the ranking tab selected, which matches currentType's initial value of
			// 0.
			SelectBtn = Btn_PaiHang;
			SelectBtn.selected = true;
			SelectBtn.touchable = false;
			Btn_PaiHang.onClick.Add(OnClick);
			contentPane.GetChild("Btn_NewPost").onClick.Add(OnClick);
			contentPane.GetChild("Btn_LingDu").onClick.Add(OnClick);
			contentPane.GetChild("Btn_LingDuBiaoZhun").onClick.Add(OnClick);
			Btn_Last = contentPane.GetChild("Btn_Last").asButton;
			Btn_Next = contentPane.GetChild("Btn_Next").asButton;
			Text_Page = contentPane.GetChild("Text_Page").asTextField;
			Text_Introduce = contentPane.GetChild("Text_Introduce").asTextField;
			Btn_Last.onClick.Add(OnClick);
			Btn_Next.onClick.Add(OnClick);
			List_Works = contentPane.GetChild("List_Works").asList;
			Init();
		}

		private IEnumerator AddTVFarmeWork()
		{
			// Waits until the end of the frame so the list items built by Init exist before frames
			// are attached to them.
			yield return new WaitForEndOfFrame();
			for (int i = 0; i < List_Works.numChildren; i++)
			{
				AddFarme(List_Works.GetChildAt(i), true, 0f, 0f);
			}
			AddFarme(contentPane.GetChild("Btn_NewPost"), false, 0f, 0f);
			AddFarme(contentPane.GetChild("Btn_LingDu"), false, 0f, 0f);
			AddFarme(Btn_PaiHang, false, 0f, 0f);
			AddFarme(contentPane.GetChild("Btn_LingDuBiaoZhun"), false, 0f, 0f);
			AddFarme(contentPane.GetChild("Btn_Return"), false, 0f, 0f);
			AddFarme(contentPane.GetChild("Btn_Next"), false, 0f, 0f);
			AddFarme(contentPane.GetChild("Btn_Last"), false, 0f, 0f);
		}

		private void Init()
		{
			// jd is only replaced when a GetAllWorks response is available; otherwise the previous
			// batch is reused, for example when paging within the same batch.
			if (loader.GetString("GetAllWorks", false) != null)
			{
				jd = JsonMapper.ToObject(loader.GetString("GetAllWorks", true));
				if (currentType == 0)
				{
					Text_Introduce.text = "此处只显示最活跃的 [color=#FF6600]1200[/color] 位同学作品。";
				}
				else if (currentType == 1)
				{
					Text_Introduce.text = "同学们已上传了 [color=#FF6600]" + jd["Data"]["total"].ValueAsInt() + "[/color] 个作品。";
				}
				else
				{
					Text_Introduce.text = "已有 [color=#FF6600]" + jd["Data"]["total"].ValueAsInt() + "[/color] 个领读作品。";
				}
			}
			// Twelve items per page, so a total of 25 gives ceil(25/12) = 3 pages. Tab 0 is fixed
			// at 100 pages, i.e. 1200 items.
			totalPage = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt() / 12f);
			if (currentType == 0)
			{
				totalPage = 100;
			}
			// A total of 0 still shows page 1/1 with both page buttons hidden.
			if (totalPage == 0)
			{
				totalPage = 1;
			}
			if (totalPage == 1)
			{
				Btn_Next.visible = false;
				Btn_Last.visible = false;
			}
			else if (CurrentPage >= totalPage)
			{
				Btn_Next.visible = false;
				Btn_Last.visible = true;
			}
			else
			{
				Btn_Next.visible = true;
				if (CurrentPage >= 2)
				{
					Btn_Last.visible = true;
				}
				else
				{
					Btn_Last.visible = false;
				}
			}
			Text_Page.text = CurrentPage + "/" + totalPage;
			List_Works.RemoveChildrenToPool();
			int num = -1;
			if (jd["Data"]["item"].Count != 0)
			{
				// Converts the display page into an offset within the batch. With CurrentPage 7
				// and PostPage 2 this gives 12*(7-1-5) = 12, so items 12 to 23 are shown.
				for (int i = 12 * (CurrentPage - 1 - (PostPage - 1) * 5); i < 12 * (CurrentPage - 1 - (PostPage - 1) * 5) + 12; i++)
				{
					num++;
					GComponent item = null;
					try
					{
						item = List_Works.AddItemFromPool().asCom;
						item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader.texture = null;
						// The real face is shown when IsFace is 2 or more, or when it is 1 and the
						// work belongs to the logged-in user; otherwise the default image is used.
						if (jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2 || (jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1 && GlobalData.Uid == jd["Data"]["item"].ValueAsArray()[i]["UserId"].ValueAsString()))
						{
							((MyGLoader)item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader).AddUrl(jd["Data"]["item"].ValueAsArray()[i]["Face"].ValueAsString(), false);
						}
						else
						{
							((MyGLoader)item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader).AddUrl(GlobalData.LibRemote + "default.png", false);
						}
						if (jd["Data"]["item"].ValueAsArray()[i]["Birthday"] != null)
						{
							int.Parse(jd["Data"]["item"].ValueAsArray()[i]["Birthday"].ValueAsString().Substring(0, 4));
						}
						item.GetChild("Text_AgeAndName").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["NickName"].ValueAsString();
						if (!string.IsNullOrEmpty(jd["Data"]["item"].ValueAsArray()[i]["biaoti"].ValueAsString()))
						{
							item.GetChild("Text_City").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["biaoti"].ValueAsString();
						}
						else
						{
							item.GetChild("Text_City").asTextField.text = "未知标题";
						}
						if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"] != null)
						{
							if (jd["Data"]["item"].ValueAsArray()[i]["IsLingDu"].ValueAsBoolean())
							{
								item.GetChild("Img_LingDu").visible = true;
							}
							else
							{
								item.GetChild("Img_LingDu").visible = false;
							}
						}
						Debug.Log(num);
						// The name holds the item's index within the batch, and OnClick parses it
						// back to find the same entry in jd.
						item.name = "ZP" + (12 * (CurrentPage - 1 - (PostPage - 1) * 5) + num);
						item.onClick.Add(OnClick);
					}
					catch
					{
						// On the last partial page the index goes past the array and throws, so
						// the pooled item that was just added is removed, and only existing
						// entries remain.
						if (item != null)
						{
							List_Works.RemoveChild(item);
						}
					}
				}
			}
			// Frames from the previous page are cleared before the coroutine adds frames for the
			// new items.
			RemoveAllFarme();
			StartCoroutine(AddTVFarmeWork());
		}

		private void OnClick(EventContext e)
		{
			string name = (e.sender as GObject).name;
			Debug.Log(name);
			if (name.Substring(0, 2) == "ZP")
			{
				HideAllFarme();
				contentPane.visible = true;
				// Removes every character except digits and dots, so "ZP14" becomes 14, the index
				// into the current batch.
				int num = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
				int zuId = jd["Data"]["item"].ValueAsArray()[num]["ZuId"].ValueAsInt();
				Debug.Log("temp" + zuId);
				// Works with ZuId above 600 open MyWorkTwo or OtherWorkTwo, passing data through
				// static fields; others open MyWork or OtherWork, passing data through instance
				// fields. The owner check compares the logged-in Uid with the item's UserId.
				if (zuId > 600)
				{
					if (GlobalData.Uid == jd["Data"]["item"].ValueAsArray()[num]["UserId"].ValueAsInt().ToString())
					{
						MyWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[num];
						MyWorkTwo.Type = 1;
						GlobalData.Instance.gameObject.AddComponent<MyWorkTwo>();
					}
					else
					{
						OtherWorkTwo.userid = jd["Data"]["item"].ValueAsArray()[num]["UserId"].ValueAsInt().ToString();
						OtherWorkTwo.ZPObj = jd["Data"]["item"].ValueAsArray()[num];
						GlobalData.Instance.gameObject.AddComponent<OtherWorkTwo>();
					}
				}
				else if (GlobalData.Uid == jd["Data"]["item"].ValueAsArray()[num]["UserId"].ValueAsInt().ToString())
				{
					GlobalData.Instance.gameObject.AddComponent<MyWork>().ZPObj = jd["Data"]["item"].ValueAsArray()[num];
				}
				else
				{
					OtherWork otherWork = GlobalData.Instance.gameObject.AddComponent<OtherWork>();
					otherWork.ZPObj = jd["Data"]["item"].ValueAsArray()[num];
					otherWork.userid = jd["Data"]["item"].ValueAsArray()[num]["UserId"].ValueAsInt().ToString();
				}
				return;
			}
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
								if (!(name == "Btn_LingDu"))
								{
									if (name == "Btn_LingDuBiaoZhun")
									{
										PlayClickSound();
										HideAllFarme();
										GlobalData.Instance.gameObject.AddComponent<LingDuBiaoZhun>();
									}
								}
								else
								{
									// Each tab button restarts at batch 1 and page 1, moves the
									// selection to itself, and requests its own type before Init
									// runs.
									PostPage = 1;
									CurrentPage = 1;
									PlayClickSound();
									if (SelectBtn != null)
									{
										SelectBtn.selected = false;
										SelectBtn.touchable = true;
									}
									SelectBtn = (e.sender as GButton);
									SelectBtn.selected = true;
									SelectBtn.touchable = false;
									currentType = 2;
									XmlCommand.GetAllWorks(PostPage, currentType, loader);
									loader.StartLoad(Init, delegate
									{
										Dispose(false);
									}, false, true);
								}
							}
							else
							{
								PostPage = 1;
								CurrentPage = 1;
								PlayClickSound();
								if (SelectBtn != null)
								{
									SelectBtn.selected = false;
									SelectBtn.touchable = true;
								}
								SelectBtn = (e.sender as GButton);
								SelectBtn.selected = true;
								SelectBtn.touchable = false;
								currentType = 1;
								XmlCommand.GetAllWorks(PostPage, currentType, loader);
								loader.StartLoad(Init, delegate
								{
									Dispose(false);
								}, false, true);
							}
						}
						else
						{
							PostPage = 1;
							CurrentPage = 1;
							PlayClickSound();
							if (SelectBtn != null)
							{
								SelectBtn.selected = false;
								SelectBtn.touchable = true;
							}
							SelectBtn = (e.sender as GButton);
							SelectBtn.selected = true;
							SelectBtn.touchable = false;
							currentType = 0;
							XmlCommand.GetAllWorks(PostPage, currentType, loader);
							loader.StartLoad(Init, delegate
							{
								Dispose(false);
							}, false, true);
						}
					}
					else
					{
						Dispose(true);
					}
					return;
				}
				PlayClickSound();
				// A new batch is requested only when crossing a five-page boundary. Going from
				// page 5 to 6 gives 6 % 5 == 1, so PostPage becomes ceil(6/5) = 2. Pages inside a
				// batch reuse jd.
				CurrentPage++;
				if (CurrentPage % 5 == 1)
				{
					PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
					XmlCommand.GetAllWorks(PostPage, currentType, loader);
				}
			}
			else
			{
				PlayClickSound();
				CurrentPage--;
				// Going back from page 6 to 5 gives 5 % 5 == 0, so PostPage becomes ceil(5/5) = 1,
				// and the previous batch is requested again.
				if (CurrentPage % 5 == 0)
				{
					PostPage = (int)Mathf.Ceil(CurrentPage / 5f);
					XmlCommand.GetAllWorks(PostPage, currentType, loader);
				}
			}
			// Runs for both Next and Last whether or not a request was queued; Init then either
			// parses the new batch or redraws from the current jd.
			loader.StartLoad(Init, delegate
			{
				Dispose(false);
			}, false, true);
		}

		public void RefreshState()
		{
			// Sends CurrentPage and zuid to GetZuWorks, not PostPage, then rebuilds the list
			// through Init.
			XmlCommand.GetZuWorks(CurrentPage, zuid, currentType, loader);
			loader.StartLoad(Init, delegate
			{
				Dispose(false);
			}, false, true);
		}

		public override void Update()
		{
			base.Update();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// Closing this screen restores the main UI's frames and visibility and restarts its
			// background playback.
			GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
			GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
			GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
		}
	}
}
