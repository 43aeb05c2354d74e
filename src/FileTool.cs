/*
 * Thin wrappers over System.IO. WriteAllBytes replaces an existing file but does not create
 * missing folders, so CreateDirectory must run first for a new folder.
 */
using System.IO;

namespace dorronor
{
    /// <summary>
    /// 本地文件工具
    /// </summary>
    public class FileTool
    {
        /// <summary>
        /// 创建文件夹（已存在则不处理）
        /// </summary>
        public static void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// 创建文件，已有的文件被覆盖
        /// </summary>
        public static void CreatFile(string path, byte[] data)
        {
            File.WriteAllBytes(path, data);
        }
    }
}
