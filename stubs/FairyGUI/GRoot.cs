// Stand-in for FairyGUI.GRoot and the library's frame driver: the stage's root and the clock that moves transitions, tweens and scrolls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GRoot : GComponent
    {
        private static GRoot _inst;
        private bool _soundEnabled = true;

        public static GRoot inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = new GRoot();
                    _inst.name = "GRoot";
                    _inst.SetSize(Screen.width, Screen.height);
                }
                Ticker.Ensure();
                return _inst;
            }
        }

        /// <summary>
        /// Only sets a flag that nothing here reads, where FairyGUI turns UI sound playback back
        /// on.
        /// </summary>
        public void EnableSound()
        {
            _soundEnabled = true;
        }

        public void DisableSound()
        {
            _soundEnabled = false;
        }
    }

    /// <summary>
    /// 隐藏的 GameObject 上的脚本：每帧推进所有计时项（动效、缓动、滚动动画）。
    /// 计时项返回 true 表示结束。物体被销毁（换场景、引擎重置）时丢弃全部计时项，下次用到时重建。
    /// </summary>
    internal class Ticker : MonoBehaviour
    {
        private static Ticker _driver;
        private static readonly List<Func<bool>> _items = new List<Func<bool>>();

        internal static void Ensure()
        {
            if (_driver == null)
            {
                // This object is not kept across scene loads, so a scene change drops every
                // pending tick; FairyGUI's stage object survives loads.
                GameObject go = new GameObject("[FairyGUI]");
                _driver = go.AddComponent<Ticker>();
            }
        }

        internal static void Add(Func<bool> item)
        {
            Ensure();
            _items.Add(item);
        }

        void Update()
        {
            Func<bool>[] list = _items.ToArray();
            foreach (Func<bool> item in list)
            {
                // 回调抛出异常时该项也结束，不会每帧重复
                bool done = true;
                try
                {
                    done = item();
                }
                finally
                {
                    if (done)
                    {
                        _items.Remove(item);
                    }
                }
            }
        }

        void OnDestroy()
        {
            if (_driver == this)
            {
                _driver = null;
                _items.Clear();
            }
        }
    }
}
