/*
 * Runs a paged lesson of audio and pictures for one entry of the GetChengyuList reply, picked by
 * GlobalData.LoadZuId. Awake loads the UI and the list, reads the entry's page count, then queues
 * one mp3 and one png per page before ShowUI builds the screen. Each page plays its clip and shows
 * its picture, then advances by itself 1.5 seconds after playback; Last and Next move the shared
 * static step the same way. Going past the last page shows the Game0Turn overlay. OnDestroy reads
 * the click flags to either add Game0 or reshow an earlier screen.
 */
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
	/// <summary>
	/// step and maxcount are static, so they are shared by every instance and keep their values
	/// after the screen closes; Awake resets step and overwrites maxcount each time.
	/// </summary>
	public class ChengYuLearnUI : FGUI
	{
		/// <summary>
		/// Loading runs in two stages because the page count is only known once the list JSON has
		/// arrived, so the second StartLoad is started inside the first one's success callback. A
		/// failure in either stage sets isReturnClick before Dispose(false), so OnDestroy takes the
		/// return path.
		/// </summary>
		public void Awake()
		{
			ChengYuLearnUI.step = 1;
			if (this.IsWeb)
			{
				this.loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "game0turn.unity3d", "", false, "", "");
				this.loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "chengyulearnui.unity3d", "", false, "", "");
			}
			this.AddGuiResByLocal("game0turn");
			this.AddGuiResByLocal("chengyulearnui");
			XmlCommand.GetChengyuList(0, this.loader);
			this.loader.StartLoad(delegate
			{
				// The entry is chosen by position: LoadZuId 93 reads Data[93 - 90 - 1] = Data[2],
				// the third entry, and its Mp3Num becomes maxcount.
				ChengYuLearnUI.maxcount = JsonMapper.ToObject(this.loader.GetString("GetChengyuList", true))["Data"].ValueAsArray()[GlobalData.LoadZuId - 90 - 1]["Mp3Num"].ValueAsInt();
				// Pages count from 1, so LoadZuId 93 with Mp3Num 4 queues 3_1.mp3 to 3_4.mp3 and
				// the matching png files under keys chengyuMp33_1, chengyuImg33_1 and so on.
				// PlayMp3 and LoadImg rebuild these same keys from step.
				for (int i = 1; i <= ChengYuLearnUI.maxcount; i++)
				{
					this.loader.AddList(LoadFileType.Audio, string.Concat(new object[]
					{
						GlobalData.LibRemote,
						"chengyu/mp3/",
						GlobalData.LoadZuId - 90,
						"_",
						i,
						".mp3"
					}), "chengyuMp3" + (GlobalData.LoadZuId - 90) + "_" + i, false, "", "");
					this.loader.AddList(LoadFileType.Images, string.Concat(new object[]
					{
						GlobalData.LibRemote,
						"chengyu/pic/",
						GlobalData.LoadZuId - 90,
						"_",
						i,
						".png"
					}), "chengyuImg" + (GlobalData.LoadZuId - 90) + "_" + i, false, "", "");
				}
				// ShowUI runs only after every page file has loaded, so later page turns read from
				// the loader without waiting.
				this.loader.StartLoad(delegate
				{
					this.ShowUI();
				}, delegate
				{
					this.isReturnClick = true;
					this.Dispose(false);
				}, true, false);
			}, delegate
			{
				this.isReturnClick = true;
				this.Dispose(false);
			}, true, false);
		}

		public void ShowUI()
		{
			if (this.IsWeb)
			{
				// On web the screen package comes from the bundle loaded in Awake, and it must be
				// added before AddGuiToScreen creates the panel.
				this.AddGuiResByStream(this.loader.GetAssetBundle(GlobalData.WebServer + "chengyulearnui.unity3d", false));
			}
			this.AddGuiToScreen("ChengYuLearnUI", "ChengYuLearnUI");
			// Both arrow buttons are placed at five sixths of the panel height, whatever height
			// the layout has.
			this.contentPane.GetChild("Btn_Last").y = 0.8333333f * this.contentPane.height;
			this.contentPane.GetChild("Btn_Next").y = 0.8333333f * this.contentPane.height;
			this.contentPane.GetChild("Btn_Return").onClick.Add(this.OnClick);
			this.Btn_Last = this.contentPane.GetChild("Btn_Last").asButton;
			this.Btn_Next = this.contentPane.GetChild("Btn_Next").asButton;
			// Page 1 has no previous page; the Next handler and StoryNext show this button again.
			this.Btn_Last.visible = false;
			this.Btn_Last.onClick.Add(this.OnClick);
			this.Btn_Next.onClick.Add(this.OnClick);
			this.List_Story = this.contentPane.GetChild("List_Story").asList;
			if (!GlobalData.IsReview)
			{
				PlayerPrefs.SetInt("LearnSetup", 4);
			}
			// Game0Load is called on the global SZPublicLoader only if Game0Loader is not already
			// running, and never on TV.
			if (!SZPublicLoader.Game0Loader.GetIsRuning() && !this.IsTv)
			{
				GlobalData.Instance.gameObject.GetComponent<SZPublicLoader>().Game0Load();
			}
			AudioManager.AudioManagerDispose();
			this.PlayMp3();
			this.LoadImg();
			this.AddTVFarme();
		}

		/// <summary>
		/// Shows only the current page. The list is emptied back to its pool, then a single item
		/// gets the texture for key chengyuImg&lt;entry&gt;_&lt;step&gt; and is sized to the whole
		/// panel. Update relies on there being one child to block drag scrolling.
		/// </summary>
		private void LoadImg()
		{
			this.List_Story.RemoveChildrenToPool();
			GComponent item = this.List_Story.AddItemFromPool().asCom;
			item.GetChild("Loader_Story").asLoader.texture = new NTexture(this.loader.GetTextureData(string.Concat(new object[]
			{
				"chengyuImg",
				GlobalData.LoadZuId - 90,
				"_",
				ChengYuLearnUI.step
			}), false));
			item.width = this.contentPane.width;
			item.height = this.contentPane.height;
		}

		/// <summary>
		/// Focus frames are rebuilt after each page change, in the order Next, Return, Last.
		/// RemoveAllFarme runs first so frames from the last page do not pile up.
		/// </summary>
		private void AddTVFarme()
		{
			this.RemoveAllFarme();
			this.AddFarme(this.contentPane.GetChild("Btn_Next"), false, 0f, 0f);
			this.AddFarme(this.contentPane.GetChild("Btn_Return"), false, 0f, 0f);
			this.AddFarme(this.contentPane.GetChild("Btn_Last"), false, 0f, 0f);
		}

		private void TouchEnable()
		{
			this.List_Story.touchable = true;
		}

		/// <summary>
		/// Dispatches on the sender's name. Every page change first cancels any pending
		/// OnMp3PlayDone, so an auto-advance scheduled for the old page cannot fire on the new one.
		/// </summary>
		private void OnClick(EventContext e)
		{
			string name = (e.sender as GObject).name;
			Debug.Log(name);
			if (name != null)
			{
				if (name == "Btn_Return")
				{
					// isReturnClick makes OnDestroy call ReturnFun after the Dispose below.
					// Coroutines and public loads are stopped before leaving.
					this.isReturnClick = true;
					base.CancelInvoke("OnMp3PlayDone");
					GlobalData.Instance.StopAllCoroutines();
					SZPublicLoader.StopAllPublicLoad();
					for (int i = 0; i < this.List_Story.numChildren; i++)
					{
						this.List_Story.GetChildAt(i).asCom.GetChild("Loader_Story").asLoader.Dispose();
					}
					// Return goes back to the first screen found in this order; StoryLearnUI.step
					// is reset to 1 there, and this class's step when the screen opens again.
					if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
					{
						StoryLearnUI.step = 1;
						GlobalData.Instance.GetComponent<ReserveWrongUI>().ShowAllFarme();
						GlobalData.Instance.GetComponent<ReserveWrongUI>().contentPane.visible = true;
						this.Dispose(false);
						return;
					}
					if (GlobalData.Instance.GetComponent<ReserveChoiceUI>() != null)
					{
						StoryLearnUI.step = 1;
						GlobalData.Instance.GetComponent<ReserveChoiceUI>().ShowAllFarme();
						GlobalData.Instance.GetComponent<ReserveChoiceUI>().contentPane.visible = true;
						this.Dispose(false);
						return;
					}
					if (GlobalData.Instance.GetComponent<ZiKu>() != null)
					{
						StoryLearnUI.step = 1;
						GlobalData.Instance.GetComponent<ZiKu>().ShowAllFarme();
						GlobalData.Instance.GetComponent<ZiKu>().contentPane.visible = true;
						this.Dispose(false);
						return;
					}
					if (GlobalData.Instance.GetComponent<ZiKu2>() != null)
					{
						StoryLearnUI.step = 1;
						GlobalData.Instance.GetComponent<ZiKu2>().ShowAllFarme();
						GlobalData.Instance.GetComponent<ZiKu2>().contentPane.visible = true;
						this.Dispose(false);
						return;
					}
					if (GlobalData.Instance.GetComponent<ZiKu3>() != null)
					{
						StoryLearnUI.step = 1;
						GlobalData.Instance.GetComponent<ZiKu3>().ShowAllFarme();
						GlobalData.Instance.GetComponent<ZiKu3>().contentPane.visible = true;
						this.Dispose(false);
						return;
					}
					if (GlobalData.Instance.GetComponent<ZiKu4>() != null)
					{
						StoryLearnUI.step = 1;
						GlobalData.Instance.GetComponent<ZiKu4>().ShowAllFarme();
						GlobalData.Instance.GetComponent<ZiKu4>().contentPane.visible = true;
						this.Dispose(false);
						return;
					}
					if (GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null)
					{
						StoryLearnUI.step = 1;
						GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().ShowAllFarme();
						GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().contentPane.visible = true;
						this.Dispose(false);
						return;
					}
					if (GlobalData.Instance.GetComponent<ZiLearnDoneUI>() != null)
					{
						StoryLearnUI.step = 1;
						GlobalData.Instance.GetComponent<ZiLearnDoneUI>().ShowAllFarme();
						GlobalData.Instance.GetComponent<ZiLearnDoneUI>().contentPane.visible = true;
						this.Dispose(false);
						return;
					}
					// When none of the listed screens exists, Dispose(true) is used instead.
					// OnDestroy still reaches ReturnFun, which then finds none of them either and
					// falls back to MainUI.
					this.Dispose(true);
					return;
				}
				else if (name == "Btn_Last")
				{
					// Btn_Last is hidden whenever step reaches 1, so this decrement is only
					// reachable from page 2 or later.
					ChengYuLearnUI.step--;
					base.CancelInvoke("OnMp3PlayDone");
					this.PlayMp3();
					this.LoadImg();
					if (ChengYuLearnUI.step <= 1)
					{
						this.Btn_Last.visible = false;
					}
					this.AddTVFarme();
					return;
				}
				else if (name == "Btn_Next")
				{
					ChengYuLearnUI.step++;
					base.CancelInvoke("OnMp3PlayDone");
					// Next past the last page (maxcount) shows the game transition; the
					// Game0Turn null check keeps a second tap from building it twice.
					if (ChengYuLearnUI.step > ChengYuLearnUI.maxcount)
					{
						if (this.Game0Turn == null)
						{
							AudioManager.AudioManagerDispose();
							this.Game0Turn = UIPackage.CreateObject("Game0Turn", "Game0Turn").asCom;
							this.Game0Turn.width = this.contentPane.width;
							this.Game0Turn.height = this.contentPane.height;
							this.contentPane.AddChild(this.Game0Turn);
							if (this.IsTv)
							{
								this.RemoveAllFarme();
								this.AddFarme(this.Game0Turn.GetChild("Btn_Continue"), true, 0f, 0f);
								// On TV the only focus target is Continue, and the frame is made
								// fully transparent.
								this.frame.alpha = 0f;
							}
							// Continue and the end of transition t0 leave the same way: sound is
							// toggled off and on, the overlay is disposed, and isNextClick makes
							// OnDestroy add Game0.
							this.Game0Turn.GetChild("Btn_Continue").onClick.Add(delegate()
							{
								GRoot.inst.DisableSound();
								GRoot.inst.EnableSound();
								this.Game0Turn.GetTransition("t0").Stop();
								this.Game0Turn.Dispose();
								this.isNextClick = true;
								this.Dispose(false);
							});
							this.Game0Turn.GetTransition("t0").Play(delegate()
							{
								GRoot.inst.DisableSound();
								GRoot.inst.EnableSound();
								this.Game0Turn.Dispose();
								this.isNextClick = true;
								this.Dispose(false);
							});
							return;
						}
					}
					else
					{
						// Any page after the first can go back, so Last is shown again.
						this.Btn_Last.visible = true;
						this.PlayMp3();
						this.LoadImg();
						this.AddTVFarme();
					}
				}
				return;
			}
		}

		/// <summary>
		/// Clears earlier clips, queues the clip for the current step and plays it. Its completion
		/// schedules OnMp3PlayDone 1.5 seconds later, which is why each manual page change cancels
		/// that invoke first.
		/// </summary>
		private void PlayMp3()
		{
			AudioManager.AudioManagerDispose();
			Debug.Log(ChengYuLearnUI.step);
			AudioManager.AddAudioEffectBAudio(this.loader.GetAudio("chengyuMp3" + (GlobalData.LoadZuId - 90) + "_" + ChengYuLearnUI.step, false), 0f, null);
			AudioManager.Play_AudioEffectBDic(delegate()
			{
				base.Invoke("OnMp3PlayDone", 1.5f);
			});
		}

		/// <summary>
		/// Auto-advance. On the last page (step equal to maxcount) it moves to the end overlay,
		/// otherwise it moves to the next page. With maxcount 4, pages 1 to 3 call StoryNext and
		/// page 4 calls OnStroyDone.
		/// </summary>
		private void OnMp3PlayDone()
		{
			if (ChengYuLearnUI.step == ChengYuLearnUI.maxcount)
			{
				ChengYuLearnUI.step++;
				this.OnStroyDone();
				return;
			}
			this.StoryNext();
		}

		/// <summary>
		/// Acts like a Next click without the end check. OnMp3PlayDone calls it only while step is
		/// below maxcount, so the next page's files are always in the loader.
		/// </summary>
		private void StoryNext()
		{
			ChengYuLearnUI.step++;
			this.Btn_Last.visible = true;
			this.PlayMp3();
			this.LoadImg();
		}

		/// <summary>
		/// Builds the same Game0Turn overlay as the Next path, but without the TV focus setup. The
		/// null check keeps a second call from creating another overlay.
		/// </summary>
		private void OnStroyDone()
		{
			ChengYuLearnUI.step++;
			if (this.Game0Turn == null)
			{
				AudioManager.AudioManagerDispose();
				this.Game0Turn = UIPackage.CreateObject("Game0Turn", "Game0Turn").asCom;
				this.Game0Turn.width = this.contentPane.width;
				this.Game0Turn.height = this.contentPane.height;
				this.contentPane.AddChild(this.Game0Turn);
				this.Game0Turn.GetChild("Btn_Continue").onClick.Add(delegate()
				{
					GRoot.inst.DisableSound();
					GRoot.inst.EnableSound();
					this.Game0Turn.GetTransition("t0").Stop();
					this.Game0Turn.Dispose();
					this.isNextClick = true;
					this.Dispose(false);
				});
				this.Game0Turn.GetTransition("t0").Play(delegate()
				{
					GRoot.inst.DisableSound();
					GRoot.inst.EnableSound();
					this.Game0Turn.Dispose();
					this.isNextClick = true;
					this.Dispose(false);
				});
			}
		}

		/// <summary>
		/// Does nothing until the panel exists. With a single story item, any drag is cancelled so
		/// the page cannot scroll. While isClick is set, dragging right on the first item at scroll
		/// position 0 is cancelled, and so is dragging left on the last item; direction comes from
		/// comparing startpos with the mouse x.
		/// </summary>
		public override void Update()
		{
			base.Update();
			if (this.contentPane == null)
			{
				return;
			}
			if (this.List_Story.numChildren == 1)
			{
				this.List_Story.scrollPane.CancelDragging();
			}
			if (this.isClick)
			{
				if (this.List_Story.GetFirstChildInView() == 0)
				{
					if (this.startpos.x < Input.mousePosition.x && this.List_Story.scrollPane.posX == 0f)
					{
						this.List_Story.scrollPane.CancelDragging();
					}
				}
				else if (this.List_Story.GetFirstChildInView() == this.List_Story.numChildren - 1 && this.startpos.x > Input.mousePosition.x)
				{
					this.List_Story.scrollPane.CancelDragging();
				}
			}
		}

		/// <summary>
		/// The Game0Turn package is removed first if it is registered. After that the click flags
		/// decide what happens: no flag, or isReturnClick, reshows an earlier screen through
		/// ReturnFun, while isNextClick alone adds a Game0 component.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();
			GlobalData.Instance.StopAllCoroutines();
			SZPublicLoader.StopAllPublicLoad();
			if (UIPackage.GetByName("Game0Turn") != null)
			{
				UIPackage.RemovePackage("Game0Turn");
			}
			if (!this.isNextClick && !this.isLastClick && !this.isReturnClick)
			{
				this.ReturnFun();
				return;
			}
			if (this.isReturnClick)
			{
				this.ReturnFun();
				return;
			}
			if (this.isNextClick)
			{
				GlobalData.Instance.gameObject.AddComponent<Game0>();
			}
		}

		/// <summary>
		/// Reshows the first of these screens found on GlobalData.Instance. The order differs from
		/// the Return button, because DayTaskLearnDoneUI is checked second here. MainUI is the
		/// fallback, and it also restarts its background audio.
		/// </summary>
		private void ReturnFun()
		{
			if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
			{
				GlobalData.Instance.GetComponent<ReserveWrongUI>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ReserveWrongUI>().contentPane.visible = true;
				return;
			}
			if (GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null)
			{
				GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().ShowAllFarme();
				GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().contentPane.visible = true;
				return;
			}
			if (GlobalData.Instance.GetComponent<ReserveChoiceUI>() != null)
			{
				GlobalData.Instance.GetComponent<ReserveChoiceUI>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ReserveChoiceUI>().contentPane.visible = true;
				return;
			}
			if (GlobalData.Instance.GetComponent<ZiKu>() != null)
			{
				GlobalData.Instance.GetComponent<ZiKu>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ZiKu>().contentPane.visible = true;
				return;
			}
			if (GlobalData.Instance.GetComponent<ZiKu2>() != null)
			{
				GlobalData.Instance.GetComponent<ZiKu2>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ZiKu2>().contentPane.visible = true;
				return;
			}
			if (GlobalData.Instance.GetComponent<ZiKu3>() != null)
			{
				GlobalData.Instance.GetComponent<ZiKu3>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ZiKu3>().contentPane.visible = true;
				return;
			}
			if (GlobalData.Instance.GetComponent<ZiKu4>() != null)
			{
				GlobalData.Instance.GetComponent<ZiKu4>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ZiKu4>().contentPane.visible = true;
				return;
			}
			if (GlobalData.Instance.GetComponent<ZiLearnDoneUI>() != null)
			{
				GlobalData.Instance.GetComponent<ZiLearnDoneUI>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ZiLearnDoneUI>().contentPane.visible = true;
				return;
			}
			GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
			GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
			GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
		}

		/// <summary>
		/// The page shown, from 1; every opening of the screen starts again at 1.
		/// </summary>
		public static int step = 1;

		/// <summary>
		/// Replaced in Awake by the chosen entry's Mp3Num before any page is shown.
		/// </summary>
		public static int maxcount = 6;

		/// <summary>
		/// Holds one item at a time, the picture of the current page.
		/// </summary>
		private GList List_Story;

		/// <summary>
		/// Read only in Update; while it is true, drags past the first or last item are cancelled.
		/// </summary>
		private bool isClick;

		/// <summary>
		/// Press position, compared with Input.mousePosition.x to tell the drag direction.
		/// </summary>
		private Vector3 startpos = Vector3.zero;

		private GButton Btn_Last;

		private GButton Btn_Next;

		/// <summary>
		/// End overlay. It stays non-null once created, so later Next taps or auto-advance do not
		/// build a second one.
		/// </summary>
		private GComponent Game0Turn;
	}
}
