/*
 * Shows an update notice image from LibRemote. Start queues the image and, outside web mode, first
 * adds the local updateversion package; then it calls ShowUI if loading succeeds or Dispose if it
 * fails. ShowUI calls GuangGaoEnd on StartLogoUI if that component exists, loads the image into
 * Loader_Img and wires the return button. OnDestroy clears GlobalData.ISUpdate.
 */
using UnityEngine;
using FairyGUI;

namespace dorronor
{
    public class UpdateVersion : FGUI
    {
        GLoader gLoader;
        public void Start()
        {
            loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "info/update.png");
            if (IsWeb)
            {
                loader.StartLoad(() => { ShowUI(); },()=> { Dispose(); });
            }
            else
            {
                AddGuiResByLocal("updateversion");
                loader.StartLoad(() => { ShowUI(); }, ()=> { Dispose(); });
            }
        }
        public void ShowUI()
        {
            AddGuiToScreen("UpdateVersion", "UpdateVersion");
            if (GlobalData.Instance.GetComponent<StartLogoUI>() != null)
            {
                GlobalData.Instance.GetComponent<StartLogoUI>().GuangGaoEnd();
            }
            gLoader = contentPane.GetChild("Loader_Img").asLoader;
            // The return button unloads the loaded texture before disposing the page.
            contentPane.GetChild("Btn_Return").onClick.Add(() => { gLoader.texture.Unload(); Dispose(); });
            (gLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "info/update.png");
        }
        public override void Update()
        {
            base.Update();
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Clearing ISUpdate in OnDestroy resets the flag whichever way the page is closed.
            GlobalData.ISUpdate = false;
        }
    }
}
