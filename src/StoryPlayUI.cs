/*
 * Plays one story as a horizontally scrolling list of full-screen pages, each with a picture and a
 * narration clip named from tempstr and the page number. Start loads page 1 plus the begin and end
 * clips, and ShowUI adds page 1, plays the begin clip and then chains into PlayMp3. Meanwhile
 * LoadImg fetches the remaining pages one at a time, up to maxcount. When a narration clip ends,
 * TurnPage scrolls forward; the scroll end updates step and plays that page's clip, so narration
 * and paging drive each other until the last page. Update stops drags past the first and last
 * loaded pages.
 */
using UnityEngine;

namespace dorronor
{
    public class StoryPlayUI : FGUI
    {
        /// <summary>
        /// The caller sets this right after AddComponent, before Start runs, and it forms every
        /// asset path. For example, 3_2 gives gushi/mp3/3_2_1.mp3 for page 1.
        /// </summary>
        public string tempstr;
        /// <summary>
        /// 1-based number of the page being narrated; the scroll-end handler sets it to the first
        /// visible index plus one.
        /// </summary>
        private int step = 1;
        /// <summary>
        /// 1-based number of the last page LoadImg requested. It starts at 1 because Start already
        /// loads page 1.
        /// </summary>
        private int num = 1;
        /// <summary>
        /// Page count; both the loading chain and the end-of-story check in PlayMp3 compare against
        /// it.
        /// </summary>
        public int maxcount = 5;
        FairyGUI.GList List_Story;
        Vector3 startpos = Vector3.zero;
        bool isClick;
        /// <summary>
        /// Cleared when the user scrolls back, so TurnPage stops advancing on its own; set again on
        /// forward or same-page scrolls.
        /// </summary>
        bool iSAutoPlay = true;
        public void Start()
        {
   
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "gushi/mp3/" + tempstr + "_" + step + ".mp3", "storyMp3" + tempstr + "_" + step);
            // The begin and end clips are queued with an empty key and later fetched by their full
            // URL.
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "gushi/mp3/" + tempstr + "begin.mp3", "");
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "gushi/mp3/" + tempstr + "end.mp3", "");
            loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "gushi/pic/" + tempstr + "_" + step + ".png", "storyImg" + tempstr + "_" + step);
            if (IsWeb)
            {
  
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "storyplayui.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "storyplayui.unity3d"));
            
                    ShowUI();
                }, () =>
                {
                    Dispose(false);
                });
            }
            else
            {
                AddGuiResByLocal("storyplayui");
        
                loader.StartLoad(ShowUI, ()=> { Dispose(false); });
            }
        }
        private void ShowUI()
        {
   
            AddGuiToScreen("StoryPlayUI", "StoryPlayUI");
            
            AddTVFarme();
            // Places the listen button at a fixed fraction of the pane height.
            contentPane.GetChild("Btn_Listen").y = contentPane.height * 0.86527777f;

            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Listen").onClick.Add(OnClick);
            List_Story = contentPane.GetChild("List_Story").asList;
            List_Story.RemoveChildrenToPool();
            List_Story.scrollPane.onScroll.Add(() =>
            {
                // Plays a page-turn sound while scrolling, but only when channel A is silent and
                // more than one page exists.
                if (!AudioManager._AudioSource_AudioEffectA.isPlaying)
                {
                    if (List_Story.numChildren > 1)
                    {
                        AudioManager.PlayAudioEffectA(Resources.Load<AudioClip>("book1"));
                    }
                }
            });

            List_Story.scrollPane.onScrollEnd.Add(() =>
            {
                // A first visible page before step means the user went back. For example, step 3
                // landing on index 1 (page 2) turns auto-play off.
                if (step > List_Story.GetFirstChildInView() + 1)
                {
                    iSAutoPlay = false;
                }
                else
                {
                    iSAutoPlay = true;
                }

                step = List_Story.GetFirstChildInView()+1;
                PlayMp3();
            });
            // Page 1 comes from the data loaded in Start; unlike later pages, touching it does not
            // lock the list.
            FairyGUI.GComponent com = List_Story.AddItemFromPool().asCom;
            com.GetChild("Loader_Story").asLoader.texture = new FairyGUI.NTexture(loader.GetTextureData("storyImg" + tempstr + "_" + step));
            com.width = contentPane.width;
            com.height = contentPane.height;
            com.onTouchBegin.Add(() =>
            {
                startpos = Input.mousePosition;
                isClick = true;
            });
            com.onTouchEnd.Add(() =>
            {
                isClick = false;
            });
 
            // Starts the background chain that loads pages 2 through maxcount.
            LoadImg();
            // Clears channel B, queues the begin clip and runs PlayMp3 when it ends, so page 1's
            // narration follows the intro.
            AudioManager.AudioManagerDispose();
            AudioManager.AddAudioEffectBAudio(loader.GetAudio(GlobalData.LibRemote + "gushi/mp3/" + tempstr + "begin.mp3"),0);
            AudioManager.Play_AudioEffectBDic(PlayMp3);
        }
        void AddTVFarme()
        {
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Listen"), false, 0, 0);
        }
        void LoadImg()
        {
            // num goes up before the check, so the first call requests page 2. Each successful
            // load appends a page and calls LoadImg again until the list holds maxcount pages;
            // with maxcount 5, pages 2 to 5 are fetched.
            num = num + 1;
            if (List_Story.numChildren < maxcount)
            {

                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "gushi/mp3/" + tempstr + "_" + num + ".mp3", "storyMp3" + tempstr + "_" + num);
                loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "gushi/pic/" + tempstr + "_" + num + ".png", "storyImg" + tempstr + "_" + num);
    
                loader.StartLoad(() =>
                {
                    // If the list is missing when the load finishes, no page is appended and the
                    // chain ends.
                    if (List_Story == null)
                    {
                        return;
                    }
                    FairyGUI.GComponent com = List_Story.AddItemFromPool().asCom;

                    com.GetChild("Loader_Story").asLoader.texture = new FairyGUI.NTexture(loader.GetTextureData("storyImg" + tempstr + "_" + num));
                    com.width = contentPane.width;
                    com.height = contentPane.height;
                    com.onTouchBegin.Add(() =>
                    {
                        startpos = Input.mousePosition;
                        isClick = true;
                        // A touch on a loaded page makes the list ignore touches for 0.5 s, until
                        // TouchEnable runs.
                        List_Story.touchable = false;
                        Invoke("TouchEnable", 0.5f);
                    });
                    com.onTouchEnd.Add(() =>
                    {
                        isClick = false;
                    });
                    LoadImg();
                }, () => {
          
                    Dispose(false);
                }, false);
            }

        }
        void TouchEnable()
        {
            List_Story.touchable = true;
        }
        private void OnClick(FairyGUI.EventContext e)
        {

            string temp = (e.sender as FairyGUI.GObject).name;
            
            Debug.Log(temp);
            if (temp == "Btn_Return")
            {
                // On web, Return disposes with false and stops there; elsewhere it disposes with
                // true.
                if (GlobalData.ISWEB)
                {
                    Dispose(false);
                    return;
                }
                Dispose(true);
            }
            else if (temp == "Btn_Listen")
            {
                PlayMp3();
            }
        }
        private void PlayMp3()
        {
            // Clears channel B and queues the current step's clip. Page 1 is queued with 2 on its
            // first play and 0 afterwards, and every other page with 0.
            AudioManager.AudioManagerDispose();
            Debug.Log(step);
            if (step == 1)
            { if (!isFirstPlay)
                {
                    isFirstPlay = true;
                    AudioManager.AddAudioEffectBAudio(loader.GetAudio("storyMp3" + tempstr + "_" + step),2);
                }
                else
                {
                    AudioManager.AddAudioEffectBAudio(loader.GetAudio("storyMp3" + tempstr + "_" + step),0);
                }
                       
            }
            else
            {
                AudioManager.AddAudioEffectBAudio(loader.GetAudio("storyMp3" + tempstr + "_" + step),0);
            }
            AudioManager.Play_AudioEffectBDic(()=> {
                // After the last page's clip, touch is turned back on for the root and the ending
                // runs; on any other page TurnPage is scheduled 1.5 s later.
                if (step == maxcount)
                {
                    FairyGUI.GRoot.inst.touchable = true;
                    OnStroyDone();
                    return;
                }
               Invoke("TurnPage", 1.5f);
            });

        }
        bool isFirstPlay;
        /// <summary>
        /// Only advances while auto-play is on. If the next page has not loaded yet, it tries again
        /// every 1.5 s. Scrolling there fires the scroll-end handler, which narrates the new page.
        /// </summary>
        void TurnPage()
        {
            if (iSAutoPlay)
            {
                int next = List_Story.GetFirstChildInView() + 1;
                if (next < List_Story.numChildren)
                {
                    List_Story.ScrollToView(next, true);
                }
                else
                {
                    Invoke("TurnPage", 1.5f);
                }
            }
        }
        void OnStroyDone()
        {
            // Plays the end clip, then shows a tip whose close callback disposes the view.
            AudioManager.AudioManagerDispose();
            AudioManager.AddAudioEffectBAudio(loader.GetAudio(GlobalData.LibRemote + "gushi/mp3/" + tempstr + "end.mp3"),1);
            AudioManager.Play_AudioEffectBDic(()=> {
                GlobalData.Instance.popTip.Show("故事播放完了！", PopType.POPTYPE_RIGTH_CLOSE, null, () =>
                {

                    Dispose(true);
                });
            });

        }


        // Update is called once per frame
        public override void Update()
        {
            base.Update();
            if (contentPane == null)
            {
                return;
            }
            // With only one page loaded, dragging is cancelled every frame so the list cannot
            // move.
            if (List_Story.numChildren == 1)
            {
                List_Story.scrollPane.CancelDragging();
            }

            if (isClick)
            {
  

                // On the first page, a rightward drag with the scroll at 0 is cancelled. On the
                // last loaded page, a leftward drag is cancelled, so the list cannot overscroll
                // either end.
                if (List_Story.GetFirstChildInView() == 0)
                {
                    if (startpos.x < Input.mousePosition.x)
                    {
                        if (List_Story.scrollPane.posX == 0)
                        {
                            List_Story.scrollPane.CancelDragging();
                        }
                    }
                }
                else if (List_Story.GetFirstChildInView() == List_Story.numChildren - 1)
                {
                    if (startpos.x > Input.mousePosition.x)
                    {
                        List_Story.scrollPane.CancelDragging();
                    }
                }
            }



        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Stops GlobalData's coroutines and the shared loads, then unloads each page texture
            // before showing StoryUI again, which must be on GlobalData.Instance.
            GlobalData.Instance.StopAllCoroutines();
            SZPublicLoader.StopAllPublicLoad();
            if(List_Story != null)
            for (int i = 0; i < List_Story.numChildren; i++)
            {
                List_Story.GetChildAt(i).asCom.GetChild("Loader_Story").asLoader.texture.Unload(true);
            }
           
            GlobalData.Instance.GetComponent<StoryUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<StoryUI>().contentPane.visible = true;
            WebRequestDownloadItem.TextureClear();
        }
    }
}
