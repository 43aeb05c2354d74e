/*
 * Shows the user's saved head photo from local storage and uploads it to a server after a confirm
 * click, with a bind step first on Android devices whose account is not yet bound. Awake loads the
 * UI package (web asset bundle or local resource) and ShowUI wires all buttons to OnClick, which
 * dispatches on the sender's name. An upload either runs directly in UpLoadHead or waits for
 * GetWXToken to be called with a code once binding finishes. The isReturnClick and isNextClick
 * flags set along the way decide in OnDestroy whether the camera screen is restored or the app
 * moves on to the next screen.
 */
using FairyGUI;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace dorronor
{
    public class PhotoUp : FGUI
    {

        /// <summary>
        /// Filled in ShowUI with the same local file path that UpLoadHead later reads, so the
        /// preview and the upload show the same image.
        /// </summary>
        private GLoader Loader_Img;
        /// <summary>
        /// Binding overlay; it exists only after an Android upload attempt without binding, so
        /// every closing path disposes it only when it is not null.
        /// </summary>
        private GComponent BuildWeiXin;


        /// <summary>
        /// Turns touch on and hides the camera canvas while this screen is up; OnDestroy reverses
        /// both when isReturnClick is set. A failed load sets isReturnClick before disposing, so
        /// the camera screen comes back.
        /// </summary>
        public void Awake()
        {
            GRoot.inst.touchable = true;
            GlobalData.Instance.CameraCanvas.SetActive(false);
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "photoup.unity3d", "", false, "", "");
                loader.StartLoad(() =>
                {
                    // The asset bundle is fetched by the same URL string that was passed to
                    // AddList, so both must stay identical.
                    UIPackage.AddPackage(loader.GetAssetBundle(GlobalData.WebServer + "photoup.unity3d"));
                    ShowUI();
                },
                () =>
                {
                    isReturnClick = true;
                    Dispose(false);
                }, true);
            }
            else
            {
                AddGuiResByLocal("photoup");
                loader.StartLoad(() =>
                {
                    ShowUI();
                },
                () =>
                {
                    isReturnClick = true;
                    Dispose(false);
                }, true);
            }

        }

        /// <summary>
        /// Must run only after the package is loaded, because AddGuiToScreen and the child lookups
        /// need the PhotoUp component.
        /// </summary>
        private void ShowUI()
        {
            AddGuiToScreen("PhotoUp", "PhotoUp");
            Loader_Img = contentPane.GetChild("Com_Loader").asCom.GetChild("Loader_Img").asLoader;
            (Loader_Img as MyGLoader).AddUrl("File://" + Application.persistentDataPath + "/Head/" + GlobalData.Uid + ".jpg", true);
            // The background and both buttons share OnClick, which tells them apart by GObject
            // name.
            contentPane.GetChild("PhotoUp").onClick.Add(OnClick);
            contentPane.GetChild("Com_Loader").asCom.GetChild("Btn_Replay").onClick.Add(OnClick);
            contentPane.GetChild("Com_Loader").asCom.GetChild("Btn_Upload").onClick.Add(OnClick);
        }

        /// <summary>
        /// Buttons are identified only by their name, so renaming an element in the UI package
        /// silently drops it into the default case.
        /// </summary>
        private void OnClick(EventContext e)
        {
            string btnName = (e.sender as GObject).name;
            Debug.Log(btnName);
            switch (btnName)
            {
                case "PhotoUp":
                    PlayClickSound();
                    // PhotoUp and Btn_Replay act the same: play transition t0 backwards, then
                    // dispose with isReturnClick set so the camera view returns.
                    contentPane.GetTransition("t0").PlayReverse(() =>
                    {
                        if (BuildWeiXin != null)
                        {
                            BuildWeiXin.Dispose();
                        }
                        isReturnClick = true;
                        Dispose(false);
                    });
                    break;
                case "Btn_Replay":
                    PlayClickSound();
                    contentPane.GetTransition("t0").PlayReverse(() =>
                    {
                        if (BuildWeiXin != null)
                        {
                            BuildWeiXin.Dispose();
                        }
                        isReturnClick = true;
                        Dispose(false);
                    });
                    break;
                case "Btn_Upload":
                    PlayClickSound();
                    // In the Windows editor the binding check is skipped and the upload starts at
                    // once.
                    if (Application.platform == RuntimePlatform.WindowsEditor)
                    {
                        StartCoroutine(UpLoadHead());
                        return;
                    }
                    // Only Android with no binding goes through the bind overlay; an already bound
                    // account, and any other platform, uploads right away.
                    if (!GlobalData.isBuildWeiXin && Application.platform == RuntimePlatform.Android)
                    {
                        #region 绑定微信
                        // Without the messenger app installed binding is impossible, so a tip is
                        // shown and nothing is uploaded.
                        if (!GlobalData.IsWeiXinInstall)
                        {
                            GlobalData.Instance.popTip.Show("您的当前设备没有安装微信，需要账号绑定微信后，才能上传头像！如果有疑问请联系客服，客服电话：400-0000-000！", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);
                            return;
                        }
                        // Sized to contentPane so the overlay covers the whole screen.
                        BuildWeiXin = UIPackage.CreateObject("Public", "BuildWeiXin").asCom;
                        BuildWeiXin.width = contentPane.width;
                        BuildWeiXin.height = contentPane.height;
                        contentPane.AddChild(BuildWeiXin);

                        BuildWeiXin.GetChild("Btn_Close").onClick.Add(() =>
                        {
                            BuildWeiXin.Dispose();
                        });

                        // Only starts the login; the upload continues later when GetWXToken
                        // receives the code.
                        BuildWeiXin.GetChild("Btn_BuildWeiXin").onClick.Add(() =>
                        {
                            PlayClickSound();
                            OnWeinXinLogin();
                        });

                        #endregion
                    }
                    else
                    {
                        StartCoroutine(UpLoadHead());
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Picks the login call for the platform; on platforms other than Android and iPhone
        /// nothing happens.
        /// </summary>
        void OnWeinXinLogin()
        {


            if (Application.platform == RuntimePlatform.Android)
            {
                GlobalData.OnWeiXinLoginClick();
            }
            else
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GlobalData.WeiXinLogin();
            }
        }

        /// <summary>
        /// Sends the code through XmlCommand.Bind and reads the reply stored under key "Bind". Code
        /// 0 marks the account bound in GlobalData, closes the overlay and uploads; any other code
        /// closes the overlay and shows the server's Msg.
        /// </summary>
        public void GetWXToken(string code)
        {
            XmlCommand.Bind(code, "xbmsz", loader);
            loader.StartLoad(() =>
            {
                JsonData jd = JsonMapper.ToObject(loader.GetString("Bind"));
                if (jd["Code"].ValueAsInt() == 0)
                {
                    if (BuildWeiXin != null)
                    {
                        BuildWeiXin.Dispose();
                    }
                    GlobalData.isBuildWeiXin = true;
                    StartCoroutine(UpLoadHead());
                }
                else
                {
                    if (BuildWeiXin != null)
                    {
                        BuildWeiXin.Dispose();
                    }
                    GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 0);

                }
            }, null, true);
        }
        /// <summary>
        /// Coroutine that posts the photo as multipart form data with a signed header set, shows a
        /// progress overlay while waiting, then reports the result in a popup.
        /// </summary>
        IEnumerator UpLoadHead()
        {
            // The photo must exist at this path; File.ReadAllBytes throws before any request is
            // built if it does not.
            var filedata = File.ReadAllBytes(Application.persistentDataPath + "/Head/" + GlobalData.Uid + ".jpg");
            WWWForm form = new WWWForm();
            form.AddBinaryData("txtfile", filedata, "face" + GlobalData.Uid + ".jpg");
            form.AddField("Uid", GlobalData.Uid);

            using (UnityWebRequest uwr = UnityWebRequest.Post("https://upload.example/api/Upload/Face", form))
            {

                // The same timestamp string goes into both the signature and the Timestamp header,
                // so it is taken once.
                var date = DateTime.Now.ToString();
                // The signature string joins Uid, timestamp, Token and the form's string form, and
                // is sent as its MD5 hex digest.
                string signature = GlobalData.Uid + date + GlobalData.Token + form;
                uwr.SetRequestHeader("Uid", GlobalData.Uid.ToString());
                uwr.SetRequestHeader("Timestamp", date);
                uwr.SetRequestHeader("Signature", BuildMd5(signature));

                // Progress overlay sized to cover the screen until the request finishes.
                GComponent gcom = UIPackage.CreateObject("Public", "ProgressPage2").asCom;
                gcom.width = contentPane.width;
                gcom.height = contentPane.height;
                contentPane.AddChild(gcom);

                yield return uwr.SendWebRequest();

                // Removed right after the send returns, before the result is checked, so it goes
                // away on both success and failure.
                gcom.Dispose();
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    GlobalData.Instance.popTip.Show("头像上传失败,请检查网络！", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 5);
                }
                else
                {
                    Debug.Log(uwr.downloadHandler.text);
                    JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
                    // Reply Code 0 means success; any other code, like a network or HTTP error,
                    // shows the same failure tip.
                    if (jd["Code"].ValueAsInt() == 0)
                    {
                        // Only when the confirm popup's callback runs does the screen close and
                        // isNextClick get set, which sends OnDestroy to the next screen.
                        GlobalData.Instance.popTip.Show("头像上传完成！", PopType.POPTYPE_CONFIRM, () =>
                        {
                            if (BuildWeiXin != null)
                            {
                                BuildWeiXin.Dispose();
                            }
                            Dispose(false);
                            isNextClick = true;
                        }, null, "", 3);
                    }
                    else
                    {
                        GlobalData.Instance.popTip.Show("头像上传失败,请检查网络！", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 5);
                    }
                }
            }

        }



        /// <summary>
        /// Returns the lowercase hex MD5 of the UTF-8 bytes: BitConverter gives "AB-0C-…" for the
        /// 16 bytes, removing dashes and lowercasing turns it into a 32-character string like
        /// "ab0c…".
        /// </summary>
        private static string BuildMd5(string str)
        {
            var md5 = System.Security.Cryptography.MD5.Create();
            var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(str));

            var result = BitConverter.ToString(bytes);
            result = result.Replace("-", "");
            result = result.ToLower();

            return result;
        }



        /// <summary>
        /// Adds nothing to the base update.
        /// </summary>
        public override void Update()
        {
            base.Update();
        }



        /// <summary>
        /// isReturnClick is checked first and returns, so when both flags are set the camera screen
        /// wins.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            if (isReturnClick)
            {
                // Restores the camera state that Awake turned off: camera call, touch off, camera
                // canvas back on.
                GlobalData.Instance.GetComponent<CameraUI>().StaetOrCloseCamer();
                GRoot.inst.touchable = false;
                GlobalData.Instance.CameraCanvas.SetActive(true);
                return;
            }

            // Leaves the camera and hands over to the first screen component found, in the order
            // TangShi, ErGeUI, TongYaoUI, RaoKouLingUI.
            if (isNextClick)
            {
                GlobalData.Instance.GetComponent<CameraUI>().ExitCmaera();
                MainUI ma = GlobalData.Instance.gameObject.GetComponent<MainUI>();
                if (GlobalData.Instance.GetComponent<TangShi>() != null)
                {
                    GlobalData.Instance.GetComponent<TangShi>().EnterLuYinUI();
                    GlobalData.Instance.gameObject.GetComponent<MainUI>().ChangeState(false);

                }
                else if (GlobalData.Instance.GetComponent<ErGeUI>() != null)
                {
                    GlobalData.Instance.GetComponent<ErGeUI>().EnterLuYinUI();
                    GlobalData.Instance.gameObject.GetComponent<MainUI>().ChangeState(false);
                }
                else if (GlobalData.Instance.GetComponent<TongYaoUI>() != null)
                {
                    GlobalData.Instance.GetComponent<TongYaoUI>().EnterLuYinUI();
                    GlobalData.Instance.gameObject.GetComponent<MainUI>().ChangeState(false);
                }
                else if (GlobalData.Instance.GetComponent<RaoKouLingUI>() != null)
                {
                    GlobalData.Instance.GetComponent<RaoKouLingUI>().EnterLuYinUI();
                    GlobalData.Instance.gameObject.GetComponent<MainUI>().ChangeState(false);
                }
                else if (GlobalData.Instance.GetComponent<SettingView>() == null)
                {
                    GlobalData.Instance.gameObject.GetComponent<MainUI>().ChangeState(true);
                    ma.ShowAllFarme();
                }
                else
                {
                    GlobalData.Instance.gameObject.GetComponent<MainUI>().ChangeState(false);
                }

            }
        }
    }
}
