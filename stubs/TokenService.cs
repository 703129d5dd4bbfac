// Stand-in for the sign-in web service that hands out session tokens (not rebuilt): it accepts the
// account and token it is sent and counts the requests, so that callers can run.
namespace Authentication
{
    public static class TokenService
    {
        /// <summary>How many token requests reached the service.</summary>
        public static int Requests;

        public static bool FetchToken(string setting, string account, string token, out string error)
        {
            Requests++;
            error = string.Empty;
            return true;
        }

        public static void ClearToken(out string error)
        {
            error = string.Empty;
        }
    }
}
