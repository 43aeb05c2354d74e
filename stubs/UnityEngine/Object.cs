// Stand-in for UnityEngine.Object: the engine's base object with its name and Destroy.
using System;

namespace UnityEngine
{
    public class Object
    {
        private string m_name;
        internal bool m_destroyed;

        public virtual string name
        {
            // Still returns the stored name after the object is destroyed in this stub, unlike
            // Unity, which throws a MissingReferenceException when a destroyed object's name is
            // read.
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// 销毁：组件与物体在本帧结束时移除（OnDestroy 那时调用），其他资源立即作废
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return;
            }
            PlayerLoop.ScheduleDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return;
            }
            PlayerLoop.DestroyNow(obj);
        }

        // Unity's "fake null": a destroyed object compares equal to null.
        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other == null ? m_destroyed : ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return (m_name ?? "") + " (" + GetType().FullName + ")";
        }
    }
}
