/*
 * Shows a notice panel with one button. Awake loads its FairyGUI package from an asset bundle, and
 * ShowUI puts it on screen with Btn_Close as its only click handler and focus frame. Closing
 * disposes the panel, and OnDestroy then hands focus frames, background playback and visibility
 * back to MainUI.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FairyGUI;
using dorronor;

namespace SZ
{
    public class YuGao : FGUI
    {
        public void Awake()
        {
            if (IsWeb)
            {
                // Queued under the short name yugao.unity3d, the key used to fetch the bundle back
                // on success.
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "yugao.unity3d", "yugao.unity3d", false);
                loader.StartLoad(delegate ()
                {
                    AddGuiResByStream(loader.GetAssetBundle("yugao.unity3d"));
                    ShowUI();
                }, delegate ()
                {
                    Dispose();
                });
            }
            else
            {
                // Outside web builds the server is chosen by platform: the Windows editor uses the
                // Android server and the macOS editor uses the iOS one.
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    loader.AddList(LoadFileType.AssetBundles, GlobalData.WebAndroidServer + "yugao.unity3d", "yugao.unity3d", false);

                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
                {
                    loader.AddList(LoadFileType.AssetBundles, GlobalData.WebIosServer + "yugao.unity3d", "yugao.unity3d", false);
                }
                loader.StartLoad(delegate ()
                {
                    UIPackage.AddPackage(loader.GetAssetBundle("yugao.unity3d"));
                    ShowUI();
                }, delegate ()
                {
                    Dispose();
                });
            }
        }

        void ShowUI()
        {
            AddGuiToScreen("YuGao", "YuGao");
            contentPane.GetChild("Btn_Close").onClick.Add(OnClick);
            AddTVFarme();
        }
        void AddTVFarme()
        {
            // Btn_Close is the only focus target, so TV-style navigation has nothing else to move
            // to.
            AddFarme(contentPane.GetChild("Btn_Close"));
        }
        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            if (name == "Btn_Close")
            {
                Dispose();
            }
        }

        // Update is called once per frame
        public override void Update()
        {
            base.Update();
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            GlobalData.Instance.gameObject.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.gameObject.GetComponent<MainUI>().PlayBackGround();
            GlobalData.Instance.gameObject.GetComponent<MainUI>().contentPane.visible = true;
        }
    }

}
