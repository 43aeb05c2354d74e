/*
 * Shows the five chapters of story StoryIndex from the static jd, each with a chapter picture, and
 * opens a StoryPlayUI for a tapped chapter. Once GlobalData.ZiAllLearnDone is set, every chapter
 * is open; otherwise only chapters within the learning progress respond to taps. Start loads the
 * intro and full-story clips and the UI package before ShowUI runs. OnDestroy returns to
 * StoryListUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using LitJson;

namespace dorronor
{
    public class StoryUI : FGUI
    {
        /// <summary>
        /// Story data, which must be set before this component starts; ShowUI reads StoryName,
        /// StoryChapters1 to StoryChapters5 and StoryDetail.
        /// </summary>
        public static JsonData jd;
        /// <summary>
        /// 1-based story number; it selects the clip and picture paths and offsets the unlock
        /// count.
        /// </summary>
        public static int StoryIndex = 1;

        FairyGUI.GList List_Story;
        public void Start()
        {

            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "gushi/mp3/" + StoryIndex + ".mp3");
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "gushi/mp3/" + StoryIndex + "all.mp3");
            if (IsWeb)
            {
                
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "storyui.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "storyui.unity3d"));
                   
                    ShowUI();
                }, () =>
                {
                    Dispose(false);
                });
            }
            else
            {
      

                // Locally the package is added inside the load callback, once the queued audio has
                // arrived.
                loader.StartLoad(() => {
                    AddGuiResByLocal("storyui");

                    ShowUI();
                }, ()=> { Dispose(false); });
            }
        }
        private void ShowUI()
        {
        
            AddGuiToScreen("StoryUI", "StoryUI");
            AudioManager.PlayAudioEffectA(loader.GetAudio(GlobalData.LibRemote + "gushi/mp3/" + StoryIndex + ".mp3"));

            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Play").onClick.Add(OnClick);
            contentPane.GetChild("Text_MyWork").asTextField.text = "" + jd["StoryName"];
            List_Story = contentPane.GetChild("List_Story").asList;
            List_Story.RemoveChildrenToPool();
            if (GlobalData.ZiAllLearnDone)
            {
                for (int i = 0; i < 5; i++)
                {
                    FairyGUI.GComponent com = List_Story.AddItemFromPool().asCom;
                    com.GetChild("Text_StoryName").asTextField.text = (i + 1) + "、" + jd["StoryChapters" + (i + 1)];

                    Debug.Log(contentPane.GetChild("Text_Type").asTextField.text);
                    // Text_Type gets the text before the first $, and Text_Tip the second line of
                    // StoryDetail. StoryDetail must contain a newline, or indexing [1] throws.
                    contentPane.GetChild("Text_Type").asTextField.text = jd["StoryDetail"].ValueAsString().Split('$')[0];
                    contentPane.GetChild("Text_Tip").asTextField.text = jd["StoryDetail"].ValueAsString().Split('\n')[1];
                    (com.GetChild("Loader_Com").asCom.GetChild("Loader_Story").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "gushi/pic/" + StoryIndex + "_" + (i + 1) + ".png");


                    com.GetChild("Group_Mask").visible = false;
                    com.onClick.Add(OnClick);
                    // OnClick splits this name: Story3_2 yields 3_2 for StoryPlayUI.
                    com.name = "Story" + StoryIndex + "_" + (i + 1);
                }
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    FairyGUI.GComponent com = List_Story.AddItemFromPool().asCom;
                    com.GetChild("Text_StoryName").asTextField.text = (i + 1) + "、" + jd["StoryChapters" + (i + 1)];

                    Debug.Log(contentPane.GetChild("Text_Type").asTextField.text);
                    contentPane.GetChild("Text_Type").asTextField.text = jd["StoryDetail"].ValueAsString().Split('$')[0];
                    contentPane.GetChild("Text_Tip").asTextField.text = jd["StoryDetail"].ValueAsString().Split('\n')[1];
                    (com.GetChild("Loader_Com").asCom.GetChild("Loader_Story").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "gushi/pic/" + StoryIndex + "_" + (i + 1) + ".png");

                    // Chapter i (0-based) opens when LearnZuId minus five for each earlier story
                    // is greater than i. For example, StoryIndex 2 and LearnZuId 7 give 7 - 5 = 2,
                    // which opens chapters 1 and 2. Locked items show the mask and get no click
                    // handler.
                    if (GlobalData.LearnZuId - (StoryIndex - 1) * 5 > i)
                    {
                        com.GetChild("Group_Mask").visible = false;
                        com.onClick.Add(OnClick);
                    }
                    else
                    {
                        com.GetChild("Group_Mask").visible = true;
                    }
                    com.name = "Story" + StoryIndex + "_" + (i + 1);
                }
            }
            // Frames are attached a frame later, once the list has laid out its five items.
            StartCoroutine(AddFarmeInvoke());
        }
        IEnumerator AddFarmeInvoke()
        {
            yield return new WaitForEndOfFrame();
            // Relies on exactly five items, which both branches of ShowUI add.
            AddFarme(List_Story.GetChildAt(0), true, 0, 0);
            AddFarme(List_Story.GetChildAt(1), true, 0, 0);
            AddFarme(List_Story.GetChildAt(2), true, 0, 0);
            AddFarme(List_Story.GetChildAt(3), true, 0, 0);
            AddFarme(List_Story.GetChildAt(4), true, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Play"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
        }
  
        private void OnClick(FairyGUI.EventContext e)
        {

            string temp = (e.sender as FairyGUI.GObject).name;
            Debug.Log(temp);
            if (temp.Substring(0, 5) == "Story")
            {
                // Drops the five-character Story prefix, so Story3_2 becomes 3_2, the key
                // StoryPlayUI uses for its asset names.
                string tempstr = temp.Remove(0, 5);
                AudioManager._AudioSource_AudioEffectA.clip = loader.GetAudio(GlobalData.LibRemote + "gushi/mp3/" + StoryIndex + "all.mp3");
                AudioManager.AudioManagerDispose();
                PlayClickSound();
                // On TV this screen is hidden while a chapter plays; StoryPlayUI.OnDestroy shows
                // it again.
                if (IsTv)
                {
                    HideAllFarme();
                    contentPane.visible = false;
                }
                // tempstr is assigned right after AddComponent, before the new component's Start
                // reads it.
                GlobalData.Instance.gameObject.AddComponent<StoryPlayUI>().tempstr = tempstr;
                return;
            }
            else if (temp == "Btn_Return")
            {
                Dispose(false);
            }
            else if (temp == "Btn_Play")
            {
                AudioManager.AudioManagerDispose();
                // Btn_Play restarts the full-story clip on channel A.
                AudioManager.PlayAudioEffectA(loader.GetAudio(GlobalData.LibRemote + "gushi/mp3/" + StoryIndex + "all.mp3"));
            }


        }


        public override void Update()
        {
            base.Update();

        }
        public override void OnDestroy()
        {
            base.OnDestroy();
   

            // StoryListUI must be on GlobalData.Instance; its pane and frames are restored when
            // this screen closes.
            GlobalData.Instance.GetComponent<StoryListUI>().contentPane.visible = true;
            GlobalData.Instance.GetComponent<StoryListUI>().ShowAllFarme();

        }
    }

}
