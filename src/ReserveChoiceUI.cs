/*
 * Shows a list of word groups the player has already studied on the current map and opens the
 * learning flow for the group picked. Start queues the history word list, a sound and the UI
 * package on the shared loader. ShowUI then builds the list, either adding up to six items
 * directly or switching to a virtual looping list filled by RenderListItem. OnClick turns a
 * clicked item's name back into a group number and loads that group; on success EnterLearnSetup1
 * stores it in GlobalData and adds LearnSetup1. On TV builds, coroutines bind the arrow keys to
 * move a highlight across the items, and OnDestroy re-shows the ReserveUI screen.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
	public class ReserveChoiceUI : FGUI
	{
		/// <summary>
		/// The list actually filled and navigated; it points at either List_Com1 or List_Com2,
		/// depending on the map id.
		/// </summary>
		private GList List_Com;
		private GList List_Com1;
		private GList List_Com2;
		private GList List_Zi;
		/// <summary>
		/// Number of entries in jd["Data"]; it picks plain or virtual layout and caps CurrentNum in
		/// TV navigation.
		/// </summary>
		private int CurrentZiListLength;
		private JsonData jd;
		/// <summary>
		/// Index of the item highlighted by TV navigation; starts at 0 and moves only in the
		/// non-virtual layout.
		/// </summary>
		private int CurrentNum;

		/// <summary>
		/// Set once a group has been opened, so OnDestroy knows to call MainUI.ChangeState(false).
		/// </summary>
		private bool IsEnterLearn;
		public void Start()
		{
			// Queued on the loader; ShowUI reads the reply under the key "GetHistoryWordList".
			XmlCommand.GetHistoryWordList(MainUI.currentMapID, loader);
			loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/map1_over.mp3");

			if (IsWeb)
			{
				loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "reservechoiceui.unity3d");

				// On web the UI package arrives inside the downloaded asset bundle, so it must be
				// registered before ShowUI adds the screen.
				loader.StartLoad(() =>
				{
					AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "reservechoiceui.unity3d"));
					ShowUI();
				}, () =>
				{
					Dispose(false);
				});
			}
			else
			{
				AddGuiResByLocal("reservechoiceui");
				loader.StartLoad(ShowUI, () => { Dispose(false); });
			}
		}

		public void ShowUI()
		{
			AddGuiToScreen("ReserveChoiceUI", "ReserveChoiceUI");

			AudioManager.PlayAudioEffectA(loader.GetAudio(GlobalData.LibRemote + "mp3/map1_over.mp3"));

			jd = JsonMapper.ToObject(loader.GetString("GetHistoryWordList"));

			// Maps 1 and 2 use List_Com1; later maps hide it and show List_Com2. The chosen list
			// is emptied back to the pool either way.
			if (MainUI.currentMapID <= 2)
			{
				List_Com1 = contentPane.GetChild("List_Com1").asList;
				List_Com = List_Com1;
				List_Com.RemoveChildrenToPool();
			}
			else
			{
				contentPane.GetChild("List_Com1").visible = false;
				List_Com2 = contentPane.GetChild("List_Com2").asList;
				List_Com2.visible = true;
				List_Com = List_Com2;
				List_Com.RemoveChildrenToPool();
			}


			
			contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
			AddFarme(contentPane.GetChild("Btn_Return"), false);


			CurrentZiListLength = jd["Data"].Count;

			// Fewer than seven groups are built directly; seven or more use the virtual list
			// below.
			if (CurrentZiListLength < 7)
			{
				for (var i = 0; i < CurrentZiListLength; i++)
				{
					var item = List_Com.AddItemFromPool().asCom;

					List_Zi = item.asCom.GetChild("List_Zi").asList;
					// OnClick parses the group number back out of this name, so the "List" prefix
					// and 1-based index must stay, e.g. i = 0 gives "List1" and label "第1组".
					item.name = "List" + (i + 1);
					item.GetChild("Text_Group").asTextField.text = "第" + (i + 1) + "组";


					string tmpStr;

					if (GlobalData.ISTangShi)
					{
						tmpStr = jd["Data"].ValueAsArray()[i]["Word"].ValueAsString();
					}
					else
					{
						tmpStr = jd["Data"].ValueAsArray()[i]["XWord"].ValueAsString();
					}

					// Each character slot in List_Zi takes the '|'-separated piece at the same
					// index, so the string needs at least as many pieces as the item has slots.
					for (var j = 0; j < List_Zi.numChildren; j++)
					{
						List_Zi.GetChildAt(j).asCom.GetChild("Text_Zi").asTextField.text =
							tmpStr.Split('|')[j];
					}

					item.onClick.Add(OnClick);
				}

				StartCoroutine(AddTVFarme());
			}
			else
			{
				// FairyGUI reuses a few item objects for the virtual list and calls RenderListItem
				// for each index that comes into view.
				List_Com.SetVirtualAndLoop();
				List_Com.itemRenderer = RenderListItem;
				List_Com.numItems = CurrentZiListLength;
				List_Com.scrollPane.ScrollLeft();
			}
		}

		/// <summary>
		/// Fills a recycled item for one index, using the same naming and text as the direct path
		/// so that OnClick works the same.
		/// </summary>
		private void RenderListItem(int index, GObject obj)
		{
			List_Zi = obj.asCom.GetChild("List_Zi").asList;
			obj.asCom.name = "List" + (index + 1);
			obj.asCom.GetChild("Text_Group").asTextField.text = "第" + (index + 1) + "组";
						if (index < CurrentZiListLength)
						{
							string tmpStr;

							if (GlobalData.ISTangShi)
							{
								tmpStr = jd["Data"].ValueAsArray()[index]["Word"].ValueAsString();
							}
							else
							{
								tmpStr = jd["Data"].ValueAsArray()[index]["XWord"].ValueAsString();
							}

							for (var j = 0; j < List_Zi.numChildren; j++)
							{
								List_Zi.GetChildAt(j).asCom.GetChild("Text_Zi").asTextField.text =
									tmpStr.Split('|')[j];
							}

							obj.asCom.onClick.Add(OnClick);
						}

			StartCoroutine(AddTVRenderFarme(index));
		}

		/// <summary>
		/// Waits for the end of the frame so the new items exist before the focus frame is placed.
		/// A visible "Kuang" child marks the highlighted item, and the frame's alpha is set to 0 so
		/// only that marker shows.
		/// </summary>
		private IEnumerator AddTVFarme()
		{
			if (!IsTv)
			{
				yield break;
			}

			yield return new WaitForEndOfFrame();

			RemoveAllFarme();

			if (List_Com.numChildren == 0)
			{
				AddFarme(contentPane.GetChild("Btn_Return"), false);
				yield break;
			}
			else
			{
				//上按键
				UpDownAction = (() =>
				{
					// Up stops at the first item.
					if (CurrentNum <= 0)
					{
						return;
					}



					RemoveAllFarme();

					for (int i = 0; i < List_Com.numChildren; i++)
					{
						List_Com.GetChildAt(i).asCom.GetChild("Kuang").visible = false;
					}

					CurrentNum--;
					RemoveAllFarme();
					List_Com.ScrollToView(CurrentNum, true);
					List_Com.GetChildAt(CurrentNum).asCom.GetChild("Kuang").visible = true;
					AddFarme(List_Com.GetChildAt(CurrentNum), true);
					frame.alpha = 0;
				});

				//下按键
				DownDownAction = (() =>
				{
					// When focus is outside the list (e.g. on the return button), Down re-enters
					// the list at CurrentNum without advancing.
					if (raycom.parent != List_Com)
					{
						RemoveAllFarme();
						for (int i = 0; i < List_Com.numChildren; i++)
						{
							List_Com.GetChildAt(i).asCom.GetChild("Kuang").visible = false;
						}

						List_Com.ScrollToView(CurrentNum, true);
						List_Com.GetChildAt(CurrentNum).asCom.GetChild("Kuang").visible = true;
						AddFarme(List_Com.GetChildAt(CurrentNum), true);
						frame.alpha = 0;
						return;
					}

					// Down stops at the last group, index CurrentZiListLength - 1.
					if (CurrentNum >= CurrentZiListLength - 1)
					{
						return;
					}

					CurrentNum++;
					RemoveAllFarme();

					for (int i = 0; i < List_Com.numChildren; i++)
					{
						List_Com.GetChildAt(i).asCom.GetChild("Kuang").visible = false;
					}

					List_Com.ScrollToView(CurrentNum, true);
					List_Com.GetChildAt(CurrentNum).asCom.GetChild("Kuang").visible = true;
					AddFarme(List_Com.GetChildAt(CurrentNum), true);
					frame.alpha = 0;
				});

				//左按键

				LeftDownAction = (() =>
				{
					RemoveAllFarme();
					for (int i = 0; i < List_Com.numChildren; i++)
					{
						List_Com.GetChildAt(i).asCom.GetChild("Kuang").visible = false;
					}

					AddFarme(contentPane.GetChild("Btn_Return"), false);
				});

				//右按键
				RightDownAction = (() =>
				{
					if (raycom.parent != List_Com)
					{
						RemoveAllFarme();
						for (int i = 0; i < List_Com.numChildren; i++)
						{
							List_Com.GetChildAt(i).asCom.GetChild("Kuang").visible = false;
						}

						List_Com.ScrollToView(CurrentNum, true);
						List_Com.GetChildAt(CurrentNum).asCom.GetChild("Kuang").visible = true;
						AddFarme(List_Com.GetChildAt(CurrentNum), true);
						frame.alpha = 0;
					}
				});

				AddFarme(List_Com.GetChildAt(0), true);
				frame.alpha = 0;
				List_Com.GetChildAt(0).asCom.GetChild("Kuang").visible = true;
			}
		}


		/// <summary>
		/// Virtual-list version: it does not track an index but scrolls the pane and puts the frame
		/// on child 4, so at least five items must be rendered.
		/// </summary>
		private IEnumerator AddTVRenderFarme(int index)
		{
			if (!IsTv)
			{
				yield break;
			}

			yield return new WaitForEndOfFrame();

			RemoveAllFarme();

				//上按键
				UpDownAction = (() =>
				{
					RemoveAllFarme();

					List_Com.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
					List_Com.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
					List_Com.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
					List_Com.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
					List_Com.GetChildAt(4).asCom.GetChild("Kuang").visible = false;

					List_Com.scrollPane.ScrollUp();
					List_Com.GetChildAt(4).asCom.GetChild("Kuang").visible = true;
					AddFarme(List_Com.GetChildAt(4), true);
					frame.alpha = 0;
				});

				//下按键
				DownDownAction = (() =>
				{
					if (raycom.parent != List_Com)
					{
						RemoveAllFarme();
						List_Com.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
						List_Com.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
						List_Com.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
						List_Com.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
						List_Com.GetChildAt(4).asCom.GetChild("Kuang").visible = false;


						List_Com.scrollPane.ScrollDown();
						AddFarme(List_Com.GetChildAt(4), true);
						frame.alpha = 0;
						return;
					}
					List_Com.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
					List_Com.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
					List_Com.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
					List_Com.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
					List_Com.GetChildAt(4).asCom.GetChild("Kuang").visible = false;

					List_Com.scrollPane.ScrollDown();
					AddFarme(List_Com.GetChildAt(4), true);
					frame.alpha = 0;
				});

				//左按键

				LeftDownAction = (() =>
				{
					List_Com.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
					List_Com.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
					List_Com.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
					List_Com.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
					List_Com.GetChildAt(4).asCom.GetChild("Kuang").visible = false;

					RemoveAllFarme();
					AddFarme(contentPane.GetChild("Btn_Return"), false);
				});

				//右按键
				RightDownAction = (() =>
				{
					if (raycom.parent != List_Com)
					{
						RemoveAllFarme();
						List_Com.GetChildAt(0).asCom.GetChild("Kuang").visible = false;
						List_Com.GetChildAt(1).asCom.GetChild("Kuang").visible = false;
						List_Com.GetChildAt(2).asCom.GetChild("Kuang").visible = false;
						List_Com.GetChildAt(3).asCom.GetChild("Kuang").visible = false;
						List_Com.GetChildAt(4).asCom.GetChild("Kuang").visible = false;
						List_Com.scrollPane.ScrollDown();
						AddFarme(List_Com.GetChildAt(4), true);
						frame.alpha = 0;
					}
				});

				AddFarme(List_Com.GetChildAt(0), true);
				frame.alpha = 0;
				List_Com.GetChildAt(0).asCom.GetChild("Kuang").visible = true;
			
		}

		/// <summary>
		/// Shared by the group items and the return button, which are told apart by the sender's
		/// name.
		/// </summary>
		private void OnClick(EventContext e)
		{
			var aui = (e.sender as GObject).name;

			Debug.Log(aui);

			//点击的是选择内容的地方
			if (aui.Substring(0, 4) == "List")
			{
				PlayClickSound();

				// Keeps only digits and dots, e.g. "List12" gives 12.
				int i = int.Parse(Regex.Replace(aui, "[^0-9.]+", ""));
				// Converts the group number into a group id: map 1 adds 0 and map 2 adds 90 (i = 5
				// gives 95). Map 3 adds 180 + 320, so "List1" gives 501. Map 4 adds 270 + 630, so
				// "List1" gives 901.
				if (MainUI.currentMapID <= 2)
				{
					XmlCommand.GetZuWordInfo(i + (MainUI.currentMapID - 1) * 90, loader);
				}

				else if (MainUI.currentMapID == 3)
				{
					XmlCommand.GetZuWordInfo(i + ((MainUI.currentMapID - 1) * 90 + 320), loader);
				}

				else if (MainUI.currentMapID == 4)
				{
					
					XmlCommand.GetZuWordInfo(i + ((MainUI.currentMapID - 1) * 90 + 630), loader);
				}



				// Input is blocked while the group loads, and both the success and failure
				// callbacks turn it back on.
				GRoot.inst.touchable = false;

				PlayClickSound();


				// Maps above 4 use the item number itself as the id.
				if (MainUI.currentMapID > 4)
				{
					XmlCommand.GetZuWordInfo(i, loader);
				}
				loader.StartLoad(() =>
				{
						GRoot.inst.touchable = true;
						EnterLearnSetup1();
					}, () =>
					{
						GRoot.inst.touchable = true;
					}, false, false
				);
			}
			else if (aui == "Btn_Return")
			{
				if (IsWeb)
				{
					Dispose(false);
				}
				else
				{
					Dispose(true);
				}
			}
		}

		private void EnterLearnSetup1()
		{
			WebRequestDownloadItem.LearnSetupClear();

			GlobalData.IsReview = true;

			GlobalData.LearnJson = JsonMapper.ToObject(loader.GetString("GetZuWordInfo"));
			GlobalData.LoadZuId = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();


			//练习里有几组是对着已经学过的那几组练习的  而这几组的id比较特殊
			//第三组从501开始   第五组是从901开始
			if (GlobalData.LoadZuId >= 501 && GlobalData.LoadZuId <= 590)
			{
				GlobalData.LoadZuId -= 320;
			}
			else if (GlobalData.LoadZuId >= 901)
			{
				GlobalData.LoadZuId -= 630;
			}


			// Counts the '|'-separated word ids, e.g. "3|7|9" gives 3.
			GlobalData.LearnZiCount =
				GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;
			HideAllFarme();
			// The screen is hidden rather than disposed, so it stays alive under LearnSetup1 and
			// its OnDestroy still runs later.
			contentPane.visible = false;

			IsEnterLearn = true;

			GlobalData.Instance.gameObject.AddComponent<LearnSetup1>();
		}

		public override void Update() { base.Update(); }

		/// <summary>
		/// Always clears the review flag and re-shows ReserveUI's frames and panel, which needs a
		/// ReserveUI component on the GlobalData object.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			GlobalData.IsReview = false;

			if (IsEnterLearn)
			{
				GlobalData.Instance.GetComponent<MainUI>().ChangeState(false);
			}

			GlobalData.Instance.gameObject.GetComponent<ReserveUI>().ShowAllFarme();
			GlobalData.Instance.gameObject.GetComponent<ReserveUI>().contentPane.visible = true;
		}
	}
}
