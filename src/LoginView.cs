/*
 * Drives login from start to main screen. Start loads the UI package, either from a downloaded
 * asset bundle or from local resources, and then ShowUI builds the screen and wires every button.
 * ShowUI tries a token login with the Uid and Token saved in PlayerPrefs, and falls back to
 * ShowStart. Password, SMS-code, WeChat, OPPO, Apple and token logins all queue a request on the
 * single shared loader and read the reply back by the request's name in LoginBack. LoginBack saves
 * the credentials and chains to GetUserInfo, which fills GlobalData, disposes this view and adds
 * MainUI. The forgot-password panel and the login panel share one code button, one countdown label
 * and one counter.
 */
using System;
using FairyGUI;
using LitJson;
using UnityEngine;
using UnityEngine.SignInWithApple;

namespace dorronor
{
    /// <summary>
    /// 登录界面: 手机号+密码登录, 短信验证码重置密码, 保存的Uid和Token自动登录, 微信登录,
    /// 渠道登录(OPPO/苹果), 电视上的扫码登录和屏幕键盘。登录成功后取用户信息, 填好
    /// GlobalData, 再添加MainUI(首次登录时MainUI会打开学习模式选择)。
    /// </summary>
    public class LoginView : FGUI
    {
        /// <summary>
        /// Com_Forget is only set while the forgot-password panel is open. CloseForgetPanel
        /// disposes it and sets it back to null.
        /// </summary>
        GComponent Com_Forget;//忘记密码面板
        GTextField Input_Tel;//手机号
        GTextField Input_Pwd;//密码
        GButton Btn_Agree;//同意协议
        /// <summary>
        /// Btn_SendCode and Text_RegNum point at whichever panel last asked for a code. The
        /// Btn_GetCode case, ForgetPanelShow and CloseForgetPanel each rebind them, and TimeInvoke
        /// updates whatever they point at.
        /// </summary>
        GButton Btn_SendCode;//获取验证码
        GTextField Text_RegNum;//验证码倒计时
        /// <summary>
        /// Seconds counted by the SMS countdown. It goes back to 0 each time a code is sent
        /// successfully.
        /// </summary>
        int count = 0;

        /// <summary>
        /// SaoMaLogin 用这个加载器取用户信息, 完成后调用 GetUserInfo
        /// </summary>
        public WebRequestDownloadItem GetLoader
        {
            get { return loader; }
        }

        public void Start()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "loginview.unity3d");
                // On web, ShowUI only runs once the bundle has been downloaded and registered, so
                // the LoginView package exists before it is used.
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "loginview.unity3d"));
                    ShowUI();
                }, null, false, true);
            }
            else
            {
                AddGuiResByLocal("loginview");
                ShowUI();
            }
        }

        void ShowUI()
        {
            AddGuiToScreen("LoginView", "LoginView");
            Input_Tel = contentPane.GetChild("Input_Tel").asTextField;
            Input_Pwd = contentPane.GetChild("Input_Pwd").asTextField;
            Btn_Agree = contentPane.GetChild("Btn_Agree").asButton;
            // 上次登录的账号
            Input_Tel.text = PlayerPrefs.GetString("UserAccount", "");
            Input_Pwd.text = "";
            // Only direct children of contentPane that convert to buttons are routed to OnClick.
            // The forgot-password panel's buttons get their own listeners in ForgetPanelShow.
            for (int i = 0; i < contentPane.numChildren; i++)
            {
                if (contentPane.GetChildAt(i).asButton != null)
                {
                    contentPane.GetChildAt(i).onClick.Add(OnClick);
                }
            }
            if (IsTv)
            {
                // 电视上输入框用屏幕键盘输入
                Input_Tel.onClick.Add(() => { ShowTVKey(Input_Tel); });
                Input_Pwd.onClick.Add(() => { ShowTVKey(Input_Pwd); });
            }
            // 微信没装就不显示微信登录
            contentPane.GetChild("Btn_WeiXin").visible = GlobalData.IsWeiXinInstall && !IsTv && !IsWeb;
            // The platform button is shown in the same two cases that PlatformLogin handles: the
            // OPPO channel and iPhone.
            contentPane.GetChild("Btn_Platform").visible = GlobalData.Platform == "oppo" || Application.platform == RuntimePlatform.IPhonePlayer;
            contentPane.GetChild("Btn_Back").visible = IsTv;
            // Both groups stay hidden until the token login has an answer, so no login form
            // flashes up while it runs.
            contentPane.GetChild("Group_Start").visible = false;
            contentPane.GetChild("Group_Login").visible = false;

            string uid = PlayerPrefs.GetString("Uid", "");
            string token = PlayerPrefs.GetString("Token", "");
            int id;
            // Auto-login needs a non-empty token and a Uid that parses as an int. A Uid of "abc"
            // leads straight to ShowStart.
            if (!string.IsNullOrEmpty(token) && int.TryParse(uid, out id))
            {
                //自动登录
                XmlCommand.TokenLogin(id, token, loader);
                // A reply goes to LoginBack with isShowMsg false, so a rejected token clears
                // itself without a tip. A failed request shows the start screen.
                loader.StartLoad(() =>
                {
                    LoginBack("TokenLogin", false);
                }, () =>
                {
                    ShowStart();
                }, false, true);
            }
            else
            {
                ShowStart();
            }
        }

        /// <summary>
        /// 没有自动登录时的开始界面: 电视先出扫码登录, 其它平台直接出账号登录; 没同意过协议先出协议
        /// </summary>
        void ShowStart()
        {
            if (IsTv)
            {
                contentPane.GetChild("Group_Start").visible = true;
                contentPane.GetChild("Group_Login").visible = false;
            }
            else
            {
                contentPane.GetChild("Group_Start").visible = false;
                contentPane.GetChild("Group_Login").visible = true;
            }
            AddTVFarme();
            // Until the agreement flag in PlayerPrefs is 1, the agreement dialog replaces the TV
            // scan screen, and the focus frames are hidden while it is open.
            if (PlayerPrefs.GetInt("isAgreeXieYi", 0) != 1)
            {
                HideAllFarme();
                GlobalData.Instance.gameObject.AddComponent<XieYi>().ShowXieYi1();
            }
            else if (IsTv)
            {
                ShowSaoMa();
            }
        }

        //电视扫码登录
        void ShowSaoMa()
        {
            HideAllFarme();
            GlobalData.Instance.gameObject.AddComponent<SaoMaLogin>().ShowQRCode();
        }

        /// <summary>
        /// 显示账号登录面板(扫码界面的"其它方式登录")
        /// </summary>
        public void LoginPanelShow()
        {
            contentPane.GetChild("Group_Start").visible = false;
            contentPane.GetChild("Group_Login").visible = true;
            InvokeGroot();
        }

        /// <summary>
        /// 扫码界面关掉后, 稍后才恢复触摸和焦点框, 免得关扫码的那次确定键又点到登录界面
        /// </summary>
        public void InvokeGroot()
        {
            // The 0.2 second delay lets the key press that closed the scan screen finish before
            // GrootTouchable turns touch and frames back on.
            Invoke("GrootTouchable", 0.2f);
        }

        void GrootTouchable()
        {
            GRoot.inst.touchable = true;
            AddTVFarme();
        }

        //添加tv框
        public void AddTVFarme()
        {
            // The frames are cleared and rebuilt for whichever group is visible. On the login
            // group the back button only gets a frame on TV, where it is shown.
            RemoveAllFarme();
            if (contentPane.GetChild("Group_Start").visible)
            {
                AddFarme(contentPane.GetChild("Btn_SaoMa"), false, 0, 0);
                AddFarme(contentPane.GetChild("Btn_Account"), false, 0, 0);
            }
            else
            {
                AddFarme(Input_Tel, false, 0, 0);
                AddFarme(Input_Pwd, false, 0, 0);
                AddFarme(contentPane.GetChild("Btn_GetCode"), false, 0, 0);
                AddFarme(contentPane.GetChild("Btn_Login"), false, 0, 0);
                AddFarme(contentPane.GetChild("Btn_Forget"), false, 0, 0);
                AddFarme(Btn_Agree, false, 0, 0);
                AddFarme(contentPane.GetChild("Btn_XieYi"), false, 0, 0);
                AddFarme(contentPane.GetChild("Btn_YinSi"), false, 0, 0);
                if (IsTv)
                {
                    AddFarme(contentPane.GetChild("Btn_Back"), false, 0, 0);
                }
            }
            ShowAllFarme();
        }

        void ShowTVKey(GTextField gText)
        {
            HideAllFarme();
            // The keyboard component gets this view through fGUI and fills the field it was opened
            // for.
            TVKey tvKey = GlobalData.Instance.gameObject.AddComponent<TVKey>();
            tvKey.fGUI = this;
            tvKey.AddInputText(gText);
        }

        void OnClick(EventContext e)
        {
            // The dispatch goes by the object's name, so each case must match a name in the
            // LoginView package.
            string name = ((GObject)e.sender).name;
            Debug.Log(name);
            switch (name)
            {
                case "Btn_Login":
                    PlayClickSound();
                    // The number must pass GlobalData.isInterger and be exactly 11 characters
                    // long, so a 10-digit number is rejected before any request is made.
                    if (!GlobalData.isInterger(Input_Tel.text) || Input_Tel.text.Length != 11)
                    {
                        ShowTip("请输入正确的手机号码!");
                        return;
                    }
                    if (string.IsNullOrEmpty(Input_Pwd.text))
                    {
                        ShowTip("请输入密码或验证码!");
                        return;
                    }
                    if (!Btn_Agree.selected)
                    {
                        // 没勾选协议: 先出协议确认, 确认后继续登录
                        enabled = false;
                        HideAllFarme();
                        GlobalData.Instance.gameObject.AddComponent<XieYi>().ShowXieYi4(() =>
                        {
                            Btn_Agree.selected = true;
                            Login();
                        });
                        return;
                    }
                    Login();
                    break;
                case "Btn_GetCode":
                    // 验证码登录: 验证码填在密码框里登录(新号码用验证码登录即注册)
                    PlayClickSound();
                    // The shared fields are pointed at the login panel's button and label before
                    // sending, so the countdown runs on this panel.
                    Btn_SendCode = contentPane.GetChild("Btn_GetCode").asButton;
                    Text_RegNum = contentPane.GetChild("Text_CodeTime").asTextField;
                    SendSmsCode(Input_Tel.text);
                    break;
                case "Btn_Forget":
                    PlayClickSound();
                    ForgetPanelShow();
                    break;
                case "Btn_XieYi":
                    PlayClickSound();
                    HideAllFarme();
                    GlobalData.Instance.gameObject.AddComponent<XieYi>().ShowXieYi2();
                    break;
                case "Btn_YinSi":
                    PlayClickSound();
                    HideAllFarme();
                    GlobalData.Instance.gameObject.AddComponent<XieYi>().ShowXieYi3();
                    break;
                case "Btn_WeiXin":
                    PlayClickSound();
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        GlobalData.OnWeiXinLoginClick();
                    }
                    else if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        GlobalData.WeiXinLogin();
                    }
                    break;
                case "Btn_Platform":
                    PlayClickSound();
                    PlatformLogin();
                    break;
                case "Btn_SaoMa":
                    PlayClickSound();
                    ShowSaoMa();
                    break;
                case "Btn_Account":
                    PlayClickSound();
                    contentPane.GetChild("Group_Start").visible = false;
                    contentPane.GetChild("Group_Login").visible = true;
                    AddTVFarme();
                    break;
                case "Btn_Back":
                    PlayExitSound();
                    // On TV, Back returns to the scan and account choice. Elsewhere it stays on
                    // the login group.
                    contentPane.GetChild("Group_Start").visible = IsTv;
                    contentPane.GetChild("Group_Login").visible = !IsTv;
                    AddTVFarme();
                    break;
            }
        }

        void ShowTip(string msg)
        {
            // The frames are hidden while the tip is up and shown again when it is confirmed.
            HideAllFarme();
            GlobalData.Instance.popTip.Show(msg, PopType.POPTYPE_CONFIRM, () =>
            {
                ShowAllFarme();
            });
        }

        //手机号+密码登录
        void Login()
        {
            XmlCommand.Login(Input_Tel.text, Input_Pwd.text, loader);
            loader.StartLoad(() =>
            {
                LoginBack("Login", true);
            }, null, false, true);
        }

        /// <summary>
        /// 各种登录的返回: Code 0 时保存Uid和Token再取用户信息, 否则显示服务器的Msg
        /// </summary>
        void LoginBack(string key, bool isShowMsg)
        {
            // The reply is read from the loader under the same name as the request, such as
            // "Login" or "WeChatLogin".
            JsonData jd = JsonMapper.ToObject(loader.GetString(key, true));
            // A reply without Code, or with a Code other than 0, counts as a failure.
            if (!Has(jd, "Code") || jd["Code"].ValueAsInt() != 0)
            {
                if (!isShowMsg)
                {
                    // 自动登录失败: Token失效, 回到登录界面
                    PlayerPrefs.SetString("Token", "");
                    ShowStart();
                    return;
                }
                ShowTip(Has(jd, "Msg") ? jd["Msg"].ValueAsString() : "登录失败");
                return;
            }
            // 自动登录的返回没有Uid/Token时沿用保存的
            GlobalData.Uid = Has(jd["Data"], "Uid") ? jd["Data"]["Uid"].ValueAsString() : PlayerPrefs.GetString("Uid", "");
            GlobalData.Token = Has(jd["Data"], "Token") ? jd["Data"]["Token"].ValueAsString() : PlayerPrefs.GetString("Token", "");
            // IsFirstLogin is only overwritten when the reply has it. Otherwise GlobalData keeps
            // its earlier value, which MainUI reads on its first login.
            if (Has(jd["Data"], "IsFirstLogin"))
            {
                GlobalData.ISFirstLogin = jd["Data"]["IsFirstLogin"].ValueAsBoolean();
            }
            //保存密钥信息, 下次自动登录
            PlayerPrefs.SetString("Uid", GlobalData.Uid);
            PlayerPrefs.SetString("Token", GlobalData.Token);
            RemoveAllFarme();
            // The same loader is reused for user info. If that request fails, the start screen
            // comes back, but the new Token has already been saved.
            XmlCommand.GetUserInfo(loader);
            loader.StartLoad(GetUserInfo, () =>
            {
                ShowStart();
            }, false, true);
        }

        /// <summary>
        /// 读取用户信息填入GlobalData, 然后进入主界面(扫码登录也走这里)
        /// </summary>
        public void GetUserInfo()
        {
            JsonData jd = JsonMapper.ToObject(loader.GetString("GetUserInfo", true));
            // On failure the Token is cleared both in PlayerPrefs and in GlobalData, together with
            // the Uid, so the start screen begins from a logged-out state.
            if (!Has(jd, "Code") || jd["Code"].ValueAsInt() != 0)
            {
                GlobalData.Instance.popTip.Show(Has(jd, "Msg") ? jd["Msg"].ValueAsString() : "网络错误", PopType.POPTYPE_RIGTH_CLOSE);
                PlayerPrefs.SetString("Token", "");
                GlobalData.Uid = "";
                GlobalData.Token = "";
                ShowStart();
                return;
            }
            JsonData data = jd["Data"];
            if (Has(data, "NickName")) GlobalData.UserBbName = data["NickName"].ValueAsString();
            // IsFace 不为0时才有自定义头像
            if (Has(data, "IsFace") && data["IsFace"].ValueAsInt() >= 1 && Has(data, "Face"))
            {
                GlobalData.Face = data["Face"].ValueAsString();
            }
            else
            {
                // Without a custom face, Face is set to empty rather than kept from an earlier
                // value.
                GlobalData.Face = "";
            }
            if (Has(data, "Province")) GlobalData.UserProvince = data["Province"].ValueAsString();
            if (Has(data, "City")) GlobalData.UserCity = data["City"].ValueAsString();
            if (Has(data, "Area")) GlobalData.UserTown = data["Area"].ValueAsString();
            if (Has(data, "Sex")) GlobalData.UserSex = data["Sex"].ValueAsString();
            if (Has(data, "IsUpdatePassword")) GlobalData.IsUpdatePassword = data["IsUpdatePassword"].ValueAsBoolean();
            if (Has(data, "Birthday"))
            {
                GlobalData.Birthday = data["Birthday"].ValueAsString();
                GlobalData.Age = GetAge(GlobalData.Birthday);
            }
            if (Has(data, "PassPort")) GlobalData.UserAccount = data["PassPort"].ValueAsString();
            // Whatever UserAccount holds is saved, even when PassPort is absent. ShowUI uses it to
            // prefill the phone field next time.
            PlayerPrefs.SetString("UserAccount", GlobalData.UserAccount);
            if (Has(data, "zuopin")) GlobalData.ZPCount = data["zuopin"].ValueAsInt();
            if (Has(data, "IsVIP")) GlobalData.IsVIP = data["IsVIP"].ValueAsBoolean();
            if (Has(data, "VipEndTime")) GlobalData.VipEndTime = data["VipEndTime"].ValueAsString();
            if (Has(data, "Zan")) GlobalData.Zan = data["Zan"].ValueAsInt();
            if (Has(data, "WeixinZan")) GlobalData.WXZan = data["WeixinZan"].ValueAsInt();
            if (Has(data, "IsWeixin")) GlobalData.isBuildWeiXin = data["IsWeixin"].ValueAsBoolean();
            // 手机号不为空就算已经绑定手机
            if (Has(data, "Tel") && !string.IsNullOrEmpty(data["Tel"].ValueAsString()))
            {
                GlobalData.PhoneNum = data["Tel"].ValueAsString();
                GlobalData.IsPhoneNumberConfirmed = true;
            }
            RemoveAllFarme();
            // The view is disposed before MainUI is added, so only the main screen remains.
            Dispose(false);
            GlobalData.Instance.gameObject.AddComponent<MainUI>();
        }

        //服务器没给的字段按没有处理
        static bool Has(JsonData jd, string key)
        {
            // A key counts only when the node is an object, contains the key, and the key's value
            // is not null. This lets optional fields be skipped instead of throwing.
            return jd != null && jd.IsObject && ((System.Collections.IDictionary)jd).Contains(key) && jd[key] != null;
        }

        /// <summary>
        /// 按生日(年-月-日 开头)算周岁, 和主界面的算法一样
        /// </summary>
        public static int GetAge(string birthday)
        {
            if (string.IsNullOrEmpty(birthday))
            {
                // An empty birthday gives age 1, and so does one that cannot be parsed (see
                // below).
                return 1;
            }
            // Only the part before the first space is used, split on '-'. A value with fewer than
            // three parts, or with a part that is not an int, returns 1.
            string[] date = birthday.Split(' ')[0].Split('-');
            int year, month, day;
            if (date.Length < 3 || !int.TryParse(date[0], out year) || !int.TryParse(date[1], out month) || !int.TryParse(date[2], out day))
            {
                return 1;
            }
            DateTime dt = DateTime.Now;
            // The age starts one below the year difference and goes up once the birthday has
            // passed this year. For a birthday in month 6, day 20, eight years ago: on month 6,
            // day 19 the age is 7, and from day 20 it is 8.
            int age = dt.Year - year - 1;
            if (dt.Month > month || (dt.Month == month && dt.Day >= day))
            {
                age++;
            }
            // A birthday in the future would give a negative age, which is clamped to 0.
            return age <= 0 ? 0 : age;
        }

        #region 忘记密码(短信验证码重置)
        void ForgetPanelShow()
        {
            // A new panel is created on each open, sized to cover contentPane, and added as its
            // child. That is why its listeners can be attached without removing old ones.
            Com_Forget = UIPackage.CreateObject("LoginView", "ForgetWordPanel").asCom;
            Com_Forget.width = contentPane.width;
            Com_Forget.height = contentPane.height;
            contentPane.AddChild(Com_Forget);
            GTextField Input_Phone = Com_Forget.GetChild("Input_Tel").asTextField;
            GTextField Input_Code = Com_Forget.GetChild("Input_Code").asTextField;
            GTextField Input_Password = Com_Forget.GetChild("Input_Password").asTextField;
            Btn_SendCode = Com_Forget.GetChild("Btn_SendCode").asButton;
            Text_RegNum = Com_Forget.GetChild("Text_RegNum").asTextField;
            // The phone field is copied from the login panel, so a number typed there does not
            // have to be typed again.
            Input_Phone.text = Input_Tel.text;
            Input_Code.text = "";
            Input_Password.text = "";
            Text_RegNum.text = "";
            if (IsTv)
            {
                Input_Phone.onClick.Add(() => { ShowTVKey(Input_Phone); });
                Input_Code.onClick.Add(() => { ShowTVKey(Input_Code); });
                Input_Password.onClick.Add(() => { ShowTVKey(Input_Password); });
            }
            Btn_SendCode.onClick.Add(() =>
            {
                PlayClickSound();
                SendSmsCode(Input_Phone.text);
            });
            Com_Forget.GetChild("Btn_Confirm").onClick.Add(() =>
            {
                PlayClickSound();
                if (string.IsNullOrEmpty(Input_Code.text) || string.IsNullOrEmpty(Input_Password.text))
                {
                    ShowTip("请输入验证码和新密码!");
                    return;
                }
                XmlCommand.UpdatePassword(Input_Code.text, Input_Phone.text, Input_Password.text, loader);
                loader.StartLoad(() =>
                {
                    JsonData jd = JsonMapper.ToObject(loader.GetString("UpdatePassword", true));
                    // On Code 0 the phone number and new password are copied into the login
                    // fields, and Login runs once the success tip is confirmed.
                    if (jd["Code"].ValueAsInt() == 0)
                    {
                        // 重置成功后用新密码直接登录
                        Input_Tel.text = Input_Phone.text;
                        Input_Pwd.text = Input_Password.text;
                        CloseForgetPanel();
                        HideAllFarme();
                        GlobalData.Instance.popTip.Show("修改密码成功！", PopType.POPTYPE_CONFIRM, () =>
                        {
                            // The agreement box is ticked here because this path calls Login
                            // directly and skips the agreement check in OnClick.
                            Btn_Agree.selected = true;
                            Login();
                        });
                    }
                    else
                    {
                        ShowTip(jd["Msg"].ValueAsString());
                    }
                }, null, false, true);
            });
            Com_Forget.GetChild("Btn_Close").onClick.Add(() =>
            {
                PlayExitSound();
                CloseForgetPanel();
            });
            // While the panel is open, the frames cover only its own controls. CloseForgetPanel
            // puts the login frames back.
            RemoveAllFarme();
            AddFarme(Input_Phone, false, 0, 0);
            AddFarme(Btn_SendCode, false, 0, 0);
            AddFarme(Input_Code, false, 0, 0);
            AddFarme(Input_Password, false, 0, 0);
            AddFarme(Com_Forget.GetChild("Btn_Confirm"), false, 0, 0);
            AddFarme(Com_Forget.GetChild("Btn_Close"), false, 0, 0);
            ShowAllFarme();
        }

        //获取未登录的验证码, 成功后60秒内不能再点
        void SendSmsCode(string tel)
        {
            // The same 11-character numeric check as Btn_Login, made before any request is sent.
            if (!GlobalData.isInterger(tel) || tel.Length != 11)
            {
                ShowTip("请输入正确的手机号码!");
                return;
            }
            XmlCommand.GetUnLoginSmsCode(tel, 0, loader);
            loader.StartLoad(() =>
            {
                JsonData jd = JsonMapper.ToObject(loader.GetString("GetUnLoginSmsCode", true));
                // 这个接口失败时Code为1
                if (jd["Code"].ValueAsInt() == 1)
                {
                    ShowTip(jd["Msg"].ValueAsString());
                }
                else
                {
                    // The button is locked and the countdown starts with no delay, repeating every
                    // second.
                    Btn_SendCode.grayed = true;
                    Btn_SendCode.touchable = false;
                    count = 0;
                    InvokeRepeating("TimeInvoke", 0, 1f);
                }
            }, null, false, true);
        }

        void CloseForgetPanel()
        {
            // Closing stops any countdown. It then points the shared button back at the login
            // panel and unlocks it, and clears the login panel's countdown label.
            CancelInvoke("TimeInvoke");
            // 登录面板的获取验证码按钮恢复
            Btn_SendCode = contentPane.GetChild("Btn_GetCode").asButton;
            Btn_SendCode.grayed = false;
            Btn_SendCode.touchable = true;
            contentPane.GetChild("Text_CodeTime").text = "";
            RemoveAllFarme();
            Com_Forget.Dispose();
            Com_Forget = null;
            AddTVFarme();
        }

        void TimeInvoke()
        {
            // 60秒后才能再次获取验证码
            count++;
            // The first tick sets count to 1 and shows "59秒". At count 60 the label clears, the
            // button unlocks and the repeating call stops.
            Text_RegNum.text = (60 - count) + "秒";
            if (count >= 60)
            {
                Text_RegNum.text = "";
                Btn_SendCode.grayed = false;
                Btn_SendCode.touchable = true;
                CancelInvoke("TimeInvoke");
            }
        }
        #endregion

        #region 第三方登录(原生端通过SendMessage回调)
        /// <summary>
        /// 渠道登录: 苹果上用苹果登录插件, OPPO渠道包调起OPPO的SDK, 结果回调到下面对应的方法
        /// </summary>
        void PlatformLogin()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // An existing SignInWithApple component is reused if there is one, otherwise one
                // is added. The result goes to AppleLogin.
                SignInWithApple apple = GetComponent<SignInWithApple>();
                if (apple == null)
                {
                    apple = gameObject.AddComponent<SignInWithApple>();
                }
                apple.Login(args => AppleLogin(args.userInfo));
            }
            else if (Application.platform == RuntimePlatform.Android && GlobalData.Platform == "oppo")
            {
                // The OPPO login is started on the Java side. Its result comes back through
                // OppoLogin.
                new AndroidJavaClass(GlobalData.MainActivity).CallStatic<AndroidJavaObject>("GetInstance").Call("OppoLogin");
            }
        }

        //微信授权回调
        public void GetWXToken(string code)
        {
            // The authorization code from WeChat is sent to the server, and the reply is handled
            // like the other logins.
            XmlCommand.WeiXinLogin(code, loader);
            loader.StartLoad(() =>
            {
                LoginBack("WeiXinLogin", true);
            }, null, false, true);
        }

        //OPPO登录回调, 数据为 "token|ssoid"
        public void OppoLogin(string data)
        {
            // Input with fewer than two parts is ignored without a message. Any parts after the
            // second are not used.
            string[] s = data.Split('|');
            if (s.Length < 2) return;
            XmlCommand.OppoLogin(s[0], s[1], loader);
            loader.StartLoad(() =>
            {
                LoginBack("OppoLogin", true);
            }, null, false, true);
        }

        //苹果登录回调
        public void AppleLogin(UserInfo userInfo)
        {
            // A non-empty error is shown as a tip and no request is sent.
            if (!string.IsNullOrEmpty(userInfo.error))
            {
                ShowTip(userInfo.error);
                return;
            }
            XmlCommand.AppleLogin(userInfo.userId, userInfo.authorizationCode, loader);
            loader.StartLoad(() =>
            {
                LoginBack("AppleLogin", true);
            }, null, false, true);
        }
        #endregion

        public override void Update()
        {
            base.Update();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
