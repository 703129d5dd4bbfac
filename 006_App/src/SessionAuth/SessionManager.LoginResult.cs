namespace SessionAuth
{
    internal static partial class SessionManager
    {
        public enum LoginResult
        {
            NoCredentials,
            Failed,
            Success
        }
    }
}
