// Stand-in for the phone's camera and microphone: WebCamTexture shows the image file named by WEBCAM_IMAGE,
// Microphone records the sound file named by MICROPHONE_SOUND (unset: no such device).
using System;
using System.IO;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        private Texture2D m_frame;
        private bool m_playing;

        /// <summary>
        /// The requested width, height and frame rate are ignored here, while Unity passes them to
        /// the device as the preferred capture mode.
        /// </summary>
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
        }

        public string deviceName { get; set; }

        public static WebCamDevice[] devices
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("WEBCAM_IMAGE");
                if (string.IsNullOrEmpty(path))
                {
                    return new WebCamDevice[0];
                }
                return new[] { new WebCamDevice { name = "Camera 0", isFrontFacing = false } };
            }
        }

        public bool isPlaying
        {
            get { return m_playing; }
        }

        /// <summary>
        /// This stub always reports 0, while Unity reports the camera image's clockwise rotation in
        /// degrees, which can be 90, 180 or 270 on a phone.
        /// </summary>
        public int videoRotationAngle
        {
            get { return 0; }
        }

        // 没有画面时和引擎一样报 16x16
        public override int width
        {
            get { return m_frame != null ? m_frame.width : 16; }
        }

        public override int height
        {
            get { return m_frame != null ? m_frame.height : 16; }
        }

        /// <summary>
        /// This stub decodes one still image once, so every frame is the same, while Unity's
        /// WebCamTexture keeps updating with live camera frames while it plays.
        /// </summary>
        public void Play()
        {
            string path = Environment.GetEnvironmentVariable("WEBCAM_IMAGE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("WebCamTexture: no camera");
                return;
            }
            m_frame = ImageCodec.Decode(File.ReadAllBytes(path));
            m_playing = m_frame != null;
        }

        public void Stop()
        {
            m_playing = false;
        }

        public Color32[] GetPixels32()
        {
            return m_frame != null ? m_frame.GetPixels32() : new Color32[width * height];
        }

        internal override Color32[] CurrentPixels()
        {
            return m_frame != null ? m_frame.m_pixels : new Color32[width * height];
        }
    }

    public static class Microphone
    {
        private static AudioClip s_clip;
        private static float s_startTime;
        private static bool s_loop;
        private static bool s_recording;

        public static string[] devices
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("MICROPHONE_SOUND");
                return string.IsNullOrEmpty(path) ? new string[0] : new[] { "Microphone" };
            }
        }

        /// <summary>
        /// 开始录音：返回 lengthSec 秒、单声道、frequency 采样率的片段，样本就是声音文件的（不够处为静音）
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            string path = Environment.GetEnvironmentVariable("MICROPHONE_SOUND");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Microphone: no device");
                return null;
            }
            AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            AudioClip sound = AudioClip.FromBytes(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path));
            if (sound != null)
            {
                float[] src = sound.Samples();
                float[] dst = clip.Samples();
                int srcFrames = sound.samples;
                // The whole clip is filled at once here, before any recording time passes, while
                // in Unity the clip's samples fill in as the device records.
                for (int i = 0; i < dst.Length; i++)
                {
                    // 按时间取最近的源样本，多声道取平均
                    long frame = (long)i * sound.frequency / frequency;
                    if (frame >= srcFrames)
                    {
                        break;
                    }
                    float sum = 0;
                    for (int c = 0; c < sound.channels; c++)
                    {
                        sum += src[frame * sound.channels + c];
                    }
                    dst[i] = sum / sound.channels;
                }
            }
            s_clip = clip;
            s_startTime = Time.time;
            s_loop = loop;
            s_recording = true;
            return clip;
        }

        public static bool IsRecording(string deviceName)
        {
            if (s_recording && !s_loop && s_clip != null && Time.time - s_startTime >= s_clip.length)
            {
                s_recording = false;
            }
            return s_recording;
        }

        /// <summary>
        /// 已录到的样本位置（按游戏时钟）
        /// </summary>
        public static int GetPosition(string deviceName)
        {
            if (s_clip == null || !IsRecording(deviceName))
            {
                return 0;
            }
            int pos = (int)((Time.time - s_startTime) * s_clip.frequency);
            return s_loop ? pos % Math.Max(1, s_clip.samples) : Math.Min(pos, s_clip.samples);
        }

        public static void End(string deviceName)
        {
            s_recording = false;
        }
    }
}
