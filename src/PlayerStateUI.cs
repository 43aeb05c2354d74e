/*
 * Shows another user's profile page: basic info, up to five activity entries, a row of works and a
 * message board, with buttons to follow, send a message, open gifts or see more works. Start
 * queues four data requests on the shared loader together with the UI resource, so one StartLoad
 * brings both and ShowUI then lets Init fill every list from the stored responses. Clicks go to
 * OnClick, which opens a work screen for items named "ZP<index>" and otherwise dispatches by
 * button name. Sending a message requeues the same requests and runs Init again to refresh the
 * page.
 */
using FairyGUI;
using LitJson;
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

namespace dorronor
{
    public class PlayerStateUI : FGUI
    {

        /// <summary>
        /// Must be set before Start runs; its UserId picks the profile and its Id fills zpid when
        /// zpid was left at -1.
        /// </summary>
        public JsonData zpObj;
        private JsonData jd;
        /// <summary>
        /// Kept apart from jd because OnClick looks up the clicked work in it by index after Init
        /// has moved on to the message data.
        /// </summary>
        private JsonData workObj;
        private GList List_DongTai;
        private GList List_Work;
        private GList List_Message;
        private string userid;
        /// <summary>
        /// -1 means not set by the caller; Start then takes it from zpObj. It is passed again when
        /// the page refreshes after a message.
        /// </summary>
        public int zpid = -1;
        private GButton Btn_GuanZhu;
        /// <summary>
        /// Follow state as last loaded from the server; a refused follow click puts the button back
        /// to this value.
        /// </summary>
        private bool isguanzhu;
        private Transition trans;

        private GTextField Text_Message;
        private GTextField Text_Name;

        /// <summary>
        /// All four requests are queued on loader before the UI resource, so a single StartLoad
        /// fetches everything and Init can read each response by its key.
        /// </summary>
        public void Start()
        {
            userid = zpObj["UserId"].ValueAsInt().ToString();
            if (zpid == -1)
            {
                zpid = zpObj["Id"].ValueAsInt();
            }
            Debug.Log(userid);

            //请求动态
            XmlCommand.DongTai(userid, loader);
            //请求作品、基本信息
            XmlCommand.GetWorkUserInfo(userid, loader);
            //请求作品
            XmlCommand.GetUserWorks(userid,1, loader);
            //请求留言板
            XmlCommand.GetUserMessage(1, userid, loader);
            // A failed load disposes the screen without drawing anything.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "playerstateui.unity3d", "", false, "", "");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "playerstateui.unity3d"));
                    ShowUI();

                }, () =>
                {
                    Dispose(false);
                }, true);
            }
            else
            {
                AddGuiResByLocal("playerstateui");
                loader.StartLoad(ShowUI, () =>
                {
                    Dispose(false);
                }, true);
            }


        }



        /// <summary>
        /// Child lookups have to come before Init, which writes into Text_Name and Btn_GuanZhu.
        /// </summary>
        private void ShowUI()
        {
            AddGuiToScreen("PlayerStateUI", "PlayerStateUI");
            List_DongTai = contentPane.GetChild("List_DongTai").asList;
            List_Work = contentPane.GetChild("List_Work").asList;
            List_Message = contentPane.GetChild("List_Message").asList;
            Text_Message = contentPane.GetChild("Com_LiuYan").asCom.GetChild("Text_Message").asTextInput;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_More").onClick.Add(OnClick);
            contentPane.GetChild("Btn_GuanZhu").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Gift").onClick.Add(OnClick);
            contentPane.GetChild("Btn_LiuYan").onClick.Add(OnClick);
            contentPane.GetChild("Btn_LiuYan").onClick.Add(OnClick);

            contentPane.GetChild("Com_LiuYan").asCom.GetChild("Btn_Send").onClick.Add(OnClick);
            contentPane.GetChild("Com_LiuYan").asCom.GetChild("Btn_Close").onClick.Add(OnClick);
            trans = contentPane.GetTransition("t0");

            Text_Name = contentPane.GetChild("Com_LiuYan").asCom.GetChild("Text_Name").asTextField;

            Btn_GuanZhu = contentPane.GetChild("Btn_GuanZhu").asButton;
            Btn_GuanZhu.onClick.Add(OnClick);
            Init();
            // Started as a coroutine so AddTVFarme can wait for the end of the frame before
            // measuring list children.
            StartCoroutine(AddTVFarme());
        }

        IEnumerator AddTVFarme()
        {
            // Rows are added once the lists have laid them out; the works row only gives the
            // works it shows, the rest are under Btn_More.
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_Work.numChildren; i++)
            {
                // A work counts as shown when its right edge fits in the view: x 400 and width 200
                // in a viewWidth of 580 reaches 600, so it is skipped.
                if (List_Work.GetChildAt(i).x + List_Work.GetChildAt(i).width <= List_Work.viewWidth)
                {
                    AddFarme(List_Work.GetChildAt(i));
                }
            }
            AddFarme(contentPane.GetChild("Btn_More"));
            AddFarme(Btn_GuanZhu);
            AddFarme(contentPane.GetChild("Btn_Gift"));
            AddFarme(contentPane.GetChild("Btn_LiuYan"));
            AddFarme(contentPane.GetChild("Btn_Return"));
        }

        /// <summary>
        /// Rebuilds the page from the loader's stored responses; it also runs after a message is
        /// sent, so each list is emptied into its pool before being filled. jd is reused for the
        /// info, activity and message responses in turn.
        /// </summary>
        private void Init()
        {
            jd = JsonMapper.ToObject(loader.GetString("GetWorkUserInfo"));
            Text_Name.text = jd["Data"]["NickName"].ValueAsString();
            contentPane.GetChild("Text_Zan").asTextField.text = jd["Data"]["Flower"] + "";
            contentPane.GetChild("Text_HaoPing").asTextField.text = jd["Data"]["GoodRate"] + "";
            isguanzhu = jd["Data"]["IsGuanZhu"].ValueAsBoolean();
            if (isguanzhu)
            {
                Btn_GuanZhu.selected = true;
            }
            // Defaults to 1 when Birthday is null; otherwise the first four characters are read as
            // the birth year and counted inclusively, so a birth year five before the current one
            // gives 6.
            int age = 1;
            if (jd["Data"]["Birthday"] != null)
            {
                age = DateTime.Now.Year - int.Parse(jd["Data"]["Birthday"].ValueAsString().Substring(0, 4)) + 1;
            }
            contentPane.GetChild("Text_AgeAndName").asTextField.text = age + "岁 " + jd["Data"]["NickName"];
            // The remote face image loads only when IsFace is 2 or more; otherwise the loader
            // keeps whatever it had.
            if (jd["Data"]["IsFace"].ValueAsInt() >= 2)
            {
                (contentPane.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"]["Face"].ValueAsString(), false);
            }

            // An empty Province shows a placeholder text instead of the address.
            if (!string.IsNullOrEmpty(jd["Data"]["Province"].ValueAsString()))
            {
                contentPane.GetChild("Text_Address").asTextField.text = jd["Data"]["Province"] + jd["Data"]["City"].ValueAsString();
            }
            else
            {
                contentPane.GetChild("Text_Address").asTextField.text = "未填写城市";
            }


            //动态
            jd = JsonMapper.ToObject(loader.GetString("DongTai"));
            // Pooling lets the repeat Init after a message reuse the same item objects.
            List_DongTai.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"].Count; i++)
            {
                // Only the first five activity entries are shown, however many the server returns.
                if (i >= 5)
                {
                    break;
                }
                GComponent item = List_DongTai.AddItemFromPool().asCom;

                // A work title takes precedence over a medal; an entry with neither keeps only its
                // time text, and with pooled items any older notice text stays.
                if (!string.IsNullOrEmpty(jd["Data"].ValueAsArray()[i]["Zuopin"].ValueAsString()))
                {
                    item.GetChild("Com_Scroll").asCom.GetChild("Text_Notice").asTextField.text = " 上传了作品《[color=#00008B]" + jd["Data"].ValueAsArray()[i]["Zuopin"] + "[/color]》！";
                }

                else if (!string.IsNullOrEmpty(jd["Data"].ValueAsArray()[i]["JiangZhang"].ValueAsString()))
                {
                    if (jd["Data"].ValueAsArray()[i]["JiangZhang"].ValueAsString() == "领读小明星")
                    {
                        item.GetChild("Com_Scroll").asCom.GetChild("Text_Notice").asTextField.text = " [color=#00008B]" + jd["Data"].ValueAsArray()[i]["Zuopin"] + "[/color]》,被官方评为领读作品！";
                    }
                    else
                    {
                        item.GetChild("Com_Scroll").asCom.GetChild("Text_Notice").asTextField.text = " 获得了勋章“[color=#00008B]" + jd["Data"].ValueAsArray()[i]["JiangZhang"] + "[/color]”！";
                    }
                }
                item.GetChild("Text_Time").asTextField.text = jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
            }
            //作品
            workObj = JsonMapper.ToObject(loader.GetString("GetUserWorks"));
            // One item per work; its index in the list equals its index in workObj, which OnClick
            // relies on.
            List_Work.RemoveChildrenToPool();
            for (int i = 0; i < workObj["Data"]["item"].Count; i++)
            {
                GComponent item = List_Work.AddItemFromPool().asCom;

                (item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "tangshi/pic/" + workObj["Data"]["item"].ValueAsArray()[i]["ZuId"] + "_2.png", false);
                item.GetChild("Text_Zan").asTextField.text = workObj["Data"]["item"].ValueAsArray()[i]["Zan"] + "";
                item.GetChild("Text_HaoPing").asTextField.text = workObj["Data"]["item"].ValueAsArray()[i]["GoodRate"] + "";
                item.GetChild("Text_ShiName").asTextField.text = workObj["Data"]["item"].ValueAsArray()[i]["biaoti"].ValueAsString();
                if (workObj["Data"]["item"].ValueAsArray()[i]["IsLingDu"].ValueAsBoolean())
                {
                    item.GetChild("Img_LingDu").visible = true;
                }
                else
                {
                    item.GetChild("Img_LingDu").visible = false;
                }

                // The name "ZP" + index is how OnClick finds the work again, so it must match the
                // index i.
                item.name = "ZP" + i;
                item.onClick.Add(OnClick);
            }

            //留言板
            jd = JsonMapper.ToObject(loader.GetString("GetUserMessage"));
            List_Message.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"]["item"].Count; i++)
            {
                GComponent item = List_Message.AddItemFromPool().asCom;
                // A null Face falls back to the default image under LibRemote.
                if (jd["Data"]["item"].ValueAsArray()[i]["Face"] != null)
                {
                    (item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"]["item"].ValueAsArray()[i]["Face"].ValueAsString(), false);
                }
                else
                {
                    (item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "default.png", false);
                }

                // The email button is hidden on every message row.
                item.GetChild("Btn_Email").visible = false;
                item.GetChild("Text_Name").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["UserName"].ValueAsString();
                item.GetChild("Text_Message").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["Message"].ValueAsString();
                item.GetChild("Text_Time").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["AddTime"].ValueAsString();
            }
            

        }

        /// <summary>
        /// Scrolls a text wider than its parent to the left until its right edge lines up, then
        /// resets it and repeats. Width 850 in a 500-wide parent moves to x -350 over Ceil(8.5) = 9
        /// seconds after a 5-second delay; text that fits is left alone.
        /// </summary>
        private void NoticeSrcoll(GTextField gTextField)

        {

            if (gTextField.width > gTextField.parent.width)

            {

                GTweener tweener = gTextField.TweenMoveX(-(gTextField.width - gTextField.parent.width),

                                                         Mathf.Ceil(gTextField.width * 0.01f));

                tweener.SetEase(EaseType.Linear);

                tweener.SetDelay(5);

                tweener.OnComplete(() =>

                {

                    gTextField.x = 0;

                    NoticeSrcoll(gTextField);

                });

            }

        }

        /// <summary>
        /// Work items and buttons share this handler; work items are recognized by the "ZP" name
        /// prefix before the button switch.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string btnName = (e.sender as GObject).name;
            Debug.Log(btnName);
            if (btnName.Substring(0, 2) == "ZP")
            {
                // Deletes every character that is not a digit or dot, so "ZP3" gives 3, the work's
                // index in workObj.
                int index = int.Parse(Regex.Replace(btnName, "[^0-9.]+", ""));
                // The owner's works open in MyWork screens, anyone else's in OtherWork screens.
                if (GlobalData.Uid != userid)
                {
                    // ZuId 600 or less opens the first screen type, 601 and up the "Two" type.
                    if (workObj["Data"]["item"].ValueAsArray()[index]["ZuId"].ValueAsInt() <= 600)
                    {
                        OtherWork ot = GlobalData.Instance.gameObject.AddComponent<OtherWork>();
                        ot.userid = userid;
                        ot.ZPObj = workObj["Data"]["item"].ValueAsArray()[index];
                        HideAllFarme();
                        contentPane.visible = true;
                    }
                    else
                    {
                        // The Two screens take their data from static fields, set before
                        // AddComponent because Unity runs a new component's Awake inside
                        // AddComponent.
                        OtherWorkTwo.userid = userid;
                        OtherWorkTwo.ZPObj = workObj["Data"]["item"].ValueAsArray()[index];
                        GlobalData.Instance.gameObject.AddComponent<OtherWorkTwo>();
                        HideAllFarme();
                        contentPane.visible = true;
                    }
                }
                else
                {
                    if (workObj["Data"]["item"].ValueAsArray()[index]["ZuId"].ValueAsInt() <= 600)
                    {
                        GlobalData.Instance.gameObject.AddComponent<MyWork>().ZPObj = workObj["Data"]["item"].ValueAsArray()[index];
                        HideAllFarme();
                        contentPane.visible = true;
                    }
                    else
                    {
                        MyWorkTwo.ZPObj = workObj["Data"]["item"].ValueAsArray()[index];
                        GlobalData.Instance.gameObject.AddComponent<MyWorkTwo>();
                        HideAllFarme();
                        contentPane.visible = true;
                    }
                }


                return;
            }

            switch (btnName)
            {
                case "Btn_Return":
                    Dispose(false);
                    break;
                case "Btn_More":
                    PlayClickSound();
                    HideAllFarme();
                    // The page is hidden while the more-works screen is open; that screen receives
                    // the user id.
                    contentPane.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<OtherLeYuanWork>().userid = userid;
                    break;
                case "Btn_GuanZhu":
                    PlayClickSound();
                    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        // Web builds cannot follow, and on mobile the messenger app must be
                        // installed; desktop platforms skip both checks. A refused click puts the
                        // button back to the follow state known from the server.
                        if (IsWeb)
                        {
                            Btn_GuanZhu.selected = isguanzhu;
                            GlobalData.Instance.popTip.Show("根据网络安全法的规定，该功能需要绑定微信，请先到移动端绑定微信！",PopType.POPTYPE_RIGTH_CLOSE, null,null,"",0);
                            return;
                        }
                        if (!GlobalData.IsWeiXinInstall)
                        {
                            Btn_GuanZhu.selected = isguanzhu;
                            GlobalData.Instance.popTip.Show("您的设备没有安装微信,不能使用此功能！", PopType.POPTYPE_RIGTH_CLOSE, null, ShowAllFarme, "", 0);
                            return;
                        }
                        GuanZhuClick();
                    }
                    else
                    {
                        GuanZhuClick();
                    }
                    break;
                // Same pattern as Btn_More: hide this page and open the gift/achievement screen
                // for this user.
                case "Btn_Gift":
                    HideAllFarme();
                    contentPane.visible = false;

                    PlayClickSound();
                    GlobalData.Instance.gameObject.AddComponent<OtherAchievementUI>().userid = userid;
                    break;
                case "Btn_LiuYan":
                    PlayClickSound();
                    // On mobile the messenger app has to be installed to leave a message; other
                    // platforms open the message panel directly.
                    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                    {

                        if (!GlobalData.IsWeiXinInstall)
                        {
                            GlobalData.Instance.popTip.Show("您的设备没有安装微信,不能使用此功能！", PopType.POPTYPE_RIGTH_CLOSE, null, ShowAllFarme, "", 0);
                            return;
                        }
                        LiuYanClick();
                    }
                    else
                    {
                        LiuYanClick();
                    }

                    break;
                case "Btn_Send":
                    PlayClickSound();
                    // Counts UTF-16 characters, so a four-character message is rejected and five
                    // are accepted.
                    if (Text_Message.text.ToCharArray().Length < 5)
                    {
                        GlobalData.Instance.popTip.Show("留言太短，请重新编辑!", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
                        return;
                    }
                    XmlCommand.SendMessage(userid, Text_Message.text, loader);

                    loader.StartLoad(() =>
                    {
                        JsonData result = JsonMapper.ToObject(loader.GetString("SendMessage"));
                        if (result["Code"].ValueAsInt() == 0)
                        {
                            // After a successful send the same four requests are queued again,
                            // this time passing zpid for the user info, and Init reruns once they
                            // arrive.
                            XmlCommand.DongTai(userid, loader);
                            XmlCommand.GetUserWorks(userid, 1, loader);
                            XmlCommand.GetUserMessage(1, userid, loader);
                            XmlCommand.GetWorkUserInfo(userid, loader, zpid);
                            // The message panel is hidden only after its transition has played
                            // backwards.
                            trans.PlayReverse(() =>
                            {
                                contentPane.GetChild("Com_LiuYan").visible = false;
                            });
                            loader.StartLoad(Init, () =>
                            {
                                Dispose(false);
                            }, true);
                        }
                        else
                        {
                            GlobalData.Instance.popTip.Show(result["Msg"] + "", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
                        }
                    }, () =>
                    {
                        Dispose(false);
                    }, false);

                    break;
                case "Btn_Close":
                    // Plays the panel's transition backwards and hides it at the end, the same way
                    // a successful send does.
                    trans.PlayReverse(() =>
                    {
                        contentPane.GetChild("Com_LiuYan").visible = false;
                    });

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the message panel, then plays t0 forward; close and send play it backwards.
        /// </summary>
        private void LiuYanClick()
        {
            contentPane.GetChild("Com_LiuYan").visible = true;
            trans.Play();
        }
        /// <summary>
		/// 关注按钮点击
		/// </summary>
        private void GuanZhuClick()
        {
            // The button's selected state has already changed by the time the click arrives, so
            // selected means the user just chose to follow and sends FollowUser, otherwise
            // UnFollowUser.
            if (Btn_GuanZhu.selected)
            {
                XmlCommand.FollowUser(userid, loader);
                loader.StartLoad(() =>
                {
                    JsonMapper.ToObject(loader.GetString("FollowUser"));
                }, () =>
                {
                    Dispose(false);
                }, false, true);
            }
            else
            {
                XmlCommand.UnFollowUser(userid, loader);
                loader.StartLoad(() =>
                {
                    JsonMapper.ToObject(loader.GetString("UnFollowUser"));
                }, () =>
                {
                    Dispose(false);
                }, false, true);
            }
        }




        /// <summary>
        /// Adds nothing to the base update.
        /// </summary>
        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// A MyGuanZhu component has to be on GlobalData.Instance's object, since its frames and
        /// content pane are shown again when this page closes.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
          
                GlobalData.Instance.GetComponent<MyGuanZhu>().ShowAllFarme();
                GlobalData.Instance.GetComponent<MyGuanZhu>().contentPane.visible = true;
          
        }
    }
}
