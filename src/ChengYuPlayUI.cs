/*
 * Plays an illustrated story page by page, where each page pairs an audio clip with an image
 * fetched under keys built from currentnum and a 1-based page index. Start loads page 1 with the
 * UI package. ShowUI then builds the first page, starts LoadImg to download the remaining pages
 * one after another, and plays page 1. Narration drives the pages: when a clip ends, TurnPage
 * scrolls to the next page, and the scroll-end handler updates step and plays that page's clip,
 * until page maxcount finishes. Update keeps the user from dragging before the first page or past
 * the last loaded one.
 */
using FairyGUI;
using LitJson;
using UnityEngine;
namespace dorronor
{
    public class ChengYuPlayUI : FGUI
    {
        /// <summary>
        /// Page currently being played, 1-based; it follows the first visible list item after every
        /// scroll.
        /// </summary>
        int step = 1;
        /// <summary>
        /// Highest page index LoadImg has requested; LoadImg increments it before use, so the first
        /// call fetches page 2.
        /// </summary>
        int num = 1;
        public int currentnum = 1;
        FairyGUI.GList List_Story;
        /// <summary>
        /// Number of pages in a story; it caps how many list items LoadImg adds and marks the page
        /// whose clip ends the story.
        /// </summary>
        public int maxcount = 6;
        /// <summary>
        /// Pointer position at the last touch on a page, compared in Update to tell the drag
        /// direction.
        /// </summary>
        Vector3 startpos = Vector3.zero;
        /// <summary>
        /// False after the user scrolls back to an earlier page, which stops TurnPage from
        /// advancing; any scroll that does not go backward sets it again.
        /// </summary>
        bool iSAutoPlay = true;
        /// <summary>
        /// True only between touch begin and touch end on a page; Update checks drags only then.
        /// </summary>
        bool isClick = false;
        public void Start()
        {
            // Page 1 is queued with the UI resources so its image and clip exist when ShowUI runs;
            // the keys use the same "currentnum_step" pattern that PlayMp3 and LoadImg read back.
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "chengyu/mp3/" + currentnum + "_" + step + ".mp3", "chengyuMp3" + currentnum + "_" + step);
            loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "chengyu/pic/" + currentnum + "_" + step + ".png", "chengyuImg" + currentnum + "_" + step);
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "chengyuplayui.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "chengyuplayui.unity3d"));
                    ShowUI();
                }, () => { Dispose(false);  });
            }
            else {
                AddGuiResByLocal("chengyuplayui");
                loader.StartLoad(ShowUI, () => { Dispose(false);  });
            }
        }
        private void ShowUI()
        {
            AddGuiToScreen("ChengYuPlayUI", "ChengYuPlayUI");
            AddTVFarme();
            contentPane.GetChild("Btn_Listen").y = 0.86527777f * contentPane.height;

            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Listen").onClick.Add(OnClick);
            List_Story = contentPane.GetChild("List_Story").asList;
            List_Story.RemoveChildrenToPool();

            List_Story.scrollPane.onScroll.Add(() => {
                if (!AudioManager._AudioSource_AudioEffectA.isPlaying && List_Story.numChildren > 1)
                {
                    AudioManager.PlayAudioEffectA(Resources.Load<UnityEngine.AudioClip>("book1"));
                }
            });
            List_Story.scrollPane.onScrollEnd.Add(() => {
                // Scrolling backward turns autoplay off. Example: with step 3, dragging back to
                // item index 1 gives 3 > 2 and autoplay stops; scrolling forward to index 3 gives
                // 3 > 4, which is false, and autoplay resumes.
                if (step > List_Story.GetFirstChildInView() + 1)
                {
                    iSAutoPlay = false;
                }
                else {
                    iSAutoPlay = true;
                }
                // Converts the 0-based item index to the 1-based page number and then plays that
                // page, so both user scrolls and TurnPage scrolls end up here.
                step = List_Story.GetFirstChildInView() + 1;
                PlayMp3();
            });

            // The first page gets no half-second touch lock, unlike the pages LoadImg adds.
            GComponent item = List_Story.AddItemFromPool().asCom;
            item.GetChild("Loader_Story").asLoader.texture = new NTexture(loader.GetTextureData("chengyuImg" + currentnum + "_" + step));
            item.width = contentPane.width;
            item.height = contentPane.height;
            item.onTouchBegin.Add(() =>
            {
                startpos = Input.mousePosition;
                isClick = true;
            });
            item.onTouchEnd.Add(() =>
            {
                isClick = false;
            });

            // The page chain starts before playback, so page 1 can play while pages 2 and on are
            // still loading.
            LoadImg();
            AudioManager.AudioManagerDispose();
            PlayMp3();
        }
        void AddTVFarme()
        {
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0f, 0f);
            AddFarme(contentPane.GetChild("Btn_Listen"), false, 0f, 0f);
        }
        void LoadImg()
        {
            // Increments first, so after page maxcount is added the next call finds the list full
            // and the chain ends. Example with maxcount 6: the calls fetch pages 2 to 6, and the
            // call after page 6 raises num to 7 and loads nothing.
            num += 1;
            if (List_Story.numChildren < maxcount)
            {
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "chengyu/mp3/" + currentnum + "_" + num + ".mp3", "chengyuMp3" + currentnum + "_" + num);
                loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "chengyu/pic/" + currentnum + "_" + num + ".png", "chengyuImg" + currentnum + "_" + num);
                // Each success adds one item and calls LoadImg again, so pages are fetched
                // strictly in order and item index i holds page i+1; a failure disposes the whole
                // UI.
                loader.StartLoad(() =>
                {
                    if (List_Story == null) { return; }
                    GComponent item = List_Story.AddItemFromPool().asCom;
                    item.GetChild("Loader_Story").asLoader.texture = new NTexture(loader.GetTextureData("chengyuImg" + currentnum + "_" + num));
                    item.width = contentPane.width;
                    item.height = contentPane.height;
                    item.onTouchBegin.Add(() => 
                    {
                        startpos = Input.mousePosition;
                        isClick = true;
                        List_Story.touchable = false;
                        // Touching a later page blocks list input for half a second; Invoke finds
                        // TouchEnable by name, so renaming that method breaks the unlock.
                        Invoke("TouchEnable", 0.5f);
                    });
                    item.onTouchEnd.Add(() => 
                    {
                        isClick = false;
                    });
                    LoadImg();
                }, () => { Dispose(false);  }, false);
            }
        }
        void TouchEnable()
        {
            List_Story.touchable = true;
        }
        #region Click Event
        private void OnClick(EventContext e)
        {
            string item = (e.sender as FairyGUI.GObject).name;
            Debug.Log(item);
            switch (item)
            {
                case "Btn_Return":
                    Dispose(false);
                    break;

                case "Btn_Listen":
                    PlayMp3();
                    break;
            }
        }
        #endregion

        #region Play
        private void PlayMp3()
        {
            AudioManager.AudioManagerDispose();
                Debug.Log(step);
            // Reads the clip for the current step from the loader; scrolls only reach items that
            // exist, so that page's assets have already loaded.
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("chengyuMp3" + currentnum + "_" + step));
            AudioManager.Play_AudioEffectBDic(() =>
            {
                // The final page ends the story instead of scheduling a turn; every other page
                // waits 1.5 seconds after its clip before TurnPage runs.
                if (step == maxcount)
                {
                    GRoot.inst.touchable = true;
                    OnStroyDone();
                }
                else
                {
                    Invoke("TurnPage", 1.5f);
                }
            });
        }
        private void TurnPage()
        {
            if (iSAutoPlay)
            {
                // The animated scroll relies on the scroll-end handler to set step and play the
                // next clip, which continues the loop.
                int next = List_Story.GetFirstChildInView() + 1;
                if (next < List_Story.numChildren)
                {
                    List_Story.ScrollToView(next, true);
                }
                else
                {
                    // The next page is still downloading, so the turn is retried after the same delay.
                    Invoke("TurnPage", 1.5f);
                }
            }
        }
        #endregion

        #region Story Over
        private void OnStroyDone()
        {
            AudioManager.AudioManagerDispose();
            // A confirm popup announces the end of the story, and confirming disposes this UI.
            GlobalData.Instance.popTip.Show("成语故事播放完了！", PopType.POPTYPE_CONFIRM, () => {
                Dispose(false);
            }, null, "", 3.0f);
        }
        #endregion

        #region Update
        public override void Update()
        {
            base.Update();
            if (contentPane == null) { return; }
            // With a single page loaded there is nothing to scroll to, so any drag is cancelled.
            if (List_Story.numChildren == 1)
            {
                List_Story.scrollPane.CancelDragging();
            }
            if (isClick)
            {
                if (List_Story.GetFirstChildInView() == 0)
                {
                    // On the first page, a rightward drag while already at the left edge is
                    // cancelled, so the list cannot be pulled before page 1.
                    if (startpos.x < Input.mousePosition.x && List_Story.scrollPane.posX == 0)
                    {
                        List_Story.scrollPane.CancelDragging();
                    }
                }
                else if (List_Story.GetFirstChildInView() == List_Story.numChildren - 1)
                {
                    // On the last loaded page a leftward drag is cancelled, so the user cannot
                    // scroll past the pages that have arrived.
                    if (startpos.x > Input.mousePosition.x)
                    {
                        List_Story.scrollPane.CancelDragging();
                    }
                }
            }
        }
        #endregion
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Stops every coroutine on the GlobalData instance and all SZPublicLoader loads before
            // the page loaders are disposed.
            GlobalData.Instance.StopAllCoroutines();
            SZPublicLoader.StopAllPublicLoad();
            if (List_Story != null)
            {
                for (int i = 0; i < List_Story.numChildren; i++)
                {
                    List_Story.GetChildAt(i).asCom.GetChild("Loader_Story").asLoader.Dispose();
                }
            }
            // Closing relies on a ChengYuListUI component on the GlobalData object, whose frames
            // and pane are shown again.
            GlobalData.Instance.GetComponent<ChengYuListUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<ChengYuListUI>().contentPane.visible = true;
        }
    }
}
