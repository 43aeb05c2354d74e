/*
 * Shows one submitted recitation work: the poem's title, author and verse lines laid out one
 * character per item with optional pinyin, the author's profile, and the rating, like or message
 * lists, while the recording plays. Start queues three data requests and the UI package on the
 * shared loader. When they finish, ShowUI binds the controls and calls Init, which reads each
 * response by its request name. Update moves the progress bar and advances playTime, which the
 * TangShiLingDu coroutine uses to highlight lines in step with the interval list, and opens the
 * flower panel at 80% of the clip. OnClick handles each button by its object name, and ReturnFun
 * closes this screen and shows the first parent screen it finds on GlobalData.Instance.
 */
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
namespace dorronor
{
    /// <summary>
    /// Relies on the FGUI base for loader, contentPane, IsWeb, IsTv, AddGuiToScreen, Dispose and
    /// the frame helpers; ZPObj has to be assigned before Start runs, because Start reads it
    /// immediately.
    /// </summary>
    public class OtherWork : FGUI
    {
        /// <summary>
        /// Work id taken from ZPObj "Id"; every fetch or send about this work is keyed by it.
        /// </summary>
        private int zpid;
        /// <summary>
        /// Group id from ZPObj "ZuId"; it is used only to request the poem text, pinyin and timing.
        /// </summary>
        private int zuid;
        /// <summary>
        /// Must provide "Id", "ZuId" and "FileUrl"; "UserId" is optional.
        /// </summary>
        public LitJson.JsonData ZPObj;
        /// <summary>
        /// Filled by Init: one item per character of the title and of the author, and one item per
        /// '$'-separated verse line, each holding its own character list.
        /// </summary>
        GList List_Title, List_ZuoZhe, List_Shi;
        /// <summary>
        /// Background and fill of the progress bar; Slider.scaleX holds the played fraction from 0
        /// to 1 and is also read back to place ScrollBall.
        /// </summary>
        GLoader Sliderbg, Slider;
        GButton Btn_Play;
        /// <summary>
        /// Last touch point on the progress bar, converted into the local coordinates of the bar's
        /// parent.
        /// </summary>
        Vector2 MouseLocalPos;
        GTextField Text_Time;
        /// <summary>
        /// Shared by two views: the WeiXin likes (AddWeiXinZan) and the messages (AddLiuYan); the
        /// rating list below is hidden whenever this one is shown, and the reverse.
        /// </summary>
        GList List_ZanCom;
        GList List_PingJiaCom;
        GButton Btn_PingJia, Btn_dianzan;
        /// <summary>
        /// Follow state as the server reported it in Init; the Android binding path restores the
        /// button to this value.
        /// </summary>
        bool isguanzhu;
        GTextField Text_Zan, Text_HaoPing;
        GButton Btn_GuanZhu;
        /// <summary>
        /// Set from the server in Init and set again when the flower panel pops up in Update; while
        /// true, the panel does not pop up again and ReturnFun skips the automatic flower send.
        /// </summary>
        bool iszan;
        /// <summary>
        /// When true, playback from the start runs TangShiLingDu, and Update advances playTime only
        /// while audio plays.
        /// </summary>
        bool isLingDu;
        /// <summary>
        /// Flower count read in Init; after a send, the shown count is this base plus the amount
        /// sent, with no re-fetch.
        /// </summary>
        int Zan;
        /// <summary>
        /// Author id as text, compared with GlobalData.Uid to decide whether a restricted avatar
        /// may be shown.
        /// </summary>
        public string userid;
        /// <summary>
        /// trans opens and closes the message panel, and trans1 the flower panel; both are the "t0"
        /// transition of their component.
        /// </summary>
        Transition trans,trans1;
        string mp3url = "";
        GTextField Text_Message;
        GImage ScrollBall;
        string biaoti;
        /// <summary>
        /// Seconds spent in the current highlight step; TangShiLingDu resets it at each step and
        /// Update advances it.
        /// </summary>
        float playTime;
        /// <summary>
        /// '|'-separated durations in seconds: entry 0 for the title, entry 1 for the author, and
        /// entry 2+i for verse line i.
        /// </summary>
        string interval;
        /// <summary>
        /// Index of the verse line that is highlighted now; -1 before the first line is reached.
        /// </summary>
        int ShiScrollNum = -1;
        /// <summary>
        /// After Init this holds the poem response, not the user response, and TangShiLingDu reads
        /// "ju1" from it to count the lines.
        /// </summary>
        LitJson.JsonData jd;
        /// <summary>
        /// Taken in Start as the fourth AudioSource on the AudioMananger object; the clip stays
        /// null until the recording has been downloaded.
        /// </summary>
        AudioSource audioSource;
        AudioClip recordedClip;
        /// <summary>
        /// Link sent by the two share buttons.
        /// </summary>
        string shareurl = "";
        /// <summary>
        /// Binding overlay created on demand by the follow button; disposed by its close button or
        /// when GetWXToken gets a result.
        /// </summary>
        GComponent BuildWeiXin;

        // Start is called before the first frame update
        public void Start()
        {
            // Index 3 selects the fourth AudioSource on that object. Clearing the clip makes the
            // first PlayRecodeAudio call download the recording instead of replaying an older one.
            audioSource = GameObject.Find("AudioMananger").GetComponents<AudioSource>()[3];
            audioSource.clip = null;
            zpid = ZPObj["Id"].ValueAsInt();
            zuid = ZPObj["ZuId"].ValueAsInt();
            // Without "UserId", userid stays null and is passed on as null to GetWorkUserInfo and
            // to the follow requests.
            if (ZPObj["UserId"] != null)
            {
                userid = ZPObj["UserId"].ValueAsInt().ToString();
            }
            mp3url = ZPObj["FileUrl"].ValueAsString();
            string url = "https://share.example/ReaderShareApp/" + zpid + "/";
            // The share link is the base link followed by the text GlobalData.BuildMd5 returns;
            // only the share buttons use it.
            shareurl = url + GlobalData.BuildMd5("id=zpid");
            Debug.Log(url);
            Debug.Log(shareurl);
            Debug.Log("mp3url:" + mp3url);
            // These three requests are queued before StartLoad, so the same load fetches them with
            // the UI package; Init then reads them by the names "GetZuWordInfo", "GetWorkUserInfo"
            // and "GetWorkAllFlowers".
            XmlCommand.GetZuWordInfo(zuid, loader);
            XmlCommand.GetWorkUserInfo(userid, loader, zpid, 0);
            XmlCommand.GetWorkAllFlowers(zpid, loader);
            // A web build downloads the UI package as an asset bundle; in both branches a failed
            // load leaves through ReturnFun.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "otherwork.unity3d", "", false, "");
                loader.StartLoad(delegate
                {
                    // The bundle is read back with the same key that was used to queue it.
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "otherwork.unity3d", false));
                    ShowUI();
                }, delegate
                {
                    ReturnFun();
                }, true, false);
            }
            else
            {
                // A local build adds the package from local resources, but StartLoad is still
                // needed so the queued data requests finish before ShowUI reads them.
                AddGuiResByLocal("otherwork");
                loader.StartLoad(ShowUI, delegate
                {
                    ReturnFun();
                }, true, false);

            }
           
        }

        /// <summary>
        /// Runs only after a successful load, because Init reads the loader's response strings.
        /// Puts the OtherWork component on screen, wires every handler, then fills the content and
        /// registers the TV focus frames.
        /// </summary>
        void ShowUI()
        {
        
            AddGuiToScreen("OtherWork", "OtherWork");
            // The share buttons are shown and wired only when WeiXin is installed; otherwise they
            // keep their state from the package.
            if (GlobalData.IsWeiXinInstall) {
                contentPane.GetChild("Btn_Friend").visible = true;
                contentPane.GetChild("Btn_FriendCircle").visible = true;
 
                contentPane.GetChild("Btn_Friend").onClick.Add(OnClick);
                contentPane.GetChild("Btn_FriendCircle").onClick.Add(OnClick);
            }
           
        

            // The rating tab starts selected and untouchable, matching the rating list Init shows
            // through AddPinJia. Each tab click swaps touchable between the two tabs, so the
            // active tab cannot be clicked again.
            Btn_PingJia = contentPane.GetChild("Btn_PingJia").asButton;
            Btn_PingJia.onClick.Add(OnClick);

            Btn_PingJia.touchable = false;
            Btn_PingJia.selected = true;

            trans1 = contentPane.GetChild("Com_DianZan").asCom.GetTransition("t0");
            trans = contentPane.GetChild("Com_LiuYan").asCom.GetTransition("t0");
            Text_Message = contentPane.GetChild("Com_LiuYan").asCom.GetChild("Text_Message").asTextField;
            contentPane.GetChild("Btn_LiuYan").onClick.Add(OnClick);
            contentPane.GetChild("Com_LiuYan").asCom.GetChild("Btn_Send").onClick.Add(OnClick);
            Btn_dianzan = contentPane.GetChild("Btn_dianzan").asButton;
            Btn_dianzan.onClick.Add(OnClick);
            Btn_dianzan.touchable = true;
            Btn_dianzan.selected = false;
            List_Title = contentPane.GetChild("List_Title").asList;
            List_ZuoZhe = contentPane.GetChild("List_ZuoZhe").asList;
            List_Shi = contentPane.GetChild("List_Shi").asList;
            Text_Time = contentPane.GetChild("Text_Time").asTextField;
            Text_Time.text = "00:00";
            Sliderbg = contentPane.GetChild("Mp3Progress").asCom.GetChild("bg").asLoader;
            Slider = contentPane.GetChild("Mp3Progress").asCom.GetChild("Silder").asLoader;
            Btn_Play = contentPane.GetChild("Btn_Play").asButton;
            Btn_Play.onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);

            // Both the fill and its background take touches, so a tap anywhere on the bar seeks
            // through onSilderClick.
            Slider.onTouchBegin.Add(onSilderClick);
            Sliderbg.onTouchBegin.Add(onSilderClick);
            Btn_GuanZhu = contentPane.GetChild("Btn_GuanZhu").asButton;
            Btn_GuanZhu.onClick.Add(OnClick);
            // On TV the follow button is hidden.
            if (IsTv) {
                Btn_GuanZhu.visible = false;
            }
            Text_Zan = contentPane.GetChild("Text_Zan").asTextField;
            Text_HaoPing = contentPane.GetChild("Text_HaoPing").asTextField;
            ScrollBall = contentPane.GetChild("Mp3Progress").asCom.GetChild("ScrollBall").asImage;

            // The three flower buttons: hovering over button n selects buttons 1 to n, leaving
            // clears all three, and clicking sends n flowers.
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").onRollOver.Add(OnTouch);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").onRollOver.Add(OnTouch);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua3").onRollOver.Add(OnTouch);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").onRollOut.Add(OnTouchOut);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").onRollOut.Add(OnTouchOut);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua3").onRollOut.Add(OnTouchOut);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").onClick.Add(OnClick);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").onClick.Add(OnClick);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua3").onClick.Add(OnClick);
            // Closing the flower panel sends 3 flowers, the same amount as the third button.
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Btn_DianZanClose").onClick.Add(OnClick);

            Init();
            AddTVFarme();
            
        }

        /// <summary>
        /// Registers the five main controls with the base class's focus-frame handling, used on TV.
        /// </summary>
        void AddTVFarme() {
            AddFarme(contentPane.GetChild("Btn_Return"),false);
            AddFarme(Btn_Play, false);
            AddFarme(Btn_PingJia, false);
            AddFarme(Btn_dianzan, false);
            AddFarme(Btn_GuanZhu, false);        
        }


        /// <summary>
        /// Rebuilds the screen from the loader's current responses, and is called again after a
        /// message is sent. The lists are returned to the pool first, so a second call does not add
        /// items twice.
        /// </summary>
        void Init() {
            List_Title.RemoveChildrenToPool();

            List_ZuoZhe.RemoveChildrenToPool();

            List_Shi.RemoveChildrenToPool();
  


            // The first parse reads the author's profile; jd is replaced with the poem data
            // further down.
            jd = LitJson.JsonMapper.ToObject(loader.GetString("GetWorkUserInfo",true));
            isLingDu = jd["Data"]["IsLingDu"].ValueAsBoolean();
            // Age is 1 when there is no birthday.
            int age = 1;
            if (jd["Data"]["Birthday"] != null)
            {
                // Birthday text is split at the first space, and the date part at '-' into year,
                // month and day. If the year difference is 8 and today's month and day come before
                // the birth month and day, the result is 7.
                int year = int.Parse(((jd["Data"]["Birthday"].ValueAsString().Split(' '))[0]).Split('-')[0]);
                int month = int.Parse(((jd["Data"]["Birthday"].ValueAsString().Split(' '))[0]).Split('-')[1]);
                int day = int.Parse(((jd["Data"]["Birthday"].ValueAsString().Split(' '))[0]).Split('-')[2]);
                DateTime dt = System.DateTime.Now;
                age = dt.Year - year;
                if (dt.Month < month || (dt.Month == month && dt.Day < day)) { age--; }
                // A birthday in the future would give a negative age; it is shown as 0.
                if (age <= 0) { age = 0; }
            }     
            isguanzhu = jd["Data"]["IsGuanZhu"].ValueAsBoolean();
            if (isguanzhu)
            {
                Btn_GuanZhu.selected = true;
            }
            else
            {
                Btn_GuanZhu.selected = false;
            }


            // A work the viewer has already rated never shows the automatic flower panel.
            iszan = jd["Data"]["IsZan"].ValueAsBoolean();
            Zan = jd["Data"]["Flower"].ValueAsInt();
            // Shows the raw "Flower" value from the response.
            Text_Zan.text = "" + jd["Data"]["Flower"];
            Text_HaoPing.text = "" + jd["Data"]["GoodRate"];
            contentPane.GetChild("Text_AgeAndName").asTextField.text = "" + age + "岁  " + jd["Data"]["NickName"];
            // Avatar rule: an IsFace of 2 or more is shown to anyone, and 1 only to the author.
            // Otherwise the face still loads when the response's UserId matches the viewer, the
            // default image loads when UserId is absent, and nothing loads when UserId is present
            // but different.
            if (jd["Data"]["IsFace"].ValueAsInt() >= 2 || (jd["Data"]["IsFace"].ValueAsInt() == 1 && GlobalData.Uid == userid))
            {
                Debug.Log("头像:" + jd["Data"]["Face"].ValueAsString());
                (contentPane.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"]["Face"].ValueAsString(), false);
            }
            else
            {
                if (jd["Data"]["UserId"] != null)
                {
                    if (GlobalData.Uid == jd["Data"]["UserId"].ValueAsString()) {
                        (contentPane.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"]["Face"].ValueAsString(), false);
                    }                
                }
                else
                {
                    (contentPane.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "default.png", false);
                }
            }
            // An empty or missing city shows the fixed placeholder text.
            if (!string.IsNullOrEmpty(jd["Data"]["City"].ValueAsString()))
            {
                contentPane.GetChild("Text_Address").asTextField.text = jd["Data"]["City"].ValueAsString();
            }
            else {
                contentPane.GetChild("Text_Address").asTextField.text = "未填写城市";
            }
            if (jd["Data"]["Sex"] != null)
            {
                // Btn_XB is selected when Sex equals the single literal checked here and cleared
                // for any other value; a missing Sex leaves the button as it was.
                if (jd["Data"]["Sex"].ValueAsString() == "男")
                {
                    contentPane.GetChild("Btn_XB").asButton.selected = true;
                }
                else
                {
                    contentPane.GetChild("Btn_XB").asButton.selected = false;
                }
            }

            if (jd["Data"]["AddTime"] != null)
            {
                contentPane.GetChild("Text_AddTime").asTextField.text = jd["Data"]["AddTime"].ValueAsString();
            }


            // Now the poem response; it stays in the field because TangShiLingDu needs the line
            // count from "ju1".
            jd = LitJson.JsonMapper.ToObject(loader.GetString("GetZuWordInfo",true));
            biaoti = jd["Data"]["biaoti"].ValueAsString();
            // Punctuation and space characters in the title and author that get no pinyin and use
            // up no pinyin entry.
            char[] pingjia = { '》', '《', '>', '<', '！', '？', '）', '（', ')', ')', '】', '【', ' ', ']', '[', ',', '.', '?', '!', '\'', '\"', '·' };
            //pingyin
            int pyindex = 0;

            // Read here, before the coroutine can start, because TangShiLingDu parses this string.
            interval = jd["Data"]["interval"].ValueAsString();
            for (int i = 0; i < biaoti.Length; i++)
            {
                GComponent com = List_Title.AddItemFromPool().asCom;

                // With the pinyin switch off, no pinyin text is shown at all.
                if (GlobalData.PinYinSwitch)
                {
                    if (Array.IndexOf(pingjia, biaoti.ToCharArray()[i]) >= 0)
                    {
                        com.GetChild("Text_PY").visible = false;
                    }
                    else
                    {
                        com.GetChild("Text_PY").visible = true;
                        com.GetChild("Text_PY").asTextField.text = jd["Data"]["biaoti_py"].ValueAsString().Split('|')[pyindex];
                        pyindex++;
                    }
                }
                else
                {
                    com.GetChild("Text_PY").visible = false;
                }
                com.GetChild("Text_Zi").asTextField.text = biaoti.ToCharArray()[i].ToString();
                // Longer titles are shrunk to fit: 9 characters get a column gap of -10, 10 get
                // -13, and 11 or more get -15, each with items scaled to 0.9. Shorter titles keep
                // the package layout.
                if (biaoti.Length == 9)
                {
                    com.scale = new Vector2(0.9f, 0.9f);
                    List_Title.columnGap = -10;
                }
                else if (biaoti.Length == 10)
                {
                    com.scale = new Vector2(0.9f, 0.9f);
                    List_Title.columnGap = -13;
                }
                else if (biaoti.Length >= 11)
                {
                    com.scale = new Vector2(0.9f, 0.9f);
                    List_Title.columnGap = -15;
                }


            }
            // The author uses its own pinyin list, so the counter starts again at 0.
            pyindex = 0;
            string zuozhe = jd["Data"]["zuozhe"].ValueAsString();
            string zuozhe_py = jd["Data"]["zuozhe_py"].ValueAsString();
            Debug.Log(zuozhe_py);
            for (int i = 0; i < zuozhe.Length; i++)
            {
                GComponent com = List_ZuoZhe.AddItemFromPool().asCom;
                if (GlobalData.PinYinSwitch)
                {
                    if (Array.IndexOf(pingjia, zuozhe.ToCharArray()[i]) >= 0)
                    {
                        // Marks a punctuation character in the author text that is given no
                        // pinyin.
                        Debug.Log("是特殊符号");
                        com.GetChild("Text_PY").visible = false;
                    }
                    else
                    {
                        com.GetChild("Text_PY").visible = true;
                        com.GetChild("Text_PY").asTextField.text = zuozhe_py.Split('|')[pyindex];
                        pyindex += 1;
                    }
                }
                else {
                    com.GetChild("Text_PY").visible = false;
                }
                com.GetChild("Text_Zi").asTextField.text = zuozhe.ToCharArray()[i].ToString();
            }

            // Verse lines are separated by '$', while "ju1_py" is one '|' list that runs across
            // all the lines.
            string ju1 = jd["Data"]["ju1"].ValueAsString();
            string ju1_py = jd["Data"]["ju1_py"].ValueAsString();

            // pinyinindex counts every character across all lines, starting at -1 so the first one
            // is 0. index counts the punctuation seen so far, so pinyinindex - index is this
            // character's pinyin slot. In "AB,C", 'C' has pinyinindex 3 and index 1, so it takes
            // slot 2.
            int pinyinindex = -1;
            int index = 0;
            for (int i = 0; i < ju1.Split('$').Length; i++)
            {
                Debug.Log(ju1.Split('$')[i]);
                GComponent com = List_Shi.AddItemFromPool().asCom;
                // Each pooled line item keeps its inner list, which is emptied before the line's
                // characters are added.
                com.GetChild("List_Line").asList.RemoveChildrenToPool();
                string ju1_Line = ju1.Split('$')[i];
                // Spaces are removed before layout, so they get no item and no pinyin slot.
                ju1_Line = ju1_Line.Replace(" ", "");
                for (int j = 0; j < ju1_Line.ToCharArray().Length; j++)
                {
                    if (j < ju1_Line.ToCharArray().Length)
                    {
                        pinyinindex += 1;
                    }
                    GComponent com1 = com.GetChild("List_Line").asList.AddItemFromPool().asCom;
                    com1.GetChild("Text_Zi").asTextField.text = ju1_Line.ToCharArray()[j].ToString();
                    if (GlobalData.PinYinSwitch)
                    {
                        if (j < ju1_Line.ToCharArray().Length)
                        {
                            // The regex strips punctuation from the single character; if something
                            // is left, the character is one that carries pinyin. This set is wider
                            // than the pingjia array used for the title and author.
                            if (!string.IsNullOrEmpty(Regex.Replace(com1.GetChild("Text_Zi").asTextField.text, @"[\[ \] \^ \-_*×――(^)（^）$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\""‘’“”-]", "")))
                            {
                                com1.GetChild("Text_PY").visible = true;
                                com1.GetChild("Text_PY").asTextField.text = ju1_py.Split('|')[pinyinindex-index];
                            }
                            else
                            {
                                Debug.Log("是标点符号");
                                com1.GetChild("Text_PY").visible = false;
                                // A punctuation mark moves index up, so the characters after it
                                // still line up with the pinyin list.
                                index += 1;
                            }

                        }
                        else
                        {
                            com1.GetChild("Text_PY").visible = false;
                        }
                    }
                    else
                    {
                        com1.GetChild("Text_PY").visible = false;
                    }
                }
            }
            // Shows the rating list from the "GetWorkAllFlowers" response that was loaded with the
            // screen.
            AddPinJia();

            // The first call finds no clip and downloads it; the play button is then marked as
            // playing.
            PlayRecodeAudio();
            Btn_Play.selected = true;


        }

        public IEnumerator TangShiLingDu()
        {
            // Resets the line cursor and hides every highlight, so a restarted run begins with
            // nothing lit.
            ShiScrollNum = -1;
            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
            }
            for (int i = 0; i < List_ZuoZhe.numChildren; i++)
            {
                List_ZuoZhe.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
            }
            for (int i = 0; i < List_Shi.numChildren; i++)
            {
                List_Shi.GetChildAt(i).asCom.GetChild("Panel_Line").visible = false;
            }

            // Title highlights are made visible at alpha 0.
            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").alpha = 0;
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = true;
            }
            // Each step resets the clock before it waits, so the durations are relative and do not
            // add up.
            playTime = 0;
            yield return new WaitUntil(()=> {
                return playTime > float.Parse(interval.Split('|')[0]);
            });
            // When the title time is up, the title highlight goes off and the author's comes on.
            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
            }
            for (int i = 0; i < List_ZuoZhe.numChildren; i++)
            {

                List_ZuoZhe.GetChildAt(i).asCom.GetChild("Panel_Zi").alpha = 0;
                List_ZuoZhe.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = true;
            }
            playTime = 0;
            yield return new WaitUntil(() => {
                return playTime > float.Parse(interval.Split('|')[1]);
            });
            // Line i turns off the author highlight (i = 0) or the previous line's, scrolls the
            // list to line i, shows it, then waits for entry 2+i.
            for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
            {
                ShiScrollNum++;
                if (ShiScrollNum == 0)
                {
                    for (int j = 0; j < List_ZuoZhe.numChildren; j++)
                    {
                        List_ZuoZhe.GetChildAt(j).asCom.GetChild("Panel_Zi").visible = false;
                    }
                }
                else if (ShiScrollNum > 0)
                {
                    List_Shi.GetChildAt(ShiScrollNum - 1).asCom.GetChild("Panel_Line").visible = false;
                }
                List_Shi.ScrollToView(ShiScrollNum);
         
                List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").alpha = 0;
                List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = true;
                playTime = 0;
                yield return new WaitUntil(() =>
                {
                    return playTime > float.Parse(interval.Split('|')[2+i]);
                });

            }
            // After the last line's time, its highlight is hidden too.
            List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = false;
        }

        /// <summary>
        /// Shows the WeiXin likes from the "GetWeixinZan" response in List_ZanCom and hides the
        /// rating list. Each entry supplies "headimgurl", "nickname" and "AddTime".
        /// </summary>
        void AddWeiXinZan() {
            if (List_PingJiaCom == null)
            {
                List_PingJiaCom = contentPane.GetChild("List_PingJiaCom").asList;
            }
            List_PingJiaCom.visible = false;
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(loader.GetString("GetWeixinZan", true));
            List_ZanCom = contentPane.GetChild("List_ZanCom").asList;
            List_ZanCom.visible = true;
            List_ZanCom.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"].Count; i++)
            {
                GComponent com = List_ZanCom.AddItemFromPool().asCom;
                (com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"].ValueAsArray()[i]["headimgurl"].ValueAsString(), false);
                com.GetChild("Text_Name").asTextField.text = jd["Data"].ValueAsArray()[i]["nickname"].ValueAsString();
                com.GetChild("Text_Time").asTextField.text = jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
            }

        }
        /// <summary>
        /// Shows the work's messages from the "GetWorkMessage" response in List_ZanCom. Avatars
        /// follow the same IsFace rule as the author's, except that any case not allowed falls back
        /// to the default image.
        /// </summary>
        void AddLiuYan()
        {
            if (List_PingJiaCom != null) {
                List_PingJiaCom.visible = false;
            }          
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(loader.GetString("GetWorkMessage",true));
            List_ZanCom = contentPane.GetChild("List_ZanCom").asList;
            List_ZanCom.visible = true;
            List_ZanCom.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"].Count; i++)
            {
                
                
                GComponent com = List_ZanCom.AddItemFromPool().asCom;
                com.GetChild("Text_Message").asTextField.text = jd["Data"].ValueAsArray()[i]["Message"].ValueAsString();
                if (jd["Data"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2)
                {
                    (com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"].ValueAsArray()[i]["Face"].ValueAsString(), false);
                }
                else if (jd["Data"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1 && jd["Data"].ValueAsArray()[i]["UserId"].ValueAsString() == GlobalData.Uid)
                {
                    (com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"].ValueAsArray()[i]["Face"].ValueAsString(), false);
                }
                else
                {
                    (com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "default.png", false);
                }
                com.GetChild("Text_Time").asTextField.text = jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
                com.GetChild("Text_Name").asTextField.text = jd["Data"].ValueAsArray()[i]["NickName"].ValueAsString();
            }
        }
        /// <summary>
        /// Shows the flower ratings from the "GetWorkAllFlowers" response and hides List_ZanCom.
        /// The list is looked up if it is still unset, because Init calls this before either tab
        /// has been clicked.
        /// </summary>
        void AddPinJia()
        {
            if (List_ZanCom == null)
            {
                List_ZanCom = contentPane.GetChild("List_ZanCom").asList;
            }
            List_ZanCom.visible = false;
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(loader.GetString("GetWorkAllFlowers", true));
            List_PingJiaCom = contentPane.GetChild("List_PingJiaCom").asList;
            List_PingJiaCom.visible = true;
            List_PingJiaCom.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"].Count; i++)
            {
                GComponent com = List_PingJiaCom.AddItemFromPool().asCom;
                if (jd["Data"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2)
                {
                    (com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"].ValueAsArray()[i]["Face"].ValueAsString(), false);
                }
                else if (jd["Data"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1 && jd["Data"].ValueAsArray()[i]["UserId"].ValueAsString() == GlobalData.Uid)
                {
                    (com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"].ValueAsArray()[i]["Face"].ValueAsString(), false);
                }
                else
                {
                    (com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "default.png", false);
                }
                com.GetChild("Text_Name").asTextField.text = jd["Data"].ValueAsArray()[i]["NickName"].ValueAsString();
                // Only the date part of "AddTime", the text before the first space, is shown.
                com.GetChild("Text_Time").asTextField.text = jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[0];
                // All three stars are hidden first, then the first "Stars" of them are shown; a
                // value of 2 shows Img_Zan1 and Img_Zan2.
                for (int j = 0; j < 3; j++)
                {
                    com.GetChild("Img_Zan" + (j + 1)).visible = false;
                }
                for (int j = 0; j < jd["Data"].ValueAsArray()[i]["Stars"].ValueAsInt(); j++)
                {
                    com.GetChild("Img_Zan" + (j + 1)).visible = true;
                }

            }
        }
        /// <summary>
        /// Seeking works only while playing. The touch is converted to the bar's parent space; the
        /// fill fraction is x / Slider.width and the audio time is that fraction of the clip. For x
        /// = 150, width 300 and a 60 s clip, the fraction is 0.5 and playback jumps to 30 s.
        /// playTime is not changed by a seek.
        /// </summary>
        void onSilderClick(EventContext e)
        {
            if (!audioSource.isPlaying) { return; }
            Debug.Log("inputX:" + e.inputEvent.x);
            Debug.Log("inputY:" + e.inputEvent.y);
            MouseLocalPos = Sliderbg.parent.GlobalToLocal(new Vector2(e.inputEvent.x, e.inputEvent.y));
            Slider.scaleX = MouseLocalPos.x / Slider.width;
            audioSource.time = Slider.scaleX * audioSource.clip.length;
            // Centres the ball on the end of the fill.
            ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
        }

        /// <summary>
        /// Hover on a flower button: the number is what remains of the name after removing
        /// everything but digits and dots, so "Btn_Hua2" gives 2. Buttons 1 to that number are
        /// selected; higher buttons are left as they are.
        /// </summary>
        void OnTouch(EventContext e) {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            if (name.Substring(0, 7) == "Btn_Hua")
            {
                int type = int.Parse(Regex.Replace(name, @"[^0-9.]+", ""));
                Debug.Log(type);
                if (type == 3)
                {
                    contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").asButton.selected = true;
                    contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").asButton.selected = true;
                    contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua3").asButton.selected = true;
                }
                else if (type == 2)
                {
                    contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").asButton.selected = true;
                    contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").asButton.selected = true;
                }
                else if (type == 1)
                {
                    contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").asButton.selected = true;
                }
            }
        }
        /// <summary>
        /// Leaving any flower button clears all three selections.
        /// </summary>
        void OnTouchOut(EventContext e)
        {

            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").asButton.selected = false;
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").asButton.selected = false;
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua3").asButton.selected = false;
           
        }
        /// <summary>
        /// Handles every wired button by its object name; flower buttons are matched by their
        /// 7-character prefix before the switch and return early.
        /// </summary>
        void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            if (name.Substring(0, 7) == "Btn_Hua")
            {
                int type = int.Parse(Regex.Replace(name, @"[^0-9.]+", ""));
                // The shown count is the Init value plus this send; a base of 10 and Btn_Hua2
                // shows 12 after the send succeeds.
                int zan = Zan + type;
                (e.sender as GButton).selected = true;
                // A failed send disposes this screen. A successful one refreshes an OtherTSWork
                // screen if it is present.
                XmlCommand.SendFlowers(zpid, type, loader);
                loader.StartLoad(()=> {
                    Text_Zan.text = "赞:" + zan;
                    if (GlobalData.Instance.gameObject.GetComponent<OtherTSWork>() != null)
                    {
                        GlobalData.Instance.gameObject.GetComponent<OtherTSWork>().RefreshState();
                    }          
                }, delegate {
                    Dispose(false);
                });
                // The panel closes at once, whatever the result of the request; iszan was already
                // set when Update opened the panel.
                trans1.PlayReverse(delegate { contentPane.GetChild("Com_DianZan").asCom.visible = false; });
                return;
            }        
            switch (name)
            {
                // Switches to the rating tab and fetches the ratings again before rebuilding the
                // list.
                case "Btn_PingJia":
                    {
                        Btn_PingJia.touchable = false;
                        Btn_PingJia.selected = true;
                        Btn_dianzan.touchable = true;
                        Btn_dianzan.selected = false;
                        XmlCommand.GetWorkAllFlowers(zpid, loader);
                        loader.StartLoad(AddPinJia, delegate {
                            ReturnFun();
                        }, false, true); 
                       
                    }
                    break;
                // Switches to the likes tab; the list is built only after "GetWeixinZan" arrives.
                case "Btn_dianzan":
                    {
                        Btn_dianzan.touchable = false;
                        Btn_dianzan.selected = true;
                        Btn_PingJia.touchable = true;
                        Btn_PingJia.selected = false;
                        XmlCommand.GetWeixinZan(zpid, loader);
                        loader.StartLoad(AddWeiXinZan,delegate {
                            ReturnFun();
                        }, false, true);
                      
                    }
                    break;
                case "Btn_Return":
                    {

                        ReturnFun();
                    }
                    break;
               
                // The same button toggles play and pause; see PlayRecodeAudio.
                case "Btn_Play":
                    {
                        PlayRecodeAudio();
                    }
                    break;
                case "Btn_GuanZhu":
                    {
                        // On Android without a bound WeiXin account, the click's toggle is undone
                        // by resetting the button to the server's follow state, and a binding path
                        // is offered. Everywhere else, GuanZhuClick sends follow or unfollow based
                        // on the new selection.
                        if (!GlobalData.isBuildWeiXin && Application.platform == RuntimePlatform.Android)
                        {
                            if (isguanzhu)
                            {
                                Btn_GuanZhu.selected = true;
                            }
                            else
                            {
                                Btn_GuanZhu.selected = false;
                            }
                            // Web and TV builds cannot bind, so they only show a tip; the focus
                            // frames are hidden while it is open and restored when it closes.
                            if (IsWeb || IsTv)
                            {
                                HideAllFarme();
                                GlobalData.Instance.popTip.Show("根据网络安全法规定，请先到移动设备上绑定微信才能使用该功能！", PopType.POPTYPE_RIGTH_CLOSE, null, delegate {
                                    ShowAllFarme();
                                }, "", 0);
                            }
                            else {
                                if (!GlobalData.IsWeiXinInstall)
                                {
                                    HideAllFarme();
                                    GlobalData.Instance.popTip.Show("您的设备没有安装微信,不能使用此功能！", PopType.POPTYPE_RIGTH_CLOSE, null, ShowAllFarme, "", 0);
                                }
                                else
                                {
                                    // The binding overlay is sized to the whole screen and added
                                    // on top of this screen.
                                    BuildWeiXin = UIPackage.CreateObject("Public", "BuildWeiXin").asCom;
                                    BuildWeiXin.width = contentPane.width;
                                    BuildWeiXin.height = contentPane.height;
                                    contentPane.AddChild(BuildWeiXin);
                                    BuildWeiXin.GetChild("Btn_Close").onClick.Add(delegate () {
                                        BuildWeiXin.Dispose();
                                    });
                                    // Starts the platform login; a successful bind later comes
                                    // through GetWXToken.
                                    BuildWeiXin.GetChild("Btn_BuildWeiXin").onClick.Add(delegate () {
                                        OnWeinXinLogin();
                                    });
                                }
                            }                          
                            

                        }
                        else {
                            GuanZhuClick();
                        }
                       
                    }
                    break;
                case "Btn_LiuYan":
                    {
                        // Opens the message panel; Btn_Send closes it again.
                        trans.Play();
                    }
                    break;
                case "Btn_Send":
                    {
                        // Messages shorter than 5 characters show a tip and send nothing; the
                        // panel stays open.
                        if (Text_Message.text.Length<5)
                        {
                            GlobalData.Instance.popTip.Show("留言太短，请重新编辑!", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
                            return;
                        }
                        XmlCommand.SendWorkMessage(zpid, Text_Message.text, loader);
                        // After sending, the data requests are queued again, Init rebuilds the
                        // whole screen from the fresh responses and the messages are shown.
                        loader.StartLoad(delegate
                        {
                            XmlCommand.GetZuWordInfo(zuid, loader);
                            XmlCommand.GetWorkUserInfo(userid, loader, zpid, 0);
                            XmlCommand.GetWorkAllFlowers(zpid, loader);
                            XmlCommand.GetWorkMessage(zpid, loader);
                            loader.StartLoad(delegate
                            {
                                Init();
                                AddLiuYan();
                            }, ReturnFun, false, true);
                            // The panel closes and the success tip appears as soon as the send
                            // succeeds, while the refresh load is still running.
                            trans.PlayReverse(null );
                            GlobalData.Instance.popTip.Show("留言成功!", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
                        }, null, true, false);

                    }
                    break;
                case "Btn_DianZanClose":
                    {
                        // Closing the flower panel counts as a full 3-flower rating, with the same
                        // count update and refresh as a flower button.
                        XmlCommand.SendFlowers(zpid, 3, loader);
                        loader.StartLoad(delegate
                        {
                            int zan = Zan + 3;
                            Text_Zan.text = "赞:" + zan;
                            if (GlobalData.Instance.gameObject.GetComponent<OtherTSWork>() != null)
                            {
                                GlobalData.Instance.gameObject.GetComponent<OtherTSWork>().RefreshState();
                            }
                        }, delegate
                        {
                            ReturnFun();
                        }, false, true);
                        trans1.PlayReverse(delegate { contentPane.GetChild("Com_DianZan").asCom.visible = false; });
                    }
                    break;
                case "Btn_Friend":
                    {
                        // Type 0 shares to a friend and type 1 to the friend circle; the two calls
                        // also differ in icon name.
                        WeiXinShare(0,shareurl, "ICON1.png", " 唐诗领读员评选活动，感谢大家的支持和分享！", "我家宝宝上传了唐诗朗读作品《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
                    }
                    break;
                case "Btn_FriendCircle":
                    {
                        WeiXinShare(1,shareurl, "ICON2.png", "唐诗领读员评选活动，感谢大家的支持和分享！", "我家宝宝上传了唐诗朗读作品《" + biaoti + "》，邀请大家都来听一听哦~", Application.streamingAssetsPath + "/ICON.png");
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts the WeiXin login on Android or iOS; on any other platform it does nothing.
        /// </summary>
        private void OnWeinXinLogin()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                GlobalData.OnWeiXinLoginClick();
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GlobalData.WeiXinLogin();
            }
        }

        /// <summary>
        /// Sends the login code with Bind. Code 0 marks the account as bound, then flips
        /// Btn_GuanZhu and calls GuanZhuClick, so the follow action that needed binding goes
        /// through. If not following, the click reset the button to false, the flip makes it true,
        /// and FollowUser is sent. Any other code shows the server's "Msg".
        /// </summary>
        public void GetWXToken(string code) {
            XmlCommand.Bind(code, "xbmsz", loader);
            loader.StartLoad(() => {
                LitJson.JsonData jd = LitJson.JsonMapper.ToObject(loader.GetString("Bind", true));
                if (jd["Code"].ValueAsInt() == 0) {
                    if (BuildWeiXin != null)
                    {
                        BuildWeiXin.Dispose();
                    }
                    GlobalData.isBuildWeiXin = true;
                    Btn_GuanZhu.selected = !Btn_GuanZhu.selected;
                    GuanZhuClick();
                }
                else {
                    if (BuildWeiXin != null)
                    {
                        BuildWeiXin.Dispose();
                    }
                    GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
                }
            }, () => {
                ReturnFun();
            }, true, false);
        }

        /// <summary>
        /// The button's current selection picks the request: selected sends FollowUser, cleared
        /// sends UnFollowUser. A failed request leaves through ReturnFun.
        /// </summary>
        void GuanZhuClick()
        {
            if (Btn_GuanZhu.selected)
            {
                XmlCommand.FollowUser(userid, loader);
                loader.StartLoad(delegate
                {
                    LitJson.JsonData jd = LitJson.JsonMapper.ToObject(loader.GetString("FollowUser",true));

                }, delegate {
                    ReturnFun();
                }, false, true);
            }
            else
            {
                XmlCommand.UnFollowUser(userid, loader);
                loader.StartLoad(delegate
                {
                    LitJson.JsonData jd = LitJson.JsonMapper.ToObject(loader.GetString("UnFollowUser",true));


                }, delegate
                {
                    ReturnFun();
                }, false, true);
            }
        }

        /// <summary>
        /// Android receives the icon name and iOS the image path; other platforms share nothing.
        /// </summary>
        public void WeiXinShare(int type,string url,string iconname ,string title,string description, string imgurl) {
            if (Application.platform == RuntimePlatform.Android)
            {
                GlobalData.OnWeiXinShareClick( type, url, iconname, title,  description);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GlobalData.WeiXinShareWeChat(type, url, title, description, imgurl);
            }
         
        }


        /// <summary>
        /// Four states: no clip downloads and plays the recording; stopped at time 0 plays from the
        /// start and restarts the highlights; paused mid-way resumes without restarting them;
        /// playing pauses.
        /// </summary>
        void PlayRecodeAudio()
        {
            if (audioSource.clip == null)
            {
                PlayPostAudioIE();
                return;
            }
            if (!audioSource.isPlaying)
            {
                if (audioSource.time == 0)
                {
                    audioSource.Play();
                    if (isLingDu)
                    {
                        // Stops any earlier highlight run so that only one sequence is driven by
                        // playTime; it also stops any other coroutine running on this component.
                        StopAllCoroutines();
                        StartCoroutine(TangShiLingDu());
                    }
                    return;
                }
                else
                {
                    audioSource.Play();
                    return;
                }


            }
            else
            {
                audioSource.Pause();
            }
        }

        /// <summary>
        /// Queues the recording as audio, then plays it from 0 and starts the highlights if
        /// isLingDu; a failed download leaves through ReturnFun.
        /// </summary>
        public void PlayPostAudioIE()
        {
            Debug.Log("mp3url:" + mp3url);
            loader.AddList(LoadFileType.Audio, mp3url, "");
            loader.StartLoad(() =>
            {
                Debug.Log("连接服务器成功开始播放录音\n");
                audioSource.clip = loader.GetAudio(mp3url, false);
                audioSource.time = 0;
                Debug.Log(audioSource.time);
                Debug.Log(audioSource.clip.length);
                audioSource.Play();
                if (isLingDu)
                {
                    StopAllCoroutines();
                    StartCoroutine(TangShiLingDu());
                }
            }, ReturnFun, false, true);

        }
        /// <summary>
        /// Formats seconds as minutes:seconds with two digits each; hours are worked out but left
        /// out of the result. 75.6 gives "01:15", and 3725 gives hour 1, minute 2, second 5, shown
        /// as "02:05".
        /// </summary>
        string ChangeTime(float time)
        {
            int hour = (int)time / 3600;//时
            int minute = (int)(time - hour * 3600) / 60;//分
            int second = (int)(time - hour * 3600) % 60;//秒
            string h1;
            string m1;
            string s;
            if (hour < 10)
            {
                h1 = "0" + hour;
            }
            else
            {
                h1 = "" + hour;
            }
            if (minute < 10)
            {
                m1 = "0" + minute;
            }
            else
            {
                m1 = "" + minute;
            }
            if (second < 10)
            {
                s = "0" + second;
            }
            else
            {
                s = "" + second;
            }
            return m1 + ":" + s;
        }

        /// <summary>
        /// Runs each frame and does nothing until a clip is loaded. While playing, it keeps the
        /// bar, ball and time text in step with the audio.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (audioSource.clip == null)
            {
                return;
            }
            if (audioSource.isPlaying)
            {
                if (isLingDu)
                {
                    // playTime only moves while audio plays and isLingDu is set, so the highlight
                    // steps pause with the audio.
                    playTime += Time.deltaTime;
                }
                Slider.scaleX = audioSource.time / audioSource.clip.length;
                Text_Time.text = ChangeTime((audioSource.time));
                ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
            }
           
        
            //是否赞
            if (audioSource.time > audioSource.clip.length * 0.8f && !iszan)
            {
                if (IsTv) {
                    return;
                }
                contentPane.GetChild("Com_DianZan").asCom.visible = true;
                trans1.Play();
                contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").asButton.selected = true;
                contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").asButton.selected = true;
                contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua3").asButton.selected = true;
                iszan = true;
            }

            // A time of 0 while not playing is treated as finished or not started: highlights are
            // hidden, the bar and ball return to the start and the play button is cleared.
            // contentPane is checked because this screen may already be disposed.
            if (audioSource.time == 0 && !audioSource.isPlaying)
            {
                if (contentPane == null) { return; }
                for (int i = 0; i < List_Title.numChildren; i++)
                {
                    List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
                }
                for (int i = 0; i < List_ZuoZhe.numChildren; i++)
                {
                    List_ZuoZhe.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
                }
                for (int i = 0; i < List_Shi.numChildren; i++)
                {
                    List_Shi.GetChildAt(i).asCom.GetChild("Panel_Line").visible = false;
                }
                audioSource.time = 0;
                Slider.scaleX = 0;
                ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
                Btn_Play.selected = false;
            }
         
        }

        /// <summary>
        /// Leaves this screen and restores the first parent screen found on GlobalData.Instance,
        /// checking them in the order written in each branch.
        /// </summary>
        void ReturnFun() {
            // On TV, the screen stops and closes at once, with no automatic flowers.
            if (IsTv)
            {
                audioSource.Stop();
                Dispose(false);
                if (GlobalData.Instance.gameObject.GetComponent<OtherTSWork>() != null)
                {
                    GlobalData.Instance.gameObject.GetComponent<OtherTSWork>().ShowAllFarme();
                    GlobalData.Instance.gameObject.GetComponent<OtherTSWork>().contentPane.visible = true;
                }else if (GlobalData.Instance.GetComponent<OtherLeYuanWork>() != null)
                {
                    GlobalData.Instance.GetComponent<OtherLeYuanWork>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<OtherLeYuanWork>().contentPane.visible = true;
                }else if (GlobalData.Instance.GetComponent<TongBanTongXue>() != null)
                {
                    GlobalData.Instance.GetComponent<TongBanTongXue>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<TongBanTongXue>().contentPane.visible = true;
                }
                else if(GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>() != null)
                {
                    GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>().ShowAllFarme();
                    GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>().contentPane.visible = true;
                }
                return;
            }
            if (!iszan)
            {
                // A viewer who has not rated sends 2 or 3 flowers at random, since the int
                // overload of Random.Range excludes its upper bound.
                int type = UnityEngine.Random.Range(2, 4);
                XmlCommand.SendFlowers(zpid, type, loader);
                // The parent is restored only after the send succeeds, and only OtherTSWork is
                // refreshed; a failed send just disposes this screen.
                loader.StartLoad(delegate
                {
                    if (GlobalData.Instance.gameObject.GetComponent<OtherTSWork>() != null)
                    {
                        GlobalData.Instance.gameObject.GetComponent<OtherTSWork>().ShowAllFarme();
                        GlobalData.Instance.gameObject.GetComponent<OtherTSWork>().contentPane.visible = true;
                        GlobalData.Instance.gameObject.GetComponent<OtherTSWork>().RefreshState();
                        Dispose(false);
                    }
                    else if (GlobalData.Instance.GetComponent<OtherLeYuanWork>() != null)
                    {
                        GlobalData.Instance.GetComponent<OtherLeYuanWork>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<OtherLeYuanWork>().contentPane.visible = true;
                        Dispose(false);
                    }
                    else if (GlobalData.Instance.GetComponent<TongBanTongXue>() != null)
                    {
                        GlobalData.Instance.GetComponent<TongBanTongXue>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<TongBanTongXue>().contentPane.visible = true;
                        Dispose(false);
                    }
                    else if (GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>() != null)
                    {
                        GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>().ShowAllFarme();
                        GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>().contentPane.visible = true;
                        Dispose(false);
                    }

                }, delegate {
        
                    Dispose(false);
                }, false, true);
                // Audio stops at once, while the send is still in progress.
                audioSource.Stop();

            }
            else
            {
                // Already rated: stops, disposes and restores the parent without any request.
                audioSource.Stop();
                Dispose(false);
                if (GlobalData.Instance.gameObject.GetComponent<OtherTSWork>() != null)
                {
                    GlobalData.Instance.gameObject.GetComponent<OtherTSWork>().ShowAllFarme();
                    GlobalData.Instance.gameObject.GetComponent<OtherTSWork>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<OtherLeYuanWork>() != null)
                {
                    GlobalData.Instance.GetComponent<OtherLeYuanWork>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<OtherLeYuanWork>().contentPane.visible = true;
                }

                else if (GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>() != null)
                {
                    GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>().ShowAllFarme();
                    GlobalData.Instance.gameObject.GetComponent<PlayerStateUI>().contentPane.visible = true;
                }
            }
        }


        /// <summary>
        /// Adds nothing beyond the base cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
