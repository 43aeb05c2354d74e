/*
 * Runs a step-by-step reading screen for one record held in the static jd. Step 1 shows the title
 * (biaoti), step 2 the author (zuozhe), and each later step one '$'-separated line of ju1, each
 * with its own narration clip. Awake queues the clips, the picture and the UI package through the
 * inherited loader, and fetches the record first when no TangShiList component is present; the
 * load callback then calls ShowUI. ShowUI and the Btn_Last/Btn_Next handlers rebuild Text_ShiName
 * with the TWord characters colour-marked, and refill List_Zi with tappable characters that play
 * their own clips. Going past the last line opens a follow-up screen or hands jd to TSLearnStep4,
 * and OnDestroy picks which screen becomes visible again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;

namespace dorronor
{
	public class TSLearnUI : FGUI
	{
		/// <summary>
		/// Shared record. When a TangShiList component exists, Awake reads it straight away, so it
		/// must already be set; otherwise Awake assigns it from the GetZuWordInfo response. TWord
		/// and TWordId are '|' lists matched by index.
		/// </summary>
		public static LitJson.JsonData jd;
		private GTextField Text_ShiName;
		private GButton Btn_Last;

		private GList List_Zi;
		private GList List_Story;
		/// <summary>
		/// Parallel lists rebuilt on every step: the distinct marked characters of the current text
		/// in order of first appearance, and the TWordId value at the same index for each.
		/// </summary>
		private List<string> pointZi;
		private List<int> pointId;

		private GComponent StoryTurn;
		/// <summary>
		/// 1 = title, 2 = author, 3..n+2 = line step-3 of ju1, where n is the number of '$' pieces.
		/// Text, list and audio all branch on this value.
		/// </summary>
		private int step = 1;

		public void Awake()
		{
			if (GlobalData.Instance.GetComponent<TangShiList>() != null)
			{
				// The picture's URL ends in ZuId.png, but it is stored under the key ZuId_bt.png,
				// which is the key ShowUI reads it back with.
				loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + jd["Data"]["ZuId"] + "_bt.mp3", jd["Data"]["ZuId"] + "_bt.mp3");
				loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["ZuId"] + ".png", jd["Data"]["ZuId"] + "_bt.png");
				loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + jd["Data"]["ZuId"] + "_zz.mp3", jd["Data"]["ZuId"] + "_zz.mp3");

				// One clip per line, numbered from 1. Line k (0-based) is ZuId_(k+1).mp3, which
				// PlayMp3 reaches at step k+3.
				for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
				{
					loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + jd["Data"]["ZuId"] + "_" + (i + 1) + ".mp3", jd["Data"]["ZuId"] + "_" + (i + 1) + ".mp3");
				}
				for (int i = 0; i < jd["Data"]["TWordId"].ValueAsString().Split('|').Length; i++)
				{
					// Each character clip is keyed "Zi" plus its TWordId entry. OnZiClick rebuilds
					// that key from the parsed int.
					loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "ziciju/zi/mp3/" + jd["Data"]["TWordId"].ValueAsString().Split('|')[i] + ".mp3", "Zi" + jd["Data"]["TWordId"].ValueAsString().Split('|')[i]);
				}

				if (IsWeb)
				{
					loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "tslearnui.unity3d", "");
					loader.StartLoad(() =>
					{
						AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "tslearnui.unity3d"));
						ShowUI();
					}, () =>
					{
						// A failed load marks the close as a return, so OnDestroy sends the user
						// back through ReturnFun.
						isReturnClick = true;
						Dispose();
					}, true);
				}
				else
				{
					AddGuiResByLocal("tslearnui");
					loader.StartLoad(ShowUI, () =>
					{
						isReturnClick = true;
						Dispose();
					}, true);
				}
			}
			else
			{
				if (IsWeb)
				{
					loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "tslearnui.unity3d", "");
					loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "storyturn.unity3d", "");
				}
				// The first load fetches only the record, plus the bundles on web. The clip list
				// depends on the record's content, so the second load is queued inside the success
				// callback.
				XmlCommand.GetZuWordInfo(GlobalData.LoadZuId, loader);
				loader.StartLoad(() =>
				{
					jd = LitJson.JsonMapper.ToObject(loader.GetString("GetZuWordInfo"));
					loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + jd["Data"]["ZuId"] + "_bt.mp3", jd["Data"]["ZuId"] + "_bt.mp3");
					loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["ZuId"] + ".png", jd["Data"]["ZuId"] + "_bt.png");
					loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + jd["Data"]["ZuId"] + "_zz.mp3", jd["Data"]["ZuId"] + "_zz.mp3");

					for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
					{
						loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + jd["Data"]["ZuId"] + "_" + (i + 1) + ".mp3", jd["Data"]["ZuId"] + "_" + (i + 1) + ".mp3");
					}
					for (int i = 0; i < jd["Data"]["TWordId"].ValueAsString().Split('|').Length; i++)
					{
						loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "ziciju/zi/mp3/" + jd["Data"]["TWordId"].ValueAsString().Split('|')[i] + ".mp3", "Zi" + jd["Data"]["TWordId"].ValueAsString().Split('|')[i]);
					}
					// The StoryTurn package added here is what Btn_Next creates its transition
					// object from at the end of the sequence.
					AddGuiResByLocal("storyturn");
					AddGuiResByLocal("tslearnui");
					// No failure callback is given for this second load, so a failed file does not
					// close the screen.
					loader.StartLoad(ShowUI, null, true);
				}, () =>
				{
					isReturnClick = true;
					Dispose();
				}, true);
			}
		}
		public void Init()
		{
			step = 1;
			// Sets the title as plain text without the colour markup that ShowUI and the step
			// handlers add.
			Text_ShiName.text = jd["Data"]["biaoti"].ValueAsString();
			PlayMp3();
			Btn_Last.visible = false;
		}
		public void ShowUI()
		{
			if (IsWeb)
			{
				AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "tslearnui.unity3d"));
			}
			AddGuiToScreen("TSLearnUI", "TSLearnUI");
			Text_ShiName = contentPane.GetChild("Text_ShiName").asTextField;

			contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
			contentPane.GetChild("Btn_Listen").onClick.Add(OnClick);
			contentPane.GetChild("Btn_Next").onClick.Add(OnClick);
			Btn_Last = contentPane.GetChild("Btn_Last").asButton;
			Btn_Last.onClick.Add(OnClick);

			List_Zi = contentPane.GetChild("List_Zi").asList;
			// In fetch mode, List_Zi stays visible only when GlobalData.ISTangShi is set.
			if (GlobalData.Instance.GetComponent<TangShiList>() == null)
			{
				if (IsWeb)
				{
					UIPackage.AddPackage(loader.GetAssetBundle(GlobalData.WebServer + "tslearnui.unity3d"));
				}
				if (!GlobalData.ISTangShi)
				{
					List_Zi.visible = false;
				}
			}
			List_Story = contentPane.GetChild("List_Story").asList;
			List_Story.RemoveChildrenToPool();
			// A single pooled item, sized to the whole content pane, shows the picture loaded
			// under ZuId_bt.png.
			GComponent obj = List_Story.AddItemFromPool().asCom;
			obj.width = contentPane.width;
			obj.height = contentPane.height;

			obj.GetChild("Loader_Story").asLoader.texture = new NTexture(loader.GetTextureData(jd["Data"]["ZuId"] + "_bt.png"));
			pointZi = new List<string>();
			pointId = new List<int>();

			// step starts at 1 from the field initialiser, so the first ShowUI builds the title
			// view.
			if (step == 1)
			{
				Text_ShiName.text = "";
				Btn_Last.visible = false;
				List_Zi.RemoveChildrenToPool();
				pointZi = new List<string>();
				pointId = new List<int>();
				// Example: biaoti "ABA", TWord "A|C", TWordId "5|7" gives a red A, a plain B and a
				// red A, with pointZi ["A"] and pointId [5].
				for (int i = 0; i < jd["Data"]["biaoti"].ValueAsString().Length; i++)
				{
					bool wordOrNot = false;
					bool alreadyListed = false;
					for (int j = 0; j < jd["Data"]["TWord"].ValueAsString().Split('|').Length; j++)
					{
						// A single character turned into a string is compared with a whole TWord
						// entry, so only one-character entries can ever match.
						if (jd["Data"]["biaoti"].ValueAsString().ToCharArray()[i] + "" == jd["Data"]["TWord"].ValueAsString().Split('|')[j])
						{
							Text_ShiName.text += "[color=#C41313]" + jd["Data"]["TWord"].ValueAsString().Split('|')[j] + "[/color]";
							wordOrNot = true;

							for (int k = 0; k < pointZi.Count; k++)
							{
								if (pointZi[k] == jd["Data"]["TWord"].ValueAsString().Split('|')[j])
								{
									// A character that repeats in the text is highlighted each
									// time but listed only once.
									alreadyListed = true;
									break;
								}
							}
							if (!alreadyListed)
							{
								pointZi.Add(jd["Data"]["TWord"].ValueAsString().Split('|')[j]);
								// int.Parse throws if the entry is not an integer. TWordId needs
								// at least as many entries as TWord, or indexing j fails.
								pointId.Add(int.Parse(jd["Data"]["TWordId"].ValueAsString().Split('|')[j]));
							}
						}
					}
					if (!wordOrNot)
					{
						Text_ShiName.text += jd["Data"]["biaoti"].ValueAsString().ToCharArray()[i] + "";
					}
				}
			}
			int m = 0;
			List_Zi.RemoveChildrenToPool();
			// Items are added in reverse. With pointZi ["X","Y"], List_Zi shows Y first, then X.
			// id is copied into a fresh local each time, so every click handler keeps its own
			// value.
			for (int i = 0; i < pointZi.Count; i++)
			{
				m++;
				GComponent obj1 = List_Zi.AddItemFromPool().asCom;
				int id = pointId[pointZi.Count - 1 - i];
				obj1.onClick.Add(() =>
				{
					OnZiClick(id);
				});
				obj1.GetChild("Text_Zi").asTextField.text = pointZi[pointZi.Count - 1 - i];
			}

			// Invoke finds the method by its name string and runs it after 0.1 s. Renaming
			// AddTVFarme would stop the frames being built, with no compile error.
			Invoke("AddTVFarme", 0.1f);
			PlayMp3();

			// In fetch mode, this preloads the screen that OnDestroy opens after the last step:
			// story for LoadZuId up to 90, chengyu for 91–180. It skips the preload on TV or when
			// that load is already running. Above 180 nothing is preloaded.
			var publicLoader = GlobalData.Instance.gameObject.GetComponent<SZPublicLoader>();
			if (GlobalData.Instance.GetComponent<TangShiList>() == null)
			{
				if (GlobalData.LoadZuId <= 90)
				{
					if (!SZPublicLoader.storyLearn1Load.GetIsRuning() && !IsTv)
					{
						publicLoader.StoryLearn1Load(null);
					}
				}
				else if (GlobalData.LoadZuId > 90 && GlobalData.LoadZuId <= 180)
				{
					if (!SZPublicLoader.chengyuLearnLoad.GetIsRuning() && !IsTv)
					{
						publicLoader.ChengYuLearnLoad(null);
					}
				}
			}
		}
		/// <summary>
		/// Clears every frame first, so repeated calls on each step change do not stack duplicate
		/// frames on the four buttons.
		/// </summary>
		private void AddTVFarme()
		{
			RemoveAllFarme();
			AddFarme(contentPane.GetChild("Btn_Next"), false, 0, 0);
			AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
			AddFarme(contentPane.GetChild("Btn_Listen"), false, 0, 0);
			AddFarme(contentPane.GetChild("Btn_Last"), false, 0, 0);
		}
		private void OnZiClick(int id)
		{
			Debug.Log(id);

			// Tapping a character does nothing while any clip is playing on this channel,
			// including the step narration.
			if (AudioManager._AudioSource_AudioEffectB.isPlaying)
			{
				return;
			}
			// The channel is cleared before the one clip is queued, so only this character's audio
			// plays.
			AudioManager.AudioManagerDispose();
			AudioManager.AddAudioEffectBAudio(loader.GetAudio("Zi" + id));
			AudioManager.Play_AudioEffectBDic();
		}
		private void OnClick(EventContext e)
		{
			string name = (e.sender as GObject).name;
			Debug.Log(name);
			switch (name)
			{
				case "Btn_Return":
					isReturnClick = true;
					Dispose();
					break;
				case "Btn_Listen":
					PlayMp3();
					break;
				case "Btn_Last":
					// Goes back one step and rebuilds the view for the new step. Unlike ShowUI,
					// the mark colour here depends on mode: red with TangShiList, dark grey
					// without.
					step--;

					// Reaching step 1 hides Btn_Last again, so step never drops below 1 through
					// this button.
					if (step == 1)
					{
						Text_ShiName.text = "";
						Btn_Last.visible = false;
						List_Zi.RemoveChildrenToPool();
						pointZi = new List<string>();
						pointId = new List<int>();
						for (int i = 0; i < jd["Data"]["biaoti"].ValueAsString().Length; i++)
						{
							bool wordOrNot = false;
							bool alreadyListed = false;
							for (int j = 0; j < jd["Data"]["TWord"].ValueAsString().Split('|').Length; j++)
							{
								if (jd["Data"]["biaoti"].ValueAsString().ToCharArray()[i] + "" == jd["Data"]["TWord"].ValueAsString().Split('|')[j])
								{
									if (GlobalData.Instance.GetComponent<TangShiList>() != null)
									{
										Text_ShiName.text += "[color=#C41313]" + jd["Data"]["TWord"].ValueAsString().Split('|')[j] + "[/color]";
									}
									else
									{
										Text_ShiName.text += "[color=#3C3C3C]" + jd["Data"]["TWord"].ValueAsString().Split('|')[j] + "[/color]";
									}
									wordOrNot = true;

									for (int k = 0; k < pointZi.Count; k++)
									{
										if (pointZi[k] == jd["Data"]["TWord"].ValueAsString().Split('|')[j])
										{
											alreadyListed = true;
											break;
										}
									}
									if (!alreadyListed)
									{
										pointZi.Add(jd["Data"]["TWord"].ValueAsString().Split('|')[j]);
										pointId.Add(int.Parse(jd["Data"]["TWordId"].ValueAsString().Split('|')[j]));
									}
								}
							}
							if (!wordOrNot)
							{
								Text_ShiName.text += jd["Data"]["biaoti"].ValueAsString().ToCharArray()[i] + "";
							}
						}

						int m = 0;
						for (int i = 0; i < pointZi.Count; i++)
						{
							m++;
							GComponent obj1 = List_Zi.AddItemFromPool().asCom;

							int id = pointId[pointZi.Count - 1 - i];
							obj1.onClick.Add(() =>
							{
								OnZiClick(id);
							});
							obj1.GetChild("Text_Zi").asTextField.text = pointZi[pointZi.Count - 1 - i];
						}
					}
					else if (step == 2)
					{
						Text_ShiName.text = "";
						List_Zi.RemoveChildrenToPool();
						pointZi = new List<string>();
						pointId = new List<int>();
						for (int i = 0; i < jd["Data"]["zuozhe"].ValueAsString().Length; i++)
						{
							bool wordOrNot2 = false;
							bool alreadyListed = false;
							for (int j = 0; j < jd["Data"]["TWord"].ValueAsString().Split('|').Length; j++)
							{
								if (jd["Data"]["zuozhe"].ValueAsString().ToCharArray()[i] + "" == jd["Data"]["TWord"].ValueAsString().Split('|')[j])
								{
									if (GlobalData.Instance.GetComponent<TangShiList>() != null)
									{
										Text_ShiName.text += "[color=#C41313]" + jd["Data"]["TWord"].ValueAsString().Split('|')[j] + "[/color]";
									}
									else
									{
										Text_ShiName.text += "[color=#3C3C3C]" + jd["Data"]["TWord"].ValueAsString().Split('|')[j] + "[/color]";
									}
									wordOrNot2 = true;

									for (int k = 0; k < pointZi.Count; k++)
									{
										if (pointZi[k] == jd["Data"]["TWord"].ValueAsString().Split('|')[j])
										{
											alreadyListed = true;
											break;
										}
									}
									if (!alreadyListed)
									{
										pointZi.Add(jd["Data"]["TWord"].ValueAsString().Split('|')[j]);
										pointId.Add(int.Parse(jd["Data"]["TWordId"].ValueAsString().Split('|')[j]));
									}
								}
							}
							if (!wordOrNot2)
							{
								Text_ShiName.text += jd["Data"]["zuozhe"].ValueAsString().ToCharArray()[i] + "";
							}
						}

						int m = 0;
						for (int i = 0; i < pointZi.Count; i++)
						{
							m++;
							GComponent obj1 = List_Zi.AddItemFromPool().asCom;

							int id = pointId[pointZi.Count - 1 - i];
							obj1.onClick.Add(() =>
							{
								OnZiClick(id);
							});
							obj1.GetChild("Text_Zi").asTextField.text = pointZi[pointZi.Count - 1 - i];
						}
					}
					else if (step >= 3)
					{
						Text_ShiName.text = "";
						List_Zi.RemoveChildrenToPool();
						pointZi = new List<string>();
						pointId = new List<int>();
						// Example: step 3 shows ju1 piece 0, and step 4 shows piece 1.
						for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$')[step - 3].Length; i++)
						{
							bool wordOrNot = false;
							bool alreadyListed = false;
							for (int j = 0; j < jd["Data"]["TWord"].ValueAsString().Split('|').Length; j++)
							{
								if (jd["Data"]["ju1"].ValueAsString().Split('$')[step - 3].ToCharArray()[i] + "" == jd["Data"]["TWord"].ValueAsString().Split('|')[j])
								{
									if (GlobalData.Instance.GetComponent<TangShiList>() != null)
									{
										Text_ShiName.text += "[color=#C41313]" + jd["Data"]["TWord"].ValueAsString().Split('|')[j] + "[/color]";
									}
									else
									{
										Text_ShiName.text += "[color=#3C3C3C]" + jd["Data"]["TWord"].ValueAsString().Split('|')[j] + "[/color]";
									}
									wordOrNot = true;

									for (int k = 0; k < pointZi.Count; k++)
									{
										if (pointZi[k] == jd["Data"]["TWord"].ValueAsString().Split('|')[j])
										{
											alreadyListed = true;
											break;
										}
									}
									if (!alreadyListed)
									{
										pointZi.Add(jd["Data"]["TWord"].ValueAsString().Split('|')[j]);
										pointId.Add(int.Parse(jd["Data"]["TWordId"].ValueAsString().Split('|')[j]));
									}
								}
							}
							if (!wordOrNot)
							{
								Text_ShiName.text += jd["Data"]["ju1"].ValueAsString().Split('$')[step - 3].ToCharArray()[i] + "";
							}
						}
						int m = 0;
						for (int i = 0; i < pointZi.Count; i++)
						{
							m++;
							GComponent obj1 = List_Zi.AddItemFromPool().asCom;

							int id = pointId[pointZi.Count - 1 - i];
							obj1.onClick.Add(() =>
							{
								OnZiClick(id);
							});
							obj1.GetChild("Text_Zi").asTextField.text = pointZi[pointZi.Count - 1 - i];
						}
					}

					AddTVFarme();
					// Once the frames are rebuilt, Btn_Last gets ShowFarme only while it is still
					// visible, which means step is above 1.
					if (Btn_Last.visible)
					{
						ShowFarme(Btn_Last);
					}
					PlayMp3();
					break;
				case "Btn_Next":
					step++;

					// With 3 lines, steps 1–5 are valid. A step of 6 ends the sequence.
					if (step > jd["Data"]["ju1"].ValueAsString().Split('$').Length + 2)
					{
						if (GlobalData.Instance.GetComponent<TangShiList>() == null)
						{
							AudioManager.AudioManagerDispose();
							StoryTurn = UIPackage.CreateObject("StoryTurn", "StoryTurn").asCom;
							// OnDestroy reads this flag to open the next learning screen instead
							// of returning.
							isNextClick = true;
							StoryTurn.width = contentPane.width;
							StoryTurn.height = contentPane.height;
							contentPane.AddChild(StoryTurn);
							if (IsTv)
							{
								RemoveAllFarme();
								AddFarme(StoryTurn.GetChild("Btn_Continue"), false, 0, 0);
								// On TV, the frame is limited to Btn_Continue and made transparent
								// while the transition plays.
								frame.alpha = 0;
							}
							// Continue stops transition t0 before disposing. t0's own completion
							// callback would otherwise also run Dispose.
							StoryTurn.GetChild("Btn_Continue").onClick.Add(() =>
							{
								GRoot.inst.DisableSound();
								GRoot.inst.EnableSound();

								StoryTurn.GetTransition("t0").Stop();
								Dispose();
							});

							StoryTurn.GetTransition("t0").Play(() =>
							{
								GRoot.inst.DisableSound();
								GRoot.inst.EnableSound();
								StoryTurn.Dispose();
								Dispose();
							});
						}
						else
						{
							HideAllFarme();
							contentPane.visible = false;
							AudioManager.AudioManagerDispose();
							// TangShiList mode: this screen stays alive but hidden and hands the
							// same jd to TSLearnStep4. step has already gone past the last line at
							// this point.
							GlobalData.Instance.gameObject.AddComponent<TSLearnStep4>().jd = jd;
						}
					}
					else
					{
						if (step == 2)
						{
							// Btn_Last only becomes visible when moving to step 2. It stays
							// visible until Btn_Last brings step back to 1.
							Btn_Last.visible = true;
							Text_ShiName.text = "";
							List_Zi.RemoveChildrenToPool();
							pointZi = new List<string>();
							pointId = new List<int>();
							for (int i = 0; i < jd["Data"]["zuozhe"].ValueAsString().Length; i++)
							{
								bool wordOrNot2 = false;
								bool alreadyListed = false;
								for (int j = 0; j < jd["Data"]["TWord"].ValueAsString().Split('|').Length; j++)
								{
									if (jd["Data"]["zuozhe"].ValueAsString().ToCharArray()[i] + "" == jd["Data"]["TWord"].ValueAsString().Split('|')[j])
									{
										if (GlobalData.Instance.GetComponent<TangShiList>() != null)
										{
											Text_ShiName.text += "[color=#C41313]" + jd["Data"]["TWord"].ValueAsString().Split('|')[j] + "[/color]";
										}
										else
										{
											Text_ShiName.text += "[color=#3C3C3C]" + jd["Data"]["TWord"].ValueAsString().Split('|')[j] + "[/color]";
										}
										wordOrNot2 = true;

										for (int k = 0; k < pointZi.Count; k++)
										{
											if (pointZi[k] == jd["Data"]["TWord"].ValueAsString().Split('|')[j])
											{
												alreadyListed = true;
												break;
											}
										}
										if (!alreadyListed)
										{
											pointZi.Add(jd["Data"]["TWord"].ValueAsString().Split('|')[j]);
											pointId.Add(int.Parse(jd["Data"]["TWordId"].ValueAsString().Split('|')[j]));
										}
									}
								}
								if (!wordOrNot2)
								{
									Text_ShiName.text += jd["Data"]["zuozhe"].ValueAsString().ToCharArray()[i] + "";
								}
							}

							int m = 0;
							for (int i = 0; i < pointZi.Count; i++)
							{
								m++;
								GComponent obj1 = List_Zi.AddItemFromPool().asCom;

								int id = pointId[pointZi.Count - 1 - i];
								obj1.onClick.Add(() =>
								{
									OnZiClick(id);
								});
								obj1.GetChild("Text_Zi").asTextField.text = pointZi[pointZi.Count - 1 - i];
							}
						}
						else if (step >= 3)
						{
							Text_ShiName.text = "";
							List_Zi.RemoveChildrenToPool();
							pointZi = new List<string>();
							pointId = new List<int>();
							for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$')[step - 3].Length; i++)
							{
								bool wordOrNot = false;
								bool alreadyListed = false;
								for (int j = 0; j < jd["Data"]["TWord"].ValueAsString().Split('|').Length; j++)
								{
									if (jd["Data"]["ju1"].ValueAsString().Split('$')[step - 3].ToCharArray()[i] + "" == jd["Data"]["TWord"].ValueAsString().Split('|')[j])
									{
										if (GlobalData.Instance.GetComponent<TangShiList>() != null)
										{
											Text_ShiName.text += "[color=#C41313]" + jd["Data"]["TWord"].ValueAsString().Split('|')[j] + "[/color]";
										}
										else
										{
											Text_ShiName.text += "[color=#3C3C3C]" + jd["Data"]["TWord"].ValueAsString().Split('|')[j] + "[/color]";
										}
										wordOrNot = true;

										for (int k = 0; k < pointZi.Count; k++)
										{
											if (pointZi[k] == jd["Data"]["TWord"].ValueAsString().Split('|')[j])
											{
												alreadyListed = true;
												break;
											}
										}
										if (!alreadyListed)
										{
											pointZi.Add(jd["Data"]["TWord"].ValueAsString().Split('|')[j]);
											pointId.Add(int.Parse(jd["Data"]["TWordId"].ValueAsString().Split('|')[j]));
										}
									}
								}
								if (!wordOrNot)
								{
									Text_ShiName.text += jd["Data"]["ju1"].ValueAsString().Split('$')[step - 3].ToCharArray()[i] + "";
								}
							}
							int m = 0;
							for (int i = 0; i < pointZi.Count; i++)
							{
								m++;
								GComponent obj1 = List_Zi.AddItemFromPool().asCom;

								int id = pointId[pointZi.Count - 1 - i];
								obj1.onClick.Add(() =>
								{
									OnZiClick(id);
								});
								obj1.GetChild("Text_Zi").asTextField.text = pointZi[pointZi.Count - 1 - i];
							}
						}

						AddTVFarme();
						PlayMp3();
					}


					break;
			}

		}

		/// <summary>
		/// Clears the channel, then queues the clip for the current step. Example: with step 4 it
		/// plays ZuId_2.mp3, the second line. A step of 0 or below queues nothing before Play is
		/// called.
		/// </summary>
		public void PlayMp3()
		{
			AudioManager.AudioManagerDispose();
			if (step == 1)
			{
				AudioManager.AddAudioEffectBAudio(loader.GetAudio(jd["Data"]["ZuId"] + "_bt.mp3"));
			}
			else if (step == 2)
			{
				AudioManager.AddAudioEffectBAudio(loader.GetAudio(jd["Data"]["ZuId"] + "_zz.mp3"));
			}
			else if (step >= 3)
			{
				AudioManager.AddAudioEffectBAudio(loader.GetAudio(jd["Data"]["ZuId"] + "_" + (step - 2) + ".mp3"));
			}
			AudioManager.Play_AudioEffectBDic();
		}

		public override void Update()
		{
			base.Update();
		}

		/// <summary>
		/// Stops GlobalData's coroutines and all public loads, and removes the StoryTurn package if
		/// it was registered. It then restores a screen based on mode and the click flags.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();
			GlobalData.Instance.StopAllCoroutines();
			SZPublicLoader.StopAllPublicLoad();
			if (UIPackage.GetByName("StoryTurn") != null) UIPackage.RemovePackage("StoryTurn");
			if (GlobalData.Instance.GetComponent<TangShiList>() == null)
			{

				// A close with no flag set, such as a destroy from outside, is treated as a
				// return.
				if (!isNextClick && !isLastClick && !isReturnClick)
				{
					ReturnFun();
				}
				else
				{
					if (isReturnClick)
					{
						ReturnFun();
					}
					else if (isNextClick)
					{
						// These LoadZuId ranges match the preloads started in ShowUI. For ids
						// above 180, nothing opens after the transition.
						if (GlobalData.LoadZuId <= 90)
						{
							GlobalData.Instance.gameObject.AddComponent<StoryLearnUI>();
						}
						else if (GlobalData.LoadZuId > 90 & GlobalData.LoadZuId <= 180)
						{
							GlobalData.Instance.gameObject.AddComponent<ChengYuLearnUI>();
						}
					}
				}
			}
			else
			{
				// TangShiList mode: the TangShi screen is shown again and its TangShiLingDu
				// coroutine is restarted.
				TangShi tangShi = GlobalData.Instance.GetComponent<TangShi>();
				tangShi.StartCoroutine(tangShi.TangShiLingDu());
				tangShi.ShowAllFarme();
				tangShi.contentPane.visible = true;
			}
		}
		/// <summary>
		/// Shows the first screen found in this fixed order. If several of these components exist,
		/// the earlier check wins.
		/// </summary>
		private void ReturnFun()
		{
			if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
			{
				GlobalData.Instance.GetComponent<ReserveWrongUI>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ReserveWrongUI>().contentPane.visible = true;
			}
			else if (GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null)
			{
				GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().ShowAllFarme();
				GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().contentPane.visible = true;
			}
			else if (GlobalData.Instance.GetComponent<ReserveChoiceUI>() != null)
			{
				GlobalData.Instance.GetComponent<ReserveChoiceUI>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ReserveChoiceUI>().contentPane.visible = true;
			}
			else if (GlobalData.Instance.GetComponent<ZiKu>() != null)
			{
				GlobalData.Instance.GetComponent<ZiKu>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ZiKu>().contentPane.visible = true;
			}
			else if (GlobalData.Instance.GetComponent<ZiKu2>() != null)
			{
				GlobalData.Instance.GetComponent<ZiKu2>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ZiKu2>().contentPane.visible = true;
			}
			else if (GlobalData.Instance.GetComponent<ZiKu3>() != null)
			{
				GlobalData.Instance.GetComponent<ZiKu3>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ZiKu3>().contentPane.visible = true;
			}
			else if (GlobalData.Instance.GetComponent<ZiKu4>() != null)
			{
				GlobalData.Instance.GetComponent<ZiKu4>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ZiKu4>().contentPane.visible = true;
			}
			else if (GlobalData.Instance.GetComponent<ZiLearnDoneUI>() != null)
			{
				GlobalData.Instance.GetComponent<ZiLearnDoneUI>().ShowAllFarme();
				GlobalData.Instance.GetComponent<ZiLearnDoneUI>().contentPane.visible = true;
			}
			else
			{
				// Fallback when none of the listed screens exists: MainUI is shown and its
				// background audio restarts.
				GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
				GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
				GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
			}
		}
	}
}
