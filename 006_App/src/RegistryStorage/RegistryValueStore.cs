/*
 * Reads, writes and deletes per-plugin values in a registry key formed from a string-table prefix,
 * keyPrefix and the lowercased plugin ID. One value name from the string table gets special
 * handling: Write stores it encrypted as bytes, and Read turns it back into text. Each method
 * asserts registry access only around its SettingsStore call.
 */
using System;
using System.Windows.Forms;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using WelsaRio.RenraDex.Plugin;
using Microsoft.Win32;

namespace RegistryStorage {
    class RegistryValueStore: RegistryService {
        private string keyPrefix;
        
        // Read
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        [SecurityCritical]
        [SecurityTreatAsSafe]
        public override object Read(PluginInfo e, string g) {
            object o;
            new RegistryPermission(RegistryPermissionAccess.AllAccess, ResourceStrings.StringTable.Get(102078)).Assert();
            // ToLower makes IDs that differ only in case, such as "MyPlugin" and "myplugin", share
            // one key.
            o = HtkJSeBvm6As3dyZ716.SettingsStore.KJtwt95xwM<object>(ResourceStrings.StringTable.Get(102192) + keyPrefix + e.ID.ToLower(), g, null);
            // Ends the assert, so later code no longer runs with the elevated registry access.
            System.Security.CodeAccessPermission.RevertAssert();
            if (o == null) return null;
            // Values that are not bytes, or that belong to other names, are returned as stored.
            if (!(o is byte[])) return o;
            if (g != ResourceStrings.StringTable.Get(94324)) return o;
            string s;
            // Base64 text is the form the decryptor takes, matching what Write produced from the
            // encryptor's output.
            s = Convert.ToBase64String(o as byte[]);
            return SecureStorage.CipherUtil.DecryptWithDefaultKey(s);
        }

        // Write
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        [SecurityCritical]
        [SecurityTreatAsSafe]
        public override void Write(PluginInfo e, string g, object o) {
            // Non-string values for this name are stored unencrypted.
            if (o is string && g == ResourceStrings.StringTable.Get(94324))
                o = Convert.FromBase64String(SecureStorage.CipherUtil.EncryptWithDefaultKey(o as string));
            new RegistryPermission(RegistryPermissionAccess.AllAccess, ResourceStrings.StringTable.Get(102078)).Assert();
            HtkJSeBvm6As3dyZ716.SettingsStore.quHwK5LFJk<object>(ResourceStrings.StringTable.Get(102192) + keyPrefix + e.ID.ToLower(), g, o);
            System.Security.CodeAccessPermission.RevertAssert();
        }

        // Delete
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        [SecurityCritical]
        [SecurityTreatAsSafe]
        public override void Delete(PluginInfo e, string g) {
            new RegistryPermission(System.Security.Permissions.RegistryPermissionAccess.AllAccess, ResourceStrings.StringTable.Get(102078)).Assert();
            // Uses the same key path as Read and Write, so it removes the value they address.
            HtkJSeBvm6As3dyZ716.SettingsStore.rN8wUbIaVh(ResourceStrings.StringTable.Get(102192) + keyPrefix + e.ID.ToLower(), g);
            System.Security.CodeAccessPermission.RevertAssert();
        }
    }
}
