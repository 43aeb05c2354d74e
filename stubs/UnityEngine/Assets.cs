// Stand-in for Unity's assets: Resources.Load from the project's Resources folder, TextAsset, Font, AssetBundle.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] data)
        {
            bytes = data;
        }

        public byte[] bytes { get; private set; }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }
    }

    public sealed class Font : Object
    {
        internal string path;
    }

    /// <summary>
    /// 资源包：这里装的是下载到的文件本身（FairyGUI 的视图 XML），text 是它的文字
    /// </summary>
    public sealed class AssetBundle : Object
    {
        internal AssetBundle(byte[] data, string name)
        {
            bytes = data ?? new byte[0];
            this.name = name;
        }

        public byte[] bytes { get; private set; }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // The argument is ignored and only this bundle is marked destroyed; in Unity, true
            // also destroys the objects loaded from it.
            m_destroyed = true;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// 读 &lt;PROJECT_ROOT&gt;/Resources/&lt;path&gt;.*（扩展名按类型）；没有就返回 null
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            Type t = typeof(T);
            string[] exts;
            if (t == typeof(TextAsset))
            {
                exts = new[] { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
            }
            else if (t == typeof(Texture2D) || t == typeof(Sprite) || t == typeof(Texture))
            {
                exts = new[] { ".png", ".jpg", ".jpeg" };
            }
            else if (t == typeof(AudioClip))
            {
                exts = new[] { ".mp3", ".wav" };
            }
            else if (t == typeof(Font))
            {
                exts = new[] { ".ttf", ".otf" };
            }
            else
            {
                // Unity can load any asset type from Resources, but this stub returns null for
                // every type except text, textures, sprites, audio clips and fonts.
                return null;
            }
            string baseName = Path.Combine(Application.ProjectRoot, "Resources", path);
            foreach (string ext in exts)
            {
                string file = baseName + ext;
                if (!File.Exists(file))
                {
                    continue;
                }
                string name = Path.GetFileNameWithoutExtension(file);
                byte[] data = File.ReadAllBytes(file);
                Object result;
                if (t == typeof(TextAsset))
                {
                    result = new TextAsset(data);
                }
                else if (t == typeof(AudioClip))
                {
                    result = AudioClip.FromBytes(data, name);
                }
                else if (t == typeof(Font))
                {
                    result = new Font { path = file };
                }
                else
                {
                    Texture2D tex = ImageCodec.Decode(data);
                    result = t == typeof(Sprite) && tex != null ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
                }
                if (result != null)
                {
                    result.name = name;
                }
                return (T)result;
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // This frees nothing, unlike Unity, which unloads assets that are no longer
            // referenced.
            return AsyncOperation.Done();
        }
    }
}
