// Stand-in for FairyGUI's events: EventListener (Add/Set/Remove/Call/Clear), EventContext and InputEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    /// <summary>
    /// 触摸/按键的输入信息
    /// </summary>
    public class InputEvent
    {
        public float x;
        public float y;

        public Vector2 position
        {
            get { return new Vector2(x, y); }
        }
    }

    public class EventContext
    {
        public object sender;
        public object initiator;
        public string type;
        public object data;
        public InputEvent inputEvent = new InputEvent();
    }

    /// <summary>
    /// 一个事件的回调表；回调可带或不带 EventContext
    /// </summary>
    public class EventListener
    {
        private readonly object owner;
        private readonly string type;
        private readonly List<Delegate> callbacks = new List<Delegate>();

        public EventListener(object owner, string type)
        {
            this.owner = owner;
            this.type = type;
        }

        public bool isEmpty
        {
            get { return callbacks.Count == 0; }
        }

        /// <summary>同一回调再次 Add 不会重复登记（只调用一次）</summary>
        public void Add(EventCallback0 callback)
        {
            callbacks.Remove(callback);
            callbacks.Add(callback);
        }

        public void Add(EventCallback1 callback)
        {
            callbacks.Remove(callback);
            callbacks.Add(callback);
        }

        public void Remove(EventCallback0 callback)
        {
            callbacks.Remove(callback);
        }

        public void Remove(EventCallback1 callback)
        {
            callbacks.Remove(callback);
        }

        public void Set(EventCallback0 callback)
        {
            callbacks.Clear();
            callbacks.Add(callback);
        }

        public void Set(EventCallback1 callback)
        {
            callbacks.Clear();
            callbacks.Add(callback);
        }

        public void Clear()
        {
            callbacks.Clear();
        }

        public void Call()
        {
            Call(null);
        }

        /// <summary>
        /// Unlike FairyGUI, whose Call dispatches through the owner and returns whether the default
        /// was prevented, this stub returns nothing and runs the callbacks itself, both kinds in
        /// one list in the order they were added.
        /// </summary>
        public void Call(object data)
        {
            EventContext context = new EventContext();
            context.initiator = owner;
            context.data = data;
            Invoke(context);
        }

        /// <summary>
        /// 以给定的上下文调用全部回调（sender 设为本监听的所有者）
        /// </summary>
        internal void Invoke(EventContext context)
        {
            context.sender = owner;
            context.type = type;
            Delegate[] list = callbacks.ToArray();
            foreach (Delegate d in list)
            {
                EventCallback1 cb1 = d as EventCallback1;
                if (cb1 != null)
                {
                    cb1(context);
                }
                else
                {
                    ((EventCallback0)d)();
                }
            }
        }
    }
}
