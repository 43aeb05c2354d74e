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
    /// 录音. The child reads the Tang poem in jd (the GetZuWordInfo answer the caller was built
    /// from) into the microphone, listens to it, and uploads it as a work. TangShi, TSLearnStep4
    /// and MyWork add it and set jd at once, so the screen is built in Start. Closing hands the
    /// caller back: MyWork reloads its work after a new upload, TangShi restarts its reading.
    /// </summary>
    public class LuYin : FGUI
    {
        public JsonData jd;

        /// <summary>
        /// The longest reading, in seconds; the recording stops by itself there.
        /// </summary>
        protected const int MaxTime = 180;
        protected const int Frequency = 16000;

        private AudioClip micClip;//麦克风录音
        private AudioClip recordedClip;//录好的音频
        private byte[] wavData;
        private bool isRecording = false;
        private float recordTime = 0;
        /// <summary>
        /// Set once the server has taken the work; the caller then shows it.
        /// </summary>
        protected bool isUpload = false;
        /// <summary>
        /// FileUrl of the uploaded work, when the answer carries one.
        /// </summary>
        protected string fileUrl;

        private GButton Btn_Record;
        private GButton Btn_Stop;
        private GButton Btn_Listen;
        private GButton Btn_Upload;
        private GTextField Text_Time;

        public void Start()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + PackageName() + ".unity3d", "", false, "", "");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + PackageName() + ".unity3d"));
                    ShowUI();
                }, () => { Dispose(false); });
            }
            else
            {
                AddGuiResByLocal(PackageName());
                ShowUI();
            }
        }

        /// <summary>
        /// 包名; the component inside has the screen's class name.
        /// </summary>
        protected virtual string PackageName()
        {
            return "luyin";
        }

        /// <summary>
        /// The works type the upload is filed under (GetMyWorks numbering): 0, Tang poems.
        /// </summary>
        protected virtual int WorkType()
        {
            return 0;
        }

        private void ShowUI()
        {
            // The package and its component are both named after the screen's class.
            AddGuiToScreen(GetType().Name, GetType().Name);
            ShowText();
            Btn_Record = contentPane.GetChild("Btn_Record").asButton;
            Btn_Stop = contentPane.GetChild("Btn_Stop").asButton;
            Btn_Listen = contentPane.GetChild("Btn_Listen").asButton;
            Btn_Upload = contentPane.GetChild("Btn_Upload").asButton;
            Text_Time = contentPane.GetChild("Text_Time").asTextField;
            Text_Time.text = "00:00";
            Btn_Record.onClick.Add(OnClick);
            Btn_Stop.onClick.Add(OnClick);
            Btn_Listen.onClick.Add(OnClick);
            Btn_Upload.onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            SetButtonState();
            AddFarme(Btn_Record, false, 0, 0);
            AddFarme(Btn_Stop, false, 0, 0);
            AddFarme(Btn_Listen, false, 0, 0);
            AddFarme(Btn_Upload, false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
        }

        /// <summary>
        /// Title, author and the '$'-separated lines of the poem, one line per list item.
        /// </summary>
        protected virtual void ShowText()
        {
            contentPane.GetChild("Text_ShiName").asTextField.text = jd["Data"]["biaoti"].ValueAsString();
            contentPane.GetChild("Text_ZuoZhe").asTextField.text = jd["Data"]["zuozhe"].ValueAsString();
            ShowLines();
        }

        protected void ShowLines()
        {
            GList List_Shi = contentPane.GetChild("List_Shi").asList;
            List_Shi.RemoveChildrenToPool();
            string[] lines = jd["Data"]["ju1"].ValueAsString().Split('$');
            for (int i = 0; i < lines.Length; i++)
            {
                List_Shi.AddItemFromPool().asCom.GetChild("Text_Line").asTextField.text = lines[i].Replace(" ", "");
            }
        }

        /// <summary>
        /// While recording only the stop button shows; listening and uploading need a finished
        /// recording.
        /// </summary>
        private void SetButtonState()
        {
            Btn_Record.visible = !isRecording;
            Btn_Record.title = recordedClip == null ? "开始录音" : "重新录音";
            Btn_Stop.visible = isRecording;
            Btn_Listen.grayed = isRecording || recordedClip == null;
            Btn_Upload.grayed = isRecording || recordedClip == null;
        }

        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            switch (name)
            {
                case "Btn_Record":
                    StartRecord();
                    break;
                case "Btn_Stop":
                    StopRecord();
                    break;
                case "Btn_Listen":
                    if (isRecording)
                    {
                        return;
                    }
                    if (recordedClip == null)
                    {
                        GlobalData.Instance.popTip.Show("请先录音！", PopType.POPTYPE_RIGTH_CLOSE);
                        return;
                    }
                    AudioManager.AudioManagerDispose();
                    AudioManager.PlayAudioEffectA(recordedClip);
                    break;
                case "Btn_Upload":
                    if (isRecording)
                    {
                        return;
                    }
                    if (recordedClip == null)
                    {
                        GlobalData.Instance.popTip.Show("请先录音！", PopType.POPTYPE_RIGTH_CLOSE);
                        return;
                    }
                    PlayClickSound();
                    AudioManager.AudioManagerDispose();
                    StartCoroutine(UpLoadSound());
                    break;
                case "Btn_Return":
                    if (isRecording)
                    {
                        Microphone.End(null);
                        isRecording = false;
                    }
                    AudioManager.AudioManagerDispose();
                    PlayExitSound();
                    Dispose(false);
                    break;
            }
        }

        /// <summary>
        /// Starts the default microphone for at most MaxTime seconds. Every other sound is stopped
        /// first so that it does not end up in the reading.
        /// </summary>
        private void StartRecord()
        {
            if (isRecording)
            {
                return;
            }
            if (Microphone.devices.Length == 0)
            {
                GlobalData.Instance.popTip.Show("没有检测到麦克风，无法录音！", PopType.POPTYPE_RIGTH_CLOSE);
                return;
            }
            AudioManager.AudioManagerDispose();
            recordedClip = null;
            wavData = null;
            recordTime = 0;
            micClip = Microphone.Start(null, false, MaxTime, Frequency);
            isRecording = true;
            Text_Time.text = "00:00";
            SetButtonState();
        }

        /// <summary>
        /// Ends the recording and keeps the part actually recorded, as a clip to listen to and as
        /// WAV bytes to upload. Under a second counts as no recording.
        /// </summary>
        private void StopRecord()
        {
            if (!isRecording)
            {
                return;
            }
            int position = Microphone.GetPosition(null);
            Microphone.End(null);
            isRecording = false;
            // A recording that filled its clip reports position 0; the recorded time gives the
            // length then.
            if (position <= 0 || position > micClip.samples)
            {
                position = Mathf.Min(micClip.samples, (int)(recordTime * micClip.frequency));
            }
            if (recordTime < 1f || position <= 0)
            {
                GlobalData.Instance.popTip.Show("录音时间太短，请重新录音！", PopType.POPTYPE_RIGTH_CLOSE);
                micClip = null;
                Text_Time.text = "00:00";
                SetButtonState();
                return;
            }
            float[] samples = new float[position * micClip.channels];
            micClip.GetData(samples, 0);
            recordedClip = AudioClip.Create("LuYin", position, micClip.channels, micClip.frequency, false);
            recordedClip.SetData(samples, 0);
            wavData = EncodeWav(samples, micClip.channels, micClip.frequency);
            micClip = null;
            SetButtonState();
        }

        /// <summary>
        /// 16-bit PCM WAV: the 44-byte RIFF header, then the samples clamped to -1..1.
        /// </summary>
        private static byte[] EncodeWav(float[] samples, int channels, int frequency)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);
                int dataLength = samples.Length * 2;
                writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + dataLength);
                writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVE"));
                writer.Write(System.Text.Encoding.ASCII.GetBytes("fmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)channels);
                writer.Write(frequency);
                writer.Write(frequency * channels * 2);
                writer.Write((short)(channels * 2));
                writer.Write((short)16);
                writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                writer.Write(dataLength);
                for (int i = 0; i < samples.Length; i++)
                {
                    writer.Write((short)(Mathf.Clamp(samples[i], -1f, 1f) * short.MaxValue));
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Sends the reading to the sound service the way PhotoUp sends a head: a form with the
        /// file as "txtfile", the Uid, the piece's ZuId and the works type, signed with the Uid,
        /// the timestamp, the token and the form. Only Code 0 counts as uploaded.
        /// </summary>
        IEnumerator UpLoadSound()
        {
            WWWForm form = new WWWForm();
            form.AddBinaryData("txtfile", wavData, "sound" + GlobalData.Uid + ".wav");
            form.AddField("Uid", GlobalData.Uid);
            form.AddField("ZuId", jd["Data"]["ZuId"].ValueAsInt().ToString());
            form.AddField("Type", WorkType().ToString());

            using (UnityWebRequest uwr = UnityWebRequest.Post("https://mp3.service.example/api/Upload/Sound", form))
            {
                var date = DateTime.Now.ToString();
                string signature = GlobalData.Uid + date + GlobalData.Token + form;
                uwr.SetRequestHeader("Uid", GlobalData.Uid.ToString());
                uwr.SetRequestHeader("Timestamp", date);
                uwr.SetRequestHeader("Signature", GlobalData.BuildMd5(signature));

                // The progress page covers the pane while the request runs.
                GComponent gcom = UIPackage.CreateObject("Public", "ProgressPage2").asCom;
                gcom.width = contentPane.width;
                gcom.height = contentPane.height;
                contentPane.AddChild(gcom);

                yield return uwr.SendWebRequest();

                gcom.Dispose();
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    GlobalData.Instance.popTip.Show("作品上传失败,请检查网络！", PopType.POPTYPE_RIGTH_CLOSE, null, null, "", 5);
                    yield break;
                }
                Debug.Log(uwr.downloadHandler.text);
                JsonData result = JsonMapper.ToObject(uwr.downloadHandler.text);
                if (result["Code"].ValueAsInt() != 0)
                {
                    GlobalData.Instance.popTip.Show(result["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE);
                    yield break;
                }
                isUpload = true;
                if (result.ContainsKey("Data") && result["Data"] != null && result["Data"].IsObject && result["Data"].ContainsKey("FileUrl"))
                {
                    fileUrl = result["Data"]["FileUrl"].ValueAsString();
                }
                // Closing the tip closes this screen; OnDestroy hands the caller back.
                GlobalData.Instance.popTip.Show("作品上传成功！", PopType.POPTYPE_CONFIRM, () =>
                {
                    Dispose(false);
                }, null, "", 3);
            }
        }

        /// <summary>
        /// Formats seconds as mm:ss, for example 75.6 gives "01:15".
        /// </summary>
        private string ChangeTime(float time)
        {
            int m = (int)time / 60;
            int s = (int)time % 60;
            return (m < 10 ? "0" + m : "" + m) + ":" + (s < 10 ? "0" + s : "" + s);
        }

        public override void Update()
        {
            base.Update();
            if (!isRecording)
            {
                return;
            }
            recordTime += Time.deltaTime;
            Text_Time.text = ChangeTime(recordTime);
            // The microphone stops by itself once the clip is full.
            if (recordTime >= MaxTime || !Microphone.IsRecording(null))
            {
                StopRecord();
            }
        }

        /// <summary>
        /// Hands the caller back. A work re-recorded from MyWork becomes its new recording; a new
        /// work counts toward the child's works.
        /// </summary>
        protected virtual void ReturnToCaller()
        {
            if (GlobalData.Instance.GetComponent<MyWork>() != null)
            {
                MyWork myWork = GlobalData.Instance.GetComponent<MyWork>();
                myWork.contentPane.visible = true;
                myWork.ShowAllFarme();
                if (isUpload)
                {
                    if (!string.IsNullOrEmpty(fileUrl))
                    {
                        myWork.mp3url = fileUrl;
                    }
                    myWork.ChangeLSDPState();
                    myWork.RefreshPlayerState();
                }
                return;
            }
            if (isUpload)
            {
                GlobalData.ZPCount++;
            }
            if (GlobalData.Instance.GetComponent<TSLearnStep4>() != null)
            {
                GlobalData.Instance.GetComponent<TSLearnStep4>().ShowAllFarme();
            }
            else if (GlobalData.Instance.GetComponent<TangShi>() != null)
            {
                TangShi tangShi = GlobalData.Instance.GetComponent<TangShi>();
                tangShi.ShowAllFarme();
                tangShi.StartCoroutine(tangShi.TangShiLingDu());
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (isRecording)
            {
                Microphone.End(null);
                isRecording = false;
            }
            ReturnToCaller();
        }
    }
}
