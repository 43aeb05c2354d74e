// Stands in for the game's media hosts: builds silent MP3 audio and blank PNG images as placeholders.
using System;
using System.IO;
using StbImageWriteSharp;

namespace GameServer
{
    public static class Media
    {
        // MPEG-1 Layer III, 32 kbit/s, 48 kHz, mono: 96 bytes and 1152 samples (24 ms) per frame
        const int FrameBytes = 96;
        const double FrameSeconds = 1152.0 / 48000.0;

        /// <summary>
        /// 静音MP3：帧头 + 全零侧信息（part2_3_length 为 0，频谱全零）= 数字静音
        /// </summary>
        public static byte[] SilentMp3(double seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameSeconds));
            byte[] data = new byte[frames * FrameBytes];
            for (int i = 0; i < frames; i++)
            {
                int o = i * FrameBytes;
                data[o] = 0xFF;
                data[o + 1] = 0xFB; // MPEG-1, Layer III, no CRC
                data[o + 2] = 0x14; // bitrate index 1 (32 kbit/s), 48 kHz, no padding
                data[o + 3] = 0xC0; // mono
            }
            return data;
        }

        /// <summary>
        /// 4x4 白色PNG图片
        /// </summary>
        public static byte[] BlankPng()
        {
            byte[] white = new byte[4 * 4 * 4];
            Array.Fill(white, (byte)0xFF);
            MemoryStream png = new MemoryStream();
            new ImageWriter().WritePng(white, 4, 4, ColorComponents.RedGreenBlueAlpha, png);
            return png.ToArray();
        }
    }
}
