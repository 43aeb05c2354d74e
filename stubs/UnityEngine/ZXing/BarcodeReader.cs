// Stand-in for the Unity build of ZXing.Net's BarcodeReader: decodes Color32 pixels through ZXing.Net's own
// generic reader.
using UnityEngine;

namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric
    {
        /// <summary>
        /// 解码一帧像素（Unity 行序：第 0 行在最下面），找不到码时返回 null
        /// </summary>
        public Result Decode(Color32[] rawColor32, int width, int height)
        {
            if (rawColor32 == null || rawColor32.Length < width * height)
            {
                return null;
            }
            byte[] rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width;
                int dst = y * width * 4;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = rawColor32[src + x];
                    rgba[dst + x * 4] = c.r;
                    rgba[dst + x * 4 + 1] = c.g;
                    rgba[dst + x * 4 + 2] = c.b;
                    rgba[dst + x * 4 + 3] = c.a;
                }
            }
            return Decode(new RGBLuminanceSource(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32));
        }
    }
}
