/*
 * Plays another user's uploaded recording of a rhyme or verse and shows its text, the uploader's
 * profile, flower ratings and WeChat likes. Awake reads the work from the static ZPObj and queues
 * four data requests on the shared loader. It also queues the UI package, and a single StartLoad
 * completes them all. ShowUI then binds the controls, and Init fills the screen and starts the
 * audio. Update moves the progress bar, times the line highlighting run by the TangShiLingDu
 * coroutine and opens the rating panel near the end. ReturnFun closes the screen and shows the
 * caller again, first sending flowers if the user never rated.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    /// <summary>
    /// ZPObj must be set before Awake runs, because Awake reads Id, ZuId and FileUrl from it
    /// without checking for null.
    /// </summary>
    public class OtherWorkTwo : FGUI
    {
        /// <summary>
        /// Work id. It is sent with every flower, message and like request and appears in the share
        /// link path.
        /// </summary>
        private int zpid;
        /// <summary>
        /// Group id that GetZuWordInfo uses to fetch the title, the lines and their timing
        /// intervals.
        /// </summary>
        private int zuid;

        /// <summary>
        /// Set by the calling screen before this component starts; only Awake reads it.
        /// </summary>
        public static LitJson.JsonData ZPObj;
        


        private GList List_Title;
        private GList List_Shi;
        private GLoader Sliderbg;
        private GLoader Slider;
        private GButton Btn_Play;
        private Vector2 MouseLocalPos;
        private GTextField Text_Time;
        private GList List_ZanCom;
        private GList List_PingJiaCom;
        private GButton Btn_PingJia;
        private GButton Btn_dianzan;
        /// <summary>
        /// Follow state as the server reported it in Init. The binding-required branch of OnClick
        /// uses it to undo the click's toggle.
        /// </summary>
        private bool isguanzhu;
        private GTextField Text_Zan;
        private GTextField Text_HaoPing;
        private GButton Btn_GuanZhu;
        /// <summary>
        /// Becomes true once the rating panel has been shown, or is true from the start if the
        /// server says the user already rated. ReturnFun sends flowers automatically while it is
        /// still false.
        /// </summary>
        private bool iszan;
        /// <summary>
        /// When true, Update advances playTime and playback starts the TangShiLingDu highlighting
        /// coroutine.
        /// </summary>
        private bool isLingDu;

        /// <summary>
        /// Flower count as loaded in Init. Sends show Zan + star but never write back to Zan, so
        /// each later send is added to the loaded count again.
        /// </summary>
        private int Zan;
        /// <summary>
        /// Static, so it keeps the value from an earlier instance when ZPObj has no UserId.
        /// </summary>
        public static string userid;
        /// <summary>
        /// Picks the share title in the Btn_Friend and Btn_FriendCircle branches. A value outside
        /// 1–5 matches no case and shares nothing.
        /// </summary>
        public static int Type = 1;//1:儿歌 2：童谣 3：绕口令 4：声律启蒙 5：笠翁对韵

        /// <summary>
        /// trans drives the message panel (Com_LiuYan) and trans1 drives the rating panel
        /// (Com_DianZan).
        /// </summary>
        private Transition trans;
        private Transition trans1;
        private GTextField Text_Message;
        private GImage ScrollBall;
        private string biaoti;
        private string shareurl="";
        /// <summary>
        /// Holds the user info first, then is overwritten with the word info. TangShiLingDu reads
        /// ju1 from it, so the word info must be the last thing parsed in Init.
        /// </summary>
        private JsonData jd;
        /// <summary>
        /// Seconds since the current title or line highlight began. Only Update advances it, while
        /// audio plays and isLingDu is set; the coroutine zeroes it at each step.
        /// </summary>
        private float playTime;
        private string interval;
        /// <summary>
        /// Index of the highlighted line in List_Shi; -1 means the title phase and no line yet.
        /// </summary>
        private int ShiScrollNum = -1;
        private string mp3url = "";
        /// <summary>
        /// The fourth AudioSource on the AudioMananger object, shared with other screens. Awake
        /// clears its clip so the first play downloads this work's file.
        /// </summary>
        private AudioSource audioSource;
        private AudioClip recordedClip;

        /// <summary>
        /// Binding prompt, created only when following needs a WeChat binding. It is disposed by
        /// its close button or by the Bind response.
        /// </summary>
        private GComponent BuildWeiXin;

        /// <summary>
        /// The order matters. The data requests are queued before StartLoad so they finish in the
        /// same run as the UI package. Init later reads their results by command name. If the load
        /// fails, the screen closes through ReturnFun.
        /// </summary>
        public  void Awake()
        {
            // Indexing [3] needs at least four AudioSource components on that object.
            audioSource = GameObject.Find("AudioMananger").GetComponents<AudioSource>()[3];

            // Clearing the clip makes PlayRecodeAudio take the download path instead of replaying
            // an old clip.
            audioSource.clip = null;
            zpid = ZPObj["Id"].ValueAsInt();
            zuid = ZPObj["ZuId"].ValueAsInt();
            // UserId is optional; without it the static userid keeps its previous value.
            if (ZPObj["UserId"] != null)
            {
                userid = ZPObj["UserId"].ValueAsInt().ToString();
            }
            mp3url = ZPObj["FileUrl"].ValueAsString();

            // The share link is the base path, then the work id, then the hash returned by
            // GlobalData.BuildMd5.
            string baseurl = "https://share.example/ReaderShareApp/" + zpid + "/";
            shareurl = baseurl + GlobalData.BuildMd5("id=zpid");
     
            Debug.Log("mp3url:" + mp3url);
            Debug.Log("zpid:" + zpid);
            Debug.Log("userid:" + userid);

            // These calls only queue requests on loader. The StartLoad below executes them, and
            // loader.GetString returns each result under its command name.
            XmlCommand.GetZuWordInfo(zuid, loader);

            XmlCommand.GetWorkUserInfo(userid, loader, zpid);

            XmlCommand.GetWorkAllFlowers(zpid, loader);
            XmlCommand.GetWeixinZan(zpid, loader);
            // Web builds fetch the UI package as an asset bundle from WebServer and register it
            // after the load. The same load run also completes the queued data requests.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "otherworktwo.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "otherworktwo.unity3d"));
                    ShowUI();
                }, () =>
                {
                    ReturnFun();
                }, true, false);
            }
            else
            {
                // The local package is added directly, but StartLoad is still needed to complete
                // the queued data requests before ShowUI.
                AddGuiResByLocal("otherworktwo");
                loader.StartLoad(
                    ShowUI, () =>
                    {
                        ReturnFun();
                    }, true, false);
            }
        }

        /// <summary>
        /// Runs only after the load succeeds. It must come before Init because Init uses the fields
        /// assigned here.
        /// </summary>
        private void ShowUI()
        {
            AddGuiToScreen("OtherWorkTwo", "OtherWorkTwo");

            // The share buttons get their handlers only when WeChat is installed; otherwise they
            // stay as the package defines them.
            if (GlobalData.IsWeiXinInstall)
            {
                contentPane.GetChild("Btn_Friend").visible = true;
                contentPane.GetChild("Btn_FriendCircle").visible = true;
                contentPane.GetChild("Btn_Friend").onClick.Add(OnClick);
                contentPane.GetChild("Btn_FriendCircle").onClick.Add(OnClick);
            }
            trans1 = contentPane.GetChild("Com_DianZan").asCom.GetTransition("t0");
            trans = contentPane.GetChild("Com_LiuYan").asCom.GetTransition("t0");
            Text_Message = contentPane.GetChild("Com_LiuYan").asCom.GetChild("Text_Message").asTextField;
            contentPane.GetChild("Btn_LiuYan").onClick.Add(OnClick);
            contentPane.GetChild("Com_LiuYan").asCom.GetChild("Btn_Send").onClick.Add(OnClick);
            List_Title = contentPane.GetChild("List_Title").asList;
            List_Shi = contentPane.GetChild("List_Shi").asList;
            Text_Time = contentPane.GetChild("Text_Time").asTextField;
            Text_Time.text = "00:00";
            // Progress is shown by Slider.scaleX from 0 to 1 on top of Sliderbg; Update and
            // onSilderClick both write it.
            Sliderbg = contentPane.GetChild("Mp3Progress").asCom.GetChild("bg").asLoader;
            Slider = contentPane.GetChild("Mp3Progress").asCom.GetChild("Silder").asLoader;
            Btn_Play = contentPane.GetChild("Btn_Play").asButton;
            Btn_Play.onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);

            // A touch on either the filled part or the background seeks the audio.
            Slider.onTouchBegin.Add(onSilderClick);
            Sliderbg.onTouchBegin.Add(onSilderClick);

            Btn_GuanZhu = contentPane.GetChild("Btn_GuanZhu").asButton;
            Btn_GuanZhu.onClick.Add(OnClick);
            // On TV the follow button is hidden, but AddTVFarme still registers it.
            if (IsTv)
            {
                Btn_GuanZhu.visible = false;
            }
            Text_Zan = contentPane.GetChild("Text_Zan").asTextField;
            Text_HaoPing = contentPane.GetChild("Text_HaoPing").asTextField;


            ScrollBall = contentPane.GetChild("Mp3Progress").asCom.GetChild("ScrollBall").asImage;

            // The three flower buttons share handlers: rolling over previews a star count, rolling
            // out clears it, and a click sends the rating.
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").onRollOver.Add(OnTouch);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").onRollOver.Add(OnTouch);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua3").onRollOver.Add(OnTouch);

            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").onRollOut.Add(OnTouchOut);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").onRollOut.Add(OnTouchOut);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua3").onRollOut.Add(OnTouchOut);

            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").onClick.Add(OnClick);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").onClick.Add(OnClick);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua3").onClick.Add(OnClick);
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Btn_DianZanClose").onClick.Add(OnClick);

            Init();
        }

        /// <summary>
        /// Called from ShowUI and again after a message is sent. The lists are returned to the pool
        /// first so a rebuild does not duplicate items.
        /// </summary>
        private void Init()
        {
            List_Title.RemoveChildrenToPool();
            List_Shi.RemoveChildrenToPool();
            jd = LitJson.JsonMapper.ToObject(loader.GetString("GetWorkUserInfo"));
            isLingDu = jd["Data"]["IsLingDu"].ValueAsBoolean();

            //根据生日计算年龄
            int age = 1;
            // Birthday's date part is split on '-' into year, month and day. Age is the year
            // difference minus one if the birthday hasn't come yet this year. Example: born six
            // calendar years ago in month 9, now month 5, gives 6 - 1 = 5. A missing Birthday
            // leaves age 1, and a negative result becomes 0.
            if (jd["Data"]["Birthday"] != null)
            {
                int year = int.Parse(jd["Data"]["Birthday"].ValueAsString().Split(' ')[0].Split('-')[0]);
                int month = int.Parse(jd["Data"]["Birthday"].ValueAsString().Split(' ')[0].Split('-')[1]);
                int day = int.Parse(jd["Data"]["Birthday"].ValueAsString().Split(' ')[0].Split('-')[2]);
                System.DateTime dt = System.DateTime.Now;
                age = dt.Year - year;
                if (dt.Month < month || (dt.Month == month && dt.Day < day))
                {
                    age--;
                }
                if (age <= 0)
                {
                    age = 0;
                }
            }
   

            // The follow button mirrors the server state.
            isguanzhu = jd["Data"]["IsGuanZhu"].ValueAsBoolean();
            if (isguanzhu)
            {
                Btn_GuanZhu.selected = true;
            }
            else
            {
                Btn_GuanZhu.selected = false;
            }
            iszan = jd["Data"]["IsZan"].ValueAsBoolean();

            Zan = jd["Data"]["Flower"].ValueAsInt();


            // Shows the raw Flower value; after a send, OnClick replaces it with a "赞:"-prefixed
            // count.
            Text_Zan.text = jd["Data"]["Flower"].ToString();
            Text_HaoPing.text = jd["Data"]["GoodRate"].ToString();
            contentPane.GetChild("Text_AgeAndName").asTextField.text = age + "岁  " + jd["Data"]["NickName"];


            // The uploader's face is loaded if IsFace is 2 or more, or if IsFace is 1 and the
            // viewer is the uploader. Otherwise, when Data.UserId exists, the face loads only for
            // the viewer's own work and nothing is added for others. Without Data.UserId the
            // default image is used.
            if (jd["Data"]["IsFace"].ValueAsInt() >= 2 || (jd["Data"]["IsFace"].ValueAsInt()==1&&GlobalData.Uid==userid))
            {
                Debug.Log("头像:"+jd["Data"]["Face"].ValueAsString());
                ((MyGLoader)(contentPane.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader)).AddUrl(jd["Data"]["Face"].ValueAsString());
            }
            else if (jd["Data"]["UserId"] != null)
            {
                if (GlobalData.Uid == jd["Data"]["UserId"].ValueAsString())
                {
                    ((MyGLoader)(contentPane.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader)).AddUrl(jd["Data"]["Face"].ValueAsString());
                }
            }
            else
            {
                ((MyGLoader)(contentPane.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader)).AddUrl(GlobalData.LibRemote + "default.png");

            }


            // An empty or missing City shows the "未填写城市" placeholder text.
            if(!string.IsNullOrEmpty(jd["Data"]["City"].ValueAsString()))
            {
                contentPane.GetChild("Text_Address").asTextField.text = jd["Data"]["City"].ValueAsString();
            }
            else
            {
                contentPane.GetChild("Text_Address").asTextField.text = "未填写城市";
            }
            // Btn_XB is selected for "男" and deselected for any other value; a missing Sex leaves
            // the button as it was.
            if (jd["Data"]["Sex"] != null)
            {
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
            
            // jd now holds the word info, which TangShiLingDu reads later.
            jd = LitJson.JsonMapper.ToObject(loader.GetString("GetZuWordInfo"));
            biaoti = jd["Data"]["biaoti"].ValueAsString();
            interval = jd["Data"]["interval"].ValueAsString();
            // Each title character becomes its own pooled item with one character in Text_Zi.
            for (int i = 0; i < biaoti.Length; i++)
            {
                List_Title.AddItemFromPool().asCom.GetChild("Text_Zi").asTextField.text = biaoti.ToCharArray()[i].ToString();
            }
            string ju1 = jd["Data"]["ju1"].ValueAsString();
            string ju1_py = jd["Data"]["ju1_py"].ValueAsString();
            int num = -1;
            // ju1 holds the lines separated by '$'. Each line becomes one List_Shi row, with
            // spaces removed and one pooled item per character. The negative column gap packs the
            // characters closely.
            for (int j = 0; j < ju1.Split('$').Length; j++)
            {
                Debug.Log(ju1.Split('$')[j]);
                GComponent Com_Line = List_Shi.AddItemFromPool().asCom;
                Com_Line.GetChild("List_Line").asList.RemoveChildrenToPool();
                string juzi = ju1.Split('$')[j];
                juzi = juzi.Replace(" ", "");
                for (int js = 0; js < juzi.ToCharArray().Length; js++)
                {
                    if (js < juzi.ToCharArray().Length)
                    {
                        num += 1;
                    }
                    Com_Line.GetChild("List_Line").asList.columnGap = -15;
                    Com_Line.GetChild("List_Line").asList.AddItemFromPool().asCom.GetChild("Text_Zi").asTextField.text = juzi.ToCharArray()[js].ToString();
                }
            }
            // The ratings, then the likes list, are filled before playback begins.
            AddPinJia();

            AddWeiXinZan();
            // On the first call there is no clip yet, so this downloads and plays the audio. On a
            // later call the clip exists, so it toggles play and pause like the play button.
            PlayRecodeAudio();
            Btn_Play.selected = true;
            AddTVFarme();
        }


        /// <summary>
        /// Started only after StopAllCoroutines, so only one copy runs. It times each highlight
        /// with playTime, which stands still while the audio is paused, so highlighting pauses too.
        /// interval needs one more entry than there are lines, or Split indexing throws.
        /// </summary>
        public IEnumerator TangShiLingDu()
        {
            ShiScrollNum = -1;
            // All highlights are cleared first, then every title panel is shown starting at alpha
            // 0.
            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
            }
            for (int i = 0; i < List_Shi.numChildren; i++)
            {
                List_Shi.GetChildAt(i).asCom.GetChild("Panel_Line").visible = false;
            }
            for (int i = 0; i < List_Title.numChildren; i++)
            {
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").alpha = 0;
                List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = true;
            }
            playTime = 0;
            // The condition reparses interval each frame until the title's time has passed.
            yield return new WaitUntil(() => playTime > float.Parse(interval.Split('|')[0]));
            for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
            {
                ShiScrollNum++;
                // The first line replaces the title highlight; every later line replaces the
                // previous line's highlight.
                if (ShiScrollNum == 0)
                {
                    for (int j = 0; j < List_Title.numChildren; j++)
                    {

                        List_Title.GetChildAt(j).asCom.GetChild("Panel_Zi").visible = false;
                    }
                }
                else if (ShiScrollNum > 0)
                {

                    List_Shi.GetChildAt(ShiScrollNum - 1).asCom.GetChild("Panel_Line").visible = false;
                }
                // The list scrolls so up to two lines after the current one are in view. Example
                // with 5 lines at index 3: 5 > 5 fails, 5 > 4 holds, so it scrolls to row 4.
                if (List_Shi.numChildren > ShiScrollNum + 2)
                {
                    List_Shi.ScrollToView(ShiScrollNum + 2);
                }
                else if (List_Shi.numChildren > ShiScrollNum + 1)
                {
                    List_Shi.ScrollToView(ShiScrollNum + 1);
                }
                else
                {
                    List_Shi.ScrollToView(ShiScrollNum);
                }
                List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").alpha = 0;
                List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = true;
                playTime = 0;
                // Line i waits for entry 1 + i, because entry 0 belonged to the title.
                yield return new WaitUntil(() => playTime > float.Parse(interval.Split('|')[1 + i]));
            }

            // After the last line's time passes, its highlight is hidden, leaving none shown.
            List_Shi.GetChildAt(ShiScrollNum).asCom.GetChild("Panel_Line").visible = false;
        }

        /// <summary>
        /// Registers the return, play and follow buttons with the base AddFarme, always passing
        /// false.
        /// </summary>
        private void AddTVFarme()
        {
            AddFarme(contentPane.GetChild("Btn_Return"), false);
            AddFarme(Btn_Play, false);
            AddFarme(Btn_GuanZhu, false);

        }

        //微信点赞数据
        private void AddWeiXinZan()
        {
            JsonData jd2 = LitJson.JsonMapper.ToObject(loader.GetString("GetWeixinZan"));


            List_ZanCom = contentPane.GetChild("List_ZanCom").asList;
            List_ZanCom.visible = true;
            List_ZanCom.RemoveChildrenToPool();
            for (int i = 0; i < jd2["Data"].Count; i++)
            {
                GComponent Com = List_ZanCom.AddItemFromPool().asCom;
                ((MyGLoader)(Com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader)).AddUrl(jd2["Data"].ValueAsArray()[i]["headimgurl"].ValueAsString());
             
                Com.GetChild("Text_Name").asTextField.text = jd2["Data"].ValueAsArray()[i]["nickname"].ValueAsString();
                Com.GetChild("Text_Time").asTextField.text = jd2["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
            }

        }


        /// <summary>
        /// 留言
        /// </summary>
        private void AddLiuYan()
        {
            JsonData jd2 = LitJson.JsonMapper.ToObject(loader.GetString("GetWorkMessage"));


            List_ZanCom = contentPane.GetChild("List_ZanCom").asList;
            List_ZanCom.visible = true;
            List_ZanCom.RemoveChildrenToPool();
            for (int i = 0; i < jd2["Data"].Count; i++)
            {
                GComponent Com = List_ZanCom.AddItemFromPool().asCom;

                Com.GetChild("Text_Message").asTextField.text = jd2["Data"].ValueAsArray()[i]["Message"].ValueAsString();
                // Same face rule as the profile: IsFace 2 or more, or IsFace 1 for the viewer's
                // own entry; otherwise the default image.
                if (jd2["Data"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2)
                {
                    ((MyGLoader)(Com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader)).AddUrl(jd2["Data"].ValueAsArray()[i]["Face"].ValueAsString());
                }
                else if (jd2["Data"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1 && jd2["Data"].ValueAsArray()[i]["UserId"].ValueAsString() == GlobalData.Uid)
                {
                    ((MyGLoader)(Com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader)).AddUrl(jd2["Data"].ValueAsArray()[i]["Face"].ValueAsString());
                }
                else
                {
                    ((MyGLoader)(Com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader)).AddUrl(GlobalData.LibRemote + "default.png");
                }
                Com.GetChild("Text_Time").asTextField.text = jd2["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
                Com.GetChild("Text_Name").asTextField.text = jd2["Data"].ValueAsArray()[i]["NickName"].ValueAsString();
            }

        }
        
        //添加用户的评价
        private void AddPinJia()
        {
            JsonData jd2 = LitJson.JsonMapper.ToObject(loader.GetString("GetWorkAllFlowers"));


            List_PingJiaCom = contentPane.GetChild("List_PingJiaCom").asList;
            List_PingJiaCom.visible = true;
            List_PingJiaCom.RemoveChildrenToPool();
            for (int i = 0; i < jd2["Data"].Count; i++)
            {
                GComponent Com = List_PingJiaCom.AddItemFromPool().asCom;
                if (jd2["Data"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2)
                {
                    ((MyGLoader)(Com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader)).AddUrl(jd2["Data"].ValueAsArray()[i]["Face"].ValueAsString());
                }
                else if (jd2["Data"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1 && jd2["Data"].ValueAsArray()[i]["UserId"].ValueAsString() == GlobalData.Uid)
                {
                    ((MyGLoader)(Com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader)).AddUrl(jd2["Data"].ValueAsArray()[i]["Face"].ValueAsString());
                }
                else
                {
                    ((MyGLoader)(Com.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader)).AddUrl(GlobalData.LibRemote + "default.png");
                }

                Com.GetChild("Text_Name").asTextField.text = jd2["Data"].ValueAsArray()[i]["NickName"].ValueAsString();
                // Only the date part, before the first space, is shown.
                Com.GetChild("Text_Time").asTextField.text = jd2["Data"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[0];
                // All three star images are hidden first, then the first Stars of them are shown.
                // For example, Stars 2 shows Img_Zan1 and Img_Zan2.
                for (int j = 0; j < 3; j++)
                {
                    Com.GetChild("Img_Zan" + (j + 1)).visible = false;
                }
                for (int j = 0; j < jd2["Data"].ValueAsArray()[i]["Stars"].ValueAsInt(); j++)
                {
                    Com.GetChild("Img_Zan" + (j + 1)).visible = true;
                }

              



            }


        }


        /// <summary>
        /// Seeks only while the audio plays. The touch point is converted to the coordinates of
        /// Sliderbg's parent, and its x divided by Slider.width gives the fraction of the clip.
        /// Example: width 400, touch x 100 gives scaleX 0.25, which on a 60 s clip moves time to 15
        /// s. playTime and the highlighting coroutine are not adjusted.
        /// </summary>
        private void onSilderClick(EventContext e)
        {
            if (!audioSource.isPlaying)
            {
                return;
            }
           
            Debug.Log("inputX:"+e.inputEvent.x);
            Debug.Log("inputY:" + e.inputEvent.y);
            MouseLocalPos = Sliderbg.parent.GlobalToLocal(new Vector2(e.inputEvent.x, e.inputEvent.y));
            Slider.scaleX = MouseLocalPos.x / Slider.width;
            audioSource.time = Slider.scaleX * audioSource.clip.length;
            // The ball is centred on the end of the filled part.
            ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;

        }

        /// <summary>
        /// Rollover preview for the flower buttons. Digits are pulled from the name, so Btn_Hua2
        /// gives 2, and buttons 1 through that number are selected. It only ever selects buttons;
        /// OnTouchOut clears all three.
        /// </summary>
        private void OnTouch(EventContext e)
        {
            string NameString = ((GObject)(e.sender)).name;
            Debug.Log(NameString);
            // Substring(0, 7) needs a name of at least seven characters; every sender registered
            // for this handler has one.
            if (NameString.Substring(0, 7) == "Btn_Hua")
            {
                int star = int.Parse(Regex.Replace(NameString, "[^0-9.]+", ""));
                Debug.Log(star);
                if (star == 3)
                {
                    contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").asButton.selected = true;
                    contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").asButton.selected = true;
                    contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua3").asButton.selected = true;
                }
                else if (star == 2)
                {
                    contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").asButton.selected =
                        true;
                    contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").asButton.selected =
                        true;
                }
                else if (star == 1)
                {
                    contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").asButton.selected =
                        true;
                }

            }
        }
        /// <summary>
        /// Deselects all three flower buttons when the pointer leaves any of them.
        /// </summary>
        private void OnTouchOut(EventContext e)
        {
                
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").asButton.selected =
                false;
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").asButton.selected =
               false;
            contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua3").asButton.selected =
               false;


        }
        /// <summary>
        /// One click handler for every button, chosen by the sender's name.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string NameString = ((GObject)(e.sender)).name;
            Debug.Log(NameString);
            // A flower click sends star flowers, where star is the number in the name. After the
            // server replies, the count shows Zan + star and the OtherTSWork screen, if attached,
            // refreshes. The panel's reverse transition starts at once and hides the panel when it
            // ends.
            if (NameString.Substring(0, 7) == "Btn_Hua")
            {
                int star = int.Parse(Regex.Replace(NameString, "[^0-9.]+", ""));
                int zan = Zan + star;
                ((GButton)(e.sender)).selected = true;
                XmlCommand.SendFlowers(zpid, star, loader);
                loader.StartLoad(() =>
                {
                    Text_Zan.text = "赞:"+zan.ToString();
                    if (GlobalData.Instance.gameObject.GetComponent<OtherTSWork>() != null)
                    {
                        GlobalData.Instance.gameObject.GetComponent<OtherTSWork>().RefreshState();
                    }
                }, null, false, true);
                trans1.PlayReverse(() =>
                {
                    contentPane.GetChild("Com_DianZan").asCom.visible = false;
                });
            }
            else if (NameString == "Btn_Return")
            {
                ReturnFun();
            }
            else if (NameString == "Btn_Play")
            {
                PlayRecodeAudio();
            }
            else if (NameString == "Btn_GuanZhu")
            {
                // On Android without a WeChat binding, the click's toggle is undone by restoring
                // isguanzhu. Web and TV builds show a tip while their frames are hidden. Other
                // builds need WeChat installed, then open the binding prompt. With a binding, or
                // on any other platform, GuanZhuClick applies the new state.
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
                    if (IsWeb || IsTv)
                    {
                        HideAllFarme();
                        GlobalData.Instance.popTip.Show("根据网络安全法规定，请先到移动设备上绑定微信才能使用该功能！",
                            PopType.POPTYPE_RIGTH_CLOSE, null, () =>
                            {
                                ShowAllFarme();
                            }, "", 0);
                    }
                    else
                    {
                        if (!GlobalData.IsWeiXinInstall)
                        {
                            GlobalData.Instance.popTip.Show("您的设备没有安装微信,不能使用此功能！",
                                PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
                            return;
                        }
                        BuildWeiXin = UIPackage.CreateObject("Public", "BuildWeiXin").asCom;
                        BuildWeiXin.width = contentPane.width;
                        BuildWeiXin.height = contentPane.height;
                        contentPane.AddChild(BuildWeiXin);
                        BuildWeiXin.GetChild("Btn_Close").onClick.Add(() => { BuildWeiXin.Dispose(); });
                        BuildWeiXin.GetChild("Btn_BuildWeiXin").onClick.Add(() => { OnWeinXinLogin(); });
                    }
                    return;
                }

                GuanZhuClick();
            }
            else if (NameString == "Btn_LiuYan")
            {
                trans.Play();
            }
            else if (NameString == "Btn_Send")
            {
                // Messages shorter than five characters are refused with a tip.
                if (Text_Message.text.Length < 5)
                {
                    GlobalData.Instance.popTip.Show("留言太短，请重新编辑!", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
                    return;
                }
                XmlCommand.SendWorkMessage(zpid, Text_Message.text, loader);
                // After the send succeeds, four requests are queued and run in a second load. That
                // load rebuilds the screen with Init and then shows the messages. The panel closes
                // and the success tip appears without waiting for that second load.
                loader.StartLoad(() =>
                {
                    // After a message is sent, profile and word info are reloaded, Init
                    // rebuilds the screen and the messages are shown.
                    XmlCommand.GetZuWordInfo(zuid, loader);

                    XmlCommand.GetWorkUserInfo(userid, loader, zpid);
                    XmlCommand.GetWorkAllFlowers(zpid, loader);
                    XmlCommand.GetWorkMessage(zpid, loader);
                    loader.StartLoad(() =>
                    {
                        Init();
                        AddLiuYan();
                    }, null, false, true);
              
                    trans.PlayReverse();
                    GlobalData.Instance.popTip.Show("留言成功!", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
                }, () =>
                {
                    ReturnFun();
                }, true, false);
            }
            else if (NameString == "Btn_DianZanClose")
            {
                contentPane.GetChild("Com_DianZan").asCom.visible = false;
                XmlCommand.SendFlowers(zpid, 3, loader);
                loader.StartLoad(() =>
                    {
                        int zan = Zan + 3;
                        Text_Zan.text = "赞:" + zan.ToString();
                        if (GlobalData.Instance.gameObject.GetComponent<OtherTSWork>() != null)
                        {
                            GlobalData.Instance.gameObject.GetComponent<OtherTSWork>().RefreshState();
                        }
                    },
                    () =>
                    {
                        ReturnFun();
                    }, false, true);
                trans1.PlayReverse(() =>
                {
                    contentPane.GetChild("Com_DianZan").asCom.visible = false;
                });
            }
            else if (NameString == "Btn_Friend")
            {
                // Friend shares use type 0 and ICON1.png; FriendCircle shares use type 1 and
                // ICON2.png. Type only changes the title and description text.
                switch (Type)
                {
                    case 1:
                        WeiXinShare(0, shareurl, "ICON1.png", "儿歌领唱员评选，感谢支持和分享！", "我家宝宝上传了儿歌《" + biaoti + "》，邀请大家都来听一听哦~",
                            Application.streamingAssetsPath + "/ICON.png");
                        break;
                    case 2:
                        WeiXinShare(0, shareurl, "ICON1.png", "童谣领读员评选，感谢支持和分享！", "我家宝宝上传了童谣《" + biaoti + "》，邀请大家都来听一听哦~",
                            Application.streamingAssetsPath + "/ICON.png");
                        break;
                    case 3:
                        WeiXinShare(0, shareurl, "ICON1.png", "绕口令领读员评选，感谢支持和分享！", "我家宝宝上传了绕口令《" + biaoti + "》，邀请大家都来听一听哦~",
                            Application.streamingAssetsPath + "/ICON.png");
                        break;
                    case 4:
                        WeiXinShare(0, shareurl, "ICON1.png", "声律启蒙领读员评选，感谢支持和分享！", "我家宝宝上传了声律启蒙《" + biaoti + "》，邀请大家都来听一听哦~",
                            Application.streamingAssetsPath + "/ICON.png");
                        break;
                    case 5:
                        WeiXinShare(0, shareurl, "ICON1.png", "笠翁对韵领读员评选，感谢支持和分享！", "我家宝宝上传了笠翁对韵《" + biaoti + "》，邀请大家都来听一听哦~",
                            Application.streamingAssetsPath + "/ICON.png");
                        break;
                }
            }
            else if (NameString == "Btn_FriendCircle")
            {
                switch (Type)
                {
                    case 1:
                        WeiXinShare(1, shareurl, "ICON2.png", "儿歌领唱员评选，感谢支持和分享！", "我家宝宝上传了儿歌《" + biaoti + "》，邀请大家都来听一听哦~",
                            Application.streamingAssetsPath + "/ICON.png");
                        break;
                    case 2:
                        WeiXinShare(1, shareurl, "ICON2.png", "童谣领读员评选，感谢支持和分享！", "我家宝宝上传了童谣《" + biaoti + "》，邀请大家都来听一听哦~",
                            Application.streamingAssetsPath + "/ICON.png");
                        break;
                    case 3:
                        WeiXinShare(1, shareurl, "ICON2.png", "绕口令领读员评选，感谢支持和分享！", "我家宝宝上传了绕口令《" + biaoti + "》，邀请大家都来听一听哦~",
                            Application.streamingAssetsPath + "/ICON.png");
                        break;
                    case 4:
                        WeiXinShare(1, shareurl, "ICON2.png", "声律启蒙领读员评选，感谢支持和分享！", "我家宝宝上传了声律启蒙《" + biaoti + "》，邀请大家都来听一听哦~",
                            Application.streamingAssetsPath + "/ICON.png");
                        break;
                    case 5:
                        WeiXinShare(1, shareurl, "ICON2.png", "笠翁对韵领读员评选，感谢支持和分享！", "我家宝宝上传了笠翁对韵《" + biaoti + "》，邀请大家都来听一听哦~",
                            Application.streamingAssetsPath + "/ICON.png");
                        break;
                }
            }
        }

        /// <summary>
        /// Starts WeChat login through GlobalData on Android or iOS; on other platforms it does
        /// nothing.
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
        /// Binds the given code. On Code 0 the prompt is disposed and the binding flag set. The
        /// button is set to the opposite of isguanzhu, redoing the toggle that OnClick undid, and
        /// GuanZhuClick sends it. Any other code closes the prompt and shows the server's Msg.
        /// </summary>
        public void GetWXToken(string code)
        {
            XmlCommand.Bind(code, "APP_ID_PLACEHOLDER", loader);
            loader.StartLoad(() =>
            {
                JsonData jd3 = LitJson.JsonMapper.ToObject(loader.GetString("Bind"));
                if (jd3["Code"].ValueAsInt() == 0)
                {
                    if (BuildWeiXin != null)
                    {
                    BuildWeiXin.Dispose();
                        }
                    GlobalData.isBuildWeiXin = true;
                    Btn_GuanZhu.selected = !isguanzhu;
                    GuanZhuClick();
                }
                else
                {
                    if (BuildWeiXin != null)
                    {
                        BuildWeiXin.Dispose();
                    }
                    GlobalData.Instance.popTip.Show(jd3["Msg"].ValueAsString());
                }
                 
                },()=>{
                      ReturnFun();
                }, true, false
         );

        }

        /// <summary>
        /// Follows or unfollows userid according to the button's current selected state. The reply
        /// is parsed but not used, and isguanzhu is left as it was.
        /// </summary>
        private void GuanZhuClick()
        {
            if (Btn_GuanZhu.selected)
            {
                XmlCommand.FollowUser(userid, loader);
                loader.StartLoad(() =>
                {
                    JsonData gzjd = LitJson.JsonMapper.ToObject(loader.GetString("FollowUser"));
                }, () =>
                {
                    ReturnFun();
                }, false, true);
            }
            else
            {
                XmlCommand.UnFollowUser(userid, loader);
                loader.StartLoad(() =>
                {
                    JsonData gzjd = LitJson.JsonMapper.ToObject(loader.GetString("UnFollowUser"));
                }, () =>
                {
                    ReturnFun();
                }, false, true);
            }
        }

        /// <summary>
        /// Android receives iconname and iOS receives imgurl; other platforms share nothing.
        /// </summary>
        public void WeiXinShare(int type, string url, string iconname, string title, string description, string imgurl)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
               GlobalData.OnWeiXinShareClick(type,url,iconname,title,description);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
               GlobalData.WeiXinShareWeChat(type,url,title,description,imgurl);
            }
        }



        /// <summary>
        /// With no clip, the audio is downloaded and played. If stopped at time 0, playback starts
        /// from the beginning and the highlighting restarts. If paused midway, playback resumes and
        /// the running coroutine carries on. If playing, it pauses.
        /// </summary>
        private void PlayRecodeAudio()
        {

            if (audioSource.clip == null)
            {
                PlayPostAudioIE();
            }
            else
            {

                if (!audioSource.isPlaying)
                {
                    if (audioSource.time == 0)
                    {
                        audioSource.Play();
                        if (isLingDu)
                        {
                            StopAllCoroutines();
                            StartCoroutine(TangShiLingDu());
                        }
                    }
                    else
                    {
                        audioSource.Play();
                    }

                }
                else
                {
                    audioSource.Pause();
                }

            }
        }

        //加载并播放网络音频
        public void PlayPostAudioIE()
        {
            Debug.Log("mp3url:" + mp3url);
            loader.AddList(LoadFileType.Audio, mp3url);

            loader.StartLoad(() =>
            {

                Debug.Log("连接服务器成功开始播放录音\n");

                audioSource.clip = loader.GetAudio(mp3url);
                audioSource.time = 0;
                Debug.Log(audioSource.time);
                Debug.Log(audioSource.clip.length);
                audioSource.Play();
                if (isLingDu)
                {
                    StopAllCoroutines();
                    StartCoroutine(TangShiLingDu());
                }
            }, () =>
            {
                ReturnFun();
            }, false, true);
        }

        //转换时间格式 
        string ChangeTime(float time)
        {
            string minute;
            string seconds;
            int hour = (int)time / 3600;
            int minutes = (int)(time - hour * 3600) / 60;
            int second = (int)(time - hour * 3600) % 60;
            if (minutes < 10)
            {
                minute = "0" + minutes;
            }
            else
            {
                minute = "" + minutes;
            }
            if (second < 10)
            {
                seconds = "0" + second;
            }
            else
            {
                seconds = "" + second;
            }
            return minute + ":" + seconds;
        }
        /// <summary>
        /// Does nothing until a clip exists. Its order is: advance progress while playing, open the
        /// rating panel once past 80%, then reset the view when the source is at time 0 and not
        /// playing.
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
                    // This is the only place playTime grows, which is how TangShiLingDu measures
                    // each interval.
                    playTime += Time.deltaTime;
                }
                Slider.scaleX = audioSource.time / audioSource.clip.length;
                Text_Time.text = ChangeTime(audioSource.time); //播放时间 
                ScrollBall.x = Slider.width * Slider.scaleX - ScrollBall.width / 2;
            }
            // Past 80% of the clip, the rating panel opens once with all three flowers
            // preselected, and iszan becomes true. On TV the panel never opens and iszan stays
            // false.
            if (audioSource.time > audioSource.clip.length * 0.8f && iszan == false)
            {
                if (IsTv)
                {
                    return;
                }
                contentPane.GetChild("Com_DianZan").asCom.visible = true;
                trans1.Play();
                contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua1").asButton.selected =
                    true;
                contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua2").asButton.selected =
                    true;
                contentPane.GetChild("Com_DianZan").asCom.GetChild("Com_Hua").asCom.GetChild("Btn_Hua3").asButton.selected =
                    true;
                iszan = true;
            }
            // Time 0 with nothing playing counts as finished. That also holds before the first
            // play and after Stop, so this reset runs on every such frame. It hides all
            // highlights, empties the progress bar and deselects the play button.
            if (audioSource.time == 0 && audioSource.isPlaying == false)
            {
                if (contentPane == null)
                {
                    return;
                }
                Debug.Log("播放结束");
                for (int i = 0; i < List_Title.numChildren; i++)
                {
                    List_Title.GetChildAt(i).asCom.GetChild("Panel_Zi").visible = false;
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
        /// Closes this screen and shows the first screen component found on GlobalData.Instance,
        /// checked in a fixed order. TV builds and already-rated works close at once. Otherwise
        /// flowers are sent first, and the caller is shown after the reply.
        /// </summary>
        private void ReturnFun()
        {
            if (IsTv)
            {
                audioSource.Stop();
                Dispose(false);
                if (GlobalData.Instance.GetComponent<OtherErGeWork>() != null)
                {
                    GlobalData.Instance.GetComponent<OtherErGeWork>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<OtherErGeWork>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<OtherWrokTongYao>() != null)
                {
                    GlobalData.Instance.GetComponent<OtherWrokTongYao>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<OtherWrokTongYao>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<OtherWrokRaoKouLing>() != null)
                {
                    GlobalData.Instance.GetComponent<OtherWrokRaoKouLing>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<OtherWrokRaoKouLing>().contentPane.visible = true;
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
                else if (GlobalData.Instance.GetComponent<PlayerStateUI>() != null)
                {
                    GlobalData.Instance.GetComponent<PlayerStateUI>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<PlayerStateUI>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<MYSLQMWork>() != null)
                {
                    GlobalData.Instance.GetComponent<MYSLQMWork>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<MYSLQMWork>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<OtherSLQMWork>() != null)
                {
                    GlobalData.Instance.GetComponent<OtherSLQMWork>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<OtherSLQMWork>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<MYLWDYWork>() != null)
                {
                    GlobalData.Instance.GetComponent<MYLWDYWork>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<MYLWDYWork>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<OtherLWDYWork>() != null)
                {
                    GlobalData.Instance.GetComponent<OtherLWDYWork>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<OtherLWDYWork>().contentPane.visible = true;
                }
                return;
            }
            if (!iszan)
            {
                // Range with integer bounds excludes the upper one, so this sends 2 or 3 flowers.
                int star = UnityEngine.Random.Range(2, 4);
                XmlCommand.SendFlowers(zpid, star, loader);
                loader.StartLoad(() =>
                {
                    
                    // Only some screens get RefreshState here, so their flower counts reload after
                    // this automatic rating.
                    if (GlobalData.Instance.GetComponent<OtherErGeWork>() != null)
                    {
                        GlobalData.Instance.GetComponent<OtherErGeWork>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<OtherErGeWork>().contentPane.visible = true;
                        GlobalData.Instance.GetComponent<OtherErGeWork>().RefreshState();
                    }
                    else if (GlobalData.Instance.GetComponent<OtherWrokTongYao>() != null)
                    {
                        GlobalData.Instance.GetComponent<OtherWrokTongYao>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<OtherWrokTongYao>().contentPane.visible = true;
                        GlobalData.Instance.GetComponent<OtherWrokTongYao>().RefreshState();
                    }
                    else if (GlobalData.Instance.GetComponent<OtherWrokRaoKouLing>() != null)
                    {
                        GlobalData.Instance.GetComponent<OtherWrokRaoKouLing>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<OtherWrokRaoKouLing>().contentPane.visible = true;
                        GlobalData.Instance.GetComponent<OtherWrokRaoKouLing>().RefreshState();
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
                    else if (GlobalData.Instance.GetComponent<PlayerStateUI>() != null)
                    {
                        GlobalData.Instance.GetComponent<PlayerStateUI>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<PlayerStateUI>().contentPane.visible = true;
                    }
                    else if (GlobalData.Instance.GetComponent<MYSLQMWork>() != null)
                    {
                        GlobalData.Instance.GetComponent<MYSLQMWork>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<MYSLQMWork>().contentPane.visible = true;
                    }
                    else if (GlobalData.Instance.GetComponent<OtherSLQMWork>() != null)
                    {

                        GlobalData.Instance.GetComponent<OtherSLQMWork>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<OtherSLQMWork>().contentPane.visible = true;
                        GlobalData.Instance.GetComponent<OtherSLQMWork>().RefreshState();
                    }
                    else if (GlobalData.Instance.GetComponent<MYLWDYWork>() != null)
                    {
                        GlobalData.Instance.GetComponent<MYLWDYWork>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<MYLWDYWork>().contentPane.visible = true;
                    }
                    else if (GlobalData.Instance.GetComponent<OtherLWDYWork>() != null)
                    {
                        GlobalData.Instance.GetComponent<OtherLWDYWork>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<OtherLWDYWork>().contentPane.visible = true;
                        GlobalData.Instance.GetComponent<OtherLWDYWork>().RefreshState();
                    }
                    // Disposed inside the reply, after the caller is shown; the audio stops right
                    // away below.
                    Dispose(false);
                }, null, false, true);
                audioSource.Stop();
            }
            else
            {
                audioSource.Stop();
                Dispose(false);
                if (GlobalData.Instance.GetComponent<OtherErGeWork>() != null)
                {
                    GlobalData.Instance.GetComponent<OtherErGeWork>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<OtherErGeWork>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<OtherWrokTongYao>() != null)
                {
                    GlobalData.Instance.GetComponent<OtherWrokTongYao>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<OtherWrokTongYao>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<OtherWrokRaoKouLing>() != null)
                {
                    GlobalData.Instance.GetComponent<OtherWrokRaoKouLing>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<OtherWrokRaoKouLing>().contentPane.visible = true;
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
                else if (GlobalData.Instance.GetComponent<PlayerStateUI>() != null)
                {
                    GlobalData.Instance.GetComponent<PlayerStateUI>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<PlayerStateUI>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<MYSLQMWork>() != null)
                {
                    GlobalData.Instance.GetComponent<MYSLQMWork>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<MYSLQMWork>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<OtherSLQMWork>() != null)
                {

                    GlobalData.Instance.GetComponent<OtherSLQMWork>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<OtherSLQMWork>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<MYLWDYWork>() != null)
                {
                    GlobalData.Instance.GetComponent<MYLWDYWork>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<MYLWDYWork>().contentPane.visible = true;
                }
                else if (GlobalData.Instance.GetComponent<OtherLWDYWork>() != null)
                {
                    GlobalData.Instance.GetComponent<OtherLWDYWork>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<OtherLWDYWork>().contentPane.visible = true;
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
