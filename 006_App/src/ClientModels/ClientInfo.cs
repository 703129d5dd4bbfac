namespace ClientModels
{
    /// <summary>What the sign-in hands back: the token pair and the account's platform and locale.</summary>
    internal class ClientInfo
    {
        public string ProductName;
        public string ProductVersion;
        public string Platform;
        public string Locale;
    }
}
