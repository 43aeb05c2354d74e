// Stand-in for UnityEngine.Events: UnityAction and UnityEvent (listeners added from code).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }

        /// <summary>按加入顺序调用所有监听者</summary>
        public void Invoke()
        {
            foreach (UnityAction a in m_listeners.ToArray())
            {
                a();
            }
        }
    }
}
