using System;
using System.Collections;
using System.IO;
using FairyGUI;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

namespace dorronor
{
    /// <summary>
    /// 上传头像. CameraUI adds it from Btn_Photo where no native photo picker answers (the
    /// editors and iOS): it uploads the head photo saved as &lt;Uid&gt;.jpg under
    /// persistentDataPath/Head, closes the camera and reloads the user info, so the new head shows.
    /// It has no panel of its own; the upload shows the shared progress page.
    /// </summary>
    public class UploadHead : FGUI
    {
        private string path;

        public void Start()
        {
            path = Application.persistentDataPath + "/Head/" + GlobalData.Uid + ".jpg";
            // Nothing has been shot yet: the camera stays as it is. Its canvas keeps FairyGUI input
            // off, so the tip closes by itself.
            if (!File.Exists(path))
            {
                GlobalData.Instance.popTip.Show("请先拍照后再上传头像！", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 3);
                Dispose(false);
                return;
            }
            StartCoroutine(UpLoadHead());
        }

        /// <summary>
        /// Sends the photo as PhotoUp does: the file as "txtfile" and the Uid in a form, signed
        /// with the Uid, the timestamp, the token and the form. Only Code 0 counts as success.
        /// </summary>
        IEnumerator UpLoadHead()
        {
            var filedata = File.ReadAllBytes(path);
            WWWForm form = new WWWForm();
            form.AddBinaryData("txtfile", filedata, "face" + GlobalData.Uid + ".jpg");
            form.AddField("Uid", GlobalData.Uid);

            using (UnityWebRequest uwr = UnityWebRequest.Post("https://upload.example/api/Upload/Face", form))
            {
                var date = DateTime.Now.ToString();
                string signature = GlobalData.Uid + date + GlobalData.Token + form;
                uwr.SetRequestHeader("Uid", GlobalData.Uid.ToString());
                uwr.SetRequestHeader("Timestamp", date);
                uwr.SetRequestHeader("Signature", GlobalData.BuildMd5(signature));

                // The progress page covers the screen while the request runs.
                GComponent gcom = UIPackage.CreateObject("Public", "ProgressPage2").asCom;
                GRoot.inst.AddChild(gcom);
                gcom.SetSize(GRoot.inst.width, GRoot.inst.height);

                yield return uwr.SendWebRequest();

                gcom.Dispose();
                bool isOk = false;
                if (!uwr.isNetworkError && !uwr.isHttpError)
                {
                    Debug.Log(uwr.downloadHandler.text);
                    JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
                    isOk = jd["Code"].ValueAsInt() == 0;
                }
                if (isOk)
                {
                    // The camera canvas swallows FairyGUI input, so it is closed before the tip
                    // can be answered.
                    GlobalData.Instance.CameraCanvas.SetActive(false);
                    GRoot.inst.touchable = true;
                    GlobalData.Instance.popTip.Show("头像上传完成！", PopType.POPTYPE_CONFIRM, () =>
                    {
                        isNextClick = true;
                        Dispose(false);
                    }, null, "", 3);
                }
                else
                {
                    GlobalData.Instance.popTip.Show("头像上传失败,请检查网络！", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 5);
                    Dispose(false);
                }
            }
        }

        /// <summary>
        /// After an upload the camera is closed and, as after PhotoUp, the recording screen that
        /// asked for a head goes on to its recording; otherwise MainUI reloads the user info, which
        /// brings the new head.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (!isNextClick)
            {
                return;
            }
            if (GlobalData.Instance.GetComponent<CameraUI>() != null)
            {
                GlobalData.Instance.GetComponent<CameraUI>().ExitCmaera();
            }
            MainUI ma = GlobalData.Instance.gameObject.GetComponent<MainUI>();
            if (GlobalData.Instance.GetComponent<TangShi>() != null)
            {
                GlobalData.Instance.GetComponent<TangShi>().EnterLuYinUI();
                ma.ChangeState(false);
            }
            else if (GlobalData.Instance.GetComponent<ErGeUI>() != null)
            {
                GlobalData.Instance.GetComponent<ErGeUI>().EnterLuYinUI();
                ma.ChangeState(false);
            }
            else if (GlobalData.Instance.GetComponent<TongYaoUI>() != null)
            {
                GlobalData.Instance.GetComponent<TongYaoUI>().EnterLuYinUI();
                ma.ChangeState(false);
            }
            else if (GlobalData.Instance.GetComponent<RaoKouLingUI>() != null)
            {
                GlobalData.Instance.GetComponent<RaoKouLingUI>().EnterLuYinUI();
                ma.ChangeState(false);
            }
            else if (GlobalData.Instance.GetComponent<SettingView>() == null)
            {
                ma.ChangeState(true);
                ma.ShowAllFarme();
            }
            else
            {
                ma.ChangeState(false);
            }
        }
    }
}
