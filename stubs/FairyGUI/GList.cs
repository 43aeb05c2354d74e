// Stand-in for FairyGUI.GList and ScrollPane: item pool, layout, virtual and looping lists, scrolling on the game clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public delegate void ListItemRenderer(int index, GObject item);

    public enum ListLayoutType
    {
        SingleColumn,
        SingleRow,
        FlowHorizontal,
        FlowVertical
    }

    public class GList : GComponent
    {
        /// <summary>
        /// 默认列表项 "ui://包名/组件名"
        /// </summary>
        public string defaultItem;
        public ListItemRenderer itemRenderer;
        public ListLayoutType layout = ListLayoutType.SingleColumn;
        private int _columnGap;
        private int _lineGap;
        private readonly ScrollPane _scrollPane;
        private readonly Dictionary<string, Stack<GObject>> _pool = new Dictionary<string, Stack<GObject>>();

        // 虚拟列表：只有视口里的项有对象；_childItems[i] 是第 i 个子对象对应的项序号（循环时含副本）
        private bool _virtual;
        private bool _loop;
        private int _numItems;
        private Vector2 _itemSize;
        private readonly List<int> _childItems = new List<int>();
        private bool _inVirtualUpdate;

        public GList()
        {
            // Every list here gets a ScrollPane; in FairyGUI a list has one only when its overflow
            // is set to scroll.
            _scrollPane = new ScrollPane(this);
        }

        public override ScrollPane scrollPane
        {
            get { return _scrollPane; }
        }

        public int columnGap
        {
            get { return _columnGap; }
            set
            {
                _columnGap = value;
                Refresh(true);
            }
        }

        public int lineGap
        {
            get { return _lineGap; }
            set
            {
                _lineGap = value;
                Refresh(true);
            }
        }

        public float viewWidth
        {
            // The full width here; FairyGUI's viewWidth leaves out the margins, and takes the
            // scroll pane's view width when there is one.
            get { return width; }
        }

        public float viewHeight
        {
            get { return height; }
        }

        internal bool horizontal
        {
            get { return layout == ListLayoutType.SingleRow || layout == ListLayoutType.FlowVertical; }
        }

        // ---- 对象池 ----

        public GObject AddItemFromPool()
        {
            return AddChild(GetFromPool(null));
        }

        public GObject AddItemFromPool(string url)
        {
            return AddChild(GetFromPool(url));
        }

        private GObject GetFromPool(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                url = defaultItem;
            }
            if (string.IsNullOrEmpty(url))
            {
                throw new InvalidOperationException("FairyGUI: list '" + name + "' has no default item (item= in the view)");
            }
            Stack<GObject> stack;
            if (_pool.TryGetValue(url, out stack) && stack.Count > 0)
            {
                GObject obj = stack.Pop();
                obj.visible = true;
                return obj;
            }
            return UIPackage.CreateObjectFromURL(url);
        }

        private void ReturnToPool(GObject obj)
        {
            string url = obj.resourceURL ?? "";
            Stack<GObject> stack;
            if (!_pool.TryGetValue(url, out stack))
            {
                stack = new Stack<GObject>();
                _pool[url] = stack;
            }
            stack.Push(obj);
        }

        private void RemoveChildToPool(GObject child)
        {
            RemoveChild(child);
            ReturnToPool(child);
        }

        public void RemoveChildrenToPool()
        {
            while (numChildren > 0)
            {
                RemoveChildToPool(GetChildAt(0));
            }
        }

        // ---- 项数与虚拟列表 ----

        public int numItems
        {
            get { return _virtual ? _numItems : numChildren; }
            set
            {
                if (_virtual)
                {
                    _numItems = Math.Max(0, value);
                    if (_loop)
                    {
                        // 循环列表从中间那份开始
                        float copy = CopyLength();
                        _scrollPane.SetPosRaw(horizontal ? copy : 0, horizontal ? 0 : copy);
                    }
                    Refresh(true);
                    return;
                }
                while (numChildren > value)
                {
                    RemoveChildToPool(GetChildAt(numChildren - 1));
                }
                while (numChildren < value)
                {
                    AddItemFromPool();
                }
                if (itemRenderer != null)
                {
                    for (int i = 0; i < value; i++)
                    {
                        itemRenderer(i, GetChildAt(i));
                    }
                }
            }
        }

        public void SetVirtualAndLoop()
        {
            SetVirtual(true);
        }

        private void SetVirtual(bool loop)
        {
            // No checks here, whereas FairyGUI throws when a virtual list cannot scroll and when a
            // looping list uses FlowHorizontal or FlowVertical layout.
            if (_virtual)
            {
                return;
            }
            RemoveChildrenToPool();
            _virtual = true;
            _loop = loop;
            // 项的尺寸取自一个默认项
            GObject sample = GetFromPool(null);
            _itemSize = new Vector2(sample.width, sample.height);
            ReturnToPool(sample);
        }

        public void RefreshVirtualList()
        {
            Refresh(true);
        }

        // 副本数（循环列表 3 份）
        private int TotalItems()
        {
            return _loop ? _numItems * 3 : _numItems;
        }

        // 每行（或每列）的项数
        private int PerLine()
        {
            if (layout == ListLayoutType.FlowHorizontal)
            {
                return Math.Max(1, (int)((viewWidth + _columnGap) / (_itemSize.x + _columnGap)));
            }
            if (layout == ListLayoutType.FlowVertical)
            {
                return Math.Max(1, (int)((viewHeight + _lineGap) / (_itemSize.y + _lineGap)));
            }
            return 1;
        }

        private float Step()
        {
            return horizontal ? _itemSize.x + _columnGap : _itemSize.y + _lineGap;
        }

        // 循环列表一份的长度
        private float CopyLength()
        {
            int lines = (_numItems + PerLine() - 1) / PerLine();
            return lines * Step();
        }

        private Rect VirtualItemRect(int index)
        {
            int per = PerLine();
            int line = index / per;
            int col = index % per;
            if (horizontal)
            {
                return new Rect(line * (_itemSize.x + _columnGap), col * (_itemSize.y + _lineGap), _itemSize.x, _itemSize.y);
            }
            return new Rect(col * (_itemSize.x + _columnGap), line * (_itemSize.y + _lineGap), _itemSize.x, _itemSize.y);
        }

        /// <summary>
        /// 子对象变化后重新排列；虚拟列表按滚动位置换出视口里的项
        /// </summary>
        internal void Refresh(bool force)
        {
            if (!_virtual)
            {
                Layout();
                return;
            }
            if (_inVirtualUpdate)
            {
                return;
            }
            _inVirtualUpdate = true;
            try
            {
                UpdateVirtual(force);
            }
            finally
            {
                _inVirtualUpdate = false;
            }
        }

        private void UpdateVirtual(bool force)
        {
            while (_childItems.Count > numChildren)
            {
                _childItems.RemoveAt(_childItems.Count - 1);
            }
            while (_childItems.Count < numChildren)
            {
                _childItems.Add(-1);
            }
            List<int> needed = new List<int>();
            Rect view = new Rect(_scrollPane.posX, _scrollPane.posY, viewWidth, viewHeight);
            int total = TotalItems();
            for (int i = 0; i < total; i++)
            {
                Rect r = VirtualItemRect(i);
                if (r.xMax > view.xMin && r.xMin < view.xMax && r.yMax > view.yMin && r.yMin < view.yMax)
                {
                    needed.Add(i);
                }
            }
            while (numChildren > needed.Count)
            {
                RemoveChildToPool(GetChildAt(numChildren - 1));
                _childItems.RemoveAt(_childItems.Count - 1);
            }
            while (numChildren < needed.Count)
            {
                AddChild(GetFromPool(null));
                _childItems.Add(-1);
            }
            for (int k = 0; k < needed.Count; k++)
            {
                GObject child = GetChildAt(k);
                Rect r = VirtualItemRect(needed[k]);
                child.SetXY(r.x, r.y);
                if (force || _childItems[k] != needed[k])
                {
                    _childItems[k] = needed[k];
                    if (itemRenderer != null)
                    {
                        itemRenderer(needed[k] % _numItems, child);
                    }
                }
            }
        }

        // 普通列表：按布局排子对象
        private void Layout()
        {
            float cx = 0, cy = 0, lineSize = 0;
            foreach (GObject child in _children)
            {
                switch (layout)
                {
                    case ListLayoutType.SingleColumn:
                        child.SetXY(0, cy);
                        cy += child.height + _lineGap;
                        break;
                    case ListLayoutType.SingleRow:
                        child.SetXY(cx, 0);
                        cx += child.width + _columnGap;
                        break;
                    case ListLayoutType.FlowHorizontal:
                        if (cx > 0 && cx + child.width > viewWidth)
                        {
                            cx = 0;
                            cy += lineSize + _lineGap;
                            lineSize = 0;
                        }
                        child.SetXY(cx, cy);
                        cx += child.width + _columnGap;
                        lineSize = Math.Max(lineSize, child.height);
                        break;
                    case ListLayoutType.FlowVertical:
                        if (cy > 0 && cy + child.height > viewHeight)
                        {
                            cy = 0;
                            cx += lineSize + _columnGap;
                            lineSize = 0;
                        }
                        child.SetXY(cx, cy);
                        cy += child.height + _lineGap;
                        lineSize = Math.Max(lineSize, child.width);
                        break;
                }
            }
        }

        internal override void OnChildrenChanged()
        {
            if (!_virtual)
            {
                Layout();
            }
        }

        /// <summary>
        /// 内容尺寸（滚动范围）
        /// </summary>
        internal Vector2 ContentSize()
        {
            if (_virtual)
            {
                int total = TotalItems();
                if (total == 0)
                {
                    return Vector2.zero;
                }
                Rect last = VirtualItemRect(total - 1);
                Rect first = VirtualItemRect(0);
                return horizontal ? new Vector2(last.xMax, first.height) : new Vector2(first.width, last.yMax);
            }
            Layout();
            float w = 0, h = 0;
            foreach (GObject child in _children)
            {
                w = Math.Max(w, child.x + child.width);
                h = Math.Max(h, child.y + child.height);
            }
            return new Vector2(w, h);
        }

        // 循环列表滚到一份之外时跳回中间那份（看上去不动）
        internal bool WrapLoop(ref float pos)
        {
            if (!_loop || _numItems == 0)
            {
                return false;
            }
            float copy = CopyLength();
            float view = horizontal ? viewWidth : viewHeight;
            if (copy < view)
            {
                return false;
            }
            bool wrapped = false;
            while (pos < copy * 0.5f)
            {
                pos += copy;
                wrapped = true;
            }
            while (pos >= copy * 1.5f)
            {
                pos -= copy;
                wrapped = true;
            }
            return wrapped;
        }

        // ---- 滚动 ----

        public void ScrollToView(int index)
        {
            ScrollToView(index, false, false);
        }

        public void ScrollToView(int index, bool ani)
        {
            ScrollToView(index, ani, false);
        }

        /// <summary>
        /// 滚到第 index 项可见（虚拟列表是项序号，普通列表是子对象序号）；setFirst 时让它排在最前
        /// </summary>
        public void ScrollToView(int index, bool ani, bool setFirst)
        {
            Rect r;
            if (_virtual)
            {
                if (_numItems == 0)
                {
                    return;
                }
                if (_loop)
                {
                    index = ((index % _numItems) + _numItems) % _numItems;
                    float cur = horizontal ? _scrollPane.posX : _scrollPane.posY;
                    int best = index;
                    for (int k = 1; k < 3; k++)
                    {
                        Rect a = VirtualItemRect(index + k * _numItems);
                        Rect b = VirtualItemRect(best);
                        float da = Math.Abs((horizontal ? a.x : a.y) - cur);
                        float db = Math.Abs((horizontal ? b.x : b.y) - cur);
                        if (da < db)
                        {
                            best = index + k * _numItems;
                        }
                    }
                    index = best;
                }
                else if (index < 0 || index >= _numItems)
                {
                    throw new ArgumentOutOfRangeException("index", "list '" + name + "' has " + _numItems + " items, index " + index);
                }
                r = VirtualItemRect(index);
            }
            else
            {
                Layout();
                GObject child = GetChildAt(index);
                r = new Rect(child.x, child.y, child.width, child.height);
            }
            _scrollPane.ScrollToRect(r, ani, setFirst);
        }

        /// <summary>
        /// 第一个（部分）在视口里的子对象的序号
        /// </summary>
        public int GetFirstChildInView()
        {
            if (!_virtual)
            {
                Layout();
            }
            Rect view = new Rect(_scrollPane.posX, _scrollPane.posY, viewWidth, viewHeight);
            for (int i = 0; i < _children.Count; i++)
            {
                GObject c = _children[i];
                if (c.x + c.width > view.xMin && c.x < view.xMax && c.y + c.height > view.yMin && c.y < view.yMax)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// 列表的滚动：位置 posX/posY，带动画时按游戏时钟滚动 0.3 秒，过程中触发 onScroll，结束触发 onScrollEnd
    /// </summary>
    public class ScrollPane
    {
        private const float TweenTime = 0.3f;
        private readonly GList _owner;
        private float _posX, _posY;
        private int _tweenId;
        public bool touchEffect = true;
        public readonly EventListener onScroll;
        public readonly EventListener onScrollEnd;

        internal ScrollPane(GList owner)
        {
            _owner = owner;
            onScroll = new EventListener(this, "onScroll");
            onScrollEnd = new EventListener(this, "onScrollEnd");
        }

        public float posX
        {
            get { return _posX; }
            set { SetPosX(value, false); }
        }

        public float posY
        {
            get { return _posY; }
            set { SetPosY(value, false); }
        }

        private float viewWidth
        {
            get { return _owner.viewWidth; }
        }

        private float viewHeight
        {
            get { return _owner.viewHeight; }
        }

        public int currentPageX
        {
            get { return viewWidth > 0 ? Mathf.FloorToInt(_posX / viewWidth + 0.5f) : 0; }
        }

        private void SetPosX(float value, bool ani)
        {
            MoveTo(value, _posY, ani);
        }

        private void SetPosY(float value, bool ani)
        {
            MoveTo(_posX, value, ani);
        }

        // 一次滚动一项（项的尺寸加间距）
        private float ScrollStep()
        {
            GObject first = _owner.numChildren > 0 ? _owner.GetChildAt(0) : null;
            if (first == null)
            {
                return 0;
            }
            return _owner.horizontal ? first.width + _owner.columnGap : first.height + _owner.lineGap;
        }

        public void ScrollLeft()
        {
            SetPosX(_posX - ScrollStep(), false);
        }

        public void ScrollRight()
        {
            SetPosX(_posX + ScrollStep(), false);
        }

        public void ScrollUp()
        {
            SetPosY(_posY - ScrollStep(), false);
        }

        public void ScrollDown()
        {
            SetPosY(_posY + ScrollStep(), false);
        }

        /// <summary>
        /// 手指在列表上横扫后松手：内容滚过一屏（向左扫看后面的项），像拖动一样带动画
        /// </summary>
        public void SimulateSwipe(bool left)
        {
            MoveTo(_posX + (left ? viewWidth : -viewWidth), _posY, true);
        }

        /// <summary>
        /// 没有手指在拖动，无事可做
        /// </summary>
        public void CancelDragging()
        {
        }

        internal void ScrollToRect(Rect r, bool ani, bool setFirst)
        {
            float tx = _posX, ty = _posY;
            if (_owner.horizontal)
            {
                tx = Fit(r.x, r.width, _posX, viewWidth, setFirst);
            }
            else
            {
                ty = Fit(r.y, r.height, _posY, viewHeight, setFirst);
            }
            MoveTo(tx, ty, ani);
        }

        private static float Fit(float start, float size, float pos, float view, bool setFirst)
        {
            if (setFirst)
            {
                return start;
            }
            if (start >= pos && start + size <= pos + view)
            {
                return pos;
            }
            if (start < pos || size > view)
            {
                return start;
            }
            return start + size - view;
        }

        // 位置限制在内容范围内
        private void Clamp(ref float x, ref float y)
        {
            Vector2 content = _owner.ContentSize();
            x = Math.Max(0, Math.Min(x, content.x - viewWidth));
            y = Math.Max(0, Math.Min(y, content.y - viewHeight));
        }

        internal void SetPosRaw(float x, float y)
        {
            _posX = x;
            _posY = y;
        }

        private void MoveTo(float x, float y, bool ani)
        {
            _tweenId++;
            Clamp(ref x, ref y);
            if (!ani)
            {
                if (x == _posX && y == _posY)
                {
                    return;
                }
                Apply(x, y);
                Wrap();
                onScroll.Call();
                return;
            }
            if (x == _posX && y == _posY)
            {
                return;
            }
            int id = _tweenId;
            float fromX = _posX, fromY = _posY, start = Time.time;
            Ticker.Add(() =>
            {
                if (id != _tweenId || _owner.isDisposed)
                {
                    return true;
                }
                float t = Math.Min(1, (Time.time - start) / TweenTime);
                float k = 1 - (1 - t) * (1 - t);
                Apply(fromX + (x - fromX) * k, fromY + (y - fromY) * k);
                onScroll.Call();
                if (t < 1)
                {
                    return false;
                }
                Wrap();
                onScrollEnd.Call();
                return true;
            });
        }

        private void Apply(float x, float y)
        {
            _posX = x;
            _posY = y;
            _owner.Refresh(false);
        }

        private void Wrap()
        {
            float pos = _owner.horizontal ? _posX : _posY;
            if (_owner.WrapLoop(ref pos))
            {
                Apply(_owner.horizontal ? pos : _posX, _owner.horizontal ? _posY : pos);
            }
        }
    }
}
