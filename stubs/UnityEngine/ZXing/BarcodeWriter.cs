// Stand-in for the Unity build of ZXing.Net's BarcodeWriter: encodes through ZXing.Net's own generic writer and
// renders the matrix as Color32 pixels.
using UnityEngine;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriterGeneric
    {
        /// <summary>
        /// 生成码图：黑色模块、白色底，Unity 行序（第 0 行在最下面），尺寸为 Options 的宽高
        /// </summary>
        public Color32[] Write(string contents)
        {
            Common.BitMatrix matrix = Encode(contents);
            int w = matrix.Width, h = matrix.Height;
            Color32[] pixels = new Color32[w * h];
            Color32 black = new Color32(0, 0, 0, 255);
            Color32 white = new Color32(255, 255, 255, 255);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    pixels[(h - 1 - y) * w + x] = matrix[x, y] ? black : white;
                }
            }
            return pixels;
        }
    }
}
