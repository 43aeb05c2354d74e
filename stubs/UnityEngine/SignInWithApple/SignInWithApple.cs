// Stand-in for the Sign in with Apple plugin's component: Login answers, on the next frame, as the Apple ID that
// APPLE_ACCOUNT names (its user id); unset, the device has no Apple ID signed in and the answer is an error.
// It is built into the game's assembly, beside the plugin's UserInfo (src/UnityEngine/SignInWithApple).
using System;
using System.Collections;

namespace UnityEngine.SignInWithApple
{
    public class SignInWithApple : MonoBehaviour
    {
        public struct CallbackArgs
        {
            public UserInfo userInfo;
            public string error;
        }

        public delegate void Callback(CallbackArgs args);

        public void Login(Callback callback)
        {
            string account = Environment.GetEnvironmentVariable("APPLE_ACCOUNT");
            CallbackArgs args = new CallbackArgs();
            if (string.IsNullOrEmpty(account))
            {
                args.error = "没有登录Apple ID";
            }
            else
            {
                args.userInfo = new UserInfo { userId = account, authorizationCode = "applecode-" + account, userDetectionStatus = UserDetectionStatus.LikelyReal };
            }
            args.userInfo.error = args.error;
            Debug.Log("[SignInWithApple] Login: " + (args.error ?? account));
            StartCoroutine(Answer(callback, args));
        }

        IEnumerator Answer(Callback callback, CallbackArgs args)
        {
            yield return null;
            callback(args);
        }
    }
}
