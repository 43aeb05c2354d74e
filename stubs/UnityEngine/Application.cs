// Stand-in for UnityEngine.Application, Debug, Screen, SleepTimeout and the platform enums, read from the settings.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
    }

    public enum UserAuthorization
    {
        WebCam = 1,
        Microphone = 2,
    }

    public static class Application
    {
        /// <summary>
        /// 平台：环境变量 UNITY_PLATFORM（RuntimePlatform 成员名），默认 Android
        /// </summary>
        public static RuntimePlatform platform
        {
            // Unity reports the platform the player actually runs on, but this stub reads
            // UNITY_PLATFORM and falls back to Android, so an unset or unknown name sends the game
            // down its Android paths.
            get
            {
                string s = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                RuntimePlatform p;
                if (!string.IsNullOrEmpty(s) && Enum.TryParse(s, true, out p))
                {
                    return p;
                }
                return RuntimePlatform.Android;
            }
        }

        /// <summary>
        /// 环境变量 UNITY_DATA，默认系统临时目录下的一个文件夹
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string s = Environment.GetEnvironmentVariable("UNITY_DATA");
                if (string.IsNullOrEmpty(s))
                {
                    s = Path.Combine(Path.GetTempPath(), "dorronor-data");
                }
                Directory.CreateDirectory(s);
                return s;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(ProjectRoot, "StreamingAssets"); }
        }

        /// <summary>
        /// 仓库根目录：环境变量 PROJECT_ROOT，否则从当前目录、程序目录往上找同时有 Resources/ 与 src/ 的文件夹
        /// </summary>
        internal static string ProjectRoot
        {
            get
            {
                string s = Environment.GetEnvironmentVariable("PROJECT_ROOT");
                if (!string.IsNullOrEmpty(s))
                {
                    return s;
                }
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && Directory.Exists(Path.Combine(d.FullName, "src")))
                        {
                            return d.FullName;
                        }
                    }
                }
                return Directory.GetCurrentDirectory();
            }
        }

        /// <summary>
        /// 权限申请：像一台点了“允许”的手机，记下日志并立即授权
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            Debug.Log("[Application] RequestUserAuthorization " + mode + ": granted");
            return AsyncOperation.Done();
        }

        public static bool HasUserAuthorization(UserAuthorization mode)
        {
            // This is always true here, while Unity answers whether the user actually granted the
            // camera or microphone.
            return true;
        }

        public static void Quit()
        {
            // Unity closes the player here, but this stub only logs and sets quitRequested, and
            // the game keeps running.
            Debug.Log("[Application] Quit");
            quitRequested = true;
        }

        /// <summary>
        /// 游戏调用过 Quit（宿主可据此退出）
        /// </summary>
        public static bool quitRequested;
    }

    public static class Debug
    {
        private static bool Enabled
        {
            get { return Environment.GetEnvironmentVariable("UNITY_LOG") == "1"; }
        }

        public static void Log(object message)
        {
            if (Enabled)
            {
                Console.Error.WriteLine(message);
            }
        }

        public static void LogWarning(object message)
        {
            if (Enabled)
            {
                Console.Error.WriteLine("Warning: " + message);
            }
        }

        public static void LogError(object message)
        {
            if (Enabled)
            {
                Console.Error.WriteLine("Error: " + message);
            }
        }

        public static void LogException(Exception exception)
        {
            if (Enabled)
            {
                Console.Error.WriteLine("Exception: " + exception);
            }
        }
    }

    public static class Screen
    {
        public static int width
        {
            // The size is fixed at 1920 by 1080, where Unity reports the real screen or window
            // size.
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }

        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }
}
