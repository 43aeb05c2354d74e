/*
 * Runs a VIP purchase screen on top of whichever list or main screen opened it. Awake loads the UI
 * bundle for the current platform and calls ShowUI, which wires three buttons to OnClick. OnClick
 * then branches by GlobalData.Platform and device into a server order request followed by a native
 * Android call, an in-app purchase on iPhone, or a payment choice panel that can fall back to a QR
 * code polled by RefreshVip. MiLogin, HuaWeiLogin and HuaWeiPayRequest are public and take
 * '|'-separated or single string arguments. Every request reuses the one inherited loader, queued
 * with an XmlCommand call and run by StartLoad, and results are read back by command name.
 */
using System;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    /// <summary>
    /// A screen built on FGUI. Frames added with AddFarme mark which children take focus on TV.
    /// Most panel transitions first call RemoveAllFarme and then register the new panel's controls.
    /// </summary>
    public class VIPUI : FGUI
    {
        /// <summary>
        /// Product code sent with every order request, with the status poll and in the QR code
        /// address. Btn_SixYear sets it back to this same value before each purchase.
        /// </summary>
        private string PayType = "xbmszvip1";
        /// <summary>
        /// Set while the password panel is open and cleared to null when it closes, so TimeInvoke
        /// can tell whether the panel still exists.
        /// </summary>
        private GComponent ForgetWordPanelUI;
        /// <summary>
        /// Payment choice panel. The QR panel's close handler reads it to restore focus, so it must
        /// have been created by ChoiceUIShow first.
        /// </summary>
        private GComponent choiceUI;
        private GButton Btn_GetCode;
        private GTextField Text_RegNum;
        /// <summary>
        /// Countdown ticks for the SMS resend timer. It is reset to 0 only when it reaches 60, so
        /// it carries over if the panel is closed part way through.
        /// </summary>
        private int count;

        /// <summary>
        /// Loads the bundle by platform and then shows the UI; a load failure disposes the screen.
        /// If no branch matches the platform, nothing is loaded and the screen stays empty.
        /// </summary>
        public void Awake()
        {
            if (IsWeb)
            {
                // The web branch registers the bundle under its full address and reads it back by
                // that same address. The two branches below register an alias instead and read it
                // back by "vipui".
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "vipui.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "vipui.unity3d"));
                    ShowUI();
                }, () =>
                {
                    Dispose();
                });
                // Each branch returns so that only one load is queued on the shared loader.
                return;
            }
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebAndroidServer + "vipui.unity3d", "vipui");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle("vipui"));
                    ShowUI();
                }, () =>
                {
                    Dispose();
                });
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
            { 
                  loader.AddList(LoadFileType.AssetBundles, GlobalData.WebIosServer + "vipui.unity3d", "vipui");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle("vipui"));
                    ShowUI();
                }, () =>
                {
                    Dispose();
                });   
            }
        }

        /// <summary>
        /// Requires the "VIPUI" package from Awake to be added already. All three buttons share the
        /// name-based OnClick dispatcher.
        /// </summary>
        private void ShowUI()
        {
            AddGuiToScreen("VIPUI", "VIPUI");
            contentPane.GetChild("Btn_SixYear").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_HuiFuGouMai").onClick.Add(OnClick);
            // The button's visible property is set only on IPhonePlayer. Other platforms keep
            // whatever visibility the package gives it.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                contentPane.GetChild("Btn_HuiFuGouMai").visible = true;
            }
            StartCoroutine(AddTVFarme());
        }

        /// <summary>
        /// Clears all focus frames and then re-adds the three main buttons one frame later. The
        /// panel close handlers also use it to return focus to the main screen.
        /// </summary>
        private System.Collections.IEnumerator AddTVFarme()
        {
            RemoveAllFarme();
            // Waits until the end of the current frame before attaching frames to the buttons.
            yield return new WaitForEndOfFrame();
            AddFarme(contentPane.GetChild("Btn_SixYear"));
            AddFarme(contentPane.GetChild("Btn_HuiFuGouMai"));
            AddFarme(contentPane.GetChild("Btn_Return"));
        }

        /// <summary>
        /// Picks the action by the clicked object's name, so the cases must match the child names
        /// used in ShowUI.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string n = (e.sender as GObject).name;
            Debug.Log(n);
            switch (n)
            {
                // For non-VIP users this button opens the password panel. It does not start a
                // purchase.
                case "Btn_HuiFuGouMai":
                    PlayClickSound();
                    if (GlobalData.IsVIP)
                    {
                        GlobalData.Instance.popTip.Show("您已经是尊贵的VIP用户，不需要重复开通！", PopType.POPTYPE_RIGTH_CLOSE);
                    }
                    else
                    {
                        ForgetWordPanelShow();
                    }
                    break;
                
                case "Btn_SixYear":
                    PayType = "xbmszvip1";
                    PlayClickSound();
                    // The dbtv and hwtv branches go straight to a server order without checking
                    // GlobalData.IsVIP, unlike the last branch.
                    if (GlobalData.Platform == "dbtv")
                    {
                        XmlCommand.DBAppPay(PayType, loader);
                        loader.StartLoad(() =>
                        {
                            // In this branch the reply's Data fields go to the native call without
                            // any Code check. Total_fee is read as a double and then sent as its
                            // string form.
                            var j = JsonMapper.ToObject(loader.GetString("DBAppPay"));
                            Debug.Log(j["Data"]["Total_fee"].ValueAsDouble().ToString());
                            // Arguments are passed by position, so their order must match the
                            // native UnityCallDBPay signature: pid, pname, fee, pdesc, the literal
                            // "db", order and extra.
                            new AndroidJavaClass(GlobalData.DBPayActivity).CallStatic<AndroidJavaObject>("GetInstance").Call("UnityCallDBPay",
                                j["Data"]["pid"].ValueAsString(),
                                j["Data"]["pname"].ValueAsString(),
                                j["Data"]["Total_fee"].ValueAsDouble().ToString(),
                                j["Data"]["pdesc"].ValueAsString(), "db",
                                j["Data"]["order"].ValueAsString(),
                                j["Data"]["extra"].ValueAsString());
                        }, () => Dispose(false), isShowPro: false, isshowProTwo: true);
                    }
                    else if (GlobalData.Platform == "hwtv")
                    {
                        XmlCommand.HuaWeiPay(PayType, loader);
                        loader.StartLoad(() =>
                        {
                            var jd = JsonMapper.ToObject(loader.GetString("HuaWeiPay"));
                            // Code 0 means the order was created. Any other code shows the
                            // server's Msg instead.
                            if (jd["Code"].ValueAsInt() == 0)
                            {
                                // Fifteen positional arguments go to the native pay call.
                                // applicationID is read with ToString instead of ValueAsString,
                                // and sdkChannel is passed as an int.
                                new AndroidJavaClass(GlobalData.HWTVPayActivity).CallStatic<AndroidJavaObject>("GetInstance").Call("pay",
                                    jd["Data"]["productName"].ValueAsString(),
                                    jd["Data"]["productDesc"].ValueAsString(),
                                    jd["Data"]["applicationID"].ToString(),
                                    jd["Data"]["requestId"].ValueAsString(),
                                    jd["Data"]["amount"].ValueAsString(),
                                    jd["Data"]["merchantId"].ValueAsString(),
                                    jd["Data"]["serviceCatalog"].ValueAsString(),
                                    jd["Data"]["merchantName"].ValueAsString(),
                                    jd["Data"]["sdkChannel"].ValueAsInt(),
                                    jd["Data"]["url"].ValueAsString(),
                                    jd["Data"]["currency"].ValueAsString(),
                                    jd["Data"]["country"].ValueAsString(),
                                    jd["Data"]["urlVer"].ValueAsString(),
                                    jd["Data"]["extReserved"].ValueAsString(),
                                    jd["Data"]["sign"].ValueAsString());
                            }
                            else
                            {
                                // Focus frames are hidden while the tip is up and shown again from
                                // its confirm callback.
                                HideAllFarme();
                                GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(),
                                PopType.POPTYPE_CONFIRM, () => {ShowAllFarme();});
                            }
                        }, () =>
                        {
                            // If the network fails, this branch shows a tip and keeps the screen
                            // open. The dbtv branch disposes it instead.
                            GlobalData.Instance.popTip.Show("网络错误，检查网络后重新尝试", PopType.POPTYPE_RIGTH_CLOSE);
                        }, isShowPro: false, isshowProTwo: true);
                    }
                    else
                    {
                        if (GlobalData.IsVIP)
                        {
                            GlobalData.Instance.popTip.Show("您已经是尊贵的VIP用户，不需要重复开通！", PopType.POPTYPE_RIGTH_CLOSE);
                        }
                        else
                        {
                            if (Application.platform == RuntimePlatform.IPhonePlayer)
                            {
                                // On iPhone the purchase goes through the purchase manager with
                                // index 0 instead of a server order.
                                GlobalData.Instance.purchaseManager.OnPurchaseClicked(0);
                            }
                            else
                            {
                                ChoiceUIShow();
                            }
                        }
                    }
                    break;
                // Closes this screen and then shows the first list screen found, in this order:
                // TangShiList, SZJListUI, DiZiGuiListUI, LWDYListUI, SLQMListUI. MainUI is shown
                // when none of them is present.
                case "Btn_Return":
                    Dispose(false);
                    if (GlobalData.Instance.GetComponent<TangShiList>() != null)
                    {
                        GlobalData.Instance.GetComponent<TangShiList>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<TangShiList>().contentPane.visible = true;

                    }
                    else if (GlobalData.Instance.GetComponent<SZJListUI>() != null)
                    {
                        GlobalData.Instance.GetComponent<SZJListUI>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<SZJListUI>().contentPane.visible = true;

                    }
                    else if (GlobalData.Instance.GetComponent<DiZiGuiListUI>() != null)
                    {
                        GlobalData.Instance.GetComponent<DiZiGuiListUI>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<DiZiGuiListUI>().contentPane.visible = true;
                    }
                    else if (GlobalData.Instance.GetComponent<LWDYListUI>() != null)
                    {
                        GlobalData.Instance.GetComponent<LWDYListUI>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<LWDYListUI>().contentPane.visible = true;
                    }
                    else if (GlobalData.Instance.GetComponent<SLQMListUI>() != null)
                    {
                        GlobalData.Instance.GetComponent<SLQMListUI>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<SLQMListUI>().contentPane.visible = true;
                    }
                    else
                    {
                        GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
                    }
                    break;
                    
            }
        }

        /// <summary>
        /// 小米登录
        /// </summary>
        public void MiLogin(string data)
        {
            // Expects "username|pwd". The string is split once for each part, and an input with no
            // '|' makes the [1] index throw.
            string username = data.Split('|')[0];
            string pwd = data.Split('|')[1];
            // Logs in first and then runs MiPay on the same loader from inside the login callback,
            // so the pay request is queued only after a successful login. Neither request passes a
            // failure callback.
            XmlCommand.XMLianYunLogin(username, pwd, loader);
            loader.StartLoad(() =>
            {
                var jd = JsonMapper.ToObject(loader.GetString("XMLianYunLogin"));
                if (jd["Code"].ValueAsInt() == 0)
                {
                    // Uses the current PayType, so it is the value set by the last Btn_SixYear
                    // click, or the initial value.
                    XmlCommand.MiPay(PayType, loader);
                    loader.StartLoad(() =>
                    {
                        jd = JsonMapper.ToObject(loader.GetString("MiPay"));
                        if (jd["Code"].ValueAsInt() == 0)
                        {
                            // Only the order id and user info from the reply are sent to the
                            // native MiPay method.
                            new AndroidJavaClass(GlobalData.MiMainActivity).CallStatic<AndroidJavaObject>("GetInstance").Call(
                                "MiPay",
                                jd["Data"]["cpOrderId"].ValueAsString(),
                                jd["Data"]["cpUserInfo"].ValueAsString());
                        }
                        else
                        {
                            GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(),
                                PopType.POPTYPE_RIGTH_CLOSE);
                        }
                    }, isShowPro: false, isshowProTwo: true);
                }
                else
                {
                    GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE);
                }
            });
        }

        /// <summary>
        /// Exchanges the given code for a login. On Code 0 it calls the native HWPay with no
        /// arguments, and the native side then starts the payment.
        /// </summary>
        public void HuaWeiLogin(string code)
        {
            XmlCommand.HuaWeiLogin(code, loader);
            loader.StartLoad(() =>
            {
                var jd = JsonMapper.ToObject(loader.GetString("HuaWeiLogin"));
                if (jd["Code"].ValueAsInt() == 0)
                {
                    new AndroidJavaClass(GlobalData.HWMainActivity).CallStatic<AndroidJavaObject>("GetInstance").Call(
                        "HWPay"
                    );    
                }
                else
                {
                    GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(),
                        PopType.POPTYPE_RIGTH_CLOSE);
                }
            }, isShowPro: true, isshowProTwo: false);
        }

        /// <summary>
        /// Expects "orderId|action", both sent to ConfirmPurchase. Code 0 grants VIP locally, and
        /// any other code shows the server's Msg.
        /// </summary>
        public void HuaWeiPayRequest(string data)
        {
            string orderId = data.Split('|')[0];
            string action = data.Split('|')[1];
            XmlCommand.ConfirmPurchase(orderId, action, loader);
            loader.StartLoad(() =>
            {
                var jd = JsonMapper.ToObject(loader.GetString("ConfirmPurchase"));
                if (jd["Code"].ValueAsInt() == 0)
                {
                    // Looks up the VIPUI on GlobalData.Instance instead of using this, so it works
                    // whichever instance received the native callback.
                    if (GlobalData.Instance.gameObject.GetComponent<VIPUI>() != null)
                    {
                        GlobalData.Instance.gameObject.GetComponent<VIPUI>().Dispose(false);
                    }
                    //播放获得成就动画
                    GlobalData.Instance.GetComponent<MainUI>().StartCoroutine(GlobalData.Instance.GetComponent<MainUI>().AddVipAchieveUI());
                    GlobalData.IsVIP = true;
                    // The parentheses add 6 to the year before string concatenation starts.
                    // Without them, "+ 6" would be appended as text. Fields are not zero-padded,
                    // so minute 7 shows as ":7". RefreshVip writes the same format.
                    GlobalData.VipEndTime = (System.DateTime.Now.Year + 6)
                                            + "年" + DateTime.Now.Month + "月" + DateTime.Now.Day + "日" 
                                            + DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second;
                }
                else
                {
                    GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(),
                    PopType.POPTYPE_RIGTH_CLOSE);
                }
            }, () =>
            {
                GlobalData.Instance.popTip.Show("网络错误，请检查网络后重新尝试！",
                    PopType.POPTYPE_RIGTH_CLOSE);
            }, isShowPro: false, isshowProTwo: true);

        }

        /// <summary>
        /// Opens a QR code panel over the main screen and starts polling RefreshVip every 2
        /// seconds. The poll starts right away, before the panel is built. type 1 comes from
        /// Btn_ZFB and type 0 from Btn_WX.
        /// </summary>
        private void VIPSaoMaShow(int type)
        {
            InvokeRepeating("RefreshVip", 0, 2.0f);
            // The panel is added to contentPane rather than choiceUI and sized to contentPane so
            // that it covers the whole screen.
            GComponent VIPSaoMaUI = UIPackage.CreateObject("VIPUI", "VIPSaoMa").asCom;
            VIPSaoMaUI.width = contentPane.width;
            VIPSaoMaUI.height = contentPane.height;
            contentPane.AddChild(VIPSaoMaUI);
            RemoveAllFarme();
            AddFarme(VIPSaoMaUI.GetChild("Btn_Close"));
            // type 1 selects the first QR endpoint and any other value selects the second. Both
            // put PayType and GlobalData.Uid as the last two path segments.
            if (type == 1)
            {
                (VIPSaoMaUI.GetChild("Loader_Vip").asLoader as MyGLoader).AddUrl("https://pay.payserver.example/Alipay/QrCode/"+PayType+"/"+GlobalData.Uid, true);
            }
            else
            {
                (VIPSaoMaUI.GetChild("Loader_Vip").asLoader as MyGLoader).AddUrl("https://pay.payserver.example/WeChatPay/QrCode/"+PayType+"/"+GlobalData.Uid, true);
            }

            // Closing returns focus to the choice panel's three buttons. CancelInvoke with no
            // argument stops every pending Invoke on this component, which includes the poll and a
            // running SMS countdown.
            VIPSaoMaUI.GetChild("Btn_Close").onClick.Add(() =>
            {
                RemoveAllFarme();
                AddFarme(choiceUI.GetChild("Btn_ZFB"));
                AddFarme(choiceUI.GetChild("Btn_WX"));
                AddFarme(choiceUI.GetChild("Btn_Close"));
                CancelInvoke();
                VIPSaoMaUI.Dispose();
                PlayExitSound();
            });
        }

        private void RefreshVip()
        {
            // Each poll reuses the shared loader, so the request only runs
            // through the StartLoad call below; a slow reply can overlap with the next 2-second
            // tick on the same loader.
            XmlCommand.QrCodePayStatus(PayType, loader);
            loader.StartLoad(() =>
            {
                var jd = JsonMapper.ToObject(loader.GetString("QrCodePayStatus"));
                // Data equal to 1 means the QR payment went through. Any other value does nothing,
                // so the next tick polls again.
                if (jd["Data"].ValueAsInt() == 1)
                {
                    // Stops polling before VIP is granted, so later ticks cannot grant it again.
                    CancelInvoke();
                    if (GlobalData.Instance.gameObject.GetComponent<VIPUI>() != null)
                    {
                        GlobalData.Instance.gameObject.GetComponent<VIPUI>().Dispose(false);
                    }
                    GlobalData.Instance.GetComponent<MainUI>().StartCoroutine(GlobalData.Instance.GetComponent<MainUI>().AddVipAchieveUI());
                    GlobalData.IsVIP = true;
                    GlobalData.VipEndTime = (DateTime.Now.Year + 6)
                                            + "年" + DateTime.Now.Month + "月" + DateTime.Now.Day + "日" 
                                            + DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second;
                    // After payment only TangShiList or MainUI is shown again. The other list
                    // screens are not checked here.
                    if (GlobalData.Instance.GetComponent<TangShiList>() == null)
                    {
                        GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
                    }
                    else
                    {
                        GlobalData.Instance.GetComponent<TangShiList>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<TangShiList>().contentPane.visible = true;
                    }
                }
            }, () =>
            {
                // A failed status request closes the whole screen.
                Dispose(false);
            }, isShowPro: false, isshowProTwo: false);
        }

        /// <summary>
        /// Builds the payment choice panel. The app path is chosen for each button from an install
        /// flag in GlobalData, and the QR code panel is used when the app is not installed.
        /// </summary>
        private void ChoiceUIShow()
        {
            // Each call creates a new panel and overwrites choiceUI. The panel is disposed only by
            // its own close button.
            choiceUI = UIPackage.CreateObject("VIPUI", "ChoiceUI").asCom;
            choiceUI.width = contentPane.width;
            choiceUI.height = contentPane.height;
            contentPane.AddChild(choiceUI);
            RemoveAllFarme();
            AddFarme(choiceUI.GetChild("Btn_ZFB"));
            AddFarme(choiceUI.GetChild("Btn_WX"));
            AddFarme(choiceUI.GetChild("Btn_Close"));
            choiceUI.GetChild("Btn_Close").onClick.Add(() =>
            {
                // Returns focus to Btn_SixYear and Btn_Return but not Btn_HuiFuGouMai, and then
                // puts the focus on Btn_SixYear.
                RemoveAllFarme();
                AddFarme(contentPane.GetChild("Btn_SixYear"));
                AddFarme(contentPane.GetChild("Btn_Return"));
                choiceUI.Dispose();
                PlayExitSound();
                ShowFarme(contentPane.GetChild("Btn_SixYear"));
            });

            //支付宝
            choiceUI.GetChild("Btn_ZFB").onClick.Add(() =>
            {
                if (GlobalData.IsZFBXinInstall)
                {
                    Debug.Log("PayType:" + PayType);
                    XmlCommand.ZFBAppPay(PayType, loader);
                    loader.StartLoad(() =>
                    {
                        var jd = JsonMapper.ToObject(loader.GetString("ZFBAppPay"));
                        // On Code 0 the native payV2 is called only on Android. On other platforms
                        // a successful reply does nothing visible.
                        if (jd["Code"].ValueAsInt() == 0)
                        {
                            if (Application.platform == RuntimePlatform.Android)
                            {
                                // Data is passed as a single string, so the server returns the
                                // whole order as one value.
                                new AndroidJavaClass(GlobalData.ZFBPayActivity).CallStatic<AndroidJavaObject>("GetInstance").Call("payV2",
                                    jd["Data"].ValueAsString()
                                );
                            }
                        }
                        else
                        {
                            GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(),
                                PopType.POPTYPE_RIGTH_CLOSE);
                        }
                    }, () =>
                    {
                        Dispose(false);
                    }, isShowPro: true, isshowProTwo: false);
                }
                else
                {
                    VIPSaoMaShow(1);
                }
            });
            //微信
            choiceUI.GetChild("Btn_WX").onClick.Add(() =>
            {
                if (GlobalData.IsWeiXinInstall)
                {
                    XmlCommand.WXAppPay(PayType, loader);
                    loader.StartLoad(() =>
                    {
                        var jd = JsonMapper.ToObject(loader.GetString("WXAppPay"));
                        if (jd["Code"].ValueAsInt() == 0)
                        {
                            if (Application.platform == RuntimePlatform.Android)
                            {
                                // Unlike the Btn_ZFB path, Data is serialized back to JSON text
                                // with ToJson before it goes to OnWeiXinPayClick on MainActivity.
                                new AndroidJavaClass(GlobalData.MainActivity).CallStatic<AndroidJavaObject>("GetInstance").Call("OnWeiXinPayClick",
                                    jd["Data"].ToJson()
                                );
                            }
                        }
                        else
                        {
                            GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(),
                                PopType.POPTYPE_RIGTH_CLOSE);
                        }
                    }, () =>
                    {
                        Dispose(false);
                    }, isShowPro: true, isshowProTwo: false);
                }
                else
                {
                    VIPSaoMaShow(0);
                }
            });
        }

        /// <summary>
        /// 忘记密码面板
        /// </summary>
        private void ForgetWordPanelShow()
        {
            // Builds the password reset panel. It stores the label and send button in fields for
            // TimeInvoke, and its handlers capture the three input fields. The child name
            // "Ipnut_BuildPhone" must match the one TimeInvoke looks up.
            ForgetWordPanelUI = UIPackage.CreateObject("VIPUI", "ForgetWordPanel").asCom;
            var Input_Phone = ForgetWordPanelUI.GetChild("Ipnut_BuildPhone").asTextField;
            Text_RegNum = ForgetWordPanelUI.GetChild("Text_RegNum").asTextField;
            Btn_GetCode = ForgetWordPanelUI.GetChild("Btn_SendCode").asButton;
            var Input_Code = ForgetWordPanelUI.GetChild("Input_Code").asTextField;
            var Input_Password = ForgetWordPanelUI.GetChild("Input_Password").asTextField;
            // Inputs are cleared because the panel is created fresh on each call from the
            // Btn_HuiFuGouMai case.
            Input_Phone.text = "";
            Input_Code.text = "";
            Input_Password.text = "";
            ForgetWordPanelUI.GetChild("Btn_SendCode").onClick.Add(() =>
            {
                PlayClickSound();
                // Sending requires an all-digit phone number of exactly 11 characters. The digit
                // check runs first, and both checks show the same tip.
                if (GlobalData.isInterger(Input_Phone.text))
                {
                    if (Input_Phone.text.Length != 11)
                    {
                        RemoveAllFarme();
                        // Focus frames are removed while the tip is up and re-added from its
                        // confirm callback, and only on TV.
                        GlobalData.Instance.popTip.Show("请输入正确的手机号码", PopType.POPTYPE_CONFIRM, () =>
                        {
                            if (IsTv)
                            {
                                AddFarme(Input_Phone);
                                AddFarme(Input_Code);
                                AddFarme(Input_Password);
                                AddFarme(ForgetWordPanelUI.GetChild("Btn_Close"));
                                AddFarme(ForgetWordPanelUI.GetChild("Btn_SendCode"));
                                AddFarme(ForgetWordPanelUI.GetChild("Btn_Confirm"));
                            }
                        });
                    }
                    else
                    {
                        // The second argument 0 is passed as given. The server reply decides
                        // between an error tip and the countdown.
                        XmlCommand.GetUnLoginSmsCode(Input_Phone.text, 0, loader);
                        loader.StartLoad(() =>
                        {
                            var jd = JsonMapper.ToObject(loader.GetString("GetUnLoginSmsCode"));
                            // Here Code 1 is treated as the error case. Any other code, 0
                            // included, starts the resend countdown.
                            if (jd["Code"].ValueAsInt() == 1)
                            {
                                RemoveAllFarme();
                                GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(), PopType.POPTYPE_CONFIRM, () =>
                                {
                                    if (IsTv)
                                    {
                                        AddFarme(Input_Phone);
                                        AddFarme(Input_Code);
                                        AddFarme(Input_Password);
                                        AddFarme(ForgetWordPanelUI.GetChild("Btn_Close"));
                                        AddFarme(ForgetWordPanelUI.GetChild("Btn_SendCode"));
                                        AddFarme(ForgetWordPanelUI.GetChild("Btn_Confirm"));
                                    }
                                });
                            }
                            else
                            {
                                // After a send, the TV focus list leaves out Btn_SendCode, which
                                // is greyed and cannot be touched. Input_Code comes first so that
                                // entry moves on to the code.
                                RemoveAllFarme();
                                if (IsTv)
                                {
                                    AddFarme(Input_Code);
                                    AddFarme(Input_Phone);
                                    AddFarme(Input_Password);
                                    AddFarme(ForgetWordPanelUI.GetChild("Btn_Close"));
                                    AddFarme(ForgetWordPanelUI.GetChild("Btn_Confirm"));
                                }
                                Btn_GetCode.grayed = true;
                                Btn_GetCode.touchable = false;
                                // Ticks every second starting now. TimeInvoke turns the button
                                // back on after 60 ticks.
                                InvokeRepeating("TimeInvoke", 0, 1.0f);
                            }
                        }, () =>
                        {
                            Dispose(false);
                        }, isShowPro: false, isshowProTwo: true);
                    }
                }
                else
                {
                    RemoveAllFarme();
                    GlobalData.Instance.popTip.Show("请输入正确的手机号码", PopType.POPTYPE_CONFIRM, () =>
                    {
                        if (IsTv)
                        {
                            AddFarme(Input_Phone);
                            AddFarme(Input_Code);
                            AddFarme(Input_Password);
                            AddFarme(ForgetWordPanelUI.GetChild("Btn_Close"));
                            AddFarme(ForgetWordPanelUI.GetChild("Btn_SendCode"));
                            AddFarme(ForgetWordPanelUI.GetChild("Btn_Confirm"));
                        }
                    });
                }
            });

            // Clears the field so that a running countdown skips its button reset, and returns
            // focus to the main buttons. The countdown itself keeps ticking.
            ForgetWordPanelUI.GetChild("Btn_Close").onClick.Add(() =>
            {
                PlayExitSound();
                RemoveAllFarme();
                ForgetWordPanelUI.Dispose();
                ForgetWordPanelUI = null;
                StartCoroutine(AddTVFarme());
                    
               
            });
            ForgetWordPanelUI.GetChild("Btn_Confirm").onClick.Add(() =>
            {
                PlayExitSound();
                RemoveAllFarme();
                // Arguments are passed in the order code, phone, password, which is different from
                // the order of the fields on screen.
                XmlCommand.UpdatePassword(Input_Code.text, Input_Phone.text, Input_Password.text, loader);
                loader.StartLoad(() =>
                {
                    JsonData jd = JsonMapper.ToObject(loader.GetString("UpdatePassword"));
                    // Code 0 disposes the panel only from the tip's callback, after the user
                    // dismisses it.
                    if (jd["Code"].ValueAsInt() == 0)
                    {
                        PlayExitSound();
                        RemoveAllFarme();
                        GlobalData.Instance.popTip.Show("修改密码密码成功！", PopType.POPTYPE_CONFIRM, () =>
                        {
                            ForgetWordPanelUI.Dispose();
                            ForgetWordPanelUI = null;
                            StartCoroutine(AddTVFarme());
                        }, null,"", 3);
                    }
                    else
                    {
                        RemoveAllFarme();
                        GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(), PopType.POPTYPE_CONFIRM, () =>
                        {
                            if (IsTv)
                            {
                                AddFarme(Input_Phone);
                                AddFarme(Input_Code);
                                AddFarme(Input_Password);
                                AddFarme(ForgetWordPanelUI.GetChild("Btn_Close"));
                                AddFarme(ForgetWordPanelUI.GetChild("Btn_SendCode"));
                                AddFarme(ForgetWordPanelUI.GetChild("Btn_Confirm"));
                            }
                        });
                    }
                }, () =>
                {
                    Dispose(false);
                }, isShowPro: true, isshowProTwo: false);
            });
            // Sizing and adding happen after the handlers are wired. The panel covers contentPane
            // like the other overlays.
            ForgetWordPanelUI.width = contentPane.width;
            ForgetWordPanelUI.height = contentPane.height;
            contentPane.AddChild(ForgetWordPanelUI);
            if (IsTv)
            {
                RemoveAllFarme();
                AddFarme(Input_Phone);
                AddFarme(Input_Code);
                AddFarme(Input_Password);
                AddFarme(ForgetWordPanelUI.GetChild("Btn_Close"));
                AddFarme(ForgetWordPanelUI.GetChild("Btn_SendCode"));
                AddFarme(ForgetWordPanelUI.GetChild("Btn_Confirm"));
            }
        }

        /// <summary>
        /// Counts down the resend wait once per tick. count goes up before display, so the first
        /// tick shows "59秒" (60 - 1, computed before the string is joined). The 60th tick, about 59
        /// seconds after the start, turns the button back on.
        /// </summary>
        private void TimeInvoke()
        {
            count++;
            Text_RegNum.text = 60 - count + "秒";
            if (count >= 60)
            {
                // If the panel was closed during the countdown, only the counter reset and cancel
                // below run.
                if (ForgetWordPanelUI != null)
                {
                    Text_RegNum.text = "";
                    Btn_GetCode.grayed = false;
                    Btn_GetCode.touchable = true;
                    RemoveAllFarme();
                    if (IsTv)
                    {
                        // Frames are looked up by child name here instead of through captured
                        // fields, because the input fields exist only inside ForgetWordPanelShow.
                        AddFarme(ForgetWordPanelUI.GetChild("Ipnut_BuildPhone"));
                        AddFarme(ForgetWordPanelUI.GetChild("Input_Code"));
                        AddFarme(ForgetWordPanelUI.GetChild("Input_Password"));
                        AddFarme(ForgetWordPanelUI.GetChild("Btn_Close"));
                        AddFarme(ForgetWordPanelUI.GetChild("Btn_SendCode"));
                        AddFarme(ForgetWordPanelUI.GetChild("Btn_Confirm"));
                    }   
                }

                count = 0;
                // Cancels only the countdown and leaves a running QR poll untouched.
                CancelInvoke("TimeInvoke");
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Disposing shows the screen underneath again: TangShiList if it is present (the
            // Btn_Return case shows the other list screens); MainUI with its background music when
            // no list screen is present.
            if (GlobalData.Instance.GetComponent<TangShiList>() == null && GlobalData.Instance.GetComponent<SZJListUI>() == null
                && GlobalData.Instance.GetComponent<DiZiGuiListUI>() == null && GlobalData.Instance.GetComponent<LWDYListUI>() == null
                && GlobalData.Instance.GetComponent<SLQMListUI>() == null)
            {
                GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
                GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
            }
            else if (GlobalData.Instance.GetComponent<TangShiList>() != null)
            {
                GlobalData.Instance.GetComponent<TangShiList>().ShowAllFarme();
                GlobalData.Instance.GetComponent<TangShiList>().contentPane.visible = true;
            }
        }
    }
}
