/*
 * Shows a paged picture story in a FairyGUI list and pairs each page image with an audio clip,
 * both downloaded under keys built from currentnum and the page number. Start queues page one and
 * the UI package, and ShowUI builds the list once they have loaded; any failed load disposes the
 * screen. With five pages or fewer, LoadImg appends pages one at a time as each download finishes.
 * With more, the list holds one placeholder per page, and LoadImg fills a window of up to five
 * pages around the current page, refilling it after every scroll. Each finished clip schedules
 * TurnPage, whose scroll plays the next clip through onScrollEnd, until the last page shows a
 * completion prompt.
 */
using FairyGUI;
using UnityEngine;

namespace dorronor
{
    public class SZJPlayUI : FGUI
    {
        /// <summary>
        /// Current page, counted from 1, so its list child index is step - 1; it is reset from the
        /// first visible child at every scroll end.
        /// </summary>
        int step = 1;
        /// <summary>
        /// Last page requested in the appending mode; the first LoadImg call raises it to 2, since
        /// Start already fetched page 1.
        /// </summary>
        int num = 1;
        /// <summary>
        /// Offset from step of the page the windowed LoadImg handles next; it is raised before use,
        /// so -2 makes the first page tried step - 1.
        /// </summary>
        int loadnum = -2;

        public int currentnum = 1;

        /// <summary>
        /// Page count; above 5 the windowed loading replaces appending.
        /// </summary>
        public int maxcount = 6;

        /// <summary>
        /// Pages filled in the current windowed pass; reaching 5 ends the pass.
        /// </summary>
        int imgCount;

        GList List_Story;

        /// <summary>
        /// Touch start position, compared in Update with the pointer to find the drag direction.
        /// </summary>
        Vector3 startpos = Vector3.zero;

        bool isClick;

        GTextField Text_Page;

        /// <summary>
        /// Cleared once the reader scrolls back, which stops TurnPage from turning pages.
        /// </summary>
        bool iSAutoPlay = true;

        public void Start()
        {
            // Page 1's clip and image load together with the UI package, so ShowUI can show and
            // voice the first page at once.
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "szj/mp3/" + currentnum + "_" + step + ".mp3", "szjMp3" + currentnum + "_" + step, false, "", "");
            loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "szj/pic/" + currentnum + "_" + step + ".png", "szjImg" + currentnum + "_" + step, false, "", "");
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "szjplayui.unity3d", "", false, "", "");

            }
            else
            {
                AddGuiResByLocal("szjplayui");
            }

            loader.StartLoad(() =>
            {
                if (IsWeb)
                {
                    // The package must be registered from the bundle before AddGuiToScreen in
                    // ShowUI can create the SZJPlayUI component.
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "szjplayui.unity3d", false));
                }


                ShowUI();
            }, () => { Dispose(false); });



        }


        void ShowUI()
        {
            AddGuiToScreen("SZJPlayUI", "SZJPlayUI");
            AddTVFarme();
            contentPane.GetChild("Btn_Listen").y = 0.86527777f * contentPane.height;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Listen").onClick.Add(OnClick);
            Text_Page = contentPane.GetChild("Text_Page").asTextField;
            Text_Page.text = step + "/" + maxcount;
            List_Story = contentPane.GetChild("List_Story").asList;
            List_Story.RemoveChildrenToPool();
            List_Story.scrollPane.onScroll.Add(() =>
            {
                // The page-turn sound is skipped if it is already playing or if there is only one
                // page.
                if (!AudioManager._AudioSource_AudioEffectA.isPlaying && List_Story.numChildren > 1)
                {
                    AudioManager.PlayAudioEffectA(Resources.Load<AudioClip>("book1"));
                }
            });
            List_Story.scrollPane.onScrollEnd.Add(() =>
            {
                // Example: if step is 4 and the list settles on index 2, the new step is 3 and 4 >
                // 3 marks a backward move; settling on index 4 gives 5 and keeps autoplay on.
                if (step > List_Story.GetFirstChildInView() + 1)
                {
                    iSAutoPlay = false;
                }
                else
                {
                    iSAutoPlay = true;
                }
                step = List_Story.GetFirstChildInView() + 1;
                if (maxcount > 5)
                {
                    loadnum = -2;
                    if (iSAutoPlay)
                    {
                        if (step > 2)
                        {
                            // A forward move leaves page step - 2 (list index step - 3) behind the
                            // window, which starts at step - 1, so its texture is disposed;
                            // arriving at page 5 frees page 3.
                            loader.GetTextureData("szjImg" + currentnum + "_" + (step - 2), true);
                            List_Story.GetChildAt(step - 3).asCom.GetChild("Loader_Story").asLoader.texture.Dispose();
                        }
                    }
                    else
                    {
                        // A backward move disposes the texture at list index step + 2 (page step +
                        // 3) when that page exists.
                        if (maxcount - step > 2)
                        {
                            loader.GetTextureData("szjImg" + currentnum + "_" + (step + 3), true);
                            List_Story.GetChildAt(step + 2).asCom.GetChild("Loader_Story").asLoader.texture.Dispose();
                        }
                    }


                    // Resetting the counter, together with loadnum above, starts a fresh pass from
                    // step - 1.
                    imgCount = 0;
                    LoadImg();
                }

                // Every settled scroll, automatic turns included, plays the clip for the new step.
                PlayMp3();
                Text_Page.text = step + "/" + maxcount;
            });
            GComponent comp = (List_Story.AddItemFromPool()).asCom;
            comp.GetChild("Loader_Story").asLoader.texture = new NTexture(loader.GetTextureData("szjImg" + currentnum + "_" + step));
            comp.width = contentPane.width;
            comp.height = contentPane.height;
            comp.onTouchBegin.Add(() =>
            {
                startpos = Input.mousePosition;
                isClick = true;
            });
            comp.onTouchEnd.Add(() =>
            {
                isClick = false;
            });

            // Windowed mode adds one empty item per remaining page, so each page has a fixed index
            // that LoadImg fills through GetChildAt.
            if (maxcount > 5)
            {
                for (int i = 1; i < maxcount; i++)
                {
                    List_Story.AddItemFromPool();
                }
                List_Story.ScrollToView(0);
            }
            LoadImg();



            // Any audio still playing is cleared before page 1's clip starts.
            AudioManager.AudioManagerDispose();
            PlayMp3();
        }


        void AddTVFarme()
        {
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0f, 0);
            AddFarme(contentPane.GetChild("Btn_Listen"), false, 0f, 0);
        }



            void LoadImg()
        {

            // In appending mode each call requests the next page number until the list holds
            // maxcount items.
            if (maxcount <= 5)
            {
                num++;
                if (List_Story.numChildren < maxcount)
                {
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "szj/mp3/" + currentnum + "_" + num + ".mp3", "szjMp3" + currentnum + "_" + num, false, "", "");
                    loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "szj/pic/" + currentnum + "_" + num + ".png", "szjImg" + currentnum + "_" + num, false, "", "");
                    loader.StartLoad(() =>
                    {
                        // The screen may have been disposed during the download; in that case
                        // nothing is added.
                        if (List_Story == null)
                        {
                            return;
                        }

                        // Each finished download appends its page and then recurses, so pages
                        // arrive strictly in order.
                        GComponent comp = (List_Story.AddItemFromPool()).asCom;
                        comp.GetChild("Loader_Story").asLoader.texture = new NTexture(loader.GetTextureData("szjImg" + currentnum + "_" + num));
                        comp.width = contentPane.width;
                        comp.height = contentPane.height;
                        comp.onTouchBegin.Add(() =>
                        {
                            startpos = Input.mousePosition;
                            isClick = true;
                            // A press blocks the list for half a second, and TouchEnable then
                            // restores it.
                            List_Story.touchable = false;
                            Invoke("TouchEnable", 0.5f);
                        });
                        comp.onTouchEnd.Add(() =>
                        {
                            isClick = false;
                        });
                        LoadImg();


                    }, () => { Dispose(false); }, false);
                    return;
                }
                return;
            }







            // Example with step 4 and maxcount 10: loadnum runs from -1 to 3 and fills pages 3 to
            // 7, and the next call stops at imgCount 5. With step 1, page 0 is skipped and pages 1
            // to 5 are filled.
            loadnum++;
            if (step + loadnum < 1)
            {
                LoadImg();

                return;
            }
            else if (step + loadnum > maxcount)
            {
                // Once a pass runs past the last page or fills five pages, swiping is allowed
                // again.
                List_Story.scrollPane.touchEffect = true;
                return;
            }
            else
            {
                if (imgCount == 5)
                {
                    List_Story.scrollPane.touchEffect = true;
                    return;
                }
            }
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "szj/mp3/" + currentnum + "_" + (step + loadnum) + ".mp3", "szjMp3" + currentnum + "_" + (step + loadnum), false, "", "");
            loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "szj/pic/" + currentnum + "_" + (step + loadnum) + ".png", "szjImg" + currentnum + "_" + (step + loadnum), false, "", "");
            // Swiping stays off while a window pass downloads.
            List_Story.scrollPane.touchEffect = false;
            loader.StartLoad(() =>
            {

                if (List_Story == null)
                {
                    return;
                }
                // The placeholder already exists, so the texture is set in place rather than
                // appended.
                GComponent comp = (List_Story.GetChildAt(step + loadnum - 1)).asCom;
                comp.GetChild("Loader_Story").asLoader.texture = new NTexture(loader.GetTextureData("szjImg" + currentnum + "_" + (step + loadnum)));
                imgCount++;

                comp.width = contentPane.width;
                comp.height = contentPane.height;
                comp.onTouchBegin.Add(() =>
                {
                    startpos = Input.mousePosition;
                    isClick = true;
                    List_Story.touchable = false;
                    Invoke("TouchEnable", 0.5f);
                });
                comp.onTouchEnd.Add(() =>
                {
                    isClick = false;
                });
                LoadImg();

            }, () => { Dispose(false); }, false);
        }
        /// <summary>
        /// Ends the half-second touch block set when a page is pressed.
        /// </summary>
        void TouchEnable()
        {
            List_Story.touchable = true;
        }

        void OnClick(EventContext e)
        {
            // The sender's name selects the action: Return closes the screen and Listen replays
            // the current clip.
            string btnname = ((GObject)e.sender).name;
            Debug.Log(btnname);
            switch (btnname)
            {
                case "Btn_Return":
                    Dispose(false);
                    break;
                case "Btn_Listen":
                    PlayMp3();
                    break;
                default:
                    break;
            }
        }

        void PlayMp3()
        {
            // Clears earlier audio, so only the current page's clip is queued.
            AudioManager.AudioManagerDispose();
            Debug.Log(step);
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("szjMp3" + currentnum + "_" + step), 0, null);
            AudioManager.Play_AudioEffectBDic(() =>
            {
                // On the last page the completion prompt replaces the turn; otherwise TurnPage
                // runs 1.5 seconds after the clip ends.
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


        /// <summary>
        /// Auto turn only runs when the reader has not gone back. It only scrolls; onScrollEnd
        /// then does the release and window reload, as for a forward swipe.
        /// </summary>
        void TurnPage()
        {
            if (iSAutoPlay)
            {
                // The index of the page after the visible one equals the visible page's number,
                // for example index 3 when page 3 is showing.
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
                
                // step changes only in onScrollEnd, so until the scroll settles this still shows
                // the page being left.
                Text_Page.text = step + "/" + maxcount;
            }


        }

        void OnStroyDone()
        {
            AudioManager.AudioManagerDispose();
            // The prompt's confirm callback closes the screen.
            GlobalData.Instance.popTip.Show("三字经播放完了！", PopType.POPTYPE_CONFIRM, () =>
                {
                    Dispose(false);
                }, null, "", 3);
        }

        public override void Update()
        {
            base.Update();
            // Update can run before ShowUI has created the pane.
            if (contentPane == null)
            {
                return;
            }
            if (List_Story.numChildren == 1)
            {
                // A single page is never dragged.
                List_Story.scrollPane.CancelDragging();
            }
            if (isClick)
            {
                // While a touch is held, a rightward drag on the first page at scroll position 0,
                // or a leftward drag on the last child, is cancelled, so the list cannot be pulled
                // past its ends; in appending mode the last child is the last downloaded page.
                if (List_Story.GetFirstChildInView() == 0)
                {
                    if (startpos.x < Input.mousePosition.x && List_Story.scrollPane.posX == 0)
                    {
                        List_Story.scrollPane.CancelDragging();
                        return;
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
            // Coroutines and shared downloads are stopped, each page's loader is disposed, and
            // then the SZJListUI frames and pane are shown again.
            GlobalData.Instance.StopAllCoroutines();
            SZPublicLoader.StopAllPublicLoad();
            if (List_Story != null)
            {
                for (int i = 0; i < List_Story.numChildren; i++)
                {
                    List_Story.GetChildAt(i).asCom.GetChild("Loader_Story").asLoader.Dispose();
                }
            }
            
            GlobalData.Instance.GetComponent<SZJListUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<SZJListUI>().contentPane.visible = true;
        }
    }
}
