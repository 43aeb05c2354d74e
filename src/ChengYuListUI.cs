/*
 * Lists the entries of the GetChengyuList reply as cards with a title, number, picture and lock
 * mask, and opens a ChengYuPlayUI for a card that is not masked. Awake queues the list request and
 * an intro clip whose path depends on the platform, then loads the UI package. For fewer than
 * seven entries, ShowUI adds pooled items directly. For seven or more it uses a virtual looping
 * list drawn by renderListItem, scaled by doSpecialEffect while scrolling, and positioned once by
 * Update. On TV, AddTVFarme wires the arrow actions to move focus and the Kuang highlight.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
	public class ChengYuListUI : FGUI
	{
		/// <summary>
		/// On web the GUI bundle must load and be added before the second StartLoad, whose success
		/// calls ShowUI. Locally the package is added straight away and one StartLoad is enough.
		/// Both failure paths call Dispose(true).
		/// </summary>
		public void Awake()
		{
			XmlCommand.GetChengyuList(0, this.loader);
			if (this.IsWeb)
			{
				this.loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/map2_cygs.mp3", "cygs", false, "", "");
			}
			else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
			{
				this.loader.AddList(LoadFileType.Audio, Application.streamingAssetsPath + "/mp3/map2_cygs.mp3", "cygs", false, "", "");
			}
			else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				this.loader.AddList(LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/mp3/map2_cygs.mp3", "cygs", false, "", "");
			}
			if (this.IsWeb)
			{
				this.loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "chengyulistui.unity3d", "", false, "", "");
				this.loader.StartLoad(delegate
				{
					this.AddGuiResByStream(this.loader.GetAssetBundle(GlobalData.WebServer + "chengyulistui.unity3d", false));
					this.loader.StartLoad(this.ShowUI, null, true, false);
				}, delegate
				{
					this.Dispose(true);
				}, true, false);
				return;
			}
			this.AddGuiResByLocal("chengyulistui");
			this.loader.StartLoad(this.ShowUI, delegate
			{
				this.Dispose(true);
			}, true, false);
		}

		public void ShowUI()
		{
			this.AddGuiToScreen("ChengYuListUI", "ChengYuListUI");
			AudioManager.PlayAudioEffectA(this.loader.GetAudio("cygs", false));
			this.List_ChengYu = this.contentPane.GetChild("List_ChengYu").asList;
			this.contentPane.GetChild("Btn_Return").onClick.Add(this.OnClick);
			this.jd = JsonMapper.ToObject(this.loader.GetString("GetChengyuList", true));
			// Seven is the cutoff: with 6 entries the six cards are built directly, and with 7 or
			// more the virtual looping list is used instead.
			if (this.jd["Data"].ValueAsArray().Count < 7)
			{
				this.List_ChengYu.RemoveChildrenToPool();
				for (int i = 0; i < this.jd["Data"].ValueAsArray().Count; i++)
				{
					GComponent item = this.List_ChengYu.AddItemFromPool().asCom;
					item.GetChild("Text_ChengYu").asTextField.text = this.jd["Data"].ValueAsArray()[i]["Title"].ValueAsString();
					// Removes spaces and the listed ASCII and full-width punctuation from the
					// title before it is shown.
					item.GetChild("Text_ChengYu").asTextField.text = Regex.Replace(item.GetChild("Text_ChengYu").asTextField.text, "[ \\[ \\] \\^ \\-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\"‘’“”()（）-]", "");
					item.GetChild("Text_Num").asTextField.text = string.Concat(i + 1);
					item.GetChild("Kuang").visible = false;
					(item.GetChild("Loader_Img").asLoader as MyGLoader).AddUrl(string.Concat(new object[]
					{
						GlobalData.LibRemote,
						"chengyu/pic/",
						i + 1,
						".png"
					}), false);
					// OnClick relies on the name CY<n>, with n counting from 1, to find the entry:
					// CY3 maps to Data[2].
					item.name = "CY" + (i + 1);
					// Removing the handler before adding it keeps a reused pooled item from
					// carrying two click handlers.
					item.onClick.Remove(this.OnClick);
					// Card i is open when LearnZuId - 90 is greater than i, or when all learning
					// is done. With LearnZuId 93, cards 0 to 2 are open and card 3 is masked.
					if (GlobalData.LearnZuId - 90 > i || GlobalData.ZiAllLearnDone)
					{
						item.GetChild("Mask").visible = false;
						item.GetChild("Text_Mask").visible = false;
					}
					else
					{
						item.GetChild("Mask").visible = true;
						item.GetChild("Text_Mask").visible = true;
					}
					// The tip embeds 91 + i, so card 0 shows 91.
					item.GetChild("Text_Tip").asTextField.text = "识字进度到第" + (91 + i) + "组时候打开";
					item.onClick.Add(this.OnClick);
				}
				this.AddTVFarme();
				return;
			}
			// Virtual mode creates only the items in view and calls renderListItem as each one
			// scrolls in, so all per-item state must be set there every time.
			this.List_ChengYu.SetVirtualAndLoop();
			this.List_ChengYu.itemRenderer = this.renderListItem;
			this.List_ChengYu.numItems = this.jd["Data"].ValueAsArray().Count;
			this.List_ChengYu.scrollPane.onScroll.Add(this.doSpecialEffect);
		}

		/// <summary>
		/// Runs only on TV. Focus starts on TVFocusItem. Right and left scroll the list one step
		/// and move the Kuang highlight, up jumps to Return, and down comes back to the list. Each
		/// action checks whether raycom sits in the list first.
		/// </summary>
		private void AddTVFarme()
		{
			if (!this.IsTv)
			{
				return;
			}
			// Children 0 to 2 are used when present; with fewer, focus goes to the last child.
			this.AddFarme(this.TVFocusItem(), false, 0f, 0f);
			this.RightDownAction = delegate()
			{
				if (this.raycom.parent == this.List_ChengYu)
				{
					this.List_ChengYu.scrollPane.ScrollRight();
					this.RemoveAllFarme();
					this.AddFarme(this.TVFocusItem(), false, 1000f, 0f);
					this.SetKuang(1, false);
					this.SetKuang(2, true);
				}
			};
			this.LeftDownAction = delegate()
			{
				if (this.raycom.parent == this.List_ChengYu)
				{
					this.List_ChengYu.scrollPane.ScrollLeft();
					this.RemoveAllFarme();
					this.AddFarme(this.TVFocusItem(), false, 1000f, 0f);
					this.SetKuang(0, true);
					this.SetKuang(1, false);
				}
			};
			this.UpDownAction = delegate()
			{
				if (this.raycom.parent == this.List_ChengYu)
				{
					this.RemoveAllFarme();
					this.SetKuang(1, false);
					this.SetKuang(2, false);
					this.AddFarme(this.contentPane.GetChild("Btn_Return"), false, 0f, 0f);
				}
			};
			this.DownDownAction = delegate()
			{
				if (this.raycom.parent != this.List_ChengYu)
				{
					this.RemoveAllFarme();
					this.AddFarme(this.TVFocusItem(), false, 0f, 0f);
					this.SetKuang(2, false);
					this.SetKuang(Math.Min(1, this.List_ChengYu.numChildren - 1), true);
				}
			};
			this.frame.alpha = 0f;
			this.SetKuang(0, false);
			this.SetKuang(2, false);
			this.SetKuang(Math.Min(1, this.List_ChengYu.numChildren - 1), true);
		}

		private GObject TVFocusItem()
		{
			return this.List_ChengYu.GetChildAt(Math.Min(1, this.List_ChengYu.numChildren - 1));
		}

		/// <summary>
		/// Indexes outside the current children are ignored, so callers can pass 2 even on a short
		/// list.
		/// </summary>
		private void SetKuang(int index, bool visible)
		{
			if (index >= 0 && index < this.List_ChengYu.numChildren)
			{
				this.List_ChengYu.GetChildAt(index).asCom.GetChild("Kuang").visible = visible;
			}
		}

		/// <summary>
		/// Scales each child by its distance from the viewport centre using scale = 1 + (1 - dist /
		/// width) * 0.15. A centred item gets 1.15, one half a width away gets 1.075, and one more
		/// than a width away stays at 1.
		/// </summary>
		private void doSpecialEffect(EventContext e)
		{
			float midX = this.List_ChengYu.scrollPane.posX + this.List_ChengYu.viewWidth / 2f;
			int numChildren = this.List_ChengYu.numChildren;
			for (int i = 0; i < numChildren; i++)
			{
				GObject obj = this.List_ChengYu.GetChildAt(i);
				float dist = Math.Abs(midX - obj.x - obj.width / 2f);
				if (dist > obj.width)
				{
					obj.SetScale(1f, 1f);
				}
				else
				{
					float scale = (float)(1.0 + (1.0f - dist / obj.width) * 0.15);
					obj.SetScale(scale, scale);
				}
			}
		}

		/// <summary>
		/// Indexes past the data get a placeholder title and no picture. Pictures are requested
		/// only after Update has set isSetPos, and on TV every render after that rebuilds the focus
		/// frames.
		/// </summary>
		private void renderListItem(int index, GObject obj)
		{
			if (this.jd["Data"].Count > index)
			{
				obj.asCom.GetChild("Text_ChengYu").asTextField.text = this.jd["Data"].ValueAsArray()[index]["Title"].ValueAsString();
				obj.asCom.GetChild("Text_ChengYu").asTextField.text = Regex.Replace(obj.asCom.GetChild("Text_ChengYu").asTextField.text, "[ \\[ \\] \\^ \\-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\"‘’“”()（）-]", "");
				obj.asCom.GetChild("Kuang").visible = false;
				if (this.isSetPos)
				{
					(obj.asCom.GetChild("Loader_Img").asLoader as MyGLoader).AddUrl(string.Concat(new object[]
					{
						GlobalData.LibRemote,
						"chengyu/pic/",
						index + 1,
						".png"
					}), false);
				}
				obj.asCom.GetChild("Text_Num").asTextField.text = string.Concat(index + 1);
				obj.asCom.name = "CY" + (index + 1);
				obj.asCom.onClick.Remove(this.OnClick);
				if (GlobalData.LearnZuId - 90 > index || GlobalData.ZiAllLearnDone)
				{
					obj.asCom.GetChild("Mask").visible = false;
					obj.asCom.GetChild("Text_Mask").visible = false;
				}
				else
				{
					obj.asCom.GetChild("Mask").visible = true;
					obj.asCom.GetChild("Text_Mask").visible = true;
				}
				obj.asCom.onClick.Add(this.OnClick);
			}
			else
			{
				obj.asCom.GetChild("Loader_Img").asLoader.url = "";
				obj.asCom.GetChild("Text_ChengYu").asTextField.text = "Null";
				obj.asCom.name = "CY" + (index + 1);
			}
			obj.asCom.GetChild("Text_Tip").asTextField.text = "识字进度到第" + (91 + index) + "组时候打开";
			if (this.isSetPos && this.IsTv)
			{
				this.RemoveAllFarme();
				this.AddTVFarme();
			}
		}

		private void OnClick(EventContext e)
		{
			string name = (e.sender as GObject).name;
			Debug.Log(name);
			if (name.Substring(0, 2) == "CY")
			{
				// Keeps only digits and dots, so CY12 gives 12, which reads Mp3Num from Data[11].
				int num = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
				Debug.Log("num:" + num);
				// A click on a masked card does nothing. An open card hides this screen and its
				// frames, then passes the entry's page count and number to a new ChengYuPlayUI.
				if (!(e.sender as GComponent).GetChild("Mask").visible)
				{
					this.HideAllFarme();
					this.contentPane.visible = false;
					ChengYuPlayUI chengYuPlayUI = GlobalData.Instance.gameObject.AddComponent<ChengYuPlayUI>();
					chengYuPlayUI.maxcount = this.jd["Data"].ValueAsArray()[num - 1]["Mp3Num"].ValueAsInt();
					chengYuPlayUI.currentnum = num;
					return;
				}
			}
			else if (name == "Btn_Return")
			{
				this.Dispose(true);
			}
		}

		/// <summary>
		/// Positions the list once, on the first frame that has children. It scrolls to card
		/// LearnZuId - 90 when LearnZuId is 91 to 180, otherwise to item 1, then scrolls left three
		/// times. It then sets isSetPos and refreshes, so renderListItem runs again with pictures.
		/// Exceptions are swallowed, so frames before ShowUI has assigned the list pass quietly.
		/// </summary>
		public override void Update()
		{
			base.Update();
			try
			{
				if (this.List_ChengYu.numChildren > 0 && !this.isSetPos)
				{
					if (GlobalData.LearnZuId > 90 && GlobalData.LearnZuId <= 180)
					{
						this.List_ChengYu.ScrollToView(GlobalData.LearnZuId - 90);
					}
					else
					{
						this.List_ChengYu.ScrollToView(1);
					}
					this.List_ChengYu.scrollPane.ScrollLeft();
					this.List_ChengYu.scrollPane.ScrollLeft();
					this.List_ChengYu.scrollPane.ScrollLeft();
					this.isSetPos = true;
					this.List_ChengYu.RefreshVirtualList();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Closing always returns to MainUI and restarts its background audio and frames.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();
			GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
			GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
			GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
		}

		public GList List_ChengYu;

		/// <summary>
		/// Parsed GetChengyuList reply, read by ShowUI, renderListItem and OnClick.
		/// </summary>
		private JsonData jd;

		private GComponent currerntCom;

		private int CurrentNum;

		/// <summary>
		/// Set once by Update. Until then, renderListItem skips picture loading and the rebuilding
		/// of TV frames.
		/// </summary>
		private bool isSetPos;
	}
}
