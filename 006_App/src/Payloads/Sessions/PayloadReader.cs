using System;
using HtkJSeBvm6As3dyZ716;
using ResourceStrings;
using SecureStorage;

namespace Payloads.Sessions
{
    /// <summary>Stored sign-in credentials: "user\npassword", encrypted with the default key, as bytes under the settings key.</summary>
    internal static class PayloadReader
    {
        internal static bool TryReadPayload(string key, out string userName, out string password, out Exception error)
        {
            userName = password = null;
            error = null;
            try
            {
                byte[] stored = SettingsStore.GetValue<byte[]>(StringTable.Get(12332), key, null);
                if (stored == null)
                    return false;
                string[] parts = CipherUtil.DecryptWithDefaultKey(Convert.ToBase64String(stored)).Split('\n');
                userName = parts[0];
                password = parts[1];
                return true;
            }
            catch (Exception ex)
            {
                error = ex;
                return false;
            }
        }
    }
}
