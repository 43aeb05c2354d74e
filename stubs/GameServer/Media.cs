// Stands in for the game's media hosts: builds silent MP3 audio and blank PNG images as placeholders.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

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
        /// 单色PNG图片
        /// </summary>
        public static byte[] BlankPng(int width = 4, int height = 4, uint rgba = 0xFFFFFFFF)
        {
            MemoryStream raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0); // filter none
                for (int x = 0; x < width; x++)
                {
                    raw.WriteByte((byte)(rgba >> 24));
                    raw.WriteByte((byte)(rgba >> 16));
                    raw.WriteByte((byte)(rgba >> 8));
                    raw.WriteByte((byte)rgba);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(zs);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            byte[] ihdr = new byte[13];
            PutBE(ihdr, 0, (uint)width);
            PutBE(ihdr, 4, (uint)height);
            ihdr[8] = 8;  // bit depth
            ihdr[9] = 6;  // RGBA
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] body)
        {
            byte[] len = new byte[4];
            PutBE(len, 0, (uint)body.Length);
            s.Write(len);
            byte[] tb = Encoding.ASCII.GetBytes(type);
            s.Write(tb);
            s.Write(body);
            byte[] all = new byte[tb.Length + body.Length];
            tb.CopyTo(all, 0);
            body.CopyTo(all, tb.Length);
            byte[] crc = new byte[4];
            PutBE(crc, 0, Crc32(all));
            s.Write(crc);
        }

        static void PutBE(byte[] b, int o, uint v)
        {
            b[o] = (byte)(v >> 24);
            b[o + 1] = (byte)(v >> 16);
            b[o + 2] = (byte)(v >> 8);
            b[o + 3] = (byte)v;
        }

        static uint Crc32(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
            }
            return c ^ 0xFFFFFFFF;
        }
    }
}
