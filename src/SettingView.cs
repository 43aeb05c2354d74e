/*
 * Lets the user edit the child's profile, change the password, unbind the phone, bind WeiXin and
 * open the study settings, mode choice and agreement pages. ShowUI wires each top-level button to
 * one OnClick switch keyed by the object's name, then SetData fills the fields from GlobalData and
 * AddTVFarme builds the focus frames for remote navigation. Each server request goes through the
 * shared loader and is read back under its command's key; on success the result is written to
 * GlobalData and redrawn by SetData. The password and unbind panels share the Com_Panel slot and
 * take over the focus frames until ClosePanel restores the pane's own. Destroying the screen shows
 * MainUI again.
 */
using System;
using System.Collections;
using System.Globalization;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    /// <summary>
    /// 设置界面: 宝宝资料(昵称、生日、性别、地区、头像), 修改密码, 解除手机绑定, 绑定微信,
    /// 学习参数设置, 学习模式, 用户协议和隐私政策。关闭后回到主界面。
    /// </summary>
    public class SettingView : FGUI
    {
        GTextField Input_NickName;//昵称
        GTextField Input_Birthday;//生日 年-月-日
        GTextField Input_Province, Input_City, Input_Area;//地区
        GButton Btn_Boy, Btn_Girl;//性别
        GComponent Com_Panel;//修改密码/解除绑定 弹出面板
        GButton Btn_SendCode;
        GTextField Text_RegNum;
        /// <summary>
        /// Seconds elapsed in the SMS code countdown, from 0 up to 60; it is reset each time a code
        /// is sent.
        /// </summary>
        int count = 0;

        public void Start()
        {
            // On web the UI package is a downloaded asset bundle that has to be registered before
            // ShowUI builds the pane; a failed download disposes the screen, and OnDestroy then
            // restores MainUI.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "settingview.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "settingview.unity3d"));
                    ShowUI();
                }, () => { Dispose(); });
            }
            else
            {
                AddGuiResByLocal("settingview");
                ShowUI();
            }
        }

        void ShowUI()
        {
            AddGuiToScreen("SettingView", "SettingView");
            Input_NickName = contentPane.GetChild("Input_NickName").asTextField;
            Input_Birthday = contentPane.GetChild("Input_Birthday").asTextField;
            Input_Province = contentPane.GetChild("Input_Province").asTextField;
            Input_City = contentPane.GetChild("Input_City").asTextField;
            Input_Area = contentPane.GetChild("Input_Area").asTextField;
            Btn_Boy = contentPane.GetChild("Btn_Boy").asButton;
            Btn_Girl = contentPane.GetChild("Btn_Girl").asButton;
            // Only direct children of the pane are scanned, so a new top-level button needs just a
            // matching case in OnClick; buttons inside nested components are not wired here.
            for (int i = 0; i < contentPane.numChildren; i++)
            {
                if (contentPane.GetChildAt(i).asButton != null)
                {
                    contentPane.GetChildAt(i).onClick.Add(OnClick);
                }
            }
            // The head loader is not a button, so the loop above skips it; its name "Loader_Head"
            // leads OnClick to EnterCamera.
            contentPane.GetChild("Loader_Head").onClick.Add(OnClick);
            // On TV, clicking a field opens the on-screen keyboard for that field, because there
            // is no other way to type.
            if (IsTv)
            {
                // 电视上输入框用屏幕键盘输入
                Input_NickName.onClick.Add(() => { ShowTVKey(Input_NickName); });
                Input_Birthday.onClick.Add(() => { ShowTVKey(Input_Birthday); });
                Input_Province.onClick.Add(() => { ShowTVKey(Input_Province); });
                Input_City.onClick.Add(() => { ShowTVKey(Input_City); });
                Input_Area.onClick.Add(() => { ShowTVKey(Input_Area); });
            }
            // SetData runs before AddTVFarme because it hides Btn_RelieveTel or Btn_BindWeiXin,
            // and AddTVFarme gives frames only to visible objects.
            SetData();
            AddTVFarme();
        }

        /// <summary>
        /// 用GlobalData里的用户信息刷新界面(主界面取完用户信息后也会调用)
        /// </summary>
        public void SetData()
        {
            // Nothing is done when the pane has not been built yet, so this can be called before
            // ShowUI without failing.
            if (contentPane == null) return;
            Input_NickName.text = GlobalData.UserBbName;
            // Only the part before the first space is shown, so a stored "2018-06-01 0:00:00"
            // shows "2018-06-01".
            Input_Birthday.text = string.IsNullOrEmpty(GlobalData.Birthday) ? "" : GlobalData.Birthday.Split(' ')[0];
            contentPane.GetChild("Text_Age").asTextField.text = GlobalData.Age + "岁";
            // If UserSex matches neither value, both buttons stay unselected, and SaveUserInfo
            // then keeps the stored sex.
            Btn_Boy.selected = GlobalData.UserSex == "男";
            Btn_Girl.selected = GlobalData.UserSex == "女";
            Input_Province.text = GlobalData.UserProvince;
            Input_City.text = GlobalData.UserCity;
            Input_Area.text = GlobalData.UserTown;
            contentPane.GetChild("Text_Account").asTextField.text = GlobalData.UserAccount;
            // The unbind button shows only while a phone number is bound.
            if (string.IsNullOrEmpty(GlobalData.PhoneNum))
            {
                contentPane.GetChild("Text_Tel").asTextField.text = "未绑定";
                contentPane.GetChild("Btn_RelieveTel").visible = false;
            }
            else
            {
                contentPane.GetChild("Text_Tel").asTextField.text = GlobalData.PhoneNum;
                contentPane.GetChild("Btn_RelieveTel").visible = true;
            }
            contentPane.GetChild("Text_WeiXin").asTextField.text = GlobalData.isBuildWeiXin ? "已绑定" : "未绑定";
            // The bind button shows only while WeiXin is unbound.
            contentPane.GetChild("Btn_BindWeiXin").visible = !GlobalData.isBuildWeiXin;
            MyGLoader Loader_Head = contentPane.GetChild("Loader_Head").asLoader as MyGLoader;
            // With no Face URL the default head from LibRemote is loaded instead.
            if (!string.IsNullOrEmpty(GlobalData.Face))
            {
                Loader_Head.AddUrl(GlobalData.Face, true);
            }
            else
            {
                Loader_Head.AddUrl(GlobalData.LibRemote + "游客头像.png", false);
            }
        }

        //添加tv框
        void AddTVFarme()
        {
            // Frames are rebuilt from scratch, so frames from a closed panel are dropped and
            // buttons that SetData has just hidden get none.
            RemoveAllFarme();
            for (int i = 0; i < contentPane.numChildren; i++)
            {
                GObject obj = contentPane.GetChildAt(i);
                // GTextInput covers the editable fields. Hidden objects are skipped so remote
                // focus never lands on them.
                if (obj.visible && (obj.asButton != null || obj is GTextInput))
                {
                    AddFarme(obj, false, 0, 0);
                }
            }
            ShowAllFarme();
        }

        void ShowTVKey(GTextField gText)
        {
            // Frames are hidden while the keyboard is open. TVKey is given this screen and the
            // field it fills.
            HideAllFarme();
            TVKey tvKey = GlobalData.Instance.gameObject.AddComponent<TVKey>();
            tvKey.fGUI = this;
            tvKey.AddInputText(gText);
        }

        void ShowTip(string msg)
        {
            // Frames are hidden while the tip is open and come back only when it is confirmed,
            // which is why every message here uses a confirm-only tip.
            HideAllFarme();
            GlobalData.Instance.popTip.Show(msg, PopType.POPTYPE_CONFIRM, () =>
            {
                ShowAllFarme();
            });
        }

        void OnClick(EventContext e)
        {
            string name = ((GObject)e.sender).name;
            Debug.Log(name);
            switch (name)
            {
                case "Btn_Return":
                    // Dispose ends the screen; OnDestroy then brings MainUI back.
                    Dispose();
                    PlayExitSound();
                    break;
                case "Btn_Boy":
                case "Btn_Girl":
                    // 男女只能选一个
                    Btn_Boy.selected = name == "Btn_Boy";
                    Btn_Girl.selected = name == "Btn_Girl";
                    break;
                case "Btn_Save":
                    PlayClickSound();
                    SaveUserInfo();
                    break;
                case "Loader_Head":
                    EnterCamera();
                    break;
                case "Btn_UpdatePwd":
                    PlayClickSound();
                    PwdPanelShow();
                    break;
                case "Btn_RelieveTel":
                    PlayClickSound();
                    RelievePanelShow();
                    break;
                case "Btn_BindWeiXin":
                    PlayClickSound();
                    // Nothing here waits for the result; GetWXToken handles the authorization code
                    // when it comes back. On platforms other than Android and iPhone the click
                    // does nothing after this check.
                    if (!GlobalData.IsWeiXinInstall)
                    {
                        ShowTip("请先安装微信！");
                        return;
                    }
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        GlobalData.OnWeiXinLoginClick();
                    }
                    else if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        GlobalData.WeiXinLogin();
                    }
                    break;
                case "Btn_XueXi":
                    //学习参数设置, 关闭时回到这里
                    PlayClickSound();
                    HideAllFarme();
                    // The pane is hidden, not disposed, so this screen keeps its state and can be
                    // shown again.
                    contentPane.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<SZ.XueXiCanShuSetting>();
                    break;
                case "Btn_Model":
                    //学习模式选择
                    PlayClickSound();
                    HideAllFarme();
                    contentPane.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<ModelChoiceUI>();
                    // ModelChoiceDone brings this pane back once the mode screen has closed.
                    StartCoroutine(ModelChoiceDone());
                    break;
                case "Btn_XieYi":
                    PlayClickSound();
                    HideAllFarme();
                    // Only the frames are hidden here; the agreement page opens over the visible
                    // pane.
                    GlobalData.Instance.gameObject.AddComponent<XieYi>().ShowXieYi2();
                    break;
                case "Btn_YinSi":
                    PlayClickSound();
                    HideAllFarme();
                    GlobalData.Instance.gameObject.AddComponent<XieYi>().ShowXieYi3();
                    break;
            }
        }

        IEnumerator ModelChoiceDone()
        {
            // WaitWhile checks once per frame, so this resumes in the first frame after the
            // ModelChoiceUI component is gone; MainUI.ChangeState(false) is called only after
            // that.
            yield return new WaitWhile(() => { return GlobalData.Instance.GetComponent<ModelChoiceUI>() != null; });
            contentPane.visible = true;
            ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().ChangeState(false);
        }

        //换头像, 和主界面点头像一样
        void EnterCamera()
        {
            PlayClickSound();
            // TV, web and the "bbk" platform get a tip instead of a camera.
            if (IsTv || IsWeb || GlobalData.Platform == "bbk")
            {
                ShowTip("请在移动设备上进行！");
                return;
            }
            // In the editors CameraUI opens at once; Android asks for camera permission first, and
            // iPhone calls its native camera.
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                GlobalData.Instance.gameObject.AddComponent<CameraUI>();
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                GlobalData.SendCameraPremissionsRequest();
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // 结果回调到主界面的 OnIosComfirmCamera
                GlobalData.CallIosCamera();
            }
        }

        #region 宝宝资料
        void SaveUserInfo()
        {
            string nickName = Input_NickName.text.Trim();
            string birthday = Input_Birthday.text.Trim();
            // When neither button is selected, the stored sex is sent unchanged.
            string sex = Btn_Boy.selected ? "男" : (Btn_Girl.selected ? "女" : GlobalData.UserSex);
            if (string.IsNullOrEmpty(nickName))
            {
                ShowTip("请输入宝宝的昵称！");
                return;
            }
            DateTime date;
            // Both padded and unpadded dates parse: "2018-6-1" gives 1 June 2018. An unparsable
            // date or one later than now shows the example tip.
            if (!DateTime.TryParseExact(birthday, new string[] { "yyyy-MM-dd", "yyyy-M-d" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || date > DateTime.Now)
            {
                ShowTip("请输入正确的生日，例如2018-06-01！");
                return;
            }
            // After this step "2018-6-1" and "2018-06-01" both compare equal to the old birthday
            // below, and the server always gets the padded form.
            birthday = date.ToString("yyyy-MM-dd");
            string oldBirthday = string.IsNullOrEmpty(GlobalData.Birthday) ? "" : GlobalData.Birthday.Split(' ')[0];
            string key;
            // 只改了昵称时只提交昵称
            if (birthday == oldBirthday && sex == GlobalData.UserSex && Input_Province.text == GlobalData.UserProvince
                && Input_City.text == GlobalData.UserCity && Input_Area.text == GlobalData.UserTown)
            {
                // When nothing but the nickname may differ, including when nothing changed, only
                // UpdateUserName is sent. key records which answer the callback must read.
                key = "UpdateUserName";
                XmlCommand.UpdateUserName(nickName, loader);
            }
            else
            {
                key = "UpdateUserInfo";
                XmlCommand.UpdateUserInfo(birthday, Input_Province.text, Input_City.text, Input_Area.text, nickName, sex, loader);
            }
            // The callback reads the answer under the same key the request was filed under.
            // nickName, birthday and sex are the values captured at submit time, not the fields'
            // current text.
            loader.StartLoad(() =>
            {
                JsonData jd = JsonMapper.ToObject(loader.GetString(key, true));
                if (jd["Code"].ValueAsInt() == 0)
                {
                    GlobalData.UserBbName = nickName;
                    // Only a full update changes the stored profile beyond the name. Age is worked
                    // out again from the new normalized birthday.
                    if (key == "UpdateUserInfo")
                    {
                        GlobalData.Birthday = birthday;
                        GlobalData.Age = LoginView.GetAge(birthday);
                        GlobalData.UserSex = sex;
                        GlobalData.UserProvince = Input_Province.text;
                        GlobalData.UserCity = Input_City.text;
                        GlobalData.UserTown = Input_Area.text;
                    }
                    // The fields are redrawn from GlobalData so they show exactly what was saved,
                    // and MainUI's user info is refreshed too.
                    SetData();
                    GlobalData.Instance.GetComponent<MainUI>().ChangeUesrInfo();
                    ShowTip("保存成功！");
                }
                else
                {
                    ShowTip(jd["Msg"].ValueAsString());
                }
            }, null, false, true);
        }
        #endregion

        #region 修改密码
        void PwdPanelShow()
        {
            // A fresh panel is created each time, sized to cover the pane and added on top of it;
            // its handlers belong to this instance only, and ClosePanel disposes it.
            Com_Panel = UIPackage.CreateObject("SettingView", "PwdPanel").asCom;
            Com_Panel.width = contentPane.width;
            Com_Panel.height = contentPane.height;
            contentPane.AddChild(Com_Panel);
            GTextField Input_OldPwd = Com_Panel.GetChild("Input_OldPwd").asTextField;
            GTextField Input_NewPwd = Com_Panel.GetChild("Input_NewPwd").asTextField;
            GTextField Input_NewPwd2 = Com_Panel.GetChild("Input_NewPwd2").asTextField;
            // 没设置过密码的账号(如微信登录)不用输入旧密码
            Input_OldPwd.visible = GlobalData.IsUpdatePassword;
            Input_OldPwd.text = "";
            Input_NewPwd.text = "";
            Input_NewPwd2.text = "";
            if (IsTv)
            {
                Input_OldPwd.onClick.Add(() => { ShowTVKey(Input_OldPwd); });
                Input_NewPwd.onClick.Add(() => { ShowTVKey(Input_NewPwd); });
                Input_NewPwd2.onClick.Add(() => { ShowTVKey(Input_NewPwd2); });
            }
            Com_Panel.GetChild("Btn_Confirm").onClick.Add(() =>
            {
                PlayClickSound();
                // The old password is checked and sent only when IsUpdatePassword is set;
                // otherwise UpdatePwd gets an empty string for it.
                if (GlobalData.IsUpdatePassword && string.IsNullOrEmpty(Input_OldPwd.text))
                {
                    ShowTip("请输入原密码！");
                    return;
                }
                // The checks run in order, so only the first failing one shows its tip: "12345"
                // fails on length before the two new passwords are compared.
                if (Input_NewPwd.text.Length < 6)
                {
                    ShowTip("新密码至少6位！");
                    return;
                }
                if (Input_NewPwd.text != Input_NewPwd2.text)
                {
                    ShowTip("两次输入的新密码不一致！");
                    return;
                }
                XmlCommand.UpdatePwd(Input_NewPwd.text, loader, GlobalData.IsUpdatePassword ? Input_OldPwd.text : "");
                loader.StartLoad(() =>
                {
                    JsonData jd = JsonMapper.ToObject(loader.GetString("UpdatePwd", true));
                    if (jd["Code"].ValueAsInt() == 0)
                    {
                        // From now on the account has a password, so the next time this panel
                        // opens it asks for the old one.
                        GlobalData.IsUpdatePassword = true;
                        ClosePanel();
                        ShowTip("修改密码成功！");
                    }
                    else
                    {
                        ShowTip(jd["Msg"].ValueAsString());
                    }
                }, null, false, true);
            });
            Com_Panel.GetChild("Btn_Close").onClick.Add(() =>
            {
                PlayExitSound();
                ClosePanel();
            });
            // Frames switch to the panel's controls only, so remote focus cannot reach the buttons
            // underneath; ClosePanel rebuilds the pane's frames.
            RemoveAllFarme();
            if (Input_OldPwd.visible)
            {
                AddFarme(Input_OldPwd, false, 0, 0);
            }
            AddFarme(Input_NewPwd, false, 0, 0);
            AddFarme(Input_NewPwd2, false, 0, 0);
            AddFarme(Com_Panel.GetChild("Btn_Confirm"), false, 0, 0);
            AddFarme(Com_Panel.GetChild("Btn_Close"), false, 0, 0);
            ShowAllFarme();
        }

        void ClosePanel()
        {
            // Stops the SMS countdown so TimeInvoke does not write to Text_RegNum after its panel
            // is disposed. When no countdown is running, as for the password panel, this does
            // nothing.
            CancelInvoke("TimeInvoke");
            Com_Panel.Dispose();
            Com_Panel = null;
            AddTVFarme();
        }
        #endregion

        #region 解除手机绑定
        void RelievePanelShow()
        {
            Com_Panel = UIPackage.CreateObject("SettingView", "RelievePanel").asCom;
            Com_Panel.width = contentPane.width;
            Com_Panel.height = contentPane.height;
            contentPane.AddChild(Com_Panel);
            // The code is sent to the number bound now, which the user cannot edit here.
            Com_Panel.GetChild("Text_Tel").asTextField.text = GlobalData.PhoneNum;
            GTextField Input_Code = Com_Panel.GetChild("Input_Code").asTextField;
            Input_Code.text = "";
            Btn_SendCode = Com_Panel.GetChild("Btn_SendCode").asButton;
            Text_RegNum = Com_Panel.GetChild("Text_RegNum").asTextField;
            Text_RegNum.text = "";
            if (IsTv)
            {
                Input_Code.onClick.Add(() => { ShowTVKey(Input_Code); });
            }
            Btn_SendCode.onClick.Add(() =>
            {
                PlayClickSound();
                XmlCommand.GetSmsCode(GlobalData.PhoneNum, 0, loader);
                loader.StartLoad(() =>
                {
                    JsonData jd = JsonMapper.ToObject(loader.GetString("GetSmsCode", true));
                    // 获取验证码失败时Code为1
                    if (jd["Code"].ValueAsInt() == 1)
                    {
                        ShowTip(jd["Msg"].ValueAsString());
                    }
                    else
                    {
                        // The send button is locked and count reset so the countdown starts from
                        // the beginning each time a code is sent.
                        Btn_SendCode.grayed = true;
                        Btn_SendCode.touchable = false;
                        count = 0;
                        // With no start delay the first call comes at once: the label shows "59秒"
                        // straight away, and the 60th call, about 59 seconds later, unlocks the
                        // button.
                        InvokeRepeating("TimeInvoke", 0, 1f);
                    }
                }, null, false, true);
            });
            Com_Panel.GetChild("Btn_Confirm").onClick.Add(() =>
            {
                PlayClickSound();
                if (string.IsNullOrEmpty(Input_Code.text))
                {
                    ShowTip("请输入验证码！");
                    return;
                }
                XmlCommand.RelieveTel(Input_Code.text, GlobalData.PhoneNum, loader);
                loader.StartLoad(() =>
                {
                    JsonData jd = JsonMapper.ToObject(loader.GetString("RelieveTel", true));
                    if (jd["Code"].ValueAsInt() == 0)
                    {
                        // Clearing PhoneNum makes SetData show "未绑定" and hide the unbind button
                        // before the frames are rebuilt.
                        GlobalData.PhoneNum = "";
                        GlobalData.IsPhoneNumberConfirmed = false;
                        // ClosePanel already rebuilds the frames, but SetData may hide the unbind
                        // button only after that, so the frames are built once more below.
                        ClosePanel();
                        SetData();
                        AddTVFarme();
                        ShowTip("解除绑定成功！");
                    }
                    else
                    {
                        ShowTip(jd["Msg"].ValueAsString());
                    }
                }, null, false, true);
            });
            Com_Panel.GetChild("Btn_Close").onClick.Add(() =>
            {
                PlayExitSound();
                ClosePanel();
            });
            RemoveAllFarme();
            AddFarme(Btn_SendCode, false, 0, 0);
            AddFarme(Input_Code, false, 0, 0);
            AddFarme(Com_Panel.GetChild("Btn_Confirm"), false, 0, 0);
            AddFarme(Com_Panel.GetChild("Btn_Close"), false, 0, 0);
            ShowAllFarme();
        }

        void TimeInvoke()
        {
            // 60秒后才能再次获取验证码
            count++;
            // With count at 1 the label shows "59秒"; at 60 it is cleared instead.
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

        /// <summary>
        /// 微信授权回调: 先让服务器验证授权码, 再把微信绑定到当前账号
        /// </summary>
        public void GetWXToken(string code)
        {
            // The two requests share the loader and run one after the other. BindUsers is sent
            // from inside the Bind callback and only on Code 0, after the Bind answer has been
            // read.
            XmlCommand.Bind(code, "xbmsz", loader);
            loader.StartLoad(() =>
            {
                JsonData res = JsonMapper.ToObject(loader.GetString("Bind", true));
                if (res["Code"].ValueAsInt() != 0)
                {
                    ShowTip(res["Msg"].ValueAsString());
                    return;
                }
                XmlCommand.BindUsers(loader);
                loader.StartLoad(() =>
                {
                    JsonData jd = JsonMapper.ToObject(loader.GetString("BindUsers", true));
                    if (jd["Code"].ValueAsInt() == 0)
                    {
                        // Marking WeiXin as bound makes SetData hide the bind button, so the
                        // frames are rebuilt after it.
                        GlobalData.isBuildWeiXin = true;
                        SetData();
                        AddTVFarme();
                        ShowTip("绑定微信成功！");
                    }
                    else
                    {
                        ShowTip(jd["Msg"].ValueAsString());
                    }
                }, null, false, true);
            }, null, false, true);
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// 关闭设置回到主界面: 主界面可见, 焦点框和背景音乐恢复
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            // MainUI may already be gone when this screen closes, so it is checked before its
            // pane, frames and background sound are restored.
            if (GlobalData.Instance.GetComponent<MainUI>() != null)
            {
                GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
                GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
            }
        }
    }
}
