using HtkJSeBvm6As3dyZ716;
using ResourceStrings;
using WelsaRio;

namespace LoginSettings
{
    /// <summary>Which account the sign-in uses, stored as the VuduLoginType value "LoginType" under the settings key.</summary>
    internal class LoginSettingsStore
    {
        private static readonly LoginSettingsStore instance = new LoginSettingsStore();

        internal static LoginSettingsStore GetInstance()
        {
            return instance;
        }

        internal VuduLoginType LoadLoginType()
        {
            return (VuduLoginType)SettingsStore.GetValue(StringTable.Get(12332), "LoginType", (int)VuduLoginType.Vudu);
        }
    }
}
