/*
 * Plays a five-page narrated picture story for the current group, then shows a transition overlay
 * and moves on to the next game. Awake queues the GUI packages plus begin, end, five page clips
 * and five page pictures; when loading succeeds, ShowUI builds the screen and plays the begin
 * clip, whose completion starts narration of page 1. PlayMp3, OnMp3PlayDone and StoryNext form an
 * auto-advance loop driven by the static step (1 to 5). Btn_Last and Btn_Next change step by hand
 * and cancel any pending advance. After page 5 the end clip plays and the Game0Turn overlay
 * appears; finishing it disposes this screen, and OnDestroy either adds Game0 or reopens an
 * earlier screen attached to GlobalData.Instance.
 */
using FairyGUI;
using LitJson;
using UnityEngine;
namespace dorronor
{
    public class StoryLearnUI : FGUI
    {
        private GList List_Story;
        private int num=1;
        /// <summary>
        /// Position where a drag started; Update compares its x with the current mouse x to tell
        /// the drag's direction.
        /// </summary>
        private Vector3 startpos=Vector3.zero;
        /// <summary>
        /// Turns on the drag limiting in Update.
        /// </summary>
        private bool isClick;
        /// <summary>
        /// Current page, 1 to 5 while reading; values above 5 mean the story is over. It is static,
        /// so its value outlives this instance, and only the return branches that reopen an earlier
        /// screen set it back to 1.
        /// </summary>
        public static int step=1;
        /// <summary>
        /// Lets the first narration of page 1 get its extra 2f argument only once per instance,
        /// even if the reader comes back to page 1.
        /// </summary>
        private bool isFirstPlay=false;
        private bool iSAutoPlay=true;
        private GButton Btn_Last;
        private GButton Btn_Next;
        /// <summary>
        /// Overlay shown after the story. A non-null value also acts as a guard, so Btn_Next and
        /// the end-clip callback never create it twice.
        /// </summary>
        private GComponent Game0Turn;
        // Use this for initialization
        public void Awake()
        {
            if (IsWeb)
            {
                // On web builds the GUI packages are also fetched as asset bundles from
                // GlobalData.WebServer.
                loader.AddList(LoadFileType.AssetBundles, (GlobalData.WebServer + "game0turn.unity3d"));
                loader.AddList(LoadFileType.AssetBundles, (GlobalData.WebServer + "storylearnui.unity3d"));
            }
            AddGuiResByLocal("game0turn");
            AddGuiResByLocal("storylearnui");
            // The path segment is group_position: Ceil(LoadZuId/5) is the group, and LoadZuId
            // minus five for each earlier group is the slot from 1 to 5. LoadZuId 7 gives
            // Ceil(1.4)=2 and 7-5=2, so 2_2begin.mp3; LoadZuId 10 gives 2 and 5, so 2_5begin.mp3.
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote+"gushi/mp3/"+Mathf.Ceil(GlobalData.LoadZuId/5f)+"_"+(GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5)+"begin.mp3");
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "gushi/mp3/"+Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5)+"end.mp3");
            for (int i = 1; i < 6; i++)
            {
                // Each page clip and picture is stored under a short key (storyMp3 or storyImg
                // plus group_position_page), which PlayMp3 and LoadImg look up later; pages run
                // from 1 to 5.
                loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "gushi/mp3/" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) +"_" + i + ".mp3", "storyMp3" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) + "_" + i);
                loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "gushi/pic/" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) +"_" + i + ".png", "storyImg" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) + "_" + i);
            }
            // Success builds the screen. Failure sets isReturnClick before disposing, so OnDestroy
            // takes the ReturnFun route back to the previous screen.
            loader.StartLoad(() =>
            {
                ShowUI();
            }, () => {
                isReturnClick = true;
                Dispose();
            });
        }
        public void ShowUI()
        {
            if (IsWeb)
            {
                AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "storylearnui.unity3d"));
            }
            AddGuiToScreen("StoryLearnUI", "StoryLearnUI");
            // Both arrows are placed at 5/6 of the pane height.
            contentPane.GetChild("Btn_Last").y = 0.8333333f * contentPane.height;
            contentPane.GetChild("Btn_Next").y = 0.8333333f * contentPane.height;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            Btn_Last = contentPane.GetChild("Btn_Last").asButton;
            Btn_Next = contentPane.GetChild("Btn_Next").asButton;
            // Hidden because reading starts at page 1; it is shown again whenever step advances.
            Btn_Last.visible = false;
            Btn_Last.onClick.Add(OnClick);
            Btn_Next.onClick.Add(OnClick);
            List_Story = contentPane.GetChild("List_Story").asList;
            if (!GlobalData.IsReview)
            {
                PlayerPrefs.SetInt("LearnSetup", 4);
            }
            // The begin clip plays first, and its completion callback is PlayMp3, which narrates
            // the current step.
            AudioManager.AudioManagerDispose();
            AudioManager.AddAudioEffectBAudio(loader.GetAudio(GlobalData.LibRemote + "gushi/mp3/"+Mathf.Ceil(GlobalData.LoadZuId/5f)+"_"+(GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) + "begin.mp3"));
            AudioManager.Play_AudioEffectBDic(PlayMp3);
            LoadImg();
            AddTVFarme();
        }
        /// <summary>
        /// Replaces the list content with a single full-pane item showing the picture for the
        /// current step, so after this the list holds exactly one child.
        /// </summary>
        private void LoadImg()
        {
            List_Story.RemoveChildrenToPool();
            var stotyitem = List_Story.AddItemFromPool().asCom;
            GLoader loader_story = stotyitem.GetChild("Loader_Story").asLoader;
            loader_story.texture = new NTexture(loader.GetTextureData("storyImg" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5)+"_"+step));
            stotyitem.width = contentPane.width;
            stotyitem.height = contentPane.height;
        }
        /// <summary>
        /// Rebuilds the frame targets from scratch after each manual page change, because Btn_Last
        /// may have appeared or disappeared.
        /// </summary>
        private void AddTVFarme()
        {
            RemoveAllFarme();
            AddFarme(contentPane.GetChild("Btn_Next"), false, 0f, 0f);
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0f, 0f);
            AddFarme(contentPane.GetChild("Btn_Last"), false, 0f, 0f);
        }
        private void TouchEnable()
        {
            List_Story.touchable = true;
        }
        private void OnClick(EventContext e)
        {
            string name = ((GObject)e.sender).name;
            Debug.Log(name);
            if (name == "Btn_Return")
            {
                isReturnClick = true;
                // Cancels the scheduled auto-advance and stops every coroutine on the shared
                // GlobalData object and all public loads before teardown, so a pending
                // OnMp3PlayDone cannot advance a screen that is being closed.
                CancelInvoke("OnMp3PlayDone");
                GlobalData.Instance.StopAllCoroutines();
                SZPublicLoader.StopAllPublicLoad();   
                // Disposes the picture loader inside each list item.
                for (var i = 0; i < List_Story.numChildren; i++)
                {
                    List_Story.GetChildAt(i).asCom.GetChild("Loader_Story").asLoader.Dispose();
                }
                // The first earlier screen found on GlobalData.Instance is re-shown, step is reset
                // and this screen is disposed with false. The order is ReserveWrongUI,
                // ReserveChoiceUI, ZiKu to ZiKu4, DayTaskLearnDoneUI, then ZiLearnDoneUI.
                if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
                {
                    step = 1;
                    GlobalData.Instance.GetComponent<ReserveWrongUI>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<ReserveWrongUI>().contentPane.visible = true;
                    Dispose(false);
                    return;
                }
                if (GlobalData.Instance.GetComponent<ReserveChoiceUI>() != null)
                {
                    step = 1;
                    GlobalData.Instance.GetComponent<ReserveChoiceUI>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<ReserveChoiceUI>().contentPane.visible = true;
                    Dispose(false);
                    return;
                }
                if (GlobalData.Instance.GetComponent<ZiKu>() != null)
                {
                    step = 1;
                    GlobalData.Instance.GetComponent<ZiKu>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<ZiKu>().contentPane.visible = true;
                    Dispose(false);
                    return;
                }
                 if (GlobalData.Instance.GetComponent<ZiKu2>() != null)
                {
                    step = 1;
                    GlobalData.Instance.GetComponent<ZiKu2>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<ZiKu2>().contentPane.visible = true;
                    Dispose(false);
                    return;
                }
                if (GlobalData.Instance.GetComponent<ZiKu3>() != null)
                   {
                       step = 1;
                       GlobalData.Instance.GetComponent<ZiKu3>().ShowAllFarme();
                       GlobalData.Instance.GetComponent<ZiKu3>().contentPane.visible = true;
                       Dispose(false);
                       return;
                   }
                  if (GlobalData.Instance.GetComponent<ZiKu4>() != null)
                   {
                       step = 1;
                       GlobalData.Instance.GetComponent<ZiKu4>().ShowAllFarme();
                       GlobalData.Instance.GetComponent<ZiKu4>().contentPane.visible = true;
                       Dispose(false);
                       return;
                   }
                if (GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null)
                {
                    step = 1;
                    GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().contentPane.visible = true;
                    Dispose(false);
                    return;
                }
                if (GlobalData.Instance.GetComponent<ZiLearnDoneUI>() != null)
                {
                    step = 1;
                    GlobalData.Instance.GetComponent<ZiLearnDoneUI>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<ZiLearnDoneUI>().contentPane.visible = true;
                    Dispose(false);
                    return;
                }
                // With no earlier screen attached, this is a plain Dispose; isReturnClick is
                // already set, so OnDestroy takes the ReturnFun route.
                Dispose();
            }
            else if (name == "Btn_Last")
            {
                // Going back depends on Btn_Last being hidden at step 1 to keep step at 1 or
                // above.
                step--;
                // Cancels an auto-advance already scheduled for the old page before the new page
                // is narrated.
                CancelInvoke("OnMp3PlayDone");
                PlayMp3();
                LoadImg();
                if (step <= 1)
                {
                    Btn_Last.visible = false;
                }
                AddTVFarme();
            }
            else if (name == "Btn_Next")
            {
                step++;
                CancelInvoke("OnMp3PlayDone");
                // Pressing Next on page 5 ends the story: step 6 skips the end clip and goes
                // straight to the overlay.
                if (step > 5)
                {
                    if(Game0Turn!=null)
                    return;
                    // Stops all story audio before the overlay and its transition t0 start.
                    AudioManager.AudioManagerDispose();
                    Game0Turn = UIPackage.CreateObject("Game0Turn", "Game0Turn").asCom;
                    Game0Turn.width = contentPane.width;
                    Game0Turn.height = contentPane.height;
                    contentPane.AddChild(Game0Turn);

                    // On TV, Btn_Continue becomes the only frame target, and the frame itself is
                    // made transparent.
                    if (IsTv)
                    {
                        RemoveAllFarme();
                        AddFarme(Game0Turn.GetChild("Btn_Continue"),true, 0f, 0f);
                        frame.alpha = 0f;
                    }
                    // Continue and the end of transition t0 finish the same way: the overlay is
                    // disposed, isNextClick is set and this screen is disposed, so OnDestroy adds
                    // Game0.
                    Game0Turn.GetChild("Btn_Continue").onClick.Add(() =>
                    {
                        FairyGUI.GRoot.inst.DisableSound();
                FairyGUI.GRoot.inst.EnableSound();
                        Game0Turn.GetTransition("t0").Stop();
                        Game0Turn.Dispose();
                        isNextClick = true;
                        Dispose();
                    });
                    Game0Turn.GetTransition("t0").Play(()=>{
                        FairyGUI.GRoot.inst.DisableSound();
                FairyGUI.GRoot.inst.EnableSound();
                        Game0Turn.Dispose();
                        isNextClick = true;
                        Dispose();
                    });
                    return;
                }
                // Any page after the first makes going back possible.
                Btn_Last.visible = true;
                PlayMp3();
                LoadImg();
                AddTVFarme();
            }
        }
        /// <summary>
        /// Narrates the current step after stopping any audio. When the clip finishes,
        /// OnMp3PlayDone is scheduled 1.5 s later, and that is the auto-advance; each manual page
        /// change cancels this Invoke before calling here.
        /// </summary>
        private void PlayMp3()
        {
            AudioManager.AudioManagerDispose();
            Debug.Log(step);
            if (step == 1)
            {
                // Only the very first narration of page 1 passes the extra 2f argument; later
                // visits to page 1 use the plain call.
                if (!isFirstPlay)
                {
                    isFirstPlay = true;
                    AudioManager.AddAudioEffectBAudio(loader.GetAudio("storyMp3" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) + "_" + step),2f);
                }
                else
                {
                    AudioManager.AddAudioEffectBAudio(loader.GetAudio("storyMp3" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) + "_" + step));
                }
            }
            else
                AudioManager.AddAudioEffectBAudio(loader.GetAudio("storyMp3" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) + "_" + step));

            AudioManager.Play_AudioEffectBDic(() =>
            {
                Invoke("OnMp3PlayDone", 1.5f);
            });
        }
        /// <summary>
        /// Auto-advance step. On page 5 it moves step to 6 and plays the ending; otherwise it turns
        /// the page. For example, when page 3 finishes, StoryNext shows page 4 1.5 s later.
        /// </summary>
        private void OnMp3PlayDone()
        {
            if (step == 5)
            {
                step++;
                OnStroyDone();
            }
            else
            {
                StoryNext();
            }
        }
        /// <summary>
        /// The same page turn as Btn_Next, but with no step&gt;5 check and no frame rebuild;
        /// OnMp3PlayDone calls it only when step is not 5.
        /// </summary>
        private void StoryNext()
        {
            step++;
            Btn_Last.visible = true;
            PlayMp3();
            LoadImg();
        }
        /// <summary>
        /// Plays the end clip. When the clip finishes, it bumps step again and shows the Game0Turn
        /// overlay, unless Btn_Next already created it. Unlike the Btn_Next path, no TV frame is
        /// registered for Btn_Continue here.
        /// </summary>
        private void OnStroyDone()
        {
            AudioManager.AudioManagerDispose();
            AudioManager.AddAudioEffectBAudio(loader.GetAudio(GlobalData.LibRemote + "gushi/mp3/"+Mathf.Ceil(GlobalData.LoadZuId/5f)+"_"+(GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) + "end.mp3"),1f);
            AudioManager.Play_AudioEffectBDic(() =>
            {
                step++;
                if(Game0Turn!=null)
                return;
                AudioManager.AudioManagerDispose();
                    Game0Turn = UIPackage.CreateObject("Game0Turn", "Game0Turn").asCom;
                    Game0Turn.width = contentPane.width;
                    Game0Turn.height = contentPane.height;
                    contentPane.AddChild(Game0Turn);
                    Game0Turn.GetChild("Btn_Continue").onClick.Add(() =>
                    {
                        FairyGUI.GRoot.inst.DisableSound();
                FairyGUI.GRoot.inst.EnableSound();
                        Game0Turn.GetTransition("t0").Stop();
                        Game0Turn.Dispose();
                        isNextClick = true;
                        Dispose();
                    });
                    Game0Turn.GetTransition("t0").Play(()=>{
                        FairyGUI.GRoot.inst.DisableSound();
                FairyGUI.GRoot.inst.EnableSound();
                        Game0Turn.Dispose();
                        isNextClick = true;
                        Dispose();
                    });
            });
        }
        // Update is called once per frame
        public override void Update()
        {
            base.Update();
            // contentPane and List_Story are set only once ShowUI runs, so frames during loading
            // are skipped.
            if (contentPane == null)
                return;
            // LoadImg keeps a single item, so whenever that holds, any drag is cancelled each
            // frame.
            if (List_Story.numChildren == 1)
            { 
                List_Story.scrollPane.CancelDragging();
            }
            // Stops drags past either end: a rightward drag on the first item when the scroll x is
            // already 0, and a leftward drag on the last item, judged by comparing startpos with
            // the current mouse x.
            if (isClick) 
            {
                if (List_Story.GetFirstChildInView() == 0)
                {
                    if (startpos.x < Input.mousePosition.x && List_Story.scrollPane.posX == 0)
                    {
                        List_Story.scrollPane.CancelDragging();
                        return;
                    }
                }
                else if (List_Story.GetFirstChildInView() == List_Story.numChildren-1&& startpos.x > Input.mousePosition.x) 
                {
                    List_Story.scrollPane.CancelDragging();
                }
            }
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
             // Unloads the overlay's package if it was loaded.
             if(UIPackage.GetByName("Game0Turn")!=null){
                UIPackage.RemovePackage("Game0Turn");
            }
            // Routes by exit flag. A return, or no flag at all, reopens the previous screen
            // through ReturnFun; a next adds Game0; isLastClick alone does neither.
            if(!isNextClick&&!isLastClick&&!isReturnClick){
                ReturnFun();return;
            }
            if(isReturnClick){
                ReturnFun();return;
            }
            if(isNextClick){
                GlobalData.Instance.gameObject.AddComponent<Game0>();return;
            }
        }
        /// <summary>
        /// Re-shows the first earlier screen found on GlobalData.Instance, checking ReserveWrongUI,
        /// DayTaskLearnDoneUI, ReserveChoiceUI, ZiKu to ZiKu4 and ZiLearnDoneUI in that order. This
        /// order differs from the one used by Btn_Return.
        /// </summary>
        void ReturnFun()
        {
            if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
            {
                GlobalData.Instance.GetComponent<ReserveWrongUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ReserveWrongUI>().contentPane.visible = true;return;
            }
            if (GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null)
            {
                GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().contentPane.visible = true;return;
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
            // Fallback when none of those screens is attached: MainUI comes back with its
            // background audio restarted.
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
        }
    }
}
