// Stand-in for the phone's native side behind AndroidJavaClass/AndroidJavaObject: calls are logged and answered by
// AndroidJavaObject.Handler (AndroidPhone: WeChat and the payment app only where the settings put them).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// 原生端：(类名, 方法名, 参数) → 返回值。默认记日志并返回默认值；宿主/GlobalData 可换掉它。
        /// 原生端经 UnitySendMessage 的回答用 AndroidJavaObject.UnitySendMessage 发出（下一帧送达）。
        /// </summary>
        public static Func<string, string, object[], object> Handler = AndroidPhone.Answer;

        /// <summary>
        /// 原生端的 UnityPlayer.UnitySendMessage：下一帧把 message 交给名为 gameObjectName 的物体的 methodName 方法
        /// </summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            PlayerLoop.SendMessageNextFrame(gameObjectName, methodName, message);
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public string className { get; private set; }

        public void Call(string methodName, params object[] args)
        {
            Handler(className, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Convert<T>(Handler(className, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Handler(className, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Convert<T>(Handler(className, methodName, args));
        }

        // 返回对象的调用（如 GetInstance、currentActivity）没有答案时，给该类的一个实例
        private T Convert<T>(object result)
        {
            if (result is T)
            {
                return (T)result;
            }
            if (result == null && typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(className);
            }
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
