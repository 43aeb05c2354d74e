/*
 * Lists 18 stories, each unlocked by learning progress, and opens the chosen one in StoryUI. Awake
 * queues the story list request and background music, plus the GUI bundle on web, and ShowUI fills
 * the list from the returned JSON once loading succeeds. AddTVFarme registers frames one frame
 * later and installs left and right handlers that move num through the list. Choosing an unlocked
 * item hides this screen and passes the JSON entry and story index to StoryUI; returning disposes
 * the screen, and OnDestroy reshows MainUI.
 */
using FairyGUI;
using LitJson;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
namespace dorronor
{
    public class StoryListUI : FGUI
    {
        private GList List_Story;
        JsonData jd;
        /// <summary>
        /// Index of the item the left and right handlers point at, kept between 0 and
        /// numChildren-1.
        /// </summary>
        private int num;
        public void Awake()
        {

            // Queues the story list request on this loader; ShowUI reads its text back under the
            // key GetStoryList.
            XmlCommand.GetStoryList(loader);
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/map1_etgs.mp3");
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, (GlobalData.WebServer + "storylistui.unity3d"));
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "storylistui.unity3d"));
                    ShowUI();
                }, () =>
                {
                    Dispose(false);
                });
                return;
            }
            AddGuiResByLocal("storylistui");
            loader.StartLoad(ShowUI, () =>
            {
                 Dispose(false);
            });
        }
        private void ShowUI()
        {
            AddGuiToScreen("StoryListUI", "StoryListUI");
            AudioManager.PlayAudioEffectA(loader.GetAudio(GlobalData.LibRemote + "mp3/map1_etgs.mp3"));
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            // The Data array must hold at least 18 entries, one per item.
            jd = JsonMapper.ToObject(loader.GetString("GetStoryList"));
            List_Story = contentPane.GetChild("List_Story").asList;
            List_Story.RemoveChildrenToPool();
           
            // When all learning is done, all 18 items are unlocked: their masks are hidden and
            // click handlers attached.
            if(GlobalData.ZiAllLearnDone){
                for (int j = 0; j < 18; j++)
                {
                    int value = j;
                    GComponent stotyitem = List_Story.AddItemFromPool().asCom;
                    stotyitem.GetChild("Text_StoryName").asTextField.text = (value + 1) + "、" + jd["Data"].ValueAsArray()[j]["StoryName"];
                    // The tip names the group that unlocks the item: item j opens at group 5j+1,
                    // so the fourth item (j=3) opens at group 16.
                    stotyitem.GetChild("Text_Tip").asTextField.text = "识字第" + (value * 5 + 1) + "组进度时候打开";
                    Debug.Log(stotyitem.GetChild("Loader_Com").asCom);
                    (stotyitem.GetChild("Loader_Com").asCom.GetChild("Loader_Story").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "gushi/pic/" + (j + 1) * GlobalData.Session + ".png");
                    stotyitem.GetChild("Text_Mask").visible = false;
                    stotyitem.GetChild("Mask").visible = false;
                    stotyitem.onClick.Add(OnClick);
                    stotyitem.name = "Story" + j;
                }
            }else{
            for (int j = 0; j < 18; j++)
            {
                int value = j;
                GComponent stotyitem = List_Story.AddItemFromPool().asCom;
                stotyitem.GetChild("Text_StoryName").asTextField.text = (value + 1) + "、" + jd["Data"].ValueAsArray()[j]["StoryName"];
                stotyitem.GetChild("Text_Tip").asTextField.text = "识字第" + (value * 5 + 1) + "组进度时候打开";
                Debug.Log(stotyitem.GetChild("Loader_Com").asCom);
                (stotyitem.GetChild("Loader_Com").asCom.GetChild("Loader_Story").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "gushi/pic/" + (j + 1) * GlobalData.Session + ".png");
                // Item j unlocks when Ceil(LearnZuId/5) > j, that is, when LearnZuId is at least
                // 5j+1, which matches the tip. LearnZuId 7 gives Ceil(1.4)=2, so items 0 and 1
                // open and item 2 waits for LearnZuId 11. Locked items keep their mask and get no
                // click handler.
                if (Mathf.Ceil(GlobalData.LearnZuId / 5f) > value)
                {
                    stotyitem.GetChild("Text_Mask").visible = false;
                    stotyitem.GetChild("Mask").visible = false;
                    stotyitem.onClick.Add(OnClick);
                }
                // The name encodes the index that OnClick parses back.
                stotyitem.name = "Story" + j;
            }}
            StartCoroutine(AddTVFarme());
        }

        IEnumerator AddTVFarme()
        {
            // Waits until the end of the frame so the newly added items exist and are laid out
            // before their frames are registered.
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_Story.numChildren; i++)
            {
                AddFarme( List_Story.GetChildAt(i),true, 0f, 0f);
            }
                AddFarme(contentPane.GetChild("Btn_Return"), false, 0f, 0f);
            // The index moves only when the ray-hit object is a list item. The list then scrolls,
            // all item frames are rebuilt shifted by -posX so they line up with the scrolled
            // positions, and the frame at num is shown.
            LeftDownAction=()=>{
                if(raycom.parent==List_Story){
                num--;
                    if (num <= 0)
                    {
                        num = 0;
                    }
                    List_Story.ScrollToView(num, true);
                    RemoveAllFarme();
                    for (int i = 0; i < List_Story.numChildren; i++)
                    {
                        AddFarme( List_Story.GetChildAt(i),true, -List_Story.scrollPane.posX, 0f);
                    }
                AddFarme(contentPane.GetChild("Btn_Return"), false, 0f, 0f);
                    ShowFarme(List_Story.GetChildAt(num).asCom);
                }else{
                    ShowFarme(List_Story.GetChildAt(num).asCom);
                }
            };
            // Mirror of LeftDownAction, clamping num at the last item.
            RightDownAction=()=>{
               if(raycom.parent==List_Story){
                num++;
                if (num >= List_Story.numChildren)
                {
                    num = List_Story.numChildren - 1;
                }
                List_Story.ScrollToView(num, true);
                RemoveAllFarme();
                    for (int i = 0; i < List_Story.numChildren; i++)
                    {
                        AddFarme( List_Story.GetChildAt(i),true, -List_Story.scrollPane.posX, 0f);
                    }
                AddFarme(contentPane.GetChild("Btn_Return"), false, 0f, 0f);
                    ShowFarme(List_Story.GetChildAt(num).asCom);
                }else{
                    ShowFarme(List_Story.GetChildAt(num).asCom);
                }
            };
        }
        private void OnClick(EventContext e)
        {
            string name = ((GObject)e.sender).name;
            Debug.Log(name);
            // Item names are Story plus an index; the only other clickable element is Btn_Return.
            if (name.Substring(0,5) == "Story")
            {
                PlayClickSound();
                // Strips everything except digits and dots, so Story12 yields 12.
                int num = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
                HideAllFarme();
                contentPane.visible = false;
                GlobalData.Instance.gameObject.AddComponent<StoryUI>();
                StoryUI.jd = jd["Data"][num];
                // The same (index+1)*Session value used for the item's picture URL.
                StoryUI.StoryIndex = (num + 1) * GlobalData.Session;
                return;
            }

            if (name == "Btn_Return")
            {
                Dispose();
            }
        }
        public override void Update()
        {
            base.Update();

        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Leaving always returns to MainUI and restarts its background audio.
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
        }
    }
}
