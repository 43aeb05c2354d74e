/*
 * Blocks an action behind a two-number addition question and runs ConfirmAction only after the
 * right sum is entered. Start loads the prompt audio, and on the web the UI bundle, before ShowUI
 * picks two random numbers and wires the digit, delete, close and confirm buttons. Digits append
 * to Text_Answer. Update checks the answer every frame once it holds two digits, and the confirm
 * button checks it as well. Btn_Close runs CanelAction instead, and both callbacks are optional
 * and set from outside.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using FairyGUI;

namespace dorronor
{
    /// <summary>
    /// 家长确认
    /// </summary>
    public class JiaZhangQueRen : FGUI
    {
        GTextField Text_Num1, Text_Num2, Text_Answer, Text_Tip;
        //按钮方法
        public System.Action ConfirmAction;
        /// <summary>
        /// Run after the screen is disposed when the user closes it; null means nothing further
        /// happens.
        /// </summary>
        public System.Action CanelAction;
        public void Start()
        {
            loader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "mp3/parent.mp3");

            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "jiazhangqueren.unity3d");
                loader.StartLoad(delegate
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "jiazhangqueren.unity3d"));
                    ShowUI();
                }, delegate { Dispose(); });
            }
            else
            {
                AddGuiResByLocal("jiazhangqueren");
                loader.StartLoad(ShowUI, delegate { Dispose(); });
            }
        }

        private void ShowUI()
        {
            AddGuiToScreen("JiaZhangQueRen", "JiaZhangQueRen");
            //播放背景音乐
            AudioManager.PlayAudioEffectA(loader.GetAudio(GlobalData.LibRemote + "mp3/parent.mp3"));
            //创建对象
            Text_Num1 = contentPane.GetChild("Text_Num1").asTextField;
            Text_Num2 = contentPane.GetChild("Text_Num2").asTextField;
            Text_Answer = contentPane.GetChild("Text_Answer").asTextField;
            Text_Answer.text = "";
            Text_Tip = contentPane.GetChild("Text_Tip").asTextField;
            Text_Tip.visible = false;

            // Random.Range with int arguments excludes the upper bound, so each number is 10 to 49
            // and the sum is 20 to 98, always two digits. That is why the answer is capped at two
            // digits and Update checks at length 2.
            Text_Num1.text = Random.Range(10, 50).ToString();
            Text_Num2.text = Random.Range(10, 50).ToString();

            for (int i = 0; i < 10; i++)
            {
                contentPane.GetChild("Num_" + i).onClick.Add(OnClick);
            }

            contentPane.GetChild("Btn_Close").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Comfirm").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Delete").onClick.Add(OnClick);

            // Frames are set up a tenth of a second after the screen appears, by name through
            // Invoke.
            Invoke("AddTVFarme", 0.1f);
        }

        void AddTVFarme()
        {
            for (int i = 0; i < 10; i++)
            {
                AddFarme(contentPane.GetChild("Num_" + i), false);
            }
            AddFarme(contentPane.GetChild("Btn_Close"), false);
            AddFarme(contentPane.GetChild("Btn_Delete"), false);
            AddFarme(contentPane.GetChild("Btn_Comfirm"), false);

            ShowFarme(contentPane.GetChild("Num_" + 1));
        }

        void OnClick(EventContext e)
        {
            string str = (e.sender as GObject).name;
            Debug.Log(str);
            // Digit buttons are recognised by the Num_ prefix, and the regex keeps only the digit,
            // so Num_7 appends 7.
            if (str.Substring(0, 4) == "Num_")
            {
                int num = int.Parse(Regex.Replace(str, @"[^0-9.]+", ""));
                // Input stops at two digits, the most any sum here can have.
                if (Text_Answer.text.Length < 2)
                {
                    Text_Answer.text += num;
                }

            }
            else if (str == "Btn_Close")
            {
                AudioManager.AudioManagerDispose();
                Dispose();
                PlayExitSound();
                if (CanelAction != null)
                {
                    CanelAction();
                }
            }
            else if (str == "Btn_Comfirm")
            {
                AudioManager.AudioManagerDispose();
                // An empty answer is ignored, though the audio has already been stopped.
                if (Text_Answer.text.Length == 0) return;
                int a = int.Parse(Text_Num1.text);
                int b = int.Parse(Text_Num2.text);
                int c = int.Parse(Text_Answer.text);
                // A wrong sum leaves the screen open with the answer in place.
                if (c == (a + b))
                {
                    Dispose();
                    PlayClickSound();
                    if (ConfirmAction != null)
                    {
                        ConfirmAction();
                    }
                }
            }
            else if (str == "Btn_Delete")
            {
                if (Text_Answer.text.Length > 0)
                    Text_Answer.text = Text_Answer.text.Substring(0, Text_Answer.text.Length - 1);
            }
        }
        public override void Update()
        {
            base.Update();
            if (Text_Answer == null) return;
            // With two digits the answer is judged each frame without pressing confirm. For 23 and
            // 41, input 64 disposes the screen and runs ConfirmAction. Input 63 shows the
            // wrong-answer tip until a digit is deleted.
            if (Text_Answer.text.Length == 2)
            {
                int a = int.Parse(Text_Num1.text);
                int b = int.Parse(Text_Num2.text);
                int c = int.Parse(Text_Answer.text);
                if (c == (a + b))
                {
                    Text_Tip.visible = true;
                    Text_Tip.text = "答对了！";
                    AudioManager.AudioManagerDispose();
                    Dispose();
                    if (ConfirmAction != null)
                    {
                        ConfirmAction();
                    }
                }
                else
                {
                    Text_Tip.visible = true;
                    Text_Tip.text = "答错了！";
                }
            }
            else
            {
                Text_Tip.visible = false;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

        }
    }
}
