// Stand-in for Unity's textures: Texture, Texture2D (real pixels, PNG/JPG in and out), RenderTexture, Graphics.Blit,
// Shader, Material and Sprite.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7,
    }

    public abstract class Texture : Object
    {
        public abstract int width { get; }
        public abstract int height { get; }

        /// <summary>
        /// 当前画面的像素（Unity 顺序：第 0 行在最下面）
        /// </summary>
        internal abstract Color32[] CurrentPixels();
    }

    public class Texture2D : Texture
    {
        private int m_width;
        private int m_height;
        internal Color32[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored and only one level of width*height pixels is kept, where Unity also
        /// allocates the smaller mip levels when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_width = width;
            m_height = height;
            format = textureFormat;
            m_pixels = new Color32[width * height];
        }

        public TextureFormat format { get; private set; }

        public override int width
        {
            get { return m_width; }
        }

        public override int height
        {
            get { return m_height; }
        }

        internal override Color32[] CurrentPixels()
        {
            return m_pixels;
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])m_pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != m_pixels.Length)
            {
                throw new UnityException("SetPixels32 called with invalid number of pixels in the array");
            }
            Array.Copy(colors, m_pixels, colors.Length);
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped to the edge here, while Unity clamps or
            // repeats them by the texture's wrap mode.
            x = Math.Max(0, Math.Min(x, m_width - 1));
            y = Math.Max(0, Math.Min(y, m_height - 1));
            return m_pixels[y * m_width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_width && y < m_height)
            {
                m_pixels[y * m_width + x] = color;
            }
        }

        /// <summary>
        /// 双线性取样，u、v 为 0..1 的归一化坐标（按像素中心插值，边缘夹紧）
        /// </summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * m_width - 0.5f;
            float fy = v * m_height - 0.5f;
            int x0 = Mathf.FloorToInt(fx);
            int y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0;
            float ty = fy - y0;
            Color c00 = GetPixel(x0, y0), c10 = GetPixel(x0 + 1, y0);
            Color c01 = GetPixel(x0, y0 + 1), c11 = GetPixel(x0 + 1, y0 + 1);
            Color bottom = c00 * (1 - tx) + c10 * tx;
            Color top = c01 * (1 - tx) + c11 * tx;
            return bottom * (1 - ty) + top * ty;
        }

        /// <summary>
        /// Empty here because pixels are read straight from m_pixels; Unity's Apply uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>
        /// 从当前渲染目标（RenderTexture.active，没有则是屏幕）读取一块像素到 (destX, destY)
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int sw = rt != null ? rt.width : Screen.width;
            int sh = rt != null ? rt.height : Screen.height;
            Color32[] src = rt != null ? rt.CurrentPixels() : null;
            int w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    int dx = destX + x, dy = destY + y;
                    if (sx < 0 || sy < 0 || sx >= sw || sy >= sh || dx < 0 || dy < 0 || dx >= m_width || dy >= m_height)
                    {
                        continue;
                    }
                    // 没有渲染器：屏幕是不透明的黑色
                    m_pixels[dy * m_width + dx] = src != null ? src[sy * sw + sx] : new Color32(0, 0, 0, 255);
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            return ImageCodec.Encode(this, false, 0);
        }

        public byte[] EncodeToJPG()
        {
            return ImageCodec.Encode(this, true, 75);
        }

        public byte[] EncodeToJPG(int quality)
        {
            return ImageCodec.Encode(this, true, quality);
        }
    }

    /// <summary>
    /// 图片编解码（StbImageSharp / StbImageWriteSharp），在 Unity 的行序（自下而上）与文件行序（自上而下）之间翻转
    /// </summary>
    internal static class ImageCodec
    {
        internal static Texture2D Decode(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            StbImageSharp.ImageResult img;
            try
            {
                img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return null;
            }
            Texture2D tex = new Texture2D(img.Width, img.Height, TextureFormat.RGBA32, false);
            for (int y = 0; y < img.Height; y++)
            {
                int srcRow = (img.Height - 1 - y) * img.Width * 4;
                for (int x = 0; x < img.Width; x++)
                {
                    int i = srcRow + x * 4;
                    tex.m_pixels[y * img.Width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            }
            return tex;
        }

        internal static byte[] Encode(Texture2D tex, bool jpg, int quality)
        {
            int w = tex.width, h = tex.height;
            byte[] raw = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
            {
                int dstRow = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = tex.m_pixels[y * w + x];
                    int i = dstRow + x * 4;
                    raw[i] = c.r;
                    raw[i + 1] = c.g;
                    raw[i + 2] = c.b;
                    raw[i + 3] = c.a;
                }
            }
            using (MemoryStream ms = new MemoryStream())
            {
                StbImageWriteSharp.ImageWriter writer = new StbImageWriteSharp.ImageWriter();
                if (jpg)
                {
                    writer.WriteJpg(raw, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                }
                else
                {
                    writer.WritePng(raw, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                }
                return ms.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        private readonly int m_width;
        private readonly int m_height;
        internal readonly Color32[] m_pixels;

        public RenderTexture(int width, int height, int depth)
        {
            m_width = width;
            m_height = height;
            m_pixels = new Color32[width * height];
        }

        public override int width
        {
            get { return m_width; }
        }

        public override int height
        {
            get { return m_height; }
        }

        internal override Color32[] CurrentPixels()
        {
            return m_pixels;
        }

        public static RenderTexture active;

        /// <summary>
        /// Always allocates a new texture and ignores depth and format, where Unity hands out
        /// pooled textures that ReleaseTemporary returned.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        /// <summary>
        /// Only clears active when it is this texture; nothing is pooled, unlike Unity, which keeps
        /// the texture for reuse.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (active == temp)
            {
                active = null;
            }
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// 把 source 的像素拉伸（最近邻）画进 dest
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            Blit(source, dest, null);
        }

        /// <summary>
        /// mat is ignored and pixels are copied as they are, while Unity draws through the
        /// material's shader.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            Color32[] src = source.CurrentPixels();
            int sw = source.width, sh = source.height;
            if (src == null || src.Length < sw * sh || sw == 0 || sh == 0)
            {
                return;
            }
            for (int y = 0; y < dest.height; y++)
            {
                int sy = y * sh / dest.height;
                for (int x = 0; x < dest.width; x++)
                {
                    dest.m_pixels[y * dest.width + x] = src[sy * sw + x * sw / dest.width];
                }
            }
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader, even for a name no shader has, where Unity returns null.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }
}
