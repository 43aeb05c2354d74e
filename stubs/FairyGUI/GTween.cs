// Stand-in for FairyGUI's GTween/GTweener: value tweens on the game clock.
using System;
using UnityEngine;

namespace FairyGUI
{
    /// <summary>
    /// Only two curves exist here, while FairyGUI's EaseType offers many more, such as sine, cubic,
    /// elastic and bounce.
    /// </summary>
    public enum EaseType
    {
        Linear,
        QuadOut
    }

    public delegate void GTweenCallback();

    public static class GTween
    {
        /// <summary>
        /// 从 start 到 end 用 duration 秒；target 被销毁时缓动停止
        /// </summary>
        internal static GTweener To(float start, float end, float duration, GObject target, Action<float> setter)
        {
            GTweener tweener = new GTweener(start, end, duration, target, setter);
            Ticker.Add(tweener.Tick);
            return tweener;
        }
    }

    public class GTweener
    {
        private readonly float _start, _end, _duration;
        private readonly GObject _target;
        private readonly Action<float> _setter;
        private readonly float _startTime;
        private float _delay;
        private EaseType _ease = EaseType.QuadOut;
        private GTweenCallback _onComplete;

        internal GTweener(float start, float end, float duration, GObject target, Action<float> setter)
        {
            _start = start;
            _end = end;
            _duration = duration;
            _target = target;
            _setter = setter;
            _startTime = Time.time;
        }

        public GTweener SetEase(EaseType ease)
        {
            _ease = ease;
            return this;
        }

        public GTweener SetDelay(float delay)
        {
            _delay = delay;
            return this;
        }

        public GTweener OnComplete(GTweenCallback callback)
        {
            _onComplete = callback;
            return this;
        }

        internal bool Tick()
        {
            if ((_target != null && _target.isDisposed))
            {
                return true;
            }
            float elapsed = Time.time - _startTime - _delay;
            if (elapsed < 0)
            {
                return false;
            }
            float t = _duration <= 0 ? 1 : Math.Min(1, elapsed / _duration);
            float k = _ease == EaseType.Linear ? t : 1 - (1 - t) * (1 - t);
            _setter(_start + (_end - _start) * k);
            if (t < 1)
            {
                return false;
            }
            if (_onComplete != null)
            {
                _onComplete();
            }
            return true;
        }
    }
}
