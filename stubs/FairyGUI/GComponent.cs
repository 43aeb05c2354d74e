// Stand-in for FairyGUI.GComponent, Controller and Transition: the object tree, its pages and its timed animations.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GComponent : GObject
    {
        internal readonly List<GObject> _children = new List<GObject>();
        internal readonly List<Controller> _controllers = new List<Controller>();
        internal readonly List<Transition> _transitions = new List<Transition>();

        public int numChildren
        {
            get { return _children.Count; }
        }

        /// <summary>
        /// Always null in this stub, and only GList overrides it; in FairyGUI any component whose
        /// overflow is set to scroll also has a ScrollPane.
        /// </summary>
        public virtual ScrollPane scrollPane
        {
            get { return null; }
        }

        public GObject AddChild(GObject child)
        {
            return AddChildAt(child, _children.Count);
        }

        public GObject AddChildAt(GObject child, int index)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }
            if (child._parent == this)
            {
                _children.Remove(child);
            }
            else if (child._parent != null)
            {
                child._parent.RemoveChild(child);
            }
            child._parent = this;
            Insert(child, index);
            OnChildrenChanged();
            return child;
        }

        // sortingOrder 为 0 的排在前面（按加入位置），其余按 sortingOrder 升序排在最后
        private void Insert(GObject child, int index)
        {
            int firstSorted = _children.FindIndex(c => c.sortingOrder > 0);
            if (firstSorted < 0)
            {
                firstSorted = _children.Count;
            }
            if (child.sortingOrder == 0)
            {
                // An out-of-range index is clamped here, whereas FairyGUI's AddChildAt throws for
                // an index below zero or above numChildren.
                index = Math.Max(0, Math.Min(index, firstSorted));
            }
            else
            {
                index = firstSorted;
                while (index < _children.Count && _children[index].sortingOrder <= child.sortingOrder)
                {
                    index++;
                }
            }
            _children.Insert(index, child);
        }

        internal void ChildSortingOrderChanged(GObject child)
        {
            _children.Remove(child);
            Insert(child, _children.Count);
        }

        public GObject RemoveChild(GObject child)
        {
            return RemoveChild(child, false);
        }

        public GObject RemoveChild(GObject child, bool dispose)
        {
            int index = _children.IndexOf(child);
            if (index >= 0)
            {
                RemoveChildAt(index, dispose);
            }
            return child;
        }

        public GObject RemoveChildAt(int index, bool dispose)
        {
            GObject child = _children[index];
            _children.RemoveAt(index);
            child._parent = null;
            if (dispose)
            {
                child.Dispose();
            }
            OnChildrenChanged();
            return child;
        }

        /// <summary>
        /// 移除 beginIndex 到 endIndex（含；超出时到最后一个）的子对象
        /// </summary>
        public void RemoveChildren(int beginIndex, int endIndex, bool dispose)
        {
            if (endIndex < 0 || endIndex >= _children.Count)
            {
                endIndex = _children.Count - 1;
            }
            for (int i = beginIndex; i <= endIndex; i++)
            {
                RemoveChildAt(beginIndex, dispose);
            }
        }

        public GObject GetChild(string name)
        {
            foreach (GObject child in _children)
            {
                if (child.name == name)
                {
                    return child;
                }
            }
            return null;
        }

        public GObject GetChildAt(int index)
        {
            return _children[index];
        }

        public Controller GetController(string name)
        {
            return _controllers.Find(c => c.name == name);
        }

        public Transition GetTransition(string name)
        {
            return _transitions.Find(t => t.name == name);
        }

        internal virtual void OnChildrenChanged()
        {
        }

        public override void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            foreach (Transition t in _transitions)
            {
                t.Stop();
            }
            base.Dispose();
            GObject[] list = _children.ToArray();
            foreach (GObject child in list)
            {
                child._parent = null;
                child.Dispose();
            }
            _children.Clear();
        }
    }

    /// <summary>
    /// 控制器：若干页，当前页 selectedIndex
    /// </summary>
    public class Controller
    {
        public string name;
        public GComponent parent;
        internal readonly List<string> pageNames = new List<string>();
        private int _selectedIndex;

        public int selectedIndex
        {
            get { return _selectedIndex; }
            set { SetSelectedIndex(value); }
        }

        public void SetSelectedIndex(int value)
        {
            if (value < -1 || value >= pageNames.Count)
            {
                throw new ArgumentOutOfRangeException("value", "controller '" + name + "' has " + pageNames.Count + " pages, index " + value);
            }
            // Only stores the index; FairyGUI's Controller also fires onChanged and updates the
            // objects whose gears follow its pages, and none of that happens here.
            _selectedIndex = value;
        }
    }

    public delegate void PlayCompleteCallback();

    /// <summary>
    /// 动效：Play 后经过 duration 秒（游戏时钟）结束并回调
    /// </summary>
    public class Transition
    {
        public string name;
        public GComponent owner;
        public float duration;
        private PlayCompleteCallback _onComplete;
        private bool _playing;
        private float _endTime;
        private int _playId;

        public bool playing
        {
            get { return _playing; }
        }

        public void Play()
        {
            Play(null);
        }

        public void Play(PlayCompleteCallback onComplete)
        {
            Start(onComplete);
        }

        public void PlayReverse()
        {
            // Identical to Play in this stub because nothing is animated; FairyGUI runs the
            // timeline backwards.
            Start(null);
        }

        public void PlayReverse(PlayCompleteCallback onComplete)
        {
            Start(onComplete);
        }

        // 再次播放时从头开始，之前的回调不再调用
        private void Start(PlayCompleteCallback onComplete)
        {
            // Changes no property of any object and only waits duration seconds of Time.time
            // before calling back, whereas FairyGUI animates the owner's children along the
            // transition's timeline.
            _playId++;
            int id = _playId;
            _playing = true;
            _onComplete = onComplete;
            _endTime = Time.time + duration;
            Ticker.Add(() =>
            {
                if (!_playing || id != _playId)
                {
                    return true;
                }
                if (owner != null && owner.isDisposed)
                {
                    _playing = false;
                    return true;
                }
                if (Time.time + 0.0001f < _endTime)
                {
                    return false;
                }
                _playing = false;
                PlayCompleteCallback cb = _onComplete;
                _onComplete = null;
                if (cb != null)
                {
                    cb();
                }
                return true;
            });
        }

        /// <summary>
        /// 停止，不调用完成回调
        /// </summary>
        public void Stop()
        {
            _playing = false;
            _onComplete = null;
        }
    }
}
