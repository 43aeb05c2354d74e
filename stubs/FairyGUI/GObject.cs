// Stand-in for FairyGUI.GObject: the base of every UI object, with the touch hooks FindTopmost and SimulateClick.
using System;
using UnityEngine;

namespace FairyGUI
{
    public enum RelationType
    {
        Size
    }

    public class GObject
    {
        public string name = "";
        public object data;
        public GGroup group;
        /// <summary>
        /// 由包创建时的 "ui://包名/组件名"，列表的对象池按它归还
        /// </summary>
        public string resourceURL;

        public readonly EventListener onClick;
        public readonly EventListener onTouchBegin;
        public readonly EventListener onTouchEnd;
        public readonly EventListener onRollOver;
        public readonly EventListener onRollOut;

        internal GComponent _parent;
        private float _x, _y;
        private float _width = 100, _height = 100;
        private bool _visible = true;
        private bool _touchable = true;
        private bool _grayed;
        private int _sortingOrder;
        private bool _disposed;

        public float alpha = 1;
        public Vector2 scale = Vector2.one;

        public GObject()
        {
            onClick = new EventListener(this, "onClick");
            onTouchBegin = new EventListener(this, "onTouchBegin");
            onTouchEnd = new EventListener(this, "onTouchEnd");
            onRollOver = new EventListener(this, "onRollOver");
            onRollOut = new EventListener(this, "onRollOut");
        }

        public GComponent parent
        {
            get { return _parent; }
        }

        public float x
        {
            get { return _x; }
            set { SetXY(value, _y); }
        }

        public float y
        {
            get { return _y; }
            set { SetXY(_x, value); }
        }

        public Vector3 position
        {
            get { return new Vector3(_x, _y, 0); }
            set { SetXY(value.x, value.y); }
        }

        public void SetXY(float xv, float yv)
        {
            // Only stores the coordinates; FairyGUI's SetXY also moves the display object and
            // updates relations, gears and the parent's bounds.
            _x = xv;
            _y = yv;
        }

        public float width
        {
            get { return _width; }
            set { SetSize(value, _height); }
        }

        public float height
        {
            get { return _height; }
            set { SetSize(_width, value); }
        }

        public Vector2 size
        {
            get { return new Vector2(_width, _height); }
            set { SetSize(value.x, value.y); }
        }

        public virtual void SetSize(float wv, float hv)
        {
            // Only clamps at zero and stores; FairyGUI's SetSize also applies the min and max
            // sizes, resizes the display object and updates relations.
            _width = Math.Max(0, wv);
            _height = Math.Max(0, hv);
        }

        public float scaleX
        {
            get { return scale.x; }
            set { scale = new Vector2(value, scale.y); }
        }

        public void SetScale(float sx, float sy)
        {
            scale = new Vector2(sx, sy);
        }

        public bool visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public bool touchable
        {
            get { return _touchable; }
            set { _touchable = value; }
        }

        public bool grayed
        {
            get { return _grayed; }
            set { _grayed = value; }
        }

        /// <summary>
        /// enabled 为 false 时置灰且不可触摸
        /// </summary>
        public bool enabled
        {
            get { return !_grayed && _touchable; }
            set
            {
                _grayed = !value;
                _touchable = value;
            }
        }

        /// <summary>
        /// 大于 0 的排在父组件的其他子对象之上（改变子对象顺序）
        /// </summary>
        public int sortingOrder
        {
            get { return _sortingOrder; }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                if (_sortingOrder == value)
                {
                    return;
                }
                _sortingOrder = value;
                if (_parent != null)
                {
                    _parent.ChildSortingOrderChanged(this);
                }
            }
        }

        public virtual string text
        {
            get { return null; }
            set { }
        }

        public bool isDisposed
        {
            get { return _disposed; }
        }

        public virtual void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            if (_parent != null)
            {
                _parent.RemoveChild(this);
            }
        }

        /// <summary>
        /// 自身可见且所在组可见（不看父组件）
        /// </summary>
        internal bool internalVisible
        {
            get { return _visible && (group == null || group.internalVisible); }
        }

        public Vector2 LocalToGlobal(Vector2 pt)
        {
            // Sums offsets up to GRoot.inst and subtracts list scroll positions, ignoring scale
            // and pivot; FairyGUI's LocalToGlobal goes through the display tree and returns stage
            // coordinates, scaling included.
            GObject o = this;
            while (o != null && o != GRoot.inst)
            {
                pt.x += o._x;
                pt.y += o._y;
                GList list = o._parent as GList;
                if (list != null)
                {
                    pt.x -= list.scrollPane.posX;
                    pt.y -= list.scrollPane.posY;
                }
                o = o._parent;
            }
            return pt;
        }

        public Vector2 GlobalToLocal(Vector2 pt)
        {
            Vector2 origin = LocalToGlobal(Vector2.zero);
            return new Vector2(pt.x - origin.x, pt.y - origin.y);
        }

        public void AddRelation(GObject target, RelationType relationType)
        {
            // 目标尺寸变化时跟着变化：本替身里 GRoot 的尺寸固定，故只在建立时对齐一次
            if (relationType == RelationType.Size && target == GRoot.inst)
            {
                SetSize(target.width, target.height);
            }
        }

        public GTweener TweenMoveX(float endValue, float duration)
        {
            GObject target = this;
            return GTween.To(_x, endValue, duration, this, v => target.x = v);
        }

        public GComponent asCom
        {
            get { return this as GComponent; }
        }

        public GButton asButton
        {
            get { return this as GButton; }
        }

        public GTextField asTextField
        {
            get { return this as GTextField; }
        }

        public GTextInput asTextInput
        {
            get { return this as GTextInput; }
        }

        public GLoader asLoader
        {
            get { return this as GLoader; }
        }

        public GList asList
        {
            get { return this as GList; }
        }

        public GImage asImage
        {
            get { return this as GImage; }
        }

        public GGroup asGroup
        {
            get { return this as GGroup; }
        }

        public GProgressBar asProgress
        {
            get { return this as GProgressBar; }
        }

        // ---- 触摸屏（宿主调用） ----

        /// <summary>
        /// GRoot.inst 下该名字的最上层的可见、可触摸对象；没有则返回 null
        /// </summary>
        public static GObject FindTopmost(string name)
        {
            GRoot root = GRoot.inst;
            if (!root.internalVisible || !root.touchable)
            {
                return null;
            }
            GObject found = null;
            FindIn(root, name, ref found);
            return found;
        }

        // 按绘制顺序遍历（后画的在上面），只进入可见、可触摸的分支
        private static void FindIn(GComponent com, string name, ref GObject found)
        {
            for (int i = 0; i < com._children.Count; i++)
            {
                GObject child = com._children[i];
                if (!child.internalVisible || !child.touchable || child is GGroup)
                {
                    continue;
                }
                if (child.name == name)
                {
                    found = child;
                }
                GComponent sub = child as GComponent;
                if (sub != null)
                {
                    FindIn(sub, name, ref found);
                }
            }
        }

        /// <summary>
        /// 手指点一下：onTouchBegin、onTouchEnd、onClick 依次从本对象向父组件冒泡；
        /// 经过的单选/多选按钮切换 selected
        /// </summary>
        public void SimulateClick()
        {
            Vector2 pt = LocalToGlobal(new Vector2(_width / 2, _height / 2));
            Bubble(o => o.onTouchBegin, pt, false);
            Bubble(o => o.onTouchEnd, pt, false);
            Bubble(o => o.onClick, pt, true);
        }

        private void Bubble(Func<GObject, EventListener> listener, Vector2 pt, bool isClick)
        {
            EventContext context = new EventContext();
            context.initiator = this;
            context.inputEvent.x = pt.x;
            context.inputEvent.y = pt.y;
            GObject o = this;
            while (o != null && !o._disposed)
            {
                GComponent next = o._parent;
                if (isClick && o is GButton)
                {
                    ((GButton)o).OnTap();
                }
                listener(o).Invoke(context);
                o = next;
            }
        }
    }
}
