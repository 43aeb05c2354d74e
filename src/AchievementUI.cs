/*
 * Builds and runs an achievements screen with FairyGUI: it loads a sound, the UI package and the
 * achievement data JSON, fills a list with one item per achievement, and opens a detail popup when
 * an item is clicked. Start queues the assets on the shared loader and calls ShowUI once loading
 * finishes. ShowUI fills the list and then starts AddTVFarme, which sets the directional key
 * handlers that move a focus index over the list. OnClick reads the achievement's position back
 * from the item name that ShowUI set and loads per-achievement audio and pictures. OnDestroy hands
 * control back to MainUI.
 */
using UnityEngine;
using System;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using System.Text.RegularExpressions;

namespace dorronor
{
public class AchievementUI : FGUI
{
    /// <summary>
    /// The achievements list. It is filled in ShowUI and then walked by index in AddTVFarme and in
    /// the key handlers.
    /// </summary>
    GList List_Achieve;

    /// <summary>
    /// Parsed achievement data. Its "Data" array is indexed by list position in ShowUI and by Id
    /// minus one in OnClick.
    /// </summary>
    JsonData jd;

    /// <summary>
    /// Queues the click sound and the data request, then loads the UI package. On the web the
    /// package comes as an asset bundle from the server; elsewhere it is added locally. If loading
    /// fails, the screen disposes itself.
    /// </summary>
    public void Start ()
    {
        loader.AddList (LoadFileType.Audio, GlobalData.LibRemote + "mp3/cj.mp3", "", false, "", "");
        XmlCommand.MyJiangZhang (loader);
        if (IsWeb) {
            loader.AddList (LoadFileType.AssetBundles, GlobalData.WebServer + "achievementui.unity3d", "", false, "", "");
            loader.StartLoad (() => {
                AddGuiResByStream (loader.GetAssetBundle (GlobalData.WebServer + "achievementui.unity3d", false));
                ShowUI ();
            }, () => {
                Dispose (false);
            }, true, false);
        } else {
            AddGuiResByLocal ("achievementui");
            loader.StartLoad (ShowUI, () => {
                Dispose (false);
            }, true, false);
        }
    }

    void ShowUI ()
    {
        AddGuiToScreen ("AchievementUI", "AchievementUI");
        AudioManager.PlayAudioEffectA (loader.GetAudio (GlobalData.LibRemote + "mp3/cj.mp3", false));
        contentPane.GetChild ("Btn_Return").onClick.Add (OnClick);
        // The loader returns this string under the key "MyJiangZhang", which is the entry queued
        // by XmlCommand.MyJiangZhang in Start. The JSON is expected to have a "Data" array whose
        // entries carry IsGet, Name, GetTime, Id, BeiZhu and Message.
        jd = JsonMapper.ToObject (loader.GetString ("MyJiangZhang", true));
        List_Achieve = contentPane.GetChild ("List_Achieve").asList;
        // Returning old items to the pool first means calling ShowUI again rebuilds the list
        // instead of appending duplicates.
        List_Achieve.RemoveChildrenToPool ();
        for (int i = 0; i < jd ["Data"].ValueAsArray ().Count; i++) {
            GComponent item = List_Achieve.AddItemFromPool ().asCom;
            // Controller c1 switches the item's look. Index 1 is used for an unearned entry, which
            // shows only its name. Index 0 is used for an earned entry, which shows the time it
            // was earned and its small picture.
            if (!jd ["Data"].ValueAsArray () [i] ["IsGet"].ValueAsBoolean ()) {
                item.GetController ("c1").SetSelectedIndex (1);
                item.GetChild ("Text_Name").asTextField.text = jd ["Data"].ValueAsArray () [i] ["Name"].ValueAsString ();
            } else {
                item.GetController ("c1").SetSelectedIndex (0);
                item.GetChild ("Text_AddTime").asTextField.text = jd ["Data"].ValueAsArray () [i] ["GetTime"].ValueAsString ();
                if (IsWeb) {
                    (item.GetChild ("Loader_Img").asLoader as MyGLoader).AddUrl (GlobalData.LibRemote + "chengjiu/pic/" + jd ["Data"].ValueAsArray () [i] ["Id"].ToString () + "_2.png", false);
                } else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
                    (item.GetChild ("Loader_Img").asLoader as MyGLoader).AddUrl (Application.streamingAssetsPath + "/chengjiu/pic/" + jd ["Data"].ValueAsArray () [i] ["Id"] + "_2.png", false);
                } else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer) {
                    (item.GetChild ("Loader_Img").asLoader as MyGLoader).AddUrl ("file://" + Application.streamingAssetsPath + "/chengjiu/pic/" + jd ["Data"].ValueAsArray () [i] ["Id"] + "_2.png", false);
                }
            }
            // OnClick parses the digits back out of this name, so the "JZ" prefix followed by the
            // numeric Id must stay in this form.
            item.name = "JZ" + jd ["Data"].ValueAsArray () [i] ["Id"];
            item.onClick.Add (OnClick);
        }
        // Frame setup runs as a coroutine so it can wait for the end of the frame, after the newly
        // added items exist.
        StartCoroutine (AddTVFarme ());
    }

    /// <summary>
    /// Index of the focused list item. It is clamped to 0..numChildren-1 by the key handlers and
    /// reused after the detail popup closes.
    /// </summary>
    private int num;

    /// <summary>
    /// Registers the frames for every list item and for the return button, highlights the item at
    /// num, and installs the four key handlers. Each handler acts only while the focused object
    /// (raycom) is a child of the list.
    /// </summary>
    IEnumerator AddTVFarme ()
    {
        yield return new WaitForEndOfFrame ();
        for (int a = 0; a < List_Achieve.numChildren; a++) {
            AddFarme (List_Achieve.GetChildAt (a), true, -30f, -40f);
        }
        AddFarme (contentPane.GetChild ("Btn_Return"), false, 0f, -90f);
        ShowFarme (List_Achieve.GetChildAt (num));
        // Moves focus one item forward, stopping at the last item. After scrolling, every frame is
        // registered again with the scroll position subtracted from its vertical offset, so the
        // offsets follow the scrolled list.
        RightDownAction = delegate {
            if (raycom.parent == List_Achieve) {
                num++;
                if (num >= List_Achieve.numChildren) {
                    num = List_Achieve.numChildren - 1;
                }
                List_Achieve.ScrollToView (num, true);
                RemoveAllFarme ();
                for (int i = 0; i < List_Achieve.numChildren; i++) {
                    AddFarme (List_Achieve.GetChildAt (i), true, -30f, -List_Achieve.scrollPane.posY - 40f);
                }
                AddFarme (contentPane.GetChild ("Btn_Return"), false, 0f, -90f);
                ShowFarme (List_Achieve.GetChildAt (num).asCom);
            }
        };
        LeftDownAction = delegate {
            if (raycom.parent == List_Achieve) {
                num--;
                if (num <= 0) {
                    num = 0;
                }
                List_Achieve.ScrollToView (num, true);
                RemoveAllFarme ();
                for (int i = 0; i < List_Achieve.numChildren; i++) {
                    AddFarme (List_Achieve.GetChildAt (i), true, -30f, -List_Achieve.scrollPane.posY - 40f);
                }
                AddFarme (contentPane.GetChild ("Btn_Return"), false, 0f, -90f);
                ShowFarme (List_Achieve.GetChildAt (num).asCom);
            } else {
                // When focus is outside the list, for example on the return button, num goes back
                // to 0 and the frames are rebuilt with the unscrolled offset. No item is
                // highlighted.
                num = 0;
                RemoveAllFarme ();
                for (int v = 0; v < List_Achieve.numChildren; v++) {
                    AddFarme (List_Achieve.GetChildAt (v), true, -30f, -40f);
                }
                AddFarme (contentPane.GetChild ("Btn_Return"), false, 0f, -90f);
            }
        };
        // Jumps five items forward and clamps the result. For example, with 7 items and num 3, num
        // becomes 8 and is clamped to 6.
        DownDownAction = delegate {
            if (raycom.parent == List_Achieve) {
                num += 5;
                if (num >= List_Achieve.numChildren) {
                    num = List_Achieve.numChildren - 1;
                }
                List_Achieve.ScrollToView (num, true);
                RemoveAllFarme ();
                for (int i = 0; i < List_Achieve.numChildren; i++) {
                    AddFarme (List_Achieve.GetChildAt (i), true, -30f, -List_Achieve.scrollPane.posY - 40f);
                }
                AddFarme (contentPane.GetChild ("Btn_Return"), false, 0f, -90f);
                ShowFarme (List_Achieve.GetChildAt (num).asCom);
            } else {
                num = 0;
                RemoveAllFarme ();
                for (int v = 0; v < List_Achieve.numChildren; v++) {
                    AddFarme (List_Achieve.GetChildAt (v), true, -30f, -40f);
                }
                AddFarme (contentPane.GetChild ("Btn_Return"), false, 0f, -90f);
            }
        };
        // With num below 5, pressing up moves the highlight to the return button and leaves num
        // unchanged. Otherwise num moves back five, so 7 becomes 2.
        UpDownAction = delegate {
            if (raycom.parent == List_Achieve) {
                if (num < 5) {
                    ShowFarme (contentPane.GetChild ("Btn_Return"));
                } else {
                    num -= 5;
                    if (num <= 0) {
                        num = 0;
                    }
                    List_Achieve.ScrollToView (num, true);
                    RemoveAllFarme ();
                    for (int i = 0; i < List_Achieve.numChildren; i++) {
                        AddFarme (List_Achieve.GetChildAt (i), true, -30f, -List_Achieve.scrollPane.posY - 40f);
                    }
                    AddFarme (contentPane.GetChild ("Btn_Return"), false, 0f, -90f);
                    ShowFarme (List_Achieve.GetChildAt (num).asCom);
                }
            }
        };
    }

    public override void Update ()
    {
        base.Update ();
    }

    /// <summary>
    /// Handles both the list items and the return button, telling them apart by the sender's name,
    /// which must be at least two characters long for the prefix test.
    /// </summary>
    void OnClick (EventContext e)
    {
        string name = (e.sender as GObject).name;
        Debug.Log (name);
        if (name.Substring (0, 2) == "JZ") {
            PlayClickSound ();
            // Everything except digits and dots is stripped, so "JZ12" gives 12. The result is
            // used as array position index-1, which assumes the entry with Id n is stored at
            // position n-1.
            int index = int.Parse (Regex.Replace (name, "[^0-9.]+", ""));
            GComponent AchieveOpen = UIPackage.CreateObject ("AchievementUI", "AchieveOpen").asCom;
            AchieveOpen.width = contentPane.width;
            AchieveOpen.height = contentPane.height;
            contentPane.AddChild (AchieveOpen);
            AchieveOpen.GetChild ("Text_GetCondition").asTextField.text = "";
            AchieveOpen.GetChild ("Text_Introduce").asTextField.text = "";
            AchieveOpen.GetChild ("Img_Suo").visible = false;
            // An unearned achievement plays its _1.mp3 and shows the BeiZhu text. An earned one
            // plays its _2.mp3 and shows Message along with the _1.png picture.
            if (!jd ["Data"].ValueAsArray () [index - 1] ["IsGet"].ValueAsBoolean ()) {
                if (IsWeb) {
                    loader.AddList (LoadFileType.Audio, GlobalData.LibRemote + "chengjiu/mp3/" + index + "_1.mp3", "chengjiu/mp3/" + index + "_1.mp3", false, "", "");
                } else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
                    loader.AddList (LoadFileType.Audio, Application.streamingAssetsPath + "/chengjiu/mp3/" + index + "_1.mp3", "chengjiu/mp3/" + index + "_1.mp3", false, "", "");
                } else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer) {
                    loader.AddList (LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/chengjiu/mp3/" + index + "_1.mp3", "chengjiu/mp3/" + index + "_1.mp3", false, "", "");
                }
                // Each asset is queued under a short key and read back with that same key in the
                // completion callback. AudioManagerDispose clears any earlier effect-B queue, so
                // AddAudioEffectBAudio does not throw on a clip that is already queued.
                loader.StartLoad (() => {
                    AudioManager.AudioManagerDispose ();
                    AudioManager.AddAudioEffectBAudio (loader.GetAudio ("chengjiu/mp3/" + index + "_1.mp3", false), 0);
                    AudioManager.Play_AudioEffectBDic ();
                    AchieveOpen.GetChild ("Text_GetCondition").asTextField.text = jd ["Data"].ValueAsArray () [index - 1] ["BeiZhu"].ValueAsString ();
                }, null, false, true);
                AchieveOpen.GetController ("c1").SetSelectedIndex (1);
            } else {
                PlayClickSound ();
                if (IsWeb) {
                    // The picture path uses the entry's Id field, while the audio path uses the
                    // parsed index. Both refer to the same achievement only while Id and index
                    // match.
                    loader.AddList (LoadFileType.Images, GlobalData.LibRemote + "chengjiu/pic/" + jd ["Data"].ValueAsArray () [index - 1] ["Id"].ToString () + "_1.png", "chengjiu/pic/" + jd ["Data"].ValueAsArray () [index - 1] ["Id"].ToString () + "_1.png", false, "", "");
                    loader.AddList (LoadFileType.Audio, GlobalData.LibRemote + "chengjiu/mp3/" + index + "_2.mp3", "chengjiu/mp3/" + index + "_2.mp3", false, "", "");
                } else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
                    loader.AddList (LoadFileType.Images, Application.streamingAssetsPath + "/chengjiu/pic/" + jd ["Data"].ValueAsArray () [index - 1] ["Id"] + "_1.png", "chengjiu/pic/" + jd ["Data"].ValueAsArray () [index - 1] ["Id"] + "_1.png", false, "", "");
                    loader.AddList (LoadFileType.Audio, Application.streamingAssetsPath + "/chengjiu/mp3/" + index + "_2.mp3", "chengjiu/mp3/" + index + "_2.mp3", false, "", "");
                } else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer) {
                    loader.AddList (LoadFileType.Images, "file://" + Application.streamingAssetsPath + "/chengjiu/pic/" + jd ["Data"].ValueAsArray () [index - 1] ["Id"] + "_1.png", "chengjiu/pic/" + jd ["Data"].ValueAsArray () [index - 1] ["Id"] + "_1.png", false, "", "");
                    loader.AddList (LoadFileType.Audio, "file://" + Application.streamingAssetsPath + "/chengjiu/mp3/" + index + "_2.mp3", "chengjiu/mp3/" + index + "_2.mp3", false, "", "");
                }
                loader.StartLoad (() => {
                    AudioManager.AudioManagerDispose ();
                    AudioManager.AddAudioEffectBAudio (loader.GetAudio ("chengjiu/mp3/" + index + "_2.mp3", false), 0);
                    AudioManager.Play_AudioEffectBDic ();
                    AchieveOpen.GetController ("c1").SetSelectedIndex (0);
                    AchieveOpen.GetChild ("Text_Introduce").asTextField.text = jd ["Data"].ValueAsArray () [index - 1] ["Message"].ValueAsString ();
                    (AchieveOpen.GetChild ("Loader_Img").asLoader as MyGLoader).texture = new NTexture (loader.GetTextureData ("chengjiu/pic/" + jd ["Data"].ValueAsArray () [index - 1] ["Id"] + "_1.png", false));
                }, null, false, true);
            }
            // Closing the popup disposes it and its image loader, stops all audio, and reruns
            // AddTVFarme so the list frames and the key handlers are rebuilt from the current num.
            AchieveOpen.GetChild ("Btn_Close").onClick.Add (delegate () {
                RemoveAllFarme ();
                AchieveOpen.GetChild ("Loader_Img").asLoader.Dispose ();
                AchieveOpen.Dispose ();
                AudioManager.AudioManagerDispose ();
                PlayExitSound ();
                StartCoroutine (AddTVFarme ());
            });
            // On TV, only the close button gets a frame while the popup is open.
            if (IsTv) {
                RemoveAllFarme ();
                AddFarme (AchieveOpen.GetChild ("Btn_Close"), false, 0f, 0f);
            }
        } else if (name == "Btn_Return") {
            Dispose (true);
        }
    }

    /// <summary>
    /// Restores the main screen: it restarts its background music, brings back its frames and makes
    /// its content visible again.
    /// </summary>
    public override void OnDestroy ()
    {
        base.OnDestroy ();
        GlobalData.Instance.GetComponent<MainUI> ().PlayBackGround ();
        GlobalData.Instance.GetComponent<MainUI> ().ShowAllFarme ();
        GlobalData.Instance.GetComponent<MainUI> ().contentPane.visible = true;
    }
}
}
