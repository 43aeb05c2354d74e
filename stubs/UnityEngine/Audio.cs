// Stand-in for Unity's audio: AudioClip (real length and samples of MP3/WAV data) and AudioSource, which plays
// nothing but keeps clip, time and isPlaying honest on the game clock.
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        OGGVORBIS = 14,
        WAV = 20,
        MPEG = 13,
    }

    public sealed class AudioClip : Object
    {
        private float[] m_data;
        private byte[] m_encoded;
        private bool m_isMp3;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public float length
        {
            get { return frequency == 0 ? 0f : (float)samples / frequency; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            // The stream argument is ignored and the clip always gets a full in-memory sample
            // buffer, where Unity creates a streamed clip when it is true.
            clip.m_data = new float[lengthSamples * channels];
            return clip;
        }

        /// <summary>
        /// 取交错排列的样本，从第 offsetSamples 个样本起
        /// </summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            float[] all = Samples();
            if (all == null)
            {
                return false;
            }
            int start = offsetSamples * channels;
            int n = Math.Min(data.Length, Math.Max(0, all.Length - start));
            Array.Copy(all, start, data, 0, n);
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            float[] all = Samples();
            if (all == null)
            {
                return false;
            }
            int start = offsetSamples * channels;
            int n = Math.Min(data.Length, Math.Max(0, all.Length - start));
            Array.Copy(data, 0, all, start, n);
            return true;
        }

        // MP3 的样本在第一次要用时才解码
        internal float[] Samples()
        {
            if (m_data == null && m_encoded != null)
            {
                m_data = m_isMp3 ? DecodeMp3Samples(m_encoded) : null;
                if (m_data == null)
                {
                    m_data = new float[samples * channels];
                }
            }
            return m_data;
        }

        /// <summary>
        /// 由文件数据建一个 AudioClip（MP3 或 WAV，按内容判断）；认不出的数据返回 null
        /// </summary>
        internal static AudioClip FromBytes(byte[] bytes, string name)
        {
            if (bytes == null || bytes.Length < 12)
            {
                return null;
            }
            AudioClip clip = new AudioClip();
            clip.name = name;
            if (bytes[0] == 'R' && bytes[1] == 'I' && bytes[2] == 'F' && bytes[3] == 'F')
            {
                return ReadWav(bytes, clip) ? clip : null;
            }
            try
            {
                using (NLayer.MpegFile mp3 = new NLayer.MpegFile(new MemoryStream(bytes)))
                {
                    clip.channels = mp3.Channels;
                    clip.frequency = mp3.SampleRate;
                    long count = 0;
                    float[] buffer = new float[4096];
                    int read;
                    while ((read = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0)
                    {
                        count += read;
                    }
                    clip.samples = (int)(count / Math.Max(1, clip.channels));
                }
            }
            catch (Exception e)
            {
                Debug.LogError("AudioClip " + name + ": not an MP3 or WAV file (" + e.Message + ")");
                return null;
            }
            if (clip.frequency == 0)
            {
                return null;
            }
            clip.m_encoded = bytes;
            clip.m_isMp3 = true;
            return clip;
        }

        private static float[] DecodeMp3Samples(byte[] bytes)
        {
            using (NLayer.MpegFile mp3 = new NLayer.MpegFile(new MemoryStream(bytes)))
            {
                MemoryStream ms = new MemoryStream();
                float[] buffer = new float[4096];
                int read;
                while ((read = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0)
                {
                    byte[] b = new byte[read * 4];
                    Buffer.BlockCopy(buffer, 0, b, 0, b.Length);
                    ms.Write(b, 0, b.Length);
                }
                float[] all = new float[ms.Length / 4];
                Buffer.BlockCopy(ms.ToArray(), 0, all, 0, (int)ms.Length);
                return all;
            }
        }

        // RIFF/WAVE：PCM 8/16/24/32 位或 32 位浮点
        private static bool ReadWav(byte[] b, AudioClip clip)
        {
            int pos = 12, format = 0, bits = 0;
            while (pos + 8 <= b.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    format = BitConverter.ToInt16(b, body);
                    clip.channels = BitConverter.ToInt16(b, body + 2);
                    clip.frequency = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToInt16(b, body + 14);
                }
                else if (id == "data" && bits > 0 && clip.channels > 0)
                {
                    size = Math.Min(size, b.Length - body);
                    int bytesPer = bits / 8;
                    int count = size / bytesPer;
                    float[] data = new float[count];
                    for (int i = 0; i < count; i++)
                    {
                        int p = body + i * bytesPer;
                        if (format == 3 && bits == 32)
                        {
                            data[i] = BitConverter.ToSingle(b, p);
                        }
                        else if (bits == 8)
                        {
                            data[i] = (b[p] - 128) / 128f;
                        }
                        else if (bits == 16)
                        {
                            data[i] = BitConverter.ToInt16(b, p) / 32768f;
                        }
                        else if (bits == 24)
                        {
                            data[i] = ((b[p] << 8 | b[p + 1] << 16 | b[p + 2] << 24) >> 8) / 8388608f;
                        }
                        else
                        {
                            data[i] = BitConverter.ToInt32(b, p) / 2147483648f;
                        }
                    }
                    clip.m_data = data;
                    clip.samples = count / clip.channels;
                    return true;
                }
                pos = body + size + (size & 1);
            }
            return false;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private AudioClip m_clip;
        private bool m_playing;
        private float m_startTime;
        private float m_startPos;
        private float m_pos;

        public bool loop;
        /// <summary>
        /// Only stored: this stub produces no sound, so volume has none of the audible effect it
        /// has in Unity.
        /// </summary>
        public float volume = 1f;

        public AudioClip clip
        {
            get { return m_clip; }
            set
            {
                if (!ReferenceEquals(m_clip, value))
                {
                    Stop();
                }
                m_clip = value;
            }
        }

        private float ClipLength
        {
            get { return m_clip == null ? 0f : m_clip.length; }
        }

        // 按游戏时钟算播放位置；非循环的片段播到尾就停下
        private void Refresh()
        {
            if (!m_playing)
            {
                return;
            }
            // The position comes from the game clock rather than from audio actually played, as it
            // does in Unity. For example, playing from 0.5 s starting at Time.time 2.0 gives 1.5
            // at Time.time 3.0, so a non-looping 1.2 s clip has already stopped by then.
            float p = m_startPos + (Time.time - m_startTime);
            if (p >= ClipLength)
            {
                if (loop && ClipLength > 0)
                {
                    return;
                }
                m_playing = false;
                m_pos = 0;
            }
        }

        public bool isPlaying
        {
            get
            {
                Refresh();
                return m_playing;
            }
        }

        public float time
        {
            get
            {
                Refresh();
                if (!m_playing)
                {
                    return m_pos;
                }
                float p = m_startPos + (Time.time - m_startTime);
                return loop && ClipLength > 0 ? p % ClipLength : p;
            }
            set
            {
                float v = Mathf.Clamp(value, 0, ClipLength);
                if (m_playing)
                {
                    m_startPos = v;
                    m_startTime = Time.time;
                }
                else
                {
                    m_pos = v;
                }
            }
        }

        /// <summary>
        /// 播放：暂停中则从暂停处继续，正在播则从头，否则从 time 处开始
        /// </summary>
        public void Play()
        {
            if (m_clip == null)
            {
                Debug.LogWarning("AudioSource.Play: no clip");
                return;
            }
            Refresh();
            m_startPos = m_playing ? 0 : m_pos;
            m_startTime = Time.time;
            m_playing = true;
        }

        public void Pause()
        {
            Refresh();
            if (m_playing)
            {
                m_pos = time;
                m_playing = false;
            }
        }

        public void Stop()
        {
            m_playing = false;
            m_pos = 0;
        }
    }
}
