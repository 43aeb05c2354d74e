/*
 * Shows one recorded reading of a poem on a FairyGUI screen: the poem's title, author and lines
 * with optional pinyin above each character, the performer's profile and status buttons, a ratings
 * list, a likes list, a message list, and an audio player for the recording. Start queues four
 * server requests and the UI package on the shared loader, and ShowUI runs when all of them have
 * loaded, building each panel from the JSON fetched by request name. Later clicks reuse the same
 * loader: each queues a request, starts the load and rebuilds a list or opens a popup in the
 * callback, and each failure callback disposes the screen. Update drives the progress bar from the
 * AudioSource every frame, and OnDestroy makes the first parent screen it finds visible again.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using FairyGUI;
using LitJson;
using ZXing;
using ZXing.QrCode;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace dorronor
{
    /// <summary>
    /// The caller must set ZPObj before Start runs, because Start reads its Id, ZuId and FileUrl at
    /// once.
    /// </summary>
    public class MyWork : FGUI
    {
        /// <summary>
        /// Work id from ZPObj["Id"]. It is sent with the rating, like, message, delete and
        /// SelfZuoPin requests.
        /// </summary>
        private int zpid;
        /// <summary>
        /// Value of ZPObj["ZuId"]. It is used for the poem-info and user-info requests.
        /// </summary>
        private int zuid;
        public JsonData ZPObj;
        private GList List_Title;
        private GList List_ZuoZhe;
        private GList List_Shi;
        private GLoader Sliderbg;
        private GLoader Slider;
        private GButton Btn_Play;
        /// <summary>
        /// Last touch point on the progress bar, in the coordinates of the bar's parent.
        /// </summary>
        private Vector2 MouseLocalPos;
        private GTextField Text_Time;
        private GList List_ZanCom;
        private GList List_PingJiaCom;
        private GButton Btn_PingJia;
        private GButton Btn_dianzan;
        private GButton Btn_ZJ;
        private GButton Btn_LSDP;
        private GButton Btn_ZJSH;
        private GImage ScrollBall;
        private string shareurl = "";
        private string biaoti;
        /// <summary>
        /// Server status code. Values 0 to 3 decide which one of Btn_ZJ, Btn_LSDP or Btn_ZJSH is
        /// visible, or whether none is. Other values leave the buttons as they are.
        /// </summary>
        private int SelfStatus = 1;
        /// <summary>
        /// Set only when the user info has an AuditTime. Otherwise it keeps its earlier value.
        /// </summary>
        private string AuditTime;
        /// <summary>
        /// Review text from the user info. The review panel shows it.
        /// </summary>
        private string Message;
        private JsonData playerJson;
        private JsonData zuwordInfoJD;
        /// <summary>
        /// Address of the recording. PlayPostAudioIE loads it, and the loaded clip is fetched back
        /// by the same string.
        /// </summary>
        public string mp3url = "";
        /// <summary>
        /// The fourth AudioSource on the AudioMananger object. Start takes it and clears its clip.
        /// </summary>
        public AudioSource audioSource;
        private AudioClip recordedClip;
        /// <summary>
        /// Assigned only when Btn_LSDP is clicked. ChangeLSDPState needs that to have happened
        /// first.
        /// </summary>
        private GComponent Com_LSDP;
        /// <summary>
        /// Entry point. It reads the ids, builds the share address and queues the data requests.
        /// Then it loads the UI, from a web asset bundle or from local resources, and hands over to
        /// ShowUI.
        /// </summary>
        public void Start()
        {
            // Index 3 needs at least four AudioSource components on that object. The clip is
            // cleared so that the first PlayRecodeAudio downloads the recording.
            audioSource = GameObject.Find("AudioMananger").GetComponents<AudioSource>()[3];
            audioSource.clip = null;
            zpid = ZPObj["Id"].ValueAsInt();
            zuid = ZPObj["ZuId"].ValueAsInt();
            mp3url = ZPObj["FileUrl"].ValueAsString();
            // The share address sent to both WeChat share buttons and to the share button in the
            // popup shown for too few likes.
            shareurl = "https://share.example/ReaderShareApp/" + zpid + "/" + "&sign=" + GlobalData.BuildMd5("id=zpid");
            // The requests are only queued here; the loader sends them together with the UI
            // resources in the StartLoad below, and ShowUI reads their results by name.
            XmlCommand.GetZuWordInfo(zuid, loader);
            XmlCommand.GetWorkUserInfo(GlobalData.Uid, loader, 0, zuid);
            XmlCommand.GetWorkAllFlowers(zpid, loader);
            XmlCommand.GetWorkMessage(zpid, loader);
            // On web builds the UI package is an asset bundle. Its resources must be added before
            // ShowUI looks up the "MyWork" component.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "mywork.unity3d", "", false);
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "mywork.unity3d"));
                    ShowUI();
                }, () =>
                {
                    Dispose();
                }, true);
                return;
            }
            // Other builds add the package from local resources and start the load, which then
            // carries only the queued data requests.
            AddGuiResByLocal("mywork");
            loader.StartLoad(ShowUI, () =>
            {
                Dispose();
            }, true);

        }

        /// <summary>
        /// Runs after every queued request has loaded. It wires the controls, fills the poem text,
        /// the profile and the lists, and starts playback.
        /// </summary>
        private void ShowUI()
        {
            AddGuiToScreen("MyWork", "MyWork");
            // The two share buttons are shown and wired only when WeChat is installed. Otherwise
            // they keep the visibility set in the package.
            if (GlobalData.IsWeiXinInstall)
            {
                contentPane.GetChild("Btn_Friend").visible = true;
                contentPane.GetChild("Btn_FriendCircle").visible = true;
                contentPane.GetChild("Btn_Friend").onClick.Add(OnClick);
                contentPane.GetChild("Btn_FriendCircle").onClick.Add(OnClick);

            }
            // The ratings tab starts selected and cannot be touched, so clicking it again does not
            // reload the list. The likes tab stays touchable.
            Btn_PingJia = contentPane.GetChild("Btn_PingJia").asButton;
            Btn_PingJia.onClick.Add(OnClick);
            Btn_PingJia.selected = true;
            Btn_PingJia.touchable = false;
            Btn_dianzan = contentPane.GetChild("Btn_dianzan").asButton;
            Btn_dianzan.onClick.Add(OnClick);
            Btn_dianzan.selected = false;
            Btn_dianzan.touchable = true;
            List_Title = contentPane.GetChild("List_Title").asList;
            List_ZuoZhe = contentPane.GetChild("List_ZuoZhe").asList;
            List_Shi = contentPane.GetChild("List_Shi").asList;
            // Empties the title, author and poem lists back into their pools before new items are
            // added.
            List_Title.RemoveChildrenToPool();
            List_ZuoZhe.RemoveChildrenToPool();
            List_Shi.RemoveChildrenToPool();

            Text_Time = contentPane.GetChild("Text_Time").asTextField;
            Text_Time.text = "00:00";

            // The progress bar has three parts: a background, a fill loader whose scaleX is the
            // played fraction, and a ball placed at the end of the fill.
            Sliderbg = contentPane.GetChild("Mp3Progress").asCom.GetChild("bg").asLoader;
            ScrollBall = contentPane.GetChild("Mp3Progress").asCom.GetChild("ScrollBall").asImage;
            Slider = contentPane.GetChild("Mp3Progress").asCom.GetChild("Silder").asLoader;

            Btn_Play = contentPane.GetChild("Btn_Play").asButton;
            Btn_Play.onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            // Touching either the fill or the background seeks. onSilderClick ignores touches
            // while nothing is playing.
            Slider.onTouchBegin.Add(onSilderClick);
            Sliderbg.onTouchBegin.Add(onSilderClick);
            Btn_ZJ = contentPane.GetChild("Btn_ZJ").asButton;
            Btn_ZJ.onClick.Add(OnClick);
            Btn_LSDP = contentPane.GetChild("Btn_LSDP").asButton;
            Btn_LSDP.onClick.Add(OnClick);
            Btn_ZJSH = contentPane.GetChild("Btn_ZJSH").asButton;
            Btn_ZJSH.onClick.Add(OnClick);

            zuwordInfoJD = JsonMapper.ToObject(loader.GetString("GetZuWordInfo"));
            //1.添加标题
            biaoti = zuwordInfoJD["Data"]["biaoti"].ValueAsString();
            // Punctuation in this set gets no pinyin and does not use up an entry from the
            // '|'-separated pinyin string.
            char[] invalidChars = { '》', '《', '>', '<', '！', '？', '）', '（', ')', ')', '】', '【', ' ', ']', '[', ',', '.', '?', '!', '\'', '"', '·' };
            // Index into biaoti_py. It moves on only for characters that show pinyin. For a
            // five-character title whose first and last characters are in the set, the three inner
            // characters take entries 0, 1 and 2. The pinyin string needs one entry for each such
            // character, or the Split index goes out of range.
            int pynum = 0;
            for (int i = 0; i < biaoti.Length; i++)
            {
                GComponent Com_TitlePY = List_Title.AddItemFromPool().asCom;
                if (GlobalData.PinYinSwitch)
                {
                    if (Array.IndexOf(invalidChars, biaoti.ToCharArray()[i]) >= 0)
                    {
                        Com_TitlePY.GetChild("Text_PY").visible = false;
                    }
                    else
                    {
                        Com_TitlePY.GetChild("Text_PY").visible = true;
                        Com_TitlePY.GetChild("Text_PY").asTextField.text = zuwordInfoJD["Data"]["biaoti_py"].ValueAsString().Split('|')[pynum];
                        pynum++;
                    }

                }
                else
                {
                    Com_TitlePY.GetChild("Text_PY").visible = false;
                }
                Com_TitlePY.GetChild("Text_Zi").asTextField.text = biaoti.ToCharArray()[i].ToString();
                // Long titles are squeezed. Items are scaled to 0.9, and the column gap is -10 for
                // 9 characters, -13 for 10 and -15 for 11 or more. Shorter titles keep the package
                // defaults.
                if (biaoti.Length == 9)
                {
                    Com_TitlePY.scale = new Vector2(0.9f, 0.9f);
                    List_Title.columnGap = -10;
                }
                else if (biaoti.Length == 10)
                {
                    Com_TitlePY.scale = new Vector2(0.9f, 0.9f);
                    List_Title.columnGap = -13;
                }
                else if (biaoti.Length >= 11)
                {
                    Com_TitlePY.scale = new Vector2(0.9f, 0.9f);
                    List_Title.columnGap = -15;
                }
            }
            //2.添加作者
            pynum = 0;
            // The author's name uses the same scheme as the title, with its own count reset to 0
            // and no squeezing.
            string zuozhe = zuwordInfoJD["Data"]["zuozhe"].ValueAsString();
            string zuozhePY= zuwordInfoJD["Data"]["zuozhe_py"].ValueAsString();
            Debug.Log(zuozhePY);
            for (int i = 0; i < zuozhe.Length; i++)
            {
                GComponent Com_ZuoZhePY = List_ZuoZhe.AddItemFromPool().asCom;
                if (GlobalData.PinYinSwitch)
                {
                    if (Array.IndexOf(invalidChars, zuozhe.ToCharArray()[i]) >= 0)
                    {
                        Debug.Log("是特殊符号");
                        Com_ZuoZhePY.GetChild("Text_PY").visible = false;
                    }
                    else
                    {
                        Com_ZuoZhePY.GetChild("Text_PY").visible = true;
                        Com_ZuoZhePY.GetChild("Text_PY").asTextField.text = zuozhePY.Split('|')[pynum];
                        pynum++;
                    }

                }
                else
                {
                    Com_ZuoZhePY.GetChild("Text_PY").visible = false;
                }
                Com_ZuoZhePY.GetChild("Text_Zi").asTextField.text = zuozhe.ToCharArray()[i].ToString();
            }
            //3.添加诗词
            string zhengwen = zuwordInfoJD["Data"]["ju1"].ValueAsString();
            string zhengwenPY = zuwordInfoJD["Data"]["ju1_py"].ValueAsString();
            // pynum1 counts every character of every line, starting from -1 so that the first
            // character is 0. tingyinnum counts the punctuation skipped so far. Their difference
            // is the number of earlier characters that had pinyin, which is the entry to use. For
            // "AB,C" that gives A→0, B→1, the comma is skipped, and C gets 3-1=2.
            int pynum1 = -1;
            int tingyinnum = 0;
            for (int i = 0; i < zhengwen.Split('$').Length; i++)
            {
                Debug.Log(zhengwen.Split('$')[i]);
                GComponent Com_ShiLine = List_Shi.AddItemFromPool().asCom;
                Com_ShiLine.GetChild("List_Line").asList.RemoveChildrenToPool();
                string thisju = zhengwen.Split('$')[i];
                thisju = thisju.Replace(" ", "");
                
                for (int j = 0; j < thisju.ToCharArray().Length; j++)
                {
                    if (j < thisju.ToCharArray().Length)
                    {
                        pynum1++;
                    }
                    GComponent Com_ShiPY = Com_ShiLine.GetChild("List_Line").asList.AddItemFromPool().asCom;
                    Com_ShiPY.GetChild("Text_Zi").asTextField.text = thisju.ToCharArray()[j].ToString();
                    if (GlobalData.PinYinSwitch && j < thisju.ToCharArray().Length)
                    {
                        // The character is removed if it falls in this punctuation class. An empty
                        // result marks punctuation, which hides the pinyin and moves tingyinnum
                        // on, so later characters still line up with their entries.
                        string tempstr= Regex.Replace(Com_ShiPY.GetChild("Text_Zi").asTextField.text, @"[\[ \] \^ \-_*×――(^)（^）$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\""‘’“”-]", "");
                        if (!string.IsNullOrEmpty(tempstr))
                        {
                            Com_ShiPY.GetChild("Text_PY").visible = true;
                            Com_ShiPY.GetChild("Text_PY").asTextField.text = zhengwenPY.Split('|')[(pynum1-tingyinnum)];
                        }
                        else
                        {
                            Debug.Log("是标点符号");
                            Com_ShiPY.GetChild("Text_PY").visible = false;
                            tingyinnum++;
                        }
                    }
                    else
                    {
                        Com_ShiPY.GetChild("Text_PY").visible = false;
                    }
                }
                
            }
            // Header avatar. GlobalData.Face is used when it is set. Otherwise the default image
            // from LibRemote is used.
            if (!string.IsNullOrEmpty(GlobalData.Face))
            {
                ((contentPane.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(GlobalData.Face, true);
            }
            else
            {

                ((contentPane.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(GlobalData.LibRemote+ "default.png", false);

            }

            // The performer's profile and status, queued in Start.
            playerJson = JsonMapper.ToObject(loader.GetString("GetWorkUserInfo"));
            SelfStatus = playerJson["Data"]["SelfStatus"].ValueAsInt();
            if (playerJson["Data"]["AuditTime"] != null)
            {
                AuditTime = playerJson["Data"]["AuditTime"].ValueAsString();
            }
            Message = playerJson["Data"]["Message"].ValueAsString();
            // Status-to-button table: 0 shows Btn_LSDP, 1 shows Btn_ZJ, 2 shows Btn_ZJSH, and 3
            // hides all three.
            if (SelfStatus == 0)
            {
                Btn_ZJ.visible = false;
                Btn_LSDP.visible = true;
                Btn_ZJSH.visible = false;
            }
            else if (SelfStatus == 1)
            {
                Btn_ZJ.visible = true;
                Btn_LSDP.visible = false;
                Btn_ZJSH.visible = false;
            }
            else if (SelfStatus == 2)
            {
                Btn_ZJ.visible = false;
                Btn_LSDP.visible = false;
                Btn_ZJSH.visible = true;
            }
            else if (SelfStatus == 3)
            {
                Btn_ZJ.visible = false;
                Btn_LSDP.visible = false;
                Btn_ZJSH.visible = false;
            }
            // On TV builds all three status buttons are hidden whatever the status.
            if (IsTv)
            {
                Btn_ZJ.visible = false;
                Btn_LSDP.visible = false;
                Btn_ZJSH.visible = false;
            }
            // Flower and GoodRate counts are shown only for an uploaded work. Otherwise both read
            // 0.
            if (playerJson["Data"]["IsUpload"].ValueAsBoolean())
            {
                contentPane.GetChild("Text_Zan").asTextField.text = playerJson["Data"]["Flower"].ValueAsInt().ToString();
                contentPane.GetChild("Text_HaoPing").asTextField.text = playerJson["Data"]["GoodRate"].ValueAsInt().ToString();
            }
            else
            {
                contentPane.GetChild("Text_Zan").asTextField.text = 0.ToString();
                contentPane.GetChild("Text_HaoPing").asTextField.text = 0 + "";
            }
            // Age defaults to 1 when there is no Birthday. Otherwise it is the year difference,
            // minus one if this year's birthday has not yet come, and never below 0. Nine years
            // apart with today one day before the birthday month and day gives 9-1=8. The value
            // needs a "y-m-d" date before the first space, or int.Parse throws.
            int realAge = 1;
            if (playerJson["Data"]["Birthday"] != null)
            {
                int birthYear = int.Parse(playerJson["Data"]["Birthday"].ValueAsString().Split(' ')[0].Split('-')[0]);
                int birthMonth = int.Parse(playerJson["Data"]["Birthday"].ValueAsString().Split(' ')[0].Split('-')[1]);
                int birthDay = int.Parse(playerJson["Data"]["Birthday"].ValueAsString().Split(' ')[0].Split('-')[2]);
                DateTime now = System.DateTime.Now;
                realAge = now.Year - birthYear;
                if (now.Month < birthMonth || (now.Month == birthMonth && now.Day < birthDay))
                {
                    realAge--;
                }
                if (realAge <= 0)
                {
                    realAge = 0;
                }
            }

            // The nickname is added through the JsonData node's string form, not ValueAsString.
            contentPane.GetChild("Text_AgeAndName").asTextField.text = realAge + "岁  " + playerJson["Data"]["NickName"];
            // An empty or missing City shows a fixed placeholder text instead.
            if (!string.IsNullOrEmpty(playerJson["Data"]["City"].ValueAsString()))
            {
                contentPane.GetChild("Text_Address").asTextField.text = playerJson["Data"]["City"].ValueAsString();
            }
            else
            {
                contentPane.GetChild("Text_Address").asTextField.text = "未填写城市";
            }
            // AddTime is shown only for an uploaded work that has one. A work not yet uploaded
            // shows a fixed notice.
            if (playerJson["Data"]["IsUpload"].ValueAsBoolean())
            {
                if (playerJson["Data"]["AddTime"] != null)
                {
                    contentPane.GetChild("Text_AddTime").asTextField.text = playerJson["Data"]["AddTime"].ValueAsString();

                }
            }
            else
            {
                contentPane.GetChild("Text_AddTime").asTextField.text = "还未上传作品";
            }
            // Btn_XB is selected only when Sex equals the fixed string tested here. If Sex is
            // absent the button is left alone.
            if (playerJson["Data"]["Sex"] != null)
            {
                if (playerJson["Data"]["Sex"].ValueAsString() == "男")
                {
                    contentPane.GetChild("Btn_XB").asButton.selected = true;
                }
                else
                {
                    contentPane.GetChild("Btn_XB").asButton.selected = false;
                }
            }

            // AddPinJia and AddLiuYan read the GetWorkAllFlowers and GetWorkMessage results
            // that were loaded with the UI; the messages show last.
            AddPinJia();
            AddLiuYan();
            // The clip is still null here, so this call downloads and plays the recording.
            // Btn_Play is selected to match the playing state.
            PlayRecodeAudio();
            Btn_Play.selected = true;
            AddTVFarme();
        }

        /// <summary>
        /// Fetches the user info again and redraws the avatar, status buttons, counts, age, city,
        /// upload time and gender the same way ShowUI does. At the start of the callback it also
        /// downloads the recording again and plays it from the beginning.
        /// </summary>
        public void RefreshPlayerState()
        {
            XmlCommand.GetWorkUserInfo(GlobalData.Uid, loader, 0, zuid);
            loader.StartLoad(() =>
            {
                PlayPostAudioIE();
                if (!string.IsNullOrEmpty(GlobalData.Face))
                {

                    ((contentPane.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(GlobalData.Face, true);
                }
                else
                {
                    ((contentPane.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(GlobalData.LibRemote + "default.png", false);

                }

                playerJson = JsonMapper.ToObject(loader.GetString("GetWorkUserInfo"));
                SelfStatus = playerJson["Data"]["SelfStatus"].ValueAsInt();
                if (playerJson["Data"]["AuditTime"] != null)
                {
                    AuditTime = playerJson["Data"]["AuditTime"].ValueAsString();
                }
                Message = playerJson["Data"]["Message"].ValueAsString();
                if (SelfStatus == 0)
                {
                    Btn_ZJ.visible = false;
                    Btn_LSDP.visible = true;
                    Btn_ZJSH.visible = false;
                }
                else if (SelfStatus == 1)
                {
                    Btn_ZJ.visible = true;
                    Btn_LSDP.visible = false;
                    Btn_ZJSH.visible = false;
                }
                else if (SelfStatus == 2)
                {
                    Btn_ZJ.visible = false;
                    Btn_LSDP.visible = false;
                    Btn_ZJSH.visible = true;
                }
                else if (SelfStatus == 3)
                {
                    Btn_ZJ.visible = false;
                    Btn_LSDP.visible = false;
                    Btn_ZJSH.visible = false;
                }
                if (playerJson["Data"]["IsUpload"].ValueAsBoolean())
                {
                    contentPane.GetChild("Text_Zan").asTextField.text = playerJson["Data"]["Flower"].ValueAsInt().ToString();
                    contentPane.GetChild("Text_HaoPing").asTextField.text = playerJson["Data"]["GoodRate"].ValueAsInt().ToString();
                }
                else
                {
                    contentPane.GetChild("Text_Zan").asTextField.text = 0.ToString();
                    contentPane.GetChild("Text_HaoPing").asTextField.text = 0 + "";
                }
                int realAge = 1;
                if (playerJson["Data"]["Birthday"] != null)
                {
                    int birthYear = int.Parse(playerJson["Data"]["Birthday"].ValueAsString().Split(' ')[0].Split('-')[0]);
                    int birthMonth = int.Parse(playerJson["Data"]["Birthday"].ValueAsString().Split(' ')[0].Split('-')[1]);
                    int birthDay = int.Parse(playerJson["Data"]["Birthday"].ValueAsString().Split(' ')[0].Split('-')[2]);
                    DateTime now = System.DateTime.Now;
                    realAge = now.Year - birthYear;
                    if (now.Month < birthMonth || (now.Month == birthMonth && now.Day < birthDay))
                    {
                        realAge--;
                    }
                    if (realAge <= 0)
                    {
                        realAge = 0;
                    }
                }

                contentPane.GetChild("Text_AgeAndName").asTextField.text = realAge + "岁  " + playerJson["Data"]["NickName"];
                if (!string.IsNullOrEmpty(playerJson["Data"]["City"].ValueAsString()))
                {
                    contentPane.GetChild("Text_Address").asTextField.text = playerJson["Data"]["City"].ValueAsString();
                }
                else
                {
                    contentPane.GetChild("Text_Address").asTextField.text = "未填写城市";
                }
                if (playerJson["Data"]["IsUpload"].ValueAsBoolean())
                {
                    if (playerJson["Data"]["AddTime"] != null)
                    {
                        contentPane.GetChild("Text_AddTime").asTextField.text = playerJson["Data"]["AddTime"].ValueAsString();

                    }
                }
                else
                {
                    contentPane.GetChild("Text_AddTime").asTextField.text = "还未上传作品";
                }
                if (playerJson["Data"]["Sex"] != null)
                {
                    if (playerJson["Data"]["Sex"].ValueAsString() == "男")
                    {
                        contentPane.GetChild("Btn_XB").asButton.selected = true;
                    }
                    else
                    {
                        contentPane.GetChild("Btn_XB").asButton.selected = false;
                    }
                }
            }, () => {
                Dispose();
            });
        }

        /// <summary>
        /// Passes the return, play, both tab and the three status buttons to the base class's
        /// AddFarme. HideAllFarme and ShowAllFarme are used elsewhere on this screen.
        /// </summary>
        private void AddTVFarme() {
            AddFarme(contentPane.GetChild("Btn_Return"));
            AddFarme(Btn_Play);
            AddFarme(Btn_dianzan);
            AddFarme(Btn_PingJia);
            AddFarme(Btn_ZJ);
            AddFarme(Btn_LSDP);
            AddFarme(Btn_ZJSH);
        }

        /// <summary>
        /// Shows the messages list in place of the ratings list. The List_ZanCom field is pointed
        /// at List_Message here, and AddWeiXinZan points it back at List_ZanCom.
        /// </summary>
        private void AddLiuYan()
        {
            if (List_PingJiaCom != null)
            {
                List_PingJiaCom.visible = false;
            }

            // The messages on this work, queued in Start.
            JsonData jaclass = JsonMapper.ToObject(loader.GetString("GetWorkMessage"));
            List_ZanCom = contentPane.GetChild("List_Message").asList;
            List_ZanCom.visible = true;
            List_ZanCom.RemoveChildrenToPool();
            for (int i = 0; i < jaclass["Data"].Count; i++)
            {
                GComponent Com_ZanItem = List_ZanCom.AddItemFromPool().asCom;
                Com_ZanItem.GetChild("Text_Message").asTextField.text =
                    jaclass["Data"].ValueAsArray()[i]["Message"].ValueAsString();
                // Avatar visibility rule: IsFace 2 or more shows the face to everyone. IsFace 1
                // shows it only when the viewer's Uid equals the writer's UserId. Anything else
                // shows the default image.
                if (jaclass["Data"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2
                     || (jaclass["Data"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1 && GlobalData.Uid == jaclass["Data"].ValueAsArray()[i]["UserId"].ValueAsString()))
                {
                    ((Com_ZanItem.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(jaclass["Data"].ValueAsArray()[i]["Face"].ValueAsString(), false);
                }
                else
                {
                    ((Com_ZanItem.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(GlobalData.LibRemote+ "default.png", false);
                }
                Com_ZanItem.GetChild("Text_Time").asTextField.text =
                  jaclass["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
                Com_ZanItem.GetChild("Text_Name").asTextField.text =
                   jaclass["Data"].ValueAsArray()[i]["NickName"].ValueAsString();
                // The delete button is renamed "PJLiu" plus the message's lid, so OnClick can
                // route it and read the id back from the name.
                Com_ZanItem.GetChild("Btn_Delete").onClick.Add(OnClick);
                int pid = jaclass["Data"].ValueAsArray()[i]["lid"].ValueAsInt();
                Com_ZanItem.GetChild("Btn_Delete").name =
                    "PJLiu" + pid;

            }
        }

        /// <summary>
        /// Fills the likes list from the GetWeixinZan result, showing each liker's head image,
        /// nickname and time. The ratings list is hidden, and is looked up first if it has never
        /// been set.
        /// </summary>
        private void AddWeiXinZan()
        {
            if (List_PingJiaCom == null)
            {
                List_PingJiaCom = contentPane.GetChild("List_PingJiaCom").asList;
            }
            List_PingJiaCom.visible = false;

            JsonData jaclass = JsonMapper.ToObject(loader.GetString("GetWeixinZan"));
            List_ZanCom = contentPane.GetChild("List_ZanCom").asList;
            List_ZanCom.visible = true;
            List_ZanCom.RemoveChildrenToPool();
            for (int i = 0; i < jaclass["Data"].Count; i++)
            {
                GComponent Com_ZanItem = List_ZanCom.AddItemFromPool().asCom;
                ((Com_ZanItem.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(jaclass["Data"].ValueAsArray()[i]["headimgurl"].ValueAsString(), false);
                Com_ZanItem.GetChild("Text_Name").asTextField.text =
                    jaclass["Data"].ValueAsArray()[i]["nickname"].ValueAsString();
                Com_ZanItem.GetChild("Text_Time").asTextField.text =
                     jaclass["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
            }
        }
        /// <summary>
        /// Fills the ratings list from the GetWorkAllFlowers result and hides the likes list,
        /// looking that list up first if it has never been set. ShowUI calls it, and so do the
        /// ratings tab and the delete callback.
        /// </summary>
        private void AddPinJia()
        {
            if (List_ZanCom == null)
            {
                List_ZanCom = contentPane.GetChild("List_ZanCom").asList;
            }
            List_ZanCom.visible = false;
            JsonData jaclass = JsonMapper.ToObject(loader.GetString("GetWorkAllFlowers"));
            List_PingJiaCom = contentPane.GetChild("List_PingJiaCom").asList;
            List_PingJiaCom.visible = true;
            List_PingJiaCom.RemoveChildrenToPool();
            for (int i = 0; i < jaclass["Data"].Count; i++)
            {
                GComponent Com_PintJiaItem = List_PingJiaCom.AddItemFromPool().asCom;
                if (jaclass["Data"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2
                      || (jaclass["Data"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1 && GlobalData.Uid == jaclass["Data"].ValueAsArray()[i]["UserId"].ValueAsString()))
                {
                    ((Com_PintJiaItem.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(jaclass["Data"].ValueAsArray()[i]["Face"].ValueAsString(), false);
                }
                else
                {
                    ((Com_PintJiaItem.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader) as MyGLoader).AddUrl(GlobalData.LibRemote+ "default.png", false);
                }


                Com_PintJiaItem.GetChild("Text_Name").asTextField.text =
                    jaclass["Data"].ValueAsArray()[i]["NickName"].ValueAsString();
                Com_PintJiaItem.GetChild("Text_Time").asTextField.text =
                     jaclass["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
                // All three star images are hidden first, then the first Stars of them are shown.
                // For example, Stars 2 shows Img_Zan1 and Img_Zan2. The items hold only three star
                // images.
                for (int j = 0; j < 3; j++)
                {
                    Com_PintJiaItem.GetChild("Img_Zan" + (j + 1)).visible = false;
                }

                for (int j = 0; j < jaclass["Data"].ValueAsArray()[i]["Stars"].ValueAsInt(); j++)
                {
                    Com_PintJiaItem.GetChild("Img_Zan" + (j + 1)).visible = true;
                }


            }

        }
        /// <summary>
        /// Seeks by touch. The touch is mapped into the bar's parent space, and its x over the bar
        /// width becomes the played fraction. On a 300-wide bar, a touch at x 150 gives 0.5. For a
        /// 120 s clip that sets the time to 60 s and centres the ball at 150.
        /// </summary>
        void onSilderClick(EventContext e)
        {
            if (!audioSource.isPlaying)
            {
                return;
            }
            Debug.Log("inputX:" + e.inputEvent.x);
            Debug.Log("inputY:" + e.inputEvent.y);
            MouseLocalPos = Sliderbg.parent.GlobalToLocal(new Vector2(e.inputEvent.x, e.inputEvent.y));
            Slider.scaleX = MouseLocalPos.x / Slider.width;
            audioSource.time = Slider.scaleX * audioSource.clip.length;
            ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2f;
        }
        /// <summary>
        /// Routes every click by the sender's name. Names starting with "PJLiu" or "LYLiu" delete
        /// an item, and the rest go through the switch. Each name must be at least five characters
        /// long for Substring to succeed.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string str = (e.sender as GObject).name;
            Debug.Log(str);
            if (str.Substring(0, 5) == "PJLiu")
            {

                // The id is the name with every character other than digits and dots removed, so
                // "PJLiu42" gives 42.
                XmlCommand.DeleteWorkMessage(int.Parse(Regex.Replace(str, "[^0-9.]+", "")), loader);
                loader.StartLoad(() =>
                {
                    JsonData jaclass = JsonMapper.ToObject(loader.GetString("DeleteWorkMessage"));
                    // After a delete, the ratings are loaded again and shown.
                    XmlCommand.GetWorkAllFlowers(zpid, loader);
                    loader.StartLoad(AddPinJia, () =>
                    {
                        Dispose();
                    });
                }, () =>
                {
                    Dispose();
                }, true);
                return;
            }
            // After a delete the messages are loaded again and the list is rebuilt from them.
            if (str.Substring(0, 5) == "LYLiu")
            {

                XmlCommand.DeleteMessage(int.Parse(Regex.Replace(str, "[^0-9.]+", "")), loader);
                loader.StartLoad(() =>
                {
                    JsonData jaclass = JsonMapper.ToObject(loader.GetString("DeleteMessage"));
                    XmlCommand.GetWorkMessage(zpid, loader);
                    loader.StartLoad(AddLiuYan, () =>
                    {
                        Dispose();
                    });
                }, () =>
                {
                    Dispose();
                }, true);
                return;
            }
            switch (str)
            {
                // Switching tabs makes the chosen tab selected and untouchable and frees the other
                // one. Then the matching list is fetched and rebuilt.
                case "Btn_PingJia":
                    Btn_PingJia.touchable = false;
                    Btn_PingJia.selected = true;
                    Btn_dianzan.touchable = true;
                    Btn_dianzan.selected = false;
                    XmlCommand.GetWorkAllFlowers(zpid, loader);
                    loader.StartLoad(AddPinJia, () =>
                    {
                        Dispose();
                    });
                    break;
                case "Btn_dianzan":
                    Btn_dianzan.touchable = false;
                    Btn_dianzan.selected = true;
                    Btn_PingJia.touchable = true;
                    Btn_PingJia.selected = false;
                    XmlCommand.GetWeixinZan(zpid, loader);
                    loader.StartLoad(AddWeiXinZan, () =>
                    {
                        Dispose();
                    });
                    break;
                // Stops playback before disposing. OnDestroy then makes the parent screen visible
                // again.
                case "Btn_Return":
                    audioSource.Stop();
                    Dispose();
                    break;
                case "Btn_Play":
                    PlayRecodeAudio();
                    break;
                // Both share buttons send the same title and text. They differ only in the type
                // argument (0 here, 1 for Btn_FriendCircle) and the icon name.
                case "Btn_Friend":
                    WeiXinShare(0, shareurl, "ICON1.png", "领读员评选拉点赞，感谢大家的支持和分享！", "我家宝宝上传了唐诗朗读作品《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
                    break;
                case "Btn_FriendCircle":
                    WeiXinShare(1, shareurl, "ICON2.png", "领读员评选拉点赞，感谢大家的支持和分享！", "我家宝宝上传了唐诗朗读作品《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
                    break;
                // Signing needs at least 10 likes. With fewer, the Com_ZJFail popup opens through
                // transition t1, and its share button is hidden when WeChat is missing. With
                // enough likes SelfZuoPin is sent.
                case "Btn_ZJ":
                    XmlCommand.GetWeixinZan(zpid, loader);
                    loader.StartLoad(() =>
                    {
                        //判断点赞数是否满足
                        JsonData jd = JsonMapper.ToObject(loader.GetString("GetWeixinZan"));
                        if (jd["Data"].Count < 10)
                        {
                            //不满足弹出提示框
                            GComponent Com_ZJFail = contentPane.GetChild("Com_ZJFail").asCom;
                            Com_ZJFail.width = contentPane.width;
                            Com_ZJFail.height = contentPane.height;
                            Com_ZJFail.visible = true;
                            if (!GlobalData.IsWeiXinInstall)
                            {
                                Com_ZJFail.GetChild("Btn_WXShare").visible = false;
                            }
                            contentPane.GetTransition("t1").Play(() =>
                            {
                                Com_ZJFail.GetChild("Btn_WXShare").onClick.Add(() => {
                                    WeiXinShare(1, shareurl, "ICON2.png", "领读员评选拉点赞，感谢大家的支持和分享！", "我家宝宝上传了唐诗朗读作品《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
                                });
                                Com_ZJFail.GetChild("Btn_Confirm").onClick.Add(() => {
                                    contentPane.GetTransition("t1").PlayReverse(() =>
                                    {
                                        Com_ZJFail.visible = false;

                                    });
                                });
                            });
                        }
                        else
                        {
                            //满足先签约上传
                            loader.Init();
                            XmlCommand.SelfZuoPin(zpid, loader);
                            loader.StartLoad(() =>
                            {
                                jd = JsonMapper.ToObject(loader.GetString("SelfZuoPin"));
                                // Code 0 means the sign-up went through. The buttons switch to the
                                // status-2 layout and Com_ZJSucc opens through t0. Any other code
                                // shows the server's Msg.
                                if (jd["Code"].ValueAsInt() == 0)
                                {
                                    GComponent Com_ZJSucc = contentPane.GetChild("Com_ZJSucc").asCom;
                                    Com_ZJSucc.width = contentPane.width;
                                    Com_ZJSucc.height = contentPane.height;
                                    Btn_ZJ.visible = false;
                                    Btn_LSDP.visible = false;
                                    Btn_ZJSH.visible = true;
                                    contentPane.GetTransition("t0").Play(() =>
                                    {
                                        Com_ZJSucc.GetChild("Btn_Confirm").onClick.Add(() =>
                                        {
                                            contentPane.GetTransition("t0").PlayReverse(() =>
                                            {
                                                Com_ZJSucc.visible = false;
                                            });
                                        });
                                    });
                                }
                                else
                                {
                                    GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE);
                                }
                            }, () =>
                            {
                                Dispose();
                            });
                        }
                    }, () =>
                    {
                        Dispose();
                    });
                    break;
                // Opens the teacher's review panel through transition t2, showing the review date
                // and the Message text.
                case "Btn_LSDP"://查看老师点评
                    Com_LSDP = contentPane.GetChild("Com_LSDP").asCom;
                    Com_LSDP.width = contentPane.width;
                    Com_LSDP.height = contentPane.height;
                    //比较签约时间和点评时间
                    double iTime2;
                    double iTime3;
                    // Both times become plain numbers by removing the non-digits from the date and
                    // time parts and joining them, so a "yyyy-MM-dd HH:mm:ss" string becomes
                    // yyyyMMddHHmmss. A later time then gives a larger number, as long as both
                    // strings share that zero-padded format and contain a space.
                    iTime2 = double.Parse(Regex.Replace(playerJson["Data"]["AddTime"].ValueAsString().Split(' ')[0], @"[^0-9.]+", "") +
                        Regex.Replace(playerJson["Data"]["AddTime"].ValueAsString().Split(' ')[1], @"[^0-9.]+", ""));
                    iTime3 = double.Parse(Regex.Replace(playerJson["Data"]["AuditTime"].ValueAsString().Split(' ')[0],
                        @"[^0-9.]+", "") + Regex.Replace(playerJson["Data"]["AuditTime"].ValueAsString().Split(' ')[1], @"[^0-9.]+", ""));
                    // If the work was submitted after the review, only re-signing is offered.
                    // Otherwise only re-recording is offered.
                    if (iTime2 > iTime3)
                    {
                        Com_LSDP.GetChild("Btn_LuYin").visible = false;
                        Com_LSDP.GetChild("Btn_AgainZJ").visible = true;
                    }
                    else
                    {
                        Com_LSDP.GetChild("Btn_LuYin").visible = true;
                        Com_LSDP.GetChild("Btn_AgainZJ").visible = false;
                    }
                    Com_LSDP.visible = true;
                    Com_LSDP.GetChild("Text_DPTime").asTextField.text =
                        "点评日期：" + playerJson["Data"]["AuditTime"].ValueAsString().Split(' ')[0];
                    Com_LSDP.GetChild("Text_DP").asTextField.text = Message;
                    contentPane.GetTransition("t2").Play(() =>
                    {
                        // Recording first asks for microphone access: on iOS through
                        // GlobalData.CallIosLuYin, and on every other platform through
                        // GlobalData.SendRecodePremissisonsRequset.
                        Com_LSDP.GetChild("Btn_LuYin").onClick.Add(() =>
                        {
                            if (Application.platform == RuntimePlatform.IPhonePlayer)
                            {
                                //iOS-AVCaptureDevice.requestAccess
                                GlobalData.CallIosLuYin();
                            }
                            else
                            {
                                //Android需要检测麦克风许可
                                GlobalData.SendRecodePremissisonsRequset();
                            }
                        });
                        Com_LSDP.GetChild("Btn_AgainZJ").onClick.Add(() =>
                        {
                            //重新发起一次签约
                            loader.Init();
                            XmlCommand.SelfZuoPin(zpid, loader);
                            loader.StartLoad(() =>
                            {
                                JsonData jd = JsonMapper.ToObject(loader.GetString("SelfZuoPin"));
                                // When re-signing succeeds, the review panel closes (t2 reversed)
                                // before the success popup opens through t0.
                                if (jd["Code"].ValueAsInt() == 0)
                                {
                                    GComponent Com_ZJSucc = contentPane.GetChild("Com_ZJSucc").asCom;
                                    Com_ZJSucc.width = contentPane.width;
                                    Com_ZJSucc.height = contentPane.height;
                                    Btn_ZJ.visible = false;
                                    Btn_LSDP.visible = false;
                                    Btn_ZJSH.visible = true;
                                    contentPane.GetTransition("t2").PlayReverse(() =>
                                    {
                                        Com_LSDP.visible = false;
                                        contentPane.GetTransition("t0").Play(() =>
                                        {
                                            Com_ZJSucc.GetChild("Btn_Confirm").onClick.Add(() =>
                                            {
                                                contentPane.GetTransition("t0").PlayReverse(() =>
                                                {
                                                    Com_ZJSucc.visible = false;

                                                });
                                            });
                                        });
                                    });
                                }
                                else
                                {
                                    GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE);
                                }
                            },() =>
                            {
                                Dispose();
                            });
                        });
                        Com_LSDP.GetChild("Btn_Confirm").onClick.Add(() =>
                        {
                            contentPane.GetTransition("t2").PlayReverse(() =>
                            {
                                Com_LSDP.visible = false;

                            });
                        });
                    });
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Swaps the review panel to offer re-signing instead of recording. Com_LSDP must already
        /// have been set by a Btn_LSDP click.
        /// </summary>
        public void ChangeLSDPState()
        {
            Com_LSDP.GetChild("Btn_LuYin").visible = false;
            Com_LSDP.GetChild("Btn_AgainZJ").visible = true;
        }

        public void OnIosComfirmLuYin()
        {
            EnterLuYin();
        }
        /// <summary>
        /// Pauses playback while the tip is up. The tip's close callback calls audioSource.Play,
        /// whether or not anything was playing before.
        /// </summary>
        public void OnIosCancelLuYin()
        {


            if (audioSource.isPlaying)
            {
                audioSource.Pause();
            }
            GlobalData.Instance.popTip.Show("同意权限后才能开启录音！",
                PopType.POPTYPE_RIGTH_CLOSE, null, () =>
                {
                    audioSource.Play();
                }, "", 0);


        }

        /// <summary>
        /// Gate before recording. Web and TV builds get a tip, with the focus frames hidden until
        /// it closes. Users without an avatar are asked to take a photo first. Everyone else goes
        /// on to EnterLuYinUI.
        /// </summary>
        public void EnterLuYin()
        {
            
            if (IsWeb || IsTv)
            {
                if (audioSource.isPlaying)
                {
                    audioSource.Pause();
                }
                HideAllFarme();
                GlobalData.Instance.popTip.Show("请到移动设备上进行！",
                        PopType.POPTYPE_RIGTH_CLOSE, null, () =>
                        {
                            audioSource.Play();
                            ShowAllFarme();
                        }, "", 0);
                return;
            }
            if (string.IsNullOrEmpty(GlobalData.Face))
            {
                audioSource.Pause();
                GlobalData.Instance.popTip.Show("为了给小朋友们一个干净和真实的交流空间，只有上传真实头像的小朋友才可以录音上传，感谢您的理解和支持！",
                    PopType.POPTYPE_CONFIRM_CANCEL, () =>
                    {
                        // Confirming the photo prompt opens the native camera on iOS and
                        // EnterCameraUI elsewhere. Cancelling resumes the recording.
                        if (Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            GlobalData.CallIosCamera();
                        }
                        else
                        {
                            EnterCameraUI();
                        }
                    }, () =>
                    {
                        audioSource.Play();
                    }, "", 0);
                return;
            }

            EnterLuYinUI();

        }

        /// <summary>
        /// Only the string "0" goes on to recording. Any other value offers to open the permission
        /// settings, and cancelling does nothing.
        /// </summary>
        public void SetRecodePermission(string isopenrecodepermission)
        {
            if (isopenrecodepermission == "0")
            {
                EnterLuYinUI();
            }
            else
            {
                GlobalData.Instance.popTip.Show("需要开启麦克风权限才能进行录音，是否前往权限设置！",
                       PopType.POPTYPE_CONFIRM_CANCEL, () =>
                       {
                           GlobalData.Instance.GoToDetailIntent();
                       }, null, "", 0);
            }
        
        }

        /// <summary>
        /// This screen is hidden, not disposed, while the LuYin component runs with the poem's
        /// JSON, so it can be shown again later.
        /// </summary>
        public void EnterLuYinUI() {

            HideAllFarme();
            contentPane.visible = false;
            GlobalData.Instance.gameObject.AddComponent<LuYin>().jd = zuwordInfoJD;

        }
        public void OnIosComfirmCamera()
        {
            EnterCameraUI();
        }
        public void OnIosCancelCamera() {
            GlobalData.Instance.popTip.Show("同意权限后才能开启相机页面！",
                PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
        }

        /// <summary>
        /// Disposes the audio manager and plays the click sound. TV, web and the "bbk" platform get
        /// a tip instead. In the editor CameraUI opens at once. On Android and iOS a JiaZhangQueRen
        /// confirmation comes first. Other platforms do nothing after the click sound.
        /// </summary>
        private void EnterCameraUI()
        {
            AudioManager.AudioManagerDispose();
            PlayClickSound();
            if (IsTv || IsWeb || GlobalData.Platform == "bbk")
            {
                GlobalData.Instance.popTip.Show("请在移动设备上进行！",
                    PopType.POPTYPE_CONFIRM, null, () =>
                    {

                    }, "", 0);
                return;
            }
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                GlobalData.Instance.gameObject.AddComponent<CameraUI>();
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>().ConfirmAction = () => {
                    GlobalData.SendCameraPremissionsRequest();
                };
            }

            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>().ConfirmAction = () => {
                    GlobalData.Instance.gameObject.AddComponent<CameraUI>();
                };
            }
           
        }
        /// <summary>
        /// Android calls take the icon name and ignore imgurl, and iOS calls take imgurl and ignore
        /// the icon name. Other platforms do nothing.
        /// </summary>
        public void WeiXinShare(int type, string url, string iconname, string title, string description, string imgurl)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                GlobalData.OnWeiXinShareClick(type, url, iconname, title, description);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GlobalData.WeiXinShareWeChat(type, url, title, description, imgurl);
            }
        }

        /// <summary>
        /// With no clip yet it downloads the recording. After that the button toggles between Play
        /// and Pause on the loaded clip.
        /// </summary>
        public void PlayRecodeAudio()
        {
            if (audioSource.clip == null)
            {
                PlayPostAudioIE();
            }
            else
            {
                if (!audioSource.isPlaying)
                {

                    audioSource.Play();
                }
                else
                {

                    audioSource.Pause();
                }
            }
        }

        /// <summary>
        /// Queues the recording as audio on the shared loader. When it loads, the clip is set and
        /// played from 0. If the load fails the screen is disposed.
        /// </summary>
        public void PlayPostAudioIE()
        {
            Debug.Log("mp3url:" + mp3url);
            
                loader.AddList(LoadFileType.Audio, mp3url, "", false);
                loader.StartLoad(() => {
                    Debug.Log("连接服务器成功开始播放录音\n");
                    audioSource.clip = loader.GetAudio(mp3url);
                    audioSource.time = 0;
                    Debug.Log(audioSource.time);
                    Debug.Log(audioSource.clip.length);
                    audioSource.Play();
                }, () =>
                {
                    Dispose();
                });

        }

        /// <summary>
        /// Formats seconds as "mm:ss". Whole hours are worked out but not printed, so 125.7 gives
        /// m=2 and s=5, which is "02:05", and 3725 also gives "02:05".
        /// </summary>
        string ChangeTime(float time)
        {
            int h = (int)time / 3600;
            int m = (int)(time - h * 3600) / 60;
            int s = (int)(time - h * 3600) % 60;
            string str_min;
            if (m < 10)
            {
                str_min = "0" + m;
            }
            else
            {
                str_min = m + "";
            }
            string str_sec;
            if (s < 10)
            {
                str_sec = "0" + s;
            }
            else
            {
                str_sec = s + "";
            }
            return str_min + ":" + str_sec;

        }

        /// <summary>
        /// Runs every frame once a clip exists. While it plays, the fill, the ball and the time
        /// text follow the playback position.
        /// </summary>
        override public void Update()
        {
            base.Update();
            if (audioSource.clip == null)
            {
                return;
            }
            if (audioSource.isPlaying)
            {
                    Slider.scaleX = audioSource.time / audioSource.clip.length;
                    ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2f;
                    Text_Time.text = ChangeTime(audioSource.time);
            }
            // Whenever the position is exactly 0, such as at the start of the clip, the bar and
            // ball go back to the start and Btn_Play is unselected. The contentPane check stops
            // this from touching a disposed screen.
            if (audioSource.time == 0)
            {
                if (contentPane == null)
                {
                    return;
                }
                    Debug.Log("播放结束");
                    audioSource.time = 0;
                    Slider.scaleX = 0;
                    ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2f;
                    Btn_Play.selected = false;
            }
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            
            // Parent screens are checked in a fixed order. Only the first one found gets its focus
            // frames back and is made visible again.
            if (GlobalData.Instance.gameObject.GetComponent<MyLeYuanWork>() != null)
            {
                GlobalData.Instance.gameObject.GetComponent<MyLeYuanWork>().ShowAllFarme();
                GlobalData.Instance.gameObject.GetComponent<MyLeYuanWork>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<MyTSWork>() != null)
            {
                GlobalData.Instance.GetComponent<MyTSWork>().ShowAllFarme();
                GlobalData.Instance.GetComponent<MyTSWork>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<OtherTSWork>() != null)
            {
                GlobalData.Instance.GetComponent<OtherTSWork>().ShowAllFarme();
                GlobalData.Instance.GetComponent<OtherTSWork>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<OtherLeYuanWork>() != null)
            {
                GlobalData.Instance.GetComponent<OtherLeYuanWork>().ShowAllFarme();
                GlobalData.Instance.GetComponent<OtherLeYuanWork>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<TongBanTongXue>() != null)
            {
                GlobalData.Instance.GetComponent<TongBanTongXue>().ShowAllFarme();
                GlobalData.Instance.GetComponent<TongBanTongXue>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>() != null)
            {
                GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>().ShowAllFarme();
                GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>().contentPane.visible = true;
            }
        }
    }
}
