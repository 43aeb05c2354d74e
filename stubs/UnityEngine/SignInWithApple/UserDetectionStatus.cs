// Stand-in for the Sign in with Apple plugin's UserDetectionStatus, used by src/UnityEngine/SignInWithApple/UserInfo.cs.
namespace UnityEngine.SignInWithApple
{
    public enum UserDetectionStatus
    {
        Unsupported = 0,
        Unknown = 1,
        LikelyReal = 2,
    }
}
