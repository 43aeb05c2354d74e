/*
 * Shows the badges of the user in userid. Start queues the badge query and an intro sound on the
 * shared loader, adds the UI package from a web asset bundle or from local resources, and calls
 * ShowUI once loading finishes. ShowUI parses the reply into jd and builds one list item per
 * badge, naming each "JZ" plus its Id so OnClick can find the entry again. OnClick opens a detail
 * popup that loads that badge's picture and sound on demand. On TV, AddTVFarme adds focus frames
 * and arrow actions that track the focused badge in num.
 */
using FairyGUI;
using LitJson;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;


namespace dorronor
{
    public class OtherAchievementUI : FGUI
    {

        GList List_Achieve;
        /// <summary>
        /// The parsed badge reply. ShowUI and OnClick both read its Data array, so it is set before
        /// any badge item exists.
        /// </summary>
        JsonData jd;

        /// <summary>
        /// The user whose badges are requested. It must be assigned before Start runs, because
        /// Start passes it to the query.
        /// </summary>
        public string userid;

        /// <summary>
        /// Index of the badge the TV frame sits on. It starts at 0, and only the up and down
        /// actions clamp it, to the range 0 to 27.
        /// </summary>
        int num;

        public void Start()
        {
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/cj.mp3");
            // The badge query goes onto the same loader before StartLoad, so its reply is ready
            // under the "GetUserJiangZhang" key when ShowUI runs.
            XmlCommand.GetUserJiangZhang(userid, loader);
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "otherachievementui.unity3d");
                // If loading fails, the view disposes itself instead of showing a half-built
                // screen.
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "otherachievementui.unity3d"));
                    ShowUI();
                }, () => { Dispose(false); }, true, false);
            }
            else
            {
                AddGuiResByLocal("otherachievementui");
                loader.StartLoad(ShowUI, () => { Dispose(false); }, true, false);
            }
        }

        private void ShowUI()
        {
            AddGuiToScreen("OtherAchievementUI", "OtherAchievementUI");
            AudioManager.PlayAudioEffectA(loader.GetAudio(GlobalData.LibRemote + "mp3/cj.mp3"));
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            jd = JsonMapper.ToObject(loader.GetString("GetUserJiangZhang", true));
            List_Achieve = contentPane.GetChild("List_Achieve").asList;
            // Items go back to the pool first, so the list holds only the badges of this reply.
            List_Achieve.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"].ValueAsArray().Count; i++)
            {
                GComponent commonItem = List_Achieve.AddItemFromPool().asCom;
                // A badge not yet earned switches controller c1 to page 1 and shows only its name.
                // An earned badge uses page 0 and shows its earn time and its "_2.png" picture.
                if (jd["Data"].ValueAsArray()[i]["IsGet"].ValueAsBoolean() == false)
                {

                    commonItem.GetController("c1").SetSelectedIndex(1);
                    commonItem.GetChild("Text_Name").asTextField.text = jd["Data"].ValueAsArray()[i]["Name"].ValueAsString();
                }

                else
                {
                    commonItem.GetController("c1").SetSelectedIndex(0);
                    commonItem.GetChild("Text_AddTime").asTextField.text = jd["Data"].ValueAsArray()[i]["GetTime"].ValueAsString();
                    (commonItem.GetChild("Loader_Img").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "chengjiu/pic/" + jd["Data"].ValueAsArray()[i]["Id"] + "_2.png", false);
                }
                // OnClick reads the Id back from this name. For example, Id 7 gives "JZ7".
                commonItem.name = "JZ" + jd["Data"].ValueAsArray()[i]["Id"];
                commonItem.onClick.Add(OnClick);
            }

            if (IsTv)
            {
                // The frames are added 0.1 s later through Invoke, which finds AddTVFarme by its
                // name string, so that method must keep its name.
                Invoke("AddTVFarme", 0.1f); 
            }

        }


        /// <summary>
        /// Frames every badge plus the return button, and installs the four arrow actions. It is
        /// also called again when a detail popup closes, which reinstalls the same actions.
        /// </summary>
        void AddTVFarme()
        {
            for (int i = 0; i < List_Achieve.numChildren; i++)
            {
                AddFarme(List_Achieve.GetChildAt(i), true, 35);
            }
            // Right and left only count the badge the frame moves to, so up and down can step a
            // row of five from it.
            RightDownAction = () =>
            {
                if (raycom.parent == List_Achieve)
                {
                    num++;
                }
            };
            LeftDownAction = () =>
            {
                if (raycom.parent == List_Achieve)
                {
                    num--;
                }
            };
            // Up moves one row of five back and clamps at the first badge. For example, num 3
            // becomes -2 and then 0. The list then scrolls to that badge and every frame is
            // rebuilt.
            UpDownAction = () =>
            {
                num = num - 5;
                if (num <= 0)
                {
                    num = 0;
                }
                Debug.Log("num:" + num);
                List_Achieve.ScrollToView(num, true);
                RemoveAllFarme();
                for (int i = 0; i < List_Achieve.numChildren; i++)
                {
                    // The negative scroll offset is passed so each rebuilt frame lines up with the
                    // item's scrolled position rather than its unscrolled one.
                    AddFarme(List_Achieve.GetChildAt(i), true, 35, -List_Achieve.scrollPane.posY);
                }


                AddFarme(contentPane.GetChild("Btn_Return"), true);
                ShowFarme(List_Achieve.GetChildAt(num));
            };
            DownDownAction = () =>
            {
                // Down moves one row forward and caps at 27. For example, num 24 becomes 29 and
                // then 27.
                num = num + 5;
                if (num >= 27)
                {
                    num = 27;
                }
                List_Achieve.ScrollToView(num, true);
                RemoveAllFarme();

                for (int i = 0; i < List_Achieve.numChildren; i++)
                {
                    AddFarme(List_Achieve.GetChildAt(i), true, 35, -List_Achieve.scrollPane.posY);
                }

                AddFarme(contentPane.GetChild("Btn_Return"), true);
                ShowFarme(List_Achieve.GetChildAt(num));
            };
            AddFarme(contentPane.GetChild("Btn_Return"), true);
        }

        public override void Update()
        {
            base.Update();
        }



        void OnClick(EventContext e)
        {
            string btnName = (e.sender as GObject).name;
            Debug.Log(btnName);
            if (btnName.Substring(0, 2) == "JZ")
            {
                PlayClickSound();
                // Every character that is not a digit or a dot is stripped to get the Id. For
                // example, "JZ12" gives 12.
                int id = int.Parse(Regex.Replace(btnName, @"[^0-9.]+", ""));
                GComponent AchieveOpen = UIPackage.CreateObject("Public", "AchieveOpen").asCom;
                AchieveOpen.width = contentPane.width;
                AchieveOpen.height = contentPane.height;
                contentPane.AddChild(AchieveOpen);
                AchieveOpen.GetChild("Text_GetCondition").asTextField.text = "";
                AchieveOpen.GetChild("Text_Introduce").asTextField.text = "";
                AchieveOpen.GetChild("Img_Suo").visible = false;
                // The entry is taken at position id - 1, so this lookup relies on badge Ids
                // running 1, 2, 3 and so on in the same order as the Data array.
                if (jd["Data"].ValueAsArray()[id - 1]["IsGet"].ValueAsBoolean() == false)
                {
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "chengjiu/mp3/" + id + "_1.mp3");
                    loader.StartLoad(() =>
                    {
                        // Any audio already playing is stopped before the badge's own clip is
                        // queued and played.
                        AudioManager.AudioManagerDispose();
                        AudioManager.AddAudioEffectBAudio(loader.GetAudio(GlobalData.LibRemote + "chengjiu/mp3/" + id + "_1.mp3"));
                        AudioManager.Play_AudioEffectBDic();
                        AchieveOpen.GetChild("Text_GetCondition").asTextField.text = jd["Data"].ValueAsArray()[id - 1]["BeiZhu"].ValueAsString();
                    }, () =>
                    {
                        Dispose(false);
                    }, false);
                    // The locked page is chosen at once. Only the condition text waits for the
                    // clip to load.
                    AchieveOpen.GetController("c1").SetSelectedIndex(1);
                }
                else
                {
                    PlayClickSound();
                    // For an earned badge, the large "_1.png" picture and the "_2.mp3" clip are
                    // fetched together. The popup switches to page 0 only after both arrive.
                    loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "chengjiu/pic/" + jd["Data"].ValueAsArray()[id - 1]["Id"] + "_1.png");
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "chengjiu/mp3/" + id + "_2.mp3");
                    loader.StartLoad(() =>
                    {
                        AudioManager.AudioManagerDispose();
                        AudioManager.AddAudioEffectBAudio(loader.GetAudio(GlobalData.LibRemote + "chengjiu/mp3/" + id + "_2.mp3"));
                        AudioManager.Play_AudioEffectBDic();
                        AchieveOpen.GetController("c1").SetSelectedIndex(0);
                        AchieveOpen.GetChild("Text_Introduce").asTextField.text = jd["Data"].ValueAsArray()[id - 1]["Message"].ValueAsString();
                        (AchieveOpen.GetChild("Loader_Img").asLoader as MyGLoader).texture = new NTexture(loader.GetTextureData(GlobalData.LibRemote + "chengjiu/pic/" + jd["Data"].ValueAsArray()[id - 1]["Id"] + "_1.png"));
                    }, () =>
                    {
                        Dispose(false);
                    }, false);
                }

                // Closing the popup frees its image loader and the popup, stops the badge audio,
                // and rebuilds the list's TV frames that were cleared when it opened.
                AchieveOpen.GetChild("Btn_Close").onClick.Add(() =>
                {
                    PlayExitSound();
                    RemoveAllFarme();
                    (AchieveOpen.GetChild("Loader_Img").asLoader as MyGLoader).Dispose();
                    AchieveOpen.Dispose();
                    AudioManager.AudioManagerDispose();
                    AddTVFarme();
                });
                if (IsTv)
                {
                    // While the popup is open on TV, its close button is the only framed control.
                    RemoveAllFarme();
                    AddFarme(AchieveOpen.GetChild("Btn_Close"));
                }
            }
            else
            {
                switch (btnName)
                {
                    case "Btn_Return":
                        {
                            Dispose(false);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Once this view is gone, the player state panel becomes visible again and gets its frames
        /// back.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>().ShowAllFarme();
            GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>().contentPane.visible = true;

        }
    }
}
