// Stand-in for Unity's player loop: the frame loop the host drives (Step/Run/RunUntil/Reset), lifecycle calls,
// coroutines, Invoke by name and end-of-frame destroys, on a simulated game clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>
        /// 每帧的游戏时间（秒），即 Time.deltaTime；宿主可改
        /// </summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>
        /// 脚本（Update、协程、Invoke、SendMessage）抛出的异常；引擎照常继续，这里记下供宿主查看
        /// </summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        private static readonly List<Object> s_pendingDestroy = new List<Object>();
        private static readonly List<Action> s_nextFrame = new List<Action>();
        private static readonly Dictionary<string, MethodInfo> s_methodCache = new Dictionary<string, MethodInfo>();
        private static bool s_sceneLoadPending;
        private static bool s_inEndOfFrame;
        internal static float s_time;
        internal static int s_frameCount;
        internal static int s_requestsInFlight;

        private sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float rate;
        }

        /// <summary>
        /// 跑一帧：新组件的 Start、Update、协程、Invoke，然后帧末的 WaitForEndOfFrame 与销毁；游戏时间前进 FrameStep。
        /// 有网络请求在途时先等它（真实时间短睡），游戏时间不动。
        /// </summary>
        public static void Step()
        {
            // This blocks the frame in real time while any request is in flight and keeps game
            // time frozen. Unity keeps running frames while web requests progress, so code that
            // counts frames or seconds while waiting sees none pass here.
            while (Volatile.Read(ref s_requestsInFlight) > 0)
            {
                Thread.Sleep(2);
            }
            Input.BeginFrame();

            Action[] messages = s_nextFrame.ToArray();
            s_nextFrame.Clear();
            foreach (Action a in messages)
            {
                Guard(null, a);
            }

            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.m_started && mb.m_awoken && mb.enabled && mb.gameObject.activeInHierarchy && !IsDying(mb))
                {
                    mb.m_started = true;
                    CallLifecycle(mb, "Start");
                }
            }

            // Step calls no FixedUpdate or LateUpdate, which Unity also calls in its frame loop
            // around Update.
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_started && mb.enabled && mb.gameObject.activeInHierarchy && !IsDying(mb))
                {
                    CallLifecycle(mb, "Update");
                }
            }

            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (!co.m_finished && !(co.m_wait is WaitForEndOfFrame) && IsReady(co))
                {
                    Advance(co);
                }
            }

            RunInvokes();

            // Objects passed to Destroy during this frame are still alive while WaitForEndOfFrame
            // coroutines resume, because the pending destroys run only after this pass. Unity
            // finishes such destroys before rendering, which comes before those coroutines.
            s_inEndOfFrame = true;
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (!co.m_finished && co.m_wait is WaitForEndOfFrame && s_frameCount > co.m_waitFrame)
                {
                    Advance(co);
                }
            }
            s_inEndOfFrame = false;

            while (s_pendingDestroy.Count > 0)
            {
                Object o = s_pendingDestroy[0];
                s_pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }

            if (s_sceneLoadPending)
            {
                s_sceneLoadPending = false;
                foreach (GameObject go in s_objects.ToArray())
                {
                    if (!go.m_destroyed && go.transform.parent == null)
                    {
                        DestroyNow(go);
                    }
                }
                if (SceneManagement.SceneManager.sceneBuilder != null)
                {
                    Guard(null, SceneManagement.SceneManager.sceneBuilder);
                }
            }

            Input.EndFrame();
            // Game time advances by exactly FrameStep per frame, even after a frame that waited
            // for a request. In Unity, Time.time follows real elapsed time scaled by
            // Time.timeScale.
            s_time += FrameStep;
            s_frameCount++;
        }

        /// <summary>
        /// 让游戏时间前进 seconds 秒（一帧一帧地跑，网络请求照样等完）
        /// </summary>
        public static void Run(float seconds)
        {
            float end = s_time + seconds - FrameStep * 0.5f;
            while (s_time < end)
            {
                Step();
            }
        }

        /// <summary>
        /// 一帧一帧地跑，直到 done() 为真或游戏时间过了 maxSeconds；返回 done() 的结果
        /// </summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = s_time + maxSeconds;
            while (!done())
            {
                if (s_time >= end)
                {
                    return false;
                }
                Step();
            }
            return true;
        }

        /// <summary>
        /// 销毁所有物体，清空引擎状态（时钟、协程、Invoke、按键、待发消息、PlayerPrefs 缓存）
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_objects.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_pendingDestroy.Clear();
            s_nextFrame.Clear();
            s_sceneLoadPending = false;
            s_time = 0;
            s_frameCount = 0;
            Exceptions.Clear();
            Input.Clear();
            PlayerPrefs.ClearCache();
            RenderTexture.active = null;
            Application.quitRequested = false;
        }

        internal static void LoadSceneAtEndOfFrame()
        {
            s_sceneLoadPending = true;
        }

        internal static void NextFrame(Action action)
        {
            s_nextFrame.Add(action);
        }

        /// <summary>
        /// 应用级消息（如 OnApplicationPause）：发给每个物体，没有接收者也不报错
        /// </summary>
        internal static void Broadcast(string methodName, object value)
        {
            foreach (GameObject go in AllObjects())
            {
                go.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void SendMessageNextFrame(string objectName, string methodName, string value)
        {
            NextFrame(() =>
            {
                GameObject go = GameObject.Find(objectName);
                if (go == null)
                {
                    Debug.LogError("SendMessage: no GameObject named " + objectName);
                    return;
                }
                go.SendMessage(methodName, value);
            });
        }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed)
                {
                    yield return go;
                }
            }
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed)
                {
                    continue;
                }
                foreach (Component c in go.m_components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_destroyed)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        private static bool IsDying(Object o)
        {
            if (o.m_destroyed || s_pendingDestroy.Contains(o))
            {
                return true;
            }
            Component c = o as Component;
            return c != null && s_pendingDestroy.Contains(c.gameObject);
        }

        // ---------- 生命周期 ----------

        internal static void EnsureAwake(Component c)
        {
            if (c.m_awoken || c.m_destroyed || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            c.m_awoken = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                CallLifecycle(mb, "Awake");
            }
        }

        private static void CallLifecycle(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, 0);
            if (m == null)
            {
                return;
            }
            object result = null;
            Guard(mb, () => result = m.Invoke(mb, null));
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                StartCoroutine(mb, routine);
            }
        }

        /// <summary>
        /// 像引擎那样按名字找方法：从最派生的类往上找，公有私有都算
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.FullName + ":" + name + ":" + paramCount;
            MethodInfo found;
            if (s_methodCache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_methodCache[key] = found;
            return found;
        }

        /// <summary>
        /// SendMessage / StartCoroutine(名字) 用：有参数时先找一个参数的，否则找无参数的
        /// </summary>
        internal static MethodInfo FindMessageMethod(Type type, string name, object value)
        {
            MethodInfo m = FindMethod(type, name, 1);
            if (m != null && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                return m;
            }
            return FindMethod(type, name, 0);
        }

        internal static void Guard(MonoBehaviour mb, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Exceptions.Add(e);
                Debug.LogException(e);
            }
        }

        // ---------- 销毁 ----------

        internal static void ScheduleDestroy(Object o)
        {
            if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (!o.m_destroyed && !s_pendingDestroy.Contains(o))
            {
                s_pendingDestroy.Add(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed)
            {
                return;
            }
            GameObject go = o as GameObject;
            Component c = o as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform.m_children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component comp in go.m_components.ToArray())
                {
                    DestroyComponent(comp);
                }
                go.m_destroyed = true;
                go.transform.Detach();
                s_objects.Remove(go);
            }
            else if (c != null)
            {
                if (c is Transform)
                {
                    return;
                }
                DestroyComponent(c);
                c.gameObject.m_components.Remove(c);
            }
            else
            {
                o.m_destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                CancelInvoke(mb, null);
                if (mb.m_awoken)
                {
                    CallLifecycle(mb, "OnDestroy");
                }
            }
            c.m_destroyed = true;
        }

        // ---------- 协程 ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            owner.m_coroutines.Add(co);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static bool IsReady(Coroutine co)
        {
            if (s_frameCount <= co.m_waitFrame)
            {
                return false;
            }
            object w = co.m_wait;
            if (w is WaitForSeconds)
            {
                return s_time >= co.m_waitUntilTime - 1e-5f;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).m_finished;
            }
            return true;
        }

        /// <summary>
        /// 推进协程直到它下一次等待；嵌套的 IEnumerator（含 WaitUntil/WaitWhile）压栈立即运行
        /// </summary>
        private static void Advance(Coroutine co)
        {
            co.m_wait = null;
            while (!co.m_finished)
            {
                IEnumerator top = co.m_stack.Peek();
                bool moved = false;
                bool failed = false;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Exceptions.Add(e);
                    Debug.LogException(e);
                    failed = true;
                }
                if (co.m_finished)
                {
                    break;
                }
                if (failed)
                {
                    Finish(co);
                    break;
                }
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0)
                    {
                        Finish(co);
                        break;
                    }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                co.m_wait = y;
                co.m_waitFrame = s_frameCount;
                if (y is WaitForEndOfFrame && !s_inEndOfFrame)
                {
                    co.m_waitFrame = s_frameCount - 1;
                }
                if (y is WaitForSeconds)
                {
                    co.m_waitUntilTime = s_time + ((WaitForSeconds)y).m_seconds;
                }
                break;
            }
            if (co.m_finished)
            {
                s_coroutines.Remove(co);
            }
        }

        internal static void Forget(Coroutine co)
        {
            s_coroutines.Remove(co);
        }

        private static void Finish(Coroutine co)
        {
            co.m_finished = true;
            co.m_owner.m_coroutines.Remove(co);
            s_coroutines.Remove(co);
        }

        // ---------- Invoke ----------

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
        {
            s_invokes.Add(new InvokeEntry { target = target, method = method, due = s_time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_invokes.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_invokes.Exists(e => e.target == (object)target && (method == null || e.method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e) || s_time < e.due - 1e-5f)
                {
                    continue;
                }
                if (e.target.m_destroyed)
                {
                    s_invokes.Remove(e);
                    continue;
                }
                if (e.rate > 0)
                {
                    e.due += e.rate;
                }
                else
                {
                    s_invokes.Remove(e);
                }
                MethodInfo m = FindMethod(e.target.GetType(), e.method, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                    continue;
                }
                Guard(e.target, () => m.Invoke(e.target, null));
            }
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            // Here this is a fixed value, unlike Unity, where deltaTime is the measured,
            // timeScale-scaled duration of the last frame. Changing FrameStep mid-run changes both
            // this value and the step of the clock.
            get { return PlayerLoop.FrameStep; }
        }

        public static float time
        {
            get { return PlayerLoop.s_time; }
        }
    }
}
