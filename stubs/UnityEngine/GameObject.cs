// Stand-in for UnityEngine.GameObject: components, activity, lookup by name and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        private readonly RectTransform m_transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // In this stub every object gets a RectTransform, even one made without UI components,
            // while in Unity a new GameObject has a plain Transform until a RectTransform is
            // added.
            m_transform = new RectTransform();
            m_transform.Attach(this);
            m_components.Add(m_transform);
            PlayerLoop.Register(this);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return !m_destroyed;
            }
        }

        /// <summary>
        /// 激活/隐藏：隐藏时停止其下所有组件的协程（与引擎一致），激活时补上未运行的 Awake
        /// </summary>
        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            m_activeSelf = value;
            if (value)
            {
                if (activeInHierarchy)
                {
                    foreach (GameObject go in m_transform.SelfAndDescendants())
                    {
                        if (go.activeInHierarchy)
                        {
                            foreach (Component c in go.m_components.ToArray())
                            {
                                PlayerLoop.EnsureAwake(c);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (GameObject go in m_transform.SelfAndDescendants())
                {
                    foreach (Component c in go.m_components)
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null)
                        {
                            mb.StopAllCoroutines();
                        }
                    }
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            // 每个物体已有一个 RectTransform（UI 物体加 RectTransform 即取代原 Transform）
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return m_transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            m_components.Add(c);
            PlayerLoop.EnsureAwake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && c is T)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            foreach (GameObject go in m_transform.SelfAndDescendants())
            {
                if (includeInactive || go.activeInHierarchy)
                {
                    list.AddRange(go.GetComponents<T>());
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// 按名字找一个激活的物体；名字里带 '/' 时按路径找
        /// </summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in PlayerLoop.AllObjects())
                {
                    if (root.transform.parent == null && root.name == parts[0] && root.activeInHierarchy)
                    {
                        Transform t = root.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy)
                        {
                            return t.gameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in PlayerLoop.AllObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        /// <summary>
        /// 调用本物体上每个 MonoBehaviour 中同名的方法（公有或私有，无参数或一个参数）
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed)
                {
                    continue;
                }
                MethodInfo m = PlayerLoop.FindMessageMethod(mb.GetType(), methodName, value);
                if (m == null)
                {
                    continue;
                }
                received = true;
                object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
                PlayerLoop.Guard(mb, () => m.Invoke(mb, args));
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }
    }
}
