// Stand-in for UnityEngine.Input and KeyCode: keys the host presses (the TV remote) and the pointer position.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        KeypadEnter = 271,
        JoystickButton0 = 330,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();

        /// <summary>
        /// 指针（手指/鼠标）的屏幕位置
        /// </summary>
        public static Vector3 mousePosition = Vector3.zero;

        /// <summary>
        /// 宿主按下一个键：下一帧里 GetKeyDown 为真，只这一帧
        /// </summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            s_pending.Add(key);
        }

        /// <summary>
        /// Only keys passed to SimulateKeyDown are ever down here, while Unity reports real
        /// keyboard and controller presses.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return s_down.Contains(key);
        }

        internal static void BeginFrame()
        {
            s_down.Clear();
            s_down.UnionWith(s_pending);
            s_pending.Clear();
        }

        internal static void EndFrame()
        {
            s_down.Clear();
        }

        internal static void Clear()
        {
            s_pending.Clear();
            s_down.Clear();
        }
    }
}
