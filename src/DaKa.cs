/*
 * Shows a punch-in dialog after a lesson. Pressing Btn_DaKa sends a PunchClock request; when the
 * server returns Code 0 it opens a share with the lesson number and title, and otherwise it shows
 * the server message. isDaka marks the dialog as finished, so it closes when the app returns to
 * the foreground, and closing triggers the achievement display on LearnResult.
 */
using FairyGUI;
using UnityEngine;
using LitJson;

namespace dorronor
{
    public class DaKa : FGUI
    {
        /// <summary>
        /// Set after a share, a failed load or a server error; OnApplicationPause disposes the
        /// dialog on resume only when it is true.
        /// </summary>
        bool isDaka = false;
        public int ShowZuId;
        public void Awake()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "daka.unity3d");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "daka.unity3d"));
                    ShowUI();
                }, () => { isDaka = true; Dispose(false); });
            }
            else {
                AddGuiResByLocal("daka");
                ShowUI();
            }
        }
        private void ShowUI()
        {
            AddGuiToScreen("DaKa", "DaKa");
            contentPane.GetChild("Btn_DaKa").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Close").onClick.Add(OnClick);
            contentPane.GetChild("Movie1").asCom.GetTransition("t0").Play();
            contentPane.GetChild("Movie2").asCom.GetTransition("t0").Play();
            // Lesson number shown to the user, remapped from ZuId: 501 to 590 become 181 to 270,
            // 901 to 990 become 271 to 360, and other ids stay unchanged.
            ShowZuId = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
            if (ShowZuId >= 501 && ShowZuId <= 590)
            {
                ShowZuId = ShowZuId - 320;//增加校内课文
            }
            if (ShowZuId >= 901 & ShowZuId <= 990)
            {
                ShowZuId = ShowZuId - 630;
            }
        }
        #region Update
        public override void Update()
        {
            base.Update();
        }
        #endregion
        #region Click Event
        private void OnClick(EventContext e)
        {
            string item = (e.sender as FairyGUI.GObject).name;
            Debug.Log(item);
            switch (item)
            {
                case "Btn_Close":
                    Dispose(false);
                    break;

                case "Btn_DaKa":
                    // The request is sent with the raw ZuId, while the share text uses the
                    // remapped ShowZuId.
                    XmlCommand.PunchClock(GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt(), loader);
                    loader.StartLoad(() =>
                    {
                        JsonData jd = JsonMapper.ToObject(loader.GetString("PunchClock"));
                        if (jd["Code"].ValueAsInt() == 0)
                        {
                            string urlStr = "https://share.example/PunchClock/" + GlobalData.Uid + "/"
                                + GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt() + "/" + "&sign=" + GlobalData.BuildMd5("id=zpid");
                            WeiXinShare(1, urlStr, "ICON2.png", "宝宝完成了第" + ShowZuId + "课《" + GlobalData.LearnJson["Data"]["biaoti"].ValueAsString() + "》，学习力"
                                + GlobalData.Instance.GetComponent<LearnResult>().Text_LearnIndex.text + "分，记录下~", "完成了“小笨猫识字”第" + ShowZuId + "课《" + GlobalData.LearnJson["Data"]["biaoti"] + "》 的学习，宝宝加油！", Application.streamingAssetsPath + "/ICON.png");
                            // The share leaves the app, so disposal waits for OnApplicationPause
                            // to run when the app comes back.
                            isDaka = true;
                        }
                        else {
                            GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(), PopType.POPTYPE_CONFIRM, () => { isDaka = true; Dispose(false); }, null, "", 5.0f);
                        }
                    }, () => { isDaka = true; Dispose(false); });
                    break;
            }
        }
        #endregion
        #region 挂起
        /// <summary>
        /// Unity calls this when the app is paused or resumed; only a resume with isDaka set closes
        /// the dialog.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Debug.Log("进入了后台");
            }
            else
            {
                Debug.Log("进入了前台");
                if (isDaka)
                {
                    Dispose(false);
                }
            }

        }
        #endregion
        #region 微信分享
        // type:1会话 2朋友圈  3收藏
        public void WeiXinShare(int type, string url, string iconname, string title, string description, string imgurl)
        {
            // iOS receives the icon file name and Android the image path; any other platform does
            // nothing.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GlobalData.OnWeiXinShareClick(type, url, iconname, title, description);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                GlobalData.WeiXinShareWeChat(type, url, title, description, imgurl);//微信分享网络图片
            }
        }
        #endregion
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Requires a LearnResult component on the GlobalData object.
            GlobalData.Instance.GetComponent<LearnResult>().PlayAchIeveMent();
        }
    }
}
