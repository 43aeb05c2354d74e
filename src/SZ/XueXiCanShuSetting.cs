/*
 * Shows a settings panel made of radio-style FairyGUI button groups and keeps it in step with a
 * setting record fetched through XmlCommand. Start queues a GetSetting request on the shared
 * loader before the first StartLoad, and Init later reads that result under the key GetSetting.
 * ShowUI wires every button to OnClick, runs Init to copy the JSON into GlobalData and the button
 * states, then builds TV focus frames. A click makes that button the only selection in its group
 * and sends all selected buttons, in child order, through UpdateSetting. UpLoadSettingDone then
 * fetches the setting again and reruns Init.
 */
using FairyGUI;
using LitJson;
using UnityEngine;
using dorronor;

namespace SZ
{
    /// <summary>
    /// Relies on the base FGUI members loader, contentPane and raycom and on its focus-frame
    /// helpers; every XmlCommand call here is queued on loader and then run by the StartLoad that
    /// follows it.
    /// </summary>
    public class XueXiCanShuSetting : FGUI
    {
        public void Start()
        {
            // Queued before any StartLoad so the response is already in the loader when ShowUI
            // calls Init.
            XmlCommand.GetSetting(loader);
            if (IsWeb)
            {
                // The bundle is queued with an empty name and read back on success by its full
                // URL, so both URL strings must stay identical.
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "xuexicanshusetting.unity3d", "", false);
                // On failure the panel is disposed, so ShowUI never runs without its package.
                loader.StartLoad(delegate ()
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "xuexicanshusetting.unity3d"));
                    ShowUI();
                }, delegate ()
                {
                    Dispose();
                });
            }
            else
            {
                // The package is registered locally, but StartLoad still has to run so the queued
                // GetSetting request finishes before ShowUI.
                AddGuiResByLocal("xuexicanshusetting");
                loader.StartLoad(ShowUI, delegate ()
                {
                    Dispose();
                });
            }

        }

        /// <summary>
        /// The order matters: the panel must be on screen before its children can be looked up,
        /// Init needs those children to set their selection, and the focus frames are built last,
        /// over the finished layout.
        /// </summary>
        void ShowUI()
        {
            AddGuiToScreen("XueXiCanShuSetting", "XueXiCanShuSetting");
            contentPane.GetChild("Btn_Close").onClick.Add(OnClick);
            // Every button child is routed to OnClick, not only the switch groups; OnClick tells
            // them apart by name.
            for (int index = 0; index < contentPane.numChildren; index++)
            {
                if (contentPane.GetChildAt(index).asButton != null)
                {
                    contentPane.GetChildAt(index).onClick.Add(OnClick);
                }
            }
            Init();
            AddTVFarme();
        }

        /// <summary>
        /// Rebuilds the focus frames from scratch and rebinds the up and down handlers; each
        /// navigation branch calls it again before ShowFarme.
        /// </summary>
        void AddTVFarme()
        {
            // The frames are cleared first because this method runs again on every up or down
            // move.
            RemoveAllFarme();
            for (int index = 0; index < contentPane.numChildren; index++)
            {
                // Hidden buttons get no frame, so navigation cannot reach them.
                if (contentPane.GetChildAt(index).asButton != null && contentPane.GetChildAt(index).asButton.visible)
                {
                    AddFarme(contentPane.GetChildAt(index));
                }
            }
            // Down moves, keyed on raycom.name, follow two columns: Btn_Close, then
            // Btn_TimeSwitch1, Btn_PDSwitch1, Btn_PYSwitch1, Btn_TSSwitch1, Btn_BgSwitch1,
            // Btn_MsSwitch1; and Btn_TimeSwitch2, then Btn_PDSwitch2, Btn_PYSwitch2,
            // Btn_BgSwitch2, Btn_MsSwitch2. Names with no branch, such as the Ms buttons at the
            // bottom, match nothing, so nothing happens.
            DownDownAction = delegate ()
            {
                if (raycom.name == "Btn_TimeSwitch1")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_PDSwitch1"));
                }
                else if (raycom.name == "Btn_TimeSwitch2")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_PDSwitch2"));
                }
                else if (raycom.name == "Btn_PDSwitch1")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_PYSwitch1"));
                }
                else if (raycom.name == "Btn_PDSwitch2")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_PYSwitch2"));
                }
                else if (raycom.name == "Btn_PYSwitch1")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_TSSwitch1"));
                }
                else if (raycom.name == "Btn_TSSwitch1")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_BgSwitch1"));
                }
                else if (raycom.name == "Btn_PYSwitch2")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_BgSwitch2"));
                }
                else if (raycom.name == "Btn_BgSwitch1")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_MsSwitch1"));
                }
                else if (raycom.name == "Btn_BgSwitch2")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_MsSwitch2"));
                }
                else if (raycom.name == "Btn_Close")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_TimeSwitch1"));
                }
            };
            // Up moves mostly reverse the down chains, for example Btn_MsSwitch1 to Btn_BgSwitch1
            // to Btn_TSSwitch1 to Btn_PYSwitch1 to Btn_PDSwitch1 to Btn_TimeSwitch1 to Btn_Close.
            // Btn_TimeSwitch2 and Btn_Close have no branch, so pressing up on them does nothing.
            UpDownAction = delegate ()
            {
                if (raycom.name == "Btn_PYSwitch1")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_PDSwitch1"));
                }
                else if (raycom.name == "Btn_PYSwitch2")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_PDSwitch2"));
                }
                else if (raycom.name == "Btn_PDSwitch1")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_TimeSwitch1"));
                }
                else if (raycom.name == "Btn_PDSwitch2")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_TimeSwitch2"));
                }
                else if (raycom.name == "Btn_TSSwitch1")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_PYSwitch1"));
                }
                else if (raycom.name == "Btn_BgSwitch1")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_TSSwitch1"));
                }
                else if (raycom.name == "Btn_TimeSwitch1")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_Close"));
                }
                else if (raycom.name == "Btn_BgSwitch2")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_PYSwitch2"));
                }
                else if (raycom.name == "Btn_MsSwitch1")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_BgSwitch1"));
                }
                else if (raycom.name == "Btn_MsSwitch2")
                {
                    AddTVFarme();
                    ShowFarme(contentPane.GetChild("Btn_BgSwitch2"));
                }

            };
        }

        /// <summary>
        /// Parses the JSON from the last GetSetting request, copies four flags and the learn time
        /// into GlobalData, and mirrors each value onto its button group. In each group the
        /// matching button is selected and made untouchable, and the others are deselected. It runs
        /// when the panel is first shown and again after every upload.
        /// </summary>
        void Init()
        {
            var Setting = loader.GetString("GetSetting");
            GlobalData.PinYinSwitch = JsonMapper.ToObject(Setting)["Data"]["PinYin"].ValueAsBoolean();
            GlobalData.PinDuSwitch = JsonMapper.ToObject(Setting)["Data"]["PinDu"].ValueAsBoolean();
            GlobalData.IsPlayBackMusic = JsonMapper.ToObject(Setting)["Data"]["YingYue"].ValueAsBoolean();
            GlobalData.ISTangShi = JsonMapper.ToObject(Setting)["Data"]["IsTangShi"].ValueAsBoolean();
            // TimeManage 1 gives 20 and 2 gives 30; any other value, such as 0 or 3, falls through
            // to 999999.
            if (JsonMapper.ToObject(Setting)["Data"]["TimeManage"].ValueAsInt() == 1)
            {
                GlobalData.LearnTime = 20;
            }
            else if (JsonMapper.ToObject(Setting)["Data"]["TimeManage"].ValueAsInt() == 2)
            {
                GlobalData.LearnTime = 30;
            }
            else
            {
                GlobalData.LearnTime = 999999;
            }

            // Only DayGroup values 1 and 2 are handled; any other value leaves the three
            // GlobalData.DayGroup flags and both Btn_ZUSwitch buttons as they were. Both branches
            // set DayGroup3 to false.
            if (JsonMapper.ToObject(Setting)["Data"]["DayGroup"].ValueAsInt() == 1)
            {
                GlobalData.DayGroup1 = true;
                GlobalData.DayGroup2 = false;
                GlobalData.DayGroup3 = false;
                // Making the selected option untouchable stops a second click on it, so clicks can
                // only land on the other options of the group.
                contentPane.GetChild("Btn_ZUSwitch1").asButton.selected = true;
                contentPane.GetChild("Btn_ZUSwitch1").asButton.touchable = false;
                contentPane.GetChild("Btn_ZUSwitch2").asButton.selected = false;
            }
            else if (JsonMapper.ToObject(Setting)["Data"]["DayGroup"].ValueAsInt() == 2)
            {
                GlobalData.DayGroup1 = false;
                GlobalData.DayGroup2 = true;
                GlobalData.DayGroup3 = false;
                contentPane.GetChild("Btn_ZUSwitch2").asButton.selected = true;
                contentPane.GetChild("Btn_ZUSwitch2").asButton.touchable = false;
                contentPane.GetChild("Btn_ZUSwitch1").asButton.selected = false;
            }

            // The same TimeManage value drives the three time buttons, and any value other than 1
            // or 2 selects Btn_TimeSwitch3, matching the 999999 case above.
            if (JsonMapper.ToObject(Setting)["Data"]["TimeManage"].ValueAsInt() == 1)
            {
                contentPane.GetChild("Btn_TimeSwitch1").asButton.selected = true;
                contentPane.GetChild("Btn_TimeSwitch1").asButton.touchable = false;
                contentPane.GetChild("Btn_TimeSwitch2").asButton.selected = false;
                contentPane.GetChild("Btn_TimeSwitch3").asButton.selected = false;
            }
            else
              if (JsonMapper.ToObject(Setting)["Data"]["TimeManage"].ValueAsInt() == 2)
            {
                contentPane.GetChild("Btn_TimeSwitch2").asButton.selected = true;
                contentPane.GetChild("Btn_TimeSwitch2").asButton.touchable = false;
                contentPane.GetChild("Btn_TimeSwitch1").asButton.selected = false;
                contentPane.GetChild("Btn_TimeSwitch3").asButton.selected = false;
            }
            else
            {
                contentPane.GetChild("Btn_TimeSwitch3").asButton.selected = true;
                contentPane.GetChild("Btn_TimeSwitch3").asButton.touchable = false;
                contentPane.GetChild("Btn_TimeSwitch1").asButton.selected = false;
                contentPane.GetChild("Btn_TimeSwitch2").asButton.selected = false;
            }
            if (JsonMapper.ToObject(Setting)["Data"]["PinDu"].ValueAsBoolean())
            {
                contentPane.GetChild("Btn_PDSwitch1").asButton.selected = true;
                contentPane.GetChild("Btn_PDSwitch1").asButton.touchable = false;
                contentPane.GetChild("Btn_PDSwitch2").asButton.selected = false;
            }
            else
            {
                contentPane.GetChild("Btn_PDSwitch2").asButton.selected = true;
                contentPane.GetChild("Btn_PDSwitch2").asButton.touchable = false;
                contentPane.GetChild("Btn_PDSwitch1").asButton.selected = false;
            }
            if (JsonMapper.ToObject(Setting)["Data"]["PinYin"].ValueAsBoolean())
            {
                contentPane.GetChild("Btn_PYSwitch1").asButton.selected = true;
                contentPane.GetChild("Btn_PYSwitch1").asButton.touchable = false;
                contentPane.GetChild("Btn_PYSwitch2").asButton.selected = false;
            }
            else
            {
                contentPane.GetChild("Btn_PYSwitch2").asButton.selected = true;
                contentPane.GetChild("Btn_PYSwitch2").asButton.touchable = false;
                contentPane.GetChild("Btn_PYSwitch1").asButton.selected = false;
            }
            // DaoDu is read as an integer: only 1 selects Btn_TSSwitch1, and every other value
            // selects Btn_TSSwitch2. Unlike the flags above, it is not copied into GlobalData.
            if (JsonMapper.ToObject(Setting)["Data"]["DaoDu"].ValueAsInt() == 1)
            {
                contentPane.GetChild("Btn_TSSwitch1").asButton.selected = true;
                contentPane.GetChild("Btn_TSSwitch1").asButton.touchable = false;
                contentPane.GetChild("Btn_TSSwitch2").asButton.selected = false;
            }
            else
            {
                contentPane.GetChild("Btn_TSSwitch2").asButton.selected = true;
                contentPane.GetChild("Btn_TSSwitch2").asButton.touchable = false;
                contentPane.GetChild("Btn_TSSwitch1").asButton.selected = false;
            }
            // FuXi only drives the buttons; it is not copied into GlobalData.
            if (JsonMapper.ToObject(Setting)["Data"]["FuXi"].ValueAsBoolean())
            {
                contentPane.GetChild("Btn_FXSwitch1").asButton.selected = true;
                contentPane.GetChild("Btn_FXSwitch1").asButton.touchable = false;
                contentPane.GetChild("Btn_FXSwitch2").asButton.selected = false;
            }
            else
            {

                contentPane.GetChild("Btn_FXSwitch2").asButton.selected = true;
                contentPane.GetChild("Btn_FXSwitch2").asButton.touchable = false;
                contentPane.GetChild("Btn_FXSwitch1").asButton.selected = false;
            }
            if (JsonMapper.ToObject(Setting)["Data"]["YingYue"].ValueAsBoolean())
            {
                contentPane.GetChild("Btn_BgSwitch1").asButton.selected = true;
                contentPane.GetChild("Btn_BgSwitch1").asButton.touchable = false;
                contentPane.GetChild("Btn_BgSwitch2").asButton.selected = false;
            }
            else
            {
                contentPane.GetChild("Btn_BgSwitch2").asButton.selected = true;
                contentPane.GetChild("Btn_BgSwitch2").asButton.touchable = false;
                contentPane.GetChild("Btn_BgSwitch1").asButton.selected = false;
            }
            
            // The Ms group follows GlobalData.ISTangShi, which was set from IsTangShi at the top
            // of this method, instead of reading the JSON again.
            if (GlobalData.ISTangShi)
            {
                contentPane.GetChild("Btn_MsSwitch1").asButton.selected = true;
                contentPane.GetChild("Btn_MsSwitch1").asButton.touchable = false;
                contentPane.GetChild("Btn_MsSwitch2").asButton.selected = false;
            }
            else
            {
                contentPane.GetChild("Btn_MsSwitch2").asButton.selected = true;
                contentPane.GetChild("Btn_MsSwitch2").asButton.touchable = false;
                contentPane.GetChild("Btn_MsSwitch1").asButton.selected = false;

            }
        }

        /// <summary>
        /// Handles every button on the panel. A switch click updates its own group, then sends the
        /// whole selection to the server; Btn_Close only disposes the panel.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            // Stays -1 for any click outside the switch groups, and that is what keeps Btn_Close
            // and other buttons from sending an update.
            int Num = -1;
            // Cutting the last character off the name gives the group prefix, and that character
            // is the option number. For example, Btn_TimeSwitch3 gives Btn_TimeSwitch and Num 3,
            // so all three time buttons are cleared and made clickable, then button 3 is selected
            // and locked.
            if (name.Substring(0, name.Length - 1) == "Btn_ZUSwitch")
            {
                Num = int.Parse(name.Substring(name.Length - 1, 1));
                // The loop bound is the group size plus one: 3 for the two-option groups here, 4
                // for the three time buttons.
                for (int i = 1; i < 3; i++)
                {
                    contentPane.GetChild("Btn_ZUSwitch" + i).asButton.selected = false;
                    contentPane.GetChild("Btn_ZUSwitch" + i).asButton.touchable = true;
                }
                contentPane.GetChild("Btn_ZUSwitch" + Num).asButton.selected = true;
                contentPane.GetChild("Btn_ZUSwitch" + Num).asButton.touchable = false;
            }
            else if (name.Substring(0, name.Length - 1) == "Btn_TimeSwitch")
            {
                Num = int.Parse(name.Substring(name.Length - 1, 1));
                for (int i = 1; i < 4; i++)
                {
                    contentPane.GetChild("Btn_TimeSwitch" + i).asButton.selected = false;
                    contentPane.GetChild("Btn_TimeSwitch" + i).asButton.touchable = true;
                }
                contentPane.GetChild("Btn_TimeSwitch" + Num).asButton.selected = true;
                contentPane.GetChild("Btn_TimeSwitch" + Num).asButton.touchable = false;
            }
            else if (name.Substring(0, name.Length - 1) == "Btn_PDSwitch")
            {
                Num = int.Parse(name.Substring(name.Length - 1, 1));
                for (int i = 1; i < 3; i++)
                {
                    contentPane.GetChild("Btn_PDSwitch" + i).asButton.selected = false;
                    contentPane.GetChild("Btn_PDSwitch" + i).asButton.touchable = true;
                }
                contentPane.GetChild("Btn_PDSwitch" + Num).asButton.selected = true;
                contentPane.GetChild("Btn_PDSwitch" + Num).asButton.touchable = false;
            }
            else if (name.Substring(0, name.Length - 1) == "Btn_PYSwitch")
            {
                Num = int.Parse(name.Substring(name.Length - 1, 1));
                for (int i = 1; i < 3; i++)
                {
                    contentPane.GetChild("Btn_PYSwitch" + i).asButton.selected = false;
                    contentPane.GetChild("Btn_PYSwitch" + i).asButton.touchable = true;
                }
                contentPane.GetChild("Btn_PYSwitch" + Num).asButton.selected = true;
                contentPane.GetChild("Btn_PYSwitch" + Num).asButton.touchable = false;
            }
            else if (name.Substring(0, name.Length - 1) == "Btn_DDSWitch")
            {
                Num = int.Parse(name.Substring(name.Length - 1, 1));
                for (int i = 1; i < 3; i++)
                {
                    contentPane.GetChild("Btn_DDSWitch" + i).asButton.selected = false;
                    contentPane.GetChild("Btn_DDSWitch" + i).asButton.touchable = true;
                }
                contentPane.GetChild("Btn_DDSWitch" + Num).asButton.selected = true;
                contentPane.GetChild("Btn_DDSWitch" + Num).asButton.touchable = false;
            }
            else if (name.Substring(0, name.Length - 1) == "Btn_TSSwitch")
            {
                Num = int.Parse(name.Substring(name.Length - 1, 1));
                for (int i = 1; i < 3; i++)
                {
                    contentPane.GetChild("Btn_TSSwitch" + i).asButton.selected = false;
                    contentPane.GetChild("Btn_TSSwitch" + i).asButton.touchable = true;
                }
                contentPane.GetChild("Btn_TSSwitch" + Num).asButton.selected = true;
                contentPane.GetChild("Btn_TSSwitch" + Num).asButton.touchable = false;
            }
            else if (name.Substring(0, name.Length - 1) == "Btn_FXSwitch")
            {
                Num = int.Parse(name.Substring(name.Length - 1, 1));
                for (int i = 1; i < 3; i++)
                {
                    contentPane.GetChild("Btn_FXSwitch" + i).asButton.selected = false;
                    contentPane.GetChild("Btn_FXSwitch" + i).asButton.touchable = true;
                }
                contentPane.GetChild("Btn_FXSwitch" + Num).asButton.selected = true;
                contentPane.GetChild("Btn_FXSwitch" + Num).asButton.touchable = false;
            }
            else if (name.Substring(0, name.Length - 1) == "Btn_BgSwitch")
            {
                Num = int.Parse(name.Substring(name.Length - 1, 1));
                for (int i = 1; i < 3; i++)
                {
                    contentPane.GetChild("Btn_BgSwitch" + i).asButton.selected = false;
                    contentPane.GetChild("Btn_BgSwitch" + i).asButton.touchable = true;
                }
                contentPane.GetChild("Btn_BgSwitch" + Num).asButton.selected = true;
                contentPane.GetChild("Btn_BgSwitch" + Num).asButton.touchable = false;
            }
            else if (name.Substring(0, name.Length - 1) == "Btn_MsSwitch")
            {
                Num = int.Parse(name.Substring(name.Length - 1, 1));
                for (int i = 1; i < 3; i++)
                {
                    contentPane.GetChild("Btn_MsSwitch" + i).asButton.selected = false;
                    contentPane.GetChild("Btn_MsSwitch" + i).asButton.touchable = true;
                }
                contentPane.GetChild("Btn_MsSwitch" + Num).asButton.selected = true;
                contentPane.GetChild("Btn_MsSwitch" + Num).asButton.touchable = false;
            }

            // These locals are what UpdateSetting receives; each keeps its default unless a
            // selected button reaches its position below.
            int index = -1;
            int iswush = 0;
            int iszhongdian = 0;
            int gz = 0;
            bool ishuiyi = true;
            bool ishuangpin = true;
            bool isrijizufujia = true;
            int daodu = 0;
            int stindex = 0;
            bool yingyue = false;
            bool tangshi = true;
            bool gushi = true;
            if (Num != -1)
            {
                // Values are assigned by position, not by name: the n-th selected button in child
                // order fills the n-th slot. The panel's child order and exactly one selection per
                // group are therefore what put each value in its right field. For example, if the
                // first two selected buttons are Btn_ZUSwitch2 and Btn_TimeSwitch1, iswush becomes
                // 2 and gz becomes 1.
                for (int i = 0; i < contentPane.numChildren; i++)
                {
                    if (contentPane.GetChildAt(i).asButton != null && contentPane.GetChildAt(i).asButton.selected)
                    {
                        PlayClickSound();
                        Debug.Log(contentPane.GetChildAt(i).asButton.name);
                        // The option number is the last character of the button name, parsed as a
                        // single digit.
                        stindex = int.Parse(contentPane.GetChildAt(i).asButton.name.Substring(contentPane.GetChildAt(i).asButton.name.Length - 1, 1));
                        Debug.Log(stindex);
                        index++;
                        if (index == 0)
                        {
                            iswush = stindex;

                        }
                        else if (index == 1)
                        {
                            gz = stindex;
                        }
                        else if (index == 2)
                        {
                            // In the two-option groups, option 1 gives true and any other option
                            // gives false.
                            if (stindex == 1)
                            {
                                ishuiyi = true;
                            }
                            else
                            {
                                ishuiyi = false;
                            }
                        }
                        else if (index == 3)
                        {
                            if (stindex == 1)
                            {
                                ishuangpin = true;
                            }
                            else
                            {
                                ishuangpin = false;
                            }
                        }
                        else if (index == 4)
                        {
                            daodu = stindex;
                        }
                        else if (index == 5)
                        {
                            if (stindex == 1)
                            {
                                yingyue = true;
                            }
                            else
                            {
                                yingyue = false;
                            }
                        }
                        else if (index == 6)
                        {
                            if (stindex == 1)
                            {
                                tangshi = true;
                            }
                            else
                            {
                                tangshi = false;
                            }
                        }
                        else if (index == 7)
                        {
                            if (stindex == 1)
                            {
                                gushi = true;
                            }
                            else
                            {
                                gushi = false;
                            }
                        }
                    }
                }
                Debug.Log(yingyue);
                Debug.Log(tangshi);
                // Sends the collected values; if the load succeeds, UpLoadSettingDone refreshes
                // the local copy, and if it fails the panel is disposed.
                XmlCommand.UpdateSetting(iswush, iszhongdian, gz, ishuiyi, ishuangpin, isrijizufujia, daodu, yingyue, tangshi, gushi, loader);
                loader.StartLoad(UpLoadSettingDone, delegate ()
                {
                    Dispose();
                });
            }
            // Checked after the update block, which Btn_Close never enters because its Num stays
            // -1.
            if (name == "Btn_Close")
            {
                Dispose();
            }
        }

        /// <summary>
        /// Runs after a successful upload. It prints the server reply, queues LearnWords and a
        /// fresh GetSetting, and on success reruns Init so GlobalData and the buttons match the
        /// newly fetched setting; a failure disposes the panel.
        /// </summary>
        private void UpLoadSettingDone()
        {
            print(loader.GetString("UpdateSetting"));
            XmlCommand.LearnWords(loader);
            XmlCommand.GetSetting(loader);
            loader.StartLoad(Init, delegate ()
            {
                Dispose();
            }, false, true);
        }
        public override void Update()
        {
            base.Update();
        }
        /// <summary>
        /// Hands control back to the views behind this panel. MainUI gets ChangeState(false), and
        /// SettingView gets its focus frames back and is made visible again.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            GlobalData.Instance.GetComponent<MainUI>().ChangeState(false);
            GlobalData.Instance.gameObject.GetComponent<SettingView>().ShowAllFarme();
            GlobalData.Instance.gameObject.GetComponent<SettingView>().contentPane.visible = true;
        }


    }
}
