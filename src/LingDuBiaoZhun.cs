/*
 * Loads a UI package, either as a remote asset bundle or from local resources, then shows one
 * panel whose confirm button closes it. Loading failure and the confirm click both end in
 * Dispose(false). When the object is destroyed, the first work panel found on GlobalData.Instance
 * has its frames shown and its content pane made visible again.
 */
using FairyGUI;
using UnityEngine;
using UnityEngine.Networking;

namespace dorronor
{
    //领读标准
    public class LingDuBiaoZhun : FGUI
    {
        public void Awake()
        {
            if (IsWeb)
            {//FairyGUI UI包下载
                // The bundle is later fetched with the same GlobalData.WebServer URL string, so
                // the two must stay identical.
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "lingdubiaozhun.unity3d");
                // The first callback runs on success and the second on failure, where the panel
                // disposes itself instead of staying half-built.
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "lingdubiaozhun.unity3d"));
                    ShowUI();
                }, () =>
                {
                    Dispose(false);
                });
            }
            else
            {
                AddGuiResByLocal("lingdubiaozhun");
                // The local package is registered by name, but ShowUI still waits for the loader's
                // success callback.
                loader.StartLoad(ShowUI, () =>
                {
                    Dispose(false);
                });
            }
        }

        void ShowUI()
        {
            AddGuiToScreen("LingDuBiaoZhun", "LingDuBiaoZhun");

            // The lookup relies on contentPane having been set up by AddGuiToScreen just above.
            contentPane.GetChild("Btn_Confirm").onClick.Add(OnClick);
            AddTVFarme();
        }


        void AddTVFarme() {
            AddFarme(contentPane.GetChild("Btn_Confirm"));
        }

        void OnClick(EventContext e)
        {
            string name = ((GObject)e.sender).name;

            Debug.Log(name);
            // The sender's name is logged for any click, but only "Btn_Confirm" closes the panel.
            switch (name)
            {
                case "Btn_Confirm":
                    Dispose(false);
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
            // The checks run in this order and only the first component present is restored; if
            // none is attached, nothing is shown again.
            if (GlobalData.Instance.GetComponent<OtherTSWork>() != null)
            {
                GlobalData.Instance.GetComponent<OtherTSWork>().ShowAllFarme();
                GlobalData.Instance.GetComponent<OtherTSWork>().contentPane.visible = true;
            }
            else if (GlobalData.Instance.GetComponent<OtherErGeWork>() != null)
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
            else if (GlobalData.Instance.GetComponent<TongBanTongXue>() != null)
            {
                GlobalData.Instance.GetComponent<TongBanTongXue>().ShowAllFarme();
                GlobalData.Instance.GetComponent<TongBanTongXue>().contentPane.visible = true;
            }
        }
    }
}
