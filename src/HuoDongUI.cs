/*
 * Shows a promotional screen whose picture and audio are chosen by GlobalData.HuoDongCount, and
 * returns to MainUI when closed. Awake queues the numbered mp3 and png, plus the screen's asset
 * bundle on the web, and ShowUI runs once all of them have loaded. A failed load disposes the
 * screen.
 */
using UnityEngine;
using FairyGUI;

namespace dorronor
{
    public class HuoDongUI : FGUI
    {
        public void Awake()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.Audio, "https://lib.kidsapp.example/info/"  + GlobalData.HuoDongCount + ".mp3");
                loader.AddList(LoadFileType.Images, "https://lib.kidsapp.example/info/" + GlobalData.HuoDongCount + ".png");
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "huodongui.unity3d");

                loader.StartLoad(delegate
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "huodongui.unity3d"));
                    UIPackage.AddPackage(assestBundle);
                    ShowUI();
                }, delegate { Dispose(); });
            }
            else
            {
                // Locally the package is registered immediately, but the audio and image still
                // come from the remote library before ShowUI runs.
                AddGuiResByLocal("huodongui");
                loader.AddList(LoadFileType.Audio, "https://lib.kidsapp.example/info/" + GlobalData.HuoDongCount + ".mp3");
                loader.AddList(LoadFileType.Images, "https://lib.kidsapp.example/info/" + GlobalData.HuoDongCount + ".png");
                loader.StartLoad(ShowUI, delegate { Dispose(); });
            }
        }
        public void ShowUI()
        {
            AudioManager.AudioManagerDispose();//结束背景音乐，播放活动音乐
            AudioManager.PlayAudioEffectB(loader.GetAudio("https://lib.kidsapp.example/info/" + GlobalData.HuoDongCount + ".mp3"));

            AddGuiToScreen("HuoDongUI", "HuoDongUI");
            // The image arrives from the loader as raw texture data, so it is wrapped in an
            // NTexture before the loader can show it.
            contentPane.GetChild("Loader_Img").asLoader.texture = new NTexture(loader.GetTextureData("https://lib.kidsapp.example/info/" + GlobalData.HuoDongCount + ".png"));//初始化宣传图片
            contentPane.GetChild("Btn_Return").onClick.Add(delegate ()
            {
                Dispose();
            });

            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Restores MainUI, which must be on GlobalData.Instance's GameObject, showing it again
            // with its frames and background audio.
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
        }
    }
}
