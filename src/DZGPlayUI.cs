/*
 * Plays one illustrated story as a horizontal paged list, where each page has an image and its own
 * narration clip, and turns pages automatically when a clip ends. Start queues page 1 and the UI
 * package, then ShowUI builds the list and hooks the scroll events. LoadImg fetches the remaining
 * pages in one of two ways: it appends them one by one when there are five or fewer, or it fills
 * placeholders in a sliding window around the current page. Scroll end updates step, trims and
 * refills that window and calls PlayMp3, whose completion callback schedules TurnPage, and
 * TurnPage's scroll closes the loop. Closing restores the DiZiGuiListUI that opened it.
 */
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    public class DZGPlayUI : FGUI
    {
        /// <summary>
        /// 1-based number of the page in view; it selects the narration and image keys and the page
        /// counter text.
        /// </summary>
        private int step = 1;
        /// <summary>
        /// Last page number requested by the append loader used for five pages or fewer; it starts
        /// at 1 because Start loads page 1.
        /// </summary>
        private int num = 1;
        /// <summary>
        /// Offset from step of the next page the window loader fetches; it is incremented before
        /// use, so a value of -2 makes the first fetch page step-1.
        /// </summary>
        private int loadnum = -2;
        /// <summary>
        /// Story number and page count; the list screen sets both right after AddComponent, and
        /// Start, which Unity runs later, reads them.
        /// </summary>
        public int currentnum = 1;
        public int maxcount = 6;
        private GList List_Story;
        private Vector3 startpos = Vector3.zero;
        /// <summary>
        /// Pages fetched in the current window pass; reaching five ends the pass.
        /// </summary>
        private int imgCount = 0;
        /// <summary>
        /// Set to false after a backward scroll, which makes TurnPage do nothing until a forward or
        /// same-page scroll end sets it back.
        /// </summary>
        private bool iSAutoPlay = true;
        /// <summary>
        /// True between touch begin and end on a page; Update uses it with startpos to block
        /// dragging past either end of the list.
        /// </summary>
        private bool isClick;
        private GTextField Text_Page;

        public void Start()
        {
            // Keys are built from story and page, so story 3 page 1 gives dzgMp33_1 and dzgImg3_1;
            // every later read rebuilds them with the same pattern.
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "dzg/mp3/" + currentnum + "_" + step + ".mp3", "dzgMp3" + currentnum + "_" + step);
            loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "dzg/pic/" + currentnum + "_" + step + ".png", "dzgImg" + currentnum + "_" + step);

            // On the web the UI package comes from an asset bundle that must be registered before
            // ShowUI creates the screen; any load failure closes the screen.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "dzgplayui.unity3d");

                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "dzgplayui.unity3d"));

                    ShowUI();
                }, () => { Dispose(false); });
            }
            else
            {
                AddGuiResByLocal("dzgplayui");

                loader.StartLoad(ShowUI, () => { Dispose(false); });
            }

        }


        private void ShowUI()
        {
            AddGuiToScreen("DZGPlayUI", "DZGPlayUI");
            AddTVFarme();
            // Places the listen button at the same share of the pane height that y 623 has in a
            // 720-high layout, for example 934.5 on a 1080-high pane.
            contentPane.GetChild("Btn_Listen").y = 623f / 720 * contentPane.height;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Listen").onClick.Add(OnClick);
            Text_Page = contentPane.GetChild("Text_Page").asTextField;
            Text_Page.text = step + "/" + maxcount;
            List_Story = contentPane.GetChild("List_Story").asList;
            // The list is emptied so that index i holds page i+1, which the window code relies on
            // when it picks children by page number.
            List_Story.RemoveChildrenToPool();
            List_Story.scrollPane.onScroll.Add(() =>
            {
                // The page-turn sound plays only when the effect channel is idle, so continuous
                // scrolling does not restart it, and never while only one page exists.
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
                // step still holds the previous page here. Landing on an earlier page turns auto
                // play off: step 4 with first visible index 2 (page 3) gives false, while a
                // forward or same-page landing turns it on.
                if (step > List_Story.GetFirstChildInView() + 1)
                {
                    iSAutoPlay = false;
                }
                else
                {
                    iSAutoPlay = true;
                }
                step = List_Story.GetFirstChildInView() + 1;
                // In window mode the page that leaves the window has its texture disposed, then
                // the window is refilled. Moving forward from page 3 to 4 disposes child 1 (page
                // 2), and moving back to page 4 disposes child 6 (page 7).
                if (maxcount > 5)
                {
                    loadnum = -2;
                    if (iSAutoPlay == true)
                    {
                        if (step > 2)
                        {
                            loader.GetTextureData("dzgImg" + currentnum + "_" + (step - 2), true);
                            List_Story.GetChildAt(step - 3).asCom.GetChild("Loader_Story").asLoader.texture.Dispose();
                        }
                    }
                    else
                    {
                        if (maxcount - step > 2)
                        {
                            loader.GetTextureData("dzgImg" + currentnum + "_" + (step + 3), true);
                            List_Story.GetChildAt(step + 2).asCom.GetChild("Loader_Story").asLoader.texture.Dispose();
                        }
                    }
                    // imgCount is reset together with loadnum so the new pass starts at step-1
                    // with a fresh count.
                    imgCount = 0;
                    LoadImg();
                }
                PlayMp3();
                Text_Page.text = step + "/" + maxcount;
            });
            // The first page uses the texture Start loaded and is sized to fill the pane.
            GComponent item = List_Story.AddItemFromPool().asCom;
            item.GetChild("Loader_Story").asLoader.texture = new NTexture(loader.GetTextureData("dzgImg" + currentnum + "_" + step));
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
            // For more than five pages, every remaining page gets an empty placeholder up front,
            // so the list holds maxcount children and LoadImg fills them by index.
            if (maxcount > 5)
            {
                for (int i = 1; i < maxcount; i++)
                {
                    List_Story.AddItemFromPool();
                }
                List_Story.ScrollToView(0);
            }
            // Loading of later pages starts while page 1's narration begins.
            LoadImg();
            AudioManager.AudioManagerDispose();
            PlayMp3();
        }



        private void AddTVFarme()
        {
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Listen"), false, 0, 0);
        }

        /// <summary>
        /// Loads pages through chained loader callbacks: each finished page calls LoadImg again, so
        /// one request is in flight at a time.
        /// </summary>
        private void LoadImg()
        {
            // Append mode adds pages in order until the list holds maxcount items. With maxcount 3
            // the calls load page 2, then page 3, then stop when num reaches 4.
            if (maxcount <= 5)
            {
                num++;
                if (List_Story.numChildren < maxcount)
                {
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "dzg/mp3/" + currentnum + "_" + num + ".mp3", "dzgMp3" + currentnum + "_" + num);
                    loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "dzg/pic/" + currentnum + "_" + num + ".png", "dzgImg" + currentnum + "_" + num);
                    loader.StartLoad(() =>
                    {
                        if (List_Story == null)
                        {
                            return;
                        }
                        GComponent item = List_Story.AddItemFromPool().asCom;
                        item.GetChild("Loader_Story").asLoader.texture = new NTexture(loader.GetTextureData("dzgImg" + currentnum + "_" + num));
                        item.width = contentPane.width;
                        item.height = contentPane.height;
                        item.onTouchBegin.Add(() =>
                        {
                            startpos = Input.mousePosition;
                            isClick = true;
                            // Each tap makes the list untouchable for half a second; TouchEnable
                            // restores it through Invoke.
                            List_Story.touchable = false;
                            Invoke("TouchEnable", 0.5f);

                        });
                        item.onTouchEnd.Add(() =>
                        {
                            isClick = false;
                        });
                        LoadImg();

                    }, () => { Dispose(false); },false);
                }

            }

            else
            {
                // Window mode fetches page step+loadnum. At step 4, starting from loadnum -2, it
                // loads pages 3 to 7 into children 2 to 6, imgCount reaches 5, and the next call
                // stops. Pages below 1 are skipped, and going past maxcount also ends the pass.
                loadnum++;
                if (step + loadnum < 1)
                {
                    LoadImg();
                }
                else if (step + loadnum > maxcount)
                {
                    List_Story.scrollPane.touchEffect = true;
                }
                else
                {
                    if (imgCount == 5)
                    {
                        List_Story.scrollPane.touchEffect = true;
                        return;
                    }
                    loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "dzg/mp3/" + currentnum + "_" + (step + loadnum) + ".mp3", "dzgMp3" + currentnum + "_" + (step + loadnum));
                    loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "dzg/pic/" + currentnum + "_" + (step + loadnum) + ".png", "dzgImg" + currentnum + "_" + (step + loadnum));

                    // Scroll dragging stays off while a pass runs and comes back on at either
                    // stopping point.
                    List_Story.scrollPane.touchEffect = false;
                    loader.StartLoad(() =>
                    {
                        if (List_Story == null)
                        {
                            return;
                        }
                        // The child index is the page minus one because index 0 holds page 1.
                        GComponent item = List_Story.GetChildAt(step + loadnum - 1).asCom;
                        item.GetChild("Loader_Story").asLoader.texture = new NTexture(loader.GetTextureData("dzgImg" + currentnum + "_" + (step + loadnum)));
                        imgCount++;
                        item.width = contentPane.width;
                        item.height = contentPane.height;
                        item.onTouchBegin.Add(() =>
                        {
                            startpos = Input.mousePosition;
                            isClick = true;
                            List_Story.touchable = false;
                            Invoke("TouchEnable", 0.5f);

                        });
                        item.onTouchEnd.Add(() =>
                        {
                            isClick = false;

                        });
                        LoadImg();
                    }, () => { Dispose(false); },false);
                }
            }
        }

        private void TouchEnable()
        {
            List_Story.touchable = true;
        }

        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);

            if (name == "Btn_Return")
            {
                Dispose(false);

            }
            else if (name == "Btn_Listen")
            {
                PlayMp3();
            }
        }

        private void PlayMp3()
        {
            AudioManager.AudioManagerDispose();
            Debug.Log(step);
            // Narration for step plays; when it ends, the last page finishes the story and any
            // other page schedules TurnPage 1.5 seconds later.
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("dzgMp3" + currentnum + "_" + step));
            AudioManager.Play_AudioEffectBDic(() =>
            {
                if (step == maxcount)
                {
                    FairyGUI.GRoot.inst.touchable = true;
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
            // Pages turn only while auto play is on, so after a backward scroll the narration
            // plays but the page stays where it is.
            if (iSAutoPlay == true)
            {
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

                // The counter uses step, which the scroll end handler updates once the animated
                // scroll finishes.
                Text_Page.text = step + "/" + maxcount;
            }
        }
        private void OnStroyDone()
        {
            AudioManager.AudioManagerDispose();
            // Confirming the prompt closes this screen.
            GlobalData.Instance.popTip.Show("成语故事播放完了！", PopType.POPTYPE_CONFIRM,
                () =>{Dispose(false);}, null, "", 3f);
        }

        public override void Update()
        {
            base.Update();
            if (contentPane == null)
            {
                return;
            }
            // A single page cannot be dragged at all.
            if (List_Story.numChildren == 1)
            {
                List_Story.scrollPane.CancelDragging();
            }
            // While a page is pressed, the drag is cancelled if it goes before the first page
            // (finger moving right at scroll position 0) or past the last page (finger moving
            // left).
            if (isClick == true)
            {
                if (List_Story.GetFirstChildInView() == 0)
                {
                    if (startpos.x < Input.mousePosition.x && List_Story.scrollPane.posX == 0)
                    {
                        List_Story.scrollPane.CancelDragging();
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
            // Stops the coroutines on the global object and all public loads, and disposes each
            // page's loader, before making the list screen and its frames visible again.
            GlobalData.Instance.StopAllCoroutines();
            SZPublicLoader.StopAllPublicLoad();
            if (List_Story != null)
            {
                for (int i = 0; i < List_Story.numChildren; i++)
                {
                    List_Story.GetChildAt(i).asCom.GetChild("Loader_Story").asLoader.Dispose();
                }
            }
            GlobalData.Instance.GetComponent<DiZiGuiListUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<DiZiGuiListUI>().contentPane.visible = true;

        }
    }
}
