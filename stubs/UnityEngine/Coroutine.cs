// Stand-in for Unity's coroutine types: Coroutine and the yield instructions the game waits on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_predicate(); }
        }
    }

    /// <summary>
    /// 异步操作：协程 yield 它时等到 isDone
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_done;

        public bool isDone
        {
            get { return m_done; }
        }

        /// <summary>
        /// In this stub progress is only 0 before completion and 1 after it, while Unity's
        /// AsyncOperation reports values in between as the operation runs.
        /// </summary>
        public virtual float progress
        {
            get { return m_done ? 1f : 0f; }
        }

        internal static AsyncOperation Done()
        {
            AsyncOperation op = new AsyncOperation();
            op.m_done = true;
            return op;
        }
    }

    /// <summary>
    /// 一个正在运行的协程：一栈嵌套的 IEnumerator，外加当前等待的条件
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal float m_waitUntilTime;
        internal int m_waitFrame;
        internal bool m_finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            m_owner = owner;
            m_stack.Push(root);
        }

        internal void Stop()
        {
            m_finished = true;
            m_owner.m_coroutines.Remove(this);
            PlayerLoop.Forget(this);
        }
    }
}
