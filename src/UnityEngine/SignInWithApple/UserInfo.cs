/*
 * Holds one sign-in result as a value type: user identity, token strings, an error string and a
 * detection status.
 */
namespace UnityEngine.SignInWithApple {
    public struct UserInfo {
        public string userId;
        public string email;
        public string displayName;
        public string idToken;
        public string authorizationCode;
        public string error;
        public UserDetectionStatus userDetectionStatus;
    }
}
