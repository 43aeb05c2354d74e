using FairyGUI;
using UnityEngine;

namespace dorronor
{
    /// <summary>
    /// 升级提醒. MainUI opens it, with its focus frames hidden, when a user without VIP reaches a
    /// lesson past the free ones. Upgrading goes through the parent check to VIPUI; closing hands
    /// the main screen back.
    /// </summary>
    public class ShengJiTiXing : FGUI
    {
        public void Awake()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "shengjitixing.unity3d", "", false, "", "");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "shengjitixing.unity3d"));
                    ShowUI();
                }, () => { Dispose(); });
            }
            else
            {
                AddGuiResByLocal("shengjitixing");
                ShowUI();
            }
        }

        private void ShowUI()
        {
            AddGuiToScreen("ShengJiTiXing", "ShengJiTiXing");
            contentPane.GetChild("Btn_ShengJi").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Close").onClick.Add(OnClick);
            AddFarme(contentPane.GetChild("Btn_ShengJi"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Close"), false, 0, 0);
        }

        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            switch (name)
            {
                case "Btn_ShengJi":
                    PlayClickSound();
                    // isNextClick keeps OnDestroy from handing MainUI back; the parent check or
                    // VIPUI does that when it closes.
                    isNextClick = true;
                    Dispose();
                    JiaZhangQueRen jiaZhang = GlobalData.Instance.gameObject.AddComponent<JiaZhangQueRen>();
                    jiaZhang.CanelAction = () =>
                    {
                        GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
                        GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                    };
                    jiaZhang.ConfirmAction = () =>
                    {
                        GlobalData.Instance.gameObject.AddComponent<VIPUI>();
                    };
                    break;
                case "Btn_Close":
                    PlayExitSound();
                    Dispose();
                    break;
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (!isNextClick)
            {
                GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            }
        }
    }
}
